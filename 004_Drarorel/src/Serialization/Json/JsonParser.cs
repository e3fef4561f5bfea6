/*
 * Reads JSON text one character at a time and turns it into typed values, serializable objects,
 * tables and lists for the Parser base type. A caller loads input with a Deserialize overload,
 * then pulls values either whole, through To, To(types) and ToCollection, or one named property at
 * a time through the Read methods. A serializable object's own Deserialize makes those Read calls,
 * in the order its properties appear in the input. All parsing shares four pieces of state: the
 * reader position, a one-character lookahead in currentChar (Char.MinValue meaning nothing is
 * pending), a buffer that collects the text of the token being read, and currentProperty.
 * currentProperty keeps a name that did not match the requested one, so the next Read call can
 * claim it. Nested objects re-enter this same parser, so the callers' Deserialize methods and the
 * generic table, list and value parsers take turns over one stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Drarorel.Collections;
using Drarorel.Utilities;
using Drarorel.Runtime.Instances;

namespace Drarorel.Serialization.Json
{
    public sealed class JsonParser : Parser
    {
        /// <summary>
        /// Includes '\0', which is also the value ClearCurrentChar stores. RemoveEmptyChars(false)
        /// therefore treats an empty currentChar as blank and reads on until a real character
        /// arrives, and Move and MoveClose depend on that to fetch their next character.
        /// </summary>
        private static readonly Char[] emptyChars = new Char[] { '\0', '\r', '\t', '\n', ' ' };

        /// <summary>
        /// Source text; every parsing method peeks or advances it, and ReadProperty and MatchValue
        /// rewind it by assigning Position.
        /// </summary>
        private StringBuffer reader;
        /// <summary>
        /// Collects the text of one string, number or raw Unknown value; each token reader hands
        /// that text out through ToString(true) or ToUnknown(true).
        /// </summary>
        private StringBuffer buffer;
        /// <summary>
        /// Last character taken by MoveNext that no Move or MoveClose has accepted yet. Move
        /// compares against this field, while IsNextChar peeks the reader, so the two look at
        /// different characters whenever one is pending.
        /// </summary>
        private Char currentChar;
        /// <summary>
        /// Property name already read, together with its ':', by ParseProperty but not yet matched.
        /// While it is set, ParseProperty and ReadProperty reuse it instead of reading another
        /// name, and ParseTable uses it for its first generic entry.
        /// </summary>
        private String currentProperty;

        /// <summary>
        /// Reset runs last, so the version, the pending character and the cached property start
        /// cleared before the first Deserialize call.
        /// </summary>
        public JsonParser()
            : base(ContentFormat.Json)
        {
            reader = new StringBuffer(1024 * 4);
            buffer = new StringBuffer(1024);

            Reset();
        }

        public override int Capacity
        {
            // After Free the reader is null, and this reports 0 instead of throwing.
            get { return reader == null ? 0 : reader.Capacity; }
            // The reader's size is fixed at construction; setting it always throws.
            set { throw ExceptionUtil.CreateNotSupported(this); }
        }

        public override long Position
        {
            // -1 marks a parser whose reader was released by Free.
            get { return reader != null ? reader.Position : -1; }
        }

        /// <summary>
        /// Returns the parser to its constructed state so it can take new input: version 0, empty
        /// reader and buffer, no pending character or cached property, and no parameters.
        /// </summary>
        public override void Reset()
        {
            Version = 0;
            this.reader.Clear();
            this.buffer.Clear();

            currentProperty = null;
            ClearCurrentChar();
            this.Parameters.Clear();
        }

        /// <summary>
        /// Drops the reader, buffer and parameters. Only Capacity and Position tolerate the null
        /// fields afterwards; Reset clears them without a null check and so would throw.
        /// </summary>
        public override void Free()
        {
            this.Parameters = null;
            this.buffer = null;
            this.reader = null;
        }

        /// <summary>
        /// A count of 0 means the rest of the array from offset: for a 100-byte array with offset
        /// 10 and count 0, the last 90 bytes are decoded as UTF-8. Parameters are added to those
        /// already held, and only Reset clears them. None of the overloads clears currentChar,
        /// currentProperty or buffer.
        /// </summary>
        public override void Deserialize(Int32 version, Byte[] value, CustomTable parameters = null, Int32 offset = 0, Int32 count = 0)
        {
            this.Version = version;
            this.parameters.AddRange(parameters, false);
            this.reader.Set(System.Text.Encoding.UTF8, value, offset, count == 0 ? value.Length - offset : count);
        }

        /// <summary>
        /// Same steps as the byte overload, with the reader taking its text from a BinaryStream.
        /// </summary>
        public override void Deserialize(Int32 version, BinaryStream value, CustomTable parameters = null)
        {
            this.Version = version;
            this.parameters.AddRange(parameters, false);
            this.reader.Set(value);
        }

        /// <summary>
        /// Same steps again, with the reader taking the string directly.
        /// </summary>
        public override void Deserialize(Int32 version, String value, CustomTable parameters = null)
        {
            this.Version = version;
            this.parameters.AddRange(parameters, false);
            this.reader.Set(value);
        }
        /// <summary>
        /// Empty input gives default(T). Otherwise the target type chooses the parser. CustomTable
        /// and CustomList must match exactly here, so a subclass falls through to the later tests,
        /// unlike in Read&lt;TSerializable&gt;. ISerializableCollection types go through
        /// ParseCollection, Unknown keeps the raw text, and any other type is read as one object by
        /// Parse.
        /// </summary>
        public override T To<T>()
        {
            if (reader.Length == 0)
                return default(T);

            Type type = typeof(T);
            if (type == CustomTable.TYPE)
                return (T)(Object)ParseTable();
            else if (type == CustomList.TYPE)
                return (T)(Object)ParseList(null);
            else if (TypeUtil.IsSubclass(type, typeof(ISerializableCollection), true))
                return ParseCollection<T>();
            else if (type == Unknown.TYPE)
                return (T)(Object)ParseUnknown();
            else
                return Parse<T>();
        }
        /// <summary>
        /// Reads a top-level JSON array whose items are typed by position from types. A null or
        /// undefined input, or an empty reader, gives null. Any first character other than '['
        /// throws, and the message carries the whole input text.
        /// </summary>
        public override Object[] To(Type[] types)
        {
            if (ParseNullOrUndefined() || reader.Length == 0)
                return null;

            if (Move('['))
            {
                // With no types there is nowhere to store values: each one is still parsed, to
                // keep the position right, and dropped, and the result is null.
                Object[] items = CollectionUtil.IsNullOrEmpty(types) ? null : new Object[types.Length];
                if (!IsNextChar(']'))
                {
                    Int32 index = 0;
                    while (true)
                    {
                        // A null entry or a CompletionHandler<> entry gets no JSON value, so index
                        // steps past it before reading. With types {String, CompletionHandler<X>,
                        // Int32} and input ["a",5], "a" lands in items[0], slot 1 is passed, and 5
                        // lands in items[2]. At most one slot is passed per item.
                        if (types != null && index < types.Length)
                            if (types[index] == null || (types[index].IsGenericType && types[index].GetGenericTypeDefinition() == typeof(Runtime.Services.CompletionHandler<>)))
                                index++;

                        if (IsNextChar(']'))
                            break;

                        // Values beyond the end of the type list are parsed and discarded.
                        if (types == null || types.Length <= index)
                            ParseValue();
                        else
                            items[index] = ParseValue(types[index]);

                        // After a value, either ']' ends the array or a ',' must follow; anything
                        // else throws with the item index and position.
                        if (IsNextChar(']'))
                            break;
                        else if (!Move(','))
                            throw SerializationException.Create("ReadArray^Types excepted delimiter ',' after item[{0}] ! Position '{1}'.", index, reader.Position);

                        index++;
                    }
                }

                MoveClose(']');
                return items;
            }

            throw SerializationException.Create(String.Format("Unexcepted list char '{0}' in position '{1}'! Stream:\r\n", currentChar, reader.Position) + reader.ToString());
        }

        /// <summary>
        /// Each element must be an object or null; see ParseList&lt;T&gt;.
        /// </summary>
        public override Collection<T> ToCollection<T>()
        {
            return this.ParseList<T>();
        }

        /// <summary>
        /// Returns the next property name without consuming it. A name already cached in
        /// currentProperty is returned as it is. A ']' or '}' next gives null, meaning the object
        /// has no more properties.
        /// </summary>
        public override String ReadProperty()
        {
            if (this.currentProperty != null)
                return this.currentProperty;

            // The position is saved before any ',' or name is consumed, so the rewind below puts
            // back the separator, the name and its ':'.
            Int32 position = this.reader.Position;

            if (this.IsNextChar(']', '}'))
                return null;
            else if (IsNextChar(','))
                MoveClose(',');

            String name = this.ParseString(true);
            this.ClearCurrentChar();
            // Clearing after the rewind leaves nothing pending from past the name, so the next
            // Move reads from the restored position.
            this.reader.Position = position;
            this.ClearCurrentChar();
            return name;
        }
        /// <summary>
        /// Returns null when the next property is not name. Otherwise the object is read by
        /// ParseTable: the table's own Deserialize reads first, then the leftover pairs are added
        /// generically.
        /// </summary>
        public override CustomTable ReadTable(String name, CustomTable instance = null)
        {
            if (!this.ParseProperty(name, false))
                return null;

            return this.ParseTable(instance);
        }
        /// <summary>
        /// Reads a JSON object into a dictionary; a missing property or a null value gives null. A
        /// supplied instance is filled in place and keeps its own comparer.
        /// </summary>
        public override Dictionary<TKey, TValue> ReadTable<TKey, TValue>(String name, Dictionary<TKey, TValue> instance = null)
        {
            if (!this.ParseProperty(name, false))
                return null;

            if (ParseNullOrUndefined())
                return null;

            if (Move('{'))
            {
                Type keyType = typeof(TKey);
                Type valueType = typeof(TValue);

                // This check runs only after '{' is consumed, so a null value returns before any
                // key type error.
                if (keyType != typeof(String))
                    throw new ArgumentException("JSON support 'key' only as string!");

                // The key type is always String at this point, so a new dictionary always gets
                // OrdinalIgnoreCase. Keys "Id" and "ID" therefore collide, and Dictionary.Add
                // throws ArgumentException, as it does for exact duplicates.
                Dictionary<TKey, TValue> table = instance ?? new Dictionary<TKey, TValue>(
                    10,
                    typeof(String) == keyType ? (IEqualityComparer<TKey>)StringComparer.OrdinalIgnoreCase : null);

                while (true)
                {
                    if (IsNextChar('}'))
                        break;

                    // ParseString(true) reads each key together with its ':', and ParseValue
                    // converts each value to TValue.
                    table.Add((TKey)(Object)this.ParseString(true), (TValue)this.ParseValue(valueType));

                    if (IsNextChar('}'))
                        break;
                    else if (!Move(','))
                        throw SerializationException.Create("ReadTable<,> unexcepted delimiter in position '{0}'.", reader.Position);
                }

                MoveClose('}');
                return table;
            }

            throw SerializationException.Create("ReadTable<,> unexcepted char '{0}'!", currentChar);
        }
        /// <summary>
        /// Same steps as ReadTable&lt;TKey,TValue&gt;, filling a SyncTable instead of a Dictionary.
        /// </summary>
        public override SyncTable<TKey, TValue> ReadSyncTable<TKey, TValue>(String name, SyncTable<TKey, TValue> instance = null)
        {
            if (!this.ParseProperty(name, false))
                return null;

            if (ParseNullOrUndefined())
                return null;

            if (Move('{'))
            {
                Type keyType = typeof(TKey);
                Type valueType = typeof(TValue);

                if (keyType != typeof(String))
                    throw new ArgumentException("JSON support 'key' only as string!");

                SyncTable<TKey, TValue> table = instance ?? new SyncTable<TKey, TValue>(
                    10,
                    typeof(String) == keyType ? (IEqualityComparer<TKey>)StringComparer.OrdinalIgnoreCase : null);
                while (true)
                {
                    if (IsNextChar('}'))
                        break;

                    table.Add((TKey)(Object)this.ParseString(true), (TValue)this.ParseValue(valueType));

                    if (IsNextChar('}'))
                        break;
                    else if (!Move(','))
                        throw SerializationException.Create("ReadTable<,> unexcepted delimiter in position '{0}'.", reader.Position);
                }

                MoveClose('}');
                return table;
            }

            throw SerializationException.Create("ReadTable<,> unexcepted char '{0}'!", currentChar);
        }
        /// <summary>
        /// The cast holds because ParseList with no list type either fills the given instance or
        /// builds a CustomList.
        /// </summary>
        public override CustomList ReadCustomList(String name, CustomList instance = null)
        {
            if (!this.ParseProperty(name, false))
                return null;

            return (CustomList)this.ParseList(null, instance);
        }
        /// <summary>
        /// The overloads without an instance pass null; those with one create a Collection of
        /// capacity 2 when given null. All of them read through ReadCollectionType, with the
        /// element type fixed by the method.
        /// </summary>
        public override Collection<T> ReadCollection<T>(String name)
        {
            return this.ReadCollection<T>(name, null);
        }
        public override Collection<String> ReadCollectionString(String name)
        {
            return this.ReadCollectionString(name, null);
        }
        public override Collection<String> ReadCollectionString(String name, Collection<String> instance)
        {
            // The as cast returns the same list, or null when the property is missing or null.
            return this.ReadCollectionType(name, instance ?? new Collection<String>(2), typeof(String)) as Collection<String>;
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
            return this.ReadCollectionType(name, instance ?? new Collection<T>(2), typeof(T)) as Collection<T>;
        }
        public override Collection<Int64> ReadCollectionInt64(String name, Collection<Int64> instance)
        {
            return this.ReadCollectionType(name, instance ?? new Collection<Int64>(2), typeof(Int64)) as Collection<Int64>;
        }
        public override Collection<Int32> ReadCollectionInt32(String name, Collection<Int32> instance)
        {
            return this.ReadCollectionType(name, instance ?? new Collection<Int32>(2), typeof(Int32)) as Collection<Int32>;
        }
        public override Collection<Int16> ReadCollectionInt16(String name, Collection<Int16> instance)
        {
            return this.ReadCollectionType(name, instance ?? new Collection<Int16>(2), typeof(Int16)) as Collection<Int16>;
        }
        public override Collection<Double> ReadCollectionDouble(String name, Collection<Double> instance)
        {
            return this.ReadCollectionType(name, instance ?? new Collection<Double>(2), typeof(Double)) as Collection<Double>;
        }
        /// <summary>
        /// Shared body of the ReadCollection methods: each array element is converted to valueType
        /// by ParseValue and appended to instance, so items already in a supplied collection stay
        /// in front. A missing property or a null value gives null, and a value that is not an
        /// array throws.
        /// </summary>
        private System.Collections.IList ReadCollectionType(String name, System.Collections.IList instance, Type valueType)
        {
            if (!this.ParseProperty(name, false))
                return null;

            if (ParseNullOrUndefined())
                return null;

            if (Move('['))
            {
                System.Collections.IList table = instance;
                while (true)
                {
                    if (IsNextChar(']'))
                        break;

                    table.Add(this.ParseValue(valueType));

                    if (IsNextChar(']'))
                        break;
                    else if (!Move(','))
                        throw SerializationException.Create("ParseCollection<Type> unexpected char encountered while parsing at position '{0}'!", reader.Position);
                }

                MoveClose(']');
                return table;
            }

            throw SerializationException.Create("Invalid Collection<> char '{0}'!", currentChar);
        }
        /// <summary>
        /// Builds a new HashSet on each call; HashSet.Add ignores a repeated value, so [1,1,2]
        /// yields a set of two.
        /// </summary>
        public override System.Collections.Generic.HashSet<TValue> ReadSet<TValue>(String name)
        {
            if (!this.ParseProperty(name, false))
                return null;

            if (ParseNullOrUndefined())
                return null;

            if (Move('['))
            {
                System.Collections.Generic.HashSet<TValue> table = new System.Collections.Generic.HashSet<TValue>();

                Type valueType = typeof(TValue);
                while (true)
                {
                    if (IsNextChar(']'))
                        break;

                    table.Add((TValue)this.ParseValue(valueType));

                    if (IsNextChar(']'))
                        break;
                    else if (!Move(','))
                        throw SerializationException.Create("ParseCollection<<Type> unexpected char encountered while parsing at position '{0}'!", reader.Position);
                }

                MoveClose(']');
                return table;
            }

            throw SerializationException.Create("Invalid Collection<<> char '{0}'!", currentChar);
        }
        /// <summary>
        /// Positional reading like To(Type[]), but without passing over null or
        /// CompletionHandler&lt;&gt; slots. Value i goes to items[i] while types has that slot, and
        /// extra values are parsed and dropped. With no types the result is null even when the
        /// array has items.
        /// </summary>
        public override Object[] ReadArray(String name, Type[] types)
        {
            if (!this.ParseProperty(name, false))
                return null;

            if (ParseNullOrUndefined())
                return null;

            if (Move('['))
            {
                Object[] items = CollectionUtil.IsNullOrEmpty(types) ? null : new Object[types.Length];

                Int32 index = 0;
                while (true)
                {
                    if (IsNextChar(']'))
                        break;

                    if (types == null || types.Length <= index)
                        ParseValue();
                    else
                        items[index] = ParseValue(types[index]);

                    if (IsNextChar(']'))
                        break;
                    else if (!Move(','))
                        throw SerializationException.Create("ReadArray^Types excepted delimiter ',' after item[{0}] ! Position '{1}'.", index, reader.Position);

                    index++;
                }

                MoveClose(']');
                return items;
            }

            throw SerializationException.Create("Unexcepted list char '{0}'!", currentChar);
        }
        /// <summary>
        /// Each typed ReadArray reads a Collection and copies it out with ToArray; a missing or
        /// null property comes back as null.
        /// </summary>
        public override T[] ReadArray<T>(String name)
        {
            Collection<T> values = this.ReadCollection<T>(name, null);
            return values == null ? null : values.ToArray();
        }
        public override String[] ReadArrayString(String name)
        {
            Collection<String> values = this.ReadCollectionString(name, null);
            return values == null ? null : values.ToArray();
        }
        public override Int64[] ReadArrayInt64(String name)
        {
            Collection<Int64> values = this.ReadCollectionInt64(name, null);
            return values == null ? null : values.ToArray();
        }
        public override Int32[] ReadArrayInt32(String name)
        {
            Collection<Int32> values = this.ReadCollectionInt32(name, null);
            return values == null ? null : values.ToArray();
        }
        public override Int16[] ReadArrayInt16(String name)
        {
            Collection<Int16> values = this.ReadCollectionInt16(name, null);
            return values == null ? null : values.ToArray();
        }
        public override Double[] ReadArrayDouble(String name)
        {
            Collection<Double> values = this.ReadCollectionDouble(name, null);
            return values == null ? null : values.ToArray();
        }
        /// <summary>
        /// Chooses a parser by testing subclasses in order. CustomTable types get a fresh instance
        /// from Activator, filled by ParseTable, and CustomList types get a list of that type from
        /// ParseList. Then ISerializableCollection and Unknown are tested, and anything else is
        /// read as one object by Parse. A missing property gives default.
        /// </summary>
        public override TSerializable Read<TSerializable>(String name)
        {
            if (!ParseProperty(name, false))
                return default(TSerializable);

            Type type = typeof(TSerializable);
            if (TypeUtil.IsSubclass(type, CustomTable.TYPE, true))
                return (TSerializable)((Object)ParseTable((Object)System.Activator.CreateInstance<TSerializable>() as CustomTable));
            else if (TypeUtil.IsSubclass(type, CustomList.TYPE, true))
                return (TSerializable)((Object)ParseList(type));
            else if (TypeUtil.IsSubclass(type, typeof(ISerializableCollection), true))
                return ParseCollection<TSerializable>();
            else if (type == Unknown.TYPE)
                return (TSerializable)(Object)ParseUnknown();
            else
                return Parse<TSerializable>();
        }
        /// <summary>
        /// A missing property yields an Identifier built from Identifier.UndefinedNumber rather
        /// than null. A present one is read as a string and passed to Identifier.Parse.
        /// </summary>
        public override Identifier ReadIdentifier(String name)
        {
            if (!ParseProperty(name, false))
                return new Identifier(Identifier.UndefinedNumber);

            return (Identifier)ParseValue(typeof(Identifier));
        }
        /// <summary>
        /// A missing property gives Unknown.Empty; a present value keeps its raw JSON text through
        /// ParseUnknown.
        /// </summary>
        public override Unknown ReadUnknown(String name)
        {
            if (!ParseProperty(name, false))
                return Unknown.Empty;

            return (Unknown)ParseValue(typeof(Unknown));
        }
        /// <summary>
        /// The value is a count of milliseconds added to DateTimeUtil.MainTime, so 1500 gives
        /// MainTime plus 1.5 seconds. Zero and a missing property both give DateTime.MinValue. The
        /// DateTime case in ParseValue has no zero rule, so 0 there gives MainTime itself.
        /// </summary>
        public override DateTime ReadDateTime(String name)
        {
            if (!ParseProperty(name, false))
                return DateTime.MinValue;

            Int64 millisecond = Convert.ToInt64(ParseNumber(), NumberFormatInfo.InvariantInfo);
            return millisecond == 0 ? DateTime.MinValue : DateTimeUtil.MainTime.AddMilliseconds(millisecond);
        }
        /// <summary>
        /// Whole milliseconds: 90000 gives 1 minute 30 seconds, and a missing property gives
        /// TimeSpan.Zero.
        /// </summary>
        public override TimeSpan ReadTimeSpan(String name)
        {
            if (!ParseProperty(name, false))
                return TimeSpan.Zero;

            Int64 millisecond = Convert.ToInt64(ParseNumber(), NumberFormatInfo.InvariantInfo);
            return TimeSpan.FromMilliseconds(millisecond);
        }
        /// <summary>
        /// intern only decides whether the parsed text goes through StringUtil.Intern; a JSON null
        /// gives null either way.
        /// </summary>
        public override String ReadString(String name, bool intern = false)
        {
            if (!ParseProperty(name, false))
                return null;

            return intern ? StringUtil.Intern(ParseString(false)) : ParseString(false);
        }
        /// <summary>
        /// A missing property gives Double.NaN. The number text is parsed with invariant culture,
        /// so '.' is the decimal separator.
        /// </summary>
        public override Double ReadDouble(String name)
        {
            if (!ParseProperty(name, false))
                return Double.NaN;

            return Convert.ToDouble(ParseNumber(), NumberFormatInfo.InvariantInfo);
        }
        /// <summary>
        /// Same as ReadDouble, narrowed to Single, with Single.NaN when the property is missing.
        /// </summary>
        public override Single ReadSingle(String name)
        {
            if (!ParseProperty(name, false))
                return Single.NaN;

            return Convert.ToSingle(ParseNumber(), NumberFormatInfo.InvariantInfo);
        }
        /// <summary>
        /// The integer readers, ReadChar and ReadBoolean pass throwEx true, so a property with
        /// another name throws instead of giving a default. Only an object that has already ended
        /// returns 0.
        /// </summary>
        public override Int64 ReadInt64(String name)
        {
            if (!ParseProperty(name, true))
                return 0;

            return Convert.ToInt64(ParseNumber(), NumberFormatInfo.InvariantInfo);
        }
        /// <summary>
        /// Convert throws OverflowException for a number outside the Int32 range, and
        /// FormatException for fractional text such as 1.5.
        /// </summary>
        public override Int32 ReadInt32(String name)
        {
            if (!ParseProperty(name, true))
                return 0;

            return Convert.ToInt32(ParseNumber(), NumberFormatInfo.InvariantInfo);
        }
        public override Int16 ReadInt16(String name)
        {
            if (!ParseProperty(name, true))
                return 0;

            return Convert.ToInt16(ParseNumber(), NumberFormatInfo.InvariantInfo);
        }
        /// <summary>
        /// A value above 255 or below 0 throws OverflowException from Convert.ToByte.
        /// </summary>
        public override Byte ReadByte(String name)
        {
            if (!ParseProperty(name, true))
                return 0;

            return Convert.ToByte(ParseNumber(), NumberFormatInfo.InvariantInfo);
        }
        /// <summary>
        /// Reads one raw character through the Char case of ParseValue, with no quote handling.
        /// </summary>
        public override Char ReadChar(String name)
        {
            if (!ParseProperty(name, true))
                return Char.MinValue;

            return (Char)ParseValue(typeof(Char));
        }
        public override Boolean ReadBoolean(String name)
        {
            if (!ParseProperty(name, true))
                return false;

            return ParseBoolean();
        }
        /// <summary>
        /// A missing property gives the first value that Enum.GetValues returns, or 0 for an enum
        /// with no members. A present value is read as a Byte, so only 0 to 255 convert, and a
        /// larger value throws OverflowException.
        /// </summary>
        public override Object ReadEnum(Type enumType, String name)
        {
            if (!ParseProperty(name, false))
            {
                Array values = Enum.GetValues(enumType);
                return Enum.ToObject(enumType, values.Length > 0 ? values.GetValue(0) : 0);
            }

            return Enum.ToObject(enumType, Convert.ToByte(ParseNumber(), NumberFormatInfo.InvariantInfo));
        }
        /// <summary>
        /// Bytes are stored as one Base64 string; a missing or null property gives null.
        /// </summary>
        public override Byte[] ReadBytes(String name)
        {
            String value = ReadString(name, false);
            return value == null ? null : StringUtil.ToBytes(value, EncodingMode.Base64);
        }

        private Char PeekNext()
        {
            return (Char)this.reader.Peek();
        }
        /// <summary>
        /// Consumes one character into currentChar. At the end of input it returns false and leaves
        /// currentChar unchanged.
        /// </summary>
        private Boolean MoveNext()
        {
            Int32 value = this.reader.Read();
            if (value == -1)
                return false;
            else
            {
                this.currentChar = (Char)value;
                return true;
            }
        }
        /// <summary>
        /// Skips blanks in one of two modes. With next true it peeks the reader and consumes only
        /// blank characters, clearing currentChar if any were skipped so no blank is left pending;
        /// the next real character stays unread. With next false it starts from currentChar and
        /// reads until currentChar holds a non-blank character, which then stays pending for Move
        /// or MoveClose to compare.
        /// </summary>
        private void RemoveEmptyChars(Boolean next)
        {
            Boolean skippedBlank = false;

            while (true)
            {
                if (next)
                {
                    Int32 index = this.reader.Peek();
                    // End of input: nothing is left pending, so later comparisons against
                    // currentChar fail rather than reuse an old character.
                    if (index == -1)
                    {
                        ClearCurrentChar();
                        return;
                    }
                    else if (Array.IndexOf(emptyChars, (Char)index) != -1)
                    {
                        skippedBlank = true;
                        if (!this.MoveNext())
                            return;
                    }
                    else
                    {
                        if (skippedBlank)
                            ClearCurrentChar();

                        break;
                    }
                }
                else
                {
                    if (Array.IndexOf(emptyChars, this.currentChar) != -1)
                    {
                        if (!this.MoveNext())
                            return;
                    }
                    else
                        break;
                }
            }
        }
        /// <summary>
        /// Tests the next unread character after skipping blanks, without consuming it; a pending
        /// currentChar is not looked at. Returns false at the end of input.
        /// </summary>
        private Boolean IsNextChar(Char c)
        {
            this.RemoveEmptyChars(true);

            Int32 value = this.reader.Peek();
            if (value == -1)
                return false;
            else if (c == value)
                return true;

            return false;
        }
        /// <summary>
        /// Same test against a set of characters.
        /// </summary>
        private Boolean IsNextChar(params Char[] chars)
        {
            this.RemoveEmptyChars(true);

            Int32 value = this.reader.Peek();
            if (value == -1)
                return false;
            else if (Array.IndexOf(chars, (Char)value) != -1)
                return true;

            return false;
        }
        /// <summary>
        /// Loads the next non-blank character into currentChar, or keeps a non-blank one already
        /// pending, and accepts it only if it equals value. On a mismatch the character stays
        /// pending, where a later Move, or ParseValue's check of currentChar, still sees it.
        /// </summary>
        private Boolean Move(Char value)
        {
            this.RemoveEmptyChars(false);
            if (this.currentChar != value)
                return false;

            this.ClearCurrentChar();
            return true;
        }
        /// <summary>
        /// Like Move, but a mismatch throws, reporting the character found, its position and the
        /// one required.
        /// </summary>
        private void MoveClose(Char value)
        {
            this.RemoveEmptyChars(false);
            if (this.currentChar != value)
                throw SerializationException.Create("MoveClose: Unexpected char encountered while parsing '{0}' at position '{1}', as required is '{2}'!", this.currentChar, this.reader.Position, value);

            ClearCurrentChar();
        }
        private void ClearCurrentChar()
        {
            this.currentChar = Char.MinValue;
        }
        /// <summary>
        /// Checks that the next non-blank characters spell value, lowercasing each input character,
        /// so "NULL" and "Null" both match "null". On a mismatch the position is restored, skipped
        /// blanks included, and nothing is consumed.
        /// </summary>
        private Boolean MatchValue(String value)
        {
            Int32 position = this.reader.Position;

            this.RemoveEmptyChars(true);
            Boolean matched = true;
            for (Int32 i = 0; i < value.Length && this.MoveNext(); i++)
            {
                if (Char.ToLower(this.currentChar) == value[i])
                    continue;
                else
                {
                    matched = false;
                    break;
                }
            }

            if (!matched)
            {
                this.reader.Position = position;
                this.ClearCurrentChar();
                return false;
            }

            // On a match the last letter read is still pending; accepting it here completes
            // consuming the word.
            this.MoveClose(this.currentChar);
            return true;
        }

        /// <summary>
        /// Matches the next property name against name. If no name is cached, ']' or '}' means the
        /// object is finished and gives false; a leading ',' is stepped over, and the name is read
        /// with its ':' into currentProperty. A mismatch keeps the name cached and either throws or
        /// returns false. That lets a Deserialize method ask for optional properties in order:
        /// asking for "a" when the input holds "b" returns false, and the next call, for "b",
        /// matches without reading again.
        /// </summary>
        private Boolean ParseProperty(String name, Boolean throwEx)
        {
            if (this.currentProperty == null)
            {
                if (this.IsNextChar(']', '}'))
                    return false;
                else if (this.IsNextChar(','))
                    this.MoveClose(',');

                this.currentProperty = ParseString(true);
                this.ClearCurrentChar();
            }

            if (!StringUtil.IsEquals(name, currentProperty, true))
            {
                if (throwEx)
                    throw SerializationException.Create("Not found property '{0}' (read '{1}')!", name, currentProperty);
                else
                    return false;
            }

            // Cleared only on a match; the value after the ':' is now next in the input.
            this.currentProperty = null;
            return true;
        }
        /// <summary>
        /// Reads one value converted to type, and the order of tests matters. Enums and
        /// IConvertible types come first, so String and Char never reach the collection tests.
        /// Byte[] is read as Base64 only from Version 39000; below that it falls into the Array
        /// case and is read as a JSON array such as [1,2,3].
        /// </summary>
        private Object ParseValue(Type type)
        {
            // Skips blanks from the reader when nothing is pending, or starting from the pending
            // character when one is.
            this.RemoveEmptyChars(currentChar == Char.MinValue);

            // A null type returns null without consuming the value.
            if (type == null)
                return null;
            else if (TypeUtil.IsEnum(type))
                return Enum.ToObject(type, Convert.ToByte(ParseNumber()));
            else if (TypeUtil.IsConvertible(type))
            {
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.String: return ParseString(false);
                    // One raw character is the value; clearing the pending slot makes the next
                    // Move read past it.
                    case TypeCode.Char:
                        this.MoveNext();
                        {
                            Char c = currentChar;
                            ClearCurrentChar();
                            return c;
                        }
                    case TypeCode.Boolean: return ParseBoolean();
                    case TypeCode.Byte: return Convert.ToByte(ParseNumber(), NumberFormatInfo.InvariantInfo);
                    case TypeCode.Int16: return Convert.ToInt16(ParseNumber(), NumberFormatInfo.InvariantInfo);
                    case TypeCode.Int32: return Convert.ToInt32(ParseNumber(), NumberFormatInfo.InvariantInfo);
                    case TypeCode.Int64: return Convert.ToInt64(ParseNumber(), NumberFormatInfo.InvariantInfo);
                    case TypeCode.Single: return Convert.ToSingle(ParseNumber(), NumberFormatInfo.InvariantInfo);
                    case TypeCode.Double: return Convert.ToDouble(ParseNumber(), NumberFormatInfo.InvariantInfo);
                    case TypeCode.DateTime: return DateTimeUtil.MainTime.AddMilliseconds(Convert.ToDouble(ParseNumber(), NumberFormatInfo.InvariantInfo));
                    case TypeCode.Decimal: return Convert.ToDecimal(ParseNumber(), NumberFormatInfo.InvariantInfo);
                    default: throw SerializationException.Create("ParseValue^Type not supported convertible type!", new Item("TYPE", type.FullName));
                }
            }
            else if (type == typeof(Identifier))
                return Identifier.Parse(ParseString(false), true);
            else if (TypeUtil.IsSubclass(type, typeof(Unknown), true))
                return ParseUnknown();
            else if (type == typeof(Byte[]) && Version >= 39000)
            {
                String bytes = ParseString(false);
                return bytes == null ? null : StringUtil.ToBytes(bytes, EncodingMode.Base64);
            }
            else if (TypeUtil.IsSubclass(type, typeof(Array), true))
            {
                // Values are read untyped into a CustomList, then converted by CustomList.ToArray
                // to the element type that TypeUtil.GetTypeOfListValue reports.
                CustomList table = ParseList(null) as CustomList;
                return table == null ? null : table.ToArray(TypeUtil.GetTypeOfListValue(type));
            }
            else if (TypeUtil.IsSubclass(type, typeof(IList<>), true))
                return ParseList(type);
            else if (TypeUtil.IsSubclass(type, typeof(System.Collections.IList), true))
                return ParseList(null);
            else if (TypeUtil.IsSubclass(type, typeof(CustomTable), true))
                return ParseTable(InstanceFactory.Create(type) as CustomTable);
            else if (TypeUtil.IsSerializable(type))
            {
                if (ParseNullOrUndefined())
                    return null;

                if (Move('{'))
                {
                    ISerializable serializeable = InstanceUtil.Create<ISerializable>(type);
                    if (!IsNextChar('}'))
                        serializeable.Deserialize(this);

                    MoveClose('}');
                    return serializeable;
                }
                else
                    return null;
            }
            else
                throw SerializationException.Create("ParseValue^Type not supported type!", new Item("TYPE", type.FullName));
        }
        /// <summary>
        /// Reads a value whose type comes from the JSON itself: strings, booleans, null, undefined,
        /// objects as CustomTable, arrays as CustomList, and numbers. The first character decides;
        /// it is taken from currentChar when one is pending and peeked otherwise.
        /// </summary>
        private Object ParseValue()
        {
            this.RemoveEmptyChars(currentChar == Char.MinValue);

            Char next = this.currentChar == 0 ? this.PeekNext() : this.currentChar;
            switch (next)
            {
                case '\"': return this.ParseString(false);
                case 't':
                case 'T':
                case 'f':
                case 'F': return this.ParseBoolean();
                case 'n':
                case 'N':
                    if (!MatchValue("null"))
                        throw SerializationException.Create("ParseValue error parsing null value.");
                    else
                        return null;
                case 'u':
                case 'U':
                    if (!MatchValue("undefined"))
                        throw SerializationException.Create("ParseValue error parsing undefined value.");
                    else
                        return null;
                case '{': return this.ParseTable();
                case '[': return this.ParseList(null);
                default:
                    {
                        // A number must start with a character Char.IsNumber accepts, '-' or '.';
                        // '+' and any other character throw.
                        if (Char.IsNumber(next) || next == '-' || next == '.')
                        {
                            String value = this.ParseNumber();
                            if (value != null)
                            {
                                // Only a token containing '.', ',', 'e' or 'E' becomes Double. Whole
                                // numbers stay integral: "42" gives Int32 42 and "5000000000"
                                // gives Int64. The bounds are exclusive, so exactly Int32.MaxValue
                                // or Int32.MinValue stays Int64.
                                if (StringUtil.ContainsOfAny(value, ".", ",", "e", "E"))
                                    return Convert.ToDouble(value, NumberFormatInfo.InvariantInfo);
                                else
                                {
                                    Int64 result = Convert.ToInt64(value, NumberFormatInfo.InvariantInfo);
                                    if (result < Int32.MaxValue && result > Int32.MinValue)
                                        return Convert.ToInt32(result);
                                    return result;
                                }
                            }
                        }

                        throw SerializationException.Create("ParseValue unexpected char encountered while parsing value: '{0}' at position '{1}'!", next, this.reader.Position);
                    }
            }
        }
        /// <summary>
        /// Reads an object into instance, or into a new CustomTable, in two passes over the same
        /// braces. First the table's own Deserialize reads the properties it knows through the Read
        /// methods; then every remaining name/value pair is added generically, with ParseValue
        /// choosing each value's type.
        /// </summary>
        private CustomTable ParseTable(CustomTable instance = null)
        {
            if (ParseNullOrUndefined())
                return null;

            if (Move('{'))
            {
                CustomTable table = instance ?? new CustomTable();
                table.Deserialize(this);

                // Deserialize can stop just before the ',' that separates its last property from
                // the rest; the comma is consumed here so the generic loop starts at a name.
                if (IsNextChar(','))
                {
                    MoveNext();
                    ClearCurrentChar();
                }

                // A name that Deserialize read but did not match has already been consumed with
                // its ':'. It is taken from currentProperty for the first entry instead of being
                // read again; later entries read their own names.
                String name = currentProperty;
                currentProperty = null;

                while (true)
                {
                    if (IsNextChar('}'))
                        break;

                    table.Add(name ?? ParseString(true), ParseValue());
                    name = null;
                    if (IsNextChar('}'))
                        break;
                    else if (!Move(','))
                        throw SerializationException.Create("ParseTable unexpected char encountered while parsing at position '{0}'!", reader.Position);
                }

                MoveClose('}');
                return table;
            }

            throw SerializationException.Create("Unexpected table char '{0}'!", currentChar);
        }
        /// <summary>
        /// Reads an array into instance, or into a new CustomList when listType is null, or into a
        /// new listType instance otherwise. With a list type, each element is converted to the
        /// element type: for a List&lt;Int64&gt;, [1,2] gives Int64 values, where ParseValue()
        /// alone would give Int32.
        /// </summary>
        private System.Collections.IList ParseList(Type listType, CustomList instance = null)
        {
            if (ParseNullOrUndefined())
                return null;

            if (Move('['))
            {
                System.Collections.IList list = instance ?? (listType == null ? (System.Collections.IList)new CustomList()
                    : InstanceUtil.Create<System.Collections.IList>(listType));
                Type listValueType = listType == null ? null : TypeUtil.GetTypeOfListValue(listType);
                while (true)
                {
                    if (IsNextChar(']'))
                        break;

                    list.Add(listValueType == null ? this.ParseValue() : this.ParseValue(listValueType));

                    if (IsNextChar(']'))
                        break;
                    else if (!Move(','))
                        throw SerializationException.Create("ParseList unexpected char encountered while parsing at position '{0}'!", reader.Position);
                }

                MoveClose(']');
                return list;
            }

            throw SerializationException.Create("Unexpected list char '{0}'!", currentChar);
        }
        /// <summary>
        /// Reads an array of objects, each parsed by Parse&lt;T&gt;; a null element is added as
        /// default(T).
        /// </summary>
        private Collection<T> ParseList<T>() where T : ISerializable, new()
        {
            if (ParseNullOrUndefined())
                return null;

            if (Move('['))
            {
                Collection<T> list = new Collection<T>();
                while (true)
                {
                    if (IsNextChar(']'))
                        break;

                    list.Add(this.Parse<T>());
                    if (IsNextChar(']'))
                        break;
                    else if (!Move(','))
                        throw SerializationException.Create("ParseList unexpected char encountered while parsing at position '{0}'!", reader.Position);
                }

                MoveClose(']');
                return list;
            }

            throw SerializationException.Create("Unexpected list char '{0}'!", currentChar);
        }
        /// <summary>
        /// T is created with Activator and filled as a non-generic IList, each element converted to
        /// the type TypeUtil.GetTypeOfListValue reports for T.
        /// </summary>
        private T ParseCollection<T>() where T : new()
        {
            if (ParseNullOrUndefined())
                return default(T);

            if (Move('['))
            {
                System.Collections.IList instance = Activator.CreateInstance<T>() as System.Collections.IList;
                Type instanceListValueType = TypeUtil.GetTypeOfListValue(typeof(T));
                while (true)
                {
                    if (IsNextChar(']'))
                        break;

                    instance.Add(this.ParseValue(instanceListValueType));

                    if (IsNextChar(']'))
                        break;
                    else if (!Move(','))
                        throw SerializationException.Create("ParseList unexpected char encountered while parsing at position '{0}'!", reader.Position);
                }

                MoveClose(']');
                return (T)(Object)instance;
            }

            throw SerializationException.Create("Unexpected list char '{0}'!", currentChar);
        }
        /// <summary>
        /// Reads one object: null or undefined gives default, and '{' creates T and passes this
        /// parser to its Deserialize unless the object is empty. Any other first character gives
        /// default without throwing and stays pending. The closing '}' must follow whatever
        /// Deserialize leaves, so a property it leaves unread makes MoveClose throw.
        /// </summary>
        private TSerializable Parse<TSerializable>() where TSerializable : ISerializable, new()
        {
            if (ParseNullOrUndefined())
                return default(TSerializable);

            if (Move('{'))
            {
                TSerializable instance = Activator.CreateInstance<TSerializable>();
                if (!IsNextChar('}'))
                    instance.Deserialize(this);

                MoveClose('}');
                return instance;
            }
            else
                return default(TSerializable);
        }
        /// <summary>
        /// Copies the raw JSON text of the next value into an Unknown without interpreting it. The
        /// first character chooses how far to read, and null or undefined gives Unknown.Empty.
        /// </summary>
        private Unknown ParseUnknown()
        {
            // Characters that end a bare value, such as a number, in the default case.
            Char[] stopper = new Char[] { '}', ']', ',', ' ' };

            if (ParseNullOrUndefined())
                return Unknown.Empty;

            Char next = PeekNext();
            switch (next)
            {
                // Only a lowercase 't' or 'f' leads here; other bare words, such as True, are
                // copied raw by the default case.
                case 't':
                    {
                        if (!MatchValue("true"))
                            throw SerializationException.Create("Error parsing boolean value.");

                        return new Unknown("true");
                    }
                case 'f':
                    {
                        if (!MatchValue("false"))
                            throw SerializationException.Create("Error parsing boolean value.");

                        return new Unknown("false");
                    }
                // Copies a string with both quotes and with escapes as written. The character
                // after a backslash is appended without being examined, so "a\"b" stays one value
                // of six characters, quotes included. Characters below ' ' are dropped.
                case '\"':
                    {
                        Boolean first = false, end = false;
                        while (!end && MoveNext())
                        {
                            switch (currentChar)
                            {
                                case '\\':
                                    buffer.Append('\\');
                                    if (!MoveNext())
                                        break;

                                    buffer.Append(currentChar);
                                    break;
                                case '\"':
                                    buffer.Append(currentChar);
                                    // The opening quote sets first; the next unescaped quote ends
                                    // the value.
                                    if (!first)
                                        first = true;
                                    else
                                        end = true;
                                    break;
                                default:
                                    {
                                        if (currentChar >= ' ')
                                            buffer.Append(currentChar);

                                        break;
                                    }
                            }
                        }

                        if (!end)
                            throw SerializationException.Create("Unterminated value '" + buffer.ToString() + "' in parse unknown at the position " + Position + "!");

                        MoveClose(currentChar);
                        return buffer.ToUnknown(true);
                    }
                case '[':
                case '{':
                    {
                        // Depth counts only brackets of the opening kind, and strings are copied
                        // in their own loop, so brackets inside them are not counted. For
                        // {"a":[1,{"b":2}]} the braces count 1, 2, 1, 0 and reading stops after
                        // the last '}'; the '[' and ']' are copied but not counted.
                        Boolean isBrace = next == '{';
                        Int32 brackets = 0;
                        while (MoveNext())
                        {
                            switch (currentChar)
                            {
                                case '[':
                                case '{':
                                    buffer.Append(currentChar);
                                    if (isBrace && currentChar == '{')
                                        brackets++;
                                    else if (!isBrace && currentChar == '[')
                                        brackets++;
                                    break;
                                case ']':
                                case '}':
                                    buffer.Append(currentChar);
                                    if (isBrace && currentChar == '}')
                                        brackets--;
                                    else if (!isBrace && currentChar == ']')
                                        brackets--;
                                    break;
                                // A string inside the structure keeps every character, control
                                // characters included, unlike the top-level string case.
                                case '\"':
                                    {
                                        buffer.Append(currentChar);
                                        Boolean end = false;
                                        while (!end && MoveNext())
                                        {
                                            switch (currentChar)
                                            {
                                                case '\\':
                                                    {
                                                        buffer.Append('\\');
                                                        if (!MoveNext())
                                                            break;

                                                        buffer.Append(currentChar);
                                                        break;
                                                    }
                                                case '\"':
                                                    {
                                                        buffer.Append(currentChar);
                                                        end = true;
                                                        break;
                                                    }
                                                default:
                                                    {
                                                        buffer.Append(currentChar);
                                                        break;
                                                    }
                                            }
                                        }

                                        if (!end)
                                            throw SerializationException.Create("Unterminated value '" + buffer.ToString() + "' in parse unknown at the position " + Position + "!");

                                        break;
                                    }
                                default:
                                    {
                                        buffer.Append(currentChar);
                                        break;
                                    }
                            }

                            // The opening character raises depth to 1, so zero is reached only
                            // once its matching closer has been read.
                            if (brackets == 0)
                                break;
                        }

                        MoveClose(currentChar);
                        return buffer.ToUnknown(true);
                    }
                default:
                    {
                        // A bare value runs until the next character is a stopper or the input
                        // ends. For 12.5} the text 12.5 is kept and '}' is left unread.
                        while (true)
                        {
                            next = this.PeekNext();
                            if (Array.IndexOf(stopper, next) != -1)
                                break;

                            if (!MoveNext())
                                break;

                            buffer.Append(currentChar);
                        }

                        MoveClose(currentChar);
                        return buffer.ToUnknown(true);
                    }
            }
        }
        /// <summary>
        /// Reads a quoted string and decodes its escapes. With property true it also requires the
        /// ':' after the closing quote, and it returns null when the next character is not a quote;
        /// ParseProperty and ReadProperty read names this way. With property false a missing quote
        /// throws. Null or undefined gives null in both modes.
        /// </summary>
        private String ParseString(Boolean property)
        {
            if (ParseNullOrUndefined())
                return null;

            if (Move('\"'))
            {
                Boolean end = false;
                while (!end && MoveNext())
                {
                    switch (currentChar)
                    {
                        case '\\':
                            {
                                if (!MoveNext())
                                    throw SerializationException.Create("Parse string unexpected delimiter (acceptable is '\\\\') at position '{0}'!", this.reader.Position);

                                switch (currentChar)
                                {
                                    case 'b':
                                        buffer.Append('\b');
                                        break;
                                    case 't':
                                        buffer.Append('\t');
                                        break;
                                    case 'n':
                                        buffer.Append('\n');
                                        break;
                                    case 'f':
                                        buffer.Append('\f');
                                        break;
                                    case 'r':
                                        buffer.Append('\r');
                                        break;
                                    case '\"':
                                        buffer.Append('\"');
                                        break;
                                    case '/':
                                        buffer.Append('/');
                                        break;
                                    case '\\':
                                        buffer.Append('\\');
                                        break;
                                    case 'u':
                                        String sHex = String.Empty;
                                        Int32 i = 0;
                                        while (MoveNext())
                                        {
                                            sHex += currentChar;
                                            if (i++ == 3)
                                                break;
                                        }

                                        Char hex = (Char)UInt16.Parse(sHex, NumberStyles.HexNumber);

                                        if (hex >= ' ')
                                            buffer.Append((Char)UInt16.Parse(sHex, NumberStyles.HexNumber));
                                        break;
                                    // An unknown escape keeps the escaped character itself, so \q
                                    // gives q; a control character there is dropped.
                                    default:
                                        {
                                            if (currentChar >= ' ')
                                                buffer.Append(currentChar);
                                        }
                                        break;
                                }
                                break;
                            }
                        case '\"':
                            end = true;
                            break;
                        default:
                            {
                                // Raw characters below ' ', such as an unescaped newline, are
                                // dropped.
                                if (currentChar >= ' ')
                                    buffer.Append(currentChar);

                                break;
                            }
                    }
                }
                if (!end)
                    throw SerializationException.Create("Parse string unexpected end delimiter (acceptable is '\"') at position '{0}'!", this.reader.Position);
            }
            else if (property)
                return null;
            else
                throw SerializationException.Create("Parse string unexpected start delimiter (acceptable is '\"') at position '{0}'!", this.reader.Position);

            // The closing quote is still pending after the loop and is accepted here.
            MoveClose('\"');
            if (property)
            {
                if (!Move(':'))
                    throw SerializationException.Create("Unterminated property string '" + buffer.ToString() + "' (acceptable is ':') in position '" + reader.Position + "'!");
            }

            return buffer.ToString(true);
        }
        /// <summary>
        /// Collects the characters of a number without checking them, stopping when IsNextChar sees
        /// one of the listed delimiters or the input ends. The caller's Convert call does the
        /// parsing and throws FormatException on text such as 12a. For -12.5} the text -12.5 is
        /// returned and '}' stays unread.
        /// </summary>
        private String ParseNumber()
        {
            while (!IsNextChar('\"', ',', ' ', ']', '}'))
            {
                if (!this.MoveNext())
                    break;

                this.buffer.Append(currentChar);
            }

            // Nothing is left pending, so the next Move reads past the number.
            ClearCurrentChar();
            return this.buffer.ToString(true);
        }
        /// <summary>
        /// The next character chooses the word: a lowercase 't' means "true", and anything else
        /// must spell "false". MatchValue compares lowercased input, and text that does not match
        /// throws.
        /// </summary>
        private Boolean ParseBoolean()
        {
            Boolean value = IsNextChar('t');
            if (!MatchValue(value ? "true" : "false"))
                throw SerializationException.Create("Error parsing boolean value.");

            return value;
        }
        /// <summary>
        /// Consumes null or undefined, in any letter case, and reports whether it did; any other
        /// value is left unread. A word that starts with n or u but is neither throws instead of
        /// returning false.
        /// </summary>
        private Boolean ParseNullOrUndefined()
        {
            this.RemoveEmptyChars(true);
            Char next = this.PeekNext();

            switch (next)
            {
                case 'n':
                case 'N':
                    {
                        if (!MatchValue("null"))
                            throw SerializationException.Create("Error parsing null value.");

                        return true;
                    }
                case 'u':
                case 'U':
                    {
                        if (!MatchValue("undefined"))
                            throw SerializationException.Create("Error parsing undefined value.");

                        return true;
                    }
                default:
                    return false;
            }
        }
    }
}
