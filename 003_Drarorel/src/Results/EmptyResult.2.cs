using Drarorel.Serialization;

using System;

// ReSharper disable once CheckNamespace
namespace Drarorel.Results
{
    /// <summary>
    /// Shorthand for an empty result using DefaultErrorTypes.
    /// </summary>
    [Serializable]
    public class EmptyResult : EmptyResult<DefaultErrorTypes> { }
}
