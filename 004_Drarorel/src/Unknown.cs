/*
 * Wraps a single string value, tagged with a type marker, with helpers to measure, compare,
 * rewrite and convert it. The IsEmpty extension lets callers test a reference that may itself be
 * null. Three shared instances hold a null value, an empty string and "{}". Serialize and
 * Deserialize throw NotSupportedException, so instances do not go through the library's Builder
 * and Parser.
 */
using System;

namespace Drarorel
{
    using Drarorel.Serialization;
    using Drarorel.Utilities;

    public static class UnknownExt
    {
        public static Boolean IsEmpty(this Unknown u)
        {
            // Checks the reference first, so calling it on a null variable returns true instead of
            // throwing.
            return u == null || u.IsEmpty;
        }
    }

    [Serializable]
    public class Unknown : IDisposable, ISerializable
    {
        internal static readonly Type TYPE;
        public static readonly Unknown Null;
        public static readonly Unknown Empty;
        public static readonly Unknown Void;

        private readonly UnknownTypes type;
        private String value;

        static Unknown()
        {
            // These are shared instances, and Replace and Dispose change the value in place, so
            // calling either on them changes what every holder sees.
            Null = new Unknown((String)null);
            Empty = new Unknown(String.Empty);
            Void = new Unknown("{}");
            TYPE = typeof(Unknown);
        }

        /// <summary>
        /// Leaves value null and type at its default.
        /// </summary>
        public Unknown() { }

        public Unknown(Unknown obj)
        {
            this.type = obj.type;
            this.value = obj.value;
        }

        public Unknown(String value)
        {
            this.type = UnknownTypes.String;
            this.value = value;
        }

        public Unknown(Byte[] value)
        {
            this.type = UnknownTypes.String;
            // Decodes the bytes as UTF-8 into the stored string.
            this.value = StringUtil.ToString(value, EncodingMode.UTF8, 0, -1);
        }

        public static Boolean Equals(Unknown a, Unknown b)
        {
            // Returns false when either value is null, even when both are. Only values of equal
            // length reach StringUtil.IsEquals.
            if (a.value != null && b.value != null && a.Length == b.Length)
            {
                return StringUtil.IsEquals(a.value, b.value, true);
            }

            return false;
        }

        public Int32 Length
        {
            get { return value == null ? 0 : value.Length; }
        }

        internal Boolean IsEmpty
        {
            get { return String.IsNullOrEmpty(value); }
        }

        private Boolean IsNotEmpty
        {
            get { return !String.IsNullOrEmpty(value); }
        }

        /// <summary>
        /// Clears the value, so Length becomes 0 and IsEmpty true.
        /// </summary>
        public void Dispose()
        {
            value = null;
        }

        public Unknown Replace(String oldValue, String newValue)
        {
            if (value != null)
            {
                value = value.Replace(oldValue, newValue);
            }

            return this;
        }

        public Byte[] ToBytes()
        {
            return StringUtil.ToBytes(value, EncodingMode.UTF8);
        }

        public String ToString(Boolean onlyBodyIfString)
        {
            // Strips one pair of enclosing double quotes when asked. A stored text "abc", quotes
            // included, has length 5 and yields Substring(1, 3), which is abc. Any other value
            // comes back as stored.
            if (onlyBodyIfString && Length > 0 && value[0] == '"' && value[Length - 1] == '"')
            {
                return value.Substring(1, Length - 2);
            }

            return value;
        }

        public String ToString(String defaultValue)
        {
            // Falls back to defaultValue for both a null and an empty value.
            return StringUtil.IsNullOrEmpty(value) ? defaultValue : value;
        }

        public override String ToString()
        {
            return value;
        }

        public void Serialize(Builder builder)
        {
            throw new NotSupportedException();
        }

        public void Deserialize(Parser parser)
        {
            throw new NotSupportedException();
        }
    }
}
