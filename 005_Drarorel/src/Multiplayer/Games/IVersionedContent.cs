using System;
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Games
{
    /// <summary>
    /// Versioned content interface.
    /// </summary>
    public interface IVersionedContent : ISerializable
    {
        /// <summary>
        /// Returns the content key.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Returns a content version.
        /// </summary>
        int Version { get; }

        /// <summary>
        /// Returns a value of object.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        /// <returns>Returns a value of object.</returns>
        T GetValue<T>() where T : class, ISerializable;
    }

}
