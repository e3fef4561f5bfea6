/*
 * A Serializable with no fields: Serialize writes nothing and Deserialize reads nothing, so it
 * round-trips as an empty object.
 */
using Drarorel.Serialization;

namespace Drarorel
{
  #region public sealed class NullObject : Serializable
  public sealed class NullObject : Serializable
  {
    #region Construct
    public NullObject() { }
    #endregion

    #region Serializable overrides
    public override void Serialize( Builder builder )
    {
    }
    public override void Deserialize( Parser parser )
    {
    }
    #endregion
  }
  #endregion
}
