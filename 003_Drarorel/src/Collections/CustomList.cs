/*
 * An untyped list built on ArrayList whose items are read back through typed getters, and which
 * converts to and from a serialized text form through Serializer. The Parse overloads hand bytes,
 * strings or Unknown values to Serializer.From with ContentFormat.Serialized. The TryParse
 * overloads wrap Parse and turn any exception into a false or null result. Each getter reads an
 * item by index and branches on its runtime type: null gives a default, matching types are
 * returned or converted with System.Convert, and nested CustomTable or CustomList items are
 * returned as they are or serialized. ToString and ToUnknown go through Serializer.ToString, while
 * Serialize and Deserialize always throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Collections
{
    [Serializable()]
    public class CustomList : ArrayList, ISerializable
    {
        internal static readonly Type TYPE = typeof(CustomList);
        public new static readonly CustomList Empty = new CustomList(); //do not modify always readonly!
        #region Constructors
        public CustomList() : base(2) {}
        public CustomList(int capacity) : base(capacity) {}
        /// <summary>
        /// A null collection is replaced by the shared Empty list, so new CustomList(null) gives an
        /// empty list where the ArrayList constructor alone would throw ArgumentNullException.
        /// </summary>
        public CustomList(ICollection c) : base(c ?? Empty) {}
        #endregion
        #region Static Methods

        public static bool IsNullOrEmpty(CustomList list)
        {
            return list == null || list.Count == 0;
        }

        public static bool IsNotNullOrEmpty(CustomList list)
        {
            return !IsNullOrEmpty(list);
        }
        
        public static CustomList Parse(Unknown value)
        {
            // The Unknown is turned into text with ToString(true) and then parsed the same way as
            // the string overload.
            return CustomList.Parse(value.ToString(true));
        }
        
        public static CustomList Parse(string value)
        {
            // Any exception from Serializer.From propagates to the caller; the TryParse overloads
            // are the ones that catch it.
            return Serializer.From<CustomList>(ContentFormat.Serialized, value);
        }

        public static CustomList Parse(byte[] value)
        {
            return Serializer.From<CustomList>(ContentFormat.Serialized, value);
        }

        public static bool TryParse(byte[] value, out CustomList list)
        {
            // Any exception becomes a false result with list set to null; a parse that returns
            // null without throwing still counts as success.
            try { list = Parse(value); }
            catch { list = null; return false; }
            return true;
        }

        public static bool TryParse(string value, out CustomList list)
        {
            try { list = Parse(value); }
            catch { list = null; return false; }
            return true;
        }

        public static bool TryParse(Unknown value, out CustomList list)
        {
            try { list = Parse(value); }
            catch { list = null; return false; }
            return true;
        }

        [Obsolete]
        public static CustomList TryParse(byte[] value)
        {
            // Returns null both when parsing fails and when it yields null, so the two cases look
            // the same; only the out-parameter overload tells them apart through its bool.
            CustomList list; TryParse(value, out list); return list;
        }

        [Obsolete]
        public static CustomList TryParse(string value)
        {
            CustomList list; TryParse(value, out list); return list;
        }

        [Obsolete]
        public static CustomList TryParse(Unknown value)
        {
            CustomList list; TryParse(value, out list); return list;
        }
        #endregion
        #region Convert Methods

        public List<TOutput> Convert<TInput, TOutput>(Converter<TInput, TOutput> converter)
        {
            if (converter == null) throw new ArgumentNullException("converter");
            List<TOutput> targetList = new List<TOutput>(this.Count);
            // Each item is cast to TInput, so an item of another type throws InvalidCastException,
            // and a null item throws when TInput is a value type.
            for (int i = 0; i < this.Count; i++) targetList.Add(converter((TInput)this[i]));
            return targetList;
        }

        public T[] ToArray<T>()
        {
            // ArrayList.ToArray(Type) builds an array of T and throws InvalidCastException when an
            // item cannot be stored in it.
            return this.ToArray(typeof(T)) as T[];
        }

        public Collection<T> ToList<T>()
        {
            // Wraps the typed array from ToArray<T>, so the same cast rules apply.
            return new Collection<T>(this.ToArray<T>());
        }

        /// <summary>The newer name of ToList.</summary>
        public Collection<T> ToCollection<T>()
        {
            return this.ToList<T>();
        }

        #endregion
        /// <summary>
        /// An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the ArrayList
        /// indexer, here and in every getter below; none of them checks the range first.
        /// </summary>
        public object GetValue(int index)
        {
            return this[index];
        }

        public T GetValue<T>(int index)
        {
            object value = this[index];
            // A null item gives default(T) instead of failing to unbox. A non-null item is unboxed
            // exactly, so a boxed int read as long throws InvalidCastException.
            return value != null ? (T)value : default(T);
        }

        public CustomTable GetTable(int index)
        {
            return this[index] as CustomTable;
        }

        public CustomList GetList(int index)
        {
            return this[index] as CustomList;
        }

        public List<TValue> GetList<TValue>(int index, bool ignoreInvalidValues = true)
            where TValue : ISerializable, new()
        {
            List<TValue> list = new List<TValue>();
            // An item that is missing or is not a CustomList gives an empty list, not null.
            CustomList temp = GetList(index);
            if (CustomList.IsNotNullOrEmpty(temp))
            {
                foreach (object item in temp)
                {
                    // Each item's ToString text is deserialized as TValue, and a null item adds
                    // default(TValue). With ignoreInvalidValues a failing item is skipped, so the
                    // result can be shorter than the source.
                    try { list.Add(item != null ? Serializer.From<TValue>(ContentFormat.Serialized, item.ToString()) : default(TValue)); }
                    catch { if (!ignoreInvalidValues) throw; }
                }
            }
            return list;
        }

        public Identifier GetIdentifier(int index)
        {
            object temp = this[index];
            if (temp is Identifier) return (Identifier)temp;
            // Strings go through Identifier.Parse; any other type, numbers included, gives
            // Identifier.Undefined.
            if (temp is string) return Identifier.Parse((string)temp, true);
            return Identifier.Undefined;
        }

        public string GetString(int index, string defaultValue = null)
        {
            // A non-string item, such as a number, gives defaultValue rather than its text.
            return this[index] as string ?? defaultValue;
        }

        public Unknown GetUnknown(int index)
        {
            object temp = this[index];
            if (temp == null) return Unknown.Empty;
            if (temp is Unknown) return (Unknown)temp;
            if (temp is string) return new Unknown((string)temp);
            // Nested tables and lists are serialized into an Unknown; any type not listed here
            // throws ArgumentException.
            if (temp is CustomTable) return ((CustomTable)temp).ToUnknown();
            if (temp is CustomList) return ((CustomList)temp).ToUnknown();
            throw new ArgumentException("CustomTable.GetUnknown value not supported type '" + temp.GetType().FullName + "'!");
        }

        public TimeSpan GetTimeSpan(int index, TimeSpan defaultValue)
        {
            object value = this[index];
            if (value == null) return defaultValue;
            // Integer values count as milliseconds, so 1500 gives 00:00:01.5. Floating values and
            // any other type fall back to defaultValue.
            if (value is long) return TimeSpan.FromMilliseconds((long)value);
            if (value is int) return TimeSpan.FromMilliseconds((int)value);
            if (value is short) return TimeSpan.FromMilliseconds((short)value);
            if (value is string) return TimeSpan.Parse((string)value);
            if (value is TimeSpan) return (TimeSpan)value;
            return defaultValue;
        }

        public DateTime GetDateTime(int index)
        {
            return this.GetDateTime(index, DateTime.MinValue);
        }

        public DateTime GetDateTime(int index, DateTime defaultValue)
        {
            object value = this[index];
            if (value == null) return defaultValue;
            // A long counts milliseconds from DateTimeUtil.MainTime, so 86400000 gives one day
            // after it. Strings parse with the invariant culture, and an int falls back to
            // defaultValue.
            if (value is long) return DateTimeUtil.MainTime.AddMilliseconds((long)value);
            if (value is string) return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            if (value is DateTime) return (DateTime)value;
            return defaultValue;
        }

        public double GetDouble(int index, double defaultValue = double.NaN)
        {
            object value = this[index];
            // System.Convert is written out because the class's own Convert method hides that name
            // here. Text converts with the current culture, and an unconvertible value throws;
            // defaultValue is used only for null.
            return value != null
                ? System.Convert.ToDouble(value)
                : defaultValue;
        }

        public float GetSingle(int index, float defaultValue = float.NaN)
        {
            object value = this[index];
            return value != null
                ? System.Convert.ToSingle(value)
                : defaultValue;
        }

        public long GetInt64(int index, long defaultValue = 0)
        {
            object value = this[index];
            return value != null
                ? System.Convert.ToInt64(value)
                : defaultValue;
        }

        public int GetInt32(int index, int defaultValue = 0)
        {
            object value = this[index];
            // Convert.ToInt32 rounds fractions to even, so 2.5 gives 2 and 3.5 gives 4. Values
            // outside the int range throw OverflowException.
            return value != null
                ? System.Convert.ToInt32(value)
                : defaultValue;
        }

        public short GetInt16(int index, short defaultValue = 0)
        {
            object value = this[index];
            return value != null
                ? System.Convert.ToInt16(value)
                : defaultValue;
        }

        public byte GetByte(int index)
        {
            object value = this[index];
            // A value such as 300 throws OverflowException rather than wrapping around.
            return value != null
                ? System.Convert.ToByte(value)
                : (byte)0;
        }

        public char GetChar(int index)
        {
            object value = this[index];
            // A string item must hold exactly one character for Convert.ToChar.
            return value != null
                ? System.Convert.ToChar(value)
                : '\0';
        }

        public bool GetBoolean(int index, bool defaultValue = false)
        {
            object value = this[index];
            // Text must be "True" or "False" in any case, and any nonzero number counts as true;
            // the string "1" throws FormatException.
            return value != null
                ? System.Convert.ToBoolean(value)
                : defaultValue;
        }

        public TEnum GetEnum<TEnum>(int index)
        {
            object value = this[index];
            // The value passes through Convert.ToByte first, so only underlying values 0 to 255
            // work: -1 or 256 throw OverflowException, and an enum name string throws
            // FormatException.
            return value != null
                ? (TEnum)Enum.ToObject(typeof(TEnum), System.Convert.ToByte(value))
                : default(TEnum);
        }

        public override string ToString()
        {
            // Uses the current Serializer.Version with no parameters; the ToUnknown overload
            // without arguments wraps the same text.
            return Serializer.ToString(this, Serializer.Version, null);
        }

        public Unknown ToUnknown(int version, CustomTable parameters = null)
        {
            return new Unknown(Serializer.ToString(this, version, parameters));
        }

        public Unknown ToUnknown()
        {
            return new Unknown(Serializer.ToString(this, Serializer.Version, null));
        }

        public void Serialize(Builder builder)
        {
            // Both ISerializable members always throw the exception built by
            // ExceptionUtil.CreateNotSupported; text conversion goes through Serializer.ToString
            // and Serializer.From instead.
            throw ExceptionUtil.CreateNotSupported(this);
        }

        public void Deserialize(Parser parser)
        {
            throw ExceptionUtil.CreateNotSupported(this);
        }
    }

}
