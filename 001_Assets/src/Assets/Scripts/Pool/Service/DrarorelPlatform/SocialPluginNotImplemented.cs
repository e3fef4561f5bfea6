/*
 * Declares a serializable exception with the usual constructors, carrying an optional message and
 * inner exception.
 */
namespace Assets.Scripts.Pool.Service.DrarorelPlatform
{
    [System.Serializable]
    public class SocialPluginNotImplemented : System.Exception
    {
        public SocialPluginNotImplemented () { }
        public SocialPluginNotImplemented (string message) : base(message) { }
        public SocialPluginNotImplemented (string message, System.Exception inner) : base(message, inner) { }
        /// <summary>
        /// Deserialization constructor: hands the stored data to the base Exception so its state is
        /// restored.
        /// </summary>
        protected SocialPluginNotImplemented (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context) { }
    }
}
