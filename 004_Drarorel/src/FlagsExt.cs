using System;

namespace Drarorel
{
    /// <summary>
    /// Flag tests on [Flags] enums: true when every bit of flag is set in value.
    /// </summary>
    public static class FlagsExt
    {
        public static bool Has<T>(this T value, T flag) where T : struct, Enum
        {
            return value.HasFlag(flag);
        }

        public static bool Contains<T>(this T value, T flag) where T : struct, Enum
        {
            return value.HasFlag(flag);
        }
    }
}
