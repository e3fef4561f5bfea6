namespace Drarorel
{
    public enum ContentFormat : byte
    {
        /// <summary>
        /// Used for Invoke&lt;ServiceResponse&gt; when no specific content format is set. Not supported as content format.
        /// </summary>
        Unknown,
        Binary,
        Json,
        /// <summary>
        /// The Javascript format is much smaller than Json format. The Binary is not always smaller.
        /// </summary>
        Javascript,
        /// <summary>
        /// When using UnsafeBinary the data container will create new, but compatible with existing, objects everytime a request is created to the server. This is achieved by reading the object type and id before reading the data.
        /// </summary>
        UnsafeBinary,
        /// <summary>
        /// Other names of Json: the text form that tables and lists parse and print, and the format
        /// of a request that sets none (the configuration's default is json).
        /// </summary>
        JSON = Json,
        Serialized = Json,
        Default = Json
    }
}
