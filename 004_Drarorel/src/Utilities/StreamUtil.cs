namespace Drarorel.Utilities
{
    public static class StreamUtil
    {
        /// <summary>Shared empty body; never write into it.</summary>
        public static readonly byte[] Empty = new byte[0];

        public static bool IsNotNullOrEmpty(byte[] value)
        {
            return value != null && value.Length > 0;
        }
    }
}
