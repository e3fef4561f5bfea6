/*
 * URL encoding helpers: hex digit conversion both ways, a test for characters allowed unescaped in
 * a URL, and escaping of spaces as %20.
 */
namespace System.Web.Util
{
    internal static class HttpEncoderUtility
    {
        /// <summary>
        /// Accepts both letter cases; non-hex characters give -1, e.g. 'C' gives 12.
        /// </summary>
        public static int HexToInt(char h)
        {
            return (h >= '0' && h <= '9') ? (h - '0') : ((h >= 'a' && h <= 'f') ? ((h - 'a') + 10) : ((h >= 'A' && h <= 'F') ? ((h - 'A') + 10) : -1));
        }

        /// <summary>
        /// 0–9 map to '0'–'9' and 10–15 to lowercase 'a'–'f', e.g. 11 gives 'b'.
        /// </summary>
        public static char IntToHex(int n)
        {
            if (n <= 9)
            {
                return (char)(n + 48);
            }
            return (char)((n - 10) + 0x61);
        }

        /// <summary>
        /// Only ASCII letters, digits and the seven listed punctuation marks count as safe.
        /// </summary>
        public static bool IsUrlSafeChar(char ch)
        {
            if (((ch >= 'a') && (ch <= 'z')) || ((ch >= 'A') && (ch <= 'Z')) || ((ch >= '0') && (ch <= '9')))
            {
                return true;
            }
            switch (ch)
            {
                case '(':
                case ')':
                case '*':
                case '-':
                case '.':
                case '!':
                case '_':
                    {
                        return true;
                    }
            }

            return false;
        }

        internal static string UrlEncodeSpaces(string str)
        {
            // Null and space-free strings come back unchanged.
            if ((str != null) && (str.IndexOf(' ') >= 0))
            {
                str = str.Replace(" ", "%20");
            }
            return str;
        }
    }
}
