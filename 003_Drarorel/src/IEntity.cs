/*
 * A serializable entity with a comparable, convertible ID and a string key.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel
{
    public interface IEntity<T> : ISerializable
        where T : IComparable, IConvertible
    {
        T ID { get; }

        string Key { get; }
    }
}
