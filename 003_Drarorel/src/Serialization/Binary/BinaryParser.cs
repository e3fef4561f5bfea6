/*
 * Reads values back from a binary layout in which a value begins with a one-byte FieldTypeCode, is
 * optionally followed by an Int32 count, and then carries its payload through a BinaryReader.
 * Input comes either from an owned MemoryStream that the Deserialize overloads fill, or from a
 * caller's stream passed to the second constructor, in which case the owned buffer stays null. The
 * typed Read methods check the code byte and then read a fixed-size payload. The collection
 * readers take a code byte, where zero means null, then a checked count and that many elements
 * through the two Parse dispatchers. Parse(Type) chooses a reader from the expected .NET type,
 * while Parse(FieldTypeCode) chooses one from a peeked code for self-describing CustomTable and
 * CustomList contents.
 */
#region Using Directives

using System;
using System.IO;
using System.Collections.Generic;

using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Utilities;

#endregion

namespace Drarorel.Serialization.Binary
{
    public class BinaryParser : Parser
    {
        #region Fields

        /// <summary>
        /// Owned read buffer that Deserialize fills; it is null when the parser wraps a caller's
        /// stream or after Free, which is why Capacity, Position, Reset and
        /// Deserialize(BinaryStream) test it for null.
        /// </summary>
        protected MemoryStream stream;
        /// <summary>
        /// Reader for all payloads, over either the owned buffer or the caller's stream; PeekCode
        /// moves its BaseStream back by one byte, so the source must support seeking.
        /// </summary>
        protected BinaryReader reader;

        #endregion

        #region Constructors

        /// <summary>
        /// The 4096-byte buffer and the reader are created before Reset, because Reset only
        /// truncates the buffer when it already exists.
        /// </summary>
        public BinaryParser() : base(ContentFormat.Binary) {
            this.stream = new MemoryStream(4096);
            this.reader = new BinaryReader(stream);
            this.Reset();
        }

        /// <summary>
        /// Reset runs while the buffer is still null, so it only clears Version and Parameters.
        /// Version is assigned afterwards because Reset sets it to 0. The caller keeps ownership of
        /// stream, since Free skips its cleanup when the buffer is null.
        /// </summary>
        public BinaryParser(Stream stream, int version)
            : base(ContentFormat.Binary)
        {
            this.Reset();
            this.stream = null;
            this.reader = new BinaryReader(stream);
            this.Version = version;
        }

        #endregion

        #region Properties & Indexer
        
        #region Capacity [virtual override]
        
        /// <summary>
        /// Reports the owned buffer's capacity, or 0 when reading a caller's stream; setting it is
        /// not supported.
        /// </summary>
        public override int Capacity
        {
            get { return stream != null ? (int)stream.Capacity : 0; }	set { throw ExceptionUtil.CreateNotSupported(this); }
        }

        #endregion

        #region Position [virtual override]
        
        /// <summary>
        /// Gives the read position within the owned buffer, or -1 when reading a caller's stream,
        /// so error details carrying POS show -1 in that mode.
        /// </summary>
        public override long Position
        {
            get { return stream == null ? -1 : stream.Position; }
        }

        #endregion

        #endregion

        #region Methods

        #region Reset [virtual override]
        /// <summary>
        /// Clears version and parameters and empties the buffer so the next Deserialize starts
        /// writing at position 0; MemoryStream.SetLength(0) keeps the allocated capacity.
        /// </summary>
        public override void Reset() {
            Version = 0;
            Parameters.Clear();

            if (stream != null) {
                this.stream.SetLength(0);
                this.stream.Position = 0;
            }
        }

        #endregion

        #region Free [virtual override]
        /// <summary>
        /// Disposes the owned buffer, closes the reader and drops both references. It does nothing
        /// when there is no owned buffer, which leaves a caller's stream open.
        /// </summary>
        public override void Free() {
            if (stream != null) {
                stream.Dispose();
                stream = null;
                reader.Close(); reader = null;
            }
        } 
        #endregion

        #region Deserialize [virtual override]
        /// <summary>
        /// Copies only the unread part of value, from Position32 to Length32, out of its backing
        /// buffer. For example, Length32 120 and Position32 20 copy 100 bytes starting at offset
        /// 20. A count of zero or less passes an empty array, which leaves the buffer empty.
        /// Without an owned buffer the call returns at once and Version is not changed.
        /// </summary>
        public override void Deserialize(int version, BinaryStream value, CustomTable parameters = null) {
            if (stream == null) return;
            int count = (int)(value.Length32 - value.Position32);
            if (count <= 0) { Deserialize(version, new byte[0], parameters); return; }
            Deserialize(version, value.GetBuffer(), parameters, (int)value.Position32, count);
        } 
        #endregion

