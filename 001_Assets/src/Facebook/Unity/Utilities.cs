namespace Facebook.Unity
{
    using System;

    /// <summary>
    /// Time helpers shared with the game.
    /// </summary>
    public static class Utilities
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Whole seconds from 1970-01-01 00:00 to the given time, e.g. 1970-01-02 gives 86400. The
        /// time is taken as UTC whatever its Kind.
        /// </summary>
        public static long TotalSeconds(DateTime dateTime)
        {
            return (long)(dateTime - UnixEpoch).TotalSeconds;
        }
    }
}
