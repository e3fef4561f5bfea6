/*
 * Wraps a string value with helpers for length, emptiness, quote stripping and byte conversion,
 * and provides shared Null, Empty and Void instances. UnknownExt.IsEmpty extends the emptiness
 * check to null references.
 */
using System;

using Drarorel.Serialization;
using Drarorel.Serialization.Generic;
using Drarorel.Utilities;

namespace Drarorel {
    public static class UnknownExt {
        public static bool IsEmpty(this Unknown u) {
            return u == null || u.IsEmpty;
        }
    }

    [Serializable]
    public class Unknown : IDisposable, ISerializable {

        internal static readonly Type TYPE = typeof(Unknown);

        /// <summary>
        /// These instances are shared. Replace and Dispose change the instance they are called on,
        /// so calling them on these affects every user.
        /// </summary>
        public static readonly Unknown Null = new Unknown((string)null);
        public static readonly Unknown Empty = new Unknown(String.Empty);
        public static readonly Unknown Void = new Unknown("{}");

        private readonly UnknownTypes type;
        private string value;

        public Unknown() {
        }
        public Unknown(Unknown obj) {
            this.type = obj.type;
            this.value = obj.value;
        }
        public Unknown(string value) {
            this.type = UnknownTypes.String;
            this.value = value;
        }
        public Unknown(byte[] value) {
            this.type = UnknownTypes.String;
            this.value = StringUtil.ToString(value);
        }

        /// <summary>
        /// Returns false when either value is null, so two null-valued instances are not equal;
        /// lengths are compared before the string contents.
        /// </summary>
        public static bool Equals(Unknown a, Unknown b) {
            return a.value != null && b.value != null
                && a.Length.Equals(b.Length) && StringUtil.IsEquals(a.value, b.value);
        }

        public int Length {
            get { return (value != null) ? value.Length : 0; }
        }
        internal bool IsEmpty {
            get { return String.IsNullOrEmpty(value); }
        }
        private bool IsNotEmpty {
            get { return (String.IsNullOrEmpty(value) == false); }
        }

        public void Dispose() {
            value = null;
        }

        /// <summary>
        /// Changes this instance and returns it rather than a copy; a null value is left unchanged.
        /// </summary>
        public Unknown Replace(string oldValue, string newValue) {
            if (value != null) {
                value = value.Replace(oldValue, newValue);
            }

            return this;
        }
        public byte[] ToBytes() {
            return StringUtil.ToBytes(value);
        }
        /// <summary>
        /// With onlyBodyIfString, a value wrapped in double quotes loses them: a four-character
        /// quoted ab gives ab via Substring(1, 2). Any other value is returned unchanged.
        /// </summary>
        public string ToString(bool onlyBodyIfString) {

            return (onlyBodyIfString && Length > 0 && value[0] == '"' && value[Length - 1] == '"')
                ? value.Substring(1, Length - 2)
                : value;
        }
        public string ToString(string defaultValue) {
            return (!StringUtil.IsNullOrEmpty(value) ? value : defaultValue);
        }
        public override string ToString() {
            return value;
        }

        /// <summary>
        /// ISerializable is implemented, but both Serialize and Deserialize throw
        /// NotSupportedException.
        /// </summary>
        public void Serialize(Builder builder) {
            throw new NotSupportedException();
        }
        public void Deserialize(Parser parser) {
            throw new NotSupportedException();
        }
    }
}
