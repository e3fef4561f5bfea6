/*
 * Writes values in a compact binary form: each value starts with a one-byte FieldTypeCode,
 * followed for arrays, dictionaries and byte arrays by a 32-bit count, then the payload written by
 * BinaryWriter. Field names are accepted by every Write method but never written, so fields can
 * only be told apart by their order. Output goes either to an internal MemoryStream, exposed by
 * ToBytes and ToStream, or straight to a caller's stream, in which case those return nothing.
 * Nested values go through WriteValue or WriteValueT, which pick a typed Write overload from the
 * runtime type and recurse through lists, dictionaries and serializable objects.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;

using Drarorel.Collections;
using Drarorel.Utilities;

#pragma warning disable 1591
namespace Drarorel.Serialization.Binary
{
    /// <summary>
    /// Binary格式的序列化生成器。
    /// </summary>
    public class BinaryBuilder : Builder
    {
        /// <summary>
        /// Null when the builder writes to a caller's stream; Capacity, Reset, Free, ToBytes and
        /// ToStream all check it.
        /// </summary>
        protected MemoryStream stream;
        private BinaryWriter writer;
        /// <summary>
        /// 创建一个BinaryBuilder实例。
        /// </summary>
        public BinaryBuilder()
            : base(ContentFormat.Binary)
        {//初始化序列化资源
            // Starts with a 4096-byte buffer; MemoryStream grows it as needed.
            this.stream = new MemoryStream(1024 * 4);
            this.writer = new BinaryWriter(this.stream);
            this.Reset();
        }

        /// <summary>
        /// 创建一个BinaryBuilder实例
        /// </summary>
        /// <param name="stream">输出到指定的流。</param>
        /// <param name="version">协议版本号</param>
        public BinaryBuilder(Stream stream, int version)
            : base(ContentFormat.Binary)
        {
            // Runs while stream is still null, so only the version and parameters are reset and
            // the caller's stream is left where it is.
            this.Reset();
            this.stream = null;
            // Bytes go directly into the caller's stream, so ToBytes returns null and ToStream
            // writes nothing.
            this.writer = new BinaryWriter(stream);
            // Set after Reset because Reset zeroes Version.
            this.Version = version;
        }

        /// <summary>
        /// 获取或设置当前内存流的字节容量，只有在使用内存流输出流模式下才会起作用。
        /// </summary>
        public override int Capacity
        {
            // Capacity of the internal buffer, or 0 in stream mode.
            get { return stream == null ? 0 : this.stream.Capacity; }
            set { throw ExceptionUtil.CreateNotSupported(this); }
        }

        public override void Reset()
        {//Reset 变量
            this.Version = 0;
            this.Parameters.Clear();
            //复位内部流状态
            if (this.stream != null)
            {
                // Truncating and rewinding lets the builder and its grown buffer be reused for the
                // next message.
                this.stream.SetLength(0);
                this.stream.Position = 0;
            }
        }

        public override void Free()
        {
            this.Parameters = null;
            //释放内部持有的基础资源。
            if (this.stream != null)
            {
                // After Free both stream and writer are null, so this builder cannot write again;
                // in stream mode the writer and the caller's stream are left open.
                this.stream.Dispose();
                this.stream = null;
                this.writer.Close();
                this.writer = null;
            }
        }

        public override void Serialize(Int32 version, ISerializable value, CustomTable parameters = null)
        {
            this.Version = version;
            // Caller parameters are added to the builder's own before anything is written.
            this.parameters.AddRange(parameters, false);

            // Tables and lists go to their own overloads; everything else goes through
            // Write(ISerializable), which repeats these type checks.
            if (value is CustomTable)
            {
                Write(null, value as CustomTable);
            }
            else if (value is CustomList)
            {
                Write(null, value as CustomList);
            }
            else
            {
                Write(null, value);
            }
        }

        /// <summary>
        /// Returns the current instance content as bytes.
        /// </summary>
        public override Byte[] ToBytes()
        {
            // Copies the whole buffer regardless of Position.
            return stream == null ? null : this.stream.ToArray();
        }

        /// <summary>
        /// Writes the current instance content to the output stream.
        /// </summary>
        public override void ToStream(ref BinaryStream output)
        {
            if (this.stream != null)
            {
                // Rewinds first so the copy starts at byte 0 and covers the full length.
                this.stream.Position = 0;
                output.WriteFrom(this.stream, (Int32)this.stream.Length);
            }
        }

        public override String ToString()
        {
            // Binary output has no text form; ToBytes or ToStream give the result.
            throw new NotSupportedException();
        }

        #region write value
        public override void Write(String name, CustomTable value)
        {
            if (value == null)
            {
                WriteProperty(name, FieldTypeCode.Null);
            }
            else
            {
                // Layout: Dictionary code, entry count, the table's own Serialize output, then
                // each key and value; the count covers only the key/value pairs.
                WriteProperty(name, FieldTypeCode.Dictionary, value.Count);
                value.Serialize(this);

                foreach (KeyValuePair<String, Object> entry in value)
                {
                    WriteValue(entry.Key);
                    WriteValue(entry.Value);
                }
            }
        }

        public override void Write(String name, CustomList value)
        {
            // Lists share the array layout used for any ICollection.
            this.WriteArray(name, value);
        }

        public override void WriteArray(String name, ICollection value)
        {
            if (value == null)
            {
                WriteProperty(name, FieldTypeCode.Null);
                return;
            }

            var count = value.Count;
            // Array code and element count, then each element tagged by WriteValue; e.g. a list of
            // 1 and "a" gives Array, 2, Int32 1, String "a".
            WriteProperty(name, FieldTypeCode.Array, count);

            //写入数组元素
            foreach (object item in value)
            {
                this.WriteValue(item);
            }
        }

        public override void WriteCollectionString(String name, ReadOnlyCollection<String> value)
        {
            if (value == null)
            {
                WriteProperty(name, FieldTypeCode.Null);
                return;
            }

            var count = value.Count;
            WriteProperty(name, FieldTypeCode.Array, count);

            //写入数组元素
            for (var i = 0; i < count; i++)
            {
                // WriteValueT has no Enum, Unknown or Identifier branch, unlike WriteValue, so
                // such elements take its IConvertible or ISerializable paths.
                this.WriteValueT(value[i]);
            }
        }

        public override void WriteCollection<T>(String name, ReadOnlyCollection<T> value)
        {
            if (value == null)
            {
                WriteProperty(name, FieldTypeCode.Null);
                return;
            }

            var count = value.Count;
            WriteProperty(name, FieldTypeCode.Array, count);

            //写入数组元素
            for (var i = 0; i < count; i++)
            {
                this.WriteValueT(value[i]);
            }
        }

        public override void WriteCollectionInt16(String name, ReadOnlyCollection<Int16> value)
        {
            if (value == null)
            {
                WriteProperty(name, FieldTypeCode.Null);
                return;
            }

            var count = value.Count;
            WriteProperty(name, FieldTypeCode.Array, count);

            //写入数组元素
            for (var i = 0; i < count; i++)
            {
                // Each Int16 carries its own code byte, so every element takes three bytes.
                this.WriteValueT(value[i]);
            }
        }

        public override void WriteCollectionInt32(String name, ReadOnlyCollection<Int32> value)
        {
            if (value == null)
            {
                WriteProperty(name, FieldTypeCode.Null);
                return;
            }

            var count = value.Count;
            WriteProperty(name, FieldTypeCode.Array, count);

            //写入数组元素
            for (var i = 0; i < count; i++)
            {
                // Each element is a code byte plus four bytes, e.g. three values take 5 header
                // bytes and 15 element bytes, 20 in all.
                this.WriteValueT(value[i]);
            }
        }

        public override void WriteCollectionInt64(String name, ReadOnlyCollection<Int64> value)
        {
            if (value == null)
            {
                WriteProperty(name, FieldTypeCode.Null);
                return;
            }

            var count = value.Count;
            WriteProperty(name, FieldTypeCode.Array, count);

            //写入数组元素
            for (var i = 0; i < count; i++)
            {
                // Each element is one code byte and eight value bytes.
                this.WriteValueT(value[i]);
            }
        }

        public override void WriteTable(String name, IDictionary values)
        {
            if (values == null)
            {
                WriteProperty(name, FieldTypeCode.Null);
                return;
            }

            // Same layout as a CustomTable without the table's own Serialize part: count, then
            // alternating key and value.
            WriteProperty(name, FieldTypeCode.Dictionary, values.Count);
            //写入字典元素
            foreach (DictionaryEntry entry in values)
            {
                WriteValue(entry.Key);
                WriteValue(entry.Value);
            }
        }

        public override void Write<TKey, TValue>(String name, IDictionary<TKey, TValue> values)
        {
            if (values == null)
            {
                WriteProperty(name, FieldTypeCode.Null);
                return;
            }

            WriteProperty(name, FieldTypeCode.Dictionary, values.Count);
            //写入字典元素
            foreach (KeyValuePair<TKey, TValue> entry in values)
            {
                // Keys and values pass through WriteValue, so a type it rejects throws
                // SerializationException partway, after the count and earlier entries are already
                // written.
                WriteValue(entry.Key);
                WriteValue(entry.Value);
            }
        }

        public override void Write(String name, ISerializable value)
        {
            if (value == null)
            {
                WriteProperty(name, FieldTypeCode.Null);
            }
            else if (value is Unknown)
            {
                // The specific forms are tested first; only values matching none of them reach the
                // general Object path at the end.
                Write(name, (Unknown)value);
            }
            else if (value is CustomTable)
            {
                Write(name, value as CustomTable);
            }
            else if (value is CustomList)
            {
                WriteArray(name, value as CustomList);
            }
            else if (value is ISerializableCollection)
            {
                // Written as an array through its IList view; if the collection is not an IList
                // the as-cast gives null and Null is written.
                WriteArray(name, value as IList);
            }
            else
            {
                // Plain objects get an Object code with no length; the object's own Serialize
                // writes its fields straight after.
                WriteProperty(name, FieldTypeCode.Object);
                value.Serialize(this);
            }
        }

        public override void Write(String name, Identifier value)
        {
            if (value.IsNull)
            {
                WriteProperty(name, FieldTypeCode.Null);
            }
            else
            {
                WriteProperty(name, FieldTypeCode.Identifier);
                // The identifier goes as text, which BinaryWriter prefixes with a 7-bit-encoded
                // length.
                writer.Write(value.ToString());
            }
        }

        public override void Write(String name, Unknown value)
        {
            if (value.IsEmpty())
            {
                WriteProperty(name, FieldTypeCode.Null);
            }
            else
            {
                WriteProperty(name, FieldTypeCode.Unknown);
                // An empty Unknown is written as Null, so the reader sees Null rather than empty
                // text.
                writer.Write(value.ToString());
            }
        }

        public override void Write(String name, DateTime value)
        {
            WriteProperty(name, FieldTypeCode.DateTime);
            // Only Ticks is stored, in 8 bytes, so DateTime.Kind is not kept.
            this.writer.Write(value.Ticks);
        }

        public override void Write(String name, TimeSpan value)
        {
            WriteProperty(name, FieldTypeCode.TimeSpan);
            // TimeSpan, like DateTime, is stored as its Ticks in 8 bytes.
            this.writer.Write(value.Ticks);
        }

        public override void Write(String name, String value)
        {
            if (value == null)
            {
                // A null string gets StringNull, distinct from the general Null code, with no
                // payload.
                WriteProperty(name, FieldTypeCode.StringNull);
                return;
            }

            WriteProperty(name, FieldTypeCode.String);
            // BinaryWriter writes a length prefix then UTF-8 bytes, e.g. "ab" becomes 02 61 62
            // after the code byte.
            this.writer.Write(value);
        }

        public override void Write(String name, Double value)
        {
            WriteProperty(name, FieldTypeCode.Double);
            this.writer.Write(value);
        }

        public override void Write(String name, Single value)
        {
            WriteProperty(name, FieldTypeCode.Single);
            this.writer.Write(value);
        }

        public override void Write(String name, Int64 value)
        {
            WriteProperty(name, FieldTypeCode.Int64);
            // Fixed width, little-endian as BinaryWriter writes it: 8 bytes after the code.
            this.writer.Write(value);
        }

        public override void Write(String name, Int32 value)
        {
            WriteProperty(name, FieldTypeCode.Int32);
            this.writer.Write(value);
        }

        public override void Write(String name, Int16 value)
        {
            WriteProperty(name, FieldTypeCode.Int16);
            this.writer.Write(value);
        }

        public override void Write(String name, Byte value)
        {
            WriteProperty(name, FieldTypeCode.Byte);
            this.writer.Write(value);
        }

        public override void Write(String name, Char value)
        {
            WriteProperty(name, FieldTypeCode.Char);
            // BinaryWriter writes a Char in UTF-8, one to three bytes, not a fixed two.
            this.writer.Write(value);
        }

        public override void Write(String name, Boolean value)
        {
            WriteProperty(name, FieldTypeCode.Boolean);
            // One byte, 0 or 1.
            this.writer.Write(value);
        }

        public override void Write(String name, Enum value)
        {
            WriteProperty(name, FieldTypeCode.Enum);
            // The enum is reduced to a Byte and written through the Byte overload, giving Enum
            // code, Byte code, one byte; values above 255 keep only their low 8 bits, e.g. 300
            // becomes 44.
            this.Write(name, (Byte)((IConvertible)value).ToInt32(System.Globalization.CultureInfo.InvariantCulture));
        }

        public override void Write(String name, Byte[] value, Boolean isObject = false)
        {
            // Before version 39000, or whenever isObject is set, the bytes go under the Object
            // code with no length written.
            if (isObject || Version < 39000)
            {
                if (value == null)
                {
                    WriteProperty(name, FieldTypeCode.Null);
                    return;
                }
                WriteProperty(name, FieldTypeCode.Object);
                writer.Write(value);
            }
            else
            {
                if (value == null)
                {
                    // From 39000 a null array still carries a size of 0 after the Null code, four
                    // bytes more than the Null written elsewhere.
                    WriteProperty(name, FieldTypeCode.Null, 0);
                }
                else
                {
                    // E.g. 3 bytes give the ByteArray code, 3 as Int32, then the 3 bytes: 8 bytes
                    // in all.
                    WriteProperty(name, FieldTypeCode.ByteArray, value.Length);
                    writer.Write(value);
                }
            }
        }
        #endregion

        #region private methods

        protected void WriteProperty(String name, FieldTypeCode code, Int32 size = -1)
        {
            // The name is never written; only the code byte and, when size is not -1, the 32-bit
            // size.
            this.writer.Write((Byte)code);

            // -1 means no size, so a size of -1 can never be written.
            if (size != -1)
            {
                this.writer.Write(size);
            }
        }

        /// <summary>
        /// 根据不同的值类型内部自动调用接口写入不同类型的值。
        /// </summary>
        /// <param name="value">需写入的值。</param>
        protected void WriteValue(object value)
        {
            if (value == null)
            {
                WriteProperty(null, FieldTypeCode.Null);
            }
            else if (value is Enum)
            {
                // Enum is tested before IConvertible because enums also implement IConvertible and
                // report their underlying type code.
                this.Write(null, (Enum)value);
            }
            else if (value is IConvertible)
            {
                IConvertible convertible = value as IConvertible;
                TypeCode typeCode = convertible.GetTypeCode();
                // Only the listed type codes are handled; others such as Decimal, UInt32 or SByte
                // throw.
                switch (typeCode)
                {
                    case TypeCode.String:
                        this.Write(null, convertible as String);
                        break;
                    case TypeCode.Char:
                        this.Write(null, (Char)convertible);
                        break;
                    case TypeCode.Byte:
                        this.Write(null, (Byte)convertible);
                        break;
                    case TypeCode.Boolean:
                        this.Write(null, (Boolean)convertible);
                        break;
                    case TypeCode.Int16:
                        this.Write(null, (Int16)convertible);
                        break;
                    case TypeCode.Int32:
                        this.Write(null, (Int32)convertible);
                        break;
                    case TypeCode.Int64:
                        this.Write(null, (Int64)convertible);
                        break;
                    case TypeCode.Single:
                        this.Write(null, (Single)convertible);
                        break;
                    case TypeCode.Double:
                        this.Write(null, (Double)convertible);
                        break;
                    case TypeCode.DateTime:
                        this.Write(null, (DateTime)convertible);
                        break;
                    default:
                        throw SerializationException.Create("Not supported convertible type!", new Item("TYPE", value.GetType().FullName));
                }
            }
            else if (value is Byte[])
            {
                // Byte arrays are tested before IList because an array is also an IList.
                this.Write(null, value as Byte[]);
            }
            else if (value is IList)
            {
                WriteArray(null, value as IList);
            }
            else if (value is IDictionary)
            {
                IDictionary tbl = value as IDictionary;
                // Dictionaries are written inline with the same layout as WriteTable.
                WriteProperty(null, FieldTypeCode.Dictionary, tbl.Count);
                foreach (DictionaryEntry entry in tbl)
                {
                    WriteValue(entry.Key);
                    WriteValue(entry.Value);
                }
            }
            else if (value is ICollection)
            {
                // ICollection comes after IList and IDictionary so those keep their own handling.
                WriteArray(null, value as ICollection);
            }
            else if (value is Unknown)
            {
                this.Write(null, (Unknown)value);
            }
            else if (value is Identifier)
            {
                this.Write(null, (Identifier)value);
            }
            else if (value is ISerializable)
            {
                this.Write(null, value as ISerializable);
            }
            else
            {
                // Any other type throws, carrying its full type name.
                throw SerializationException.Create("Not supported value type!", new Item("TYPE", value.GetType().FullName));
            }
        }

        private void WriteValueT<T>(T value)
        {
            // For a value type, ReferenceEquals boxes both sides and never matches, so zero values
            // are written as values, not Null.
            if (value == null || ReferenceEquals(default(T), value))
            {
                WriteProperty(null, FieldTypeCode.Null);
            }
            else if (value is IConvertible)
            {
                IConvertible convertible = value as IConvertible;
                TypeCode typeCode = convertible.GetTypeCode();
                switch (typeCode)
                {
                    case TypeCode.String:
                        this.Write(null, convertible as String);
                        break;
                    case TypeCode.Char:
                        this.Write(null, (Char)convertible);
                        break;
                    case TypeCode.Byte:
                        this.Write(null, (Byte)convertible);
                        break;
                    case TypeCode.Boolean:
                        this.Write(null, (Boolean)convertible);
                        break;
                    case TypeCode.Int16:
                        this.Write(null, (Int16)convertible);
                        break;
                    case TypeCode.Int32:
                        this.Write(null, (Int32)convertible);
                        break;
                    case TypeCode.Int64:
                        this.Write(null, (Int64)convertible);
                        break;
                    case TypeCode.Single:
                        this.Write(null, (Single)convertible);
                        break;
                    case TypeCode.Double:
                        this.Write(null, (Double)convertible);
                        break;
                    case TypeCode.DateTime:
                        this.Write(null, (DateTime)convertible);
                        break;
                    default:
                        throw SerializationException.Create("Not supported convertible type!", new Item("TYPE", value.GetType().FullName));
                }
            }
            else if (value is Byte[])
            {
                this.Write(null, value as Byte[]);
            }
            else if (value is IList)
            {
                WriteArray(null, value as IList);
            }
            else if (value is IDictionary)
            {
                IDictionary tbl = value as IDictionary;
                WriteProperty(null, FieldTypeCode.Dictionary, tbl.Count);
                foreach (DictionaryEntry entry in tbl)
                {
                    WriteValue(entry.Key);
                    WriteValue(entry.Value);
                }
            }
            else if (value is ICollection)
            {
                WriteArray(null, value as ICollection);
            }
            else if (value is ISerializable)
            {
                this.Write(null, value as ISerializable);
            }
            else
            {
                throw SerializationException.Create("Not supported value type!", new Item("TYPE", value.GetType().FullName));
            }
        }
        #endregion
    }
}
#pragma warning restore 1591
