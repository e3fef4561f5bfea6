namespace Drarorel.Serialization
{
    /// <summary>
    /// Declares a named field with a Type and a description that defaults to an empty string. A
    /// class can carry any number of these.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public sealed class VirtualFieldAttribute : System.Attribute
    {
        public readonly string Name;
        public readonly System.Type Type;
        public readonly string Description;

        public VirtualFieldAttribute(string name, System.Type type, string description = "")
        {
            this.Name = name;
            this.Type = type;
            this.Description = description;
        }
    }
}
