/*
 * Parameterless marker attribute for classes that carries no data.
 */
namespace Drarorel.SDK.Providers
{
    using System;

    [AttributeUsageAttribute(AttributeTargets.Class)]
    public class ProviderEditorAttribute : Attribute
    {
        public ProviderEditorAttribute()
        {
        }
    }
}
