using System;
using System.Collections.Generic;

using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Serialization.Json;
using Drarorel.Utilities;

using DateTime = System.DateTime;
using TimeSpan = System.TimeSpan;
using Convert = System.Convert;

namespace Drarorel.Serialization
{
    /// <summary>
    /// Base class for all parser classes
    /// </summary>
    public abstract class Parser : Poolable
    {
        /// <summary>
        /// Gets an instance of Parser
        /// </summary>
        /// <param name="format">The Load format</param>
        /// <returns>An instance</returns>
        public static Parser GetFactory(ContentFormat format)
        {
            // Json and Javascript share one parser; any other format, UnsafeBinary included,
            // throws.
            switch (format)
            {
                case ContentFormat.Binary:
                    // Instances come from InstanceProvider, so callers should dispose them to hand
                    // them back.
                    return InstanceProvider.Get<Serialization.Binary.BinaryParser>();
                case ContentFormat.Json:
                case ContentFormat.Javascript:
                    return InstanceProvider.Get<JsonParser>();
                default:
                    throw new NotSupportedException(string.Format("Serializer type '{0}' not supported!", format));
            }
        }

        protected ContentFormat format;

        protected int version;

        /// <summary>
        /// Additional custom information
        /// </summary>
        protected CustomTable parameters;

        /// <summary>
        /// Every parser starts with its own empty parameter table.
        /// </summary>
        protected Parser(ContentFormat cf)
        {
            this.format = cf;
            this.parameters = new CustomTable();
        }

        /// <summary>
        /// Gets the format of serializer
        /// </summary>
        public ContentFormat Format
        {
            get { return format; }
        }

        /// <summary>
        /// Gets the used format version
        /// </summary>
        public int Version
        {
            // Set by derived parsers, typically during Deserialize.
            get { return this.version; }
            protected set { this.version = value; }
        }

        protected CustomTable Parameters
        {
            get { return this.parameters; }
            set { this.parameters = value; }
        }

        /// <summary>
        /// Parsers that cannot report a position throw here instead of returning a value.
        /// </summary>
        public virtual long Position
        {
            get { throw ExceptionUtil.CreateNotImplemented("position"); }
        }

        /// <summary>
        /// Deserializes value
        /// </summary>
        public abstract void Deserialize(int version, byte[] value, CustomTable parameters = null, int offset = 0, int count = 0);

        /// <summary>
        /// Deserializes value
        /// </summary>
        public abstract void Deserialize(int version, BinaryStream value, CustomTable parameters = null);

        /// <summary>
        /// Deserializes value
        /// </summary>
        public abstract void Deserialize(int version, string value, CustomTable parameters = null);

        /// <summary>
        /// Deserializes
        /// </summary>
        public abstract T To<T>() where T : ISerializable, new();

        /// <summary>
        /// Deserializes
        /// </summary>
        public abstract object[] To(Type[] types);

        /// <summary>
        /// Deserializes List
        /// </summary>
        public abstract Collection<T> ToList<T>() where T : ISerializable, new();

        /// <summary>
        /// Reads an generic dictionary at specified <paramref name="name"/>
        /// </summary>
        public abstract Dictionary<TKey, TValue> ReadTable<TKey, TValue>(string name, Dictionary<TKey, TValue> instance = null);

        /// <summary>
        /// Reads a generc synchronized dictionary at specified <paramref name="name"/>
        /// </summary>
        public abstract SyncTable<TKey, TValue> ReadSyncTable<TKey, TValue>(string name, SyncTable<TKey, TValue> instance = null);

        /// <summary>
        /// Reads a CustomTable at specified <paramref name="name"/>
        /// </summary>
        public abstract CustomTable ReadTable(string name, CustomTable instance = null);

        /// <summary>
        /// Reads an CustomList at specified <paramref name="name"/>
        /// </summary>
        public abstract CustomList ReadCustomList(string name, CustomList instance = null);

