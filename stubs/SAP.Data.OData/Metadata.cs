// Stand-in for the OData client library's metadata model (SAP.Data.OData.Metadata).
using System.Collections.Generic;
using System.Xml.Linq;

namespace SAP.Data.OData.Metadata
{
    public enum EdmType
    {
        Null, Boolean, Byte, SByte, Int16, Int32, Int64, Single, Double, Decimal, String, Guid,
        DateTime, DateTimeOffset, Binary, Time, ComplexType
    }

    public interface IODataMetadata : IODataPayload
    {
        IReadOnlyCollection<string> Namespaces { get; }
        IReadOnlyDictionary<string, IODataMetaEntityType> EntityTypes { get; }
        IReadOnlyDictionary<string, IODataMetaComplexType> ComplexTypes { get; }
        IReadOnlyDictionary<string, IODataMetaEntityContainer> EntityContainers { get; }
        XElement ToXml();
    }

    /// <summary>Types and containers are keyed by their qualified name.</summary>
    public class ODataMetadata : IODataMetadata
    {
        public ODataMetadata(IReadOnlyCollection<string> namespaces, Dictionary<string, IODataMetaEntityType> entityTypes,
            Dictionary<string, IODataMetaComplexType> complexTypes, Dictionary<string, IODataMetaEntityContainer> entityContainers)
        {
            Namespaces = namespaces;
            EntityTypes = entityTypes;
            ComplexTypes = complexTypes;
            EntityContainers = entityContainers;
        }

        public IReadOnlyCollection<string> Namespaces { get; }
        public IReadOnlyDictionary<string, IODataMetaEntityType> EntityTypes { get; }
        public IReadOnlyDictionary<string, IODataMetaComplexType> ComplexTypes { get; }
        public IReadOnlyDictionary<string, IODataMetaEntityContainer> EntityContainers { get; }

        public virtual XElement ToXml()
        {
            return null;
        }
    }

    public interface IODataMetaProperty
    {
        EdmType Type { get; }
        string TypeName { get; }
        bool IsKey { get; }
    }

    /// <summary>The name (its key in the type), facets and annotations are accepted and not kept.</summary>
    public class ODataMetaProperty : IODataMetaProperty
    {
        public ODataMetaProperty(string name, EdmType type, string typeName, bool isKey,
            IReadOnlyDictionary<string, string> facets, IReadOnlyDictionary<string, string> annotations)
        {
            Type = type;
            TypeName = typeName;
            IsKey = isKey;
        }

        public EdmType Type { get; }
        public string TypeName { get; }
        public bool IsKey { get; }
    }

    public interface IODataMetaNavigationProperty
    {
        string TypeName { get; }
        bool IsCollection { get; }
    }

    /// <summary>The name (its key in the type) is accepted and not kept.</summary>
    public class ODataMetaNavigationProperty : IODataMetaNavigationProperty
    {
        public ODataMetaNavigationProperty(string name, string typeName, bool isCollection)
        {
            TypeName = typeName;
            IsCollection = isCollection;
        }

        public string TypeName { get; }
        public bool IsCollection { get; }
    }

    public interface IODataMetaComplexType
    {
        IReadOnlyDictionary<string, IODataMetaProperty> Properties { get; }
    }

    /// <summary>The name (its key in the metadata) is accepted and not kept.</summary>
    public class ODataMetaComplexType : IODataMetaComplexType
    {
        public ODataMetaComplexType(string name, Dictionary<string, IODataMetaProperty> properties)
        {
            Properties = properties;
        }

        public IReadOnlyDictionary<string, IODataMetaProperty> Properties { get; }
    }

    public interface IODataMetaEntityType : IODataMetaComplexType
    {
        IReadOnlyDictionary<string, IODataMetaNavigationProperty> NavigationProperties { get; }
        IReadOnlyList<string> KeyProperties { get; }
    }

    /// <summary>Annotations are accepted and not kept.</summary>
    public class ODataMetaEntityType : ODataMetaComplexType, IODataMetaEntityType
    {
        public ODataMetaEntityType(string name, Dictionary<string, IODataMetaProperty> properties,
            Dictionary<string, IODataMetaNavigationProperty> navigationProperties,
            IReadOnlyDictionary<string, string> annotations, List<string> keyProperties)
            : base(name, properties)
        {
            NavigationProperties = navigationProperties;
            KeyProperties = keyProperties;
        }

        public IReadOnlyDictionary<string, IODataMetaNavigationProperty> NavigationProperties { get; }
        public IReadOnlyList<string> KeyProperties { get; }
    }

    public interface IODataMetaEntitySet
    {
        string EntityTypeName { get; }
    }

    /// <summary>The name (its key in the container) and annotations are accepted and not kept.</summary>
    public class ODataMetaEntitySet : IODataMetaEntitySet
    {
        public ODataMetaEntitySet(string name, string entityTypeName, IReadOnlyDictionary<string, string> annotations)
        {
            EntityTypeName = entityTypeName;
        }

        public string EntityTypeName { get; }
    }

    public interface IODataMetaEntityContainer
    {
        IReadOnlyDictionary<string, IODataMetaEntitySet> EntitySets { get; }
    }

    /// <summary>The name (its key in the metadata), association sets and function imports are accepted and not kept.</summary>
    public class ODataMetaEntityContainer : IODataMetaEntityContainer
    {
        public ODataMetaEntityContainer(string name, Dictionary<string, IODataMetaEntitySet> entitySets,
            IReadOnlyDictionary<string, object> associationSets, IReadOnlyDictionary<string, object> functionImports)
        {
            EntitySets = entitySets;
        }

        public IReadOnlyDictionary<string, IODataMetaEntitySet> EntitySets { get; }
    }
}
