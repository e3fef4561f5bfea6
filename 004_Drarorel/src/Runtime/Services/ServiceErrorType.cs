/*
 * Byte-backed error codes for service calls, each with an explicit value; the values fall into
 * blocks with unused gaps, for example 0x05 to 0x09 and 0x18 to 0x1A.
 */
namespace Drarorel.Runtime.Services {
    public enum ServiceErrorType : byte {
        /// <summary>
        /// The type has no [Flags] attribute, so codes are single values: a number with no member,
        /// such as 0x03, comes out of ToString as its digits.
        /// </summary>
        None                                    = 0x00,
        PermissionDenied                        = 0x01,
        ContentLengthOutOfRange                 = 0x02,
        HttpMethodNotSupported                  = 0x04,
 
        /// <summary>
        /// Each block starts at its own value: 0x0A is 10, 0x14 is 20 and 0x1B is 27.
        /// </summary>
        VersionNotSupported                     = 0x0A,
        LastReadEventIDIsRequired               = 0x0B,

        SessionRequired                         = 0x14,
        SessionBad                              = 0x15,
        SessionExpireIntervalIsOutOfRange       = 0x16,
        SessionCometIDIsInvalid                 = 0x17,

        RequestHeaders                          = 0x1B,
        RequestEncode                           = 0x1C,
        Request                                 = 0x1D,
        RequestMethod                           = 0x1E,
        RequestParameters                       = 0x1F,

        Maintenance                             = 0x28,
        Application                             = 0x32,
        ApplicationMethod                       = 0x33,

        /// <summary>
        /// The block from 0x80 (128) runs without a gap through 0x9A, since the codes below
        /// continue one after another.
        /// </summary>
        Offline                                 = 0x80,
        RequestTimeOut                          = 0x81,
        Deserialize                             = 0x82,
        RequestFail                             = 0x83,

        // Further client-side and session error kinds, numbered from the next free value.
        Unknown                                 = 0x84,
        GenericError                            = 0x85,
        Timeout                                 = 0x86,
        ConnectionLost                          = 0x87,
        InvalidState                            = 0x88,
        MissingEndPoint                         = 0x89,
        ResponseParseError                      = 0x8A,
        Assertion                               = 0x8B,
        ErrorCommunication                      = 0x8C,
        ErrorTimeout                            = 0x8D,
        ApiObsolete                             = 0x8E,
        OperationFailure                        = 0x8F,
        SessionReleased                         = 0x90,
        ServerError                             = 0x91,
        ServerFatalError                        = 0x92,
        ClientFatalEror                         = 0x93,
        LoggedOut                               = 0x94,
        RemoteOffline                           = 0x95,
        RestoreAttempt                          = 0x96,
        ResetStateError                         = 0x97,
        TokenExpired                            = 0x98,
        UnexpectedError                         = 0x99,
        /// <summary>
        /// A member added without a value takes the previous value plus one, here 0x9B, and the
        /// byte base type allows nothing above 0xFF.
        /// </summary>
        Cancelled                               = 0x9A,


    }
}
