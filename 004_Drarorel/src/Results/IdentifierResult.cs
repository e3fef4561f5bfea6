/*
 * A struct result that wraps one Identifier under the key "value". It implements ISerializable
 * directly, with no error state of its own.
 */
using Drarorel.Serialization;
using System;

namespace Drarorel.Results
{
  [Serializable]
  public struct IdentifierResult : ISerializable
  {
    private Identifier value;

    #region Construct
    public IdentifierResult( Identifier value )
    {
      this.value = value;
    }
    #endregion

    #region Property: Identifier Value
    public Identifier Value
    {
      get { return this.value; }
    }
    #endregion

    #region ISerializable Members : ::void Serialize( Builder builder ), Deserialize( Parser parser )
    public void Serialize( Builder builder )
    {
      builder.Write( "value", value );
    }
    public void Deserialize( Parser parser )
    {
      // Deserialize changes the struct it is called on, so calling it on a copy leaves the
      // original unchanged.
      value = parser.ReadIdentifier( "value" );
    }
    #endregion
  }
}