        #region Deserialize [virtual override]
        /// <summary>
        /// Replaces the buffer contents with a slice of bytes and rewinds to 0 so that reads start
        /// at its first byte. A count of 0 means the rest of the array: with 10 bytes and offset 4
        /// it writes 6. A null array returns before Version or the parameters change.
        /// </summary>
        public override void Deserialize(int version, byte[] bytes, CustomTable parameters = null, int offset = 0, int count = 0) {
            if (bytes == null) return;
            Version = version;
            this.parameters.AddRange(parameters, false);
            stream.SetLength(0);
            stream.Write(bytes, offset, count > 0 ? count : bytes.Length - offset);
            stream.Position = 0;
        } 
        #endregion

        #region Deserialize [virtual override]
        /// <summary>
        /// Text input is not supported by the binary format.
        /// </summary>
        public override void Deserialize(int version, string value, CustomTable parameters = null) {
            throw new NotSupportedException();
        } 
        #endregion

        #region To<T> [virtual override]
        /// <summary>
        /// Deserialize buffer to id and properties as array;
        /// </summary>
        /// <param name="types">Array of param types.</param>
        /// <returns>Return array of params with deserialized values,</returns>
        public override object[] To(Type[] types) {
            // Reads one array-coded record positionally into types; ReadArray decides how counts
            // and skipped types are handled.
            return ReadArray(null, types);
        }
        #endregion

        #region To<T> [virtual]
        /// <summary>
        /// Deserialize buffer to id and properties as array;
        /// </summary>
        /// <returns>Return array of params with deserialized values,</returns>
        public override T To<T>() {
            // CustomTable and CustomList are handled first by their own readers.
            // ISerializableCollection types are read as a code byte, a count and that many
            // elements of the list's element type. Every other T goes through Read<T>. For a
            // reference type default(T) is null, so a new instance is made by its parameterless
            // constructor and filled through IList.
            if (typeof(T) == typeof(CustomTable))
                return (T)(object)ReadTable(null);
            if (typeof(T) == typeof(CustomList))
                return (T)(object)ReadCustomList(null);

            if (TypeUtil.IsSubclass(typeof(T), typeof(ISerializableCollection), true)) {
                // A zero code byte means a null collection and yields default(T) without reading a
                // count.
                if ((byte)ParseCode() != 0) {
                    int count = ParseSize();
                    var type = TypeUtil.GetTypeOfListValue(typeof(T));
                    var list = (default(T) != null ? default(T) : Activator.CreateInstance<T>()) as System.Collections.IList;
                    for (int i = 0; i < count; i++)
                        list.Add(Parse(type));
                    return (T)(object)list;
                }

                return default(T);
            }

            return Read<T>(null); 
        } 
        #endregion
        #region ToList<T> [virtual override]
        /// <summary>
        /// Read array of serializable objects.
        /// </summary>
        /// <typeparam name="T">Any serializable objects</typeparam>
        /// <returns>Collection of deserialized objects.</returns>
        public override Collection<T> ToList<T>() {
            // Reads a code byte, a count and that many T elements into a new collection; the
            // result is null when the code byte is zero.
            return ReadCollection<T>(null);
        }
        #endregion

        #region ReadArray [virtual override]
        /// <summary>
        /// Reads a positional record: one code byte, a count, then one value per entry of types,
        /// each with its own code. With no types the result is null and only the code byte is
        /// consumed; a zero code gives an all-null array of types.Length. Only Math.Min(count,
        /// types.Length) slots are read: with 3 types and a count of 5 the last two values stay
        /// unread in the stream, and with a count of 2 the third slot stays null.
        /// </summary>
        public override object[] ReadArray(string name, params System.Type[] types) {
            object[] list = !CollectionUtil.IsNullOrEmpty(types) ? new object[types.Length] : null;

            if ((byte)ParseCode() != 0) {
                if (types == null || types.Length == 0 || list == null)
                    return list;

                int count = ParseSize();
                for (int i = 0; i < Math.Min(count, list.Length); i++) {
                    // Null entries and CompletionHandler<T> types are skipped without consuming
                    // bytes. These positions are therefore expected not to be present in the
                    // stream.
                    if (types[i] == null || (types[i].IsGenericType && types[i].GetGenericTypeDefinition() == typeof(Runtime.Services.CompletionHandler<>))) continue;

                    // A parse failure is rethrown with the slot index, its expected type, the
                    // version and the position so the bad field can be found.
                    try {
                        list[i] = Parse(types[i]);
                    }
                    catch (Exception ex) {
                        throw ExceptionUtil.Create(ex, new Item("PARAM_INDEX", i), new Item("PARAM_TYPE", types[i]), new Item("VERSION", Version), new Item("POS", Position));
                    }
                }
            }

            return list;
        }
        #endregion

