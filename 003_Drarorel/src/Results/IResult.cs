/*
 * Serializable result with a settable error typed by TError; any enum meets these constraints.
 */
using Drarorel.Serialization;
using System;

namespace Drarorel.Results
{
    public interface IResult<TError> : ISerializable where TError : IConvertible, IFormattable, IComparable
    {
        ResultError<TError> Error { get; set; }
    }
}
