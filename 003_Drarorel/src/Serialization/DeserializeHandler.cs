/*
 * Delegate that reads a TValue from a Parser, given a TResult; the in and out markers allow
 * variance.
 */
using Drarorel.Utilities;

namespace Drarorel.Serialization
{
    public delegate TValue DeserializeHandler<in TResult, out TValue>(TResult result, Parser parser);
}
