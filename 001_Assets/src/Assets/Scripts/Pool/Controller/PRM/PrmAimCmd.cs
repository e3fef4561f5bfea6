/*
 * Turns a received cue-aim message into local aim events, then completes the command after a short
 * delay. A direction of (0, 0) is reported as aim stopped, and any other direction as a new aim
 * direction.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Common.Controller.Commands;
using Drarorel;
using UnityEngine;
using Drarorel.ClientSDK.Core;
using Drarorel.Multiplayer.Rooms.Messages;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Platform.Room;

namespace Assets.Scripts.Pool.Controller.PRM
    {
    public class PrmAimCmd : AbstractContinuousCmd
        {
        private AimData aimData;

        public PrmAimCmd(AimData aimData, Identifier roomId) : base(roomId)
            {
            this.aimData = aimData;
            }

        protected override void Execute()
            {
            if (Pool.Service.Platform.RoomMsgStateManager.CheckMsg(RoomMsgType.MATCH_CUE_AIM))
                {
                if (aimData.Direction.X == 0 && aimData.Direction.Y == 0)
                    {
                    Pool.Observer.FireEvent<AimStoppedEvent>(new AimStoppedEvent());
                    }
                else
                    {
                    // The scene vector is negated and halved, and the room event is only negated:
                    // Direction (4, -6) gives (-2, 0, 3) and (-4, 6).
                    Pool.Observer.FireEvent<AimDirectionChangedEvent>(new AimDirectionChangedEvent(new Vector3(-aimData.Direction.X/2f, 0, -aimData.Direction.Y/2f)));
                    Pool.Observer.FireEvent<RoomAimChangedEvent>(new RoomAimChangedEvent(new Drarorel.Multiplayer.Maths.Vector2i(-aimData.Direction.X, -aimData.Direction.Y), aimData.Spin));
                    }

                }
            // Completion is deferred 0.2 s on the shared CoroutineManager, whether or not the
            // message was accepted.
            SingletonMono<CoroutineManager>.Instance.RunCoroutine(Finished());
            }

        IEnumerator Finished()
            {
            yield return new WaitForSeconds(0.2f);
            if (OnCompleted != null)
                OnCompleted(this);
            }
        }
    }
