/*
 * Turns values into a tagged binary layout: each value starts with one FieldTypeCode byte, arrays
 * and dictionaries add an Int32 element count, and the payload follows. The name arguments are
 * never written, so a reader must walk the fields in the same order they were written. Serialize
 * sets the version, merges parameters and hands the root to the matching Write overload;
 * containers then recurse through WriteValue or WriteValueT, which pick an overload from each
 * element's runtime type. Output goes either to an internal MemoryStream, read back with ToBytes
 * or ToStream, or straight to a caller's stream, while Version also picks the byte-array layout
 * and Reset clears state between uses.
 */
using Drarorel.Collections;
using Drarorel.IO.Containers;
using Drarorel.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Drarorel.Serialization.Binary
{
    /// <summary>
    /// Binary form of Builder; both constructors pass ContentFormat.Binary to the base.
    /// </summary>
    public class BinaryBuilder : Builder
    {
        #region Fields

        /// <summary>
        /// Internal buffer, non-null only after the parameterless constructor and until Free; when
        /// it is null, ToBytes returns null, ToStream copies nothing and Capacity reports 0.
        /// </summary>
        protected MemoryStream stream;
        /// <summary>
        /// Every byte goes through this writer. It wraps stream with the default constructor and
        /// the caller's stream otherwise, and BinaryWriter stores numbers little-endian and strings
        /// behind a 7-bit encoded length prefix.
        /// </summary>
        BinaryWriter writer;

        #endregion

        #region Init

        public BinaryBuilder() :
            base(ContentFormat.Binary)
        {
            // Starts with 4096 bytes of capacity; the MemoryStream grows on its own when more is
            // written.
            this.stream = new MemoryStream(4096);
            this.writer = new BinaryWriter(this.stream);

            // Reset runs after the stream exists, so the buffer is truncated and Version and
            // Parameters start from a known state.
            this.Reset();
        }

        public BinaryBuilder(Stream stream, int version) :
            base(ContentFormat.Binary)
        {
            // Reset runs while this.stream is still null, so it only zeroes Version and clears
            // Parameters; Version must be assigned afterwards, since Reset sets it to 0.
            this.Reset();

            // The caller's stream is not kept in the stream field, so ToBytes, ToStream and
            // Capacity treat this builder as having no buffer of its own.
            this.stream = null;
            this.writer = new BinaryWriter(stream);

            this.Version = version;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reports the buffer's allocated size, not the number of bytes written; for example, it is
        /// 4096 right after construction even while empty. Setting it always throws.
        /// </summary>
        public override Int32 Capacity
        { get { return this.stream != null ? (Int32)this.stream.Capacity : 0; } set { throw ExceptionUtil.CreateNotSupported(this); } }

        #endregion

        #region Methods

        public override void Reset()
        {
            // Version returns to 0, which is below 39000, so byte arrays use the legacy layout
            // until a new version is set.
            this.Version = 0;
            this.Parameters.Clear();

            if (this.stream != null)
            {
                // Dropping the length and rewinding keeps the allocated capacity, so a reused
                // builder writes from byte 0 without reallocating.
                this.stream.SetLength(0L);
                this.stream.Position = 0L;
            }
        }
        public override void Free()
        {
            this.Parameters = null;

            // Only an owned buffer is released here; a builder over a caller's stream leaves both
            // its writer and that stream open.
            if (this.stream != null)
            {
                this.stream.Dispose();
                this.stream = null;

                this.writer.Close();
                this.writer = null;
            }
        }

        public override void Serialize(Int32 version, ISerializable value, CustomTable parameters = null)
        {
            // Version is set before anything is written because Write(byte[]) reads it for every
            // byte array inside value.
            this.Version = version;
            this.parameters.AddRange(parameters, false);

            // Table and list roots are routed directly; any other value goes through
            // Write(ISerializable), which checks the remaining special cases.
            if (value is CustomTable)
                this.Write(null, value as CustomTable);
            else if (value is CustomList)
                this.Write(null, value as CustomList);
            else
                this.Write(null, value);
        }

        /// <summary>
        /// ToArray returns a new array holding bytes 0 to Length, whatever the current Position is.
        /// </summary>
        public override Byte[] ToBytes() { return this.stream != null ? this.stream.ToArray() : null; }
        public override void ToStream(ref BinaryStream output)
        {
            if (this.stream != null)
            {
                // Rewinding is needed because writing leaves Position at the end; Length rather
                // than Capacity bounds the copy, so the unused part of the buffer is not sent.
                this.stream.Position = 0L;
                output.WriteFrom(this.stream, (Int32)this.stream.Length);
            }
        }
        /// <summary>
        /// A binary buffer has no text form, so this always throws.
        /// </summary>
        public override string ToString() { throw new NotSupportedException(); }

        #endregion

        #region Methods - Write

        //###[Dictionary]#########################################################################

        public override void Write(String name, CustomTable value)
        {
            // Layout: Dictionary tag, Int32 count, whatever the table's own Serialize writes
            // through this builder, then each key and value through WriteValue. A reader sees the
            // count before the table's own fields. A null table is a lone Null tag.
            if (value == null)
            {
                this.WriteProperty(name, FieldTypeCode.Null);
            }
            else
            {
                this.WriteProperty(name, FieldTypeCode.Dictionary, value.Count);
                value.Serialize(this);

                foreach (KeyValuePair<String, object> kv in value)
                {
                    this.WriteValue(kv.Key);
                    this.WriteValue(kv.Value);
                }
            }
        }

        //###[Array]##############################################################################

        public override void Write(String name, CustomList value)
        {
            // A CustomList takes the plain ICollection path, so its bytes match those of any other
            // array.
            this.WriteArray(name, value);
        }

        public override void WriteArray(String name, ICollection value)
        {
            if (value == null)
            {
                this.WriteProperty(name, FieldTypeCode.Null);
            }
            else
            {
                // The count goes before the elements. For example, a list of two Int32 values
                // becomes Array tag, 2, then an Int32 tag plus 4 bytes per element: 1 + 4 + 2 × 5
                // = 15 bytes.
                Int32 size = value.Count;

                this.WriteProperty(name, FieldTypeCode.Array, size);
                foreach (object val in value)
                    this.WriteValue(val);
            }
        }

        public override void WriteCollectionString(String name, Collection<String> value)
        {
            // The typed collection writers share one shape: a Null tag for null, otherwise an
            // Array tag, an Int32 count and each element through WriteValueT, indexed from 0 to
            // Count - 1.
            if (value == null)
            {
                this.WriteProperty(name, FieldTypeCode.Null);
            }
            else
            {
                Int32 size = value.Count;

                this.WriteProperty(name, FieldTypeCode.Array, size);
                // Each string carries its own tag, so a null entry becomes a Null tag from
                // WriteValueT rather than the StringNull tag that the single-string Write uses.
                for (Int32 i = 0; i < size; i++)
                    this.WriteValueT<String>(value[i]);
            }
        }
        public override void WriteCollection<T>(String name, Collection<T> value)
        {
            if (value == null)
            {
                this.WriteProperty(name, FieldTypeCode.Null);
            }
            else
            {
                Int32 size = value.Count;

                this.WriteProperty(name, FieldTypeCode.Array, size);
                // The element type decides nothing here; WriteValueT tests each element's runtime
                // type and throws for unsupported ones.
                for (Int32 i = 0; i < size; i++)
                    this.WriteValueT<T>(value[i]);
            }
        }
        public override void WriteCollectionInt16(String name, Collection<Int16> value)
        {
            if (value == null)
            {
                this.WriteProperty(name, FieldTypeCode.Null);
            }
            else
            {
                Int32 size = value.Count;

                this.WriteProperty(name, FieldTypeCode.Array, size);
                // Each Int16 element is an Int16 tag plus 2 bytes, so three values take 1 + 4 + 3
                // × 3 = 14 bytes.
                for (Int32 i = 0; i < size; i++)
                    this.WriteValueT<Int16>(value[i]);
            }
        }
        public override void WriteCollectionInt32(String name, Collection<Int32> value)
        {
            if (value == null)
            {
                this.WriteProperty(name, FieldTypeCode.Null);
            }
            else
            {
                Int32 size = value.Count;

                this.WriteProperty(name, FieldTypeCode.Array, size);
                // Each Int32 element is an Int32 tag plus 4 bytes, 5 bytes per element after the
                // 5-byte header.
                for (Int32 i = 0; i < size; i++)
                    this.WriteValueT<Int32>(value[i]);
            }
        }
        public override void WriteCollectionInt64(String name, Collection<Int64> value)
        {
            if (value == null)
            {
                this.WriteProperty(name, FieldTypeCode.Null);
            }
            else
            {
                Int32 size = value.Count;

                this.WriteProperty(name, FieldTypeCode.Array, size);
                // Each Int64 element is an Int64 tag plus 8 bytes, 9 bytes per element after the
                // 5-byte header.
                for (Int32 i = 0; i < size; i++)
                    this.WriteValueT<Int64>(value[i]);
            }
        }

        //###[Dictionary]#########################################################################

        public override void WriteTable(String name, IDictionary values)
        {
            if (values == null)
            {
                this.WriteProperty(name, FieldTypeCode.Null);
            }
            else
            {
                this.WriteProperty(name, FieldTypeCode.Dictionary, values.Count);

                // The non-generic enumerator yields DictionaryEntry values, and each key is
                // written before its value so a reader can rebuild the pairs in order.
                IDictionaryEnumerator em = values.GetEnumerator();
                while (em.MoveNext())
                {
                    DictionaryEntry kv = (DictionaryEntry)em.Current;

                    this.WriteValue(kv.Key);
                    this.WriteValue(kv.Value);
                }
            }
        }

        //###[Dictionary Generic]#################################################################

        public override void Write<TKey, TValue>(String name, IDictionary<TKey, TValue> values)
        {
            if (values == null)
            {
                this.WriteProperty(name, FieldTypeCode.Null);
            }
            else
            {
                // Keys and values are boxed into WriteValue, so each pair is encoded the same way
                // as in WriteTable; the generic types leave no trace in the bytes.
                this.WriteProperty(name, FieldTypeCode.Dictionary, values.Count);

                foreach (KeyValuePair<TKey, TValue> kv in values)
                {
                    this.WriteValue(kv.Key);
                    this.WriteValue(kv.Value);
                }
            }
        }

        //###[Serializable Object]###############################################################

        public override void Write(String name, ISerializable value)
        {
            if (value == null)
            {
                this.WriteProperty(name, FieldTypeCode.Null);
            }
            else if (value is Unknown)
            {
                this.Write(name, (Unknown)value);
            }
            else if (value is CustomTable)
            {
                this.Write(name, value as CustomTable);
            }
            else if (value is CustomList)
            {
                this.WriteArray(name, value as CustomList);
            }
            else if (value is ISerializableCollection)
            {
                // Collections marked ISerializableCollection are written as arrays through their
                // IList view, element by element.
                this.WriteArray(name, value as IList);
            }
            else
            {
                // This fallback writes only an Object tag with no size, so the object's own
                // Serialize must write exactly what a reader will consume next.
                this.WriteProperty(name, FieldTypeCode.Object);
                value.Serialize(this);
            }
        }

        //###[Types Simple]######################################################################

        public override void Write(String name, Identifier value)
        {
            // An Identifier reporting IsNull becomes a Null tag; otherwise its ToString text
            // follows the Identifier tag as a length-prefixed string.
            if (value.IsNull)
            {
                this.WriteProperty(name, FieldTypeCode.Null);
            }
            else
            {
                this.WriteProperty(name, FieldTypeCode.Identifier);
                this.writer.Write(value.ToString());
            }
        }

        public override void Write(String name, Unknown value)
        {
            // Values that UnknownExt.IsEmpty judges empty get the shared Null tag, the same byte
            // written for a null table or list.
            if (UnknownExt.IsEmpty(value))
            {
                this.WriteProperty(name, FieldTypeCode.Null);
            }
            else
            {
                this.WriteProperty(name, FieldTypeCode.Unknown);
                this.writer.Write(value.ToString());
            }
        }

        public override void Write(String name, DateTime value)
        {
            this.WriteProperty(name, FieldTypeCode.DateTime);
            // Only Ticks are kept, so DateTimeKind is lost; a UTC and a local DateTime with the
            // same clock reading produce identical bytes.
            this.writer.Write(value.Ticks);
        }

        public override void Write(String name, TimeSpan value)
        {
            this.WriteProperty(name, FieldTypeCode.TimeSpan);
            // Takes 1 + 8 bytes, and a negative span keeps its sign in Ticks.
            this.writer.Write(value.Ticks);
        }

        public override void Write(String name, String value)
        {
            if (value == null)
            {
                // A null string gets StringNull rather than the generic Null tag, so a string
                // field stays marked as a string even when empty of a value.
                this.WriteProperty(name, FieldTypeCode.StringNull);
            }
            else
            {
                this.WriteProperty(name, FieldTypeCode.String);
                // The default BinaryWriter encoding is UTF-8, and the prefix counts bytes, not
                // chars; for example, "abc" takes 1 + 3 bytes after the tag.
                this.writer.Write(value);
            }
        }

        public override void Write(String name, Double value)
        {
            this.WriteProperty(name, FieldTypeCode.Double);
            this.writer.Write(value);
        }

        public override void Write(String name, Single value)
        {
            this.WriteProperty(name, FieldTypeCode.Single);
            this.writer.Write(value);
        }

        public override void Write(String name, Int64 value)
        {
            this.WriteProperty(name, FieldTypeCode.Int64);
            this.writer.Write(value);
        }

        public override void Write(String name, Int32 value)
        {
            this.WriteProperty(name, FieldTypeCode.Int32);
            this.writer.Write(value);
        }

        public override void Write(String name, Int16 value)
        {
            this.WriteProperty(name, FieldTypeCode.Int16);
            this.writer.Write(value);
        }

        public override void Write(String name, Byte value)
        {
            this.WriteProperty(name, FieldTypeCode.Byte);
            this.writer.Write(value);
        }

        public override void Write(String name, Char value)
        {
            this.WriteProperty(name, FieldTypeCode.Char);
            // The char goes through the writer's UTF-8 encoding, so it takes 1 to 3 bytes rather
            // than a fixed 2, and BinaryWriter rejects a lone surrogate.
            this.writer.Write(value);
        }

        public override void Write(String name, Boolean value)
        {
            this.WriteProperty(name, FieldTypeCode.Boolean);
            this.writer.Write(value);
        }

        //###[Enum]##############################################################################

        public override void Write(String name, Enum value)
        {
            // An enum takes three bytes: the Enum tag, then a full Byte field (Byte tag and value)
            // from the Write(Byte) overload.
            this.WriteProperty(name, FieldTypeCode.Enum);
            // ToInt32 throws OverflowException for underlying values outside Int32, and the byte
            // cast keeps only the low 8 bits in the default unchecked context; for example, a
            // member with value 300 is stored as 44.
            this.Write(name, (byte)((IConvertible)value).ToInt32(CultureInfo.InvariantCulture));
        }

        //###[Byte Array]########################################################################

        public override void Write(String name, byte[] value, Boolean isObject = false)
        {
            // When isObject is set or the version is below 39000, the legacy layout is used: an
            // Object tag followed directly by the bytes, with no length prefix; a null value
            // writes a Null tag.
            if (isObject || this.Version < 39000)
            {
                if (value == null)
                {
                    this.WriteProperty(name, FieldTypeCode.Null);
                    return;
                }
                this.WriteProperty(name, FieldTypeCode.Object);
                this.writer.Write(value);
            }
            else if (value == null)
            {
                // Unlike other Null tags, this one is followed by an Int32 size of 0, so a reader
                // of the newer layout consumes five bytes for a null array.
                this.WriteProperty(name, FieldTypeCode.Null, 0);
            }
            else
            {
                // For example, 3 bytes at version 39000 take 1 + 4 + 3 = 8 bytes, against 1 + 3 =
                // 4 in the legacy layout.
                this.WriteProperty(name, FieldTypeCode.ByteArray, value.Length);
                this.writer.Write(value);
            }
        }

        /// <summary>
        /// name is accepted but never written, so the layout is purely positional. The size is a
        /// 4-byte Int32 written only when it differs from -1; Null, Object and scalar tags pass
        /// none.
        /// </summary>
        protected void WriteProperty(String name, FieldTypeCode code, Int32 size = -1)
        {
            this.writer.Write((byte)code);
            if (size != -1)
                this.writer.Write(size);
        }

        /// <summary>
        /// Generic counterpart of WriteValue, used by the typed collection writers. It has no Enum,
        /// Unknown or Identifier branches, so an enum element reaches the switch under its
        /// underlying type code.
        /// </summary>
        private void WriteValueT<T>(T value)
        {
            // For reference types, both tests catch null. A boxed value is never reference-equal
            // to a separately boxed default, so zeros such as Int32 0 are written in full.
            if (value == null || object.ReferenceEquals(default(T), value))
            {
                this.WriteProperty(null, FieldTypeCode.Null);
            }
            else if (value is IConvertible)
            {
                IConvertible val = value as IConvertible;
                switch (val.GetTypeCode())
                {
                    case TypeCode.String:
                        this.Write(null, val as String);
                        break;

                    case TypeCode.Char:
                        this.Write(null, (Char)val);
                        break;

                    case TypeCode.Byte:
                        this.Write(null, (Byte)val);
                        break;

                    case TypeCode.Boolean:
                        this.Write(null, (Boolean)val);
                        break;

                    case TypeCode.Int16:
                        this.Write(null, (Int16)val);
                        break;
                    case TypeCode.Int32:
                        this.Write(null, (Int32)val);
                        break;
                    case TypeCode.Int64:
                        this.Write(null, (Int64)val);
                        break;

                    case TypeCode.Single:
                        this.Write(null, (Single)val);
                        break;
                    case TypeCode.Double:
                        this.Write(null, (Double)val);
                        break;

                    case TypeCode.DateTime:
                        this.Write(null, (DateTime)val);
                        break;

                    default:
                        // Type codes with no case here, such as Decimal, UInt32, SByte or DBNull,
                        // throw a SerializationException naming the runtime type.
                        throw SerializationException.Create("Not supported convertible type!", new Item("TYPE", value.GetType().FullName));
                }
            }
            else if (value is byte[])
            {
                // byte[] is tested before IList because arrays implement IList and would otherwise
                // be written as an array of Byte fields.
                this.Write(null, value as Byte[]);
            }
            else if (value is IList)
            {
                this.WriteArray(null, value as IList);
            }
            else if (value is IDictionary)
            {
                IDictionary dic = value as IDictionary;
                // IDictionary is tested before ICollection because every IDictionary is also an
                // ICollection; this inline copy of WriteTable skips the null test, which was done
                // at the top.
                this.WriteProperty(null, FieldTypeCode.Dictionary, dic.Count);

                IDictionaryEnumerator em = dic.GetEnumerator();
                while (em.MoveNext())
                {
                    DictionaryEntry kv = (DictionaryEntry)em.Current;

                    this.WriteValue(kv.Key);
                    this.WriteValue(kv.Value);
                }
            }
            else if (value is ICollection)
            {
                this.WriteArray(null, value as ICollection);
            }
            else if (value is ISerializable)
            {
                // ISerializable comes last, so an object that is also a list, dictionary or
                // collection is written through those branches instead.
                this.Write(null, value as ISerializable);
            }
            else
            {
                throw SerializationException.Create("Not supported value type!", new Item("TYPE", value.GetType().FullName));
            }
        }
        protected void WriteValue(object value)
        {
            // Picks an overload from an untyped element's runtime type, and the order of tests
            // matters, since strings are IConvertible and byte arrays are IList.
            if (value == null)
            {
                this.WriteProperty(null, FieldTypeCode.Null);
            }
            else if (value is Enum)
            {
                // Enum is tested first because every enum is also IConvertible and would otherwise
                // be written as a plain number.
                this.Write(null, value as Enum);
            }
            else if (value is IConvertible)
            {
                IConvertible val = value as IConvertible;
                switch (val.GetTypeCode())
                {
                    case TypeCode.String:
                        this.Write(null, val as String);
                        break;

                    case TypeCode.Char:
                        this.Write(null, (Char)val);
                        break;

                    case TypeCode.Byte:
                        this.Write(null, (Byte)val);
                        break;

                    case TypeCode.Boolean:
                        this.Write(null, (Boolean)val);
                        break;

                    case TypeCode.Int16:
                        this.Write(null, (Int16)val);
                        break;
                    case TypeCode.Int32:
                        this.Write(null, (Int32)val);
                        break;
                    case TypeCode.Int64:
                        this.Write(null, (Int64)val);
                        break;

                    case TypeCode.Single:
                        this.Write(null, (Single)val);
                        break;
                    case TypeCode.Double:
                        this.Write(null, (Double)val);
                        break;

                    case TypeCode.DateTime:
                        this.Write(null, (DateTime)val);
                        break;

                    default:
                        throw SerializationException.Create("Not supported convertible type!", new Item("TYPE", value.GetType().FullName));
                }
            }
            else if (value is byte[])
            {
                this.Write(null, value as Byte[]);
            }
            else if (value is IList)
            {
                this.WriteArray(null, value as IList);
            }
            else if (value is IDictionary)
            {
                IDictionary dic = value as IDictionary;
                this.WriteProperty(null, FieldTypeCode.Dictionary, dic.Count);

                IDictionaryEnumerator em = dic.GetEnumerator();
                while (em.MoveNext())
                {
                    DictionaryEntry kv = (DictionaryEntry)em.Current;

                    this.WriteValue(kv.Key);
                    this.WriteValue(kv.Value);
                }
            }
            else if (value is ICollection)
            {
                this.WriteArray(null, value as ICollection);
            }
            else if (value is Unknown)
            {
                // Unknown and Identifier are tested ahead of the ISerializable branch so they keep
                // their own tags.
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
                // Anything left, such as an object implementing none of these interfaces, throws
                // with its full type name.
                throw SerializationException.Create("Not supported value type!", new Item("TYPE", value.GetType().FullName));
            }
        }

        #endregion
    }
}
