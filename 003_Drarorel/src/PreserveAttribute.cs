namespace Drarorel {
    
    using System;

    /// <summary>
    /// Specifies that the member should not be removed/optimized.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class PreserveAttribute : Attribute {
    }
}
