namespace Drarorel {
    
    using System;

    /// <summary>
    /// Declares the assembly that will register native services.
    ///    [assembly: AssemblyRegisterAttribute()]
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class AssemblyRegisterAttribute : Attribute {
        /// <summary>
        /// Declares the assembly that will register native services.
        /// </summary>
        public AssemblyRegisterAttribute() {
        }
    }
}