        /// <summary>
        /// Reads an Collection at specified <paramref name="name"/>
        /// </summary>
        public abstract Collection<T> ReadCollection<T>(string name) where T : ISerializable;

        /// <summary>
        /// Reads an Collection at specified <paramref name="name"/>
        /// </summary>
        public abstract Collection<string> ReadCollectionString(string name);

        /// <summary>
        /// Reads an Collection at specified <paramref name="name"/>
        /// </summary>
        public abstract Collection<long> ReadCollectionInt64(string name);

        /// <summary>
        /// Reads an Collection at specified <paramref name="name"/>
        /// </summary>
        public abstract Collection<int> ReadCollectionInt32(string name);

        /// <summary>
        /// Reads an Collection at specified <paramref name="name"/>
        /// </summary>
        public abstract Collection<short> ReadCollectionInt16(string name);

        /// <summary>
        /// Reads an Collection at specified <paramref name="name"/>
        /// </summary>
        public abstract Collection<double> ReadCollectionDouble(string name);

        /// <summary>
        /// Reads an Collection at specified <paramref name="name"/>
        /// </summary>
        public abstract Collection<T> ReadCollection<T>(string name, Collection<T> instance) where T : ISerializable;

        /// <summary>
        /// Reads an Collection at specified <paramref name="name"/>
        /// </summary>
        public abstract Collection<string> ReadCollectionString(string name, Collection<string> instance);

        /// <summary>
        /// Reads an Collection at specified <paramref name="name"/>
        /// </summary>
        public abstract Collection<long> ReadCollectionInt64(string name, Collection<long> instance);

        /// <summary>
        /// Reads an Collection at specified <paramref name="name"/>
        /// </summary>
        public abstract Collection<int> ReadCollectionInt32(string name, Collection<int> instance);

        /// <summary>
        /// Reads an Collection at specified <paramref name="name"/>
        /// </summary>
        public abstract Collection<short> ReadCollectionInt16(string name, Collection<short> instance);

        /// <summary>
        /// Reads an Collection at specified <paramref name="name"/>
        /// </summary>
        public abstract Collection<double> ReadCollectionDouble(string name, Collection<double> instance);

        /// <summary>
        /// Reads an HashSet at specified <paramref name="name"/>
        /// </summary>
        public abstract HashSet<TValue> ReadSet<TValue>(string name);

        /// <summary>
        /// Reads an array at specified <paramref name="name"/>
        /// </summary>
        public abstract object[] ReadArray(string name, Type[] types);

        /// <summary>
        /// Reads an array at specified <paramref name="name"/>
        /// </summary>
        public abstract T[] ReadArray<T>(string name) where T : ISerializable;

        /// <summary>
        /// Reads an array at specified <paramref name="name"/>
        /// </summary>
        public abstract string[] ReadArrayString(string name);

        /// <summary>
        /// Reads an array at specified <paramref name="name"/>
        /// </summary>
        public abstract long[] ReadArrayInt64(string name);

        /// <summary>
        /// Reads an array at specified <paramref name="name"/>
        /// </summary>
        public abstract int[] ReadArrayInt32(string name);

        /// <summary>
        /// Reads an array at specified <paramref name="name"/>
        /// </summary>
        public abstract short[] ReadArrayInt16(string name);

        /// <summary>
        /// Reads an array at specified <paramref name="name"/>
        /// </summary>
        public abstract double[] ReadArrayDouble(string name);

        /// <summary>
        /// Named reads look up a value by property name in the currently deserialized content.
        /// </summary>
        public abstract T Read<T>(string name) where T : ISerializable, new();

        public abstract Identifier ReadIdentifier(string name);

        public abstract DateTime ReadDateTime(string name);

        public abstract TimeSpan ReadTimeSpan(string name);

        public abstract Unknown ReadUnknown(string name);

