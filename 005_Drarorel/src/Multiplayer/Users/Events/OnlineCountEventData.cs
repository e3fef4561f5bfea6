namespace Drarorel.Multiplayer.Users.Events
{
    using Drarorel.Collections;
    using Drarorel.Principal;
    using Drarorel.Serialization;

    using System;


    /// <summary>
    /// Represents an event data of online count in the form of dictionary structure
    /// </summary>
    [Serializable]
    public sealed class OnlineCountEventData : UserOnlineCount, IEventData
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnlineCountEventData"/> class.
        /// </summary>
        public OnlineCountEventData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OnlineCountEventData"/> class.
        /// </summary>
        public OnlineCountEventData(Counter root, int total, int domain) : base(root, total, domain)
        {
        }
        #endregion
    }
}
