/*
 * Marks a provider class with the alias types and interface types it is registered under, both
 * kept as arrays.
 */
namespace Drarorel.Providers
{
    using System;

    [AttributeUsageAttribute(AttributeTargets.Class)]
    public class ProviderRegistrationAttribute : Attribute
    {
        private Type[] aliasTypes;
        private Type[] interfaceTypes;
        private Type parentType;

        /// <summary>
        /// A null argument leaves its array null rather than empty, so readers must check both
        /// properties for null. For example, (typeof(A), null) gives AliasTypes {A} and
        /// InterfaceTypes null.
        /// </summary>
        public ProviderRegistrationAttribute(Type aliasType, Type interfaceType)
        {
            if (aliasType != null)
            {
                aliasTypes = new Type[] { aliasType };
            }
            if (interfaceType != null)
            {
                interfaceTypes = new Type[] { interfaceType };
            }
        }

        /// <summary>
        /// The arrays are stored as passed, not copied, so later changes made by the caller show
        /// through the properties.
        /// </summary>
        public ProviderRegistrationAttribute(Type[] aliasTypes, Type[] interfaceTypes)
        {
            this.aliasTypes = aliasTypes;
            this.interfaceTypes = interfaceTypes;
        }

        public Type[] AliasTypes
        {
            get
            {
                return aliasTypes;
            }
        }

        public Type[] InterfaceTypes
        {
            get
            {
                return interfaceTypes;
            }
        }
    }
}
