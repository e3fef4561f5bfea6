/*
 * Exception for serialization failures. It can be created only through the Create factories,
 * because the constructor is private.
 */
namespace Drarorel.Serialization
{
    /// <summary>
    /// Errors information die to failed serialization or deserialization process
    /// </summary>
    [System.Serializable]
    public sealed class SerializationException : System.Exception
    {
        private SerializationException(string message)
            : base(message)
        {
        }

        public static SerializationException Create(string message)
        {
            return new SerializationException(message);
        }
        public static SerializationException Create(string format, params object[] args)
        {
            // The message is built with string.Format, so a format that refers to missing
            // arguments throws FormatException here.
            return new SerializationException(string.Format(format, args));
        }

        /// <summary>
        /// Overload resolution picks this only for Item arguments. Each item's Name and Value is
        /// copied into Exception.Data, whose Add throws ArgumentException on a duplicate name.
        /// </summary>
        public static SerializationException Create(string message, params Item[] items)
        {
            var exception = new SerializationException(message);
            // A null items array gives a plain exception with no data entries.
            if (items != null)
            {
                foreach (Item item in items)
                {
                    exception.Data.Add(item.Name, item.Value);
                }
            }
            return exception;
        }
    }
}
