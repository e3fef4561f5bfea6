/*
 * One-byte type tags for fields in binary serialization, running from Null at 0 to ByteArray at
 * 50.
 */
using System;

namespace Drarorel.Serialization.Binary
{
    public enum FieldTypeCode : byte
    {
        /// <summary>
        /// Null is zero, so default(FieldTypeCode) is Null.
        /// </summary>
        Null            = 0,
        Object          = 1,

        /// <summary>
        /// Numbering skips values such as 2, 5 and 8; casting one of these gives an unnamed enum
        /// value.
        /// </summary>
        Boolean         = 3,
        Char            = 4,
        Byte            = 6,
        Int16           = 7,
        Int32           = 9,
        Int64           = 11,
        Single          = 13,
        Double          = 14,
        DateTime        = 16,

        String          = 18,
        StringNull      = 19,

        Array           = 20,
        Dictionary      = 22,

        Enum            = 25,
        TimeSpan        = 26,
        Unknown         = 27,
        Identifier      = 28,
        CustomTable     = 29,
        CustomList      = 30,

        ByteArray       = 50
    }
}
