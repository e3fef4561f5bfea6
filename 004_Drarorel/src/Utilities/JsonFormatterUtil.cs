/*
 * Re-indents compact JSON by scanning it one character at a time, tracking nesting depth and
 * whether the scan is inside a string. Whitespace outside strings is dropped, so already indented
 * input is laid out afresh, without any parsing.
 */
using System.Text;

namespace Drarorel.Utilities
{
    public static class JsonFormatterUtil
    {
        /// <summary>
        /// Lays out compact JSON text for reading: one member or item a line, indented by two
        /// spaces a level. Text inside strings is kept as it is.
        /// </summary>
        public static string ToText(string json)
        {
            if (string.IsNullOrEmpty(json)) return json;
            var builder = new StringBuilder(json.Length * 2);
            int level = 0;
            bool inString = false;
            for (int i = 0; i < json.Length; i++)
            {
                char c = json[i];
                if (inString)
                {
                    builder.Append(c);
                    // An escape copies the next character as well, so \" inside a string does not
                    // end it.
                    if (c == '\\' && i + 1 < json.Length) builder.Append(json[++i]);
                    else if (c == '"') inString = false;
                    continue;
                }
                switch (c)
                {
                    case '"':
                        inString = true;
                        builder.Append(c);
                        break;
                    case '{':
                    case '[':
                        builder.Append(c);
                        // {"a":[1,2]} becomes six lines: "a": [ at two spaces, 1, and 2 at four, ]
                        // at two and } at zero.
                        NewLine(builder, ++level);
                        break;
                    case '}':
                    case ']':
                        // Extra closing brackets push the depth below zero, and NewLine then
                        // indents by nothing. An empty {} still gets a blank indented line inside.
                        NewLine(builder, --level);
                        builder.Append(c);
                        break;
                    case ',':
                        builder.Append(c);
                        NewLine(builder, level);
                        break;
                    case ':':
                        builder.Append(": ");
                        break;
                    default:
                        if (!char.IsWhiteSpace(c)) builder.Append(c);
                        break;
                }
            }
            return builder.ToString();
        }

        private static void NewLine(StringBuilder builder, int level)
        {
            builder.Append('\n').Append(' ', System.Math.Max(0, level) * 2);
        }
    }
}
