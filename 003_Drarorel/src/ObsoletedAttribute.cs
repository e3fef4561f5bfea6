namespace Drarorel {
    
    using System;

    /// <summary>
    /// Marks an element as obsoleted since the specified version.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class ObsoletedAttribute : Attribute {
        /// <summary>
        /// Version is a plain integer, compared by whoever reads the attribute.
        /// </summary>
        public readonly int Version;
        public readonly string Message;

        public ObsoletedAttribute(int version, string message = null) {
            this.Version = version;
            this.Message = message;
        }
    }
}
