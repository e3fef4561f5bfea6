/*
 * Reads JSON text into the framework's tables, lists, collections and self-deserializing objects,
 * using a cursor that moves one character at a time. A Deserialize overload loads the input into
 * the reader. Then To or ToList parses a whole document, or an object's own Deserialize pulls its
 * fields one by one through the Read methods. Each Read method first checks the expected property
 * name through ParseProperty, which caches a name that does not match so the next Read call can
 * try it; this lets an object read optional fields in a fixed order. Underneath, ParseValue
 * dispatches on a target type or, when untyped, on the first character, and everything rests on a
 * few cursor primitives that share currentChar, where zero means no character is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Utilities;

namespace Drarorel.Serialization.Json
{
    /// <summary>
    /// Nested values are parsed through this same instance, so every call shares reader, buffer,
    /// currentChar and currentProperty; a document is parsed by one chain of calls on one parser.
    /// </summary>
    public sealed class JsonParser : Parser
    {
        #region Fields

        /// <summary>
        /// Input being parsed: Peek looks at the next character without consuming it, Read consumes
        /// it, and Position can be saved and restored to back up, as ReadProperty and MatchValue
        /// do. The code treats -1 from either call as end of input.
        /// </summary>
        private StringBuffer reader;

        /// <summary>
        /// Scratch space for the token being collected by ParseString, ParseNumber and
        /// ParseUnknown; it is read out through ToString(true) or ToUnknown(true) once the token is
        /// complete.
        /// </summary>
        private StringBuffer buffer;

        /// <summary>
        /// Last character consumed from reader, or zero when none is pending. Zero is one of
        /// emptyChars, so RemoveEmptyChars(false), and with it Move and MoveClose, treats a cleared
        /// value like whitespace and reads forward to the next real character; steps that finish
        /// with a character therefore call ClearCurrentChar before the next step starts.
        /// </summary>
        private char currentChar;

        /// <summary>
        /// Property name already read, together with its ':', by ParseProperty but not yet claimed
        /// by a Read call whose name matched; null means the next name is still in the input.
        /// ReadProperty returns it and ParseTable uses it as its first key.
        /// </summary>
        private string currentProperty;

        #endregion

        #region Constructors
        public JsonParser()
            : base(ContentFormat.Json)
        {
            // Initial capacities of the input and scratch buffers; Capacity reports the input one.
            this.reader = new StringBuffer(4096);
            this.buffer = new StringBuffer(1024);

            // Reset clears both buffers, so it has to run after they are created here.
            this.Reset();
        }

        #endregion

        #region Properties
        public override int Capacity
        {
            // Returns 0 once Free has dropped the reader.
            get { return this.reader != null ? this.reader.Capacity : 0; }
            // The capacity is fixed by the constructor; assigning it always throws.
            set { throw ExceptionUtil.CreateNotSupported(this); }
        }

        public override Int64 Position
        {
            // -1 signals that Free has already released the reader.
            get { return this.reader == null ? -1 : this.reader.Position; }
        }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Returns the parser to its starting state for a new document: version 0, empty buffers,
        /// no cached property, no pending character and no parameters. The Deserialize overloads do
        /// not call it themselves.
        /// </summary>
        public override void Reset()
        {
            this.Version = 0;
            this.reader.Clear();
            this.buffer.Clear();
            this.currentProperty = null;
            ClearCurrentChar();

            this.Parameters.Clear();
        }

        /// <summary>
        /// After this Position reports -1 and Capacity 0, and Reset or any parse call dereferences
        /// the null reader and throws NullReferenceException.
        /// </summary>
        public override void Free()
        {
            this.Parameters = null;
            this.buffer = null;
            this.reader = null;
        }

        /// <summary>
        /// A count of 0 means everything from offset to the end of the array; for example a
        /// 100-byte array with offset 10 and count 0 decodes 90 bytes as UTF-8. Parameters are
        /// merged into the existing table rather than replacing it; only Reset clears that table.
        /// </summary>
        public override void Deserialize(Int32 version, Byte[] value, CustomTable parameters = null, Int32 offset = 0, Int32 count = 0)
        {
            this.Version = version;
            this.parameters.AddRange(parameters, false);
            this.reader.Set(Encoding.UTF8, value, offset, count != 0 ? count : value.Length - offset);
        }

        public override void Deserialize(Int32 version, BinaryStream value, CustomTable parameters = null)
        {
            // Same as the byte overload, except the reader takes the stream directly.
            this.Version = version;
            this.parameters.AddRange(parameters, false);
            this.reader.Set(value);
        }

        public override void Deserialize(Int32 version, String value, CustomTable parameters = null)
        {
            // Same as the byte overload for input that is already a string.
            this.Version = version;
            this.parameters.AddRange(parameters, false);
            this.reader.Set(value);
        }

        public override T To<T>()
        {
            // Empty input yields default(T) without examining any character.
            if (this.reader.Length == 0)
            {
                return default(T);
            }

            // The order of checks matters: exact CustomTable and CustomList types come first
            // (subclasses do not match these equality tests and go on to the later checks), then
            // collection types, then Unknown, and last objects that read themselves through Parse.
            Type type = typeof(T);

            // ReSharper disable PossibleUnintendedReferenceComparison
            if (type == CustomTable.TYPE)
            {
                return (T)(object)this.ParseTable();
            }

            if (type == CustomList.TYPE)
            {
                return (T)(object)this.ParseList();
            }

            // Any type that implements ISerializableCollection is filled element by element, using
            // the element type that GetTypeOfListValue reports.
            if (TypeUtil.IsSubclass(type, typeof(ISerializableCollection), true))
            {
                return this.ParseCollection<T>();
            }

            if (type == Unknown.TYPE)
            {
                return (T)(object)this.ParseUnknown();
            }

            // ReSharper restore PossibleUnintendedReferenceComparison
            return this.Parse<T>();
        }

        public override Object[] To(Type[] types)
        {
            // A JSON null or undefined, or empty input, gives null instead of an array.
            if (this.ParseNullOrUndefined() || this.reader.Length == 0)
            {
                return null;
            }

            if (!this.Move('['))
            {
                throw SerializationException.Create("Unexcepted list char '{0}'!", this.currentChar);
            }

            // One slot for each expected type. With no types the elements are still parsed so the
            // cursor moves past them, but nothing is kept and null is returned.
            Object[] values = !CollectionUtil.IsNullOrEmpty(types) ? new Object[types.Length] : null;

            {
                Int32 index = 0;
                while (true)
                {
                    // remove ignored service response
                    if (types != null && types.Length > index && (types[index] == null || (types[index].IsGenericType && types[index].GetGenericTypeDefinition() == typeof(CompletionHandler<>))))
                    {
                        // Advances the type slot without consuming an input element, so the
                        // element at this position is matched to the following type. Only one slot
                        // is skipped per element: for example types {CompletionHandler<X>, Int32}
                        // with input [5] stores 5 in values[1] and leaves values[0] null.
                        index++;
                    }

                    if (this.IsNextChar(']'))
                    {
                        break;
                    }

                    // Elements beyond the supplied types are parsed untyped and discarded so that
                    // the closing bracket can still be reached.
                    if (types == null || types.Length <= index)
                    {
                        this.ParseValue();
                    }
                    else
                    {
                        if (values != null)
                        {
                            values[index] = this.ParseValue(types[index]);
                        }
                    }

                    if (this.IsNextChar(']'))
                    {
                        break;
                    }

                    // After an element only ']' or ',' may follow; any other character ends
                    // parsing with an exception.
                    if (!this.Move(',')) { throw SerializationException.Create("ReadArray^Types excepted delimiter ',' after item[{0}] ! Position '{1}'.", index, this.reader.Position); }

                    // index counts input elements plus skipped slots, so it selects the type for
                    // the next element.
                    index++;
                }
            }

            // Confirms and consumes the ']' that IsNextChar only peeked at.
            this.MoveClose(']');
            return values;
        }

        public override Collection<T> ToList<T>()
        {
            // Each element must be an object read through Parse<T>; a JSON null for the whole list
            // gives null.
            return this.ParseList<T>();
        }

        /// <summary>
        /// Looks ahead at the next property name without consuming it. A cached name is returned as
        /// is; otherwise any leading ',', the name and its ':' are read, and the reader is moved
        /// back to where it started so that the following Read call parses them again. Returns null
        /// at the end of an object or array.
        /// </summary>
        public override String ReadProperty()
        {
            if (this.currentProperty != null)
            {
                return this.currentProperty;
            }
            // Saved before the comma check so that the rewind restores the comma as well.
            Int32 position = this.reader.Position;
            if (this.IsNextChar(']', '}'))
            {
                return null;
            }

            if (this.IsNextChar(','))
            {
                this.MoveClose(',');
            }

            String result = this.ParseString(true);
            this.ClearCurrentChar();

            // Rewinding the position is not enough on its own; the character read while parsing
            // the name must also be dropped, or the next Move would compare against it.
            this.reader.Position = position;
            this.ClearCurrentChar();

            return result;
        }

        public override CustomTable ReadTable(String name, CustomTable instance = null)
        {
            // Returns null when the next property has a different name. Otherwise it parses an
            // object into instance or a new CustomTable: the table first reads the fields it knows
            // through Deserialize, and any remaining pairs are added untyped.
            return !this.ParseProperty(name) ? null : this.ParseTable(instance);
        }

        /// <summary>
        /// Reads an object with string keys into a dictionary; any other TKey throws
        /// ArgumentException, which happens after the opening brace has already been consumed.
        /// </summary>
        public override Dictionary<TKey, TValue> ReadTable<TKey, TValue>(String name, Dictionary<TKey, TValue> instance = null)
        {
            if (!this.ParseProperty(name))
            {
                return null;
            }

            if (this.ParseNullOrUndefined())
            {
                return null;
            }

            if (!this.Move('{'))
            {
                throw SerializationException.Create("ReadTable<,> unexcepted char '{0}'!", this.currentChar);
            }

            Type keyType = typeof(TKey);
            Type valueType = typeof(TValue);

            if (keyType != typeof(String))
            {
                throw new ArgumentException("JSON support 'key' only as string!");
            }

            // keyType is always String at this point, so a new dictionary always compares keys
            // with OrdinalIgnoreCase, and Dictionary.Add throws ArgumentException for keys that
            // differ only in case, such as "Id" and "id". A supplied instance keeps its own
            // comparer.
            Dictionary<TKey, TValue> table = instance ?? new Dictionary<TKey, TValue>(10, (IEqualityComparer<TKey>)(Object)(keyType == typeof(String) ? StringComparer.OrdinalIgnoreCase : null));

            while (true)
            {
                if (this.IsNextChar('}'))
                {
                    break;
                }

                // The key is read with ParseString(true), which also consumes the ':' separator;
                // the value is converted to the declared value type.
                table.Add((TKey)(Object)this.ParseString(true), (TValue)this.ParseValue(valueType));

                if (this.IsNextChar('}'))
                {
                    break;
                }

                if (!this.Move(','))
                {
                    throw SerializationException.Create("ReadTable<,> unexcepted delimiter in position '{0}'.", this.reader.Position);
                }
            }

            this.MoveClose('}');
            return table;
        }

        /// <summary>
        /// Follows the same steps as ReadTable&lt;TKey, TValue&gt;, filling a SyncTable created
        /// with the same capacity and case-insensitive comparer.
        /// </summary>
        public override SyncTable<TKey, TValue> ReadSyncTable<TKey, TValue>(String name, SyncTable<TKey, TValue> instance = null)
        {
            if (!this.ParseProperty(name))
            {
                return null;
            }

            if (this.ParseNullOrUndefined())
            {
                return null;
            }

            if (!this.Move('{'))
            {
                throw SerializationException.Create("ReadTable<,> unexcepted char '{0}'!", this.currentChar);
            }

            Type keyType = typeof(TKey);
            Type valueType = typeof(TValue);

            if (keyType != typeof(String))
            {
                throw new ArgumentException("JSON support 'key' only as string!");
            }

            SyncTable<TKey, TValue> table = instance ?? new SyncTable<TKey, TValue>(10, (IEqualityComparer<TKey>)(Object)(keyType == typeof(String) ? StringComparer.OrdinalIgnoreCase : null));

            while (true)
            {
                if (this.IsNextChar('}'))
                {
                    break;
                }

                table.Add((TKey)(Object)this.ParseString(true), (TValue)this.ParseValue(valueType));

                if (this.IsNextChar('}'))
                {
                    break;
                }

                if (!this.Move(','))
                {
                    throw SerializationException.Create("ReadTable<,> unexcepted delimiter in position '{0}'.", this.reader.Position);
                }
            }

            this.MoveClose('}');
            return table;
        }

        public override CustomList ReadCustomList(String name, CustomList instance = null)
        {
            // Elements are parsed untyped and appended to instance when one is given, otherwise to
            // a new list.
            return !this.ParseProperty(name) ? null : (CustomList)this.ParseList(instance: instance);
        }

        public override Collection<T> ReadCollection<T>(String name)
        {
            return this.ReadCollection<T>(name, null);
        }

        public override Collection<String> ReadCollectionString(String name)
        {
            return this.ReadCollectionString(name, null);
        }

        /// <summary>
        /// Each typed overload supplies an empty collection when none is passed and hands it to
        /// ReadCollectionType with the element type. Items are appended, so a collection passed in
        /// keeps the items it already held.
        /// </summary>
        public override Collection<String> ReadCollectionString(String name, Collection<String> instance)
        {
            instance = instance ?? new Collection<String>(2);
            return this.ReadCollectionType(name, instance, typeof(String)) as Collection<String>;
        }

        public override Collection<Int64> ReadCollectionInt64(String name)
        {
            return this.ReadCollectionInt64(name, null);
        }

        public override Collection<Int32> ReadCollectionInt32(String name)
        {
            return this.ReadCollectionInt32(name, null);
        }

        public override Collection<Int16> ReadCollectionInt16(String name)
        {
            return this.ReadCollectionInt16(name, null);
        }

        public override Collection<Double> ReadCollectionDouble(String name)
        {
            return this.ReadCollectionDouble(name, null);
        }

        public override Collection<T> ReadCollection<T>(String name, Collection<T> instance)
        {
            // When the property is absent or null, ReadCollectionType returns null and the
            // collection created here is dropped.
            instance = instance ?? new Collection<T>(2);
            return this.ReadCollectionType(name, instance, typeof(T)) as Collection<T>;
        }

        public override Collection<Int64> ReadCollectionInt64(String name, Collection<Int64> instance)
        {
            instance = instance ?? new Collection<Int64>(2);
            return this.ReadCollectionType(name, instance, typeof(Int64)) as Collection<Int64>;
        }

        public override Collection<Int32> ReadCollectionInt32(String name, Collection<Int32> instance)
        {
            instance = instance ?? new Collection<Int32>(2);
            return this.ReadCollectionType(name, instance, typeof(Int32)) as Collection<Int32>;
        }

        public override Collection<Int16> ReadCollectionInt16(String name, Collection<Int16> instance)
        {
            instance = instance ?? new Collection<Int16>(2);
            return this.ReadCollectionType(name, instance, typeof(Int16)) as Collection<Int16>;
        }

        public override Collection<Double> ReadCollectionDouble(String name, Collection<Double> instance)
        {
            instance = instance ?? new Collection<Double>(2);
            return this.ReadCollectionType(name, instance, typeof(Double)) as Collection<Double>;
        }


        /// <summary>
        /// Shared loop for every typed collection reader. It matches the property, accepts null or
        /// undefined as a null result, then parses '[' element (',' element)* ']', converting each
        /// element with ParseValue(valueType). An empty array returns the instance unchanged.
        /// </summary>
        private IList ReadCollectionType(String name, IList instance, Type valueType)
        {
            if (!this.ParseProperty(name))
            {
                return null;
            }

            if (this.ParseNullOrUndefined())
            {
                return null;
            }

            if (!this.Move('['))
            {
                throw SerializationException.Create("Invalid List<> char '{0}'!", this.currentChar);
            }

            while (true)
            {
                // Checking for ']' both before and after an element ends the loop for [] and after
                // the last element; a trailing comma, as in [1,], is also accepted because this
                // check runs again after each ','.
                if (this.IsNextChar(']'))
                {
                    break;
                }

                instance.Add(this.ParseValue(valueType));

                if (this.IsNextChar(']'))
                {
                    break;
                }

                if (!this.Move(','))
                {
                    throw SerializationException.Create("ParseList<Type> unexpected char encountered while parsing at position '{0}'!", this.reader.Position);
                }
            }

            this.MoveClose(']');
            return instance;
        }

        public override HashSet<TValue> ReadSet<TValue>(String name)
        {
            if (!this.ParseProperty(name))
            {
                return null;
            }

            if (this.ParseNullOrUndefined())
            {
                return null;
            }

            if (!this.Move('['))
            {
                throw SerializationException.Create("Invalid List<> char '{0}'!", this.currentChar);
            }

            // HashSet.Add ignores duplicates, so [1,1,2] yields two items; equality follows the
            // default comparer of TValue.
            HashSet<TValue> set = new HashSet<TValue>();
            Type type = typeof(TValue);

            while (true)
            {
                if (this.IsNextChar(']'))
                {
                    break;
                }

                set.Add((TValue)this.ParseValue(type));

                if (this.IsNextChar(']'))
                {
                    break;
                }

                if (!this.Move(','))
                {
                    throw SerializationException.Create("ParseList<Type> unexpected char encountered while parsing at position '{0}'!", this.reader.Position);
                }
            }

            this.MoveClose(']');
            return set;
        }

        /// <summary>
        /// Positional form of To(Type[]) for a named property, without skipping null or
        /// CompletionHandler slots. values is null when types is null or empty, and surplus
        /// elements are parsed and dropped.
        /// </summary>
        public override Object[] ReadArray(String name, Type[] types)
        {
            if (!this.ParseProperty(name))
            {
                return null;
            }

            if (this.ParseNullOrUndefined())
            {
                return null;
            }

            if (!this.Move('['))
            {
                throw SerializationException.Create("Unexcepted list char '{0}'!", this.currentChar);
            }

            Object[] values = !CollectionUtil.IsNullOrEmpty(types) ? new Object[types.Length] : null;

            Int32 index = 0;
            while (true)
            {
                if (this.IsNextChar(']'))
                {
                    break;
                }

                if (types == null || types.Length <= index)
                {
                    this.ParseValue();
                }
                else
                {
                    if (values != null)
                    {
                        values[index] = this.ParseValue(types[index]);
                    }
                }

                if (this.IsNextChar(']'))
                {
                    break;
                }

                if (!this.Move(',')) { throw SerializationException.Create("ReadArray^Types excepted delimiter ',' after item[{0}] ! Position '{1}'.", index, this.reader.Position); }

                index++;
            }

            this.MoveClose(']');
            return values;
        }

        public override T[] ReadArray<T>(String name)
        {
            // The array readers reuse the collection readers and copy the result, returning null
            // for an absent or null property.
            List<T> list = this.ReadCollection<T>(name, null);
            return list != null ? list.ToArray() : null;
        }

        public override String[] ReadArrayString(String name)
        {
            List<String> list = this.ReadCollectionString(name, null);
            return list != null ? list.ToArray() : null;
        }

        public override Int64[] ReadArrayInt64(String name)
        {
            List<Int64> list = this.ReadCollectionInt64(name, null);
            return list != null ? list.ToArray() : null;
        }

        public override Int32[] ReadArrayInt32(String name)
        {
            List<Int32> list = this.ReadCollectionInt32(name, null);
            return list != null ? list.ToArray() : null;
        }

        public override Int16[] ReadArrayInt16(String name)
        {
            List<Int16> list = this.ReadCollectionInt16(name, null);
            return list != null ? list.ToArray() : null;
        }

        public override Double[] ReadArrayDouble(String name)
        {
            List<Double> list = this.ReadCollectionDouble(name, null);
            return list != null ? list.ToArray() : null;
        }

        /// <summary>
        /// Uses the same dispatch as To&lt;T&gt;, but tests CustomTable and CustomList through
        /// TypeUtil.IsSubclass rather than exact equality. A table type is filled into a fresh
        /// instance, and a list type is created through ParseList with its own element type.
        /// </summary>
        public override TSerializable Read<TSerializable>(String name)
        {
            if (!this.ParseProperty(name))
            {
                // An absent property returns default, which is null for reference types.
                return default(TSerializable);
            }

            Type type = typeof(TSerializable);

            if (TypeUtil.IsSubclass(type, CustomTable.TYPE, true))
            {
                return (TSerializable)(Object)this.ParseTable(new TSerializable() as CustomTable);
            }

            if (TypeUtil.IsSubclass(type, CustomList.TYPE, true))
            {
                return (TSerializable)(Object)this.ParseList(type);
            }

            if (TypeUtil.IsSubclass(type, typeof(ISerializableCollection), true))
            {
                return this.ParseCollection<TSerializable>();
            }

            if (type == Unknown.TYPE)
            {
                return (TSerializable)(Object)this.ParseUnknown();
            }

            return this.Parse<TSerializable>();
        }

        public override Identifier ReadIdentifier(String name)
        {
            if (!this.ParseProperty(name))
            {
                // An absent property yields an identifier built from Identifier.UndefinedNumber
                // rather than null; a present one is read as a string and handed to
                // Identifier.Parse.
                return new Identifier(Identifier.UndefinedNumber);
            }

            return (Identifier)this.ParseValue(typeof(Identifier));
        }

        public override Unknown ReadUnknown(String name)
        {
            if (!this.ParseProperty(name))
            {
                // An absent property gives Unknown.Empty; a present value is captured as raw JSON
                // text by ParseUnknown.
                return Unknown.Empty;
            }

            return (Unknown)this.ParseValue(typeof(Unknown));
        }

        public override DateTime ReadDateTime(String name)
        {
            // The number is a count of milliseconds added to DateTimeUtil.MainTimeMilliseconds,
            // and the sum is multiplied by 10000 because a DateTime tick is 100 ns; for example a
            // stored 1500 adds 15,000,000 ticks to that base. An absent property gives
            // DateTime.MinValue.
            return !this.ParseProperty(name) ? DateTime.MinValue : new DateTime((DateTimeUtil.MainTimeMilliseconds + Convert.ToInt64(this.ParseNumber(), NumberFormatInfo.InvariantInfo)) * 10000);
        }

        public override TimeSpan ReadTimeSpan(String name)
        {
            // Only whole milliseconds are accepted: the text is converted to Int64 first, so a
            // fractional value such as 1.5 throws FormatException. An absent property gives
            // TimeSpan.Zero.
            return !this.ParseProperty(name) ? TimeSpan.Zero : TimeSpan.FromMilliseconds(Convert.ToInt64(this.ParseNumber(), NumberFormatInfo.InvariantInfo));
        }

        public override String ReadString(String name, Boolean intern = false)
        {
            if (!this.ParseProperty(name))
            {
                return null;
            }

            // With intern set, the parsed string goes through StringUtil.Intern; ParseString
            // itself returns null for a JSON null.
            return !intern ? this.ParseString(false) : StringUtil.Intern(this.ParseString(false));
        }

        public override Double ReadDouble(String name)
        {
            // An absent property gives NaN rather than 0.
            return !this.ParseProperty(name) ? Double.NaN : Convert.ToDouble(this.ParseNumber(), NumberFormatInfo.InvariantInfo);
        }

        public override Single ReadSingle(String name)
        {
            return !this.ParseProperty(name) ? Single.NaN : Convert.ToSingle(this.ParseNumber(), NumberFormatInfo.InvariantInfo);
        }

        public override Int64 ReadInt64(String name)
        {
            // throwEx is true for the integer, char and boolean readers: a different property name
            // throws instead of returning 0, while reaching the end of the object still returns
            // the default.
            return !this.ParseProperty(name, true) ? 0L : Convert.ToInt64(this.ParseNumber(), NumberFormatInfo.InvariantInfo);
        }

        public override Int32 ReadInt32(String name)
        {
            return !this.ParseProperty(name, true) ? 0 : Convert.ToInt32(this.ParseNumber(), NumberFormatInfo.InvariantInfo);
        }

        public override Int16 ReadInt16(String name)
        {
            return !this.ParseProperty(name, true) ? (Int16)0 : Convert.ToInt16(this.ParseNumber(), NumberFormatInfo.InvariantInfo);
        }

        public override Byte ReadByte(String name)
        {
            // Convert.ToByte throws OverflowException for values outside 0 to 255.
            return !this.ParseProperty(name, true) ? (Byte)0 : Convert.ToByte(this.ParseNumber(), NumberFormatInfo.InvariantInfo);
        }

        public override Char ReadChar(String name)
        {
            // The char is parsed from the input as the value that follows the property name.
            return !this.ParseProperty(name, true) ? (Char)0 : (Char)this.ParseValue(typeof(Char));
        }

        public override Boolean ReadBoolean(String name)
        {
            return !this.ParseProperty(name, true) ? false : this.ParseBoolean();
        }

        public override Object ReadEnum(Type enumType, String name)
        {
            if (!this.ParseProperty(name))
            {
                // An absent property yields the first value that Enum.GetValues returns, or 0 when
                // the enum declares no members. A present value is read as a byte, so values above
                // 255 throw OverflowException.
                Array enumValues = Enum.GetValues(enumType);
                return Enum.ToObject(enumType, enumValues.Length > 0 ? enumValues.GetValue(0) : 0);
            }

            return Enum.ToObject(enumType, Convert.ToByte(this.ParseNumber(), NumberFormatInfo.InvariantInfo));
        }

        public override Byte[] ReadBytes(String name)
        {
            // The property holds a string that is turned into bytes with the Base64Unicode mode;
            // an absent or null value gives null.
            String str = this.ReadString(name);

            return str != null ? str.ToBytes(EncodingMode.Base64Unicode) : null;
        }

        #endregion

        #region Private

        // Lowest-level

        private Char PeekNext()
        {
            return (Char)this.reader.Peek();
        }

        private Boolean MoveNext()
        {
            // Consumes one character into currentChar; at end of input it returns false and leaves
            // currentChar unchanged.
            Int32 readChar = this.reader.Read();
            if (readChar != -1)
            {
                this.currentChar = (Char)readChar;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Zero is part of this set, so a cleared currentChar counts as blank and
        /// RemoveEmptyChars(false) moves past it.
        /// </summary>
        private static readonly Char[] emptyChars = { (Char)0, (Char)13, (Char)9, (Char)10, (Char)32 }; // zero, return, tabulator, line feed, space

        /// <summary>
        /// Skips whitespace in one of two ways. With next true it peeks and consumes only blank
        /// characters, leaving the first real character unread. With next false it starts from
        /// currentChar and keeps reading while that is blank, so afterwards currentChar holds the
        /// first real character, already consumed.
        /// </summary>
        private void RemoveEmptyChars(Boolean next)
        {
            Boolean removed = false;

            while (true)
            {
                if (next)
                {
                    Int32 nextChar = this.reader.Peek();
                    if (nextChar == -1)
                    {
                        this.ClearCurrentChar();
                        break;
                    }

                    if (Array.IndexOf(JsonParser.emptyChars, (Char)nextChar) != -1)
                    {
                        removed = true;
                        if (!this.MoveNext())
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Clears the blank just read, so callers such as ParseValue, which use
                        // currentChar whenever it is non-zero, fall back to peeking the real next
                        // character.
                        if (removed)
                        {
                            this.ClearCurrentChar();
                        }
                        break;
                    }
                }
                else
                {
                    // For example, with currentChar 0 and input "  :", zero and both spaces count
                    // as blank, so the loop reads on until currentChar is ':'.
                    if (Array.IndexOf(JsonParser.emptyChars, this.currentChar) != -1)
                    {
                        if (!this.MoveNext())
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        private Boolean IsNextChar(Char c)
        {
            // The blanks are consumed, but the character that is tested is only peeked, so a false
            // result leaves it in the input.
            this.RemoveEmptyChars(true);

            Int32 character = this.reader.Peek();
            return character != -1 && c == (Char)character;
        }

        private Boolean IsNextChar(params Char[] chars)
        {
            this.RemoveEmptyChars(true);

            Int32 character = this.reader.Peek();
            return character != -1 && Array.IndexOf(chars, (Char)character) != -1;
        }

        private Boolean Move(Char value)
        {
            // Either reads forward to the next non-blank character or reuses a non-blank one
            // already pending, and clears it if it equals value. On a mismatch the character stays
            // consumed in currentChar, which is why the error messages of callers can quote it.
            this.RemoveEmptyChars(false);

            if (this.currentChar == value)
            {
                this.ClearCurrentChar();
                return true;
            }

            return false;
        }

        private void MoveClose(Char value)
        {
            // Works like Move, but a mismatch is an error. When a non-blank currentChar itself is
            // passed as value, as several parsers do after finishing a token, the call only clears
            // that character.
            this.RemoveEmptyChars(false);

            if (this.currentChar != value)
            {
                throw SerializationException.Create("MoveClose: Unexpected char encountered while parsing '{0}' at position '{1}', as required is '{2}'!", this.currentChar, this.reader.Position, value);
            }

            this.ClearCurrentChar();
        }

        private void ClearCurrentChar()
        {
            this.currentChar = (Char)0;
        }

        private Boolean MatchValue(String value)
        {
            // Matches a literal without regard to case: it saves the position, skips blanks, then
            // reads up to value.Length characters and compares each one, lowercased, with value,
            // which callers pass in lowercase. For example "NULL" matches "null", while "nil"
            // fails at 'i', the reader returns to the saved position (blanks included) and nothing
            // is consumed.
            Int32 position = this.reader.Position;

            this.RemoveEmptyChars(true);

            Boolean match = true;
            Int32 index = 0;
            while (index < value.Length && this.MoveNext())
            {
                if (Char.ToLower(this.currentChar) != value[index++])
                {
                    match = false;
                    break;
                }
            }

            if (!match)
            {
                this.reader.Position = position;
                this.ClearCurrentChar();

                return false;
            }

            // On a match the last letter is still pending, and this clears it.
            this.MoveClose(this.currentChar);
            return true;
        }

        /// <summary>
        /// Matches the next property name against name. A name read earlier but not matched is
        /// reused from currentProperty instead of being read again. So when Deserialize asks for A,
        /// B and C in that order and the input goes from A to C, B gets false and C then matches
        /// the cached name. A match clears the cache so the next call reads a new name; at ']' or
        /// '}' the method returns false without throwing, even with throwEx.
        /// </summary>
        private Boolean ParseProperty(String name, Boolean throwEx = false)
        {
            if (this.currentProperty == null)
            {
                // Если это конец таблицы.
                if (this.IsNextChar(']', '}'))
                {
                    return false;
                }

                if (this.IsNextChar(','))
                {
                    // The comma separating this pair from the previous one is consumed here, not
                    // after each value.
                    this.MoveClose(',');
                }

                // ParseString(true) also consumes the ':'; it returns null when the next token is
                // not a quoted string.
                this.currentProperty = this.ParseString(true);
                this.ClearCurrentChar();
            }

            if (!StringUtil.IsEquals(name, this.currentProperty))
            {
                if (throwEx)
                {
                    throw SerializationException.Create("Not found property '{0}' (read '{1}')!", name, this.currentProperty);
                }
                
                return false;
            }

            this.currentProperty = null;
            
            return true;
        }

        // General

        private Object ParseValue(Type type)
        {
            // Converts the next value to type, skipping blanks by peeking when nothing is pending
            // or from the pending character otherwise. Branch order matters: convertible
            // primitives first, Byte[] before the general array branch, arrays before IList
            // (arrays implement IList), IList<> before the non-generic IList, then CustomTable,
            // and last serializable types that read themselves.
            this.RemoveEmptyChars(this.currentChar == (Char)0);

            // ReSharper disable PossibleUnintendedReferenceComparison
            if (type == null)
            {
                // A null type returns null without consuming anything.
                return null;
            }

            if (type.IsEnum)
            {
                // Enums are stored as numbers and converted through Byte, so only underlying
                // values from 0 to 255 convert.
                return Enum.ToObject(type, Convert.ToByte(this.ParseNumber()));
            }

            if (type.IsConvertible())
            {
                TypeCode tmp = Type.GetTypeCode(type);
                switch (tmp)
                {
                    case TypeCode.String:
                        {
                            return this.ParseString(false);
                        }
                    case TypeCode.Char:
                        {
                            // Reads exactly one raw character after the skipped blanks; quotes and
                            // escape sequences are not interpreted.
                            this.MoveNext();
                            Char value = this.currentChar;
                            this.ClearCurrentChar();
                            return value;
                        }
                    case TypeCode.Boolean:
                        {
                            return this.ParseBoolean();
                        }
                    case TypeCode.Byte:
                        {
                            return Convert.ToByte(this.ParseNumber(), NumberFormatInfo.InvariantInfo);
                        }
                    case TypeCode.Int16:
                        {
                            return Convert.ToInt16(this.ParseNumber(), NumberFormatInfo.InvariantInfo);
                        }
                    case TypeCode.Int32:
                        {
                            return Convert.ToInt32(this.ParseNumber(), NumberFormatInfo.InvariantInfo);
                        }
                    case TypeCode.Int64:
                        {
                            return Convert.ToInt64(this.ParseNumber(), NumberFormatInfo.InvariantInfo);
                        }
                    case TypeCode.Single:
                        {
                            return Convert.ToSingle(this.ParseNumber(), NumberFormatInfo.InvariantInfo);
                        }
                    case TypeCode.Double:
                        {
                            return Convert.ToDouble(this.ParseNumber(), NumberFormatInfo.InvariantInfo);
                        }
                    case TypeCode.DateTime:
                        {
                            // Dates are milliseconds, possibly fractional, added to
                            // DateTimeUtil.MainTime.
                            return DateTimeUtil.MainTime.AddMilliseconds(Convert.ToDouble(this.ParseNumber(), NumberFormatInfo.InvariantInfo));
                        }
                    case TypeCode.Decimal:
                        {
                            return Convert.ToDecimal(this.ParseNumber(), NumberFormatInfo.InvariantInfo);
                        }
                    default:
                        {
                            // TypeCodes with no case above, such as the unsigned integers and
                            // SByte, end in this exception.
                            throw SerializationException.Create("ParseValue^Type not supported convertible type!", new Item("TYPE", type.FullName));
                        }
                }
            }

            if (type == typeof(Identifier))
            {
                return Identifier.Parse(this.ParseString(false), true);
            }

            if (type.IsSubclass(typeof(Unknown), true))
            {
                return this.ParseUnknown();
            }

            // Byte arrays are read as a base64 string only when Version is at least 39000; for
            // lower versions they fall through to the array branch and are read as a JSON array.
            if (type == typeof(Byte[]) && this.Version >= 39000)
            {
                String bytes = this.ParseString(false);
                return bytes != null ? bytes.ToBytes(EncodingMode.Base64Unicode) : null;
            }

            if (type.IsSubclass(typeof(Array), true))
            {
                // Elements are parsed untyped into a CustomList and converted to the array's
                // element type by ToArray.
                CustomList list = this.ParseList() as CustomList;
                return list != null ? list.ToArray(type.GetTypeOfListValue()) : null;
            }

            if (type.IsSubclass(typeof(IList<>), true))
            {
                // A generic list is created from the type itself, and its elements are parsed with
                // its element type.
                return this.ParseList(type);
            }

            if (type.IsSubclass(typeof(IList), true))
            {
                return this.ParseList();
            }

            if (type.IsSubclass(typeof(CustomTable), true))
            {
                // InstanceFactory creates the concrete table type, which is then filled like any
                // CustomTable.
                return this.ParseTable(InstanceFactory.Create(type) as CustomTable);
            }

            // ReSharper restore PossibleUnintendedReferenceComparison
            if (type.IsSerializable)
            {
                // Type.IsSerializable reflects the [Serializable] flag; the instance is created as
                // ISerializable and reads its own fields between the braces.
                if (this.ParseNullOrUndefined())
                {
                    return null;
                }

                if (!this.Move('{'))
                {
                    // Any token other than '{' gives null; the character Move read stays pending
                    // in currentChar.
                    return null;
                }

                ISerializable value = InstanceUtil.Create<ISerializable>(type);
                // An empty object {} skips Deserialize, so every field keeps the value the
                // constructor gave it.
                if (!this.IsNextChar('}'))
                {
                    value.Deserialize(this);
                }

                // Deserialize must have consumed every property, because anything other than '}'
                // here throws.
                this.MoveClose('}');
                return value;
            }

            throw SerializationException.Create("ParseValue^Type not supported type!", new Item("TYPE", type.FullName));
        }

        /// <summary>
        /// Untyped counterpart that chooses by the first character: literals, objects as
        /// CustomTable, arrays as CustomList, strings, then numbers; anything else throws.
        /// </summary>
        private Object ParseValue()
        {
            this.RemoveEmptyChars(this.currentChar == (Char)0);

            // A non-zero pending character has already been consumed, so it is used before peeking
            // at the input.
            Char nextChar = this.currentChar != (Char)0 ? this.currentChar : this.PeekNext();
            switch (nextChar)
            {
                case 'n':
                // Both null and undefined map to null, and MatchValue ignores case for the rest of
                // the word.
                case 'N':
                {
                    if (!this.MatchValue("null"))
                    {
                        throw SerializationException.Create("ParseValue error parsing null value.");
                    }

                    return null;
                }
                case 'u':
                case 'U':
                {
                    if (!this.MatchValue("undefined"))
                    {
                        throw SerializationException.Create("ParseValue error parsing undefined value.");
                    }

                    return null;
                }
                case 't':
                case 'T':
                {
                    return this.ParseBoolean();
                }
                case 'f':
                case 'F':
                {
                    return this.ParseBoolean();
                }
                case '{':
                {
                    // An object becomes a CustomTable whose Deserialize runs before the remaining
                    // pairs are added.
                    return this.ParseTable();
                }
                case '[':
                {
                    return this.ParseList();
                }
                case '"':
                {
                    return this.ParseString(false);
                }
            }

            // '.' is accepted as a first character too, so ".5" is read as a number.
            if (Char.IsNumber(nextChar) || nextChar == '-' || nextChar == '.')
            {
                String str = this.ParseNumber();

                if (str != null)
                {
                    // A number holding '.', ',', 'e' or 'E' is returned as double; others are returned
                    // as Int32 when they fit and Int64 otherwise. For example "42" gives Int32 42
                    // and "3000000000" gives Int64. Int32.MaxValue and MinValue themselves are
                    // excluded by the strict comparisons and come back as Int64.
                    if (str.ContainsOfAny(".", ",", "e", "E"))
                    {
                        return Convert.ToDouble(str, NumberFormatInfo.InvariantInfo);
                    }

                    Int64 int64 = Convert.ToInt64(str, NumberFormatInfo.InvariantInfo);
                    return int64 < Int32.MaxValue && int64 > Int32.MinValue ? Convert.ToInt32(int64) : (Object)int64;
                }
            }

            throw SerializationException.Create("ParseValue unexpected char encountered while parsing value: '{0}' at position '{1}'!", nextChar, this.reader.Position);
        }

        /// <summary>
        /// Fills a table in two phases. First the table's own Deserialize reads the fields it knows
        /// through the Read methods; then every remaining pair is added untyped with ParseValue. A
        /// property name that Deserialize read but did not claim is left in currentProperty and
        /// becomes the first key of the second phase.
        /// </summary>
        private CustomTable ParseTable(CustomTable instance = null)
        {
            if (this.ParseNullOrUndefined())
            {
                return null;
            }

            if (!this.Move('{'))
            {
                throw SerializationException.Create("Unexpected table char '{0}'!", this.currentChar);
            }

            CustomTable table = instance ?? new CustomTable();

            table.Deserialize(this);

            // Deserialize leaves the cursor after its last value, so the comma before the
            // remaining pairs is consumed here.
            if (this.IsNextChar(','))
            {
                this.MoveNext();
                this.ClearCurrentChar();
            }

            String property = this.currentProperty;
            // Clearing the cache before the loop keeps a nested object parsed inside the loop from
            // taking this name as its own property name.
            this.currentProperty = null;
            while (true)
            {
                if (this.IsNextChar('}'))
                {
                    break;
                }

                // The cached name serves only the first pair; later keys are read with
                // ParseString(true), which also consumes the ':'.
                table.Add(property ?? this.ParseString(true), this.ParseValue());
                property = null;

                if (this.IsNextChar('}'))
                {
                    break;
                }

                if (!this.Move(',')) { throw SerializationException.Create("ParseTable unexpected char encountered while parsing at position '{0}'!", this.reader.Position); }
            }

            this.MoveClose('}');
            return table;
        }

        private IList ParseList(Type listType = null, CustomList instance = null)
        {
            if (this.ParseNullOrUndefined())
            {
                return null;
            }

            if (!this.Move('['))
            {
                throw SerializationException.Create("Unexpected list char '{0}'!", this.currentChar);
            }

            // instance takes precedence; otherwise a CustomList is created for untyped parsing, or
            // an IList is created from listType. When instance is given without listType, elements
            // are parsed untyped.
            IList list = instance ?? (listType == null ? new CustomList() : InstanceUtil.Create<IList>(listType));
            Type type = listType != null ? listType.GetTypeOfListValue() : null;
            while (true)
            {
                if (this.IsNextChar(']'))
                {
                    break;
                }

                // ReSharper disable PossibleUnintendedReferenceComparison
                list.Add(type != null ? this.ParseValue(type) : this.ParseValue());
                // ReSharper restore PossibleUnintendedReferenceComparison

                if (this.IsNextChar(']'))
                {
                    break;
                }

                if (!this.Move(',')) { throw SerializationException.Create("ParseList unexpected char encountered while parsing at position '{0}'!", this.reader.Position); }
            }

            this.MoveClose(']');
            return list;
        }

        private Collection<T> ParseList<T>() where T : ISerializable, new()
        {
            if (this.ParseNullOrUndefined())
            {
                return null;
            }

            if (!this.Move('['))
            {
                throw SerializationException.Create("Unexpected list char '{0}'!", this.currentChar);
            }

            // Each element must be an object or null/undefined, which becomes default(T); each is
            // read through Parse<T>.
            Collection<T> list = new Collection<T>();
            while (true)
            {
                if (this.IsNextChar(']'))
                {
                    break;
                }

                list.Add(this.Parse<T>());

                if (this.IsNextChar(']'))
                {
                    break;
                }

                if (!this.Move(',')) { throw SerializationException.Create("ParseList unexpected char encountered while parsing at position '{0}'!", this.reader.Position); }
            }

            this.MoveClose(']');
            return list;
        }

        private T ParseCollection<T>() where T : new()
        {
            if (this.ParseNullOrUndefined())
            {
                return default(T);
            }

            if (!this.Move('['))
            {
                throw SerializationException.Create("Unexpected list char '{0}'!", this.currentChar);
            }

            // T is built with its parameterless constructor and filled through IList with elements
            // converted to T's element type.
            IList table = new T() as IList;
            Type valueType = typeof(T).GetTypeOfListValue();
            while (true)
            {
                if (this.IsNextChar(']'))
                {
                    break;
                }

                table.Add(this.ParseValue(valueType));

                if (this.IsNextChar(']'))
                {
                    break;
                }

                if (!this.Move(',')) { throw SerializationException.Create("ParseList unexpected char encountered while parsing at position '{0}'!", this.reader.Position); }
            }

            this.MoveClose(']');
            return (T)(Object)table;
        }

        private TSerializable Parse<TSerializable>() where TSerializable : ISerializable, new()
        {
            // null or undefined, and any token other than '{', give default(TSerializable);
            // otherwise the object reads itself and must leave the cursor just before '}'.
            if (this.ParseNullOrUndefined())
            {
                return default(TSerializable);
            }

            if (!this.Move('{'))
            {
                return default(TSerializable);
            }

            TSerializable value = new TSerializable();
            if (!this.IsNextChar('}'))
            {
                value.Deserialize(this);
            }

            this.MoveClose('}');
            return value;
        }

        /// <summary>
        /// Captures the next value as raw JSON text in buffer, without converting it, and wraps it
        /// as Unknown; null and undefined give Unknown.Empty.
        /// </summary>
        private Unknown ParseUnknown()
        {
            // Delimiters that end a bare token in the default case; they are only peeked, so the
            // delimiter stays in the input.
            Char[] endChars = {'}', ']', ',', ' '};

            if (this.ParseNullOrUndefined())
            {
                return Unknown.Empty;
            }

            Char next = this.PeekNext();
            switch (next)
            {
                // Only lowercase t and f are treated as booleans here; other letters go to the
                // bare-token branch.
                case 't':
                {
                    if (!this.MatchValue("true"))
                    {
                        throw SerializationException.Create("Error parsing boolean value.");
                    }

                    return new Unknown("true");
                }
                case 'f':
                {
                    if (!this.MatchValue("false"))
                    {
                        throw SerializationException.Create("Error parsing boolean value.");
                    }

                    return new Unknown("false");
                }
                case '"':
                {
                    // Strings are copied with their quotes and with escape sequences left
                    // undecoded, and raw characters below 0x20 are dropped. The first quote read
                    // opens the string and the next unescaped quote closes it; a backslash copies
                    // the following character without checking it, so \" does not end the string.
                    Boolean open = false;
                    Boolean close = false;
                    while (!close && this.MoveNext())
                    {
                        switch (this.currentChar)
                        {
                            case '\\':
                            {
                                this.buffer.Append('\\');
                                if (this.MoveNext())
                                {
                                    this.buffer.Append(this.currentChar);
                                }

                                break;
                            }
                            case '"':
                            {
                                this.buffer.Append(this.currentChar);
                                if (!open)
                                {
                                    open = true;
                                }
                                else
                                {
                                    close = true;
                                }

                                break;
                            }
                            default:
                            {
                                if (this.currentChar >= 0x020)
                                {
                                    this.buffer.Append(this.currentChar);
                                }

                                break;
                            }
                        }
                    }

                    if (!close)
                    {
                        throw SerializationException.Create("Unterminated value '" + this.buffer + "' in parse unknown at the position " + this.Position + "!");
                    }

                    // currentChar is the closing quote here, so this only clears it.
                    this.MoveClose(this.currentChar);

                    return this.buffer.ToUnknown(true);
                }
                case '{':
                case '[':
                {
                    // Nesting is counted only for the bracket kind that opened the value; the
                    // other kind is copied without counting, and strings are copied in an inner
                    // loop so brackets inside them do not count. Example: {"a":[1,{}]} counts 1 at
                    // the first '{', 2 at the inner '{', 1 at its '}' and 0 at the final '}',
                    // where the loop stops.
                    Boolean op = next == '{'; //else range

                    Int32 position = 0;
                    while (this.MoveNext())
                    {
                        switch (this.currentChar)
                        {
                            case '{':
                            case '[':
                            {
                                this.buffer.Append(this.currentChar);
                                if (op && this.currentChar == '{')
                                {
                                    position++;
                                }
                                else if (!op && this.currentChar == '[')
                                {
                                    position++;
                                }

                                break;
                            }
                            case '}':
                            case ']':
                            {
                                this.buffer.Append(this.currentChar);
                                if (op && this.currentChar == '}')
                                {
                                    position--;
                                }
                                else if (!op && this.currentChar == ']')
                                {
                                    position--;
                                }

                                break;
                            }
                            case '"':
                            {
                                this.buffer.Append(this.currentChar);
                                {
                                    Boolean close = false;
                                    while (!close && this.MoveNext())
                                    {
                                        switch (this.currentChar)
                                        {
                                            case '\\':
                                            {
                                                this.buffer.Append('\\');
                                                if (this.MoveNext())
                                                {
                                                    this.buffer.Append(this.currentChar);
                                                }

                                                break;
                                            }
                                            case '"':
                                            {
                                                this.buffer.Append(this.currentChar);
                                                close = true;
                                                break;
                                            }
                                            default:
                                            {
                                                this.buffer.Append(this.currentChar);
                                                break;
                                            }
                                        }
                                    }

                                    if (!close)
                                    {
                                        throw SerializationException.Create("Unterminated value '" + this.buffer + "' in parse unknown at the position " + this.Position + "!");
                                    }
                                }

                                break;
                            }
                            default:
                            {
                                this.buffer.Append(this.currentChar);
                                break;
                            }
                        }

                        if (position == 0)
                        {
                            break;
                        }
                    }

                    // The loop ends on the closing bracket, which is cleared here.
                    this.MoveClose(this.currentChar);

                    return this.buffer.ToUnknown(true);
                }
                default:
                {
                    // A bare token such as a number is copied until a delimiter is peeked or the
                    // input ends; the delimiter itself is left unread.
                    while (true)
                    {
                        next = this.PeekNext();
                        if (Array.IndexOf(endChars, next) != -1)
                        {
                            break;
                        }

                        if (!this.MoveNext())
                        {
                            break;
                        }

                        this.buffer.Append(this.currentChar);
                    }

                    this.MoveClose(this.currentChar);
                    return this.buffer.ToUnknown(true);
                }
            }
        }

        // Specific

        private String ParseString(Boolean property)
        {
            // Reads a quoted string and decodes its escapes into buffer. With property true it is
            // reading a name: the ':' that follows is required and consumed, and a token that does
            // not start with a quote returns null instead of throwing. A JSON null or undefined
            // returns null in both modes.
            if (this.ParseNullOrUndefined())
            {
                return null;
            }

            // Move consumes the first non-blank character even when it is not a quote.
            if (this.Move('"'))
            {
                Boolean close = false;
                while (!close && this.MoveNext())
                {
                    switch (this.currentChar)
                    {
                        case '\\':
                        {
                            if (!this.MoveNext())
                            {
                                throw SerializationException.Create("Parse string unexpected delimiter (acceptable is '\\\\') at position '{0}'!", this.reader.Position);
                            }

                            switch (this.currentChar)
                            {
                                case 't':
                                {
                                    this.buffer.Append((Char)0x0009);
                                    break;
                                }
                                case 'n':
                                {
                                    this.buffer.Append((Char)0x000A);
                                    break;
                                }
                                case 'r':
                                {
                                    this.buffer.Append((Char)0x000D);
                                    break;
                                }
                                case 'u':
                                {
                                    String code = String.Empty;
                                    Int32 i = 0;
                                    while (this.MoveNext())
                                    {
                                        code += this.currentChar;
                                        if (i++ == 3)
                                        {
                                            break;
                                        }
                                    }

                                    Char unicodeChar = (Char)UInt16.Parse(code, NumberStyles.HexNumber);
                                    if (unicodeChar >= 0x020)
                                    {
                                        this.buffer.Append((Char)UInt16.Parse(code, NumberStyles.HexNumber));
                                    }

                                    break;
                                }
                                case 'b':
                                {
                                    this.buffer.Append((Char)0x0008);
                                    break;
                                }
                                case 'f':
                                {
                                    this.buffer.Append((Char)0x000C);
                                    break;
                                }
                                // A backslash followed by a raw line break, tab or carriage return
                                // is dropped entirely, joining the lines.
                                case '\n':
                                case '\t':
                                case '\r':
                                {
                                    break;
                                }
                                // Any other escaped character, such as \", \\ or \/, is kept as
                                // the character itself.
                                default:
                                {
                                    if (this.currentChar >= 0x020)
                                    {
                                        this.buffer.Append(this.currentChar);
                                    }

                                    break;
                                }
                            }
                            break;
                        }
                        case '"':
                        {
                            close = true;
                            break;
                        }
                        default:
                        {
                            // Raw control characters below 0x20 inside a string are dropped.
                            if (this.currentChar >= 0x020)
                            {
                                this.buffer.Append(this.currentChar);
                            }

                            break;
                        }
                    }
                }

                if (!close)
                {
                    throw SerializationException.Create("Parse string unexpected end delimiter (acceptable is '\"') at position '{0}'!", this.reader.Position);
                }
            }
            else
            {
                if (property)
                {
                    return null;
                }

                throw SerializationException.Create("Parse string unexpected start delimiter (acceptable is '\"') at position '{0}'!", this.reader.Position);
            }

            // currentChar still holds the closing quote, so this only confirms and clears it.
            this.MoveClose('"');

            if (property)
            {
                // Move skips blanks before the ':', so a name written as "name" : is accepted.
                if (!this.Move(':'))
                {
                    throw SerializationException.Create("Unterminated property string '" + this.buffer + "' (acceptable is ':') in position '" + this.reader.Position + "'!");
                }
            }

            return this.buffer.ToString(true);
        }

        /// <summary>
        /// Collects raw characters until the next non-blank character is a quote, comma, ']' or
        /// '}', or the input ends. Nothing checks the syntax here, so malformed text surfaces as a
        /// FormatException from the Convert call that follows.
        /// </summary>
        private String ParseNumber()
        {
            while (!this.IsNextChar('"', ',', ' ', ']', '}'))
            {
                if (!this.MoveNext())
                {
                    break;
                }

                this.buffer.Append(this.currentChar);
            }

            // The last character read is cleared so the next Move reads fresh input.
            this.ClearCurrentChar();

            return this.buffer.ToString(true);
        }

        private Boolean ParseBoolean()
        {
            // Only a lowercase 't' selects true; any other start is checked against "false", which
            // MatchValue compares without regard to case.
            Boolean truth = this.IsNextChar('t') ? true : false;

            if (!this.MatchValue(truth ? "true" : "false"))
            {
                throw SerializationException.Create("Error parsing boolean value.");
            }

            return truth;
        }

        /// <summary>
        /// Peeks past blanks and consumes a null or undefined literal if one starts here; any other
        /// value is left untouched. A word that starts with n or u but is neither literal throws
        /// instead of returning false.
        /// </summary>
        private Boolean ParseNullOrUndefined()
        {
            this.RemoveEmptyChars(true);

            switch (this.PeekNext())
            {
                case 'n':
                case 'N':
                {
                    if (!this.MatchValue("null"))
                    {
                        throw SerializationException.Create("Error parsing null value.");
                    }

                    return true;
                }
                case 'U':
                case 'u':
                {
                    if (!this.MatchValue("undefined"))
                    {
                        throw SerializationException.Create("Error parsing undefined value.");
                    }

                    return true;
                }
                default:
                {
                    return false;
                }
            }
        }
        #endregion

        #endregion
    }
}
