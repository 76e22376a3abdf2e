// Stand-in for the offline engine (lodatawinrt): the service model (Edm) read from the OData V2
// metadata document.
using System.Collections.Generic;
using System.Linq;

namespace lodatawinrt
{
    public class Edm
    {
        internal readonly List<Namespace> namespaces = new List<Namespace>();
        internal readonly List<EntityContainer> containers = new List<EntityContainer>();

        public IReadOnlyList<Namespace> Namespaces { get { return namespaces; } }
        public IReadOnlyList<EntityContainer> EntityContainers { get { return containers; } }
        public EntityContainer DefaultEntityContainer { get; internal set; }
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

        public string Name { get; internal set; }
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
        public string Name { get; internal set; }
        public Association Association { get; internal set; }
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
