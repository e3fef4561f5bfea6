/*
 * Serializable exception type with a default constructor and one taking a message and an optional
 * inner exception.
 */
using System;

// ReSharper disable once CheckNamespace
namespace Drarorel
{
    [Serializable]
    public sealed class ReadOnlyException : Exception
    {
        public ReadOnlyException() { }
        public ReadOnlyException(string message, Exception inner = null)
            : base(message, inner) { }
    }
}
