/*
 * Builds a fixed catalogue of store messages and serves them by MessageCodeEnum key. Each entry
 * pairs a numeric code, two further integers (hapidom and hapicode) and a message template. The
 * static constructor fills one shared dictionary once, before the class is first used; callers
 * then go through GetByCode and read the four properties of the returned instance. Templates carry
 * printf-style tokens such as %s, %lu and %ld that nothing here fills in, so whoever shows a
 * message must substitute arguments in token order. Negative codes are errors, 0 is the success
 * entry, and codes from 5000 up are informational entries whose two extra integers are both 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAP.Data.OData.Offline.Store
{
    /// <summary>
    /// The constructor is private and only the static constructor calls it, so the full set of
    /// instances is fixed when the type is initialized. Each instance is reachable only through
    /// codeMap. Nothing shown writes to the fields after construction, so an instance handed out by
    /// GetByCode keeps the same four values for the life of the process.
    /// </summary>
    internal class MessageCode
    {
        /// <summary>
        /// Numeric identifier, which is also written into the bracketed prefix of message. For
        /// example, DEBUG_EXCEPTION stores -10000 here, and its message begins "[-10000]". If one
        /// is edited without the other, Code and the visible text disagree.
        /// </summary>
        private int code;
        /// <summary>
        /// Stored as given and returned by HAPIDomain. In the table below, the negative-code
        /// entries carry 1, 2 or 3 here. OKAY and every entry with a code of 5000 or more carry 0.
        /// </summary>
        private int hapidom;
        /// <summary>
        /// Stored as given and returned by HAPICode. Values repeat across many entries: 5 on most
        /// URL-position messages, 19 on many database and internal failures, and 999 on several
        /// modification and batch failures. So this value does not identify an entry on its own;
        /// Code does.
        /// </summary>
        private int hapicode;
        /// <summary>
        /// Template made of a "[code] " prefix and a sentence that may contain C printf-style
        /// tokens (%s for text, %lu and %ld for integers). The class never substitutes them. A
        /// caller formatting this text must supply arguments in the order the tokens appear, and
        /// string.Format would leave them untouched because it only recognises {0}-style markers.
        /// </summary>
        private string message;

        /// <summary>
        /// The single lookup table, keyed by enum value. Only the static constructor writes to it
        /// and only GetByCode reads it, so it is not modified after type initialization. Because
        /// all access goes through this map, adding a message means adding both an enum member and
        /// an Add call below.
        /// </summary>
        private static Dictionary<MessageCodeEnum, MessageCode> codeMap;

        /// <summary>
        /// Copies the four arguments into the fields without any checks. A null or empty message,
        /// or a code that disagrees with the message prefix, is stored exactly as passed.
        /// </summary>
        private MessageCode(int code, int hapidom, int hapicode, string message)
        {
            this.code = code;
            this.hapidom = hapidom;
            this.hapicode = hapicode;
            this.message = message;
        }

        /// <summary>
        /// Runs once, before the first use of GetByCode or any other static member, and registers
        /// every entry. Dictionary.Add throws ArgumentException when a key is already present. A
        /// repeated enum key would therefore make this constructor fail, and the runtime then
        /// raises TypeInitializationException on every later use of the class. Only enum keys are
        /// checked for duplicates; two entries could share a numeric code without any error.
        /// </summary>
        static MessageCode()
        {
            // Every Add below depends on this assignment having run first, since codeMap starts
            // out null.
            codeMap = new Dictionary<MessageCodeEnum, MessageCode>();

            // Success entry: code 0 with both extra integers 0. The prefix is built by string
            // concatenation at run time, so "[" + 0 + "] Okay." yields "[0] Okay.". Every later
            // entry follows the same pattern, with its own code inserted between the brackets.
            codeMap.Add(MessageCodeEnum.OKAY,
                new MessageCode(0, 0,
                0, "[" + 0 + "] Okay."));

            // Concatenating the parenthesised negative literal gives "[-10000] Debug exception:
            // %s". A single %s is left at the end for the caller to fill.
            codeMap.Add(MessageCodeEnum.DEBUG_EXCEPTION,
                new MessageCode(-10000, 3,
                19, "[" + (-10000) + "] Debug exception: %s"));

            // Two %s tokens. The first follows "SQL statement:" and the second follows "Reason:",
            // so the caller passes the statement first and the reason second. The template already
            // ends with a period after the second token, so a reason that ends in one will show
            // two.
            codeMap.Add(MessageCodeEnum.ERROR_EXECUTING_SQL_STMT,
                new MessageCode(-10001, 3,
                19, "[" + (-10001) +
                "] An error occurred executing SQL statement: %s.  Reason: %s."));

            // The quoted %s sits inside literal double quotes, written here as escaped \"
            // characters. The caller passes only the connection string, not the quotes, followed
            // by the reason.
            codeMap.Add(MessageCodeEnum.ERROR_CONNECTING_TO_DB,
                new MessageCode(-10005, 3,
                15, "[" + (-10005) +
                "] An error occurred connecting to the database using connection string \"%s\".  Reason: %s"));

            // Same template text as ERROR_CONNECTING_TO_DB. Only Code (-10006 against -10005)
            // tells the two apart, so code that must distinguish a missing database from another
            // connection failure has to compare Code, not Message.
            codeMap.Add(MessageCodeEnum.DB_NOT_FOUND,
                new MessageCode(-10006, 3,
                15, "[" + (-10006) +
                "] An error occurred connecting to the database using connection string \"%s\".  Reason: %s"));

            // No tokens, so Message can be shown as stored. Its hapicode of 19 groups it with the
            // other load and database failures, such as -10016, -10054 and -10057.
            codeMap.Add(MessageCodeEnum.ERROR_LOADING_EDM_METADATA,
                new MessageCode(-10010, 3,
                19, "[" + (-10010) +
                "] An error occurred while loading the OData metadata."));

            codeMap.Add(MessageCodeEnum.ERROR_LOADING_MAPPING,
                new MessageCode(-10016, 3,
                19, "[" + (-10016) +
                "] An error occurred while loading the mapping from OData metadata to database metadata."));

            // Unlike the neighbouring URL-position entries, this one stores 1 in hapidom rather
            // than 3, while its hapicode of 5 matches theirs. Grouping messages by HAPIDomain
            // alone therefore splits this entry from the rest of the URL errors.
            codeMap.Add(MessageCodeEnum.FATAL_PARSE_ERROR,
                new MessageCode(-10021, 1,
                5, "[" + (-10021) +
                "] Error at URL position %lu: fatal parsing error"));

            // Tokens in order: %lu for the URL position, then %s for the unexpected text. With
            // position 12 and text ")", the filled message reads "[-10022] Error at URL position
            // 12: ")" was unexpected at this point."
            codeMap.Add(MessageCodeEnum.URL_SYNTAX_ERROR,
                new MessageCode(-10022, 3,
                5, "[" + (-10022) +
                "] Error at URL position %lu: \"%s\" was unexpected at this point."));

            // This end-of-input entry has no position token, unlike most of its neighbours. It can
            // be shown without any arguments.
            codeMap.Add(MessageCodeEnum.UNEXPECTED_EOI,
                new MessageCode(-10023, 3,
                5, "[" + (-10023) +
                "] Prematurely reached the end of the request URL"));

            // Three tokens: position, then the offending value, then the type name that it failed
            // to match. The value is quoted in the text, but the type name is not.
            codeMap.Add(MessageCodeEnum.ILLEGAL_TYPE_VALUE,
                new MessageCode(-10024, 3,
                5, "[" + (-10024) +
                "] Error at URL position %lu: \"%s\" is an illegal %s"));

            codeMap.Add(MessageCodeEnum.ILLEGAL_USE_OF_KEYWORD,
                new MessageCode(-10025, 3,
                5, "[" + (-10025) +
                "] Error at URL position %lu: illegal use of keyword \"%s\""));

            // Carries hapicode 2 rather than the 5 used by its URL neighbours, and it has no
            // position token. Code that filters URL errors by hapicode 5 will not include it.
            codeMap.Add(MessageCodeEnum.EMPTY_RESOURCE_PATH,
                new MessageCode(-10026, 3,
                2, "[" + (-10026) +
                "] The request is invalid because there is no resource path."));

            codeMap.Add(MessageCodeEnum.INVALID_ENTITY_CONTAINER,
                new MessageCode(-10027, 3,
                5, "[" + (-10027) +
                "] Error at URL position %lu: \"%s\" is an invalid entity container name"));

            // Tokens in order: position, then the rejected set name, then the container name. Both
            // names appear in literal quotes that the caller must not add again.
            codeMap.Add(MessageCodeEnum.INVALID_ENTITY_SET,
                new MessageCode(-10028, 3,
                5, "[" + (-10028) +
                "] Error at URL position %lu: \"%s\" is not an entity set in entity container \"%s\""));

            codeMap.Add(MessageCodeEnum.INVALID_KEY_PREDICATE,
                new MessageCode(-10029, 3,
                5, "[" + (-10029) +
                "] Error at URL position %lu: a key predicate can only follow a resource path which identifies a collection of entities."));

            // Only a position token. The rest of the sentence is fixed text, so the message can be
            // formatted from the position alone.
            codeMap.Add(MessageCodeEnum.INVALID_UNNAMED_KEY_VALUE,
                new MessageCode(-10030, 3,
                5, "[" + (-10030) +
                "] Error at URL position %lu: invalid unnamed key value appears.  Unnamed key values are only allowed for key predicates of entity types with a single key property."));

            // The "%s.%s" pair takes two separate arguments that the text joins with a literal
            // dot. Arguments "A" and "B" come out as "A.B". The same two-part pattern recurs in
            // -10032, -10036, -10071, -10073, -10077, -10097, -10120, -10194, -10218 and -10236.
            codeMap.Add(MessageCodeEnum.WRONG_NUMBER_OF_KEY_VALUES,
                new MessageCode(-10031, 3,
                5, "[" + (-10031) +
                "] Error at URL position %lu: wrong number of key values for entity type \"%s.%s\"."));

            codeMap.Add(MessageCodeEnum.INVALID_KEY_PROPERTY,
                new MessageCode(-10032, 3,
                5, "[" + (-10032) +
                "] Error at URL position %lu: \"%s\" is not a key property of entity type \"%s.%s\"."));

            codeMap.Add(MessageCodeEnum.DUPLICATE_KEY_PROPERTY,
                new MessageCode(-10033, 3,
                5, "[" + (-10033) +
                "] Error at URL position %lu: key property \"%s\" appears more than once in the key predicate"));

            // Four tokens: position, property name, expected type, received type. That makes it
            // one of the longest argument lists in the table, and swapping the last two would
            // invert the meaning of the message.
            codeMap.Add(MessageCodeEnum.INVALID_KEY_PROPERTY_TYPE,
                new MessageCode(-10034, 3,
                5, "[" + (-10034) +
                "] Error at URL position %lu: invalid key property type for \"%s\"; expected \"%s\", received \"%s\"."));

            codeMap.Add(MessageCodeEnum.INVALID_NULL_IN_KEY_PREDICATE,
                new MessageCode(-10035, 3,
                5, "[" + (-10035) +
                "] Error at URL position %lu: invalid null literal in a key predicate"));

            codeMap.Add(MessageCodeEnum.INVALID_PROPERTY,
                new MessageCode(-10036, 3,
                5, "[" + (-10036) +
                "] Error at URL position %lu: \"%s\" is not a property of \"%s.%s\"."));

            codeMap.Add(MessageCodeEnum.INVALID_EMPTY_PAREN,
                new MessageCode(-10037, 3,
                5, "[" + (-10037) +
                "] Error at URL position %lu: \"()\" is invalid for this path segment."));

            codeMap.Add(MessageCodeEnum.INVALID_PATH_SEGMENT_AFTER_PROP,
                new MessageCode(-10038, 3,
                5, "[" + (-10038) +
                "] Error at URL position %lu: invalid path segment following a property."));

            codeMap.Add(MessageCodeEnum.INVALID_PATH_SEGMENT_AFTER_ESET,
                new MessageCode(-10039, 3,
                5, "[" + (-10039) +
                "] Error at URL position %lu: invalid path segment following an entity set."));

            // This parameter entry has no token. ERROR_SETTING_PARAMETER below takes the value's
            // type as one %s instead.
            codeMap.Add(MessageCodeEnum.ERROR_SETTING_NULL_PARAMETER,
                new MessageCode(-10046, 3,
                19, "[" + (-10046) +
                "] An error occurred while setting a NULL parameter in a prepared statement"));

            codeMap.Add(MessageCodeEnum.ERROR_SETTING_PARAMETER,
                new MessageCode(-10047, 3,
                19, "[" + (-10047) +
                "] An error occurred while setting a parameter with an %s value in a prepared statement"));

            // Position, then the option name, for example "$top". Callers pass the option text
            // exactly as it should appear inside the quotes.
            codeMap.Add(MessageCodeEnum.DUPLICATE_QUERY_OPTION,
                new MessageCode(-10048, 3,
                5, "[" + (-10048) +
                "] Error at URL position %lu: system query option \"%s\" is used more than once in the URL"));

            // NEGATIVE_TOP, NEGATIVE_SKIP, TOP_TOO_LARGE and SKIP_TOO_LARGE each take only a
            // position token. The offending number itself is not part of any of these four
            // messages.
            codeMap.Add(MessageCodeEnum.NEGATIVE_TOP,
                new MessageCode(-10049, 3,
                5, "[" + (-10049) +
                "] Error at URL position %lu: the value associated with $top is negative"));

            codeMap.Add(MessageCodeEnum.NEGATIVE_SKIP,
                new MessageCode(-10050, 3,
                5, "[" + (-10050) +
                "] Error at URL position %lu: the value associated with $skip is negative"));

            codeMap.Add(MessageCodeEnum.ORDER_BY_MUST_END_WITH_PROPERTY,
                new MessageCode(-10051, 3,
                5, "[" + (-10051) +
                "] Error at URL position %lu: $orderby expressions must end with a simple property"));

            codeMap.Add(MessageCodeEnum.TOP_TOO_LARGE,
                new MessageCode(-10052, 3,
                5, "[" + (-10052) +
                "] Error at URL position %lu: the value associated with $top is too large"));

            codeMap.Add(MessageCodeEnum.SKIP_TOO_LARGE,
                new MessageCode(-10053, 3,
                5, "[" + (-10053) +
                "] Error at URL position %lu: the value associated with $skip is too large"));

            codeMap.Add(MessageCodeEnum.ERROR_LOADING_DB_METADATA,
                new MessageCode(-10054, 3,
                19, "[" + (-10054) +
                "] An error occurred while loading the database metadata."));

            // The three store-state refusals (-10055, -10056 and -10058) each carry their own
            // hapicode: 11, 12 and 10. A caller can tell them apart by HAPICode as well as by
            // Code.
            codeMap.Add(MessageCodeEnum.STORE_ALREADY_OPEN,
                new MessageCode(-10055, 3,
                11, "[" + (-10055) +
                "] Cannot open the store because it is already open."));

            codeMap.Add(MessageCodeEnum.STORE_PREVIOUSLY_CLOSED,
                new MessageCode(-10056, 3,
                12, "[" + (-10056) +
                "] Cannot open the store because it has been previously closed."));

            codeMap.Add(MessageCodeEnum.ERROR_READING_METADATA_FROM_DB,
                new MessageCode(-10057, 3,
                19, "[" + (-10057) +
                "] An error occurred while reading the metadata from the store."));

            codeMap.Add(MessageCodeEnum.STORE_NOT_OPEN,
                new MessageCode(-10058, 3,
                10, "[" + (-10058) +
                "] Cannot perform the requested operation because the store is not open."));

            codeMap.Add(MessageCodeEnum.ERROR_EXECUTING_GET_REQUEST,
                new MessageCode(-10059, 3,
                19, "[" + (-10059) +
                "] An error occurred while executing a read request.  Reason: %s."));

            // First entry with hapidom 2. The same value is used for initialization, validation,
            // download, flush, version, database move or replace, producer and
            // server-communication failures, such as -10062, -10065, -10160, -10186, -10197 and
            // -10204.
            codeMap.Add(MessageCodeEnum.ERROR_SYNCHRONIZING,
                new MessageCode(-10060, 2,
                2, "[" + (-10060) +
                "] An error occurred while performing a synchronization.  Reason: %s"));

            codeMap.Add(MessageCodeEnum.ERROR_EXPANDING_DEPLOY_FILE,
                new MessageCode(-10061, 3,
                19, "[" + (-10061) +
                "] An error occurred while expanding the deploy file received from the server.  Reason: %s"));

            codeMap.Add(MessageCodeEnum.ERROR_INITIALIZING_STORE,
                new MessageCode(-10062, 2,
                2, "[" + (-10062) +
                "] An error occurred while initializing the store."));

            codeMap.Add(MessageCodeEnum.UNSUPPORTED_KEY_WORD,
                new MessageCode(-10063, 3,
                5, "[" + (-10063) +
                "] Error at URL position %lu: \"%s\" is not a supported keyword"));

            codeMap.Add(MessageCodeEnum.UNABLE_TO_DELETE_DB,
                new MessageCode(-10064, 3,
                19, "[" + (-10064) +
                "] The database file located at \"%s\" could not be deleted."));

            // Tokens are mixed, in the order %ld, %s, %ld. The caller passes a number, then text,
            // then a second number, and a printf-style formatter needs each argument to match its
            // token's kind.
            codeMap.Add(MessageCodeEnum.DOWNLOAD_DB_FAILED,
                new MessageCode(-10065, 2,
                3, "[" + (-10065) +
                "] Downloading the store failed.  Reason: Error %ld (%s) (System code %ld)"));

            codeMap.Add(MessageCodeEnum.ERROR_VALIDATING_DB,
                new MessageCode(-10066, 2,
                2, "[" + (-10066) +
                "] An error occurred while validating the store."));

            codeMap.Add(MessageCodeEnum.COULD_NOT_CREATE_DB,
                new MessageCode(-10067, 3,
                19, "[" + (-10067) +
                "] Could not create the store.  Reason: %s."));

            // hapicode 16 is shared with INVALID_EDM_TYPE_NAME (-10090) and INVALID_GUID_VALUE
            // (-10185). All three reject a supplied value or type name.
            codeMap.Add(MessageCodeEnum.INVALID_PROPERTY_VALUE_TYPE,
                new MessageCode(-10069, 3,
                16, "[" + (-10069) +
                "] An invalid value type for property \"%s\" was provided. A \"%s\" was expected."));

            // From this entry on, many URL messages spell "URL Position" with a capital P, while
            // earlier ones use "URL position". Code that searches Message for that phrase must
            // match both spellings.
            codeMap.Add(MessageCodeEnum.INVALID_USE_OF_EXPAND,
                new MessageCode(-10070, 3,
                5, "[" + (-10070) +
                "] Error at URL Position %lu: the $expand system query option can only be used when retrieving an entity set or entity type"));

            codeMap.Add(MessageCodeEnum.INVALID_NAVIGATION_PROPERTY,
                new MessageCode(-10071, 3,
                5, "[" + (-10071) +
                "] Error at URL Position %lu: \"%s\" is not a navigation property of \"%s.%s\""));


            codeMap.Add(MessageCodeEnum.INVALID_USE_OF_SELECT,
                new MessageCode(-10072, 3,
                5, "[" + (-10072) +
                "] Error at URL Position %lu: the $select system query option can only be used when retrieving an entity set, entity type, or complex type"));

            codeMap.Add(MessageCodeEnum.SELECT_OF_NON_EXPANDED_ITEM,
                new MessageCode(-10073, 3,
                5, "[" + (-10073) +
                "] Error at URL Position %lu: \"%s\" is selected but is not an expanded navigation property of \"%s.%s\""));

            codeMap.Add(MessageCodeEnum.FOLLOWED_PROPERTY_IN_SELECT,
                new MessageCode(-10074, 3,
                5, "[" + (-10074) +
                "] Error at URL Position %lu: a simple property cannot be followed by a path expression in a $select clause"));

            codeMap.Add(MessageCodeEnum.INVALID_USE_OF_TOP,
                new MessageCode(-10075, 3,
                5, "[" + (-10075) +
                "] Error at URL Position %lu: the $top system query option can only be used when retrieving a collection"));

            codeMap.Add(MessageCodeEnum.INVALID_USE_OF_SKIP,
                new MessageCode(-10076, 3,
                5, "[" + (-10076) +
                "] Error at URL Position %lu: the $skip system query option can only be used when retrieving a collection"));

            codeMap.Add(MessageCodeEnum.ORDER_BY_OF_NON_EXPANDED_ITEM,
                new MessageCode(-10077, 3,
                5, "[" + (-10077) +
                "] Error at URL Position %lu: \"%s\" appears in $orderby but is not an expanded navigation property of \"%s.%s\""));

            codeMap.Add(MessageCodeEnum.INVALID_USE_OF_ORDER_BY,
                new MessageCode(-10078, 3,
                5, "[" + (-10078) +
                "] Error at URL Position %lu: the $orderby system query option can only be used when retrieving a collection or when retrieving a single entity with an $expand"));

            codeMap.Add(MessageCodeEnum.ERROR_PREPARING_SQL_STMT,
                new MessageCode(-10080, 3,
                19, "[" + (-10080) +
                "] An error occurred while preparing SQL statement \"%s\": %s"));

            codeMap.Add(MessageCodeEnum.ERROR_STMT_NOT_PREPARED,
                new MessageCode(-10081, 3,
                19, "[" + (-10081) +
                "] An error occurred while attempting to execute the following SQL statement which was not prepared: \"%s\""));

            codeMap.Add(MessageCodeEnum.INVALID_USE_OF_FILTER,
                new MessageCode(-10082, 3,
                5, "[" + (-10082) +
                "] Error at URL Position %lu: the $filter system query option can only be used when retrieving a collection"));

            codeMap.Add(MessageCodeEnum.FILTER_MUST_BE_BOOLEAN,
                new MessageCode(-10083, 3,
                5, "[" + (-10083) +
                "] The $filter system query option must evaluate to a boolean value"));

            codeMap.Add(MessageCodeEnum.INVALID_ARITHMETIC_TYPE,
                new MessageCode(-10084, 3,
                5, "[" + (-10084) +
                "] Error at URL Position %lu: \"%s\" is not an arithmetic type"));

            codeMap.Add(MessageCodeEnum.TYPES_NOT_PROMOTABLE,
                new MessageCode(-10085, 3,
                5, "[" + (-10085) +
                "] There is no automatic promotion of EDM types \"%s\" and \"%s\""));

            codeMap.Add(MessageCodeEnum.GENERIC_FILTER_ERROR,
                new MessageCode(-10086, 3,
                5, "[" + (-10086) +
                "] Error at URL Position %lu: %s"));

            codeMap.Add(MessageCodeEnum.TYPES_NOT_COMPARABLE,
                new MessageCode(-10087, 3,
                5, "[" + (-10087) +
                "] Error at URL Position %lu: EDM types \"%s\" and \"%s\" are not comparable"));

            codeMap.Add(MessageCodeEnum.BOOLEAN_RELATION_OP_ERROR,
                new MessageCode(-10088, 3,
                5, "[" + (-10088) +
                "] Error at URL Position %lu: Edm.Boolean types are not comparable using operator \"%s\""));

            codeMap.Add(MessageCodeEnum.INVALID_BOOLEAN_TYPE,
                new MessageCode(-10089, 3
                , 5, "[" + (-10089) +
                "] Error at URL Position %lu: \"%s\" is not a boolean type"));

            codeMap.Add(MessageCodeEnum.INVALID_EDM_TYPE_NAME,
                new MessageCode(-10090, 3,
                16, "[" + (-10090) +
                "] \"%s\" is not a valid EDM type"));

            codeMap.Add(MessageCodeEnum.UNSUPPORTED_METHOD_CALL,
                new MessageCode(-10091, 3,
                4, "[" + (-10091) +
                "] Error at URL Position %lu: \"%s\" is not a supported method"));

            codeMap.Add(MessageCodeEnum.UNKNOWN_METHOD_CALL,
                new MessageCode(-10092, 3,
                5, "[" + (-10092) +
                "] Error at URL Position %lu: \"%s\" is an unknown method call"));

            codeMap.Add(MessageCodeEnum.INVALID_PARAMETER_TYPE,
                new MessageCode(-10093, 3,
                5, "[" + (-10093) +
                "] Error at URL Position %lu: expected a parameter that evaluates to \"%s\""));

            // %lu appears twice, with a %s between them: position, then method name, then the
            // parameter count that was given. Both integers use the same token, so their order is
            // fixed only by where they sit in the sentence.
            codeMap.Add(MessageCodeEnum.INVALID_PARAMETER_COUNT,
                new MessageCode(-10094, 3,
                5, "[" + (-10094) +
                "] Error at URL Position %lu: method \"%s\" does not take %lu parameters"));

            codeMap.Add(MessageCodeEnum.CAST_TO_BOOLEAN,
                new MessageCode(-10095, 3,
                5, "[" + (-10095) +
                "] Error at URL Position %lu: cast to Edm.Boolean is not supported"));

            codeMap.Add(MessageCodeEnum.INVALID_MEMBER_EXPRESSION_END,
                new MessageCode(-10096, 3,
                5, "[" + (-10096) +
                "] Error at URL Position %lu: a member expression in $filter must end with a simple property"));

            codeMap.Add(MessageCodeEnum.INVALID_NAV_PROP_MULTIPLICITY,
                new MessageCode(-10097, 3,
                5, "[" + (-10097) +
                "] Error at URL Position %lu: navigation property \"%s\" of \"%s.%s\" cannot be used as a member expression in $filter because its end cardinality is *"));

            codeMap.Add(MessageCodeEnum.INVALID_CAST_EDM_TYPE,
                new MessageCode(-10098, 3,
                5, "[" + (-10098) +
                "] Error at URL Position %lu: \"%s\" is an invalid EDM type"));

            codeMap.Add(MessageCodeEnum.INVALID_PATH_SEGMENT_AFTER_CTYPE,
                new MessageCode(-10099, 3,
                5, "[" + (-10099) +
                "] Error at URL position %lu: invalid path segment following a complex type property"));

            codeMap.Add(MessageCodeEnum.INVALID_PATH_SEGMENT_AFTER_ETYPE,
                new MessageCode(-10100, 3,
                5, "[" + (-10100) +
                "] Error at URL position %lu: invalid path segment following an entity type"));

            codeMap.Add(MessageCodeEnum.NO_METADATA_DOC,
                new MessageCode(-10101, 3,
                19, "[" + (-10101) +
                "] The metadata document could not be loaded"));

            codeMap.Add(MessageCodeEnum.INVALID_BINARY_OP_OPERAND_TYPE,
                new MessageCode(-10102, 3,
                5, "[" + (-10102) +
                "] Error at URL Position %lu: the $filter system query option can only be used when retrieving a collection"));

            codeMap.Add(MessageCodeEnum.ERROR_EXECUTING_MOD_REQUEST,
                new MessageCode(-10103, 3,
                19, "[" + (-10103) +
                "] An error occurred while executing a modification request.  Reason: %s"));

            codeMap.Add(MessageCodeEnum.ERROR_COMMITTING_DB_TRANSACTION,
                new MessageCode(-10104, 3,
                19, "[" + (-10104) +
                "] An error occurred while committing a database transaction.  Reason: %s"));

            codeMap.Add(MessageCodeEnum.ERROR_GENERATING_ENTITY_ID,
                new MessageCode(-10105, 3,
                19, "[" + (-10105) +
                "] An error occurred while generating a local entity id value."));

            // First entry whose hapicode is 999. The same value recurs on later update, link,
            // payload and batch failures (-10107, -10109, -10119 to -10121, -10125, -10128,
            // -10147, -10167, -10168, -10171, -10172, -10181).
            codeMap.Add(MessageCodeEnum.INVALID_LINK_ADDRESS,
                new MessageCode(-10106, 3,
                999, "[" + (-10106) +
                "] Invalid link address: \"%s\"."));

            codeMap.Add(MessageCodeEnum.ERROR_UPDATE_ENTITY_NOT_EXIST,
                new MessageCode(-10107, 3,
                999, "[" + (-10107) +
                "] The update entity request failed because the provided entity does not exist."));

            codeMap.Add(MessageCodeEnum.INVALID_ENTITY_URL,
                new MessageCode(-10108, 3,
                5, "[" + (-10108) +
                "] Error at URL Position %lu: this is not a valid entity type instance URL."));

            codeMap.Add(MessageCodeEnum.ERROR_UPDATE_STREAM_NOT_EXIST,
                new MessageCode(-10109, 3,
                999, "[" + (-10109) +
                "] The update media stream request failed because the provided media stream does not exist."));

            codeMap.Add(MessageCodeEnum.NO_SERVICE_DOC,
                new MessageCode(-10110, 3,
                19, "[" + (-10110) +
                "] The service document could not be loaded"));

            codeMap.Add(MessageCodeEnum.FATAL_INTERNAL_ERROR,
                new MessageCode(-10111, 3,
                19, "[" + (-10111) +
                "] A fatal internal error has occurred"));

            codeMap.Add(MessageCodeEnum.INVALID_PATH_SEGMENT_AFTER_LINKS,
                new MessageCode(-10112, 3,
                5, "[" + (-10112) +
                "] Error at URL position %lu: invalid path segment following a $links segment"));

            codeMap.Add(MessageCodeEnum.INVALID_PATH_FOR_CREATE_ENTITY,
                new MessageCode(-10113, 3,
                5, "[" + (-10113) +
                "] The resource path for a create entity request must address an entity set"));

            codeMap.Add(MessageCodeEnum.INVALID_PATH_FOR_MODIFY_ENTITY,
                new MessageCode(-10114, 3,
                5, "[" + (-10114) +
                "] The resource path for a modify entity request must address an entity type instance"));

            codeMap.Add(MessageCodeEnum.INVALID_PATH_FOR_MODIFY_LINK,
                new MessageCode(-10115, 3,
                5, "[" + (-10115) +
                "] The resource path for a modify links request must address the link between two entity type instances"));

            codeMap.Add(MessageCodeEnum.INVALID_PATH_FOR_MODIFY_LINKS,
                new MessageCode(-10116, 3,
                5, "[" + (-10116) +
                "] The resource path for a create link request must address a navigation property that refers to an entity set"));

            codeMap.Add(MessageCodeEnum.INVALID_PATH_FOR_MODIFY_PROPERTY,
                new MessageCode(-10117, 3,
                5, "[" + (-10117) +
                "] The resource path for a modify property request must address a property of an entity type instance"));

            codeMap.Add(MessageCodeEnum.INVALID_PATH_FOR_MODIFY_VALUE,
                new MessageCode(-10118, 3,
                5, "[" + (-10118) +
                "] The resource path for a modify property value request must address the value of an entity type instance property"));

            codeMap.Add(MessageCodeEnum.ERROR_UPDATE_ENTITY_WRONG_TYPE,
                new MessageCode(-10119, 3,
                999, "[" + (-10119) +
                "] The modify entity request failed because the provided entity was not the right type for the entity set"));

            // The template is split across two literals joined with +. The trailing space in the
            // first literal is what separates "of" from "type" in the result. Four %s tokens
            // follow: the expected pair, then the provided pair, each joined by a dot.
            codeMap.Add(MessageCodeEnum.ERROR_ADDING_LINK_WRONG_TYPE,
                new MessageCode(-10120, 3,
                999, "[" + (-10120) +
                "] The update link request failed because an entity of type \"%s.%s\" was expected but an entity of " +
                "type \"%s.%s\" was provided"));

            codeMap.Add(MessageCodeEnum.ERROR_ADDING_LINK_ALREADY_EXISTS,
                new MessageCode(-10121, 3,
                999, "[" + (-10121) +
                "] The update link request failed because a link already exists between the provided entities"));

            // The code jumps from -10121 to -10124, and codes are not contiguous elsewhere either,
            // for example -10068, -10079, -10126, -10180 and -10240. Nothing may derive one
            // entry's code from another by arithmetic.
            codeMap.Add(MessageCodeEnum.INVALID_USE_OF_INLINECOUNT,
                new MessageCode(-10124, 3,
                5, "[" + (-10124) +
                "] Error at URL Position %lu: the $inlinecount system query option can only be used when retrieving a collection"));

            codeMap.Add(MessageCodeEnum.CANNOT_DELETE_PRIMARY_ENTITY,
                new MessageCode(-10125, 3,
                999, "[" + (-10125) +
                "] Cannot delete this entity instance.  Another entity instance depends on it."));

            codeMap.Add(MessageCodeEnum.ERROR_GENERATING_ETAG,
                new MessageCode(-10127, 3,
                19, "[" + (-10127) +
                "] An error occurred while generating an ETag value."));

            codeMap.Add(MessageCodeEnum.ERROR_ETAGS_DIFFER,
                new MessageCode(-10128, 3,
                999, "[" + (-10128) +
                "] The request on an entity failed because its etag did not match the request's conditions."));

            codeMap.Add(MessageCodeEnum.LINK_SOURCE_NOT_EXIST,
                new MessageCode(-10129, 3,
                5, "[" + (-10129) +
                "] The modify link request failed because the source entity does not exist."));

            codeMap.Add(MessageCodeEnum.LINK_LINKED_NOT_EXIST,
                new MessageCode(-10130, 3,
                5, "[" + (-10130) +
                "] The modify link request failed because the linked entity does not exist."));

            codeMap.Add(MessageCodeEnum.MODIFY_LINK_VIOLATES_CARDINALITY,
                new MessageCode(-10131, 3,
                5, "[" + (-10131) +
                "] A modify link request failed because the modification violated the cardinality of the association"));

            codeMap.Add(MessageCodeEnum.INVALID_REFRESH_SUBSET,
                new MessageCode(-10132, 3,
                15, "[" + (-10132) +
                "] The provided refresh subset string is invalid"));

            codeMap.Add(MessageCodeEnum.DEFINING_REQUEST_NOT_FOUND,
                new MessageCode(-10133, 3,
                15, "[" + (-10133) +
                "] A defining request with name \"%s\" does not exist"));

            // Two %s tokens: the request name, then the request value. INVALID_CUSTOM_HEADER
            // (-10156) and INVALID_CUSTOM_COOKIE (-10173) use the same name-then-value order.
            codeMap.Add(MessageCodeEnum.INVALID_DEFINING_REQUEST,
                new MessageCode(-10134, 3,
                13, "[" + (-10134) +
                "] An invalid defining request was provided. Request name: \"%s\". Request value: \"%s\""));

            // The %lu here is the maximum allowed length, not a URL position. It comes before the
            // quoted name. STREAM_REQUEST_NAME_TOO_LONG (-10230) follows the same order.
            codeMap.Add(MessageCodeEnum.REQUEST_NAME_TOO_LONG,
                new MessageCode(-10135, 3,
                13, "[" + (-10135) +
                "] A name provided for a defining request exceeded the maximum allowable length of %lu: \"%s\""));

            codeMap.Add(MessageCodeEnum.INVALID_ENTITY_EXISTS_PARAMETER,
                new MessageCode(-10136, 3,
                5, "[" + (-10136) +
                "] Error at URL Position %lu: sap.entityexists expects a member expression which consists of " +
                "navigation properties with end cardinality 1 or 0..1"));

            // Stores hapicode 14, while the store-opening checks after it (-10138 to -10144) carry
            // 13. It is the only entry in the table with hapicode 14.
            codeMap.Add(MessageCodeEnum.SHIM_STORE_OPTIONS_NOT_PROVIDED,
                new MessageCode(-10137, 3,
                14, "[" + (-10137) +
                "] Error opening the store. No store options were provided."));

            codeMap.Add(MessageCodeEnum.MISSING_SERVICE_ROOT,
                new MessageCode(-10138, 3,
                13, "[" + (-10138) +
                "] Error opening the store. No service root was provided."));

            codeMap.Add(MessageCodeEnum.INVALID_PAGE_SIZE,
                new MessageCode(-10139, 3,
                13, "[" + (-10139) +
                "] Error opening the store. The page size is not valid."));

            codeMap.Add(MessageCodeEnum.MISSING_ML_STREAM_PARMS,
                new MessageCode(-10140, 3,
                13, "[" + (-10140) +
                "] Error opening the store. No MobiLink stream parameters were provided."));

            // The entry name refers to the missing username. The text states the pairing rule: a
            // password without a username. MISSING_PASSWORD below is its mirror image.
            codeMap.Add(MessageCodeEnum.MISSING_USERNAME,
                new MessageCode(-10141, 3,
                13, "[" + (-10141) +
                "] Error opening the store. A password was provided without also providing a username."));

            codeMap.Add(MessageCodeEnum.MISSING_PASSWORD,
                new MessageCode(-10142, 3,
                13, "[" + (-10142) +
                "] Error opening the store. A username was provided without also providing a password."));

            codeMap.Add(MessageCodeEnum.MISSING_STORE_NAME,
                new MessageCode(-10143, 3,
                13, "[" + (-10143) +
                "] Error opening the store. No store name was provided."));

            codeMap.Add(MessageCodeEnum.MISSING_STORE_PATH,
                new MessageCode(-10144, 3,
                13, "[" + (-10144) +
                "] Error opening the store. No store path was provided."));

            codeMap.Add(MessageCodeEnum.SHIM_MISSING_REQUEST,
                new MessageCode(-10145, 3,
                13, "[" + (-10145) +
                "] The request was not provided."));

            codeMap.Add(MessageCodeEnum.REQUEST_TYPE_NOT_SUPPORTED,
                new MessageCode(-10146, 3,
                7, "[" + (-10146) +
                "] This type of request is not supported."));

            codeMap.Add(MessageCodeEnum.MISSING_PAYLOAD,
                new MessageCode(-10147, 3,
                999, "[" + (-10147) +
                "] The modification request payload is missing."));


            // hapicode 6 appears only on this entry in the table. Like MISSING_PAYLOAD just above,
            // it has no tokens.
            codeMap.Add(MessageCodeEnum.INVALID_PAYLOAD_TYPE,
                new MessageCode(-10148, 3,
                6, "[" + (-10148) +
                "] The provided payload is invalid or not supported for a modification request."));

            codeMap.Add(MessageCodeEnum.DROP_DB_NOT_FOUND,
                new MessageCode(-10149, 3,
                15, "[" + (-10149) +
                "] The store could not be dropped because it was not found."));

            codeMap.Add(MessageCodeEnum.COULD_NOT_DROP_DB,
                new MessageCode(-10150, 3,
                19, "[" + (-10150) +
                "] Could not drop the store.  Reason: %s."));

            codeMap.Add(MessageCodeEnum.ERROR_COMPUTING_BASIC_AUTH,
                new MessageCode(-10151, 3,
                19, "[" + (-10151) +
                "] An error occurred while computing the basic authentication http header"));

            codeMap.Add(MessageCodeEnum.INVALID_USE_OF_SKIP_TOKEN,
                new MessageCode(-10152, 3,
                5, "[" + (-10152) +
                "] Error at URL Position %lu: the $skiptoken system query option can only be used when retrieving a collection"));

            codeMap.Add(MessageCodeEnum.INVALID_SKIP_WITH_SKIP_TOKEN,
               new MessageCode(-10153, 3,
               5, "[" + (-10153) +
               "] Error at URL Position %lu: $skip cannot be used with $skiptoken"));

            codeMap.Add(MessageCodeEnum.INVALID_SKIP_TOKEN_ITEM_COUNT,
               new MessageCode(-10154, 3,
               5, "[" + (-10154) +
               "] Error at URL Position %lu: the number of items in the $skiptoken list does not match what is expected"));

            codeMap.Add(MessageCodeEnum.INVALID_SKIP_TOKEN_ITEM_TYPE,
               new MessageCode(-10155, 3,
               5, "[" + (-10155) +
               "] Error at URL Position %lu: invalid EDM type of a $skiptoken item; expected \"%s\" but received \"%s\""));

            codeMap.Add(MessageCodeEnum.INVALID_CUSTOM_HEADER,
                new MessageCode(-10156, 3,
                13, "[" + (-10156) +
                "] An invalid custom header was provided. Header name: \"%s\". Header value: \"%s\""));

            codeMap.Add(MessageCodeEnum.SHIM_ALLOCATE_PROPS_ENT_MISSING,
                new MessageCode(-10157, 3,
                15, "[" + (-10157) +
                "] Could not allocate entity properties because an entity was not provided"));

            codeMap.Add(MessageCodeEnum.INVALID_ENTITY_TYPE,
                new MessageCode(-10158, 3,
                15, "[" + (-10158) +
                "] \"%s\" is an invalid entity type"));

            codeMap.Add(MessageCodeEnum.SHIM_ENTITY_ID_MISSING,
                new MessageCode(-10159, 3,
                15, "[" + (-10159) +
                "] Could not allocate entity properties because the provided entity is missing an entity ID"));

            // The two flush entries differ in hapidom. The general flush failure uses 2 with
            // hapicode 3, while the concurrent-flush refusal below uses 3 with hapicode 15.
            codeMap.Add(MessageCodeEnum.ERROR_FLUSHING_REQUEST_QUEUE,
                new MessageCode(-10160, 2,
                3, "[" + (-10160) +
                "] An error occurred while flushing the queued requests"));

            codeMap.Add(MessageCodeEnum.ERROR_FLUSH_ALREADY_IN_PROGRESS,
                new MessageCode(-10161, 3,
                15, "[" + (-10161) +
                "] Another thread is already flushing the request queue."));

            // Two %s tokens, each inside its own literal quotes and joined by a dot outside the
            // quotes. Arguments "A" and "B" appear as "A"."B".
            codeMap.Add(MessageCodeEnum.ADD_TO_ENTITY_SET_DENIED,
                new MessageCode(-10162, 3,
                15, "[" + (-10162) +
                "] Permission to insert an entity in entity set \"%s\".\"%s\" denied."));

            codeMap.Add(MessageCodeEnum.UPDATE_ENTITY_DENIED,
                new MessageCode(-10163, 3,
                15, "[" + (-10163) +
                "] Permission to update \"%s\" denied."));

            codeMap.Add(MessageCodeEnum.ERROR_EXECUTING_REQUEST,
                new MessageCode(-10164, 3,
                19, "[" + (-10164) +
                "] An error occurred while executing a request.  Reason: %s"));

            codeMap.Add(MessageCodeEnum.METHOD_NOT_PROVIDED,
                new MessageCode(-10165, 3,
                5, "[" + (-10165) +
                "] The request method was not provided"));

            // The single %s takes the request method, so "a %s request" reads naturally with a
            // name such as POST.
            codeMap.Add(MessageCodeEnum.INVALID_PATH_FOR_METHOD,
                new MessageCode(-10166, 3,
                5, "[" + (-10166) +
                "] Invalid resource path for a %s request"));

            codeMap.Add(MessageCodeEnum.WRONG_REQUEST_PAYLOAD,
                new MessageCode(-10167, 3,
                999, "[" + (-10167) +
                "] The wrong type of payload was supplied for this request"));

            codeMap.Add(MessageCodeEnum.BATCH_QUERY_OPERATION_EXPECTED,
                new MessageCode(-10168, 3,
                999, "[" + (-10168) +
                "] The batch request failed because a non-read request was found outside of a changeset."));

            codeMap.Add(MessageCodeEnum.EMPTY_BATCH,
                new MessageCode(-10169, 3,
                8, "[" + (-10169) +
                "] The batch request failed because it does not contain any query operations or changesets."));

            codeMap.Add(MessageCodeEnum.EMPTY_CHANGESET,
                new MessageCode(-10170, 3,
                8, "[" + (-10170) +
                "] The batch request failed because it contains an empty change set."));

            codeMap.Add(MessageCodeEnum.INVALID_BATCH_OBJECT,
                new MessageCode(-10171, 3,
                999, "[" + (-10171) +
                "] The batch request failed because it contains unrecognized batch items."));

            codeMap.Add(MessageCodeEnum.INVALID_CHANGESET_OBJECT,
                new MessageCode(-10172, 3,
                999, "[" + (-10172) +
                "] The batch request failed because a changeset contains contains unrecognized items."));

            codeMap.Add(MessageCodeEnum.INVALID_CUSTOM_COOKIE,
                new MessageCode(-10173, 3,
                13, "[" + (-10173) +
                "] An invalid custom cookie was provided. Cookie name: \"%s\". Cookie value: \"%s\""));

            codeMap.Add(MessageCodeEnum.MISSING_HOST,
                new MessageCode(-10174, 3,
                13, "[" + (-10174) +
                "] Error opening the store. No host was provided."));

            codeMap.Add(MessageCodeEnum.INVALID_PORT,
                new MessageCode(-10175, 3,
                13, "[" + (-10175) +
                "] Error opening the store. An invalid port was provided."));

            codeMap.Add(MessageCodeEnum.MISSING_IDENTITY_PASSWORD,
                new MessageCode(-10176, 3,
                13, "[" + (-10176) +
                "] Error opening the store. An identity certificate was provided without also providing an identity password."));

            codeMap.Add(MessageCodeEnum.MISSING_IDENTITY_FILE,
                new MessageCode(-10177, 3,
                13, "[" + (-10177) +
                "] Error opening the store. An identity password was provided without also providing an identity file."));

            codeMap.Add(MessageCodeEnum.IDENTITY_OVER_HTTP,
                new MessageCode(-10178, 3,
                13, "[" + (-10178) +
                "] Error opening the store. An identity certificate cannot be used without enabling Https."));

            codeMap.Add(MessageCodeEnum.CERTIFICATE_OVER_HTTP,
                new MessageCode(-10179, 3,
                13, "[" + (-10179) +
                "] Error opening the store. A trusted certificate cannot be used without enabling Https."));

            // The code -10180 has no entry, so this READ_IN_CHANGESET entry directly follows
            // -10179. As with other gaps, GetByCode never returns an instance for a missing
            // number.
            codeMap.Add(MessageCodeEnum.READ_IN_CHANGESET,
                new MessageCode(-10181, 3,
                999, "[" + (-10181) +
                "] The batch request failed because it contains a read request within a changeset."));

            codeMap.Add(MessageCodeEnum.INVALID_MAX_PAGE_SIZE,
                new MessageCode(-10182, 3,
                15, "[" + (-10182) +
                "] \"%s\" is an invalid max page size specified in the Prefer header."));

            codeMap.Add(MessageCodeEnum.CANNOT_UPDATE_KEY_PROPERTY,
                new MessageCode(-10183, 3,
                15, "[" + (-10183) +
                "] The modify property request failed because a key property cannot be updated."));

            codeMap.Add(MessageCodeEnum.NULLIFYING_NON_NULL_PROPERTY,
                new MessageCode(-10184, 3,
                15, "[" + (-10184) +
                "] Property \"%s\" cannot be set to null because it is not nullable."));

            codeMap.Add(MessageCodeEnum.INVALID_GUID_VALUE,
               new MessageCode(-10185, 3,
               16, "[" + (-10185) +
               "] The property value \"%s\" is not a valid GUID."));

            codeMap.Add(MessageCodeEnum.STORE_VERSION_TOO_NEW,
                new MessageCode(-10186, 2,
                2, "[" + (-10186) +
                "] This store cannot be opened because it was created by a newer version of the software."));

            codeMap.Add(MessageCodeEnum.ERROR_UPGRADING_STORE_VERSION,
                new MessageCode(-10187, 2,
                2, "[" + (-10187) +
                "] An error occurred while upgrading the store to the current version."));

            codeMap.Add(MessageCodeEnum.NO_ESET_OR_ETYPE_FOR_URL,
                new MessageCode(-10188, 3,
                5, "[" + (-10188) +
                "] The provided URL \"%s\" does not resolve to an entity set or entity type"));

            // A single %ld carries a system-specific numeric error code. The caller must supply an
            // integer, not text.
            codeMap.Add(MessageCodeEnum.UNABLE_TO_MOVE_TO_NEW_DB,
                new MessageCode(-10189, 2,
                2, "[" + (-10189) +
                "] An error occurred while moving to a new database.  System specific error code: %ld"));

            codeMap.Add(MessageCodeEnum.REPLACE_DB_FAILED,
                new MessageCode(-10190, 2,
                2, "[" + (-10190) +
                "] Replacing the database failed."));

            codeMap.Add(MessageCodeEnum.SERVICE_ROOT_NOT_ABSOLUTE,
                new MessageCode(-10191, 3,
                13, "[" + (-10191) +
                "] The service root must be an absolute URL."));

            codeMap.Add(MessageCodeEnum.REQUEST_MODE_MISSING,
                new MessageCode(-10192, 3,
                4, "[" + (-10192) +
                "] The request mode is missing."));

            codeMap.Add(MessageCodeEnum.ERROR_DELETE_LINK_NOT_EXIST,
                new MessageCode(-10193, 3,
                5, "[" + (-10193) +
                "] The delete link request failed because no link exists between the provided entities."));

            // The text reports a URL position, but the hapicode is 15 rather than 5. Filtering on
            // hapicode 5 to find URL errors would miss this entry and
            // INVALID_ENTITY_SET_WITH_IS_ERROR (-10236).
            codeMap.Add(MessageCodeEnum.INVALID_ENTITY_SET_WITH_IS_LOCAL,
                new MessageCode(-10194, 3,
                15, "[" + (-10194) +
                "] Error at URL Position %lu: sap.islocal cannot be used with entity set \"%s.%s\" because it " +
                "cannot contain local entities"));

            codeMap.Add(MessageCodeEnum.ANDROID_CONTEXT_NOT_PROVIDED,
                new MessageCode(-10195, 3,
                15, "[" + (-10195) +
                "] The Android Context object was not provided"));

            codeMap.Add(MessageCodeEnum.SHIM_UNKNOWN_REQUEST_OBJECT,
                new MessageCode(-10196, 3,
                15, "[" + (-10196) +
                "] The provided request object is of an unknown type."));

            // Three %s tokens in order: the producer's error code, the error text, then the inner
            // error text. The status code is passed as text here, unlike the %ld tokens in
            // DOWNLOAD_DB_FAILED.
            codeMap.Add(MessageCodeEnum.PRODUCER_ERROR,
                new MessageCode(-10197, 2,
                4, "[" + (-10197) +
                "] A request failed against the backend OData producer - code: \"%s\", error: \"%s\", inner error: \"%s\""));

            codeMap.Add(MessageCodeEnum.RESOURCE_NOT_FOUND,
                new MessageCode(-10198, 3,
                5, "[" + (-10198) +
                "] The requested resource could not be found."));

            // The iOS and Java missing-delegate entries (-10199 and -10200) are the only ones with
            // hapicode 1. Both stop the store from opening.
            codeMap.Add(MessageCodeEnum.IOS_SHIM_MISSING_STORE_DELEGATE,
                new MessageCode(-10199, 3,
                1, "[" + (-10199) +
                "] Cannot open the store. The store delegate was not set."));

            codeMap.Add(MessageCodeEnum.JAVA_SHIM_MISSING_STORE_DELEGATE,
                new MessageCode(-10200, 3,
                1, "[" + (-10200) +
                "] Cannot open the store. The store listener was not set."));

            codeMap.Add(MessageCodeEnum.CANNOT_PUT_LOCAL_ENTITY,
                new MessageCode(-10201, 3,
                15, "[" + (-10201) +
                "] Cannot perform a PUT against an entity with an unresolved key property. Use PATCH instead"));

            codeMap.Add(MessageCodeEnum.DROP_DB_IN_USE,
                new MessageCode(-10202, 3,
                15, "[" + (-10202) +
                "] The store could not be dropped. Ensure that the store is closed."));

            codeMap.Add(MessageCodeEnum.NOT_GLOBAL_INIT,
                new MessageCode(-10203, 3,
                15, "[" + (-10203) +
                "] The operation could not be performed because the library has not been globally initialized."));

            // The status code is formatted with %s rather than an integer token, so the caller
            // passes it as a string.
            codeMap.Add(MessageCodeEnum.SYNC_FAILED_BAD_STATUS_CODE,
                new MessageCode(-10204, 2,
                3, "[" + (-10204) +
                "] Communication with the server failed with status code: %s"));

            codeMap.Add(MessageCodeEnum.SYNC_FAILED_SOCKET_CONNECT,
                new MessageCode(-10205, 2,
                3, "[" + (-10205) +
                "] Failed to establish a socket connection to the server"));

            codeMap.Add(MessageCodeEnum.SYNC_FAILED_INVALID_CHARACTER,
                new MessageCode(-10206, 2,
                3, "[" + (-10206) +
                "] Communication with the server failed. An unexpected character was read in an HTTP header"));

            codeMap.Add(MessageCodeEnum.SYNC_FAILED_AUTH_REQUIRED,
                new MessageCode(-10207, 2,
                3, "[" + (-10207) +
                "] Communication with the server failed due to invalid authentication"));

            codeMap.Add(MessageCodeEnum.SYNC_FAILED_HOST_NOT_FOUND,
                new MessageCode(-10208, 2,
                3, "[" + (-10208) +
                "] Communication with the server because the host could not be found"));

            codeMap.Add(MessageCodeEnum.ANDROID_CERT_STORE_ERROR,
                new MessageCode(-10209, 3,
                19, "[" + (-10209) +
                "] There was an error opening the Android certificate store: %s"));

            codeMap.Add(MessageCodeEnum.SYNC_FAILED_SERVER_ERROR,
                new MessageCode(-10210, 2,
                3, "[" + (-10210) +
                "] The operation failed due to an error on the server: %s"));

            codeMap.Add(MessageCodeEnum.REQUEST_FAILED_SEE_RESPONSE,
                new MessageCode(-10211, 3,
                15, "[" + (-10211) +
                "] The request failed. See the response payload for more details."));

            codeMap.Add(MessageCodeEnum.DEEP_INSERTS_NOT_SUPPORTED,
                new MessageCode(-10212, 3,
                15, "[" + (-10212) +
                "] Deep inserts are not supported with this Offline Store."));

            codeMap.Add(MessageCodeEnum.DEEP_INSERT_TO_ENTITY_SET,
                new MessageCode(-10213, 3,
                15, "[" + (-10213) +
                "] Deep inserts to entity sets are not supported"));

            // The first literal ends with two spaces before the join, which keeps the double-space
            // sentence break that other messages in this table use.
            codeMap.Add(MessageCodeEnum.TOO_MANY_SYSTEM_REFRESHES,
                new MessageCode(-10214, 3,
                15, "[" + (-10214) +
                "] The Offline Store has been requested to perform a refresh too many times consecutively from the server.  " +
                "The Offline Store is being closed automatically."));

            codeMap.Add(MessageCodeEnum.MEDIA_STREAMS_NOT_SUPPORTED,
                new MessageCode(-10215, 3,
                13, "[" + (-10215) +
                "] Media streams are not supported by the current offline store or the server it is communicating with."));

            codeMap.Add(MessageCodeEnum.GENERATED_URL_FOR_STREAM_REQUEST,
                new MessageCode(-10216, 3,
                13, "[" + (-10216) +
                "] \"%s\" is a generated URL and cannot be used to register a media stream request."));

            codeMap.Add(MessageCodeEnum.INVALID_STREAM_URL,
                new MessageCode(-10217, 3,
                13, "[" + (-10217) +
                "] \"%s\" is not a media entity.  A URL that references a media entity is required when " +
                "registering a media stream request."));

            codeMap.Add(MessageCodeEnum.NON_MEDIA_ENTITY_IN_STREAM_REQUEST,
                new MessageCode(-10218, 3,
                13, "[" + (-10218) +
                "] \"%s.%s\" is not a media entity and therefore cannot be used to register a media stream request."));

            codeMap.Add(MessageCodeEnum.NO_STREAM_REQUEST,
                new MessageCode(-10219, 3,
                13, "[" + (-10219) +
                "] \"%s\" is not a media stream request and therefore cannot be unregistered."));

            codeMap.Add(MessageCodeEnum.EXPAND_IN_STREAM_URL,
                new MessageCode(-10220, 3,
                13, "[" + (-10220) +
                "] \"%s\" contains an $expand system query option and therefore cannot be registered."));

            codeMap.Add(MessageCodeEnum.STREAMING_TO_INVALID_URL,
               new MessageCode(-10221, 3,
               15, "[" + (-10221) +
               "] The provided URL is not valid for modifying a media stream."));

            // hapicode 17 marks the media-stream payload and batch entries: -10222 to -10225,
            // -10228, -10245 and -10246.
            codeMap.Add(MessageCodeEnum.NO_INPUTSTREAM_IN_MEDIA_RESOURCE,
              new MessageCode(-10222, 3,
              17, "[" + (-10222) +
              "] No input stream was provided in the media stream payload."));

            codeMap.Add(MessageCodeEnum.NO_CONTENT_TYPE_IN_MEDIA_RESOURCE,
              new MessageCode(-10223, 3,
              17, "[" + (-10223) +
              "] No content type was provided in the media stream payload."));

            codeMap.Add(MessageCodeEnum.ERROR_READING_FROM_INPUTSTREAM,
                new MessageCode(-10224, 3,
                17, "[" + (-10224) +
                "] Failed to read data from the input stream provided in the media stream payload: \"%s\"."));

            codeMap.Add(MessageCodeEnum.MEDIA_STREAM_ALREADY_AVAILABLE,
                new MessageCode(-10225, 3,
                17, "[" + (-10225) +
                "] The media stream for \"%s\" is already available in the offline store."));

            codeMap.Add(MessageCodeEnum.MEDIA_ENTITY_DOES_NOT_EXIST,
                new MessageCode(-10226, 3,
                13, "[" + (-10226) +
                "] \"%s\" does not exist and therefore cannot be used to register a media stream request."));

            codeMap.Add(MessageCodeEnum.REQUEST_EXISTS,
                new MessageCode(-10227, 3,
                13, "[" + (-10227) +
                "] A request with name \"%s\" already exists."));

            codeMap.Add(MessageCodeEnum.READING_STREAM_IN_BATCH,
                new MessageCode(-10228, 3,
                17, "[" + (-10228) +
                "] Reading a media stream in a batch request is not supported."));

            codeMap.Add(MessageCodeEnum.INVALID_STREAM_REQUEST_NAME,
                new MessageCode(-10229, 3,
                13, "[" + (-10229) +
                "] An empty or null media stream request name was provided."));

            codeMap.Add(MessageCodeEnum.STREAM_REQUEST_NAME_TOO_LONG,
                new MessageCode(-10230, 3,
                13, "[" + (-10230) +
                "] A name provided for a media stream request exceeded the maximum allowable length of %lu: \"%s\""));

            codeMap.Add(MessageCodeEnum.ANDROID_STREAM_LISTENER_MISSING,
                new MessageCode(-10231, 3,
                13, "[" + (-10231) +
                "] No listener was provided for a call to read a media stream."));

            codeMap.Add(MessageCodeEnum.WRONG_METHOD_FOR_STREAM_READ,
                new MessageCode(-10232, 3,
                13, "[" + (-10232) +
                "] Media streams cannot be read using this method."));

            codeMap.Add(MessageCodeEnum.WRONG_METHOD_FOR_NON_STREAM_READ,
                new MessageCode(-10233, 3,
                13, "[" + (-10233) +
                "] Only media streams can be read using this method."));

            codeMap.Add(MessageCodeEnum.REQUEST_FOR_MEDIA_STREAM_EXISTS,
                new MessageCode(-10234, 3,
                13, "[" + (-10234) +
                "] A registered media stream request already exists for \"%s\"."));

            codeMap.Add(MessageCodeEnum.UPDATE_BINDING_TO_ENTITY_SET,
                new MessageCode(-10235, 3,
                15, "[" + (-10235) +
                "] Updating a link using entity bindings cannot target an entity set."));

            codeMap.Add(MessageCodeEnum.INVALID_ENTITY_SET_WITH_IS_ERROR,
                new MessageCode(-10236, 3,
                15, "[" + (-10236) +
                "] Error at URL Position %lu: sap.iserror cannot be used with entity set \"%s.%s\" because it " +
                "cannot contain entities in an error state"));

            codeMap.Add(MessageCodeEnum.VALUE_EXCEEDS_MAX_LENGTH_FACET,
                new MessageCode(-10237, 3,
                15, "[" + (-10237) +
                "] The length of the value provided for property \"%s\" exceeds the maximum length specified in the metadata."));

            codeMap.Add(MessageCodeEnum.MODIFY_ROW_EXCEEDS_PAGE_SIZE,
                new MessageCode(-10238, 3,
                19, "[" + (-10238) +
                "] The modification request failed because the entity data exceeds the database page size"));

            codeMap.Add(MessageCodeEnum.READ_ROW_EXCEEDS_PAGE_SIZE,
                new MessageCode(-10239, 3,
                19, "[" + (-10239) +
                "] The read request failed because temporary data exceeded the database page size"));

            // -10240 is absent. The next codes used are -10241, then -10245, so -10242 to -10244
            // also have no entries.
            codeMap.Add(MessageCodeEnum.INVALID_QUERY_FOR_ARCHIVE_ENTITY,
                new MessageCode(-10241, 3,
                5, "[" + (-10241) +
                "] Error at URL position %lu: Invalid path for accessing an entity through the Error Archive"));

            codeMap.Add(MessageCodeEnum.UNSUPPORTED_STREAM_IN_DEEP_INSERT,
                new MessageCode(-10245, 3,
                17, "[" + (-10245) +
                "] Creating a media stream in a deep insert is not supported."));

            codeMap.Add(MessageCodeEnum.MODIFYING_STREAM_IN_BATCH,
                new MessageCode(-10246, 3,
                17, "[" + (-10246) +
                "] Modifying a media stream in a batch request is not supported."));

            // The first informational entry. Codes from here on are positive, and both extra
            // integers are 0, so the numbers alone separate these from the errors above.
            codeMap.Add(MessageCodeEnum.OPENING_STORE,
                new MessageCode(5000, 0,
                0, "[" + 5000 + "] Opening the store."));

            codeMap.Add(MessageCodeEnum.STORE_STATE_OPENING,
                new MessageCode(5001, 0,
                0, "[" + 5001 +
                "] The store state has changed to 'Opening'"));

            codeMap.Add(MessageCodeEnum.STORE_STATE_INITIALIZING,
                new MessageCode(5002, 0,
                0, "[" + 5002 +
                "] The store state has changed to 'Initializing'"));

            codeMap.Add(MessageCodeEnum.STORE_STATE_POPULATING,
                new MessageCode(5003, 0,
                0, "[" + 5003 +
                "] The store state has changed to 'Populating'"));

            codeMap.Add(MessageCodeEnum.STORE_STATE_DOWNLOADING,
                new MessageCode(5004, 0,
                0, "[" + 5004 +
                "] The store state has changed to 'Downloading'"));

            codeMap.Add(MessageCodeEnum.STORE_STATE_OPEN,
                new MessageCode(5005, 0,
                0, "[" + 5005 +
                "] The store state has changed to 'Open'"));

            codeMap.Add(MessageCodeEnum.STORE_STATE_CLOSED,
                new MessageCode(5006, 0,
                0, "[" + 5006 +
                "] The store state has changed to 'Closed'"));

            codeMap.Add(MessageCodeEnum.STORE_STATE_ERROR,
                new MessageCode(5007, 0,
                0, "[" + 5007 +
                "] The store state has changed to 'Error'"));

            // 5008 is absent, so this entry follows 5007 directly. Its single %s is the request's
            // custom tag.
            codeMap.Add(MessageCodeEnum.CALLING_REQUEST_FAILED_DELEGATE,
                new MessageCode(5009, 0,
                0, "[" + 5009 +
                "] Calling the request failure callback for request with custom tag \"%s\""));

            // The option name is inserted without quotes, while its value is quoted.
            // LOG_STORE_OPTION_NOT_SET (5014) takes only the name.
            codeMap.Add(MessageCodeEnum.LOG_STORE_OPTION,
                new MessageCode(5010, 0,
                0, "[" + 5010 +
                "] Store option %s set to \"%s\"."));

            // Three %s tokens: request name, URL, then the retrieve-streams setting as text. All
            // three appear in quotes.
            codeMap.Add(MessageCodeEnum.LOG_DEFINING_REQUEST,
                new MessageCode(5011, 0,
                0, "[" + 5011 +
                "] Defining request defined with name \"%s\" and URL \"%s\" and retrieve streams \"%s\"."));

            codeMap.Add(MessageCodeEnum.LOG_CUSTOM_HEADER,
                new MessageCode(5012, 0,
                0, "[" + 5012 +
                "] Custom header defined with name \"%s\" and value \"%s\"."));

            codeMap.Add(MessageCodeEnum.LOG_CUSTOM_COOKIE,
                new MessageCode(5013, 0,
                0, "[" + 5013 +
                "] Custom cookie defined with name \"%s\" and value \"%s\"."));

            codeMap.Add(MessageCodeEnum.LOG_STORE_OPTION_NOT_SET,
                new MessageCode(5014, 0,
                0, "[" + 5014 +
                "] Store option %s was not set."));

            codeMap.Add(MessageCodeEnum.FLUSHING_QUEUED_REQUESTS,
                new MessageCode(5015, 0,
                0, "[" + 5015 +
                "] Flushing the request queue."));

            codeMap.Add(MessageCodeEnum.FINISHED_FLUSH,
                new MessageCode(5016, 0,
                0, "[" + 5016 +
                "] Finished flushing the request queue."));

            codeMap.Add(MessageCodeEnum.REFRESHING_STORE,
                new MessageCode(5017, 0,
                0, "[" + 5017 +
                "] Refreshing the store."));

            codeMap.Add(MessageCodeEnum.FINISHED_REFRESHING_STORE,
                new MessageCode(5018, 0,
                0, "[" + 5018 +
                "] Finished refreshing the store."));

            codeMap.Add(MessageCodeEnum.ALLOCATING_PROPERTIES,
                new MessageCode(5019, 0,
                0, "[" + 5019 +
                "] Allocating properties for entity of type \"%s\"."));

            codeMap.Add(MessageCodeEnum.ALLOCATING_NAV_PROPERTIES,
                new MessageCode(5020, 0,
                0, "[" + 5020 +
                "] Allocating navigation properties for entity of type \"%s\"."));

            codeMap.Add(MessageCodeEnum.CLOSING_STORE,
                new MessageCode(5021, 0,
                0, "[" + 5021 +
                "] Closing the store."));

            codeMap.Add(MessageCodeEnum.HAS_PENDING_REFRESH,
                new MessageCode(5022, 0,
                0, "[" + 5022 +
                "] The store was closed while performing a refresh."));

            codeMap.Add(MessageCodeEnum.HAS_PENDING_FLUSH,
                new MessageCode(5023, 0,
                0, "[" + 5023 +
                "] The store was closed while flushing the request queue."));

            codeMap.Add(MessageCodeEnum.SHIM_CONV_MANAGER_NOT_PROVIDED,
                new MessageCode(5024, 0,
                0, "[" + 5024 +
                "] No Http Conversation Manager was provided."));

            // Although it reports a missing key, this entry sits in the informational range with
            // both extra integers 0, unlike the negative-coded missing-option errors.
            codeMap.Add(MessageCodeEnum.ENCRYPT_KEY_NOT_PROVIDED,
                new MessageCode(5025, 0,
                0, "[" + 5025 +
                "] No store encryption key was provided.  The store will be created unencrypted."));

            // 5026 is absent. Registration takes name then resource path, while
            // UNREGISTERING_STREAM_REQUEST takes the name only.
            codeMap.Add(MessageCodeEnum.REGISTERING_STREAM_REQUEST,
                new MessageCode(5027, 0,
                0, "[" + 5027 +
                "] Registering a stream request with name \"%s\" and resource path \"%s\"."));

            codeMap.Add(MessageCodeEnum.UNREGISTERING_STREAM_REQUEST,
                new MessageCode(5028, 0,
                0, "[" + 5028 +
                "] Unregistering a stream request with name \"%s\"."));
        }

        /// <summary>
        /// Looks up the instance registered for the key. Every call for the same key returns that
        /// same shared object. The dictionary indexer throws KeyNotFoundException for an enum value
        /// with no Add above, for instance one cast from an unlisted integer. The first call also
        /// triggers the static constructor if it has not yet run.
        /// </summary>
        public static MessageCode GetByCode(MessageCodeEnum code)
        {
            return codeMap[code];
        }

        /// <summary>
        /// Returns the template as stored, tokens included.
        /// GetByCode(MessageCodeEnum.STORE_NOT_OPEN).Message is "[-10058] Cannot perform the
        /// requested operation because the store is not open."
        /// </summary>
        public String Message
        {
            get { return this.message; }
        }

        /// <summary>
        /// Returns the same number that appears in the Message prefix, e.g. -10058 for
        /// STORE_NOT_OPEN. Comparing Code is the only way to tell entries with identical text
        /// apart.
        /// </summary>
        public int Code
        {
            get { return this.code; }
        }

        /// <summary>
        /// Exposes the hapidom field under a longer name: 0 for OKAY and the 5000-range entries,
        /// and 1, 2 or 3 for the errors.
        /// </summary>
        public int HAPIDomain
        {
            get { return this.hapidom; }
        }
        
        /// <summary>
        /// Exposes the hapicode field. Many entries share a value, so this property groups entries
        /// rather than identifying one.
        /// </summary>
        public int HAPICode
        {
            get { return this.hapicode; }
        }
    }
}