        #region ReadCollection<T> [virtual override]
        /// <summary>
        /// The name-only readers call the overloads below with no target instance, so they always
        /// build a new collection.
        /// </summary>
        public override Collection<T> ReadCollection<T>(string name) {
            return this.ReadCollection<T>(name, null);
        }
        #endregion
        #region ReadCollectionInt64 [virtual override]
        public override Collection<long> ReadCollectionInt64(string name) {
            return ReadCollectionInt64(name, null);
        }
        #endregion
        #region ReadCollectionInt32 [virtual override]
        public override Collection<int> ReadCollectionInt32(string name) {
            return ReadCollectionInt32(name, null);
        }
        #endregion
        #region ReadCollectionInt16 [virtual override]
        public override Collection<short> ReadCollectionInt16(string name) {
            return ReadCollectionInt16(name, null);
        }
        #endregion
        #region ReadCollectionDouble [virtual override]
        public override Collection<double> ReadCollectionDouble(string name) {
            return ReadCollectionDouble(name, null);
        }

        #endregion
        #region ReadCollectionString [virtual override]
        public override Collection<string> ReadCollectionString(string name) {
            return ReadCollectionString(name, null);
        }
        #endregion
        #region ReadCollectionString [virtual override]
        /// <summary>
        /// A zero code byte gives null. Otherwise an Int32 count checked by ParseSize follows, then
        /// that many values, each read by ReadString, so StringNull entries become null items. A
        /// supplied instance is added to, not cleared.
        /// </summary>
        public override Collection<string> ReadCollectionString(string name, Collection<string> instance) {
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                var list = instance ?? new Collection<string>(count);
                var type = typeof(string);

                for (int i = 0; i < count; i++)
                    list.Add((string)Parse(type));
                return list;
            }

            return null;
        }
        #endregion
        #region ReadArrayString [virtual override]
        /// <summary>
        /// Null stays null; otherwise the collection is copied into an array.
        /// </summary>
        public override string[] ReadArrayString(string name) {
            var list = ReadCollectionString(name, null);
            return list != null ? list.ToArray() : null;
        }
        #endregion

        #region ReadCollection<T> [virtual override]
        /// <summary>
        /// Each element is read by Parse(typeof(T)), so T selects the reader. A zero code byte
        /// returns null and leaves any supplied instance untouched.
        /// </summary>
        public override Collection<T> ReadCollection<T>(string name, Collection<T> instance) {
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                var list = instance ?? new Collection<T>(count);
                var type = typeof(T);

                for (int i = 0; i < count; i++)
                    list.Add((T)Parse(type));
                return list;
            }

