namespace SAP.Data.OData.Offline.Store {
    using System;

    internal enum MessageCodeEnum
    {
        /// <summary>Success</summary>
        OKAY = 0,
        /// <summary>Debug exception</summary>
        DEBUG_EXCEPTION = -10000,
        /// <summary>Error executing SQL Stmt</summary>
        ERROR_EXECUTING_SQL_STMT = -10001,
        /// <summary>Error connecting to database</summary>
        ERROR_CONNECTING_TO_DB = -10005,
        /// <summary>Database is not found at {1}</summary>
        DB_NOT_FOUND = -10006,
        /// <summary>Error loading EDM metadata</summary>
        ERROR_LOADING_EDM_METADATA = -10010,
        /// <summary>Error loading OData to native mapping</summary>
        ERROR_LOADING_MAPPING = -10016,
        /// <summary>Parse Error</summary>
        FATAL_PARSE_ERROR = -10021,
        /// <summary>The URL has a syntax error near {1}</summary>
        URL_SYNTAX_ERROR = -10022,
        /// <summary>Unexpected end of input</summary>
        UNEXPECTED_EOI = -10023,
        /// <summary>Illegal type value {1}</summary>
        ILLEGAL_TYPE_VALUE = -10024,
        /// <summary>Illegal use of keyword {1}</summary>
        ILLEGAL_USE_OF_KEYWORD = -10025,
        /// <summary>The path specified is empty</summary>
        EMPTY_RESOURCE_PATH = -10026,
        /// <summary>Entity container is invalid</summary>
        INVALID_ENTITY_CONTAINER = -10027,
        /// <summary>Cannot find entity set {1}</summary>
        INVALID_ENTITY_SET = -10028,
        /// <summary>Unable to parse key predicate</summary>
        INVALID_KEY_PREDICATE = -10029,
        /// <summary>Unable to parse key without property name</summary>
        INVALID_UNNAMED_KEY_VALUE = -10030,
        /// <summary>Wrong number of key values</summary>
        WRONG_NUMBER_OF_KEY_VALUES = -10031,
        /// <summary>Cannot find property {1} in entity set {2}</summary>
        INVALID_KEY_PROPERTY = -10032,
        /// <summary>Duplicate key property {1} in entity set {2}</summary>
        DUPLICATE_KEY_PROPERTY = -10033,
        /// <summary>Invalid key property value</summary>
        INVALID_KEY_PROPERTY_TYPE = -10034,
        /// <summary>Null parameter value not allowed for key property name {1}</summary>
        INVALID_NULL_IN_KEY_PREDICATE = -10035,
        /// <summary>Cannot find property {1} in type {2}</summary>
        INVALID_PROPERTY = -10036,
        /// <summary>Invalid empty parenthesis</summary>
        INVALID_EMPTY_PAREN = -10037,
        /// <summary>Invalid path segment following property {1}</summary>
        INVALID_PATH_SEGMENT_AFTER_PROP = -10038,
        /// <summary>Invalid path segment following entity set {1}</summary>
        INVALID_PATH_SEGMENT_AFTER_ESET = -10039,
        /// <summary>Error setting null value for parameter {1}</summary>
        ERROR_SETTING_NULL_PARAMETER = -10046,
        /// <summary>Error setting parameter {1}</summary>
        ERROR_SETTING_PARAMETER = -10047,
        /// <summary>Duplicate query parameter {1}</summary>
        DUPLICATE_QUERY_OPTION = -10048,
        /// <summary>Negative top value</summary>
        NEGATIVE_TOP = -10049,
        /// <summary>Negative skip value</summary>
        NEGATIVE_SKIP = -10050,
        /// <summary>OrderBy parameter must end with one or more property names</summary>
        ORDER_BY_MUST_END_WITH_PROPERTY = -10051,
        /// <summary>Top has exceeded maximum allowed</summary>
        TOP_TOO_LARGE = -10052,
        /// <summary>Skip has exceeded maximum allowed</summary>
        SKIP_TOO_LARGE = -10053,
        /// <summary>Error loading database metadata</summary>
        ERROR_LOADING_DB_METADATA = -10054,
        /// <summary>Store is already open</summary>
        STORE_ALREADY_OPEN = -10055,
        /// <summary>Store has already been closed</summary>
        STORE_PREVIOUSLY_CLOSED = -10056,
        /// <summary>Error reading OData metadata from database</summary>
        ERROR_READING_METADATA_FROM_DB = -10057,
        /// <summary>Store is not open</summary>
        STORE_NOT_OPEN = -10058,
        /// <summary>Error executing GET request {1}</summary>
        ERROR_EXECUTING_GET_REQUEST = -10059,
        /// <summary>Error synchronizing store</summary>
        ERROR_SYNCHRONIZING = -10060,
        /// <summary>Error expanding deploy file</summary>
        ERROR_EXPANDING_DEPLOY_FILE = -10061,
        /// <summary>Error initializing store</summary>
        ERROR_INITIALIZING_STORE = -10062,
        /// <summary>Unsupported keyword {1}</summary>
        UNSUPPORTED_KEY_WORD = -10063,
        /// <summary>Unable to delete database file {1}</summary>
        UNABLE_TO_DELETE_DB = -10064,
        /// <summary>Store download failed with status: {1}</summary>
        DOWNLOAD_DB_FAILED = -10065,
        /// <summary>Error validating store deploy file</summary>
        ERROR_VALIDATING_DB = -10066,
        /// <summary>Unable to create store file</summary>
        COULD_NOT_CREATE_DB = -10067,
        /// <summary>Attempt to assign property {1} with improper value of {2}</summary>
        INVALID_PROPERTY_VALUE_TYPE = -10069,
        /// <summary>Invalid use of expand</summary>
        INVALID_USE_OF_EXPAND = -10070,
        /// <summary>{1} is not a navigation property of {2}</summary>
        INVALID_NAVIGATION_PROPERTY = -10071,
        /// <summary>Invalid use of select</summary>
        INVALID_USE_OF_SELECT = -10072,
        /// <summary>An attempt to select property {1} of navigation property {2} which is not expanded</summary>
        SELECT_OF_NON_EXPANDED_ITEM = -10073,
        /// <summary>A property cannot follow property {1} in a select</summary>
        FOLLOWED_PROPERTY_IN_SELECT = -10074,
        /// <summary>Invalid use of top</summary>
        INVALID_USE_OF_TOP = -10075,
        /// <summary>Invalid use of skip</summary>
        INVALID_USE_OF_SKIP = -10076,
        /// <summary>An attempt to order by a property {1} of navigation property {2} which is not expanded</summary>
        ORDER_BY_OF_NON_EXPANDED_ITEM = -10077,
        /// <summary>Invalid use of OrderBy</summary>
        INVALID_USE_OF_ORDER_BY = -10078,
        /// <summary>Error preparing SQL Statement</summary>
        ERROR_PREPARING_SQL_STMT = -10080,
        /// <summary>Unable to prepare SQL Statement for finalization</summary>
        ERROR_STMT_NOT_PREPARED = -10081,
        /// <summary>Invalid use of filter</summary>
        INVALID_USE_OF_FILTER = -10082,
        /// <summary>Type of filter must be Edm.Boolean</summary>
        FILTER_MUST_BE_BOOLEAN = -10083,
        /// <summary>Invalid arithmetic operation. Types {1} and {2} is not supported.</summary>
        INVALID_ARITHMETIC_TYPE = -10084,
        /// <summary>The types of the operands {1} and {2} are not promotable types in operator {3}</summary>
        TYPES_NOT_PROMOTABLE = -10085,
        /// <summary>Filter error {1}</summary>
        GENERIC_FILTER_ERROR = -10086,
        /// <summary>The arguments to the operator {1} are not comparable expressions</summary>
        TYPES_NOT_COMPARABLE = -10087,
        /// <summary>Boolean relational operators may only be applied to quoted types</summary>
        BOOLEAN_RELATION_OP_ERROR = -10088,
        /// <summary>One of the operands in a boolean operation is not of type Edm.Boolean</summary>
        INVALID_BOOLEAN_TYPE = -10089,
        /// <summary>{1} is not the name of a valid Edm type</summary>
        INVALID_EDM_TYPE_NAME = -10090,
        /// <summary>Methodcall {1} not supported</summary>
        UNSUPPORTED_METHOD_CALL = -10091,
        /// <summary>Methodcall {1} unknown</summary>
        UNKNOWN_METHOD_CALL = -10092,
        /// <summary>Parameter of invalid type was passed into function</summary>
        INVALID_PARAMETER_TYPE = -10093,
        /// <summary>Invalid parameter count passed into method</summary>
        INVALID_PARAMETER_COUNT = -10094,
        /// <summary>An attempt was made to cast an expression to Edm.Boolean that is not a literal</summary>
        CAST_TO_BOOLEAN = -10095,
        /// <summary>Member expression not terminated correctly</summary>
        INVALID_MEMBER_EXPRESSION_END = -10096,
        /// <summary>Tried to do something unsupported with a navigation property</summary>
        INVALID_NAV_PROP_MULTIPLICITY = -10097,
        /// <summary>Tried to cast to {1} which is not an Edm type</summary>
        INVALID_CAST_EDM_TYPE = -10098,
        /// <summary>Attempt to access a property of a complex type with improper syntax</summary>
        INVALID_PATH_SEGMENT_AFTER_CTYPE = -10099,
        /// <summary>Attempt to access a property of an entity with improper syntax</summary>
        INVALID_PATH_SEGMENT_AFTER_ETYPE = -10100,
        /// <summary>No metadata document has been loaded</summary>
        NO_METADATA_DOC = -10101,
        /// <summary>Types of operands {1} and {2} for binary operator {3} do not match</summary>
        INVALID_BINARY_OP_OPERAND_TYPE = -10102,
        /// <summary>Error executing modification request {1}</summary>
        ERROR_EXECUTING_MOD_REQUEST = -10103,
        /// <summary>An error occurred committing transaction, transaction rolled back</summary>
        ERROR_COMMITTING_DB_TRANSACTION = -10104,
        /// <summary>Error generating entity ID</summary>
        ERROR_GENERATING_ENTITY_ID = -10105,
        /// <summary>Attempt to add or set an invalid id as a link</summary>
        INVALID_LINK_ADDRESS = -10106,
        /// <summary>Unable to update missing entity {1} with {2}</summary>
        ERROR_UPDATE_ENTITY_NOT_EXIST = -10107,
        /// <summary>An entity URL must be a GET of an entity set</summary>
        INVALID_ENTITY_URL = -10108,
        /// <summary>Unable to select data of missing media entity {1}</summary>
        ERROR_UPDATE_STREAM_NOT_EXIST = -10109,
        /// <summary>Error in resource describing service</summary>
        NO_SERVICE_DOC = -10110,
        /// <summary>Internal error</summary>
        FATAL_INTERNAL_ERROR = -10111,
        /// <summary>Invalid path segment after $links specifier</summary>
        INVALID_PATH_SEGMENT_AFTER_LINKS = -10112,
        /// <summary>Invalid path ending for a create</summary>
        INVALID_PATH_FOR_CREATE_ENTITY = -10113,
        /// <summary>Invalid path ending for a modify of an entity</summary>
        INVALID_PATH_FOR_MODIFY_ENTITY = -10114,
        /// <summary>Invalid path ending for a modify of an entity reference</summary>
        INVALID_PATH_FOR_MODIFY_LINK = -10115,
        /// <summary>Invalid path ending for a modify of an entity reference collection</summary>
        INVALID_PATH_FOR_MODIFY_LINKS = -10116,
        /// <summary>Invalid path ending for a modify of a property</summary>
        INVALID_PATH_FOR_MODIFY_PROPERTY = -10117,
        /// <summary>Invalid path ending for a modify of a value</summary>
        INVALID_PATH_FOR_MODIFY_VALUE = -10118,
        /// <summary>Cannot update entity of type {1} with instance of type {2}</summary>
        ERROR_UPDATE_ENTITY_WRONG_TYPE = -10119,
        /// <summary>Cannot add link from entity type {1} object to entity-set {2} with object of type {3}</summary>
        ERROR_ADDING_LINK_WRONG_TYPE = -10120,
        /// <summary>Cannot add link to entity-set {1}. Link already exists. Use PUT instead.</summary>
        ERROR_ADDING_LINK_ALREADY_EXISTS = -10121,
        /// <summary>Invalid use of $inlinecount</summary>
        INVALID_USE_OF_INLINECOUNT = -10124,
        /// <summary>Cannot delete the entity as it is the target of a required navigation property</summary>
        CANNOT_DELETE_PRIMARY_ENTITY = -10125,
        /// <summary>Could not generate ETag</summary>
        ERROR_GENERATING_ETAG = -10127,
        /// <summary>PreCondition ETag does not match current ETag</summary>
        ERROR_ETAGS_DIFFER = -10128,
        /// <summary>Invalid attempt to create from link to entity which does not exist.</summary>
        LINK_SOURCE_NOT_EXIST = -10129,
        /// <summary>Invalid attempt to link to entity which does not exist.</summary>
        LINK_LINKED_NOT_EXIST = -10130,
        /// <summary>Cannot store multiple relations from an entity.</summary>
        MODIFY_LINK_VIOLATES_CARDINALITY = -10131,
        /// <summary>An attempt was made to do a refresh subset of entity set {1} with filter criteria</summary>
        INVALID_REFRESH_SUBSET = -10132,
        /// <summary>Unknown refresh defining request {1}</summary>
        DEFINING_REQUEST_NOT_FOUND = -10133,
        /// <summary>Defining request has previously been defined as a different type of query.</summary>
        INVALID_DEFINING_REQUEST = -10134,
        /// <summary>Provided defining request name too long for {1}</summary>
        REQUEST_NAME_TOO_LONG = -10135,
        /// <summary>Impropper use of flush entityExists parameter {1}</summary>
        INVALID_ENTITY_EXISTS_PARAMETER = -10136,
        /// <summary>Store options parameter not correctly provided for {1}</summary>
        SHIM_STORE_OPTIONS_NOT_PROVIDED = -10137,
        /// <summary>No service root specified</summary>
        MISSING_SERVICE_ROOT = -10138,
        /// <summary>Page size value not in valid range.</summary>
        INVALID_PAGE_SIZE = -10139,
        /// <summary>Request or response object parameter not specified</summary>
        MISSING_ML_STREAM_PARMS = -10140,
        /// <summary>Online username not specified</summary>
        MISSING_USERNAME = -10141,
        /// <summary>Online password not specified</summary>
        MISSING_PASSWORD = -10142,
        /// <summary>Store name not specified</summary>
        MISSING_STORE_NAME = -10143,
        /// <summary>Store path not specified</summary>
        MISSING_STORE_PATH = -10144,
        /// <summary>Missing request model object</summary>
        SHIM_MISSING_REQUEST = -10145,
        /// <summary>{1} request of suspend message log is not supported for {2}.</summary>
        REQUEST_TYPE_NOT_SUPPORTED = -10146,
        /// <summary>Passed request object had no payload</summary>
        MISSING_PAYLOAD = -10147,
        /// <summary>Payload object was of incorrect type</summary>
        INVALID_PAYLOAD_TYPE = -10148,
        /// <summary>Database is not found or empty at {1}</summary>
        DROP_DB_NOT_FOUND = -10149,
        /// <summary>Unable to drop database file {1}</summary>
        COULD_NOT_DROP_DB = -10150,
        /// <summary>Error computing basic authentication token</summary>
        ERROR_COMPUTING_BASIC_AUTH = -10151,
        /// <summary>Skiptoken was provided with skip of select opton provided</summary>
        INVALID_USE_OF_SKIP_TOKEN = -10152,
        /// <summary>skip parameter provided without skiptoken parameter</summary>
        INVALID_SKIP_WITH_SKIP_TOKEN = -10153,
        /// <summary>skiptoken does not contain correct nummber of values</summary>
        INVALID_SKIP_TOKEN_ITEM_COUNT = -10154,
        /// <summary>A skiptoken item was of an unsupported type</summary>
        INVALID_SKIP_TOKEN_ITEM_TYPE = -10155,
        /// <summary>Invalid custom header name</summary>
        INVALID_CUSTOM_HEADER = -10156,
        /// <summary>Allocate properties entity type missing</summary>
        SHIM_ALLOCATE_PROPS_ENT_MISSING = -10157,
        /// <summary>Invalid entity type.  Entity type is {1} but is expected to be of type {2}.</summary>
        INVALID_ENTITY_TYPE = -10158,
        /// <summary>Entity id is missing</summary>
        SHIM_ENTITY_ID_MISSING = -10159,
        /// <summary>Error while flushing request queue</summary>
        ERROR_FLUSHING_REQUEST_QUEUE = -10160,
        /// <summary>A flush is already in progress.</summary>
        ERROR_FLUSH_ALREADY_IN_PROGRESS = -10161,
        /// <summary>Manual relationship resolution indicates adding to an entity set not allowed when UpdateMetadata is turned on.</summary>
        ADD_TO_ENTITY_SET_DENIED = -10162,
        /// <summary>As Update Metadata is on, an MediaEntitySetAttribute is required on Any entity the use attempts to call PUT or POST to.</summary>
        UPDATE_ENTITY_DENIED = -10163,
        /// <summary>Error executing request</summary>
        ERROR_EXECUTING_REQUEST = -10164,
        /// <summary>No method specified in batch object request</summary>
        METHOD_NOT_PROVIDED = -10165,
        /// <summary>Invalid query provided for specified http method type.</summary>
        INVALID_PATH_FOR_METHOD = -10166,
        /// <summary>Request object or parent objects unexpected type.</summary>
        WRONG_REQUEST_PAYLOAD = -10167,
        /// <summary>Batched request body should be either all query operations or all change request operations.</summary>
        BATCH_QUERY_OPERATION_EXPECTED = -10168,
        /// <summary>The requests parameter in the batch object was specified but contained no batch items.</summary>
        EMPTY_BATCH = -10169,
        /// <summary>The changeset specified a list of zero requests.</summary>
        EMPTY_CHANGESET = -10170,
        /// <summary>The delegate is not a batch.</summary>
        INVALID_BATCH_OBJECT = -10171,
        /// <summary>A changeset item is not a subchangeset instance</summary>
        INVALID_CHANGESET_OBJECT = -10172,
        /// <summary>A specified custom security cookie has an invalid name</summary>
        INVALID_CUSTOM_COOKIE = -10173,
        /// <summary>No hostname was specified</summary>
        MISSING_HOST = -10174,
        /// <summary>Invalid port number.</summary>
        INVALID_PORT = -10175,
        /// <summary>A key password must be specified for the certificate</summary>
        MISSING_IDENTITY_PASSWORD = -10176,
        /// <summary>A identity filepath must be specified for the certificate</summary>
        MISSING_IDENTITY_FILE = -10177,
        /// <summary>Identity parameters are not allowed over a clear-text connection</summary>
        IDENTITY_OVER_HTTP = -10178,
        /// <summary>HTTP connection request contains a trust certificate filepath</summary>
        CERTIFICATE_OVER_HTTP = -10179,
        /// <summary>A read method is not available within a changeset.</summary>
        READ_IN_CHANGESET = -10181,
        /// <summary>Max Page Size value not in valid range.</summary>
        INVALID_MAX_PAGE_SIZE = -10182,
        /// <summary>Attempt to set a key property {1} when the object is already in the ODataOfflineStore</summary>
        CANNOT_UPDATE_KEY_PROPERTY = -10183,
        /// <summary>Property {1}is non null and must be provided.</summary>
        NULLIFYING_NON_NULL_PROPERTY = -10184,
        /// <summary>The GUID provided on a getEntityById on entity {1} was provided an invalid value of {2}.</summary>
        INVALID_GUID_VALUE = -10185,
        /// <summary>The current on-device data store is incompatible with framework version.  The store version was attempted to be opened with a framework library that does not support the newer version.</summary>
        STORE_VERSION_TOO_NEW = -10186,
        /// <summary>The on-device data store was unable to be upgraded to a new schema version.</summary>
        ERROR_UPGRADING_STORE_VERSION = -10187,
        /// <summary>The url passed to a user-exposed service method pointed to a query for neither a stream nor single entity value.</summary>
        NO_ESET_OR_ETYPE_FOR_URL = -10188,
        /// <summary>An error occured putting the new store into place.</summary>
        UNABLE_TO_MOVE_TO_NEW_DB = -10189,
        /// <summary>The copy replacing the database file returned nonzero.</summary>
        REPLACE_DB_FAILED = -10190,
        /// <summary>The serviceRoot must be an absolute URL including the protocol.</summary>
        SERVICE_ROOT_NOT_ABSOLUTE = -10191,
        /// <summary>A request was added with local request succeeds on error.</summary>
        REQUEST_MODE_MISSING = -10192,
        /// <summary>Entity does not exist : Delete or Point a link from an entity that does not yet exist.</summary>
        ERROR_DELETE_LINK_NOT_EXIST = -10193,
        /// <summary>Invalid attempt to flush entity {1} without IS_LOCAL flag since the flag is not set on the object in the entitySet {2}</summary>
        INVALID_ENTITY_SET_WITH_IS_LOCAL = -10194,
        /// <summary>AndroidContext To be set when creating the ODataOfflineStoreProducer</summary>
        ANDROID_CONTEXT_NOT_PROVIDED = -10195,
        /// <summary>Shim received an unknown request type.</summary>
        SHIM_UNKNOWN_REQUEST_OBJECT = -10196,
        /// <summary>Request failed.</summary>
        PRODUCER_ERROR = -10197,
        /// <summary>Resource does not exist for the requested URI.</summary>
        RESOURCE_NOT_FOUND = -10198,
        /// <summary>The IOSShim device level object is missing a store delegate.</summary>
        IOS_SHIM_MISSING_STORE_DELEGATE = -10199,
        /// <summary>The Java Shim object's StoreDelegate method is missing.</summary>
        JAVA_SHIM_MISSING_STORE_DELEGATE = -10200,
        /// <summary>Local Entities cannot be modified using PUT, they must be put/updated with MERGE only. Try using  updateEntity().</summary>
        CANNOT_PUT_LOCAL_ENTITY = -10201,
        /// <summary>Unable to drop database file {1}. Database in use.</summary>
        DROP_DB_IN_USE = -10202,
        /// <summary>Error - Unable to setGlobalInit on logging</summary>
        NOT_GLOBAL_INIT = -10203,
        /// <summary>Error - Failed with bad status code: {1}</summary>
        SYNC_FAILED_BAD_STATUS_CODE = -10204,
        /// <summary>Error - Could not connect to the listed service root URI. </summary>
        SYNC_FAILED_SOCKET_CONNECT = -10205,
        /// <summary>Error - Invalid character in response. Turn on HTTP logging for more details. </summary>
        SYNC_FAILED_INVALID_CHARACTER = -10206,
        /// <summary>Error - Authenication required. Check OfflineODataParameters for authentication parameters. </summary>
        SYNC_FAILED_AUTH_REQUIRED = -10207,
        /// <summary>Error - Could not resolve the the listed host. </summary>
        SYNC_FAILED_HOST_NOT_FOUND = -10208,
        /// <summary>Error - Unable to open the certificate store.</summary>
        ANDROID_CERT_STORE_ERROR = -10209,
        /// <summary>Error - Web service returned an unexpected server fault. Turn on HTTP logging for more details.</summary>
        SYNC_FAILED_SERVER_ERROR = -10210,
        /// <summary>Request failed with error code {1}: {2}</summary>
        REQUEST_FAILED_SEE_RESPONSE = -10211,
        /// <summary>Deep inserts are not supported with the offline store reference scenario setting.</summary>
        DEEP_INSERTS_NOT_SUPPORTED = -10212,
        /// <summary>Cannot perform a deep insert with entity set {1}. Deep inserts are only supported by setting the relationship via a navigation link.</summary>
        DEEP_INSERT_TO_ENTITY_SET = -10213,
        /// <summary>This entity/ collection has been refreshed four times by the server - an error has occured in your sql sync statement on the server. Check your setting for storeOptions.refreshQueries and check the service root to determine exactly whats going on.</summary>
        TOO_MANY_SYSTEM_REFRESHES = -10214,
        /// <summary>The Odata Offline Store does not support media streams.</summary>
        MEDIA_STREAMS_NOT_SUPPORTED = -10215,
        /// <summary>URL for stream RPC request generated, but no URL provided in request.</summary>
        GENERATED_URL_FOR_STREAM_REQUEST = -10216,
        /// <summary>URL type for streaming read or write must be $value</summary>
        INVALID_STREAM_URL = -10217,
        /// <summary>getStream request must point to a media entity type</summary>
        NON_MEDIA_ENTITY_IN_STREAM_REQUEST = -10218,
        /// <summary>No stream RPC request provided to service method.</summary>
        NO_STREAM_REQUEST = -10219,
        /// <summary>Expand is not allowed in $value requests.</summary>
        EXPAND_IN_STREAM_URL = -10220,
        /// <summary>$value stream streaming must point to media entity, not a collection URL.</summary>
        STREAMING_TO_INVALID_URL = -10221,
        /// <summary>MediaResource must provide an inputStream for this operation.</summary>
        NO_INPUTSTREAM_IN_MEDIA_RESOURCE = -10222,
        /// <summary>MediaResource must provide an content type for this operation.</summary>
        NO_CONTENT_TYPE_IN_MEDIA_RESOURCE = -10223,
        /// <summary>Error reading media stream from provided inputstream of media resource - see inner exception</summary>
        ERROR_READING_FROM_INPUTSTREAM = -10224,
        /// <summary>Media Stream already available in local cache - set mergePolicy on GetStreamRequest to MERGE_OP_LOCAL_WINS to force overwrite.</summary>
        MEDIA_STREAM_ALREADY_AVAILABLE = -10225,
        /// <summary>Media Stream entity does not exist locally - GET, POST, or PUT the entity first.</summary>
        MEDIA_ENTITY_DOES_NOT_EXIST = -10226,
        /// <summary>A request with that name already exists.</summary>
        REQUEST_EXISTS = -10227,
        /// <summary>MediaStreams cannot be read in changesets - all stream operations must be streamRequests.</summary>
        READING_STREAM_IN_BATCH = -10228,
        /// <summary>Provided defining request name too long for {1}; name must not begin with ~ or \</summary>
        INVALID_STREAM_REQUEST_NAME = -10229,
        /// <summary>Provided defining request name too long for {1}; max of 112 characters.</summary>
        STREAM_REQUEST_NAME_TOO_LONG = -10230,
        /// <summary>Android shim did not receive a stream listener.</summary>
        ANDROID_STREAM_LISTENER_MISSING = -10231,
        /// <summary>readEntity called on a GetStreamRequest; or readStream called on non-stream request.</summary>
        WRONG_METHOD_FOR_STREAM_READ = -10232,
        /// <summary>This is a stream read request; use readStream with the error handler to get a readable stream of contents.</summary>
        WRONG_METHOD_FOR_NON_STREAM_READ = -10233,
        /// <summary>There is already a stream request for that media entity.</summary>
        REQUEST_FOR_MEDIA_STREAM_EXISTS = -10234,
        /// <summary>Cannot define navigation properties on entity sets.</summary>
        UPDATE_BINDING_TO_ENTITY_SET = -10235,
        /// <summary>Invalid attempt to flush entity {1} without IS_ERROR flag since the flag is not set on the object in the entitySet {2}</summary>
        INVALID_ENTITY_SET_WITH_IS_ERROR = -10236,
        /// <summary>One or more strings given for property {1} with maximum length of {2} have length {3}.</summary>
        VALUE_EXCEEDS_MAX_LENGTH_FACET = -10237,
        /// <summary>Tried to modify a set of {1} rows with  a page size maximum of {2} rows. Try modifying your use of entity or query requests, or increasing the pageSize when calling setServerPageSize.</summary>
        MODIFY_ROW_EXCEEDS_PAGE_SIZE = -10238,
        /// <summary>Tried to read a set of {1} rows with  a page size maximum of {2} rows. Try modifying your use of entity or query requests, or increasing the pageSize when calling setServerPageSize.</summary>
        READ_ROW_EXCEEDS_PAGE_SIZE = -10239,
        /// <summary>An error occured during an entity query.{1}</summary>
        INVALID_QUERY_FOR_ARCHIVE_ENTITY = -10241,
        /// <summary>The offline store does not support (convert to POST/PUT/MERGE) deep media streams.</summary>
        UNSUPPORTED_STREAM_IN_DEEP_INSERT = -10245,
        /// <summary>Modifying streams during a batch are not permitting, use write stream request.</summary>
        MODIFYING_STREAM_IN_BATCH = -10246,
        /// <summary>Opening Store</summary>
        OPENING_STORE = 5000,
        /// <summary>Store State is currently in the Opening state</summary>
        STORE_STATE_OPENING = 5001,
        /// <summary>Store State is currently in the Initializing state</summary>
        STORE_STATE_INITIALIZING = 5002,
        /// <summary>Store State is currently in the Populating state</summary>
        STORE_STATE_POPULATING = 5003,
        /// <summary>Store State is currently in the Downloading state</summary>
        STORE_STATE_DOWNLOADING = 5004,
        /// <summary>Store State is currently in the Open state</summary>
        STORE_STATE_OPEN = 5005,
        /// <summary>Store State is currently in the Closed state</summary>
        STORE_STATE_CLOSED = 5006,
        /// <summary>Store State is currently in the Error state</summary>
        STORE_STATE_ERROR = 5007,
        /// <summary>Calling onRequestFailed for request</summary>
        CALLING_REQUEST_FAILED_DELEGATE = 5009,
        /// <summary>{1} Store Option is set to {2}.</summary>
        LOG_STORE_OPTION = 5010,
        /// <summary>With url {1} with payload {2} for id {3} with httpMethod {4} during request {5}</summary>
        LOG_DEFINING_REQUEST = 5011,
        /// <summary>    {1} = {2}</summary>
        LOG_CUSTOM_HEADER = 5012,
        /// <summary>    {1} = {2}</summary>
        LOG_CUSTOM_COOKIE = 5013,
        /// <summary>{1} was not set.</summary>
        LOG_STORE_OPTION_NOT_SET = 5014,
        /// <summary>Flushing queued requests</summary>
        FLUSHING_QUEUED_REQUESTS = 5015,
        /// <summary>-Finished flushing queued requests</summary>
        FINISHED_FLUSH = 5016,
        /// <summary>Refreshing Store</summary>
        REFRESHING_STORE = 5017,
        /// <summary>Finished Refreshing Store</summary>
        FINISHED_REFRESHING_STORE = 5018,
        /// <summary>Allocating properties for</summary>
        ALLOCATING_PROPERTIES = 5019,
        /// <summary>Allocating navigation properties for</summary>
        ALLOCATING_NAV_PROPERTIES = 5020,
        /// <summary>Closing Store</summary>
        CLOSING_STORE = 5021,
        /// <summary>Store has pending refreshes queued.</summary>
        HAS_PENDING_REFRESH = 5022,
        /// <summary>Store has pending flushes queued.</summary>
        HAS_PENDING_FLUSH = 5023,
        /// <summary>The converter manager object was not provided.</summary>
        SHIM_CONV_MANAGER_NOT_PROVIDED = 5024,
        /// <summary>The encryption key object was not provided.</summary>
        ENCRYPT_KEY_NOT_PROVIDED = 5025,
        /// <summary>Registering stream request.</summary>
        REGISTERING_STREAM_REQUEST = 5027,
        /// <summary>Unregistering stream request.</summary>
        UNREGISTERING_STREAM_REQUEST = 5028
    }
}
