/*
 * Builds JSON text into a growable buffer. The input is either an ISerializable object graph,
 * passed to Serialize or to the named Write overloads, or an XmlNode tree, passed to
 * ToBytes(XmlNode). A named write calls WriteProperty and then a WriteValue overload chosen by the
 * value's static type. WriteValue(object) instead dispatches on the runtime type and recurses into
 * lists, dictionaries and nested serializables. The separator flag is shared by every writer and
 * decides whether a comma goes before the next property or element. Output accumulates until Reset
 * clears it, so ToString, ToBytes and ToStream read everything written since the last Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

using Drarorel.Collections;
using Drarorel.Utilities;

namespace Drarorel.Serialization.Json
{
	public class JsonBuilder : Builder
	{
		/// <summary>
		/// Output buffer; every Append lands here, and the ToString, ToBytes and ToStream calls
		/// read from it.
		/// </summary>
		private StringBuffer builder;
		/// <summary>
		/// When true, values that the Write overloads would otherwise skip are written, usually as
		/// null. These are null references, NaN, zero enums, dates not after the epoch and empty
		/// Unknown values.
		/// </summary>
		private bool includeNull;
		/// <summary>
		/// Comma state: false right after an opening bracket, so the first AppendSeparator only
		/// sets it; true afterwards, so each later property or element is preceded by a comma.
		/// </summary>
		private bool separator;

		public JsonBuilder() : base(ContentFormat.Json)
		{
			// Starts with room for 4096 characters; Reset then sets the remaining defaults.
			this.builder = new StringBuffer(4096);
			this.Reset();
		}

		public bool IncludeNull
		{
			get
			{
				return this.includeNull;
			}
			set
			{
				this.includeNull = value;
			}
		}

		public override int Capacity
		{
			get
			{
				// Reports 0 once Free has released the buffer; the setter rejects any change.
				return (this.builder != null) ? this.builder.Capacity : 0;
			}
			set
			{
				throw ExceptionUtil.CreateNotSupported(this);
			}
		}

		public override void Reset()
		{
			this.Version = 0;
			this.Parameters.Clear();
			this.includeNull = false;
			this.builder.Clear();
			// Clearing the flag lets the next root value start without a leading comma.
			this.separator = false;
		}

		public override void Free()
		{
			// Drops the buffer and the parameter table, whereas Reset keeps them for reuse.
			this.Parameters = null;
			this.builder = null;
		}

		/// <summary>
		/// Writes one complete root value. It sets Version, merges the caller's parameters,
		/// optionally wraps the output in a call named by the "js_cb" parameter, and picks the
		/// writer by the value's runtime type.
		/// </summary>
		public override void Serialize(int version, ISerializable value, CustomTable parameters = null)
		{
			this.Version = version;
			this.parameters.AddRange(parameters, false);

			string callback = this.Param_GetValue<string>("js_cb");
			if (callback != null)
			{
				// The name must be dot-separated identifier segments, such as "app.onData"; "1cb"
				// or "a..b" throw before anything is appended.
				if (!JsonBuilder.IsCallbackName(callback))
				{
					throw SerializationException.Create("Argument 'js_cb' is not a valid callback name!");
				}
				this.builder.Append(callback);
				this.builder.Append('(');
			}
			// A null value writes nothing unless includeNull is set, in which case it reaches the
			// ISerializable overload and becomes null.
			if (this.includeNull || value != null)
			{
				if (value is CustomTable)
				{
					this.WriteValue(value as CustomTable);
				}
				else if (value is CustomList)
				{
					this.WriteValue(value as IList);
				}
				else if (value is ISerializableCollection)
				{
					this.WriteValue(value as IList);
				}
				else
				{
					this.WriteValue(value);
				}
			}
			// With a callback the text reads cb(...); and with "js_as_string" that whole text,
			// callback included, is re-encoded as one quoted string through JsonConvert.ToString,
			// so its quotes and backslashes gain escapes.
			if (callback != null)
			{
				this.builder.Append(')');
				this.builder.Append(';');
				if (this.Param_GetValue<bool>("js_as_string"))
				{
					string output = this.builder.ToString();
					this.builder.Clear();
					this.builder.Append(JsonConvert.ToString(output));
				}
			}
		}

		public override string ToString()
		{
			return this.builder.ToString();
		}

		public override byte[] ToBytes()
		{
			return this.builder.ToBytes(false);
		}

		public override void ToStream(ref BinaryStream output)
		{
			this.builder.ToStream(ref output);
		}

		/// <summary>
		/// Wraps the XML tree's content in one outer pair of braces. The text is appended after
		/// anything already in the buffer, and the returned bytes cover the whole buffer.
		/// </summary>
		public byte[] ToBytes(XmlNode value)
		{
			if (value == null)
			{
				throw SerializationException.Create("Argument 'value' is null!");
			}

			this.WriteStartObject();
			this.SerializeNode(value, true);
			this.WriteEndObject();

			return this.builder.ToBytes(false);
		}

		/// <summary>
		/// Each named Write follows one pattern: skip the pair unless includeNull is set or the
		/// value counts as present, then write "name": followed by the value.
		/// </summary>
		public override void Write(string name, CustomTable value)
		{
			if (this.includeNull || value != null)
			{
				this.WriteProperty(name);
				this.WriteValue(value);
			}
		}

		public override void Write(string name, CustomList value)
		{
			if (this.includeNull || value != null)
			{
				this.WriteProperty(name);
				this.WriteValue((IList)value);
			}
		}

		public override void WriteArray(string name, ICollection values)
		{
			if (this.includeNull || values != null)
			{
				this.WriteProperty(name);
				this.WriteValue(values);
			}
		}

		public override void WriteCollectionString(string name, ReadOnlyCollection<string> values)
		{
			if (this.includeNull || values != null)
			{
				this.WriteProperty(name);
				// The cast to ICollection selects the overload that copies the items into an
				// object array and writes that as a JSON array.
				this.WriteValue((ICollection)values);
			}
		}

		public override void WriteCollection<T>(string name, ReadOnlyCollection<T> values)
		{
			if (this.includeNull || values != null)
			{
				this.WriteProperty(name);
				this.WriteValue((ICollection)values);
			}
		}

		public override void WriteCollectionInt16(string name, ReadOnlyCollection<Int16> values)
		{
			if (this.includeNull || values != null)
			{
				this.WriteProperty(name);
				this.WriteValue((ICollection)values);
			}
		}

		public override void WriteCollectionInt32(string name, ReadOnlyCollection<Int32> values)
		{
			if (this.includeNull || values != null)
			{
				this.WriteProperty(name);
				this.WriteValue((ICollection)values);
			}
		}

		public override void WriteCollectionInt64(string name, ReadOnlyCollection<Int64> values)
		{
			if (this.includeNull || values != null)
			{
				this.WriteProperty(name);
				this.WriteValue((ICollection)values);
			}
		}

		public override void WriteTable(string name, IDictionary values)
		{
			if (this.includeNull || values != null)
			{
				this.WriteProperty(name);
				this.WriteValue(values);
			}
		}

		public override void Write<TKey, TValue>(string name, IDictionary<TKey, TValue> values)
		{
			if (this.includeNull || values != null)
			{
				this.WriteProperty(name);
				// A generic dictionary matches only the object overload statically, so the writer
				// is chosen from its runtime type.
				this.WriteValue(values);
			}
		}

		public override void Write(string name, ISerializable value)
		{
			if (this.includeNull || value != null)
			{
				this.WriteProperty(name);
				this.WriteValue(value);
			}
		}

		public override void Write(string name, Identifier value)
		{
			if (this.includeNull || !value.IsNull)
			{
				this.WriteProperty(name);
				this.WriteValue(value);
			}
		}

		public override void Write(string name, Unknown value)
		{
			if (this.includeNull || !value.IsEmpty())
			{
				this.WriteProperty(name);
				this.WriteValue(value);
			}
		}

		public override void Write(string name, DateTime value)
		{
			// Dates at or before the epoch held in JsonConvert.MainTimeTicks are skipped unless
			// includeNull is set; WriteValue(DateTime) then clamps them to 0.
			if (this.includeNull || ((value.Ticks - JsonConvert.MainTimeTicks) > 0))
			{
				this.WriteProperty(name);
				this.WriteValue(value);
			}
		}

		public override void Write(string name, TimeSpan value)
		{
			// TimeSpan, integer, char and bool values have no absent state here, so they are
			// always written.
			this.WriteProperty(name);
			this.WriteValue(value);
		}

		public override void Write(string name, string value)
		{
			if (this.includeNull || value != null)
			{
				this.WriteProperty(name);
				this.WriteValue(value);
			}
		}

		public override void Write(string name, double value)
		{
			// NaN is skipped here, or written as null when includeNull is set.
			if (this.includeNull || !Double.IsNaN(value))
			{
				this.WriteProperty(name);
				this.WriteValue(value);
			}
		}

		public override void Write(string name, float value)
		{
			if (this.includeNull || !Single.IsNaN(value))
			{
				this.WriteProperty(name);
				this.WriteValue(value);
			}
		}

		public override void Write(string name, long value)
		{
			this.WriteProperty(name);
			this.WriteValue(value);
		}

		public override void Write(string name, int value)
		{
			this.WriteProperty(name);
			this.WriteValue(value);
		}

		public override void Write(string name, short value)
		{
			this.WriteProperty(name);
			this.WriteValue(value);
		}

		public override void Write(string name, Byte value)
		{
			this.WriteProperty(name);
			this.WriteValue(value);
		}

		public override void Write(string name, char value)
		{
			this.WriteProperty(name);
			this.WriteValue(value);
		}

		public override void Write(string name, bool value)
		{
			this.WriteProperty(name);
			this.WriteValue(value);
		}

		public override void Write(string name, Enum value)
		{
			// An enum whose numeric value is 0 is skipped unless includeNull is set.
			if (this.includeNull || ((IConvertible)value).ToInt32(NumberFormatInfo.InvariantInfo) != 0)
			{
				this.WriteProperty(name);
				// With the "enumAsString" parameter present, the member name is written as a
				// quoted string prefixed with "~", such as "~Active". Otherwise WriteValue(object)
				// writes the underlying number, and an underlying type it does not list, such as
				// UInt64, throws.
				if (this.Param_Contains("enumAsString"))
				{
					this.WriteValue("~" + value.ToString());
				}
				else
				{
					this.WriteValue(value);
				}
			}

		}

		public override void Write(string name, byte[] value, bool isObject = false)
		{
			if (this.includeNull || value != null)
			{
				this.WriteProperty(name);
				// The bytes are written as a Base64 string.
				this.WriteValue(StringUtil.ToString(value, Drarorel.Utilities.EncodingMode.Base64));
			}
		}

		// Other

		public override void Write(string name, object value)
		{
			if (this.includeNull || value != null)
			{
				this.WriteProperty(name);
				this.WriteValue(value);
			}
		}

		// Serialize

		public void WriteStartObject(string propertyName = null)
		{
			if (propertyName != null)
			{
				this.WriteProperty(propertyName);
			}
			// Opening a container clears the flag so that its first member gets no comma.
			this.Append(JsonConvert.StartObject);
			this.separator = false;
		}

		public void WriteEndObject()
		{
			this.Append(JsonConvert.EndObject);
			// Closing sets the flag so that a following sibling is preceded by a comma.
			this.separator = true;
		}

		public void WriteStartArray(string propertyName = null)
		{
			if (propertyName != null)
			{
				this.WriteProperty(propertyName);
			}
			this.Append(JsonConvert.StartArray);
			this.separator = false;
		}

		public void WriteEndArray()
		{
			this.Append(JsonConvert.EndArray);
			this.separator = true;
		}

		private void Append(char value)
		{
			this.builder.Append(value);
		}

		private void Append(string value)
		{
			this.builder.Append(value);
		}

		/// <summary>
		/// The first call after an opening bracket writes nothing and each later call writes one
		/// comma. For {"a":1,"b":2}, property a only sets the flag and property b emits the comma.
		/// </summary>
		public void AppendSeparator()
		{
			if (!this.separator)
			{
				this.separator = true;
				return;
			}
			this.Append(JsonConvert.Separator);
		}

		/// <summary>
		/// Writes the comma if one is due, then the name between quotes exactly as given, then the
		/// colon.
		/// </summary>
		protected void WriteProperty(string name)
		{
			this.AppendSeparator();
			this.Append(JsonConvert.Quote);
			this.Append(name);
			this.Append(JsonConvert.Quote);
			this.Append(JsonConvert.Colon);
		}

		protected void WriteValueNull()
		{
			this.Append(JsonConvert.Null);
		}

		/// <summary>
		/// Dispatches on the runtime type in a fixed order, and the first match wins. IConvertible
		/// values go by TypeCode, then byte arrays, Unknown, Identifier, IList, IDictionary,
		/// ICollection and ISerializable; anything else throws with the type name.
		/// </summary>
		public void WriteValue(object value)
		{
			if (value == null)
			{
				this.WriteValueNull();
				return;
			}

			if (value is IConvertible)
			{
				IConvertible convertible = value as IConvertible;
				switch (convertible.GetTypeCode())
				{
					case TypeCode.String: this.WriteValue(convertible as string); return;
					case TypeCode.Char: this.WriteValue((Char)convertible); return;
					case TypeCode.Boolean: this.WriteValue((Boolean)convertible); return;
					case TypeCode.Int16: this.WriteValue((Int16)convertible); return;
					case TypeCode.Int32: this.WriteValue((Int32)convertible); return;
					case TypeCode.Byte: this.WriteValue((Byte)convertible); return;
					// UInt32 is widened to Int64 so values above Int32.MaxValue, such as
					// 4000000000, keep their magnitude.
					case TypeCode.UInt32: this.WriteValue((Int64)(UInt32)convertible); return;
					case TypeCode.Int64: this.WriteValue((Int64)convertible); return;
					case TypeCode.Single: this.WriteValue((Single)convertible); return;
					case TypeCode.Double: this.WriteValue((Double)convertible); return;
					case TypeCode.DateTime: this.WriteValue((DateTime)convertible); return;
					case TypeCode.Decimal: this.WriteValue((Decimal)convertible); return;
					// Other codes, such as UInt64, SByte or UInt16, throw with the type's full
					// name.
					default: throw SerializationException.Create("Not supported convertible type!", new Item("TYPE", value.GetType().FullName));
				}
			}

			// From Version 39000 on, a byte array is written as a JSON array of its numbers.
			if ((value is Byte[]) && (this.Version >= 39000))
			{
				this.WriteValue(value as IList);
				return;
			}

			if (value is Unknown)
			{
				this.WriteValue((Unknown)value);
				return;
			}

			if (value is Identifier)
			{
				this.WriteValue((Identifier)value);
				return;
			}

			if (value is IList)
			{
				this.WriteValue(value as IList);
				return;
			}

			// IDictionary is tested before ICollection because dictionaries also implement
			// ICollection and are meant to become objects, not arrays.
			if (value is IDictionary)
			{
				this.WriteValue(value as IDictionary);
				return;
			}

			if (value is ICollection)
			{
				this.WriteValue(value as ICollection);
				return;
			}

			if (value is ISerializable)
			{
				this.WriteValue(value as ISerializable);
				return;
			}

			throw SerializationException.Create("Not supported value type!", new Item("TYPE", value.GetType().FullName));
		}

		/// <summary>
		/// Unknown and CustomTable get their own writers and serializable collections become
		/// arrays; any other ISerializable writes its own properties through Serialize(this)
		/// between braces.
		/// </summary>
		private void WriteValue(ISerializable value)
		{
			if (value == null)
			{
				this.WriteValueNull();
				return;
			}

			if (value is Unknown)
			{
				this.WriteValue((Unknown)value);
				return;
			}

			if (value is CustomTable)
			{
				this.WriteValue((CustomTable)value);
				return;
			}

			if (value is ISerializableCollection)
			{
				this.WriteValue(value as IList);
				return;
			}

			this.WriteStartObject();
			value.Serialize(this);
			this.WriteEndObject();
		}

		private void WriteValue(ICollection values)
		{
			if (values == null)
			{
				this.WriteValueNull();
				return;
			}

			// Copies into an object array so the IList overload, which needs indexing, writes it
			// as a JSON array; an empty collection gives [].
			object[] array = new object[values.Count];
			values.CopyTo(array, 0);

			this.WriteValue(array);
		}

		private void WriteValue(IList values)
		{
			if (values == null)
			{
				this.WriteValueNull();
				return;
			}

			this.WriteStartArray();
			for (int i = 0; i < values.Count; i++)
			{
				// Each element calls AppendSeparator itself because WriteValue writes only the
				// bare value; for [1,2] the first call writes nothing and the second writes the
				// comma.
				this.AppendSeparator();
				this.WriteValue(values[i]);
			}
			this.WriteEndArray();
		}

		protected virtual void WriteValue(CustomTable values)
		{
			if (values == null)
			{
				this.WriteValueNull();
				return;
			}

			this.WriteStartObject();

			// The table first writes its own members through Serialize, then each key/value entry
			// follows as a further property.
			values.Serialize(this);
			foreach (KeyValuePair<string, object> value in values)
			{
				this.WriteProperty(value.Key);
				this.WriteValue(value.Value);
			}

			this.WriteEndObject();
		}

		protected virtual void WriteValue(IDictionary values)
		{
			if (values == null)
			{
				this.WriteValueNull();
				return;
			}

			this.WriteStartObject();

			foreach (DictionaryEntry value in values)
			{
				// Keys become property names through ToString, so the key 5 becomes "5".
				this.WriteProperty(value.Key.ToString());
				this.WriteValue(value.Value);
			}

			this.WriteEndObject();
		}

		private void WriteValue(Decimal value)
		{
			// Invariant formatting keeps '.' as the decimal separator whatever the current
			// culture.
			this.Append(value.ToString(NumberFormatInfo.InvariantInfo));
		}

		private void WriteValue(string value)
		{
			if (value == null)
			{
				this.Append(JsonConvert.Null);
				return;
			}

			if (value.Length == 0)
			{
				this.Append(JsonConvert.Quote);
				this.Append(JsonConvert.Quote);
				return;
			}

			this.Append(JsonConvert.Quote);
			for (int i = 0; i < value.Length; i++)
			{
				Char c = value[i];

				// Tab, newline, carriage return, form feed, backspace, quote and backslash become
				// two-character escapes, so a"b is written as "a\"b"; every other character is
				// copied unchanged.
				switch (c)
				{
					case '\t':
						this.builder.Append("\\t");
						continue;
					case '\n':
						this.builder.Append("\\n");
						continue;
					case '\r':
						this.builder.Append("\\r");
						continue;
					case '\f':
						this.builder.Append("\\f");
						continue;
					case '\b':
						this.builder.Append("\\b");
						continue;
					case JsonConvert.Quote:
						this.builder.Append("\\\"");
						continue;
					case '\\':
						this.builder.Append("\\\\");
						continue;
				}

				this.builder.Append(c);
			}
			this.Append(JsonConvert.Quote);
		}

		private void WriteValue(Identifier value)
		{
			if (value.IsNull)
			{
				this.WriteValueNull();
				return;
			}
			this.WriteValue(value.ToString());
		}

		private void WriteValue(Unknown value)
		{
			// The Unknown's text is appended as it is, without quotes, or null when it is empty.
			this.Append(!value.IsEmpty() ? value.ToString() : JsonConvert.Null);
		}

		private void WriteValue(double value)
		{
			// NaN becomes the literal null; other values use invariant formatting.
			this.Append(!Double.IsNaN(value) ? value.ToString(NumberFormatInfo.InvariantInfo) : JsonConvert.Null);
		}

		private void WriteValue(float value)
		{
			this.Append(!Single.IsNaN(value) ? value.ToString(NumberFormatInfo.InvariantInfo) : JsonConvert.Null);
		}

		private void WriteValue(long value)
		{
			this.Append(value.ToString(NumberFormatInfo.InvariantInfo));
		}

		private void WriteValue(int value)
		{
			this.Append(value.ToString(NumberFormatInfo.InvariantInfo));
		}

		private void WriteValue(short value)
		{
			this.Append(value.ToString(NumberFormatInfo.InvariantInfo));
		}

		private void WriteValue(byte value)
		{
			this.Append(value.ToString(NumberFormatInfo.InvariantInfo));
		}

		private void WriteValue(char value)
		{
			this.Append(value);
		}

		private void WriteValue(bool value)
		{
			this.Append(!value ? JsonConvert.False : JsonConvert.True);
		}

		private void WriteValue(DateTime value)
		{
			// Takes the tick difference from the epoch, clamps it to 0 for earlier dates and
			// divides by 10000 ticks per millisecond. One second after the epoch is 10000000 ticks
			// and is written as 1000.
			long milliseconds = Math.Max(0, (value.Ticks - JsonConvert.MainTimeTicks));
			this.WriteValue((milliseconds != 0) ? (milliseconds / 10000) : 0);
		}

		private void WriteValue(TimeSpan value)
		{
			// The cast truncates toward zero, so 1.9 ms is written as 1.
			this.WriteValue((long)value.TotalMilliseconds);
		}

		// Helpers

		private static bool IsCallbackName(string name)
		{
			bool start = true;
			foreach (char c in name)
			{
				if (c == '.')
				{
					if (start)
					{
						return false;
					}
					start = true;
					continue;
				}
				if (!(Char.IsLetter(c) || c == '_' || c == '$' || (!start && Char.IsDigit(c))))
				{
					return false;
				}
				start = false;
			}
			return name.Length == 0 || !start;
		}

		private string GetPropertyName(XmlNode node)
		{
			// Attributes get an "@" prefix, processing instructions a "?" prefix, elements keep
			// their name, and the other listed node types use fixed names from JsonConvert.
			switch (node.NodeType)
			{
				case XmlNodeType.Attribute: return "@" + node.Name;
				case XmlNodeType.CDATA: return JsonConvert.XML_NAME_CDATA;
				case XmlNodeType.Comment: return JsonConvert.XML_NAME_COMMENT;
				case XmlNodeType.Element: return node.Name;
				case XmlNodeType.ProcessingInstruction: return "?" + node.Name;
				case XmlNodeType.XmlDeclaration: return JsonConvert.XML_NAME_DECLARATION;
				case XmlNodeType.SignificantWhitespace: return JsonConvert.XML_NAME_SIGNIFICANT_WHITESPACE;
				case XmlNodeType.Text: return JsonConvert.XML_NAME_TEXT;
				case XmlNodeType.Whitespace: return JsonConvert.XML_NAME_WHITESPACE;
				default: throw SerializationException.Create("Unexpected XmlNodeType when getting node name: " + node.NodeType);
			}
		}

		/// <summary>
		/// Groups child nodes by property name so repeated siblings, such as two item elements,
		/// become one "item" array instead of duplicate properties; a name seen once is written as
		/// a plain property.
		/// </summary>
		private void SerializeGroupedNodes(XmlNode node)
		{
			Dictionary<string, List<XmlNode>> nodesGroupedByName = new Dictionary<string, List<XmlNode>>();
			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				XmlNode attribute = node.ChildNodes[i];
				string propertyName = GetPropertyName(attribute);

				List<XmlNode> attributes;
				if (!nodesGroupedByName.TryGetValue(propertyName, out attributes))
				{
					nodesGroupedByName.Add(propertyName, attributes = new List<XmlNode>());
				}

				attributes.Add(attribute);
			}

			foreach (KeyValuePair<string, List<XmlNode>> groupedNode in nodesGroupedByName)
			{
				List<XmlNode> groupedNodes = groupedNode.Value;

				if (groupedNodes.Count == 1)
				{
					this.SerializeNode(groupedNodes[0], true);
				}
				else
				{
					this.WriteStartArray(groupedNode.Key);
					for (int i = 0; i < groupedNodes.Count; i++)
					{
						// Comment nodes write nothing, so they take no separator; otherwise a
						// stray comma would appear in the array.
						if (groupedNodes[i].NodeType != XmlNodeType.Comment)
						{
							this.AppendSeparator();
						}
						this.SerializeNode(groupedNodes[i], false);
					}
					this.WriteEndArray();
				}
			}
		}

		private void SerializeNode(XmlNode node, bool writePropertyName)
		{
			switch (node.NodeType)
			{
				case XmlNodeType.Element:
					{
						if (writePropertyName)
						{
							this.WriteProperty(node.Name);
						}

						// An element with no attributes and a single text child collapses to a
						// string, such as "a":"x"; an element without attributes or children
						// becomes null.
						if (CollectionUtil.IsNullOrEmpty(node.Attributes) && node.ChildNodes.Count == 1 && (node.ChildNodes[0].NodeType == XmlNodeType.Text))
						{
							this.WriteValue(node.ChildNodes[0].Value);
						}
						else if ((node.ChildNodes.Count == 0) && (CollectionUtil.IsNullOrEmpty(node.Attributes)))
						{
							this.WriteValueNull();
						}
						else if (node.Attributes != null)
						{
							// Otherwise the element becomes an object: its attributes come first
							// as "@name" properties, followed by its grouped children.
							this.WriteStartObject();

							for (int i = 0; i < node.Attributes.Count; i++)
							{
								this.SerializeNode(node.Attributes[i], true);
							}

							this.SerializeGroupedNodes(node);

							this.WriteEndObject();
						}

						break;
					}

				// Comments produce no output at all.
				case XmlNodeType.Comment: break;

				case XmlNodeType.Attribute:
				case XmlNodeType.Text:
				case XmlNodeType.CDATA:
				case XmlNodeType.ProcessingInstruction:
				case XmlNodeType.Whitespace:
				case XmlNodeType.SignificantWhitespace:
					{
						if (writePropertyName)
						{
							this.WriteProperty(this.GetPropertyName(node));
						}

						this.WriteValue(node.Value);
						break;
					}

				case XmlNodeType.Document:
				case XmlNodeType.DocumentFragment:
					{
						// A document or fragment has no name of its own, so only its grouped
						// children are written into the enclosing object.
						this.SerializeGroupedNodes(node);
						break;
					}

				case XmlNodeType.XmlDeclaration:
					{
						XmlDeclaration declaration = node as XmlDeclaration;

						// Always writes the "?xml" property name, then lists only the non-empty
						// version, encoding and standalone values as "@" properties.
						this.WriteProperty(this.GetPropertyName(node));
						this.WriteStartObject();

						if (!string.IsNullOrEmpty(declaration.Version))
						{
							this.WriteProperty("@version");
							this.WriteValue(declaration.Version);
						}

						if (!string.IsNullOrEmpty(declaration.Encoding))
						{
							this.WriteProperty("@encoding");
							this.WriteValue(declaration.Encoding);
						}

						if (!string.IsNullOrEmpty(declaration.Standalone))
						{
							this.WriteProperty("@standalone");
							this.WriteValue(declaration.Standalone);
						}

						this.WriteEndObject();

						break;
					}
				default: throw SerializationException.Create("Unexpected XmlNodeType when serializing nodes: " + node.NodeType);
			}
		}
	}
}
