// Stand-in for the offline engine (lodatawinrt): entity and complex type instances, inline
// (expanded) entities and links, as requests carry them and answers give them.
using System.Collections.Generic;
using System.Linq;

namespace lodatawinrt
{
    public abstract class TypeInstance
    {
        internal readonly Dictionary<string, Value> values = new Dictionary<string, Value>();
        internal readonly Dictionary<string, ComplexTypeInstance> complexValues = new Dictionary<string, ComplexTypeInstance>();

        /// <summary>Null when the instance holds no value for the property.</summary>
        public Value GetProperty(Property property)
        {
            values.TryGetValue(property.Name, out Value value);
            return value;
        }

        public void SetProperty(Property property, Value value)
        {
            values[property.Name] = value;
        }

        public ComplexTypeInstance GetComplexProperty(ComplexTypeProperty property)
        {
            complexValues.TryGetValue(property.Name, out ComplexTypeInstance value);
            return value;
        }

        public void SetComplexProperty(ComplexTypeProperty property, ComplexTypeInstance value)
        {
            complexValues[property.Name] = value;
        }
    }

    public class ComplexTypeInstance : TypeInstance
    {
        private bool isNull;

        public ComplexTypeInstance(ComplexType type, ArenaAllocator allocator)
        {
        }

        public void SetNull(bool isNull)
        {
            this.isNull = isNull;
        }

        public bool IsNull()
        {
            return isNull;
        }
    }

    public class EntityTypeInstance : TypeInstance
    {
        internal readonly Dictionary<string, InlineEntities> inline = new Dictionary<string, InlineEntities>();

        public string ETag { get; set; }
        public string EntityID { get; set; }
        public string EditLink { get; set; }
        public bool IsLocal { get; internal set; }
        public bool IsFromLocalRelationship { get; internal set; }
        public bool InErrorState { get; internal set; }
        public bool IsDeleteError { get; internal set; }
        public string MediaReadLink { get; internal set; }
        public string MediaEditLink { get; internal set; }
        public string MediaContentType { get; internal set; }
        public string MediaETag { get; internal set; }
        public bool MediaStreamIsOffline { get; internal set; }
        public string ServerMediaReadLink { get; internal set; }
        public string ServerMediaEditLink { get; internal set; }

        /// <summary>Null when the navigation property was not expanded.</summary>
        public InlineEntities GetInlineEntities(NavigationProperty navigationProperty)
        {
            inline.TryGetValue(navigationProperty.Name, out InlineEntities result);
            return result;
        }
    }

    /// <summary>An entity as a create or update request carries it, with deep inserts and bindings.</summary>
    public class ModifiedEntityTypeInstance : EntityTypeInstance
    {
        private readonly EntityType type;
        internal readonly List<(NavigationProperty Nav, ModifiedEntityTypeInstance Entity)> deepEntities =
            new List<(NavigationProperty, ModifiedEntityTypeInstance)>();
        internal readonly List<(NavigationProperty Nav, string Path)> bindings = new List<(NavigationProperty, string)>();

        public ModifiedEntityTypeInstance(EntityType type, ArenaAllocator allocator)
        {
            this.type = type;
        }

        public EntityType GetEntityType()
        {
            return type;
        }

        public void AddDeepEntity(NavigationProperty navigationProperty, ModifiedEntityTypeInstance entity)
        {
            deepEntities.Add((navigationProperty, entity));
        }

        public void AddEntityBinding(NavigationProperty navigationProperty, string path)
        {
            bindings.Add((navigationProperty, path));
        }
    }

    public class InlineEntities
    {
        private readonly Multiplicity multiplicity;

        internal InlineEntities(Multiplicity multiplicity, List<EntityTypeInstance> instances)
        {
            this.multiplicity = multiplicity;
            EntityTypeInstances = instances;
        }

        public IReadOnlyList<EntityTypeInstance> EntityTypeInstances { get; }

        public Multiplicity GetMultiplicity()
        {
            return multiplicity;
        }

        /// <summary>The one entity of a single-valued end, or null.</summary>
        public EntityTypeInstance GetEntityTypeInstance()
        {
            return EntityTypeInstances.FirstOrDefault();
        }
    }

    public class Link
    {
        public string URI { get; internal set; }
        public bool IsLocal { get; internal set; }
        public bool InErrorState { get; internal set; }
        public bool IsDeleteError { get; internal set; }
    }
}
