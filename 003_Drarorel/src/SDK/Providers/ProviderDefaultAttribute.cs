/*
 * Marks a class as the default implementation, either of a named settings section or of a type.
 * Each constructor sets only its own field and leaves the other one null.
 */
namespace Drarorel.SDK.Providers
{
    using System;

    [AttributeUsageAttribute(AttributeTargets.Class)]
    public class ProviderDefaultAttribute : Attribute
    {
        public readonly Type DefaultImplementationOfType;
        public String defaultImplementationOfSection;

        public ProviderDefaultAttribute(String defaultImplementationOfSection)
        {
            this.defaultImplementationOfSection = defaultImplementationOfSection;
        }

        public ProviderDefaultAttribute(Type defaultImplementationOfType)
        {
            this.DefaultImplementationOfType = defaultImplementationOfType;
        }

        /// <summary>
        /// Reads DefaultImplementationOfType by reflection from an object; the object must be a
        /// ProviderDefaultAttribute, or GetValue throws.
        /// </summary>
        public static Type GetDefaultImplementationOfType(object attribute)
        {
            return (Type)typeof(ProviderDefaultAttribute).GetField("DefaultImplementationOfType").GetValue(attribute);
        }
    }
}