            return null;
        }
        #endregion
        #region ReadCollectionInt64 [virtual override]
        /// <summary>
        /// Each element carries its own Int64 code byte and an eight-byte payload, so a count of 3
        /// consumes 1 + 4 + 3 × 9 = 32 bytes.
        /// </summary>
        public override Collection<long> ReadCollectionInt64(string name, Collection<long> instance) {
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                var list = instance ?? new Collection<long>(count);
                var type = typeof(long);

                for (int i = 0; i < count; i++)
                    list.Add((long)Parse(type));
                return list;
            }

            return null;
        }
        #endregion
        #region ReadCollectionInt32 [virtual override]
        /// <summary>
        /// Each Int32 element takes five bytes: a code byte and four payload bytes.
        /// </summary>
        public override Collection<int> ReadCollectionInt32(string name, Collection<int> instance) {
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                var list = instance ?? new Collection<int>(count);
                var type = typeof(int);

                for (int i = 0; i < count; i++)
                    list.Add((int)Parse(type));
                return list;
            }

            return null;
        }
        #endregion
        #region ReadCollectionInt16 [virtual override]
        /// <summary>
        /// Each Int16 element takes a code byte and two payload bytes.
        /// </summary>
        public override Collection<short> ReadCollectionInt16(string name, Collection<short> instance) {
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                var list = instance ?? new Collection<short>(count);
                var type = typeof(short);

                for (int i = 0; i < count; i++)
                    list.Add((short)Parse(type));
                return list;
            }

            return null;
        }
        #endregion
        #region ReadCollectionDouble [virtual override]
        /// <summary>
        /// Each double element takes a code byte and an eight-byte payload.
        /// </summary>
        public override Collection<double> ReadCollectionDouble(string name, Collection<double> instance) {
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                var list = instance ?? new Collection<double>(count);
                var type = typeof(double);

                for (int i = 0; i < count; i++)
                    list.Add((double)Parse(type));
                return list;
            }

            return null;
        }
        #endregion

        #region ReadTable [virtual override]
        /// <summary>
        /// After the code byte and the count, the table's Deserialize is called with this parser,
        /// and then count name/value pairs are read. Each name is read as a string without
        /// interning. Each value is read by the code peeked in front of it, so values may mix
        /// types. A zero code byte returns null and leaves instance untouched.
        /// </summary>
        public override CustomTable ReadTable(string name, CustomTable instance = null) {
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                var dict = instance ?? new CustomTable(count);
                dict.Deserialize(this);

                for (int i = 0; i < count; i++) {
                    name = ReadString(null, false);
                    dict.Add(name, Parse(PeekCode()));
                }

                return dict;
            }

            return null;
        }
        #endregion

        #region ReadCustomList [virtual override]
        /// <summary>
        /// Elements describe themselves: each one's type comes from its peeked code byte. Any
        /// failure is rethrown with the index of the element being read. A zero code byte returns
        /// null even when instance is supplied.
        /// </summary>
        public override CustomList ReadCustomList(string name, CustomList instance = null) {
            CustomList list = null;
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                list = instance ?? new CustomList(count);
                int index = 0;

                try {
                    for (index = 0; index < count; index++) {
                        var code = PeekCode();
                        list.Add(Parse(code));
                    }
                }
                catch (Exception ex) {
                    throw ExceptionUtil.Create(ex, new Item("PARAM_INDEX", index));
                }
            }

            return list;
        }
        #endregion
        #region ReadTable [virtual override]
        /// <summary>
        /// Keys and values alternate, key first, and each is read by its static type. A new
        /// dictionary compares string keys with OrdinalIgnoreCase, so "Id" and "ID" collide and Add
        /// throws on the second; other key types use the default comparer. The capacity is at least
        /// 1, even for an empty table.
        /// </summary>
        public override Dictionary<TKey, TValue> ReadTable<TKey, TValue>(string name, Dictionary<TKey, TValue> instance = null) {
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                var keytype = typeof(TKey);
                var valuetype = typeof(TValue);
                // The cast yields null for non-string keys, and a null comparer selects the
                // default one.
                var dict = instance ?? new Dictionary<TKey, TValue>(Math.Max(1, count), (keytype != typeof(string) ? null : StringComparer.OrdinalIgnoreCase) as IEqualityComparer<TKey>);

                for (int i = 0; i < count; i++)
                    dict.Add((TKey)Parse(keytype), (TValue)Parse(valuetype));

                return dict;
            }

            return null;
        }
        #endregion
        #region ReadSyncTable [virtual override]
        /// <summary>
        /// Uses the same layout and key-comparer choice as the Dictionary reader, but builds a
        /// SyncTable.
        /// </summary>
        public override SyncTable<TKey, TValue> ReadSyncTable<TKey, TValue>(string name, SyncTable<TKey, TValue> instance = null) {
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                var keytype = typeof(TKey);
                var valuetype = typeof(TValue);
                var dict = instance ?? new SyncTable<TKey, TValue>(Math.Max(1, count), (keytype != typeof(string) ? null : StringComparer.OrdinalIgnoreCase) as IEqualityComparer<TKey>);

                for (int i = 0; i < count; i++)
                    dict.Add((TKey)Parse(keytype), (TValue)Parse(valuetype));

                return dict;
            }

            return null;
        }
        #endregion
        #region ReadSet [virtual override]
        /// <summary>
        /// Values go into a new HashSet, so duplicates in the stream collapse: 3 serialized values
        /// with two of them equal give a set of 2.
        /// </summary>
        public override HashSet<TValue> ReadSet<TValue>(string name) {
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                var valuetype = typeof(TValue);
                var dict = new HashSet<TValue>();

                for (int i = 0; i < count; i++)
                    dict.Add((TValue)Parse(valuetype));

                return dict;
            }

            return null;
        }
        #endregion

        #region ReadArray [virtual override]
        /// <summary>
        /// Fills a fixed-size array of count elements, which is why no target instance is accepted.
        /// </summary>
        public override T[] ReadArray<T>(string name) {
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                var list = new T[count];
                var type = typeof(T);

                for (int i = 0; i < count; i++)
                    list[i] = (T)Parse(type);
                return list;
            }

            return null;
        }
        #endregion
        #region ReadArrayInt64 [virtual override]
        /// <summary>
        /// Same layout as ReadCollectionInt64, but the result is a long array.
        /// </summary>
        public override long[] ReadArrayInt64(string name) {
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                var list = new long[count];
                var type = typeof(long);

                for (int i = 0; i < count; i++)
                    list[i] = (long)Parse(type);
                return list;
            }

            return null;
        }
        #endregion
        #region ReadArrayInt32 [virtual override]
        /// <summary>
        /// Same layout as ReadCollectionInt32, but the result is an int array.
        /// </summary>
        public override int[] ReadArrayInt32(string name) {
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                var list = new int[count];
                var type = typeof(int);

                for (int i = 0; i < count; i++)
                    list[i] = (int)Parse(type);
                return list;
            }

            return null;
        }
        #endregion
        #region ReadArrayInt16 [virtual override]
        /// <summary>
        /// Same layout as ReadCollectionInt16, but the result is a short array.
        /// </summary>
        public override short[] ReadArrayInt16(string name) {
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                var list = new short[count];
                var type = typeof(short);

                for (int i = 0; i < count; i++)
                    list[i] = (short)Parse(type);
                return list;
            }

            return null;
        }
        #endregion
        #region ReadArrayDouble [virtual override]
        /// <summary>
        /// Same layout as ReadCollectionDouble, but the result is a double array.
        /// </summary>
        public override double[] ReadArrayDouble(string name) {
            if ((byte)ParseCode() != 0) {
                int count = ParseSize();
                var list = new double[count];
                var type = typeof(double);

                for (int i = 0; i < count; i++)
                    list[i] = (double)Parse(type);
                return list;
            }

            return null;
        }

        #endregion

        #region Read<T> [virtual override]
        /// <summary>
        /// The code byte is peeked rather than consumed because ReadTable, ReadCustomList and the
        /// collection branch each read it themselves. A zero code is consumed and default is
        /// returned. For a reference type the instance comes from the parameterless constructor,
        /// since default is null.
        /// </summary>
        public override TSerializable Read<TSerializable>(string name) {
            if ((byte)PeekCode() != 0) {
                var instance = (default(TSerializable) != null ? default(TSerializable) : Activator.CreateInstance<TSerializable>());
                if (instance is CustomTable) {
                    return (TSerializable)(object)ReadTable(name, (default(TSerializable) != null ? default(TSerializable) : Activator.CreateInstance<TSerializable>()) as CustomTable);
                }

                if (instance is CustomList) {
                    return (TSerializable)(object)ReadCustomList(name);
                }

                if (instance is ISerializableCollection) {
                    if ((byte)ParseCode() != 0) {
                        int count = ParseSize();
                        var type = TypeUtil.GetTypeOfListValue(typeof(TSerializable));
                        var list = (default(TSerializable) != null ? default(TSerializable) : Activator.CreateInstance<TSerializable>()) as System.Collections.IList;
                        for (int i = 0; i < count; i++)
                            list.Add(Parse(type));
                        return (TSerializable)(object)list;
                    }

                    return default(TSerializable);
                }

                // The code byte must be consumed before Deserialize so the instance starts reading
                // at its first field.
                ParseCode();

                instance.Deserialize(this);
                return instance;
            }

            ParseCode();
            return default(TSerializable);
        }
        #endregion

        #region ReadIdentifier [virtual override]
        /// <summary>
        /// A zero code gives an Identifier holding UndefinedNumber instead of null. The Identifier
        /// code is followed by a length-prefixed string that Identifier.Parse converts. Any other
        /// code throws with the expected code, the actual code and the position.
        /// </summary>
        public override Identifier ReadIdentifier(string name) {
            FieldTypeCode code = ParseCode();
            if ((byte)code == 0) return new Identifier(Identifier.UndefinedNumber);
            if (code == FieldTypeCode.Identifier) return Identifier.Parse(reader.ReadString(), true);
            throw SerializationException.Create("Read FieldTypeCode!", new Item("NAME", name), new Item("CODE", FieldTypeCode.Identifier), new Item("READ_CODE", code), new Item("VERSION", Version), new Item("POS", Position));
        }
        #endregion
        #region ReadUnknown [virtual override]
        /// <summary>
        /// A zero code gives Unknown.Empty; otherwise the payload is a length-prefixed string
        /// wrapped in an Unknown.
        /// </summary>
        public override Unknown ReadUnknown(string name) {
            FieldTypeCode code = ParseCode();
            if ((byte)code == 0) return Unknown.Empty;
            if (code == FieldTypeCode.Unknown) return new Unknown(reader.ReadString());
            throw SerializationException.Create("Read FieldTypeCode!", new Item("NAME", name), new Item("CODE", FieldTypeCode.Unknown), new Item("READ_CODE", code), new Item("VERSION", Version), new Item("POS", Position));
        }
        #endregion
        #region ReadString [virtual override]
        /// <summary>
        /// StringNull and a zero byte both read as null. The String code is followed by a
        /// BinaryReader length-prefixed string, which is interned through StringUtil when intern is
        /// true.
        /// </summary>
        public override string ReadString(string name, bool intern = false) {
            var code = ParseCode();
            if (code == FieldTypeCode.StringNull || (byte)code == 0) return null;
            if (code == FieldTypeCode.String) return !intern ? reader.ReadString() : StringUtil.Intern(reader.ReadString());
            throw SerializationException.Create("Read FieldTypeCode!", new Item("NAME", name), new Item("CODE", FieldTypeCode.String), new Item("READ_CODE", code), new Item("VERSION", Version), new Item("POS", Position));
        }
        #endregion
        #region ReadDateTime [virtual override]
        /// <summary>
        /// The Int64 payload holds DateTime ticks. Kind is not stored, so the result has
        /// DateTimeKind.Unspecified.
        /// </summary>
        public override DateTime ReadDateTime(string name) {
            ParseProperty(name, FieldTypeCode.DateTime);
            return new DateTime(reader.ReadInt64());
        }
        #endregion
        #region ReadTimeSpan [virtual override]
        /// <summary>
        /// The Int64 payload holds the span's ticks.
        /// </summary>
        public override TimeSpan ReadTimeSpan(string name) {
            ParseProperty(name, FieldTypeCode.TimeSpan);
            return new TimeSpan(reader.ReadInt64());
        }
        #endregion
        #region ReadDouble [virtual override]
        /// <summary>
        /// Each fixed-size reader first requires its exact code through ParseProperty, which throws
        /// on a mismatch, and then reads the payload, here 8 bytes.
        /// </summary>
        public override double ReadDouble(string name) {
            ParseProperty(name, FieldTypeCode.Double);
            return reader.ReadDouble();
        }
        #endregion
        #region ReadSingle [virtual override]
        /// <summary>
        /// Reads a 4-byte float payload after the Single code.
        /// </summary>
        public override float ReadSingle(string name) {
            ParseProperty(name, FieldTypeCode.Single);
            return reader.ReadSingle();
        }
        #endregion
        #region ReadInt64 [virtual override]
        /// <summary>
        /// Reads an 8-byte payload after the Int64 code.
        /// </summary>
        public override long ReadInt64(string name) {
            ParseProperty(name, FieldTypeCode.Int64);
            return reader.ReadInt64();
        }
        #endregion
        #region ReadInt32 [virtual override]
        /// <summary>
        /// Reads a 4-byte payload after the Int32 code.
        /// </summary>
        public override int ReadInt32(string name) {
            ParseProperty(name, FieldTypeCode.Int32);
            return reader.ReadInt32();
        }
        #endregion
        #region ReadInt16 [virtual override]
        /// <summary>
        /// Reads a 2-byte payload after the Int16 code.
        /// </summary>
        public override short ReadInt16(string name) {
            ParseProperty(name, FieldTypeCode.Int16);
            return reader.ReadInt16();
        }
        #endregion
        #region ReadByte [virtual override]
        /// <summary>
        /// Reads a single payload byte after the Byte code.
        /// </summary>
        public override byte ReadByte(string name) {
            ParseProperty(name, FieldTypeCode.Byte);
            return reader.ReadByte();
        }
        #endregion
        #region ReadChar [virtual override]
        /// <summary>
        /// BinaryReader.ReadChar decodes one character in the reader's encoding, which may take
        /// more than one byte.
        /// </summary>
        public override char ReadChar(string name) {
            ParseProperty(name, FieldTypeCode.Char);
            return reader.ReadChar();
        }
        #endregion
        #region ReadBoolean [virtual override]
        /// <summary>
        /// Reads one payload byte, and any nonzero value counts as true.
        /// </summary>
        public override bool ReadBoolean(string name) {
            ParseProperty(name, FieldTypeCode.Boolean);
            return reader.ReadBoolean();
        } 
        #endregion
        #region ReadEnum [virtual override]
        /// <summary>
        /// Passes the same arguments on in the other order.
        /// </summary>
        public override object ReadEnum(System.Type enumType, string name) {
            return ReadEnum(name, enumType);
        }
        /// <summary>
        /// The Enum code is followed by a complete Byte field read by ReadByte, which is a second
        /// Byte code and one value byte. The underlying value therefore lies in 0–255 and is
        /// converted with Enum.ToObject. For example, the bytes Enum, Byte, 2 give the member whose
        /// value is 2.
        /// </summary>
        public object ReadEnum(string name, Type type) {
            ParseProperty(name, FieldTypeCode.Enum);
            return Enum.ToObject(type, ReadByte(name));
        }
        #endregion

        #region ReadBytes [virtual override]
        /// <summary>
        /// Null returns null. ByteArray is followed by a length checked by ParseSize and then that
        /// many bytes. For any other code, everything after the code byte up to the end of the
        /// stream is returned.
        /// </summary>
        public override byte[] ReadBytes(string name) {
            FieldTypeCode code = ParseCode();
            switch (code) {
                case FieldTypeCode.Null: return null;
                case FieldTypeCode.ByteArray:
                    int length = ParseSize();
                    return reader.ReadBytes(length);
                default:
                    return (byte[])reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
            }
        } 
        #endregion

        /// <summary>
        /// Consumes one code byte and compares it with the expected code. On a mismatch it either
        /// throws with the name, both codes and the version, or, when throwEx is false, steps back
        /// over the byte so it can be read again and returns false.
        /// </summary>
        private bool ParseProperty(string name, FieldTypeCode code, bool throwEx = true) {
            var c = ParseCode();
            if (code != c) {
                if (throwEx)
                    throw SerializationException.Create("Parse Property FieldTypeCode!", new Item("NAME", name), new Item("CODE", code), new Item("READ_CODE", c), new Item("VERSION", Version));
                else {
                    reader.BaseStream.Position -= 1;
                    return false;
                }
            }

            return true;
        }

        #region PeekCode

        /// <summary>
        /// Reads one byte and moves BaseStream back by one, so the position is unchanged; this
        /// needs a seekable stream.
        /// </summary>
        protected FieldTypeCode PeekCode() {
            var code = (FieldTypeCode)reader.ReadByte();
            reader.BaseStream.Position -= 1;
            return code;
        }

        #endregion

        #region ParseCode

        /// <summary>
        /// Consumes one byte; the readers treat 0 as null.
        /// </summary>
        protected FieldTypeCode ParseCode() {
            return (FieldTypeCode)reader.ReadByte();
        }

        #endregion

        #region ParseSize

        /// <summary>
        /// Reads an Int32 count and rejects a negative value or, on a seekable stream, a value
        /// above the bytes left. For example, length 100 at position 40 leaves 60, so a size of 70
        /// throws. This check runs before allocations such as new T[count].
        /// </summary>
        protected int ParseSize() {
            int size = reader.ReadInt32();
            var baseStream = reader.BaseStream;
            if (size < 0 || (baseStream.CanSeek && size > baseStream.Length - baseStream.Position))
                throw SerializationException.Create("Read size!", new Item("SIZE", size), new Item("VERSION", Version), new Item("POS", Position));
            return size;
        } 
        #endregion

        #region Parse -
        /// <summary>
        /// Chooses a reader from the expected type and returns the boxed value. For list, array and
        /// serializable types, a zero code byte falls through to the final null.
        /// </summary>
        protected object Parse(Type type, string name = null) {
            // Enums are tested first because Type.GetTypeCode would report their underlying
            // integer type.
            if (TypeUtil.IsEnum(type))
                return ReadEnum(name, type);

            else if (TypeUtil.IsConvertible(type)) {
                // Only these ten type codes are supported; others, such as Decimal or UInt32,
                // throw.
                System.TypeCode nType = Type.GetTypeCode(type);
                switch (nType) {
                    case System.TypeCode.String: return ReadString(name);
                    case System.TypeCode.Char: return ReadChar(name);
                    case System.TypeCode.Boolean: return ReadBoolean(name);
                    case System.TypeCode.Int16: return ReadInt16(name);
                    case System.TypeCode.Int32: return ReadInt32(name);
                    case System.TypeCode.Byte: return ReadByte(name);
                    case System.TypeCode.Int64: return ReadInt64(name);
                    case System.TypeCode.Single: return ReadSingle(name);
                    case System.TypeCode.Double: return ReadDouble(name);
                    case System.TypeCode.DateTime: return ReadDateTime(name);
                    default:
                        throw SerializationException.Create("Not supported convertible type!", new Item("TYPE", type != null ? type.FullName : "null"), new Item("CODE", nType));
                }
            }
            
            else {
                if (type == typeof(Identifier))
                    return ReadIdentifier(null);

                if (type == typeof(Unknown))
                    return ReadUnknown(null);

                // CustomList and CustomTable also accept an Unknown code, whose string payload is
                // parsed into the collection.
                if (type == typeof(CustomList))
                    return PeekCode() != FieldTypeCode.Unknown ? ReadCustomList(name) : CustomList.Parse(ReadUnknown(null));

                if (type == typeof(CustomTable))
                    return PeekCode() != FieldTypeCode.Unknown ? ReadTable(name, InstanceFactory.Create(type) as CustomTable) : CustomTable.Parse(ReadUnknown(null));

                // List subclasses are created through InstanceUtil and filled with elements of
                // their element type.
                if (TypeUtil.IsSubclass(type, typeof(System.Collections.Generic.List<>), true)) {
                    if ((byte)ParseCode() != 0) {
                        var list = InstanceUtil.Create<System.Collections.IList>(type);
                        var valueType = TypeUtil.GetTypeOfListValue(type);
                        int count = ParseSize();

                        for (int i = 0; i < count; i++)
                            list.Add(Parse(valueType));

                        return list;
                    }
                }

                else if (type == typeof(byte[])) {
                    // byte[] is matched before the general Array branch so it is read as one
                    // ByteArray field, not element by element.
                    return ReadBytes(null);
                }

                else if (TypeUtil.IsSubclass(type, typeof(Array), true)) {
                    // The array is allocated at the checked length and filled by index.
                    if ((byte)ParseCode() != 0) {
                        var valueType = TypeUtil.GetTypeOfListValue(type);
                        var length = ParseSize();
                        var array = Array.CreateInstance(valueType, length);
                        for (int i = 0; i < (int)length; i++)
                            array.SetValue(Parse(valueType), i);
                        return array;
                    }
                }

                else if (TypeUtil.IsSubclass(type, typeof(System.Collections.Generic.Dictionary<,>), true)) {
                    // Null gives null, and Unknown gives a CustomTable parsed from the string with
                    // ParseMode.All. Any other code byte is taken as a present dictionary followed
                    // by a count and alternating key and value fields.
                    switch (ParseCode()) {
                        case FieldTypeCode.Null: return null;

                        case FieldTypeCode.Unknown:
                            return CustomTable.Parse(reader.ReadString(), ParseMode.All);

                        default:
                            var dict = InstanceUtil.Create<System.Collections.IDictionary>(type)
                                as System.Collections.IDictionary;

                            var keyType = TypeUtil.GetTypeOfDictionaryKey(type);
                            var valueType = TypeUtil.GetTypeOfDictionaryValue(type);
                            int count = ParseSize();
                            for (int i = 0; i < count; i++) {
                                dict.Add(Parse(keyType), Parse(valueType));
                            }

                            return dict;
                    }
                }

                else if (TypeUtil.IsSerializable(type)) {
                    // After the code byte, a serializable type is created through InstanceUtil and
                    // reads itself through Deserialize.
                    if ((byte)ParseCode() != 0) {
                        var instance = InstanceUtil.Create<ISerializable>(type);
                        instance.Deserialize(this);
                        return instance;
                    }
                }

                else {
                    throw SerializationException.Create("Not supported convertible type!", new Item("TYPE", type != null ? type.FullName : "null"));
                }
            }

            return null;
        } 
        #endregion

        #region Parse -
        /// <summary>
        /// Serves self-describing content. The code has only been peeked, so each Read method
        /// consumes it again with its own check, while Null and StringNull are consumed here. The
        /// Array and Dictionary codes become a CustomList and a CustomTable, and any other code
        /// throws.
        /// </summary>
        protected object Parse(FieldTypeCode code, string name = null) {
            switch (code) {
                case FieldTypeCode.Null: ParseCode(); return null;
                // StringNull consumes its byte and reads as null.
                case FieldTypeCode.StringNull: ParseCode(); return null;
                case FieldTypeCode.Unknown: return ReadUnknown(name);
                case FieldTypeCode.Identifier: return ReadIdentifier(name);
                case FieldTypeCode.String: return ReadString(name);
                case FieldTypeCode.Char: return ReadChar(name);
                case FieldTypeCode.Boolean: return ReadBoolean(name);
                case FieldTypeCode.Int16: return ReadInt16(name);
                case FieldTypeCode.Int32: return ReadInt32(name);
                case FieldTypeCode.Byte: return ReadByte(name);
                case FieldTypeCode.Int64: return ReadInt64(name);
                case FieldTypeCode.Single: return ReadSingle(name);
                case FieldTypeCode.Double: return ReadDouble(name);
                case FieldTypeCode.DateTime: return ReadDateTime(name);
                case FieldTypeCode.Array: return ReadCustomList(name);
                case FieldTypeCode.Dictionary: return ReadTable(name);
                default:
                    throw SerializationException.Create("Not supported FielTypeCode!", new Item("CODE", code));
            }
        } 
        #endregion

        #region ToStream
        /// <summary>
        /// Returns a copy of the whole owned buffer regardless of Position. It needs that buffer,
        /// which is null after the Stream constructor or Free.
        /// </summary>
        public byte[] ToStream() {
            return stream.ToArray();
        } 
        #endregion

        #region ToString [override]
        /// <summary>
        /// A text form is not supported.
        /// </summary>
        public override string ToString() {
            throw ExceptionUtil.CreateNotSupported(this);
        } 
        #endregion

        #endregion
    }
}
