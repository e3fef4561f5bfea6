using System;
using System.Globalization;

namespace Drarorel
{
    /// <summary>
    /// Id of a room or an event: a number, written as its decimal text on the wire. The value
    /// UndefinedNumber (0, also the default) is the missing id, for which IsNull is true and the
    /// builders write null.
    /// </summary>
    [Serializable]
    public struct Identifier : IEquatable<Identifier>
    {
        public const long UndefinedNumber = 0L;
        /// <summary>
        /// User id of the computer player in a room, the first of the ids 1-999 that
        /// UserHelper.IsComputer reports.
        /// </summary>
        public const long Computer = 1L;

        public static readonly Identifier Undefined = new Identifier(UndefinedNumber);

        private readonly long index;

        public Identifier(long index)
        {
            this.index = index;
        }

        public long Index { get { return index; } }

        public bool IsNull { get { return index == UndefinedNumber; } }

        /// <summary>
        /// Reads the decimal text. Null, empty or bad text throws with throwEx, else gives Undefined.
        /// </summary>
        public static Identifier Parse(string value, bool throwEx)
        {
            long index;
            if (value != null && long.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                return new Identifier(index);
            if (throwEx && !string.IsNullOrEmpty(value))
                throw new FormatException("Invalid identifier '" + value + "'!");
            if (throwEx && value == null)
                throw new ArgumentNullException("value");
            return Undefined;
        }

        public bool Equals(Identifier other) { return index == other.index; }
        public override bool Equals(object obj) { return obj is Identifier && Equals((Identifier)obj); }
        public override int GetHashCode() { return index.GetHashCode(); }

        public static bool operator ==(Identifier a, Identifier b) { return a.index == b.index; }
        public static bool operator !=(Identifier a, Identifier b) { return a.index != b.index; }

        public override string ToString()
        {
            return index.ToString(CultureInfo.InvariantCulture);
        }
    }
}
