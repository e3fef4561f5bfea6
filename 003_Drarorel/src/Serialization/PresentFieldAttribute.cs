/*
 * Marks a field, at most once, with a Type that is kept in the public Type field.
 */
namespace Drarorel.Serialization
{
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
    public sealed class PresentFieldAttribute : System.Attribute
    {
        public readonly System.Type Type;

        public PresentFieldAttribute(System.Type type)
        {
            this.Type = type;
        }
    }
}
