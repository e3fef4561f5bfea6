using System;

namespace Drarorel
{
    /// <summary>
    /// Marks a class of which the application keeps a single instance.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class SingletonAttribute : Attribute
    {
    }
}
