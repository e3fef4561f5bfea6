/*
 * Byte codes naming a serialized field's type; codes up to String (0x12) keep System.TypeCode's
 * numbers, and there are no members for SByte, the unsigned types, DBNull or Decimal.
 */
namespace Drarorel.Serialization.Binary {

    public enum FieldTypeCode : byte {
        //Origin http://msdn.microsoft.com/en-us/library/system.typecode.aspx
        Null                = 0x00,
        Object              = 0x01,
        Boolean             = 0x03,
        Char                = 0x04,
        Byte                = 0x06,
        Int16               = 0x07,
        Int32               = 0x09,
        Int64               = 0x0B,
        Single              = 0x0D,
        Double              = 0x0E,
        DateTime            = 0x10,
        String              = 0x12,
        /// <summary>
        /// 0x13 sits right after String, and from Array (0x14) on the codes are this enum's own.
        /// </summary>
        StringNull          = 0x13,

        Array               = 0x14,
        Dictionary          = 0x16,
        Enum                = 0x19,
        TimeSpan            = 0x1A,
        Unknown             = 0x1B,
        Identifier          = 0x1C,
        CustomTable         = 0x1D,
        CustomList          = 0x1E,

        ByteArray           = 0x32 //eq to 50
    }
}
