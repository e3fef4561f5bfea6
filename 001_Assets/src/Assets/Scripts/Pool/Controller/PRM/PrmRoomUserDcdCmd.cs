/*
 * Handles a room user's disconnect by logging the IDs involved and queuing MatchDisconnectCmd when
 * the disconnected user is the match owner. A disconnect of any other user only logs and
 * completes.
 */
using UnityEngine;
using Assets.Scripts.Common.Controller.Commands;
using Drarorel;
using Drarorel.Multiplayer.Rooms.Events;
using Assets.Scripts.Utils;



namespace Assets.Scripts.Pool.Controller.PRM
    {
    public class PrmRoomUserDcdCmd : AbstractContinuousCmd
        {

        private DisconnectEventData data;

        public PrmRoomUserDcdCmd(DisconnectEventData data, Identifier roomId) : base(roomId)
            {
            this.data = data;
            }

        protected override void Execute()
            {
            Debug.Log("----------------===>>> DISCONNECT: Execute");
            Debug.Log("----------------===>>> DISCONNECT: USERID: " + data.UserID);
            Debug.Log("DISCONNECTED USER: " + data.UserID);
            // The opponent ID is logged only when an opponent exists.
            if(Pool.Model.Opponent != null)
                {
                Debug.Log("OPPONENT USER: " + Pool.Model.Opponent.UserID);
                }
            Debug.Log("PLAYER USER: " + Pool.Service.Platform.Context.User.UserID);

            // The ID is compared with the match's owner record, not with the platform context user
            // logged above.
            if(data.UserID == Pool.Model.Match.GetOwner().UserID)
                {
                Pool.CmdQueue.Add(new MatchDisconnectCmd());
                }

            OnCompleted(this);
            }
        }
    }