        /// <summary>
        /// Reads an string at specified <paramref name="name"/>
        /// </summary>
        public abstract String ReadString(string name, bool intern = false);

        /// <summary>
        /// Reads an double value at specified <paramref name="name"/>
        /// </summary>
        public abstract double ReadDouble(string name);

        /// <summary>
        /// Reads an single value at specified <paramref name="name"/>
        /// </summary>
        public abstract float ReadSingle(string name);

        /// <summary>
        /// Reads an Int64 value at specified <paramref name="name"/>
        /// </summary>
        public abstract Int64 ReadInt64(string name);

        /// <summary>
        /// Reads an Int32 value at specified <paramref name="name"/>
        /// </summary>
        public abstract Int32 ReadInt32(string name);

        /// <summary>
        /// Reads an Int16 value at specified <paramref name="name"/>
        /// </summary>
        public abstract Int16 ReadInt16(string name);

        /// <summary>
        /// Reads an Byte value at specified <paramref name="name"/>
        /// </summary>
        public abstract Byte ReadByte(string name);

        /// <summary>
        /// Reads an Char value at specified <paramref name="name"/>
        /// </summary>
        public abstract Char ReadChar(string name);

        /// <summary>
        /// Reads an Boolean value at specified <paramref name="name"/>
        /// </summary>
        public abstract Boolean ReadBoolean(string name);

        /// <summary>
        /// Reads an Enum value at specified <paramref name="name"/>
        /// </summary>
        public abstract object ReadEnum(Type enumType, string name);

        /// <summary>
        /// Reads an binary value at specified <paramref name="name"/>
        /// </summary>
        public abstract Byte[] ReadBytes(string name);

        /// <summary>
        /// Adds an named value to parameters
        /// </summary>
        public void Param_Add(string name, object value)
        {
            // Uses Add, so an existing name may throw or be replaced depending on CustomTable.
            this.parameters.Add(name, value);
        }

        /// <summary>
        /// Determines whether parameters has a specified <paramref name="name"/> value exists
        /// </summary>
        public bool Param_Contains(string name)
        {
            return this.parameters.ContainsKey(name);
        }

        /// <summary>
        /// Gets an value af parameters with specified <paramref name="name"/>
        /// </summary>
        /// <returns>If <paramref name="name"/> not exists returns default value for specified type</returns>
        public T Param_GetValue<T>(string name)
        {
            // A missing name and a stored null both yield default(T); a stored value of another
            // type makes the cast throw.
            object value = this.parameters[name];
            if (value == null)
                value = default(T);
            // Value types unbox here, so the stored object must be exactly T.
            return (T)value;
        }

        /// <summary>
        /// Removes an value from parameters with specified <paramref name="name"/>
        /// </summary>
        public bool Param_Remove(string name)
        {
            return this.parameters.Remove(name);
        }

        /// <summary>
        /// Reads an property name
        /// </summary>
        public virtual string ReadProperty()
        {
            return null;
        }
    }

    /// <summary>
    /// Base class for serializable class definitions
    /// </summary>
    public abstract class Serializable : ISerializable
    {
        /// <summary>
        /// Derived types opt into each direction by overriding Serialize or Deserialize; the base
        /// versions throw.
        /// </summary>
        protected Serializable() { }

        /// <summary>
        /// Called to write an serializable object to the builder
        /// </summary>
        public virtual void Serialize(Builder builder)
        {
            throw ExceptionUtil.CreateNotImplemented(this);
        }

        /// <summary>
        /// Called when an derived class must parse it from a parser
        /// </summary>
        public virtual void Deserialize(Parser parser)
        {
            throw ExceptionUtil.CreateNotImplemented(this);
        }

        /// <summary>
        /// Produces JSON at the current version, and throws for types that do not override
        /// Serialize.
        /// </summary>
        public override string ToString()
        {
            return Serializer.ToString(this, Serializer.Version);
        }
    }
}
