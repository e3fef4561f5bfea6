/*
 * Handles losing the match connection. Execute sets the static WasCalled, marks the owner as
 * Quitted and switches the room message state to match-end. When a match exists, it wraps a
 * disconnect dialog in a PlatformConnectionErrorException and queues it through
 * PlatformConnectionErrorCmd. MatchDisconnectedEvent is fired in every case.
 */
using Assets.Scripts.Common.Events.Exceptions;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.Commands.Match;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;
using Assets.Scripts.Utils;
using Drarorel.ClientSDK.Core;
using Drarorel.Multiplayer.Game;
using Drarorel.SDK.UI;
using UnityEngine;

public class MatchDisconnectCmd : AbstractCommand
{
    static System.Action ss;
    private static bool _WasCalled;
    public MatchDisconnectCmd() { }

    /// <summary>
    /// Static, so all instances share it; once it is true, CheckConditions reports an error for
    /// every later disconnect command until it is set back to false.
    /// </summary>
    public static bool WasCalled { get { return _WasCalled; } set { _WasCalled = value; } }

    protected override void Execute()
    {
        WasCalled = true;

        if (Pool.Model.Match != null && Pool.Model.Match.GetOwner() != null)
        {
            Pool.Model.Match.GetOwner().Status = Drarorel.Multiplayer.Matches.MatchPlayerStatus.Quitted;
        }
        if (Pool.Service.Platform.RoomMsgStateManager != null)
        {
            Pool.Service.Platform.RoomMsgStateManager.State = new MatchEndRoomState();
        }
        if (Pool.Model.Match != null)
        {
            PoolMessageBoxArgs pMessageBoxArgs = new PoolMessageBoxArgs(MessageBoxArgs.SeverityTypes.Information,
                                                    Pool.Loc.Dialogs.Disconnected.Header(),
                                                    Pool.Loc.Dialogs.Disconnected.Message(), null, new MessageBoxArgs.Button[] { new MessageBoxArgs.Button("SDK/General/OK", () =>
                                                    {
                                                        // Match is checked again because it can be cleared,
                                                        // for example by MatchEndCmd, before the button is
                                                        // pressed; making the opponent Winner keeps the
                                                        // owner out of MatchEndCmd's win XP path.
                                                        if (Pool.Model.Match != null)
                                                        {
                                                            Pool.Model.Match.Winner = Pool.Model.Match.GetOpponent();
                                                        }
                                                        Pool.Observer.FireEvent<StopPhysxPlaybackEvent>(new StopPhysxPlaybackEvent());
                                                        Pool.CmdQueue.Add(new MatchEndCmd());

                                                    }) }, false);
            PlatformConnectionErrorException platformConnectionErrorException = new PlatformConnectionErrorException(pMessageBoxArgs);
            Pool.CmdQueue.Add(new Assets.Scripts.Pool.Controller.Commands.Platform.PlatformConnectionErrorCmd(platformConnectionErrorException));
        }
        Pool.Observer.FireEvent<MatchDisconnectedEvent>(new MatchDisconnectedEvent());
    }

    /// <summary>
    /// Returns an error whenever WasCalled is already true, and null otherwise.
    /// </summary>
    protected override ExceptionEventBase CheckConditions()
    {
        return WasCalled ? new ExceptionEventBase() : null;
    }
}
