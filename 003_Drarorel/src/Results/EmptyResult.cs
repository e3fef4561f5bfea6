/*
 * Result types with no payload, only the base error; the non-generic one fixes the error enum to
 * DefaultErrorTypes.
 */
using Drarorel.Serialization;

using System;

// ReSharper disable once CheckNamespace
namespace Drarorel.Results
{
    [Serializable]
    public class EmptyResult<TErrorEnum> : Result<EmptyResult<TErrorEnum>, TErrorEnum>
          where TErrorEnum : IConvertible, IFormattable, IComparable
    { }

    [Serializable]
    public class EmptyResult : EmptyResult<DefaultErrorTypes> { }
}
