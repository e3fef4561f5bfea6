using Drarorel.Collections;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Multiplayer.Rooms.Services;
using Drarorel.Multiplayer.Users;
using Drarorel.Net.Services;
using Drarorel.Principal;
using Drarorel.Results;
using Drarorel.Runtime.Services;

namespace Drarorel.Runtime.Services
{
    /// <summary>
    /// <para>Service for organizing the real-time game servicing the unlimited number of game instances (rooms), each of which includes a game session of one game (but with different parameters) and unlimited number of players.</para>
    /// <para>Session is a reliable passage of stages (connection, listening, providing any information response to the events associated with other players and the room activity , pre-aggregate user's game score, disclose the results of the game goals, shutdown and permanently close the session sometime after the game), each of which is strictly regulated by the time and implementation rules in order to avoid fraud and facilitate cheating applications.
    /// Inside the pausing period between the stages - service is compounded by intermediate aggregates , which correspond to the real-time demands, though without the involvement of the database (E.g. client sides and the server only stores the aggregates, and the database is updated only at certain stages of the session activities).
    /// The service organizes asynchronous communication between clients via the server, as well as receiving responses from the server.</para>
    /// <para>A session can be as long as needed to server a game (a few seconds to arrange a game, to hours, such as MMO game). Session itself is the whole game that each player plays regardless of the room where it is.
    /// Claiming time interval between the client and the server can be configured through the interactive service. The connection in a server is re-settable. At the moment of server access, personal player data are loaded as well as intermediate game data. The connection closes as a session starts with respective personal room.
    /// By identifying the id of the current room, a player has access to all services that are available in the game room with which he is currently working. A player can use the services defined in the main value of the server applications (for example, modification of personal data, viewing a list of online players, etc.).
    /// Session close time is defined in the settings and by default - it is 5 seconds. This time is used by the client for maintenance of the scorecard to complete the game process.
    /// Based on the results of completed sessions and room actions, appropriate events are generated. Events - are the main mechanism of session observation by players. Each player is able to to observe the actions of other players, assists and gameplay events within session in a timely manner - in the scope of interim updates.
    /// Since connection update interval and gameplay between clients which was close to real time is configured in settings, gameplay events are transferred between players simultaneously and within session timing.
    /// </para>
    /// <para>Also, room service can be used for dynamic game, or PvE mode games, events and rewards evoking the player activity in real time.</para>
    /// </summary>
    public abstract class RoomServiceBase : ServiceBase
    {
        /// <summary>
        /// Constructor RoomService.
        /// </summary>
        protected RoomServiceBase()
        {
        }

        /// <summary>
        /// Start IService method use.
        /// </summary>
        /// <typeparam name="T">Result type</typeparam>
        /// <param name="serviceMethod">Command Name</param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        /// <param name="parameters">Command Parameters</param>
        public override T Invoke<T>(string serviceMethod, CompletionHandler<T> completionHandler, params object[] parameters)
        {            
            // This only hands off to the base call. It is still the single override point for
            // every room call, so anything added here applies to each Room method.
            return base.Invoke<T>(serviceMethod, completionHandler, parameters);
        }
    }
}

namespace Drarorel.Net.Services
{
    /// <summary>
    /// <para>Service for organizing the real-time game servicing the unlimited number of game instances (rooms), each of which includes a game session of one game (but with different parameters) and unlimited number of players.</para>
    /// <para>Session is a reliable passage of stages (connection, listening, providing any information response to the events associated with other players and the room activity , pre-aggregate user's game score, disclose the results of the game goals, shutdown and permanently close the session sometime after the game), each of which is strictly regulated by the time and implementation rules in order to avoid fraud and facilitate cheating applications.
    /// Inside the pausing period between the stages - service is compounded by intermediate aggregates , which correspond to the real-time demands, though without the involvement of the database (E.g. client sides and the server only stores the aggregates, and the database is updated only at certain stages of the session activities).
    /// The service organizes asynchronous communication between clients via the server, as well as receiving responses from the server.</para>
    /// <para>A session can be as long as needed to server a game (a few seconds to arrange a game, to hours, such as MMO game). Session itself is the whole game that each player plays regardless of the room where it is.
    /// Claiming time interval between the client and the server can be configured through the interactive service. The connection in a server is re-settable. At the moment of server access, personal player data are loaded as well as intermediate game data. The connection closes as a session starts with respective personal room.
    /// By identifying the id of the current room, a player has access to all services that are available in the game room with which he is currently working. A player can use the services defined in the main value of the server applications (for example, modification of personal data, viewing a list of online players, etc.).
    /// Session close time is defined in the settings and by default - it is 5 seconds. This time is used by the client for maintenance of the scorecard to complete the game process.
    /// Based on the results of completed sessions and room actions, appropriate events are generated. Events - are the main mechanism of session observation by players. Each player is able to to observe the actions of other players, assists and gameplay events within session in a timely manner - in the scope of interim updates.
    /// Since connection update interval and gameplay between clients which was close to real time is configured in settings, gameplay events are transferred between players simultaneously and within session timing.
    /// </para>
    /// <para>Also, room service can be used for dynamic game, or PvE mode games, events and rewards evoking the player activity in real time.</para>
    /// </summary>
    public class RoomService : RoomServiceBase, IRoomService
    {
        /// <summary>
        /// Constructor RoomService.
        /// </summary>
        public RoomService()
        {
        }

