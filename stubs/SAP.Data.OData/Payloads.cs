// Stand-in for the OData client library (SAP.Data.OData): the payload types an app reads and writes.
using System;
using System.Collections.Generic;
using System.IO;

namespace SAP.Data.OData
{
    public enum ODataType
    {
        None, Entity, EntitySet, ComplexProperty, PropertyValue, PropertyCollection, Value,
        LinkProperty, LinkList, Metadata, MediaResource, Error, Exception
    }

    public enum RequestMode { Read, Create, Update, Merge, Patch, Delete }

    public enum PropertyCreationMode { All, KeysOnly, NonNullableOnly, NullableOnly }

    public enum NavigationPropertyType { None, Association, Single, Collection }

    public interface IODataPayload
    {
    }

    public interface IODataAnnotationName
    {
        string Name { get; }
        string Namespace { get; }
    }

    /// <summary>Two names are equal when their name and namespace are equal.</summary>
    public class ODataAnnotationName : IODataAnnotationName
    {
        public ODataAnnotationName(string name, string oDataNamespace)
        {
            Name = name;
            Namespace = oDataNamespace;
        }

        public string Name { get; }
        public string Namespace { get; }

        public override bool Equals(object obj)
        {
            return obj is IODataAnnotationName other && other.Name == Name && other.Namespace == Namespace;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Name, Namespace);
        }
    }

    public interface IODataProperty : IODataPayload
    {
        string Name { get; }
        object Value { get; set; }
    }

    public class ODataProperty : IODataProperty
    {
        public ODataProperty(string name, object value = null)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; set; }
    }

    public interface IODataPropertyMap : IEnumerable<IODataProperty>
    {
        /// <summary>An absent name reads as null.</summary>
        IODataProperty this[string name] { get; }
        void Set(IODataProperty property);
    }

    public class ODataPropertyMap : List<IODataProperty>, IODataPropertyMap
    {
        public ODataPropertyMap(IEnumerable<IODataProperty> properties)
        {
            if (properties != null)
                foreach (IODataProperty property in properties)
                    Set(property);
        }

        public IODataProperty this[string name]
        {
            get { return Find(p => p.Name == name); }
        }

        public void Set(IODataProperty property)
        {
            RemoveAll(p => p.Name == property.Name);
            Add(property);
        }
    }

    public interface IODataNavigationProperty
    {
        object NavigationContent { get; }
    }

    public class ODataNavigationProperty : IODataNavigationProperty
    {
        public ODataNavigationProperty(bool isExpanded, NavigationPropertyType navigationType, object navigationContent)
        {
            IsExpanded = isExpanded;
            NavigationType = navigationType;
            NavigationContent = navigationContent;
        }

        public bool IsExpanded { get; }
        public NavigationPropertyType NavigationType { get; }
        public object NavigationContent { get; set; }
        public string AssociationResourcePath { get; set; }
    }

    public interface IODataEntity : IODataPayload
    {
        string TypeName { get; }
        IODataPropertyMap Properties { get; }
        string Etag { get; }
        string ResourcePath { get; }
        string EditResourcePath { get; }
        IODataNavigationProperty GetNavigationProperty(string name);
        void SetNavigationProperty(string name, IODataNavigationProperty navigationProperty);
    }

    public class ODataEntity : IODataEntity
    {
        private readonly Dictionary<string, IODataNavigationProperty> navigationProperties;
        private readonly IReadOnlyDictionary<IODataAnnotationName, string> annotations;

        public ODataEntity(string typeName)
            : this(typeName, new Dictionary<string, IODataNavigationProperty>(), null)
        {
        }

        public ODataEntity(string typeName, Dictionary<string, IODataNavigationProperty> navigationProperties,
            IReadOnlyDictionary<IODataAnnotationName, string> annotations)
        {
            TypeName = typeName;
            this.navigationProperties = navigationProperties;
            this.annotations = annotations;
        }

        public string TypeName { get; }
        public IODataPropertyMap Properties { get; } = new ODataPropertyMap(null);
        public string Etag { get; set; }
        public string ResourcePath { get; private set; }
        public string EditResourcePath { get; private set; }
        public string MediaContentType { get; private set; }
        public Uri MediaReadLink { get; private set; }
        public Uri MediaEditLink { get; private set; }
        public string MediaEtag { get; set; }

        public void SetResourcePath(string resourcePath, string editResourcePath)
        {
            ResourcePath = resourcePath;
            EditResourcePath = editResourcePath;
        }

        public void SetMediaLink(string contentType, Uri readLink, Uri editLink)
        {
            MediaContentType = contentType;
            MediaReadLink = readLink;
            MediaEditLink = editLink;
        }

        /// <summary>Null when the entity has no navigation property of that name.</summary>
        public IODataNavigationProperty GetNavigationProperty(string name)
        {
            navigationProperties.TryGetValue(name, out IODataNavigationProperty result);
            return result;
        }

        public void SetNavigationProperty(string name, IODataNavigationProperty navigationProperty)
        {
            navigationProperties[name] = navigationProperty;
        }

        /// <summary>Null when the annotation is not defined.</summary>
        public string GetAnnotation(string oDataNamespace, string name)
        {
            string result = null;
            if (annotations != null)
                annotations.TryGetValue(new ODataAnnotationName(name, oDataNamespace), out result);
            return result;
        }
    }

    public interface IODataEntitySet : IODataPayload, IReadOnlyList<IODataEntity>
    {
    }

    public class ODataEntitySet : List<IODataEntity>, IODataEntitySet
    {
        public ODataEntitySet(string name, string nextLink, int inlineCount)
        {
            Name = name;
            NextLink = nextLink;
            InlineCount = inlineCount;
        }

        public string Name { get; }
        public string NextLink { get; }
        public int InlineCount { get; }
    }

    public interface IODataLink : IODataPayload
    {
    }

    /// <summary>A link to the entity at a resource path; it has no annotations.</summary>
    public class ODataLink : IODataLink
    {
        protected ODataLink()
        {
        }

        public ODataLink(string resourcePath)
        {
            ResourcePath = resourcePath;
        }

        public string ResourcePath { get; protected set; }

        public virtual IReadOnlyList<IODataAnnotationName> GetAnnotationNames()
        {
            return null;
        }

        public virtual string GetAnnotation(IODataAnnotationName annotationName)
        {
            return null;
        }

        public virtual string GetAnnotation(string oDataNamespace, string name)
        {
            return null;
        }
    }

    public class ODataLinkList : List<ODataLink>, IODataPayload
    {
        public ODataLinkList(IEnumerable<ODataLink> links) : base(links)
        {
        }
    }

    public class ODataRawValue : IODataPayload
    {
        public ODataRawValue(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public class ODataError : IODataPayload
    {
        public ODataError(string code, string message)
        {
            Code = code;
            Message = message;
        }

        public string Code { get; }
        public string Message { get; }
    }

    public interface IODataDownloadMediaResource : IODataPayload
    {
        Stream Stream { get; }
        string ContentType { get; }
        long ContentLength { get; }
    }

    public class ODataDownloadMediaResource : IODataDownloadMediaResource
    {
        public ODataDownloadMediaResource(Stream stream, string contentType, long contentLength)
        {
            Stream = stream;
            ContentType = contentType;
            ContentLength = contentLength;
        }

        public Stream Stream { get; }
        public string ContentType { get; }
        public long ContentLength { get; }
    }

    public interface IODataUploadMediaResource : IODataPayload
    {
        Stream InputStream { get; }
        string ContentType { get; }
    }

    public class ODataUploadMediaResource : IODataUploadMediaResource
    {
        public ODataUploadMediaResource(Stream inputStream, string contentType)
        {
            InputStream = inputStream;
            ContentType = contentType;
        }

        public Stream InputStream { get; }
        public string ContentType { get; }
    }
}
