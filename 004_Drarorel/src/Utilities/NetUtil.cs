using System.Net;

namespace Drarorel.Utilities
{
    public static class NetUtil
    {
        /// <summary>
        /// "\r\n": ends the header line that precedes a message body. Shared; never write into it.
        /// </summary>
        public static readonly byte[] HEADER_DELIMITER = { 13, 10 };

        /// <summary>Spaces become '+', other reserved characters %XX; null stays null.</summary>
        public static string UrlEncode(string value)
        {
            return WebUtility.UrlEncode(value);
        }

        public static string UrlDecode(string value)
        {
            return WebUtility.UrlDecode(value);
        }
    }
}
