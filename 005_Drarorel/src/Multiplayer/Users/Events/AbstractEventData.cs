namespace Drarorel.Multiplayer.Users.Events
{
    using Drarorel.Principal;
    using Drarorel.Serialization;
    using Drarorel.Utilities;


    #region Class

    /// <summary>
    /// The base user event 
    /// </summary>
    public abstract class AbstractEventData : IEventData
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractEventData"/> class.
        /// </summary>
        protected AbstractEventData()
        {
        }
        #endregion

        #region Server side implementation of ISerializable

        /// <summary>
        /// Serialization is not supported on this base type, and both methods always throw; a
        /// subclass has to provide its own.
        /// </summary>
        void ISerializable.Serialize(Builder builder)
        {
            throw ExceptionUtil.CreateNotSupported(this);
        }

        void ISerializable.Deserialize(Parser parser)
        {
            throw ExceptionUtil.CreateNotSupported(this);
        }
        #endregion
    }
    #endregion
}
