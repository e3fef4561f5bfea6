/*
 * Binds the platform's client room model to PoolGameUser, adding no members beyond an empty
 * constructor.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Multiplayer.Users;
using Drarorel.Rooms;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;

namespace Assets.Scripts.Pool.Service.DrarorelPlatform.Room {
    public class PlatformRoomClient : ClientRoomModel<PoolGameUser> {
        public PlatformRoomClient() {
        }
    }
}
