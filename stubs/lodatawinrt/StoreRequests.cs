// Stand-in for the offline engine (lodatawinrt): the store's requests. Paths are OData V2 resource
// paths, relative to the service root (with or without a leading "/") or absolute under it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace lodatawinrt
{
    public partial class Store
    {
        internal enum Kind { ServiceDocument, Metadata, Set, Count, Entity, Property, PropertyValue, Complex, Media, Links, Link }

        /// <summary>What a path addresses.</summary>
        internal class Target
        {
            public Kind Kind;
            public string Path;
            public List<string> Query = new List<string>();
            public Dictionary<string, string> Options = new Dictionary<string, string>();
            /// <summary>The set of the addressed entity or entities.</summary>
            public EntitySet Set;
            /// <summary>The addressed entity; null for a single navigation that links to none.</summary>
            public string Id;
            /// <summary>The entities of a collection reached through a navigation, with whether the link is local.</summary>
            public List<(string Id, bool Local)> Ids;
            public bool Local;
            /// <summary>The entity and set that a navigation or $links starts from.</summary>
            public string Source;
            public EntitySet SourceSet;
            public NavigationProperty Navigation;
            public Property Property;
            public ComplexTypeProperty Complex;
        }

        /// <summary>
        /// Only these three system query options are accepted in this stub. Any other option
        /// beginning with $, such as $filter, $top, $skip, $orderby or $select, is rejected with
        /// -10063 while the path is resolved. The offline engine instead evaluates those options
        /// against its local store.
        /// </summary>
        private static readonly string[] QUERY_OPTIONS = { "$expand", "$inlinecount", "$skiptoken" };

        /// <summary>With data, the entities a path goes through must exist (404 otherwise).</summary>
        private Target Resolve(string url, bool data)
        {
            string path = url ?? "";
            if (path.StartsWith("http://") || path.StartsWith("https://"))
            {
                if (!path.StartsWith(Root, StringComparison.OrdinalIgnoreCase) && path != Root.TrimEnd('/'))
                    throw new EngineException(-10022, "Error at URL position 0: \"" + path + "\" was unexpected at this point.");
                path = path.Substring(Math.Min(Root.Length, path.Length));
            }
            path = path.TrimStart('/');
            Target target = new Target();
            int query = path.IndexOf('?');
            if (query >= 0)
            {
                foreach (string option in path.Substring(query + 1).Split('&').Where(o => o.Length > 0))
                {
                    string name = Uri.UnescapeDataString(option.Split('=')[0]);
                    if (name.StartsWith("$") && !QUERY_OPTIONS.Contains(name))
                        throw new EngineException(-10063, "Error at URL position " + query + ": \"" + name + "\" is not a supported keyword");
                    target.Options[name] = Uri.UnescapeDataString(option.Substring(Math.Min(option.Length, name.Length + 1)));
                    if (name != "$skiptoken")
                        target.Query.Add(option);
                }
                path = path.Substring(0, query);
            }
            target.Path = path;
            List<string> segments = Split(Uri.UnescapeDataString(path), '/');
            if (path.Length == 0 || path == "$metadata")
                target.Kind = path.Length == 0 ? Kind.ServiceDocument : Kind.Metadata;
            else
                Walk(target, segments, data);
            if (target.Options.ContainsKey("$expand") && target.Kind != Kind.Set && target.Kind != Kind.Entity)
                throw new EngineException(-10070, "Error at URL Position " + path.Length + ": the $expand system query option can only be used when retrieving an entity set or entity type");
            if (target.Options.ContainsKey("$inlinecount") && target.Kind != Kind.Set)
                throw new EngineException(-10124, "Error at URL Position " + path.Length + ": the $inlinecount system query option can only be used when retrieving a collection");
            if (target.Options.ContainsKey("$skiptoken") && target.Kind != Kind.Set)
                throw new EngineException(-10152, "Error at URL Position " + path.Length + ": the $skiptoken system query option can only be used when retrieving a collection");
            return target;
        }

        private void Walk(Target target, List<string> segments, bool data)
        {
            (string name, string key) = SplitKey(segments[0]);
            EntityContainer container = edm.DefaultEntityContainer;
            target.Set = container.EntitySets.FirstOrDefault(s => s.Name == name)
                ?? throw new EngineException(-10028, "Error at URL position 0: \"" + name + "\" is not an entity set in entity container \"" + container.Name + "\"");
            target.Kind = Kind.Set;
            if (key != null)
                Select(target, key, data);
            for (int i = 1; i < segments.Count; i++)
            {
                string segment = segments[i];
                EntityType type = target.Set.EntityTypeProperty;
                if (target.Kind == Kind.Set && segment == "$count" && i == segments.Count - 1)
                    target.Kind = Kind.Count;
                else if (target.Kind == Kind.Property && segment == "$value")
                    target.Kind = Kind.PropertyValue;
                else if (target.Kind != Kind.Entity)
                    throw new EngineException(target.Kind == Kind.Set ? -10039 : -10038, "Error at URL position "
                        + (string.Join("/", segments.Take(i)).Length + 1) + ": invalid path segment following "
                        + (target.Kind == Kind.Set ? "an entity set." : "a property."));
                else if (data && target.Id == null)
                    throw NotFound();
                else if (segment == "$value" && type.MediaEntity)
                    target.Kind = Kind.Media;
                else if (segment == "$links" && i + 1 < segments.Count)
                {
                    Navigate(target, segments[++i], data);
                    target.Kind = target.Kind == Kind.Entity && target.Id != null && SplitKey(segments[i]).Key != null ? Kind.Link : Kind.Links;
                }
                else if (type.GetProperties().FirstOrDefault(p => p.Name == segment) is Property property)
                {
                    target.Kind = Kind.Property;
                    target.Property = property;
                }
                else if (type.GetComplexTypeProperties().FirstOrDefault(p => p.Name == segment) is ComplexTypeProperty complex)
                {
                    target.Kind = Kind.Complex;
                    target.Complex = complex;
                }
                else
                    Navigate(target, segment, data);
            }
        }

        /// <summary>Follows a navigation property, with or without a key, from the target's entity.</summary>
        private void Navigate(Target target, string segment, bool data)
        {
            (string name, string key) = SplitKey(segment);
            EntityType type = target.Set.EntityTypeProperty;
            NavigationProperty navigation = type.NavigationProperties.FirstOrDefault(n => n.Name == name)
                ?? throw new EngineException(-10036, "Error at URL position 0: \"" + name + "\" is not a property of \"" + type.GetNamespace().Name + "." + type.Name + "\".");
            target.Source = target.Id;
            target.SourceSet = target.Set;
            target.Id = null;
            target.Navigation = navigation;
            target.Set = TargetSet(target.SourceSet, navigation);
            target.Ids = data ? Linked(target.Source, target.SourceSet, navigation).Select(l => ((string)l[Other(l, target.Source)], (bool)l["local"])).ToList() : null;
            if (key != null)
                Select(target, key, data);
            else if (Many(navigation))
                target.Kind = Kind.Set;
            else
            {
                target.Kind = Kind.Entity;
                target.Id = target.Ids?.Select(l => l.Id).FirstOrDefault();
                target.Local = target.Ids?.Any(l => l.Local) == true;
            }
        }

        /// <summary>The entity of the target's set (or navigation) with the key.</summary>
        private void Select(Target target, string key, bool data)
        {
            target.Kind = Kind.Entity;
            target.Id = Id(target.Set, key);
            if (data && (target.Ids == null ? !Entities.ContainsKey(target.Id) : !target.Ids.Any(l => l.Id == target.Id)))
                throw NotFound();
            target.Local = target.Ids?.Any(l => l.Id == target.Id && l.Local) == true;
        }

        private static EngineException NotFound()
        {
            return new EngineException(-10198, "The requested resource could not be found.", 404);
        }

        /// <summary>The canonical id Set(key) of a key predicate in V2 literal form.</summary>
        private static string Id(EntitySet set, string predicate)
        {
            List<Property> keys = set.EntityTypeProperty.Keys.ToList();
            List<string> parts = Split(predicate, ',');
            Dictionary<string, JsonNode> values = new Dictionary<string, JsonNode>();
            if (parts.Count != keys.Count)
                throw new EngineException(-10031, "Error at URL position 0: wrong number of key values for entity type \"" + set.EntityTypeProperty.Name + "\".");
            foreach (string part in parts)
            {
                int eq = part.StartsWith("'") ? -1 : part.IndexOf('=');
                Property key = eq < 0 && keys.Count == 1 ? keys[0] : keys.FirstOrDefault(k => eq > 0 && k.Name == part.Substring(0, eq));
                if (key == null)
                    throw new EngineException(eq < 0 ? -10030 : -10032, "Error at URL position 0: invalid key value \"" + part + "\".");
                values[key.Name] = ParseLiteral(key.Type, part.Substring(eq + 1));
            }
            return KeyId(set, key => values[key.Name]);
        }

        /// <summary>Set(key) or Set(Name=key,...) from the values of the key properties.</summary>
        private static string KeyId(EntitySet set, Func<Property, JsonNode> value)
        {
            List<Property> keys = set.EntityTypeProperty.Keys.ToList();
            return set.Name + "(" + string.Join(",", keys.Select(k => (keys.Count > 1 ? k.Name + "=" : "")
                + Value.ToEdmLiteralForm(ToValue(value(k), k.Type), k.Type))) + ")";
        }

        /// <summary>
        /// In this stub, key literals are parsed only for Edm.String, Edm.Guid and the integer
        /// types. A key of any other type, such as Edm.DateTime or Edm.Decimal, always fails with
        /// -10034. OData V2, whose key literals the offline engine reads, defines literal forms for
        /// those types as well.
        /// </summary>
        private static JsonNode ParseLiteral(EdmType type, string text)
        {
            try
            {
                switch (type)
                {
                    case EdmType.String:
                        if (text.Length < 2 || !text.StartsWith("'") || !text.EndsWith("'"))
                            throw new FormatException();
                        return text.Substring(1, text.Length - 2).Replace("''", "'");
                    case EdmType.Guid:
                        return Guid.Parse(text.Substring(5, text.Length - 6)).ToString();
                    case EdmType.Int64:
                        return long.Parse(text.TrimEnd('L', 'l'));
                    case EdmType.Byte:
                    case EdmType.SByte:
                    case EdmType.Int16:
                    case EdmType.Int32:
                        return int.Parse(text);
                    default:
                        throw new FormatException();
                }
            }
            catch (Exception)
            {
                throw new EngineException(-10034, "Error at URL position 0: invalid key property type for \"" + text + "\"; expected \"Edm." + type + "\", received \"" + text + "\".");
            }
        }

        /// <summary>Splits at the separator, except inside quotes and parentheses.</summary>
        private static List<string> Split(string text, char separator)
        {
            List<string> parts = new List<string>();
            int start = 0, depth = 0;
            bool quoted = false;
            for (int i = 0; i <= text.Length; i++)
            {
                if (i == text.Length || (text[i] == separator && depth == 0 && !quoted))
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
                else if (text[i] == '\'')
                    quoted = !quoted;
                else if (!quoted && (text[i] == '(' || text[i] == ')'))
                    depth += text[i] == '(' ? 1 : -1;
            }
            return parts;
        }

        private static (string Name, string Key) SplitKey(string segment)
        {
            int open = segment.IndexOf('(');
            if (open < 0)
                return (segment, null);
            if (!segment.EndsWith(")") || open + 2 > segment.Length - 1)
                throw new EngineException(-10029, "Error at URL position " + open + ": a key predicate can only follow a resource path which identifies a collection of entities.");
            return (segment.Substring(0, open), segment.Substring(open + 1, segment.Length - open - 2));
        }

        private static string SetOf(string id)
        {
            return id.Substring(0, id.IndexOf('('));
        }

        private AssociationSet AssociationSet(EntitySet set, NavigationProperty navigation)
        {
            return edm.DefaultEntityContainer.GetAssociationSet(set, navigation);
        }

        private EntitySet TargetSet(EntitySet set, NavigationProperty navigation)
        {
            AssociationSet associationSet = AssociationSet(set, navigation);
            return navigation.FromRole == 1 ? associationSet.End2EntitySet : associationSet.End1EntitySet;
        }

        private static bool Many(NavigationProperty navigation)
        {
            return (navigation.FromRole == 1 ? navigation.Relationship.End2Multiplicity : navigation.Relationship.End1Multiplicity) == Multiplicity.ZeroMore;
        }

        /// <summary>The links of an entity through a navigation property whose other end exists.</summary>
        private List<JsonNode> Linked(string id, EntitySet set, NavigationProperty navigation)
        {
            string name = AssociationSet(set, navigation).Name, end = navigation.FromRole == 1 ? "e1" : "e2";
            return Links.Where(l => (string)l["assoc"] == name && (string)l[end] == id && Entities.ContainsKey((string)l[Other(l, id)])).ToList();
        }

        private static string Other(JsonNode link, string id)
        {
            return (string)link["e1"] == id ? "e2" : "e1";
        }

        private static bool SameLink(JsonNode a, JsonNode b)
        {
            return (string)a["assoc"] == (string)b["assoc"] && (string)a["e1"] == (string)b["e1"] && (string)a["e2"] == (string)b["e2"];
        }

        /// <summary>
        /// Links a to b through a's navigation property, declared by a. Where an end of the
        /// association is single, the links that it replaces are removed (and queued when local).
        /// Returns null when a download finds the link already there.
        /// </summary>
        private JsonObject AddLink(string a, EntitySet set, NavigationProperty navigation, string b, bool local, string tag = null)
        {
            AssociationSet associationSet = AssociationSet(set, navigation);
            JsonObject link = new JsonObject
            {
                ["assoc"] = associationSet.Name, ["e1"] = navigation.FromRole == 1 ? a : b, ["e2"] = navigation.FromRole == 1 ? b : a,
                ["src"] = a, ["nav"] = navigation.Name, ["local"] = local
            };
            if (Links.Any(l => SameLink(l, link)))
            {
                if (local)
                    throw new EngineException(-10121, "The update link request failed because a link already exists between the provided entities", 400);
                return null;
            }
            Association association = associationSet.Association;
            if (local)
                foreach (JsonNode replaced in Links.Where(l => (string)l["assoc"] == associationSet.Name
                    && ((association.End2Multiplicity != Multiplicity.ZeroMore && (string)l["e1"] == (string)link["e1"])
                    || (association.End1Multiplicity != Multiplicity.ZeroMore && (string)l["e2"] == (string)link["e2"]))).ToList())
                    RemoveLink(replaced, RequestType.UpdateRef, tag);
            Links.Add(link);
            return link;
        }

        /// <summary>Removes a link and queues its removal from the entity that declares it.</summary>
        private void RemoveLink(JsonNode link, RequestType type, string tag)
        {
            Links.Remove(link);
            string source = (string)link["src"];
            Enqueue("DELETE", source + "/$links/" + (string)link["nav"], new JsonObject { ["uri"] = (string)link[Other(link, source)] },
                type, tag, source).Add("link", link.DeepClone());
        }

        private JsonObject Enqueue(string method, string path, JsonNode body, RequestType type, string tag, string id)
        {
            JsonObject item = new JsonObject
            {
                ["method"] = method, ["path"] = path, ["body"] = body, ["type"] = type.ToString(), ["tag"] = tag, ["id"] = id
            };
            Queue.Add(item);
            return item;
        }

        private static readonly Dictionary<EdmType, Type> CLR_TYPES = new Dictionary<EdmType, Type>
        {
            [EdmType.Boolean] = typeof(bool), [EdmType.Byte] = typeof(byte), [EdmType.SByte] = typeof(short),
            [EdmType.Int16] = typeof(short), [EdmType.Int32] = typeof(int), [EdmType.Int64] = typeof(long),
            [EdmType.Single] = typeof(float), [EdmType.Double] = typeof(double), [EdmType.DateTime] = typeof(DateTime),
            [EdmType.Binary] = typeof(byte[])
        };

        /// <summary>The value of a property as the store keeps it in JSON; other types are strings.</summary>
        private static Value ToValue(JsonNode json, EdmType type)
        {
            object value = json == null ? null : json.Deserialize(CLR_TYPES.GetValueOrDefault(type, typeof(string)));
            return new Value(value is DateTime d ? d.ToUniversalTime() : value);
        }

        private static JsonNode ToJson(Value value)
        {
            return value == null || value.Object == null ? null : JsonSerializer.SerializeToNode(value.Object);
        }

        private void Fill(TypeInstance instance, StructuralType type, JsonObject record)
        {
            foreach (Property property in type.GetProperties())
                if (record.TryGetPropertyValue(property.Name, out JsonNode json))
                    instance.SetProperty(property, ToValue(json, property.Type));
            foreach (ComplexTypeProperty property in type.GetComplexTypeProperties())
                if (record.TryGetPropertyValue(property.Name, out JsonNode json))
                    instance.SetComplexProperty(property, ComplexInstance(property, json));
        }

        private ComplexTypeInstance ComplexInstance(ComplexTypeProperty property, JsonNode json)
        {
            ComplexTypeInstance instance = new ComplexTypeInstance(property.GetComplexType(), null);
            instance.SetNull(json == null);
            if (json != null)
                Fill(instance, property.GetComplexType(), json.AsObject());
            return instance;
        }

        /// <summary>Writes the values an instance holds into a record; returns the record.</summary>
        private static JsonObject Write(JsonObject record, TypeInstance instance, StructuralType type)
        {
            foreach (Property property in type.GetProperties())
                if (instance.values.TryGetValue(property.Name, out Value value))
                    record[property.Name] = ToJson(value);
            foreach (ComplexTypeProperty property in type.GetComplexTypeProperties())
                if (instance.complexValues.TryGetValue(property.Name, out ComplexTypeInstance value))
                    record[property.Name] = value.IsNull() ? null : Write(new JsonObject(), value, property.GetComplexType());
            return record;
        }

        private EntityTypeInstance Instance(string id, EntitySet set, bool fromLocalLink, IEnumerable<NavigationProperty> expand)
        {
            JsonObject record = Entities[id].AsObject();
            EntityType type = set.EntityTypeProperty;
            EntityTypeInstance instance = new EntityTypeInstance
            {
                EntityID = id, EditLink = id, ETag = (string)record["__etag"], IsFromLocalRelationship = fromLocalLink,
                IsLocal = record.ContainsKey("__local"), InErrorState = record.ContainsKey("__error"), IsDeleteError = record.ContainsKey("__deleteError")
            };
            Fill(instance, type, record);
            if (type.MediaEntity)
            {
                instance.MediaReadLink = instance.MediaEditLink = id + "/$value";
                instance.MediaContentType = (string)record["__contentType"];
                instance.MediaETag = instance.ETag;
                instance.MediaStreamIsOffline = record.ContainsKey("__media");
                if (!instance.IsLocal)
                    instance.ServerMediaReadLink = instance.ServerMediaEditLink = Root + id + "/$value";
            }
            foreach (NavigationProperty navigation in expand)
            {
                EntitySet target = TargetSet(set, navigation);
                instance.inline[navigation.Name] = new InlineEntities(Many(navigation) ? Multiplicity.ZeroMore : Multiplicity.ZeroOne,
                    Linked(id, set, navigation).Select(l => Instance((string)l[Other(l, id)], target, (bool)l["local"], Enumerable.Empty<NavigationProperty>())).ToList());
            }
            return instance;
        }

        public Response ExecuteRequest(RequestSingle request)
        {
            Response response;
            lock (sync)
            {
                try
                {
                    CheckOpen();
                    Target target = Resolve(request.path, true);
                    if (request.method == Method.GET)
                        response = Read(target);
                    else
                    {
                        response = Write(request, target);
                        Save();
                    }
                }
                catch (EngineException e)
                {
                    response = new Response { type = ResponseType.Error, error = new Error(), StatusCode = e.Status };
                    response.error.Set(e);
                }
            }
            response.CustomTag = request.CustomTag;
            response.edm = edm;
            return response;
        }

        private static Response Answer(ResponseType type, object result, int status = 200)
        {
            return new Response { type = type, result = result, StatusCode = status };
        }

        private Response Read(Target target)
        {
            JsonObject record = target.Id == null ? null : Entities[target.Id].AsObject();
            switch (target.Kind)
            {
                case Kind.ServiceDocument:
                    return Answer(ResponseType.ServiceDocument, null);
                case Kind.Metadata:
                    return Answer(ResponseType.MetaDataResult, (string)doc["metadata"]);
                case Kind.Count:
                    return Answer(ResponseType.Count, (ulong)Members(target).Count);
                case Kind.Set:
                    List<(string Id, bool Local)> members = Members(target);
                    int skip = target.Options.TryGetValue("$skiptoken", out string token) && int.TryParse(token, out int n) ? n : 0;
                    int size = info.page_size > 0 ? info.page_size : int.MaxValue;
                    return Answer(ResponseType.EntitySet, new EntitySetResult
                    {
                        set = target.Set, HasInlinecount = target.Options.GetValueOrDefault("$inlinecount") == "allpages",
                        Inlinecount = (ulong)members.Count,
                        NextLink = skip + size < members.Count ? target.Path + "?" + string.Concat(target.Query.Select(q => q + "&")) + "$skiptoken=" + (skip + size) : null,
                        EntityTypeInstances = members.Skip(skip).Take(size).Select(m => Instance(m.Id, target.Set, m.Local, Expand(target))).ToList()
                    });
                case Kind.Entity:
                    return Answer(ResponseType.EntityType, new EntityTypeResult
                    {
                        set = target.Set, instance = target.Id == null ? null : Instance(target.Id, target.Set, target.Local, Expand(target))
                    }, target.Id == null ? 204 : 200);
                case Kind.Property:
                case Kind.PropertyValue:
                    Value value = ToValue(record[target.Property.Name], target.Property.Type);
                    return target.Kind == Kind.Property ? Answer(ResponseType.SimpleTypeProperty, new PropertyResult { property = target.Property, value = value })
                        : Answer(ResponseType.ValueResult, value);
                case Kind.Complex:
                    return Answer(ResponseType.ComplexTypeProperty, new ComplexTypeResult
                    {
                        property = target.Complex, instance = ComplexInstance(target.Complex, record[target.Complex.Name])
                    });
                case Kind.Media:
                    if (record["__media"] == null)
                        throw NotFound();
                    byte[] bytes = Convert.FromBase64String((string)record["__media"]);
                    Response media = Answer(ResponseType.Stream, new StreamResult(bytes));
                    media.headers["Content-Type"] = (string)record["__contentType"];
                    media.headers["Content-Length"] = bytes.Length.ToString();
                    return media;
                default:
                    List<Link> links = Linked(target.Source, target.SourceSet, target.Navigation)
                        .Where(l => target.Kind == Kind.Links || (string)l[Other(l, target.Source)] == target.Id)
                        .Select(l => new Link { URI = (string)l[Other(l, target.Source)], IsLocal = (bool)l["local"], InErrorState = l["error"] != null }).ToList();
                    if (target.Kind == Kind.Links && Many(target.Navigation))
                        return Answer(ResponseType.LinksResult, new LinksResult { Links = links });
                    return Answer(ResponseType.LinkProperty, links.FirstOrDefault(), links.Count == 0 ? 204 : 200);
            }
        }

        /// <summary>The entities of a collection target, with whether each was reached through a local link.</summary>
        private List<(string Id, bool Local)> Members(Target target)
        {
            return target.Ids ?? Entities.Where(e => (string)e.Value["__set"] == target.Set.Name).Select(e => (e.Key, false)).ToList();
        }

        private List<NavigationProperty> Expand(Target target)
        {
            if (!target.Options.TryGetValue("$expand", out string expand))
                return new List<NavigationProperty>();
            EntityType type = target.Set.EntityTypeProperty;
            // In this stub, each comma-separated $expand item must name a navigation property of
            // the addressed type. A multi-level path such as Nav1/Nav2 matches none and fails with
            // -10071, and expanded entities are not expanded any further. OData V2 $expand allows
            // such paths, and the offline engine follows them.
            return expand.Split(',').Select(name => type.NavigationProperties.FirstOrDefault(n => n.Name == name.Trim())
                ?? throw new EngineException(-10071, "Error at URL Position 0: \"" + name + "\" is not a navigation property of \"" + type.GetNamespace().Name + "." + type.Name + "\"")).ToList();
        }

        /// <summary>Changes the store and queues the change for the next flush.</summary>
        private Response Write(RequestSingle request, Target target)
        {
            string tag = request.CustomTag;
            bool link = request.payload is string && (target.Kind == Kind.Links || target.Kind == Kind.Link);
            Response done = Answer(ResponseType.None, null, 204);
            if (request.method == Method.POST && target.Kind == Kind.Set && target.Source == null)
            {
                string id = request.body != null ? CreateMedia(request, target.Set)
                    : request.payload is ModifiedEntityTypeInstance entity ? Create(entity, target.Set, tag)
                    : throw new EngineException(-10167, "The wrong type of payload was supplied for this request");
                done = Answer(ResponseType.EntityType, new EntityTypeResult { set = target.Set, instance = Instance(id, target.Set, false, new NavigationProperty[0]) }, 201);
                done.headers["Location"] = Root + id;
                done.headers["ETag"] = (string)Entities[id]["__etag"];
            }
            else if (link && (request.method == Method.POST || request.method == Method.PUT))
            {
                string other = Bound((string)request.payload, target.Set);
                if (request.method == Method.PUT)
                    foreach (JsonNode old in Linked(target.Source, target.SourceSet, target.Navigation))
                        RemoveLink(old, RequestType.UpdateRef, tag);
                Link(target.Source, target.SourceSet, target.Navigation, other, tag, request.method == Method.PUT ? RequestType.UpdateRef : RequestType.CreateRef);
            }
            else if (request.method == Method.DELETE && (target.Kind == Kind.Links || target.Kind == Kind.Link))
            {
                List<JsonNode> links = Linked(target.Source, target.SourceSet, target.Navigation)
                    .Where(l => target.Kind == Kind.Links || (string)l[Other(l, target.Source)] == target.Id).ToList();
                if (links.Count == 0)
                    throw new EngineException(-10193, "The delete link request failed because no link exists between the provided entities.");
                foreach (JsonNode old in links)
                    RemoveLink(old, RequestType.DeleteRef, tag);
            }
            else if (request.method == Method.PUT && (target.Kind == Kind.Media || (target.Kind == Kind.Entity && request.body != null)))
            {
                JsonObject record = Match(request, target.Id);
                if (!target.Set.EntityTypeProperty.MediaEntity)
                    throw new EngineException(-10221, "The provided URL is not valid for modifying a media stream.");
                SetMedia(record, request);
                JsonObject item = Enqueue("PUT", target.Id + "/$value", null, RequestType.StreamUpdate, tag, target.Id);
                item["media"] = (string)record["__media"];
                item["contentType"] = (string)record["__contentType"];
                done.headers["ETag"] = (string)record["__etag"];
            }
            else if ((request.method == Method.PUT || request.method == Method.PATCH) && target.Kind == Kind.Entity && request.payload is ModifiedEntityTypeInstance entity)
                done.headers["ETag"] = Update(Match(request, target.Id), target, entity, request.method == Method.PATCH, tag);
            else if (request.method == Method.DELETE && target.Kind == Kind.Entity)
            {
                JsonObject record = Match(request, target.Id);
                List<JsonNode> links = Links.Where(l => (string)l["e1"] == target.Id || (string)l["e2"] == target.Id).ToList();
                foreach (JsonNode old in links)
                    Links.Remove(old);
                Entities.Remove(target.Id);
                Enqueue("DELETE", target.Id, null, RequestType.Delete, tag, target.Id)["restore"] =
                    new JsonObject { ["record"] = record, ["links"] = new JsonArray(links.ToArray()) };
            }
            else
                throw new EngineException(-10166, "Invalid resource path for a " + request.method + " request");
            return done;
        }

        /// <summary>The entity's record, when the request's If-Match (if any) matches its etag.</summary>
        private JsonObject Match(RequestSingle request, string id)
        {
            JsonObject record = Entities[id].AsObject();
            string match = request.Header("If-Match");
            if (match != null && match != "*" && match != (string)record["__etag"])
                throw new EngineException(-10128, "The request on an entity failed because its etag did not match the request's conditions.", 412);
            return record;
        }

        private static string NewEtag()
        {
            return Guid.NewGuid().ToString("N");
        }

        private string Create(ModifiedEntityTypeInstance entity, EntitySet set, string tag)
        {
            EntityType type = set.EntityTypeProperty;
            if (entity.GetEntityType() != type)
                throw new EngineException(-10119, "The modify entity request failed because the provided entity was not the right type for the entity set");
            JsonObject record = Write(new JsonObject { ["__set"] = set.Name }, entity, type);
            if (type.Keys.Any(k => record[k.Name] == null))
                throw new EngineException(-10105, "An error occurred while generating a local entity id value.");
            string id = KeyId(set, k => record[k.Name]);
            if (Entities.ContainsKey(id))
                throw new EngineException(-10103, "An error occurred while executing a modification request.  Reason: " + id + " already exists");
            record["__etag"] = NewEtag();
            record["__local"] = true;
            Entities[id] = record;
            Relate(id, set, entity, tag, null);
            Enqueue("POST", set.Name, Upload(id), RequestType.Create, tag, id);
            return id;
        }

        /// <summary>Applies an update (or a merge) to the record; returns the new etag.</summary>
        private string Update(JsonObject record, Target target, ModifiedEntityTypeInstance entity, bool merge, string tag)
        {
            EntityType type = target.Set.EntityTypeProperty;
            JsonObject changes = Write(new JsonObject(), entity, type);
            foreach (Property key in type.Keys)
                changes.Remove(key.Name);
            if (!merge)
                foreach (string name in type.GetProperties().Where(p => !p.IsKeyProperty).Select(p => p.Name).Concat(type.GetComplexTypeProperties().Select(p => p.Name)))
                    if (!changes.ContainsKey(name))
                        changes[name] = null;
            foreach (var change in changes)
                record[change.Key] = change.Value?.DeepClone();
            record["__etag"] = NewEtag();
            record["__local"] = true;
            Relate(target.Id, target.Set, entity, tag, RequestType.CreateRef);
            Enqueue(merge ? "PATCH" : "PUT", target.Id, changes, merge ? RequestType.Patch : RequestType.Update, tag, target.Id);
            return (string)record["__etag"];
        }

        /// <summary>Creates the deep inserts of an entity and links them, and links its bindings.</summary>
        private void Relate(string id, EntitySet set, ModifiedEntityTypeInstance entity, string tag, RequestType? queue)
        {
            foreach (var deep in entity.deepEntities)
                Link(id, set, deep.Nav, Create(deep.Entity, TargetSet(set, deep.Nav), tag), tag, queue);
            foreach (var binding in entity.bindings)
                Link(id, set, binding.Nav, Bound(binding.Path, TargetSet(set, binding.Nav)), tag, queue);
        }

        /// <summary>The id of the existing entity of the set that a link or binding points to.</summary>
        private string Bound(string path, EntitySet set)
        {
            Target bound = null;
            try
            {
                bound = Resolve(path, true);
            }
            catch (EngineException)
            {
            }
            if (bound == null || bound.Kind != Kind.Entity || bound.Id == null || bound.Set != set)
                throw new EngineException(-10130, "The modify link request failed because the linked entity does not exist.");
            return bound.Id;
        }

        /// <summary>Adds a local link; queues it when the entity's own request does not declare it.</summary>
        private void Link(string a, EntitySet set, NavigationProperty navigation, string b, string tag, RequestType? queue)
        {
            JsonObject link = AddLink(a, set, navigation, b, true, tag);
            if (queue != null)
                Enqueue("POST", a + "/$links/" + navigation.Name, new JsonObject { ["uri"] = b }, queue.Value, tag, a)["link"] = link.DeepClone();
        }

        /// <summary>What the server gets for an entity: its record with its id and the links it declares.</summary>
        private JsonObject Upload(string id)
        {
            JsonObject body = Entities[id].DeepClone().AsObject();
            foreach (string flag in new[] { "__set", "__etag", "__local", "__error", "__deleteError" })
                body.Remove(flag);
            body["__id"] = id;
            JsonObject links = new JsonObject();
            foreach (var declared in Links.Where(l => (string)l["src"] == id).GroupBy(l => (string)l["nav"]))
                links[declared.Key] = new JsonArray(declared.Select(l => (JsonNode)(string)l[Other(l, id)]).ToArray());
            body["__links"] = links;
            return body;
        }

        /// <summary>A media entity with a generated key and the bytes of the request.</summary>
        private string CreateMedia(RequestSingle request, EntitySet set)
        {
            EntityType type = set.EntityTypeProperty;
            if (!type.MediaEntity)
                throw new EngineException(-10221, "The provided URL is not valid for modifying a media stream.");
            JsonObject record = new JsonObject { ["__set"] = set.Name };
            List<JsonObject> members = Entities.Where(e => (string)e.Value["__set"] == set.Name).Select(e => e.Value.AsObject()).ToList();
            foreach (Property key in type.Keys)
                record[key.Name] = key.Type == EdmType.Guid || key.Type == EdmType.String ? Guid.NewGuid().ToString()
                    : (JsonNode)(members.Select(m => m[key.Name].Deserialize<long>()).DefaultIfEmpty(0).Max() + 1);
            string id = KeyId(set, k => record[k.Name]);
            SetMedia(record, request);
            Entities[id] = record;
            Enqueue("POST", set.Name, Upload(id), RequestType.StreamCreate, request.CustomTag, id);
            return id;
        }

        private static void SetMedia(JsonObject record, RequestSingle request)
        {
            record["__contentType"] = request.Header("Content-Type");
            record["__media"] = Convert.ToBase64String(request.body.ToArray());
            record["__etag"] = NewEtag();
            record["__local"] = true;
        }

        /// <summary>
        /// Query operations and change sets run in order. A write outside a change set, a read or a
        /// media write inside one, or an empty batch or change set fails the whole batch.
        /// </summary>
        public ResponseBatch ExecuteRequest(RequestBatch request)
        {
            ResponseBatch response = new ResponseBatch { StatusCode = 202 };
            Error error = new Error();
            if (EngineException.Fill(error, () =>
            {
                lock (sync)
                    CheckOpen();
                if (request.items.Count == 0)
                    throw new EngineException(-10169, "The batch request failed because it does not contain any query operations or changesets.");
                foreach (object item in request.items)
                {
                    if (item is RequestSingle single && single.method != Method.GET)
                        throw new EngineException(-10168, "The batch request failed because a non-read request was found outside of a changeset.");
                    if (item is ChangeSet changeSet && changeSet.operations.Count == 0)
                        throw new EngineException(-10170, "The batch request failed because it contains an empty change set.");
                    if (item is ChangeSet reads && reads.operations.Any(o => o.method == Method.GET))
                        throw new EngineException(-10181, "The batch request failed because it contains a read request within a changeset.");
                    if (item is ChangeSet media && media.operations.Any(o => o.body != null))
                        throw new EngineException(-10246, "Modifying a media stream in a batch request is not supported.");
                }
            }))
            {
                response.error = error;
                return response;
            }
            foreach (object item in request.items)
                response.items.Add(item is RequestSingle single ? new ResponseBatchItem { response = ExecuteRequest(single) }
                    : new ResponseBatchItem { changeSet = new ChangesetResponse { Responses = ((ChangeSet)item).operations.Select(o => ExecuteRequest(o)).ToList() } });
            return response;
        }

        public EntityType GetEntityTypeByName(string name, Error error)
        {
            EntityType type = null;
            EngineException.Fill(error, () =>
            {
                type = edm.Namespaces.SelectMany(ns => ns.EntityTypes).FirstOrDefault(t => t.GetNamespace().Name + "." + t.Name == name)
                    ?? throw new EngineException(-10158, "\"" + name + "\" is an invalid entity type");
            });
            return type;
        }

        public PayloadType PayloadTypeFromURL(string url, Method method, Error error)
        {
            PayloadType type = PayloadType.NONE;
            EngineException.Fill(error, () =>
            {
                lock (sync)
                {
                    Kind kind = Resolve(url, false).Kind;
                    if (method == Method.POST && kind == Kind.Set)
                        type = PayloadType.EntityUnspecified;
                    else if (method == Method.GET)
                        type = kind == Kind.Set ? PayloadType.EntitySetUnspecified : kind == Kind.Entity ? PayloadType.EntityUnspecified
                            : kind == Kind.Property || kind == Kind.PropertyValue ? PayloadType.PrimitiveValueUnspecified
                            : kind == Kind.Complex ? PayloadType.ComplexValueUnspecified : kind == Kind.Media ? PayloadType.StreamUnspecified : PayloadType.NONE;
                }
            });
            return type;
        }

        public EntitySet EntitySetFromURL(string url, Error error)
        {
            EntitySet set = null;
            EngineException.Fill(error, () =>
            {
                lock (sync)
                {
                    Target target = Resolve(url, false);
                    if (target.Kind != Kind.Set && target.Kind != Kind.Entity)
                        throw new EngineException(-10188, "The provided URL \"" + url + "\" does not resolve to an entity set or entity type");
                    set = target.Set;
                }
            });
            return set;
        }
    }
}
