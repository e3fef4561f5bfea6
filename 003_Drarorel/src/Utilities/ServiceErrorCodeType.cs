namespace Drarorel.Utilities
{
    /// <summary>
    /// Codes of the errors that ServiceUtil makes itself, in the style of the invoker's codes
    /// ("HTTP", "RESPONSE-PARSE").
    /// </summary>
    public static class ServiceErrorCodeType
    {
        /// <summary>The reply's HTTP status was not OK.</summary>
        public const string ResultError = "RESULT-ERROR";
    }
}
