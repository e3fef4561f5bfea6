namespace Drarorel.Runtime.Services
{
    /// <summary>
    /// Service error codes
    /// </summary>
    public enum ServiceErrorType : byte
    {
        /// <summary>
        /// No error (Success) = 0
        /// </summary>
        None = 0,

        /// <summary>
        /// Account banned = 1
        /// </summary>
        PermissionDenied = 1,
        /// <summary>
        /// Request data too large = 2
        /// </summary>
        ContentLengthOutOfRange = 2,
        /// <summary>
        /// Request http method not supported = 4
        /// </summary>
        HttpMethodNotSupported = 4,

        /// <summary>
        /// Unsupported Client/Server version = 10
        /// </summary>
        NotSupportedVersion = 10,
        /// <summary>
        /// Event sync problem = 11
        /// </summary>
        RequiredLastReadEventID = 11, 

        /// <summary>
        /// Unintialized Session = 20
        /// </summary>
        SessionRequired = 20,
        /// <summary>
        /// Invalid session (nor found File, nor DB, nor Cache) = 21
        /// </summary>
        SessionBad = 21,
        /// <summary>
        /// Invalid session expiration interval = 22
        /// </summary>
        SessionExpirationInterval = 22,
        /// <summary>
        /// Invalid session comet registration = 23
        /// </summary>
        SessionCometID = 23,

        /// <summary>
        /// Client is not providing required metadata (headers)
        /// </summary>
        RequestHeaders = 27,
        /// <summary>
        /// Invalid request data
        /// </summary>
        RequestEncode = 28,

        /// <summary>
        /// HTTP Request is not correct
        /// </summary>
        Request = 29,
        /// <summary>
        /// Method name is not correct
        /// </summary>
        RequestMethod = 30,
        /// <summary>
        /// Method parameters are fail
        /// </summary>
        RequestParameters = 31,

        /// <summary>
        /// In offline mode = 40
        /// </summary>
        Maintenance = 40,
        /// <summary>
        /// Application-level failures, 50 and 51, carry no comment of their own; keep their values
        /// fixed.
        /// </summary>
        Application = 50,
        ApplicationMethod = 51,

        /// <summary>
        /// Disconected yet, abort all requests with this error
        /// </summary>
        Offline = 128,
        /// <summary>
        /// Connection lost or time out limit exceeded
        /// </summary>
        TimeOut = 129,
        /// <summary>
        /// Response data corruption while deserializing
        /// </summary>
        Deserialize = 130,
        /// <summary>
        /// Default to null or Customized before invoke
        /// </summary>
        ServiceInvokeFail = 131
    }
}
