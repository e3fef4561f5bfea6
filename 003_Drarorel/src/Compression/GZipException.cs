/*
 * A sealed Exception subclass with four constructors: one with no arguments, one with a message,
 * one with a message and an inner exception, and one with serialization info and context. Every
 * constructor except the first passes its arguments straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Drarorel.Compression
{
    public sealed class GZipException : Exception
    {
        public GZipException()
        {
        }

        public GZipException(string message)
            : base(message)
        {
        }

        public GZipException(
             SerializationInfo info,
             StreamingContext context
             )
            : base(info, context)
        {
        }

        public GZipException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
