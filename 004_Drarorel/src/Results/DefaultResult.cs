/*
 * DefaultResult is a Result carrying a float value and a message. NaN in the value means no value
 * was given. The error flag maps to DefaultErrorTypes.Default, and serialization writes the base
 * fields, then the value, then the message.
 */
using Drarorel.Serialization;
using System;

namespace Drarorel.Results
{
  #region public class DefaultResult : Result<DefaultResult, DefaultErrorTypes>
  [Serializable]
  public class DefaultResult : Result<DefaultResult, DefaultErrorTypes>
  {
    protected float value;
    protected string message;

    #region Construct
    public DefaultResult()
    {
      // NaN marks that there is no value; check it with float.IsNaN, because NaN never compares
      // equal to itself.
      this.value = float.NaN;
    }
    public DefaultResult( bool isError, string message )
    {
      this.error = isError ? new ResultError<DefaultErrorTypes>( DefaultErrorTypes.Default ) : null;
      this.value = float.NaN;
      this.message = message;
    }
    public DefaultResult( bool isError, float value, string message )
    {
      this.error = isError ? new ResultError<DefaultErrorTypes>( DefaultErrorTypes.Default ) : null;
      this.value = value;
      this.message = message;
    }
    #endregion
    #region Property: float Value
    public float Value
    {
      get { return this.value; }
      set { this.value = value; }
    }
    #endregion
    #region Property: string Message
    public string Message
    {
      get { return this.message; }
    }
    #endregion

    #region Serializable overrides
    public override void Serialize( Builder builder )
    {
      base.Serialize( builder );
      builder.Write( "value", this.value );
      builder.Write( "message", this.message );
    }
    public override void Deserialize( Parser parser )
    {
      base.Deserialize( parser );
      // ReadSingle matches the float written by Serialize.
      this.value = parser.ReadSingle( "value" );
      this.message = parser.ReadString( "message" );
    }
    #endregion
  }
  #endregion
}