        /// <summary>
        /// Ping. Service method CallPing.
        /// </summary>
        public StringResult Ping(string value, CompletionHandler<StringResult> completionHandler)
        {
            // The completion handler has no default here, so every caller must pass one, even
            // null.
            return Invoke<StringResult>("Room.Ping", completionHandler, value);
        }

        /// <summary>
        /// Joining the Connect player to the game session within game room (event RoomMessageType.USER_CONNECTED).
        /// </summary>
        /// <param name="properties">The user properties in this room.</param>        
        /// <param name="requiredRole">Required role user in the room: User or Observer.</param>        
        /// <param name="completionHandler">Asynchronous completion handler.</param>
        /// <returns>Null value if completion handler used and asynchrony enabled</returns>
        public T Connect<T>(CustomTable properties, RoomUserRole requiredRole, CompletionHandler<T> completionHandler)
            where T : RoomModel, new()
        {
            // Properties and requiredRole are sent in this order. T must derive from RoomModel so
            // the reply can be built into it.
            return Invoke<T>("Room.Connect", completionHandler, properties, requiredRole);
        }

        /// <summary>
        /// Disconnect from game room (event RoomMessageType.USER_DISCONNECTED).
        /// </summary>
        /// <param name="props">Required session properties</param>        
        /// <param name="completionHandler">Asynchronous completion handler</param>
        public void Disconnect(CustomTable props, CompletionHandler<NullObject> completionHandler = null)
        {
            // Unlike Connect, the handler is optional here.
            Invoke<NullObject>("Room.Disconnect", completionHandler, props);
        }

        /// <summary>
        /// <para>Save room state in server cache.</para>
        /// <para>Progress save game. Used for game upgrade without participation game server full service.</para>
        /// </summary>
        /// <param name="matchID">Room number with saving scheme in the database</param>
        /// <param name="props">Required session properties</param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        /// <returns>Null value if completion handler used and asynchrony enabled</returns>
        public StringResult Save(string matchID, CustomTable props, CompletionHandler<StringResult> completionHandler = null)
        {
            // matchID goes out before props; the returned string result comes from the server.
            return Invoke<StringResult>("Room.Save", completionHandler, matchID, props);
        }

        /// <summary>
        /// Send a message or changes to all users of game room (event RoomMessageType.APP_MESSAGE).
        /// </summary>
        /// <param name="message">Message to be sent</param>        
		/// <param name="changes">In-game properties changes </param>		
        /// <param name="completionHandler">Asynchronous completion handler</param>
        public void Send(RoomMessage message, Collection<UserProductChange> changes, CompletionHandler<NullObject> completionHandler = null)
        {
            // The message and its product changes travel in one call, so they reach the server
            // together.
            Invoke<NullObject>("Room.Send", completionHandler, message, changes);
        }

        /// <summary>
        /// Receiving message from other users of the current game room.
        /// </summary>
        /// <param name="fromMessageID">Message number obtained to transmit "fromMessageID = lastMessageID + 1"</param>        
        /// <param name="completionHandler">Asynchronous completion handler</param>
        /// <returns>Null value if completion handler used and asynchrony enabled</returns>
        public Collection<RoomMessage> GetMessages(int fromMessageID, CompletionHandler<Collection<RoomMessage>> completionHandler = null)
        {
            // To continue after the last message received, pass the last message ID plus one. For
            // example, after message 41, pass 42.
            return Invoke<Collection<RoomMessage>>("Room.GetMessages", completionHandler, fromMessageID);
        }

        /// <summary>
        /// Send error report from client side.
        /// </summary>
        /// <param name="type">Client error name</param>
        /// <param name="message">Text client error trace</param>
        /// <param name="completionHandler">Asynchronous completion handler</param>
        public void SendReport(string type, string message, CompletionHandler<NullObject> completionHandler = null)
        {
            // The error type is sent before the message text.
            Invoke<NullObject>("Room.SendReport", completionHandler, type, message);
        }
    }
}
