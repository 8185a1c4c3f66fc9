using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PList = Claunia.PropertyList;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// Encodings of a property list, numbered as the system's property list formats.
    /// Any reads whichever encoding the data has.
    /// </summary>
    public enum NSPropertyListFormat
    {
        Any = 0,
        Old = 1,
        Xml = 100,
        Binary = 200,
    }

    /// <summary>
    /// Kind of the value at the root of a property list.
    /// </summary>
    public enum NSDataType
    {
        Unknown,
        String,
        Integer,
        Real,
        Boolean,
        Date,
        Data,
        Array,
        Dictionary,
        UID,
    }

    /// <summary>
    /// A keyed-archive object reference (a UID value of a property list).
    /// </summary>
    public class NSUID
    {
        public NSUID(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }
    }

    /// <summary>
    /// A property-list dictionary. Values are plain values (string, bool, integers, double,
    /// DateTime, byte[]), NSDictionary, NSArray or NSUID; a missing key reads as null.
    /// </summary>
    public class NSDictionary : Dictionary<string, object>
    {
        public new object this[string key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }

        /// <summary>
        /// The value under key converted to T, or defaultValue when the key is missing or its
        /// value cannot be converted.
        /// </summary>
        public T TryGetValue<T>(string key, T defaultValue)
        {
            object value;
            if (key != null && TryGetValue(key, out value))
            {
                return NSPropertyList.ConvertValue(value, defaultValue);
            }
            return defaultValue;
        }

        public string TryGetString(string key)
        {
            return TryGetValue<string>(key, null);
        }

        /// <summary>
        /// The string under key in dictionary; null when the dictionary is null or holds none.
        /// </summary>
        public static string TryGetString(NSDictionary dictionary, string key)
        {
            return dictionary == null ? null : dictionary.TryGetString(key);
        }

        /// <summary>
        /// Sets key to value when the dictionary is not null.
        /// </summary>
        public static void TrySetValue(NSDictionary dictionary, string key, object value)
        {
            if (dictionary != null)
                dictionary[key] = value;
        }

        /// <summary>
        /// Sets key to value; a null value removes the key.
        /// </summary>
        public static void TrySetString(NSDictionary dictionary, string key, string value)
        {
            if (dictionary == null)
                return;
            if (value == null)
                dictionary.Remove(key);
            else
                dictionary[key] = value;
        }

        /// <summary>
        /// Sets key to value only when value is not null.
        /// </summary>
        public static void TrySetNotNullString(NSDictionary dictionary, string key, string value)
        {
            if (value != null)
                TrySetValue(dictionary, key, value);
        }

        /// <summary>
        /// The dictionary at the root of the property list file, whatever its encoding.
        /// </summary>
        public static NSDictionary FromFile(string fileName)
        {
            return NSPropertyList.FromFile(fileName, NSPropertyListFormat.Any).ContentDict;
        }

        public byte[] GetBytes(NSPropertyListFormat format)
        {
            return new NSPropertyList(this).GetBytes(format);
        }

        public byte[] ToPlist()
        {
            return GetBytes(NSPropertyListFormat.Binary);
        }

        public void Save(string fileName, NSPropertyListFormat format)
        {
            new NSPropertyList(this).Save(fileName, format);
        }

        public static NSDictionary FromData(byte[] data, NSPropertyListFormat format)
        {
            return NSPropertyList.FromData(data, 0, data.Length, format).ContentDict;
        }

        public static NSDictionary FromStream(Stream stream, NSPropertyListFormat format = NSPropertyListFormat.Any)
        {
            return NSPropertyList.FromStream(stream).ContentDict;
        }

        public void Save(Stream stream, NSPropertyListFormat format)
        {
            new NSPropertyList(this).Save(stream, format);
        }

        public override string ToString()
        {
            return new NSPropertyList(this).ToString();
        }
    }

    /// <summary>
    /// A property-list array of the same values as NSDictionary holds.
    /// </summary>
    public class NSArray : List<object>
    {
        public NSArray()
        {
        }

        public NSArray(params object[] values)
            : base(values)
        {
        }
    }

    /// <summary>
    /// A property list: one root value, read from and written to the XML, binary and old
    /// (OpenStep) encodings.
    /// </summary>
    public class NSPropertyList
    {
        private readonly object content;

        public NSPropertyList(object content)
        {
            this.content = content;
        }

        public object ContentObject
        {
            get { return content; }
        }

        public NSDictionary ContentDict
        {
            get { return content as NSDictionary; }
        }

        public NSArray ContentArray
        {
            get { return content as NSArray; }
        }

        public NSDataType ContectType
        {
            get
            {
                if (content is NSDictionary) return NSDataType.Dictionary;
                if (content is NSArray) return NSDataType.Array;
                if (content is string) return NSDataType.String;
                if (content is bool) return NSDataType.Boolean;
                if (content is double || content is float) return NSDataType.Real;
                if (content is DateTime) return NSDataType.Date;
                if (content is byte[]) return NSDataType.Data;
                if (content is NSUID) return NSDataType.UID;
                if (content is IConvertible) return NSDataType.Integer;
                return NSDataType.Unknown;
            }
        }

        public static NSPropertyList FromData(byte[] data)
        {
            return FromData(data, 0, data.Length, NSPropertyListFormat.Any);
        }

        /// <summary>
        /// The encoding is recognised from the data itself, whatever format is asked for.
        /// </summary>
        public static NSPropertyList FromData(byte[] data, int offset, int count, NSPropertyListFormat format)
        {
            return new NSPropertyList(FromNS(PList.PropertyListParser.Parse(data, offset, count)));
        }

        public static NSPropertyList FromStream(Stream stream)
        {
            using (MemoryStream mem = new MemoryStream())
            {
                stream.CopyTo(mem);
                return FromData(mem.ToArray());
            }
        }

        public static NSPropertyList FromFile(string fileName, NSPropertyListFormat format)
        {
            byte[] data = File.ReadAllBytes(fileName);
            return FromData(data, 0, data.Length, format);
        }

        /// <summary>
        /// Any writes the binary encoding.
        /// </summary>
        public byte[] GetBytes(NSPropertyListFormat format)
        {
            PList.NSObject root = ToNS(content);
            switch (format)
            {
                case NSPropertyListFormat.Xml:
                    return Encoding.UTF8.GetBytes(root.ToXmlPropertyList());
                case NSPropertyListFormat.Old:
                    if (root is PList.NSDictionary)
                        return Encoding.UTF8.GetBytes(((PList.NSDictionary)root).ToASCIIPropertyList());
                    if (root is PList.NSArray)
                        return Encoding.UTF8.GetBytes(((PList.NSArray)root).ToASCIIPropertyList());
                    goto default;
                default:
                    return PList.BinaryPropertyListWriter.WriteToArray(root);
            }
        }

        public byte[] ToPlist()
        {
            return GetBytes(NSPropertyListFormat.Binary);
        }

        public void Save(Stream stream, NSPropertyListFormat format)
        {
            byte[] data = GetBytes(format);
            stream.Write(data, 0, data.Length);
        }

        public void Save(string fileName, NSPropertyListFormat format)
        {
            File.WriteAllBytes(fileName, GetBytes(format));
        }

        public override string ToString()
        {
            return ToNS(content).ToXmlPropertyList();
        }

        internal static T ConvertValue<T>(object value, T defaultValue)
        {
            if (value is T)
            {
                return (T)value;
            }
            if (value is IConvertible && !(value is string && typeof(T) != typeof(string)))
            {
                Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal))
                {
                    try
                    {
                        return (T)Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return defaultValue;
        }

        private static PList.NSObject ToNS(object value)
        {
            if (value is NSDictionary)
            {
                PList.NSDictionary dict = new PList.NSDictionary();
                foreach (KeyValuePair<string, object> entry in (NSDictionary)value)
                {
                    if (entry.Value != null)
                        dict.Add(entry.Key, ToNS(entry.Value));
                }
                return dict;
            }
            if (value is byte[])
                return new PList.NSData((byte[])value);
            if (value is IList)
            {
                IList list = (IList)value;
                PList.NSArray array = new PList.NSArray(list.Count);
                foreach (object item in list)
                {
                    array.Add(ToNS(item));
                }
                return array;
            }
            if (value is NSUID)
                return new PList.UID((uint)((NSUID)value).Value);
            if (value is string)
                return new PList.NSString((string)value);
            if (value is bool)
                return new PList.NSNumber((bool)value);
            if (value is DateTime)
                return new PList.NSDate((DateTime)value);
            if (value is double || value is float || value is decimal)
                return new PList.NSNumber(Convert.ToDouble(value));
            if (value is ulong)
                return new PList.NSNumber(unchecked((long)(ulong)value));
            if (value is Enum || value is IConvertible)
                return new PList.NSNumber(Convert.ToInt64(value));
            throw new ArgumentException("Cannot store " + value.GetType() + " in a property list");
        }

        private static object FromNS(PList.NSObject value)
        {
            if (value is PList.NSDictionary)
            {
                NSDictionary dict = new NSDictionary();
                foreach (KeyValuePair<string, PList.NSObject> entry in (PList.NSDictionary)value)
                {
                    dict[entry.Key] = FromNS(entry.Value);
                }
                return dict;
            }
            if (value is PList.NSArray)
            {
                NSArray array = new NSArray();
                foreach (PList.NSObject item in (PList.NSArray)value)
                {
                    array.Add(FromNS(item));
                }
                return array;
            }
            if (value is PList.NSNumber)
            {
                PList.NSNumber number = (PList.NSNumber)value;
                if (number.isBoolean())
                    return number.ToBool();
                if (number.isInteger())
                    return number.ToLong();
                return number.ToDouble();
            }
            if (value is PList.UID)
                return new NSUID((int)((PList.UID)value).ToUInt64());
            if (value is PList.NSSet)
            {
                NSArray array = new NSArray();
                foreach (PList.NSObject item in ((PList.NSSet)value).AllObjects())
                {
                    array.Add(FromNS(item));
                }
                return array;
            }
            if (value is PList.NSString)
                return ((PList.NSString)value).Content;
            if (value is PList.NSData)
                return ((PList.NSData)value).Bytes;
            if (value is PList.NSDate)
                return ((PList.NSDate)value).Date;
            return value == null ? null : value.ToObject();
        }
    }
}
