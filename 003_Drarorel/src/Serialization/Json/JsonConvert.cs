/*
 * Holds the punctuation and literal tokens that JsonBuilder writes, the fixed property names for
 * XML nodes, and the tick count of the Unix epoch for date conversion. ToString quotes and escapes
 * a string. It appends to a caller's StringBuilder or, in the one-argument form, to a pooled
 * TextBuilder that the using block disposes.
 */
using System;
using System.Text;
using Drarorel.Runtime;

namespace Drarorel.Serialization.Json
{
	public static class JsonConvert
	{

		internal const string XML_NAME_TEXT = "#text";
		internal const string XML_NAME_COMMENT = "#comment";
		internal const string XML_NAME_CDATA = "#cdata-section";
		internal const string XML_NAME_WHITESPACE = "#whitespace";
		internal const string XML_NAME_SIGNIFICANT_WHITESPACE = "#significant-whitespace";
		internal const string XML_NAME_DECLARATION = "?xml";

		internal const char StartObject = '{';
		internal const char EndObject = '}';
		internal const char StartArray = '[';
		internal const char EndArray = ']';
		internal const char Colon = ':';
		internal const char Quote = '"';
		internal const char Separator = ',';
		internal const char Space = ' ';

		internal const string True = "true";
		internal const string False = "false";
		internal const string Null = "null";
		internal const string Undefined = "undefined";

		/// <summary>
		/// Set once by the static constructor; JsonBuilder writes dates as milliseconds relative to
		/// it.
		/// </summary>
		internal static readonly long MainTimeTicks;

		static JsonConvert()
		{
			DateTime date = new DateTime(1970, 1, 1);
			JsonConvert.MainTimeTicks = date.Ticks;
		}

		public static string ToString(string value)
		{
			using (TextBuilder builder = InstanceProvider.Get<TextBuilder>())
			{
				return JsonConvert.ToString(value, builder.ToStringBuilder()).ToString();
			}
		}

		public static StringBuilder ToString(string value, StringBuilder builder)
		{
			// Null and empty both produce two quote characters, never the literal null.
			if (String.IsNullOrEmpty(value))
			{
				builder.Append(Quote);
				builder.Append(Quote);
				return builder;
			}

			builder.Append(Quote);
			foreach (Char c in value)
			{
				// These are the same escapes JsonBuilder's string writer uses; other characters
				// pass through unchanged.
				switch (c)
				{
					case '\t':
						builder.Append("\\t");
						continue;
					case '\n':
						builder.Append("\\n");
						continue;
					case '\r':
						builder.Append("\\r");
						continue;
					case '\f':
						builder.Append("\\f");
						continue;
					case '\b':
						builder.Append("\\b");
						continue;
					case Quote:
						builder.Append("\\\"");
						continue;
					case '\\':
						builder.Append("\\\\");
						continue;
				}
				builder.Append(c);
			}
			builder.Append(Quote);
			return builder;
		}
	}
}
