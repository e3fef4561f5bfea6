namespace Drarorel.Multiplayer.Plugins.Social.Commands
{
    using Drarorel.Collections;
    using Drarorel.Serialization;
    using Drarorel.Utilities;

    using System;

    #region Class

    /// <summary>
    /// Класс социального плагина команд, отправялемыйх через notification.
    /// </summary>
    public class SocialPluginCommand : Serializable
    {
        /// <summary>
        /// Инициализирует экземпляр класса <see cref="SocialPluginCommand" />.
        /// </summary>
        public SocialPluginCommand()
        {
        }

        #region Implementation of IBinary

        /// <summary>
        /// The base command has no fields of its own, so it writes nothing and reads nothing.
        /// </summary>
        public override void Serialize(Builder builder)
        {
        }

        public override void Deserialize(Parser parser)
        {
        }

        #endregion
    }

    #endregion
}
