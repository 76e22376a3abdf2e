// Stand-in for the offline engine (lodatawinrt): errors, store settings, values and enums.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace lodatawinrt
{
    public class ArenaAllocator
    {
    }

    public enum Method { NONE, GET, POST, PUT, PATCH, DELETE }

    public enum ResponseType
    {
        None, Error, EntitySet, EntityType, SimpleValue, SimpleTypeProperty, ComplexTypeProperty,
        ValueResult, Count, LinkProperty, LinksResult, MetaDataResult, ServiceDocument, Stream
    }

    public enum PayloadType
    {
        NONE, EntitySetUnspecified, EntityUnspecified, PrimitiveValueUnspecified, ComplexValueUnspecified,
        CollectionUnspecified, StreamUnspecified
    }

    public enum RequestType
    {
        Create, CreateRef, BatchCreate, StreamCreate, Batch, Update, UpdateRef, BatchUpdate, StreamUpdate,
        Patch, Delete, DeleteRef, BatchDelete, StreamDelete
    }

    public enum BatchItemType { Response, ChangeSet }

    public enum EdmType
    {
        Null, Boolean, Byte, SByte, Int16, Int32, Int64, Single, Double, Decimal, String, Guid, DateTime,
        DateTimeOffset, Binary, Time, SingleP, SingleR, StringCI
    }

    public enum Multiplicity { One, ZeroOne, ZeroMore }

    public enum ValueType { Null, Boolean, Byte, Int16, Int32, Int64, Float, Double, String, DateTime, Binary }

    /// <summary>
    /// Every code is a value of the library's MessageCodeEnum with the meaning its message has; the
    /// reason is that message, filled in.
    /// </summary>
    public class Error
    {
        private int code;
        private string reason;

        public bool IsOK()
        {
            return code == 0;
        }

        public int GetCode()
        {
            return code;
        }

        public string GetReason()
        {
            return reason;
        }

        public void Clear()
        {
            code = 0;
            reason = null;
        }

        internal void Set(EngineException e)
        {
            code = e.Code;
            reason = e.Message;
        }
    }

    /// <summary>A failure with its message code and the HTTP status that answers it.</summary>
    internal class EngineException : Exception
    {
        public EngineException(int code, string text, int status = 400) : base("[" + code + "] " + text)
        {
            Code = code;
            Status = status;
        }

        public int Code { get; }
        public int Status { get; }

        /// <summary>Fills error, which may be null, and tells whether there was one.</summary>
        public static bool Fill(Error error, Action action)
        {
            try
            {
                action();
                return false;
            }
            catch (EngineException e)
            {
                if (error != null)
                    error.Set(e);
                return true;
            }
        }
    }

    public class StoreInfo
    {
        public string store_name;
        public string store_path;
        public string service_root;
        public string store_encryption_key;
        public string host;
        public int port;
        public string url_suffix;
        public string extra_stream_parms;
        public bool enable_https;
        public bool enable_repeatable_requests;
        public int page_size;

        internal readonly List<(string Name, string Url, bool RetrieveStreams)> DefiningRequests =
            new List<(string Name, string Url, bool RetrieveStreams)>();
        internal readonly List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
        internal readonly List<KeyValuePair<string, string>> Cookies = new List<KeyValuePair<string, string>>();

        public void AddDefiningRequest(string name, string url, bool retrieveStreams, Error error)
        {
            EngineException.Fill(error, () =>
            {
                if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(url))
                    throw new EngineException(-10134, "An invalid defining request was provided. Request name: \"" + name + "\". Request value: \"" + url + "\"");
                DefiningRequests.Add((name, url, retrieveStreams));
            });
        }

        public void AddCustomHeader(string name, string value, Error error)
        {
            EngineException.Fill(error, () =>
            {
                if (string.IsNullOrEmpty(name))
                    throw new EngineException(-10156, "An invalid custom header was provided. Header name: \"" + name + "\". Header value: \"" + value + "\"");
                Headers.Add(new KeyValuePair<string, string>(name, value));
            });
        }

        public void AddCustomCookie(string name, string value, Error error)
        {
            EngineException.Fill(error, () =>
            {
                if (string.IsNullOrEmpty(name))
                    throw new EngineException(-10173, "An invalid custom cookie was provided. Cookie name: \"" + name + "\". Cookie value: \"" + value + "\"");
                Cookies.Add(new KeyValuePair<string, string>(name, value));
            });
        }
    }

    /// <summary>
    /// Holds what the factory made. The library stores Decimal, Guid, Time and DateTimeOffset as
    /// strings; a DateTime is kept as its UTC instant.
    /// </summary>
    public class Value
    {
        internal readonly object Object;

        public Value(ArenaAllocator allocator)
        {
        }

        public Value(ArenaAllocator allocator, byte[] data, uint length)
        {
            Object = data.AsSpan(0, (int)length).ToArray();
        }

        internal Value(object value)
        {
            Object = value;
        }

        public ValueType Type
        {
            get
            {
                switch (Object)
                {
                    case null: return ValueType.Null;
                    case bool _: return ValueType.Boolean;
                    case byte _: return ValueType.Byte;
                    case short _: return ValueType.Int16;
                    case int _: return ValueType.Int32;
                    case long _: return ValueType.Int64;
                    case float _: return ValueType.Float;
                    case double _: return ValueType.Double;
                    case DateTime _: return ValueType.DateTime;
                    case byte[] _: return ValueType.Binary;
                    default: return ValueType.String;
                }
            }
        }

        public static Value CreateBooleanValue(ArenaAllocator allocator, bool value) { return new Value(value); }
        public static Value CreateByteValue(ArenaAllocator allocator, byte value) { return new Value(value); }
        public static Value CreateInt16Value(ArenaAllocator allocator, short value) { return new Value(value); }
        public static Value CreateInt32Value(ArenaAllocator allocator, int value) { return new Value(value); }
        public static Value CreateInt64Value(ArenaAllocator allocator, long value) { return new Value(value); }
        public static Value CreateFloatValue(ArenaAllocator allocator, float value) { return new Value(value); }
        public static Value CreateDoubleValue(ArenaAllocator allocator, double value) { return new Value(value); }
        public static Value CreateStringValue(ArenaAllocator allocator, string value) { return new Value(value); }

        public static Value CreateDateTimeValue(ArenaAllocator allocator, DateTime value)
        {
            return new Value(value.ToUniversalTime());
        }

        public bool GetBoolean() { return (bool)Object; }
        public byte GetByte() { return (byte)Object; }
        public short GetInt16() { return (short)Object; }
        public int GetInt32() { return (int)Object; }
        public long GetInt64() { return (long)Object; }
        public float GetFloat() { return (float)Object; }
        public double GetDouble() { return (double)Object; }
        public byte[] GetBinary() { return (byte[])Object; }
        public Guid GetGuid() { return Guid.Parse((string)Object); }

        /// <summary>The stored instant at the machine's local offset.</summary>
        public DateTimeOffset GetDatetime()
        {
            return new DateTimeOffset((DateTime)Object).ToLocalTime();
        }

        /// <summary>The value as text, whatever its type.</summary>
        public string GetString()
        {
            switch (Object)
            {
                case bool b: return b ? "true" : "false";
                case DateTime d: return d.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss.FFFFFFF", CultureInfo.InvariantCulture);
                case byte[] bytes: return Convert.ToBase64String(bytes);
                default: return Convert.ToString(Object, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The OData V2 URL literal, for example X'0A1B', 12L or 'text'.</summary>
        public static string ToEdmLiteralForm(Value value, EdmType type)
        {
            switch (type)
            {
                case EdmType.Binary: return "X'" + Convert.ToHexString(value.GetBinary()) + "'";
                case EdmType.String: return "'" + value.GetString().Replace("'", "''") + "'";
                case EdmType.Guid: return "guid'" + value.GetString() + "'";
                case EdmType.DateTime: return "datetime'" + value.GetString() + "'";
                case EdmType.Int64: return value.GetString() + "L";
                case EdmType.Decimal: return value.GetString() + "M";
                default: return value.GetString();
            }
        }
    }
}
