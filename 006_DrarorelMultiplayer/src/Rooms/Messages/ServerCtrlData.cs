/*
 * Carries a server control message: a reason code plus an optional table of extra data, serialized
 * under the keys "r" and "d".
 */
namespace Drarorel.Multiplayer.Rooms.Messages
{
  using System;
  using Drarorel.Collections;
  using Drarorel.Serialization;

  [Serializable]
  public class ServerCtrlData : Serializable
  {
    [Serializable]
    public enum ActionReason : byte
    {
      MatchCancelled          = 10,
      PhysicsDesynchronized   = 20,
      CheatDetected           = 30
    }

    private ActionReason    reason;
    private CustomTable     data;

    public ActionReason Reason
    {
      get { return (this.reason); }
    }

    public CustomTable Data
    {
      get { return (this.data); }
    }

    /// <summary>
    /// This leaves reason at 0, which matches no named member until Deserialize assigns it.
    /// </summary>
    public ServerCtrlData( ) : base( )
    {
    }

    public ServerCtrlData( ActionReason reason, CustomTable data ) : base( )
    {
      this.reason   = reason;
      this.data     = data;
    }

    public override void Deserialize( Parser parser )
    {
      this.reason       = (ActionReason)parser.ReadEnum( typeof( ActionReason ), "r" );
      this.data         = parser.ReadTable( "d", null );
    }

    public override void Serialize( Builder builder )
    {
      builder.Write( "r", this.reason );
      builder.Write( "d", this.data );
    }
  }
}
