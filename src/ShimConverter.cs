/*
 * Converts data between the app-facing OData object model and the offline store's native types, in
 * both directions. Outgoing entities are written into store instances by ConvertToLODataEntity,
 * which fills complex properties, then simple properties, then navigation properties, and recurses
 * for deep inserts. Store entities, links, property values and metadata are turned back into OData
 * objects by the ConvertToShim methods, which recurse through complex properties and inline
 * navigation content. Both directions share one static NumberFormatInfo, so decimal text written
 * to the store can be parsed again when read back. The EdmType alias is the store's enum, and
 * EdmTypes is the OData metadata enum.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using lodatawinrt;
using SAP.Data.OData.Metadata;
using EdmType = lodatawinrt.EdmType;
using EdmTypes = SAP.Data.OData.Metadata.EdmType;
using ValueType = lodatawinrt.ValueType;

namespace SAP.Data.OData.Offline.Store
{
	internal class ShimConverter
	{
		#region " Private: Constants "

    /// <summary>
    /// Annotation names attached to converted entities and links. Each is paired with the
    /// vocabulary namespace below to form an ODataAnnotationName key.
    /// </summary>
    private const string IS_LOCAL_ANNOTATION = "islocal";
    private const string ERROR_STATE_ANNOTATION = "inErrorState";
    private const string DELETE_ERROR_ANNOTATION = "isDeleteError";
    private const string FROM_LOCAL_RELATIONSHIP_ANNOTATION = "fromlocalrelationship";
    private const string SERVER_MEDIA_EDIT_LINK_ANNOTATION = "serverMediaEditLink";
    private const string SERVER_MEDIA_READ_LINK_ANNOTATION = "serverMediaReadLink";
    private const string MEDIA_STREAM_IS_OFFLINE_ANNOTATION = "mediaIsOffline";
    /// <summary>
    /// Every annotation this class adds uses this namespace, so callers read an annotation back
    /// only when they use the same name and namespace pair.
    /// </summary>
    private const string OFFLINE_VOCABULARY_NAMESPACE = "com.sap.vocabularies.Offline.v1";
		#endregion

    #region " Constructors "
    static ShimConverter()
    {
        // A fresh CultureInfo instance gives a writable NumberFormat. The group separator is
        // cleared and the decimal separator is fixed to '.', so 1234.5m is written as "1234.5"
        // whatever the thread culture, and decimal.Parse with nfi reads it back.
        nfi = new System.Globalization.CultureInfo("en-US").NumberFormat;
        nfi.NumberGroupSeparator = "";
        nfi.NumberDecimalSeparator = ".";
    }
    #endregion

    #region " Lodata Object -> Shim Object Conversion "

    #region " Lodata Object -> Shim - OData Entity "

    /// <summary>
    /// Copies navigation content from the OData entity onto the store instance. Nested entities
    /// become deep inserts, converted recursively through ConvertToLODataEntity, and string content
    /// becomes entity bindings. Navigation properties the caller never set are skipped.
    /// </summary>
    private static void FillLODataNavProps(ODataEntity srcEntity, ModifiedEntityTypeInstance tgtEntity, ArenaAllocator allocator)
    {
        IODataNavigationProperty shimNavProp = null;
        ModifiedEntityTypeInstance tgtNavProp = null;
        ODataEntity srcNavEntity = null;
        EntityType tgtNavType = null;

        // The loop runs over the store type's navigation properties, not the source entity's, so
        // source navigation properties with no match in the type are ignored.
        foreach (NavigationProperty navProp in tgtEntity.GetEntityType().NavigationProperties)
        {        
            // To support deep insert. It needs to know if users setup the Navigation Property
            // in the Entity.
            try
            {
                // A missing navigation property can surface either as a null return or as
                // KeyNotFoundException, and both are treated as "not set".
                shimNavProp = srcEntity.GetNavigationProperty(navProp.Name);
            }
            catch (KeyNotFoundException)
            {
                shimNavProp = null;
            }

            if (shimNavProp == null)
            {
                continue;
            }
                            
            // A collection as navigation content is rejected as soon as it is found. Deep entities
            // or bindings already added for earlier navigation properties stay on the target.
            if (shimNavProp.NavigationContent is IODataEntitySet)
            {
                // This is a Deep insert to EntitySet. This is not allowed.
            	throw ODataOfflineException.CreateWithCode(MessageCodeEnum.DEEP_INSERT_TO_ENTITY_SET);
            }
            else if (shimNavProp.NavigationContent is IODataEntity)
            {
                // This is a deep insert case.                   
                srcNavEntity = (ODataEntity)shimNavProp.NavigationContent;
                // FromRole tells which end of the association this entity is on, so the nested
                // entity's type is the other end. With FromRole 1, End2EntityType is used, and
                // otherwise End1EntityType.
                if (navProp.FromRole == 1)
                {
                    tgtNavType = navProp.Relationship.End2EntityType;
                }
                else
                {
                    tgtNavType = navProp.Relationship.End1EntityType;
                }

                // The nested instance is attached to the parent before it is filled. Both use the
                // same allocator, so the nested values live in the same arena as the parent.
                tgtNavProp = new ModifiedEntityTypeInstance(tgtNavType, allocator);
                tgtEntity.AddDeepEntity(navProp, tgtNavProp);
                // Recursive call to process the deep insert entity.
                ConvertToLODataEntity(srcNavEntity, tgtNavProp, allocator);
            }
            else if (shimNavProp.NavigationContent is string)
            {                
                // This is entity binding. Ignore the self link which ends with the navigation
                // property name, because it is not allowed to repeat the same navigation
                // property to both entity binding from and entity binding to.
                string strLink = (String)shimNavProp.NavigationContent;
                // For navigation property "Orders", a link "Customers(1)/Orders" is dropped.
                // ConvertToShimEntity emits exactly this form for navigation properties that were
                // not expanded, so re-sending such an entity adds no binding. Any other string,
                // such as "Orders(5)", becomes a binding.
                if (strLink != null && !strLink.EndsWith("/" + navProp.Name))
                {
                    tgtEntity.AddEntityBinding(navProp, strLink);
                }
            }               
        }
    }

	/// <summary>
	/// Convert the OData Entity to an Offline Store entity instance
	/// </summary>
	/// <param name="srcEntity">OData Entity</param>
	public static void ConvertToLODataEntity(ODataEntity srcEntity, ModifiedEntityTypeInstance tgtEntity, ArenaAllocator allocator)
	{        
		// Each of these three values is copied only when it is non-null, so a null on the source
		// leaves whatever the target already holds.
		if (srcEntity.EditResourcePath != null)
		{
			tgtEntity.EditLink = srcEntity.EditResourcePath;
		}
		if (srcEntity.ResourcePath != null)
		{
			tgtEntity.EntityID = srcEntity.ResourcePath;
		}
		if (srcEntity.Etag != null)
		{
			tgtEntity.ETag = srcEntity.Etag;
		}

        // Structural properties are filled through the target's own entity type, so only
        // properties that type declares are read from the source map.
        FillLODataEntity(tgtEntity, tgtEntity.GetEntityType(),
            srcEntity.Properties, allocator);
        
        // For a back link then it needs to set the uri.
        FillLODataNavProps(srcEntity, tgtEntity, allocator);
	}

	/// <summary>
	/// Convert the OData Entity properties to the Offline Store instance
	/// This overload is to set the nested ComplexTypeInstance 
	/// </summary>
	/// <param name="tgtEntity">The destination lodatawinrt.TypeInstance</param>
	/// <param name="tgtType">The destination lodatawinrt.StructuralType</param>
	/// <param name="srcEntity">OData Entity properties</param>
	private static void FillLODataEntity(TypeInstance tgtEntity, StructuralType tgtType, IODataPropertyMap srcEntity, ArenaAllocator allocator)
	{
		string propName = null;
		ComplexTypeInstance nestedComplexTypeInst = null;

		// First handle Complex Type properties
		foreach (ComplexTypeProperty complexTypeProp in tgtType.GetComplexTypeProperties())
		{
			// A target instance is created for every complex property in the type, even when the
			// source map lacks that property and the instance is then discarded by the continue
			// below.
			nestedComplexTypeInst = new ComplexTypeInstance(complexTypeProp.GetComplexType(), allocator);
			propName = complexTypeProp.Name;

			// The property map's indexer is expected to return null for a missing name. A missing
			// complex property leaves the target's property unset, which is different from an
			// explicit null value.
			IODataProperty srcComplexProp = srcEntity[propName];
			if (srcComplexProp == null)
				continue;

			// An explicit null value marks the nested instance as null and stores it, so the store
			// keeps a null complex value rather than no value.
			if (srcComplexProp.Value == null)
			{
				nestedComplexTypeInst.SetNull(true);
				tgtEntity.SetComplexProperty(complexTypeProp, nestedComplexTypeInst);
			}
			else
			{
				// A non-null complex value must be an ODataPropertyMap, and any other object fails
				// the cast. The nested type's own complex and simple properties are filled by this
				// same overload, so nesting can go to any depth.
				FillLODataEntity(nestedComplexTypeInst, complexTypeProp.GetComplexType(), (ODataPropertyMap)srcComplexProp.Value, allocator);

				// Use recursion to populate the complexProperty instance
				tgtEntity.SetComplexProperty(complexTypeProp, nestedComplexTypeInst);
			}
		}

		// Second handle Simple Type properties
		foreach (Property simpleProp in tgtType.GetProperties())
		{
			propName = simpleProp.Name;
			IODataProperty simpleTypeProp = srcEntity[propName];
			FillLODataEntity(tgtEntity, simpleProp, simpleTypeProp, allocator);
		}
	}

	/// <summary>
	/// Convert the OData Entity property to the Offline Store instance
	/// </summary>
	/// <param name="tgtEntity">The destination lodatawinrt.TypeInstance</param>
	/// <param name="tgtProp">The destination lodatawinrt.Property</param>
	/// <param name="srcProp">OData Entity Property</param>
	private static void FillLODataEntity(TypeInstance tgtEntity, Property tgtProp, IODataProperty srcProp, ArenaAllocator allocator)
	{
    // Writes one simple property. An absent source property (null) leaves the target unset. A
    // present property with a null value stores a null Value. Otherwise the CLR type must match
    // the Edm type exactly: no widening, so an int given for Int64 is rejected with
    // INVALID_PROPERTY_VALUE_TYPE.
    string nfStr = null;
    Value tgtPropVal = null;
    string exceptionType = null;

    // A missing property in the source map arrives here as null and leaves the target property
    // unset.
    if (srcProp == null)
      return;

    // A Value built with only the allocator is the store's null value.
    if (srcProp.Value == null)
    {
      tgtPropVal = new Value(allocator);
      tgtEntity.SetProperty(tgtProp, tgtPropVal);
      return;
    }

    // The first switch only checks the CLR type and records its name for the error message, so
    // nothing is created when the value does not match. EdmType.Null has no case here and goes
    // straight to the second switch.
    switch (tgtProp.Type)
    {
      case EdmType.Boolean:
        if (!(srcProp.Value is bool))
          exceptionType = typeof(bool).Name;
        break;                
      case EdmType.Int64:
        if (!(srcProp.Value is long))
          exceptionType = typeof(long).Name;
        break;                
      case EdmType.Int16:
        if (!(srcProp.Value is short))
          exceptionType = typeof(short).Name;
        break;
      // These four store types share the signed-byte path: the source value must be an sbyte in
      // both switches.
      case EdmType.SByte:
      case EdmType.SingleP:
      case EdmType.SingleR:
      case EdmType.StringCI:
        if (!(srcProp.Value is sbyte))
          exceptionType = typeof(sbyte).Name;
        break;
      case EdmType.Byte:
        if (!(srcProp.Value is byte))
          exceptionType = typeof(byte).Name;
        break;
      case EdmType.Int32:
        if (!(srcProp.Value is int))
          exceptionType = typeof(int).Name;
        break;
      case EdmType.Single:
        if (!(srcProp.Value is float))
          exceptionType = typeof(float).Name;
        break;
      case EdmType.Double:
        if (!(srcProp.Value is double))
          exceptionType = typeof(double).Name;
        break;
      case EdmType.Decimal:
        if (!(srcProp.Value is decimal))
          exceptionType = typeof(decimal).Name;
        break;
      case EdmType.String:
        if (!(srcProp.Value is string))
          exceptionType = typeof(string).Name;
        break;
      case EdmType.Guid:
        if (!(srcProp.Value is Guid))
          exceptionType = typeof(Guid).Name;
        break;
      case EdmType.DateTime:
        if (!(srcProp.Value is DateTime))
          exceptionType = typeof(DateTime).Name;
        break;
      case EdmType.DateTimeOffset:
        if (!(srcProp.Value is DateTimeOffset))
          exceptionType = typeof(DateTimeOffset).Name;
        break;
      case EdmType.Binary:
        if (!(srcProp.Value is byte[]))
          exceptionType = typeof(byte[]).Name;
        break;
      case EdmType.Time:
        if (!(srcProp.Value is TimeSpan))
          exceptionType = typeof(TimeSpan).Name;
        break;
    }            
    // The message carries the property name and the expected CLR type name, for example "Int64"
    // for a long property given an int.
    if (exceptionType != null)
    {
        throw ODataOfflineException.CreateWithCode(MessageCodeEnum.INVALID_PROPERTY_VALUE_TYPE, tgtProp.Name, exceptionType);
    }

    // Every value reaching this switch has passed the type check above, so the unboxing casts here
    // match the boxed type.
    switch (tgtProp.Type)
    {
      case EdmType.Boolean:
        tgtPropVal = Value.CreateBooleanValue(allocator, ((bool)srcProp.Value));
        break;
      case EdmType.Int64:
        tgtPropVal = Value.CreateInt64Value(allocator, ((long)srcProp.Value));
        break;
      case EdmType.Int16:
        tgtPropVal = Value.CreateInt16Value(allocator, ((short)srcProp.Value));                
        break;
      // An sbyte is widened to Int16 for storage. ConvertToShimSimpleProperty reverses this with a
      // checked cast back to sbyte.
      case EdmType.SByte:
      case EdmType.SingleP:
      case EdmType.SingleR:
      case EdmType.StringCI:
        tgtPropVal = Value.CreateInt16Value(allocator, (sbyte)srcProp.Value);           
        break;
      case EdmType.Byte:
        tgtPropVal = Value.CreateByteValue(allocator, ((byte)srcProp.Value));
        break;
      case EdmType.Int32:
        tgtPropVal = Value.CreateInt32Value(allocator, ((int)srcProp.Value));
        break;
      case EdmType.Decimal:
        // Decimals are stored as text so no precision is lost, formatted with the shared nfi. For
        // example, 12.50m is written as "12.50", because "G" on a decimal keeps its scale.
        tgtPropVal = Value.CreateStringValue(allocator, ((decimal)srcProp.Value).ToString("G", nfi));
        break;
      case EdmType.Single:
        tgtPropVal = Value.CreateFloatValue(allocator, ((float)srcProp.Value));
        break;
      case EdmType.Double:
        tgtPropVal = Value.CreateDoubleValue(allocator, ((double)srcProp.Value));
        break;
      case EdmType.String:
        tgtPropVal = Value.CreateStringValue(allocator, ((string)srcProp.Value));            
        break;
      case EdmType.Guid:
        tgtPropVal = Value.CreateStringValue(allocator, ((Guid)srcProp.Value).ToString());
        break;
      case EdmType.DateTime:
        // An Unspecified kind is relabelled as UTC without shifting the clock value. Local and Utc
        // values are passed on with their kind unchanged.
        DateTime dateTime = (DateTime)srcProp.Value;
        if (dateTime.Kind == DateTimeKind.Unspecified)
        {
            dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
        }
        tgtPropVal = Value.CreateDateTimeValue(allocator, dateTime);
        break;
      case EdmType.Binary:
        byte[] binVal = (byte[])srcProp.Value;
        // The byte length is passed alongside the array, and an empty array gives a zero-length
        // binary value.
        tgtPropVal = new Value(allocator, binVal, (uint)binVal.Length);
        break;
      case EdmType.Time:
        // Duration() takes the absolute value, so the sign is emitted once in front and every
        // component is written as non-negative.
        TimeSpan timeSpan = (TimeSpan)srcProp.Value;
        TimeSpan duration = timeSpan.Duration();
        // Years and months are always written as zero and whole days go in the D part. For
        // example, a span of 1 day, 2 h, 3 min, 4.5 s gives "P0Y0M1DT2H3M4.500S", and minus 50 min
        // 11.387 s gives "-P0Y0M0DT0H50M11.387S". Sub-millisecond ticks are dropped, and the
        // fraction is left out entirely when the milliseconds are zero.
        nfStr = string.Format("{0}P0Y0M{1}DT{2}H{3}M{4}{5}S",
          timeSpan.Ticks < 0 ? "-" : "",
          duration.Days, duration.Hours, duration.Minutes, duration.Seconds,
          duration.Milliseconds != 0 ? "." + duration.Milliseconds.ToString("D3") : "");
        tgtPropVal = Value.CreateStringValue(allocator, nfStr);            
        break;
      case EdmType.DateTimeOffset:
        DateTimeOffset dateTimeOffset = (DateTimeOffset)srcProp.Value;
        // The literal quotes keep '-', ':' and '.' fixed whatever the culture's separators are.
        // 'fff' writes exactly three fractional digits, and K appends the value's own offset, such
        // as +02:00.
        nfStr = dateTimeOffset.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffK");
        tgtPropVal = Value.CreateStringValue(allocator, nfStr);
        break;
      // EdmType.Null stores a null Value even when the source value is non-null.
      case EdmType.Null:
        tgtPropVal = new Value(allocator);            
        break;
    }

    tgtEntity.SetProperty(tgtProp, tgtPropVal);
	}

	#endregion
	
	#region " Lodata Object -> Shim - OData MetaData "

	/// <summary>
	/// Convert the entity containers of the Offline Store metadata
	/// </summary>
	/// <param name="edm">LODATA MetaData</param>
	/// <returns>OData entity containers by name</returns>
	private static Dictionary<string, IODataMetaEntityContainer> ConvertToShimMetadataEntityContainers(Edm edm)
	{
		// The result is keyed by container name. Each container holds its entity sets keyed by set
		// name, and each set records its entity type name qualified with the namespace.
		Dictionary<string, IODataMetaEntityContainer> odataMetaEntityContainers = new Dictionary<string, IODataMetaEntityContainer>();
		Dictionary<string, IODataMetaEntitySet> odataMetaEntitySets = null;
        ODataMetaEntityContainer odataMetaEntityContainer = null;
        ODataMetaEntitySet odataMetaEntitySet = null;
		string edmEntityContainerName = null;
		string edmEntitySetName = null;
		string entityTypeName = null;

        foreach (EntityContainer edmEntityContainer in edm.EntityContainers)
        {
            edmEntityContainerName = edmEntityContainer.Name;
            odataMetaEntitySets = new Dictionary<string, IODataMetaEntitySet>();
            foreach (EntitySet edmEntitySet in edmEntityContainer.EntitySets)
            {
                edmEntitySetName = edmEntitySet.Name;
                // The qualified name has the form "Namespace.TypeName", which matches the keys
                // ConvertToShimMetadata uses for entity types.
                entityTypeName = edmEntitySet.EntityTypeProperty.GetNamespace().Name
                    + "." + edmEntitySet.EntityTypeProperty.Name;
                odataMetaEntitySet = new ODataMetaEntitySet(edmEntitySetName, entityTypeName, null);
                // The indexer overwrites, so a repeated set name keeps the last set.
                odataMetaEntitySets[edmEntitySetName] = odataMetaEntitySet;
            }

            odataMetaEntityContainer = new ODataMetaEntityContainer(edmEntityContainerName, 
                odataMetaEntitySets, null, null);
            odataMetaEntityContainers[edmEntityContainerName] = odataMetaEntityContainer;
        }

		return odataMetaEntityContainers;
	}

	/// <summary>
	/// Adds one metadata navigation property per store navigation property into shimNavProps, which
	/// the caller supplies. The target type and its multiplicity come from the association end
	/// opposite FromRole.
	/// </summary>
	private static void ConvertToShimMetadataNavigationProperties(EntityType type, Dictionary<string, IODataMetaNavigationProperty> shimNavProps)
	{
		ODataMetaNavigationProperty shimNavProp = null;
		string shimPropName = null;
		string shimPropType = null;
        EntityType targetType = null;
        Multiplicity targetMultiplicity = 0;        

        foreach (NavigationProperty edmProp in type.NavigationProperties)
        {
            shimPropName = edmProp.Name;

            // The same end selection as in FillLODataNavProps: with FromRole 1 the target is End2,
            // and otherwise End1.
            if (edmProp.FromRole == 1)
            {
                targetType = edmProp.Relationship.End2EntityType;
                targetMultiplicity = edmProp.Relationship.End2Multiplicity;
            }
            else
            {
                targetType = edmProp.Relationship.End1EntityType;
                targetMultiplicity = edmProp.Relationship.End1Multiplicity;
            }
            
            shimPropType = targetType.GetNamespace().Name + "." + targetType.Name;
            
            // The third argument is true only when the target end is ZeroMore, marking a to-many
            // navigation. Every other multiplicity is treated as to-one.
            shimNavProp = new ODataMetaNavigationProperty(shimPropName, shimPropType, 
                (targetMultiplicity == Multiplicity.ZeroMore));
            shimNavProps[shimPropName] = shimNavProp;            
        }
	}

	/// <summary>
	/// Convert Lodata Property to IODataMetaProperty
	/// </summary>
	/// <param name="type"></param>
	/// <param name="shimProps"></param>
	/// <param name="shimKeyProps"></param>
	private static void ConvertToShimMetadataProperties(StructuralType type, Dictionary<string, IODataMetaProperty> shimProps,
            List<string> shimKeyProps)
	{                
        string shimPropName = null;
        ODataMetaProperty shimProp = null;
        string shimPropComplexType = null;
        
        // Simple properties come first, and each property flagged as key is also appended to
        // shimKeyProps in declaration order, so key order follows the type's property order.
        foreach (Property edmProp in type.GetProperties())
        {
            shimPropName = edmProp.Name;
            shimProp = new ODataMetaProperty(shimPropName, 
                ConvertToShimEdmType(edmProp.Type), ConvertToShimEdmTypeString(edmProp.Type),
                edmProp.IsKeyProperty, null, null);
            shimProps[shimPropName] = shimProp;
            if (edmProp.IsKeyProperty)
            {
                shimKeyProps.Add(shimPropName);
            }
        }

        foreach (ComplexTypeProperty edmProp in type.GetComplexTypeProperties())
        {
            shimPropName = edmProp.Name;
            // The complex type name is qualified with the namespace of the declaring type, not one
            // read from the complex type itself.
            shimPropComplexType = type.GetNamespace().Name + "." + edmProp.GetComplexType().Name;
            shimProp = new ODataMetaProperty(shimPropName,
                EdmTypes.ComplexType, shimPropComplexType, false, null, null);
            shimProps[shimPropName] = shimProp;
        }
	}

	/// <summary>
	/// Builds the OData metadata view from the store's model. For each namespace it collects the
	/// qualified entity types and complex types, together with their properties, keys and
	/// navigation properties. The containers are converted last and the raw metadata text is kept
	/// for ToXml.
	/// </summary>
	public static IODataMetadata ConvertToShimMetadata(Edm edm, string metadataStr)
	{
		string localNamespace = null;
		string localTypename = null;

		List<string> nsList = new List<string>();
        Dictionary<string, IODataMetaEntityType> entityTypes = new Dictionary<string, IODataMetaEntityType>();
        Dictionary<string, IODataMetaComplexType> complexTypes = new Dictionary<string, IODataMetaComplexType>();

		// To be populated by ConvertToShimMetadataProperties()
		Dictionary<string, IODataMetaProperty> typeProperties = null;
		List<string> typeKeyProperties = null;
		Dictionary<string, IODataMetaNavigationProperty> typeNavigationProperties = null;

        ODataMetaEntityType odataMetaEntityType = null;
        ODataMetaComplexType odataMetaComplexType = null;

        foreach (Namespace ns in edm.Namespaces)
        {
            localNamespace = ns.Name;
            nsList.Add(localNamespace);

            foreach (EntityType edmEntity in ns.EntityTypes)
            {
                localTypename = localNamespace + "." + edmEntity.Name;
					// Fresh collections are created for each type, so no type shares a property,
					// key or navigation dictionary with another.
					typeProperties = new Dictionary<string, IODataMetaProperty>();
					typeKeyProperties = new List<string>();
					typeNavigationProperties = new Dictionary<string, IODataMetaNavigationProperty>();

					ConvertToShimMetadataProperties(edmEntity, typeProperties, typeKeyProperties);
					ConvertToShimMetadataNavigationProperties(edmEntity, typeNavigationProperties);

                odataMetaEntityType = new ODataMetaEntityType(localTypename, 
                    typeProperties, typeNavigationProperties, null, 
                    typeKeyProperties);

                entityTypes[localTypename] = odataMetaEntityType;
                
            }

            foreach (ComplexType edmComplexType in ns.ComplexTypes)
            {
                localTypename = localNamespace + "." + edmComplexType.Name;
					typeProperties = new Dictionary<string, IODataMetaProperty>();
					// Complex types get no key list. Only properties flagged as key would be added
					// to it.
					ConvertToShimMetadataProperties(edmComplexType, typeProperties, null);

					odataMetaComplexType = new ODataMetaComplexType(localTypename, typeProperties);
					complexTypes[localTypename] = odataMetaComplexType;
            }
        }

		// The containers are built here, after all the namespaces have been walked.
		IODataMetadata shimMetadata = new OfflineMetadata(metadataStr, nsList, entityTypes,
        		complexTypes, ConvertToShimMetadataEntityContainers(edm));
        
		return shimMetadata;
	}
	#endregion

	#region " Lodata Object -> Shim - OData Link "
		
	private static string prependServiceRoot(string serviceRoot, string url)
	{
	    if(!(url.StartsWith("http://") || url.StartsWith("https://"))) {
	        if(serviceRoot.EndsWith("/") && url.StartsWith("/")) {
	            url = url.Substring(1);
	        } else if(!serviceRoot.EndsWith("/") && !url.StartsWith("/")) {
	            serviceRoot += "/";
	        }
	        return serviceRoot + url;
	    } else {
	        return url;
	    }
	}

	/// <summary>
	/// Wraps a store link in an OData link and adds an annotation, with the value "yes", for each
	/// of the local, error and delete-error flags that is set. A flag that is not set adds no
	/// entry, rather than a "no" entry.
	/// </summary>
	public static ODataLink ConvertToShimLink(Link srcLink)
	{
        Dictionary<IODataAnnotationName, string> shimAnnotations = new Dictionary<IODataAnnotationName, string>();
        ODataLink tgtLink = new ODataOfflineLink(srcLink.URI, shimAnnotations);

        if (srcLink.IsLocal)
        {
            shimAnnotations[new ODataAnnotationName(IS_LOCAL_ANNOTATION, OFFLINE_VOCABULARY_NAMESPACE)] = "yes";
        }

        if (srcLink.InErrorState)
        {
            shimAnnotations[new ODataAnnotationName(ERROR_STATE_ANNOTATION, OFFLINE_VOCABULARY_NAMESPACE)] = "yes";
        }

        if (srcLink.IsDeleteError)
        {
            shimAnnotations[new ODataAnnotationName(DELETE_ERROR_ANNOTATION, OFFLINE_VOCABULARY_NAMESPACE)] = "yes";
        }

        return tgtLink;
	}

	#endregion

	#region " Lodata Object -> OData Object "

	/// <summary>
	/// Converts a store entity to an OData entity. The steps are: the qualified type name, the ETag
	/// and resource paths, the status annotations, media links for media entities, complex and
	/// simple properties, and then one navigation property per navigation property of the type.
	/// Inline content is converted recursively with the matching nested entity set.
	/// </summary>
	public static ODataEntity ConvertToShimEntity(EntityTypeInstance srcEntity, EntityContainer container, EntityType eType, EntitySet eSet, string serviceRoot)
	{
		ODataEntity tgtEntity = null;
		IODataEntity nestedShimEntity = null;
		ODataEntitySet nestedShimEntitySet = null;
		ODataNavigationProperty nestedShimNavProp = null;
		IODataProperty shimProp = null;
		string localTypename = null;
		string propName = null;
		Object tgtContent = null;
		NavigationPropertyType navPropType = 0;
		AssociationSet assocSet = null;
        Value srcPropValue = null;        
        ComplexTypeInstance srcCTypeInst = null;
        EntitySet nestedEntitySet = null;
        InlineEntities inlineEntities = null;
        EntityTypeInstance oneEntInst = null;
        Multiplicity m = 0;
        Dictionary<IODataAnnotationName, string> shimAnnotations = new Dictionary<IODataAnnotationName, string>();
        
        // Prepare the Entity
        localTypename = eType.GetNamespace().Name + "." + eType.Name;                
        // The annotations dictionary is filled after it is handed to the entity, and the entity
        // gets an empty navigation map that is filled at the end.
        tgtEntity = new ODataEntity(localTypename,
                new Dictionary<string, IODataNavigationProperty>(),
                shimAnnotations);

        // Set Orca & Odata2 properties
        tgtEntity.Etag = srcEntity.ETag;            
        tgtEntity.SetResourcePath(srcEntity.EntityID, srcEntity.EditLink);
        if (srcEntity.IsLocal)
        {
            shimAnnotations[new ODataAnnotationName(IS_LOCAL_ANNOTATION, OFFLINE_VOCABULARY_NAMESPACE)] = "yes";
        }

        if (srcEntity.IsFromLocalRelationship)
        {
            shimAnnotations[new ODataAnnotationName(FROM_LOCAL_RELATIONSHIP_ANNOTATION, OFFLINE_VOCABULARY_NAMESPACE)] = "yes";
        }

        if (srcEntity.InErrorState)
        {
            shimAnnotations[new ODataAnnotationName(ERROR_STATE_ANNOTATION, OFFLINE_VOCABULARY_NAMESPACE)] = "yes";
        }

        if (srcEntity.IsDeleteError)
        {
            shimAnnotations[new ODataAnnotationName(DELETE_ERROR_ANNOTATION, OFFLINE_VOCABULARY_NAMESPACE)] = "yes";
        }

        // Set Media Link in case of media entity
        if (eType.MediaEntity)
		{
            // The edit link is optional and stays null when the store has none. The read link is
            // always made absolute.
            Uri mediaEditLink = null;
            if (null != srcEntity.MediaEditLink)
            {
                mediaEditLink = new Uri(prependServiceRoot(serviceRoot,  srcEntity.MediaEditLink));
            }
            Uri mediaReadLink =  new Uri(prependServiceRoot(serviceRoot,  srcEntity.MediaReadLink));
			tgtEntity.SetMediaLink(srcEntity.MediaContentType, mediaReadLink, mediaEditLink);
			tgtEntity.MediaEtag = srcEntity.MediaETag;
        	// This annotation uses the value "true", while the status annotations above use "yes".
        	if (srcEntity.MediaStreamIsOffline)
    	    {
	            shimAnnotations[new ODataAnnotationName(MEDIA_STREAM_IS_OFFLINE_ANNOTATION, OFFLINE_VOCABULARY_NAMESPACE)] = "true";
        	}

	        // The server media links are added only when they are non-empty, so an empty string
	        // gives no annotation.
	        if (srcEntity.ServerMediaEditLink != null && !"".Equals(srcEntity.ServerMediaEditLink))
	        {
            	shimAnnotations[new ODataAnnotationName(SERVER_MEDIA_EDIT_LINK_ANNOTATION, OFFLINE_VOCABULARY_NAMESPACE)] = srcEntity.ServerMediaEditLink;
        	}

        	if (srcEntity.ServerMediaReadLink != null && !"".Equals(srcEntity.ServerMediaReadLink))
        	{
	            shimAnnotations[new ODataAnnotationName(SERVER_MEDIA_READ_LINK_ANNOTATION, OFFLINE_VOCABULARY_NAMESPACE)] = srcEntity.ServerMediaReadLink;
            }                
        }        
        
        // Complex properties are added before simple ones. A null result means the store held no
        // instance, and that property is left out of the entity.
        foreach (ComplexTypeProperty eCTypeProp in eType.GetComplexTypeProperties())
        {
            srcCTypeInst = srcEntity.GetComplexProperty(eCTypeProp);
            shimProp = ConvertToShimComplexProperty(eCTypeProp, srcCTypeInst);
            if (shimProp != null)
            {
                tgtEntity.Properties.Set(shimProp);
            }
        }

        foreach (Property eProp in eType.GetProperties())
        {
            srcPropValue = srcEntity.GetProperty(eProp);
            shimProp = ConvertToShimSimpleProperty(eProp, srcPropValue);
            if (shimProp != null)
            {
                tgtEntity.Properties.Set(shimProp);
            }
        }

        // Every NavigationProperty must be reachable. No connect means no change.                   
        foreach (NavigationProperty eProp in eType.NavigationProperties)
        {
            propName = eProp.Name;
            // Inline entities are present only when this navigation property was expanded. In
            // every other case the property becomes a deferred link.
            inlineEntities = srcEntity.GetInlineEntities(eProp);
            if (inlineEntities != null)
            {
                // The nested entity set is the opposite end of the association set that links this
                // set to the navigation target, chosen by FromRole in the same way as for types.
                assocSet = container.GetAssociationSet(eSet, eProp);
                // Only Create a entitySet association for to_many relationship. 
                m = inlineEntities.GetMultiplicity();
                if (eProp.FromRole == 1)
                {
                    nestedEntitySet = assocSet.End2EntitySet;
                }
                else
                {
                    nestedEntitySet = assocSet.End1EntitySet;
                }
                
                // To-many content becomes an entity set named after the nested set, with each
                // inline instance converted recursively. An expansion with no instances gives an
                // empty set.
                if (m == Multiplicity.ZeroMore)
                {
                    // To_Many, Create a Entity Set
                    nestedShimEntitySet = new ODataEntitySet(nestedEntitySet.Name, null, 0);
                    tgtContent = nestedShimEntitySet;
                    navPropType = NavigationPropertyType.Collection;
                    foreach (EntityTypeInstance innerInst in inlineEntities.EntityTypeInstances)
                    {
                        nestedShimEntity = ConvertToShimEntity(innerInst,
                            container, nestedEntitySet.EntityTypeProperty, nestedEntitySet,
                            serviceRoot);
                        
                        nestedShimEntitySet.Add(nestedShimEntity);
                    }
                }
                else
                {
                    // To-one content is either the converted entity or null, with the navigation
                    // still marked Single.
                    oneEntInst = inlineEntities.GetEntityTypeInstance();
                    navPropType = NavigationPropertyType.Single;
                    if (oneEntInst != null)
                    {
                        tgtContent = ConvertToShimEntity(oneEntInst,
                            container, nestedEntitySet.EntityTypeProperty, nestedEntitySet, serviceRoot);
                    }
                    else
                    {
                        tgtContent = null;
                    }
                }
            }
            else
            {
                // For example, with resource path "Customers(1)" and navigation "Orders", the
                // content is "Customers(1)/Orders". FillLODataNavProps recognises this form and
                // skips it when the entity comes back.
                tgtContent = tgtEntity.ResourcePath + "/" + propName;                       
                navPropType = NavigationPropertyType.Association;
            }

            // The first argument is true for expanded content, whether Collection or Single, and
            // false for a deferred Association.
            nestedShimNavProp = new ODataNavigationProperty(
                (navPropType == NavigationPropertyType.Collection || navPropType == NavigationPropertyType.Single),
                navPropType, tgtContent);
            // The $links path is set for every navigation property, expanded or not. For example:
            // "Customers(1)/$links/Orders".
            nestedShimNavProp.AssociationResourcePath = 
                tgtEntity.ResourcePath + "/$links/" + propName;
            tgtEntity.SetNavigationProperty(propName, nestedShimNavProp);
        }

		return tgtEntity;
	}

	/// <summary>
	/// Returns null when the store has no value, so callers leave the property out. A store null
	/// Value gives a property whose Value is null. Otherwise the switch reads the accessor that
	/// matches the property's store type.
	/// </summary>
	public static ODataProperty ConvertToShimSimpleProperty(Property srcProp, Value srcPropValue)
	{
		string propertyStrVal = null;
		ODataProperty tgtProp = null;

        if (srcPropValue == null)
        {
            return null;
        }

        tgtProp = new ODataProperty(srcProp.Name);

        // For boolean, byte, sbyte etc
		if (srcPropValue.Type == ValueType.Null)
		{
			tgtProp.Value = null;
			return tgtProp;
		}

		// A store type with no case here leaves Value unset on the returned property.
		switch (srcProp.Type)
		{
			case EdmType.Boolean:                
                tgtProp.Value = srcPropValue.GetBoolean();
				break;
			case EdmType.Int64:
                tgtProp.Value = srcPropValue.GetInt64();
				break;
			case EdmType.Int16:
                tgtProp.Value = srcPropValue.GetInt16();
				break;				
			case EdmType.SByte:
			case EdmType.SingleP:
			case EdmType.SingleR:
			case EdmType.StringCI:
				// These types are stored as Int16 by FillLODataEntity. The checked cast throws
				// OverflowException for values outside -128 to 127 rather than wrapping them.
				tgtProp.Value = checked((sbyte)srcPropValue.GetInt16());
				break;
			case EdmType.Byte:
				tgtProp.Value = srcPropValue.GetByte();
				break;
			case EdmType.Int32:
				tgtProp.Value = srcPropValue.GetInt32();
				break;
			case EdmType.Decimal:
                // An empty stored string is read as zero. Otherwise the text must parse with the
                // shared nfi, using '.' as the decimal point.
                propertyStrVal = srcPropValue.GetString();                
                if (propertyStrVal.Length == 0) propertyStrVal = "0.0";
                tgtProp.Value = decimal.Parse(propertyStrVal, nfi);
				break;
			case EdmType.Single:
                tgtProp.Value = srcPropValue.GetFloat();
				break;
			case EdmType.Double:
                tgtProp.Value = srcPropValue.GetDouble();
				break;
			case EdmType.String:                
                tgtProp.Value = srcPropValue.GetString();
				break;
			case EdmType.Guid:
				tgtProp.Value = srcPropValue.GetGuid();
				break;
			case EdmType.DateTime:
                // dto.DateTime drops the offset and has an Unspecified kind, and ToUniversalTime
                // treats an Unspecified value as local time when converting.
                DateTimeOffset dto = srcPropValue.GetDatetime();
                DateTime dateTime = dto.DateTime;
				tgtProp.Value = dateTime.ToUniversalTime();
				break;			
			case EdmType.Binary:
				tgtProp.Value = srcPropValue.GetBinary();                
				break;
			case EdmType.Time:
                // TimeSpan can't be parsed correctly if the content is
                // like "P0Y0M0DT0H50M11.387S". We have to parse this
                // parameter manually.
                int n = 1;
                // A '-' anywhere sets n to -1 for the parts read after it. A Y counts as 365 days
                // and an M before T counts as 30 days. For example, "P1Y2M3DT4H5M6.7S" gives 365 +
                // 60 + 3 = 428 days, 4 h, 5 min, 6 s and 700 ms.
                StringBuilder stringBuilder = new StringBuilder();
                bool inTimePart = false;
                bool hasMinSec = false;
                int totalDay = 0;
                int hours = 0;
                int minutes = 0;
                int seconds = 0;
                int milliseconds = 0;
                // Characters with no case, such as spaces or other letters, are skipped, so their
                // digits stay in the buffer for the next designator.
                string strTmp = srcPropValue.GetString();
                for (int x = 0; x < strTmp.Length; x++)
                {
                    char item = strTmp[x];
                    switch (item)
                    {
                        case '-':
                            n = -1;
                            break;
                        case 'P':
                            break;
                        case 'T':
                            inTimePart = true;
                            break;
                        // Each designator parses the digits gathered since the previous designator
                        // and clears the buffer. A designator with no digits before it makes
                        // int.Parse throw.
                        case 'Y':
                            totalDay += (365 * int.Parse(stringBuilder.ToString()) * n);
                            stringBuilder.Clear();
                            break;
                        case 'D':
                            totalDay += (int.Parse(stringBuilder.ToString()) * n);
                            stringBuilder.Clear();
                            break;
                        case 'H':
                            hours = (int.Parse(stringBuilder.ToString()) * n);
                            stringBuilder.Clear();
                            break;
                        // The same letter means months before T and minutes after it, which is why
                        // inTimePart is tracked.
                        case 'M':
                            if (inTimePart)
                            {
                                minutes = (int.Parse(stringBuilder.ToString()) * n);
                            }
                            else
                            {
                                totalDay += (30 * int.Parse(stringBuilder.ToString()) * n);
                            }
                            stringBuilder.Clear();
                            break;
                        case '.':
                        case 'S':
                            // For "11.387S", the "." stores 11 as seconds and sets hasMinSec. Then
                            // "S" stores 387 as milliseconds. The digits are a fraction of a second,
                            // so ".5S" gives 500 ms and digits past the third are dropped.
                            if (hasMinSec)
                            {
                                milliseconds = (int.Parse((stringBuilder.ToString() + "00").Substring(0, 3)) * n);
                            }
                            else
                            {
                                seconds = (int.Parse(stringBuilder.ToString()) * n);
                            }
                            stringBuilder.Clear();
                            // if previous character is '.', then hasMinSec == true
                            // if previous character is 'S', then hasMinSec == false or true
                            hasMinSec = item == '.';
                            break;
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                        case '8':
                        case '9':
                            stringBuilder.Append(item);
                            break;
                    }
                }
                // When the sign is negative, every component is negative, so the TimeSpan
                // constructor sums them into one negative span.
                tgtProp.Value = new TimeSpan(totalDay, hours, minutes, seconds, milliseconds);
				break;
			case EdmType.DateTimeOffset:
                DateTimeOffset dateTimeOffset;
                // If the string cannot be parsed, the value becomes default(DateTimeOffset) and no
                // exception is thrown.
                DateTimeOffset.TryParse(srcPropValue.GetString(), out dateTimeOffset);
                tgtProp.Value = dateTimeOffset;
				break;
			case EdmType.Null:
				tgtProp.Value = null;
				break;
		}

		return tgtProp;
	}

    /// <summary>
    /// Binary values are returned in their Edm literal text form. Every other type is read with
    /// GetString.
    /// </summary>
    public static string ConvertToShimRawValue(Value srcValue)
	{
        string strVal = null;
        if (srcValue.Type == ValueType.Binary)
        {
            strVal = Value.ToEdmLiteralForm(srcValue, EdmType.Binary);
        }
        else
        {
            strVal = srcValue.GetString();
        }
			
		return strVal;
	}

	/// <summary>
	/// Mirrors FillLODataEntity in reverse. A missing instance gives null, a null instance gives a
	/// property with a null Value, and otherwise nested complex properties and then simple
	/// properties go into a new property map, recursing for each level of nesting.
	/// </summary>
	public static ODataProperty ConvertToShimComplexProperty(ComplexTypeProperty srcCTypeProp, ComplexTypeInstance srcInst)
	{
        if (srcInst == null)
        {
            return null;
        }
        
        ODataPropertyMap shimPropMap = null;
		IODataProperty innerShimProp = null;
		ODataProperty tgtProp = null;
        string complexPropName = null;                
        ComplexType edmComplexType = srcCTypeProp.GetComplexType();        
        ComplexTypeInstance innerInst = null;                
        Value complexPropVal = null;                

        complexPropName = srcCTypeProp.Name;
        tgtProp = new ODataProperty(complexPropName);

        // IsNull distinguishes a stored null complex value from a missing one, which was handled
        // by the null check above.
        if (srcInst.IsNull())
        {
            tgtProp.Value = null;
        }
        else
        {
            shimPropMap = new ODataPropertyMap(null);
            tgtProp.Value = shimPropMap;

            // The property map is assigned to the property before it is filled. Null inner
            // results, meaning missing values, are left out of the map.
            foreach (ComplexTypeProperty eCtypeProp in edmComplexType.GetComplexTypeProperties())
            {
                innerInst = srcInst.GetComplexProperty(eCtypeProp); 
                innerShimProp = ConvertToShimComplexProperty(eCtypeProp, innerInst);
                if (innerShimProp != null)
                {
                    shimPropMap.Set(innerShimProp);
                }

            }

            foreach (Property eProp in edmComplexType.GetProperties())
            {
                complexPropVal = srcInst.GetProperty(eProp);
                innerShimProp = ConvertToShimSimpleProperty(eProp, complexPropVal);
                if (innerShimProp != null)
                {
                    shimPropMap.Set(innerShimProp);
                }
            }                   
        }     

        return tgtProp;
	}

	#endregion

	#region " Private: Helper Functions "

	/// <summary>
	/// Maps store types to OData metadata types. Any store type with no case, including Null, maps
	/// to EdmTypes.Null.
	/// </summary>
	private static EdmTypes ConvertToShimEdmType(EdmType edmType)
	{
		switch (edmType)
		{
			case EdmType.Boolean:
				return EdmTypes.Boolean;
			case EdmType.Int64:
				return EdmTypes.Int64;
			case EdmType.Int16:
				return EdmTypes.Int16;
			case EdmType.SByte:
				return EdmTypes.SByte;
			// Byte, SingleP, SingleR and StringCI are all reported as Byte in metadata, even
			// though FillLODataEntity expects sbyte values for the last three.
			case EdmType.Byte:
			case EdmType.SingleP:
			case EdmType.SingleR:
			case EdmType.StringCI:
				return EdmTypes.Byte;
            case EdmType.Int32:
                return EdmTypes.Int32;
			case EdmType.Decimal:
				return EdmTypes.Decimal;
			case EdmType.Single:
				return EdmTypes.Single;
			case EdmType.Double:
				return EdmTypes.Double;
			case EdmType.String:
				return EdmTypes.String;
			case EdmType.Guid:
				return EdmTypes.Guid;
			case EdmType.DateTime:
				return EdmTypes.DateTime;
			case EdmType.DateTimeOffset:
				return EdmTypes.DateTimeOffset;
			case EdmType.Binary:
				return EdmTypes.Binary;
			case EdmType.Time:
				return EdmTypes.Time;				
		}
		return EdmTypes.Null;
	}

	/// <summary>
	/// Gives the "Edm." type name that goes with ConvertToShimEdmType, and each case here matches
	/// that method's mapping. Types with no case return null.
	/// </summary>
	private static string ConvertToShimEdmTypeString(EdmType edmType)
	{
		switch (edmType)
		{
			case EdmType.Boolean:
				return "Edm.Boolean";
			case EdmType.Int64:
				return "Edm.Int64";
			case EdmType.SByte:
				return "Edm.SByte";
			case EdmType.Byte:
			case EdmType.SingleP:
			case EdmType.SingleR:
			case EdmType.StringCI:
				return "Edm.Byte";
            case EdmType.Int32:
                return "Edm.Int32";
			case EdmType.Decimal:
				return "Edm.Decimal";
			case EdmType.Single:
				return "Edm.Single";
			case EdmType.Double:
				return "Edm.Double";
			case EdmType.String:
				return "Edm.String";
			case EdmType.Guid:
				return "Edm.Guid";
			case EdmType.DateTime:
				return "Edm.DateTime";
			case EdmType.DateTimeOffset:
				return "Edm.DateTimeOffset";
			case EdmType.Binary:
				return "Edm.Binary";
			case EdmType.Time:
				return "Edm.Time";
            case EdmType.Int16:
                return "Edm.Int16";
            default:
                break;
		}

		return null;
	}
	#endregion

#endregion

		#region " Internal class "
		// Offline Metadata used for ODataOffllineStore
		private class OfflineMetadata : ODataMetadata
		{
			/// <summary>
			/// Keeps the raw metadata text and leaves the parsed element empty until ToXml is first
			/// called.
			/// </summary>
			public OfflineMetadata(string rawStr, IReadOnlyCollection<string> metaNamespaces, Dictionary<string, IODataMetaEntityType> entityTypes,
            						Dictionary<string, IODataMetaComplexType> complexTypes,
            						Dictionary<string, IODataMetaEntityContainer> metaEntityContainers)
            : base (metaNamespaces, entityTypes, complexTypes, metaEntityContainers)
            {
			    this.rawStr = rawStr;
                this.rawElem = null;
            }
            
            public override XElement ToXml()
            {
                // The text is parsed on the first call only, and later calls return the same
                // cached root element. Malformed text throws on that first call, not when the
                // metadata is built.
                if(null == rawElem) {
                    rawElem = XDocument.Parse(rawStr).Root;
                }
                return rawElem;
            }

            private XElement rawElem;
            private string rawStr;
        }
	    
    /// <summary>
    /// Shared by the decimal write and read paths. It is set once in the static constructor and
    /// only read after that.
    /// </summary>
    private static System.Globalization.NumberFormatInfo nfi;
		#endregion
	}
}
