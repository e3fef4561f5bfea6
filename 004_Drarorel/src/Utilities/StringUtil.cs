using System;
using System.Text;

namespace Drarorel.Utilities
{
    /// <summary>
    /// String tests and the conversions between text and bytes. Text encodings (Utf8, Ascii,
    /// Ansi, Unicode) turn bytes into characters; Base16/Hex and Base64 write the bytes as text.
    /// </summary>
    public static class StringUtil
    {
        private static readonly Encoding Ansi = Encoding.Latin1;
        private static readonly char[] ArraySeparators = new[] { ',', ';' };

        public static bool IsNullOrEmpty(this string value)
        {
            return value == null || value.Length == 0;
        }

        public static bool IsEmptyOrNull(string value)
        {
            return IsNullOrEmpty(value);
        }

        public static bool IsNotNullOrEmpty(this string value)
        {
            return value != null && value.Length > 0;
        }

        /// <summary>
        /// Ordinal comparison; two nulls are equal, null and "" are not.
        /// </summary>
        public static bool IsEquals(this string a, string b, bool ignoreCase = false)
        {
            return string.Equals(a, b, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// Null for an empty string, so optional text fields go out as missing, not as "".
        /// </summary>
        public static string NullIfEmpty(this string value)
        {
            return IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// Ordinal search of part in value; false where either is null.
        /// </summary>
        public static bool ContainsPtr(this string value, string part)
        {
            return Contains(value, part);
        }

        /// <summary>
        /// Every backslash becomes '/'.
        /// </summary>
        public static string ConvertToUnixPathDelimiters(this string path)
        {
            return path.Replace('\\', '/');
        }

        /// <summary>
        /// Both '/' and backslash become the separator of the running system.
        /// </summary>
        public static string ConvertToOsPathDelimiters(this string path)
        {
            return path.Replace('/', System.IO.Path.DirectorySeparatorChar).Replace('\\', System.IO.Path.DirectorySeparatorChar);
        }

        public static bool StartsWith(string value, string prefix, bool ignoreCase = false)
        {
            return value != null && prefix != null && value.StartsWith(prefix, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        public static bool Contains(string value, string part, bool ignoreCase = false)
        {
            return value != null && part != null && value.IndexOf(part, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
        }

        public static bool ContainsOfAny(string value, params string[] parts)
        {
            if (value == null || parts == null) return false;
            foreach (string part in parts)
            {
                if (Contains(value, part)) return true;
            }
            return false;
        }

        /// <summary>
        /// The value, or defaultValue where it is null or empty (with trim, also where it is only
        /// white space).
        /// </summary>
        public static string Empty(string value, string defaultValue = "", bool trim = false)
        {
            if (value != null && trim) value = value.Trim();
            return IsNullOrEmpty(value) ? defaultValue : value;
        }

        /// <summary>
        /// Cuts the text to at most maxLength characters; a shorter or null value is returned as is.
        /// </summary>
        public static string Trim(this string value, int maxLength)
        {
            return value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        public static string Intern(string value)
        {
            return value == null ? null : string.Intern(value);
        }

        /// <summary>
        /// A hash that stays the same across runs and machines (the runtime's string hash does
        /// not), so it can serve as an id sent to the server.
        /// </summary>
        public static int ToHashCode(this string value, bool ignoreCase = false)
        {
            if (value == null) return 0;
            unchecked
            {
                int hash = 0;
                foreach (char c in value)
                {
                    hash = hash * 31 + (ignoreCase ? char.ToLowerInvariant(c) : c);
                }
                return hash;
            }
        }

        /// <summary>
        /// Splits a list written as "a, b; c" into its trimmed, non-empty items; null for an empty
        /// value.
        /// </summary>
        public static string[] ToArray(string value)
        {
            if (IsNullOrEmpty(value)) return null;
            string[] parts = value.Split(ArraySeparators, StringSplitOptions.RemoveEmptyEntries);
            int count = 0;
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                if (part.Length > 0) parts[count++] = part;
            }
            Array.Resize(ref parts, count);
            return parts;
        }

        public static string ToString(byte[] value)
        {
            return ToString(value, EncodingMode.Utf8, 0, -1);
        }

        public static string ToString(this byte[] value, EncodingMode mode)
        {
            return ToString(value, mode, 0, -1);
        }

        /// <summary>
        /// Decodes count bytes from offset (count -1: up to the end). A null array gives null.
        /// </summary>
        public static string ToString(this byte[] value, EncodingMode mode, int offset, int count)
        {
            if (value == null) return null;
            if (count < 0) count = value.Length - offset;
            switch (mode)
            {
                case EncodingMode.Ascii: return Encoding.ASCII.GetString(value, offset, count);
                case EncodingMode.Ansi: return Ansi.GetString(value, offset, count);
                case EncodingMode.Unicode: return Encoding.Unicode.GetString(value, offset, count);
                case EncodingMode.Base16: return Convert.ToHexString(value, offset, count);
                case EncodingMode.Base64:
                case EncodingMode.Base64Unicode: return Convert.ToBase64String(value, offset, count);
                default: return Encoding.UTF8.GetString(value, offset, count);
            }
        }

        public static string AsciiToString(this byte[] value)
        {
            return ToString(value, EncodingMode.Ascii, 0, -1);
        }

        public static byte[] ToBytes(this string value)
        {
            return ToBytes(value, EncodingMode.Utf8);
        }

        /// <summary>
        /// Encodes the text; for Base16 and Base64 the text is decoded back into its bytes. A null
        /// string gives null.
        /// </summary>
        public static byte[] ToBytes(this string value, EncodingMode mode)
        {
            if (value == null) return null;
            switch (mode)
            {
                case EncodingMode.Ascii: return Encoding.ASCII.GetBytes(value);
                case EncodingMode.Ansi: return Ansi.GetBytes(value);
                case EncodingMode.Unicode: return Encoding.Unicode.GetBytes(value);
                case EncodingMode.Base16: return Convert.FromHexString(value);
                case EncodingMode.Base64:
                case EncodingMode.Base64Unicode: return Convert.FromBase64String(value);
                default: return Encoding.UTF8.GetBytes(value);
            }
        }
    }
}
