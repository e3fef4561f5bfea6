namespace Drarorel {
    
    using System;

    /// <summary>
    /// Indicates that the class is present.
    /// Present classes are represented dynamicaly with <see cref="IPresentData"/> implementation provided.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class PresentClassAttribute : Attribute {
        /// <summary>
        /// The Type given to the constructor, stored unchanged.
        /// </summary>
        public readonly Type Type;

        public PresentClassAttribute(Type type) {
            this.Type = type;
        }
    }
}
