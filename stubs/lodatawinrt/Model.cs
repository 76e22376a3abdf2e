// Stand-in for the offline engine (lodatawinrt): the service model (Edm) read from the OData V2
// metadata document.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace lodatawinrt
{
    public class Edm
    {
        internal readonly List<Namespace> namespaces = new List<Namespace>();
        internal readonly List<EntityContainer> containers = new List<EntityContainer>();

        public IReadOnlyList<Namespace> Namespaces { get { return namespaces; } }
        public IReadOnlyList<EntityContainer> EntityContainers { get { return containers; } }
        public EntityContainer DefaultEntityContainer { get; internal set; }

        /// <summary>Reads an OData V2 metadata document (CSDL).</summary>
        internal static Edm Parse(string xml)
        {
            Edm edm = new Edm();
            List<XElement> schemas = XDocument.Parse(xml).Descendants().Where(e => e.Name.LocalName == "Schema").ToList();
            Dictionary<string, StructuralType> types = new Dictionary<string, StructuralType>();
            Dictionary<string, Association> associations = new Dictionary<string, Association>();
            foreach (XElement schema in schemas)
            {
                Namespace ns = new Namespace { Name = Attr(schema, "Namespace") };
                edm.namespaces.Add(ns);
                foreach (XElement e in Children(schema, "EntityType"))
                {
                    EntityType type = new EntityType { Name = Attr(e, "Name"), ns = ns, MediaEntity = Attr(e, "HasStream") == "true" };
                    ns.entityTypes.Add(type);
                    types[ns.Name + "." + type.Name] = type;
                }
                foreach (XElement e in Children(schema, "ComplexType"))
                {
                    ComplexType type = new ComplexType { Name = Attr(e, "Name"), ns = ns };
                    ns.complexTypes.Add(type);
                    types[ns.Name + "." + type.Name] = type;
                }
                foreach (XElement e in Children(schema, "Association"))
                {
                    List<XElement> ends = Children(e, "End").ToList();
                    associations[ns.Name + "." + Attr(e, "Name")] = new Association
                    {
                        End1Role = Attr(ends[0], "Role"), End2Role = Attr(ends[1], "Role"),
                        End1EntityType = (EntityType)types[Attr(ends[0], "Type")],
                        End2EntityType = (EntityType)types[Attr(ends[1], "Type")],
                        End1Multiplicity = Multiplicity(Attr(ends[0], "Multiplicity")),
                        End2Multiplicity = Multiplicity(Attr(ends[1], "Multiplicity"))
                    };
                }
            }
            foreach (XElement schema in schemas)
            {
                foreach (XElement e in Children(schema, "EntityType").Concat(Children(schema, "ComplexType")))
                {
                    StructuralType type = types[Attr(schema, "Namespace") + "." + Attr(e, "Name")];
                    List<string> keys = e.Descendants().Where(k => k.Name.LocalName == "PropertyRef").Select(k => Attr(k, "Name")).ToList();
                    foreach (XElement p in Children(e, "Property"))
                    {
                        string typeName = Attr(p, "Type");
                        if (typeName.StartsWith("Edm."))
                            type.properties.Add(new Property
                            {
                                Name = Attr(p, "Name"), Type = Enum.Parse<EdmType>(typeName.Substring(4)),
                                IsKeyProperty = keys.Contains(Attr(p, "Name")), IsNullable = Attr(p, "Nullable") != "false"
                            });
                        else
                            type.complexProperties.Add(new ComplexTypeProperty
                            {
                                Name = Attr(p, "Name"), type = (ComplexType)types[typeName], IsNullable = Attr(p, "Nullable") != "false"
                            });
                    }
                    foreach (XElement n in Children(e, "NavigationProperty"))
                    {
                        Association association = associations[Attr(n, "Relationship")];
                        ((EntityType)type).navigationProperties.Add(new NavigationProperty
                        {
                            Name = Attr(n, "Name"), Relationship = association, FromRole = Attr(n, "FromRole") == association.End1Role ? 1 : 2
                        });
                    }
                }
                foreach (XElement c in Children(schema, "EntityContainer"))
                {
                    EntityContainer container = new EntityContainer { Name = Attr(c, "Name") };
                    foreach (XElement s in Children(c, "EntitySet"))
                        container.entitySets.Add(new EntitySet { Name = Attr(s, "Name"), EntityTypeProperty = (EntityType)types[Attr(s, "EntityType")] });
                    foreach (XElement s in Children(c, "AssociationSet"))
                    {
                        Association association = associations[Attr(s, "Association")];
                        Func<string, EntitySet> end = role => container.entitySets.First(set => set.Name ==
                            Attr(Children(s, "End").First(x => Attr(x, "Role") == role), "EntitySet"));
                        container.associationSets.Add(new AssociationSet
                        {
                            Name = Attr(s, "Name"), Association = association,
                            End1EntitySet = end(association.End1Role), End2EntitySet = end(association.End2Role)
                        });
                    }
                    edm.containers.Add(container);
                    if (Attr(c, "IsDefaultEntityContainer") == "true")
                        edm.DefaultEntityContainer = container;
                }
            }
            edm.DefaultEntityContainer = edm.DefaultEntityContainer ?? edm.containers.FirstOrDefault();
            return edm;
        }

        private static IEnumerable<XElement> Children(XElement e, string name)
        {
            return e.Elements().Where(c => c.Name.LocalName == name);
        }

        private static string Attr(XElement e, string name)
        {
            return e.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
        }

        private static Multiplicity Multiplicity(string text)
        {
            return text == "*" ? lodatawinrt.Multiplicity.ZeroMore : text == "1" ? lodatawinrt.Multiplicity.One : lodatawinrt.Multiplicity.ZeroOne;
        }
    }

    public class Namespace
    {
        internal readonly List<EntityType> entityTypes = new List<EntityType>();
        internal readonly List<ComplexType> complexTypes = new List<ComplexType>();

        public string Name { get; internal set; }
        public IReadOnlyList<EntityType> EntityTypes { get { return entityTypes; } }
        public IReadOnlyList<ComplexType> ComplexTypes { get { return complexTypes; } }
    }

    public abstract class StructuralType
    {
        internal Namespace ns;
        internal readonly List<Property> properties = new List<Property>();
        internal readonly List<ComplexTypeProperty> complexProperties = new List<ComplexTypeProperty>();

        public string Name { get; internal set; }

        public Namespace GetNamespace()
        {
            return ns;
        }

        public IReadOnlyList<Property> GetProperties()
        {
            return properties;
        }

        public IReadOnlyList<ComplexTypeProperty> GetComplexTypeProperties()
        {
            return complexProperties;
        }
    }

    public class EntityType : StructuralType
    {
        internal readonly List<NavigationProperty> navigationProperties = new List<NavigationProperty>();

        public IReadOnlyList<NavigationProperty> NavigationProperties { get { return navigationProperties; } }
        public bool MediaEntity { get; internal set; }

        internal IEnumerable<Property> Keys { get { return properties.Where(p => p.IsKeyProperty); } }
    }

    public class ComplexType : StructuralType
    {
    }

    public class Property
    {
        public string Name { get; internal set; }
        public EdmType Type { get; internal set; }
        public bool IsKeyProperty { get; internal set; }
        public bool IsNullable { get; internal set; }
    }

    public class ComplexTypeProperty
    {
        internal ComplexType type;

        public string Name { get; internal set; }
        public bool IsNullable { get; internal set; }

        public ComplexType GetComplexType()
        {
            return type;
        }
    }

    /// <summary>FromRole is 1 or 2: the end of the association the declaring type sits on.</summary>
    public class NavigationProperty
    {
        public string Name { get; internal set; }
        public int FromRole { get; internal set; }
        public Association Relationship { get; internal set; }
    }

    public class Association
    {
        internal string End1Role, End2Role;

        public EntityType End1EntityType { get; internal set; }
        public EntityType End2EntityType { get; internal set; }
        public Multiplicity End1Multiplicity { get; internal set; }
        public Multiplicity End2Multiplicity { get; internal set; }
    }

    public class EntitySet
    {
        public string Name { get; internal set; }
        public EntityType EntityTypeProperty { get; internal set; }
    }

    public class AssociationSet
    {
        internal string Name;
        internal Association Association;
        public EntitySet End1EntitySet { get; internal set; }
        public EntitySet End2EntitySet { get; internal set; }
    }

    public class EntityContainer
    {
        internal readonly List<EntitySet> entitySets = new List<EntitySet>();
        internal readonly List<AssociationSet> associationSets = new List<AssociationSet>();

        public string Name { get; internal set; }
        public IReadOnlyList<EntitySet> EntitySets { get { return entitySets; } }

        /// <summary>The association set of the navigation property whose declaring end is the set.</summary>
        public AssociationSet GetAssociationSet(EntitySet set, NavigationProperty navigationProperty)
        {
            return associationSets.FirstOrDefault(a => a.Association == navigationProperty.Relationship
                && (navigationProperty.FromRole == 1 ? a.End1EntitySet : a.End2EntitySet) == set);
        }
    }
}
