namespace Drarorel.Utilities
{
    /// <summary>
    /// A serializable class implement the upper 4 general methods (Serialize/Deserialize)
    /// </summary>
    public enum PersistTypes : byte
    {
        /// <summary>
        /// No serialization available for this class
        /// </summary>
        None = 0, 

        /// <summary>
        /// Serialize/Deserialize is implemented in a simple way
        /// </summary>
        Simple,

        /// <summary>
        /// Serialize/Deserialize is implemented and manage a multi version control
        /// </summary>
        MemoryMapped 
    }
}
