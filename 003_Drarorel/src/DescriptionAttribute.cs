/*
 * Holds one or more description lines and joins them on request with a separator chosen by the
 * caller.
 */
namespace Drarorel {
    
    using System;

    /// <summary>
    /// Indicates a description for a type, member or parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class DescriptionAttribute : Attribute {

        private readonly string[] lines;
        
        public DescriptionAttribute(string message) {
            this.lines = new[] { message };
        }
        
        public DescriptionAttribute(params string[] lines) {
            this.lines = lines;
        }

        public string GetDescription(string newLineSeparator) {
            if (lines == null) {
                return null;
            }
            // A single line is returned as is. For example, lines "a" and "b" with separator "; "
            // give "a; b".
            return lines.Length == 1 ? lines[0] : string.Join(newLineSeparator, lines);
        }
    }
}
