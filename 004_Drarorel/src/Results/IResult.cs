/*
 * Serializable results carry a ResultError typed by TError, whose constraints are ones every
 * System enum satisfies.
 */
using Drarorel.Serialization;
using System;

namespace Drarorel.Results {
    [Serializable]
    public enum DefaultErrorTypes : byte {
        None,
        Error,
        /// <summary>
        /// Default is another name for Error, value 1.
        /// </summary>
        Default = Error
    }

    public interface IResult<TError> : ISerializable
            where TError : IConvertible, IFormattable, IComparable {
        ResultError<TError> Error { get; set; }
    }
}
