/*
 * Result types with no payload beyond the base Result. The generic form takes the error enum type,
 * and the non-generic form fixes it to DefaultErrorTypes.
 */
using Drarorel.Serialization;
using System;

namespace Drarorel.Results
{
  #region public class EmptyResult<TErrorEnum>, EmptyResult
  [Serializable]
  public class EmptyResult<TErrorEnum> : Result<EmptyResult<TErrorEnum>, TErrorEnum>
    where TErrorEnum : IConvertible, IFormattable, IComparable
  {
    #region Construct
    public EmptyResult() { }
    #endregion
  }
  [Serializable]
  public class EmptyResult : EmptyResult<DefaultErrorTypes>
  {
    #region Construct
    public EmptyResult() { }
    #endregion
  }
  #endregion
}
