/*
 * Turns an object graph into JSON text by walking it recursively. WriteValue picks the output form
 * from each value's runtime type, and WriteString quotes and escapes every string and key.
 * Serialize owns the only StringBuilder, and every nested call appends to it in walk order.
 */
namespace Facebook.MiniJSON
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Writes plain object graphs as JSON text: dictionaries become objects, other lists become
    /// arrays, numbers and booleans are written as such, and any other value as the string of its
    /// ToString (so an enum is written by name).
    /// </summary>
    public static class Json
    {
        public static string Serialize(object obj)
        {
            var builder = new StringBuilder();
            WriteValue(builder, obj);
            return builder.ToString();
        }

        private static void WriteValue(StringBuilder builder, object value)
        {
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value is string)
            {
                WriteString(builder, (string)value);
            }
            else if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false");
            }
            else if (value is IDictionary)
            {
                var dict = (IDictionary)value;
                bool first = true;
                builder.Append('{');
                foreach (DictionaryEntry entry in dict)
                {
                    // first suppresses the comma before the first member, so an empty dictionary
                    // gives {} and an empty list gives [].
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    WriteString(builder, entry.Key.ToString());
                    builder.Append(':');
                    WriteValue(builder, entry.Value);
                    first = false;
                }
                builder.Append('}');
            }
            else if (value is IList)
            {
                bool first = true;
                builder.Append('[');
                foreach (object item in (IList)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    WriteValue(builder, item);
                    first = false;
                }
                builder.Append(']');
            }
            else if (value is char)
            {
                WriteString(builder, value.ToString());
            }
            else if (value is float || value is double || value is decimal)
            {
                // Float, double and decimal go through double and the round-trip "R" format in the
                // invariant culture, so 1.5 prints as 1.5 on any device, never 1,5.
                builder.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong)
            {
                // Integer types are written exactly in the invariant culture; a ulong keeps its
                // full range instead of passing through double.
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else
            {
                // The fallback quotes ToString, so an object with no override comes out as its
                // type name in quotes.
                WriteString(builder, value.ToString());
            }
        }

        private static void WriteString(StringBuilder builder, string str)
        {
            builder.Append('"');
            foreach (char c in str)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ' || c > '~')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }
    }
}
