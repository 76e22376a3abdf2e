// Stand-in for the offline engine (lodatawinrt): the library switch and the offline store. A store
// is one JSON file, <store_path>/<store_name>.udb, holding the service root, the metadata document,
// the defining requests, the entities with their links and media, the request queue and the
// registered stream requests. The first open downloads it from the server; later opens read it and
// need no server. Flush sends the queue to the server; refresh downloads the defining requests again.
// The encryption key is accepted and not used.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace lodatawinrt
{
    public static class Manager
    {
        internal static bool initialized;
        internal static readonly HashSet<string> openFiles = new HashSet<string>();

        public static void Init()
        {
            initialized = true;
        }

        public static void Fini()
        {
            initialized = false;
        }

        /// <summary>
        /// Returns a fixed string in this stub, unlike the library, which reports the version of
        /// its own build.
        /// </summary>
        public static string LibraryVersion()
        {
            return "1.0.0 (offline engine stand-in)";
        }

        public static Store CreateStore()
        {
            return new Store();
        }

        public static void DropStore(StoreInfo storeInfo, Error error)
        {
            EngineException.Fill(error, () =>
            {
                string file = Store.FileOf(storeInfo);
                lock (openFiles)
                    if (openFiles.Contains(file))
                        throw new EngineException(-10202, "The store could not be dropped. Ensure that the store is closed.");
                if (!File.Exists(file))
                    throw new EngineException(-10149, "The store could not be dropped because it was not found.");
                File.Delete(file);
            });
        }

        internal static void CheckInitialized()
        {
            if (!initialized)
                throw new EngineException(-10203, "The operation could not be performed because the library has not been globally initialized.");
        }
    }

    public partial class Store
    {
        private static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseCookies = false });
        private readonly object sync = new object();
        private string file;
        private StoreInfo info;
        private RequestFailureContext failureContext;
        private JsonObject doc;
        private Edm edm;

        internal static string FileOf(StoreInfo storeInfo)
        {
            Manager.CheckInitialized();
            return Path.GetFullPath(Path.Combine(storeInfo.store_path ?? "", storeInfo.store_name + ".udb"));
        }

        private JsonObject Entities { get { return doc["entities"].AsObject(); } }
        private JsonArray Links { get { return doc["links"].AsArray(); } }
        private JsonArray Queue { get { return doc["queue"].AsArray(); } }
        private JsonObject StreamRequests { get { return doc["streamRequests"].AsObject(); } }
        private string Root { get { return (string)doc["serviceRoot"]; } }

        public Task OpenAsync(StoreInfo storeInfo, string streamParms, Error error, RequestFailureContext failureContext)
        {
            return Task.Run(() => EngineException.Fill(error, () => Open(storeInfo, streamParms, failureContext)));
        }

        private void Open(StoreInfo storeInfo, string streamParms, RequestFailureContext failureContext)
        {
            lock (sync)
            {
                string path = FileOf(storeInfo);
                lock (Manager.openFiles)
                    if (file != null || Manager.openFiles.Contains(path))
                        throw new EngineException(-10055, "Cannot open the store because it is already open.");
                info = storeInfo;
                if (File.Exists(path))
                {
                    doc = JsonNode.Parse(File.ReadAllText(path)).AsObject();
                    edm = Edm.Parse((string)doc["metadata"]);
                }
                else
                {
                    string root = storeInfo.service_root;
                    if (string.IsNullOrEmpty(root))
                        throw new EngineException(-10138, "Error opening the store. No service root was provided.");
                    if (!Uri.TryCreate(root, UriKind.Absolute, out Uri uri) || !uri.Scheme.StartsWith("http"))
                        throw new EngineException(-10191, "The service root must be an absolute URL.");
                    doc = new JsonObject
                    {
                        ["serviceRoot"] = root.TrimEnd('/') + "/",
                        ["definingRequests"] = new JsonArray(storeInfo.DefiningRequests.Select(d => (JsonNode)new JsonObject
                            { ["name"] = d.Name, ["url"] = d.Url, ["retrieveStreams"] = d.RetrieveStreams }).ToArray()),
                        ["entities"] = new JsonObject(), ["links"] = new JsonArray(), ["queue"] = new JsonArray(),
                        ["streamRequests"] = new JsonObject()
                    };
                    string metadata = Encoding.UTF8.GetString(Get("$metadata", streamParms));
                    try
                    {
                        edm = Edm.Parse(metadata);
                    }
                    catch (Exception)
                    {
                        throw new EngineException(-10010, "An error occurred while loading the OData metadata.");
                    }
                    doc["metadata"] = metadata;
                    Download(null, streamParms, path);
                }
                lock (Manager.openFiles)
                    Manager.openFiles.Add(path);
                file = path;
                this.failureContext = failureContext;
            }
        }

        public void Close(Error error)
        {
            lock (sync)
            {
                lock (Manager.openFiles)
                    Manager.openFiles.Remove(file ?? "");
                file = null;
            }
        }

        private void CheckOpen()
        {
            if (file == null)
                throw new EngineException(-10058, "Cannot perform the requested operation because the store is not open.");
        }

        private void Save(string path = null)
        {
            File.WriteAllText(path ?? file, doc.ToJsonString());
        }

        public string GetServiceRoot()
        {
            return Root;
        }

        public Edm GetEdm()
        {
            return edm;
        }

        public bool GetRequestQueueIsEmpty(Error error)
        {
            bool empty = false;
            EngineException.Fill(error, () =>
            {
                lock (sync)
                {
                    CheckOpen();
                    empty = Queue.Count == 0;
                }
            });
            return empty;
        }

        public StreamWriter CreateStreamWriter(RequestSingle request, Error error)
        {
            request.body = new MemoryStream();
            return new StreamWriter(request.body);
        }

        /// <summary>Its media is downloaded by every refresh.</summary>
        public void RegisterStreamRequest(string name, string path, Error error)
        {
            EngineException.Fill(error, () =>
            {
                lock (sync)
                {
                    CheckOpen();
                    if (string.IsNullOrEmpty(name))
                        throw new EngineException(-10229, "An empty or null media stream request name was provided.");
                    if (StreamRequests.ContainsKey(name))
                        throw new EngineException(-10227, "A request with name \"" + name + "\" already exists.");
                    Target target = Resolve(path, false);
                    if (target.Kind != Kind.Set && target.Kind != Kind.Entity)
                        throw new EngineException(-10217, "\"" + path + "\" is not a media entity.  A URL that references a media entity is required when registering a media stream request.");
                    EntityType type = target.Set.EntityTypeProperty;
                    if (!type.MediaEntity)
                        throw new EngineException(-10218, "\"" + type.GetNamespace().Name + "." + type.Name + "\" is not a media entity and therefore cannot be used to register a media stream request.");
                    StreamRequests[name] = path;
                    Save();
                }
            });
        }

        public void UnregisterStreamRequest(string name, Error error)
        {
            EngineException.Fill(error, () =>
            {
                lock (sync)
                {
                    CheckOpen();
                    if (!StreamRequests.Remove(name))
                        throw new EngineException(-10219, "\"" + name + "\" is not a media stream request and therefore cannot be unregistered.");
                    Save();
                }
            });
        }

        public Task RefreshAsync(string subset, string streamParms, Error error)
        {
            return Task.Run(() => EngineException.Fill(error, () =>
            {
                lock (sync)
                {
                    CheckOpen();
                    Download(subset, streamParms, file);
                }
            }));
        }

        /// <summary>
        /// Downloads the defining requests (only the one named by subset when it is given) and
        /// replaces what the store holds from their sets, keeping entities with queued writes; then
        /// the media that stream requests and defining requests with retrieve streams address. The
        /// store changes only when every download succeeds.
        /// </summary>
        private void Download(string subset, string streamParms, string path)
        {
            List<JsonNode> requests = doc["definingRequests"].AsArray()
                .Where(d => string.IsNullOrEmpty(subset) || (string)d["name"] == subset).ToList();
            if (requests.Count == 0 && !string.IsNullOrEmpty(subset))
                throw new EngineException(-10133, "A defining request with name \"" + subset + "\" does not exist");
            JsonObject saved = doc;
            doc = doc.DeepClone().AsObject();
            try
            {
                HashSet<string> pending = new HashSet<string>(Queue.Select(q => (string)q["id"]).Where(id => id != null));
                List<string> media = new List<string>();
                foreach (JsonNode request in requests)
                {
                    EntitySet set = Resolve((string)request["url"], false).Set;
                    JsonArray items = JsonNode.Parse(Get((string)request["url"], streamParms)).AsArray();
                    foreach (var entity in Entities.Where(e => (string)e.Value["__set"] == set.Name && !pending.Contains(e.Key)).ToList())
                        Entities.Remove(entity.Key);
                    foreach (JsonNode link in Links.Where(l => !(bool)l["local"] && SetOf((string)l["src"]) == set.Name).ToList())
                        Links.Remove(link);
                    foreach (JsonObject item in items)
                    {
                        string id = (string)item["__id"];
                        foreach (var declared in item["__links"]?.AsObject() ?? new JsonObject())
                            foreach (JsonNode other in declared.Value.AsArray())
                                AddLink(id, set, set.EntityTypeProperty.NavigationProperties.First(n => n.Name == declared.Key), (string)other, false);
                        if (pending.Contains(id))
                            continue;
                        JsonObject record = item.DeepClone().AsObject();
                        record.Remove("__id");
                        record.Remove("__links");
                        record.Remove("__media");
                        record["__set"] = set.Name;
                        Entities[id] = record;
                    }
                    if ((bool)request["retrieveStreams"])
                        media.Add(set.Name);
                }
                media.AddRange(StreamRequests.Select(s => (string)s.Value));
                foreach (string id in media.SelectMany(m => Addressed(Resolve(m, false))).Distinct().Where(id => !pending.Contains(id)).ToList())
                {
                    HttpResponseMessage response = Check(Send(HttpMethod.Get, id + "/$value", null, streamParms));
                    Entities[id]["__media"] = Convert.ToBase64String(response.Content.ReadAsByteArrayAsync().Result);
                    Entities[id]["__contentType"] = response.Content.Headers.ContentType?.ToString();
                }
                Save(path);
            }
            catch (Exception)
            {
                doc = saved;
                throw;
            }
        }

        /// <summary>The existing media entities a set or entity target addresses.</summary>
        private IEnumerable<string> Addressed(Target target)
        {
            if (!target.Set.EntityTypeProperty.MediaEntity)
                return Enumerable.Empty<string>();
            if (target.Kind == Kind.Entity)
                return Entities.ContainsKey(target.Id) ? new[] { target.Id } : Enumerable.Empty<string>();
            return Entities.Where(e => (string)e.Value["__set"] == target.Set.Name).Select(e => e.Key);
        }

        /// <summary>
        /// Sends the queue to the server in order. A request the server rejects leaves the queue,
        /// flags its entity or link, and is reported to the failure context once the flush ends.
        /// A server that cannot be reached stops the flush and keeps the rest of the queue.
        /// </summary>
        public void FlushQueuedRequests(string streamParms, Error error)
        {
            List<ModifyRequestFailure> failures = new List<ModifyRequestFailure>();
            RequestFailureContext context = failureContext;
            EngineException.Fill(error, () =>
            {
                lock (sync)
                {
                    CheckOpen();
                    try
                    {
                        while (Queue.Count > 0)
                        {
                            Flush(Queue[0].AsObject(), streamParms, failures);
                            Queue.RemoveAt(0);
                        }
                    }
                    finally
                    {
                        Save();
                    }
                }
            });
            if (context != null)
                foreach (ModifyRequestFailure failure in failures)
                    context.callback(failure, context.data);
        }

        private void Flush(JsonObject item, string streamParms, List<ModifyRequestFailure> failures)
        {
            string path = (string)item["path"], id = (string)item["id"];
            HttpContent content = null;
            if (item["media"] != null)
            {
                content = new ByteArrayContent(Convert.FromBase64String((string)item["media"]));
                content.Headers.TryAddWithoutValidation("Content-Type", (string)item["contentType"]);
            }
            else if (item["body"] != null)
                content = new StringContent(item["body"].ToJsonString(), Encoding.UTF8, "application/json");
            HttpResponseMessage response = Send(new HttpMethod((string)item["method"]), path, content, streamParms);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
                Check(response);
            string text = response.Content.ReadAsStringAsync().Result;
            JsonObject link = item["link"]?.AsObject();
            JsonNode flagged = link == null ? null : Links.FirstOrDefault(l => SameLink(l, link));
            if (response.IsSuccessStatusCode)
            {
                if (id != null && Entities[id] is JsonObject record)
                {
                    if (text.StartsWith("{") && JsonNode.Parse(text)["__etag"] is JsonNode etag)
                        record["__etag"] = (string)etag;
                    record.Remove("__local");
                    record.Remove("__error");
                    foreach (JsonNode declared in Links.Where(l => (string)l["src"] == id))
                        declared["local"] = false;
                }
                if (flagged != null)
                    flagged["local"] = false;
                return;
            }
            JsonObject answer = text.StartsWith("{") ? JsonNode.Parse(text).AsObject() : new JsonObject();
            failures.Add(new ModifyRequestFailure
            {
                ReqType = Enum.Parse<RequestType>((string)item["type"]), ResponseCode = (int)response.StatusCode,
                ErrorCode = (string)answer["code"], ErrorMessage = (string)answer["message"], InnerError = answer["innererror"]?.ToString(),
                CustomTag = (string)item["tag"], RequestUrl = Root + path
            });
            if (item["restore"] is JsonObject restore)
            {
                JsonObject record = restore["record"].DeepClone().AsObject();
                record["__error"] = true;
                record["__deleteError"] = true;
                Entities[id] = record;
                foreach (JsonNode restored in restore["links"].AsArray())
                    Links.Add(restored.DeepClone());
            }
            else if (flagged != null)
                flagged["error"] = true;
            else if (id != null && Entities[id] is JsonObject record)
                record["__error"] = true;
        }

        /// <summary>The body of a GET under the service root; any failure is a network error.</summary>
        private byte[] Get(string path, string streamParms)
        {
            return Check(Send(HttpMethod.Get, path, null, streamParms)).Content.ReadAsByteArrayAsync().Result;
        }

        private static HttpResponseMessage Check(HttpResponseMessage response)
        {
            if (response.StatusCode == HttpStatusCode.Unauthorized)
                throw new EngineException(-10207, "Communication with the server failed due to invalid authentication");
            if (!response.IsSuccessStatusCode)
                throw new EngineException(-10204, "Communication with the server failed with status code: " + (int)response.StatusCode);
            return response;
        }

        /// <summary>
        /// Sends a request under the service root with the custom headers and cookies of the store
        /// info, its extra stream parameters and streamParms ("custom_header=Name:Value;" and
        /// "set_cookie=name=value;" with the cookie escapes undone; other parameters are ignored).
        /// </summary>
        private HttpResponseMessage Send(HttpMethod method, string path, HttpContent content, string streamParms)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, Root + path.TrimStart('/')) { Content = content };
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>(info.Headers);
            List<KeyValuePair<string, string>> cookies = new List<KeyValuePair<string, string>>(info.Cookies);
            foreach (string parm in ((info.extra_stream_parms ?? "") + ";" + streamParms).Split(';'))
            {
                if (parm.StartsWith("custom_header=") && parm.IndexOf(':') > 0)
                    headers.Add(new KeyValuePair<string, string>(parm.Substring(14, parm.IndexOf(':') - 14), parm.Substring(parm.IndexOf(':') + 1)));
                if (parm.StartsWith("set_cookie=") && parm.IndexOf('=', 11) > 0)
                    cookies.Add(new KeyValuePair<string, string>(parm.Substring(11, parm.IndexOf('=', 11) - 11), parm.Substring(parm.IndexOf('=', 11) + 1)
                        .Replace("%20", " ").Replace("%2C", ",").Replace("%3B", ";").Replace("%5C", "\\")));
            }
            foreach (var header in headers)
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            if (cookies.Count > 0)
                request.Headers.TryAddWithoutValidation("Cookie", string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value)));
            try
            {
                return http.Send(request);
            }
            catch (HttpRequestException e) when (e.InnerException is SocketException s && s.SocketErrorCode == SocketError.HostNotFound)
            {
                throw new EngineException(-10208, "Communication with the server because the host could not be found");
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                throw new EngineException(-10205, "Failed to establish a socket connection to the server");
            }
        }
    }
}
