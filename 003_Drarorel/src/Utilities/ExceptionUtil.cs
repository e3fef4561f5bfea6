/*
 * Turns exceptions into readable text and attaches extra data to them. ToHeader names the throwing
 * method and the exception type. ToTrace and ToMessage walk the InnerException chain, build one
 * block per exception and pass the blocks to Join, which orders them innermost first, numbers them
 * and can HTML-encode them. Create stores the stack trace under the "trace" key in Exception.Data
 * for ToTrace to use later, and both Create overloads copy named Item values into Data, which
 * ToMessage prints. Each text step uses a TextBuilder from InstanceProvider when one is available,
 * disposing it afterwards, and otherwise a new StringBuilder that yields the same text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;

namespace Drarorel.Utilities
{
	public static class ExceptionUtil
	{
		/// <summary>
		/// Формирование заголовка из исключения используя рефлексию.
		/// </summary>
		/// <param name="e">Исключение. Если равно 'null', то возвращается строка.Empty.</param>
		/// <returns>Заголовок рефлексии.</returns>
		public static string ToHeader(this Exception e)
		{
			if (e == null)
			{
				return string.Empty;
			}

			// create trace
			var sb = InstanceProvider.TryGet<TextBuilder>(); 
			// Both branches build the same 'Type.Method [ExceptionType]' text, e.g. 'Parser.Read
			// [IOException]'. An exception without a TargetSite gives '?.? [ExceptionType]'.
			if (sb != null)
			{
				try
				{
					if (e.TargetSite == null)
					{
						sb.Append("?.?").Append(" [").Append(e.GetType().Name).Append(']');
					}
					else
					{
						sb.Append(e.TargetSite.DeclaringType != null ? e.TargetSite.DeclaringType.Name : "Unknown").Append('.').Append(e.TargetSite.Name).Append(" [").Append(e.GetType().Name).Append(']');
					}

					return sb.ToString();
				}
				finally
				{
					sb.Dispose();
				}
			}
			
			var tsb = new StringBuilder();
			if (e.TargetSite == null)
			{
				tsb.Append("?.?").Append(" [").Append(e.GetType().Name).Append(']');
			}
			else
			{
				tsb.Append(e.TargetSite.DeclaringType != null ? e.TargetSite.DeclaringType.Name : "Unknown").Append('.').Append(e.TargetSite.Name).Append(" [").Append(e.GetType().Name).Append(']');
			}

			return tsb.ToString();
		}

		/// <summary>
		/// Формирование трассировки из исключения используя встроенный в dotnet тип StackTrace.
		/// </summary>
		/// <param name="e">Исключение. Если равно 'null', то возвращается строка.Empty.</param>
		/// <param name="html">Специальные символы будут заменены соответсвующими тегами HTML. Значение по умолчанию равно false.</param>
		/// <returns>Трассировка.StackTrace</returns>
		public static string ToTrace(this Exception e, bool html = false)
		{
			if (e == null)
			{
				return string.Empty;
			}

			var list = new List<string>(2);

			while (e != null)
			{
				// The trace that Create saved under 'trace' takes precedence over StackTrace; each
				// exception in the chain adds its type name, that trace and a line break.
				list.Add(e.GetType().Name + Environment.NewLine + (e.Data["trace"] == null ? e.StackTrace : e.Data["trace"]) + Environment.NewLine);

				e = e.InnerException;
			}

			return Join(list, html);
		}

		/// <summary>
		/// Формирование сообщения из исключения. Сообщения исключения можно не относятся конкретно к разработчику поэтому это формат для пользователя.
		/// </summary>
		/// <param name="e">Исключение. Если равно 'null', то возвращается строка.Empty.</param>
		/// <param name="html">Специальные символы будут заменены соответсвующими тегами HTML. Значение по умолчанию равно false.</param>
		/// <returns>Сообщение.</returns>
		public static string ToMessage(this Exception e, bool html = false)
		{
			if (e == null)
			{
				return string.Empty;
			}

			var list = new List<string>(2);

			while (e != null)
			{
				var sb = InstanceProvider.TryGet<TextBuilder>(); 
				if (sb != null)
				{
					try
					{
						sb.AppendLine(e.Message);

						foreach (DictionaryEntry entry in e.Data)
						{
							// Skips entries whose key StringUtil.IsEquals matches to 'TRACE', and
							// entries with null values. Every other Data pair is printed as 'key:
							// value' under the message.
							if (StringUtil.IsEquals(entry.Key as string, "TRACE", true) || entry.Value == null)
							{
								continue;
							}

							sb.Append(entry.Key).Append(": ").Append(entry.Value).AppendLine();
						}

						list.Add(sb.ToString());
					}
					finally
					{
						sb.Dispose();
					}
				}
				else
				{
					var tsb = new StringBuilder();

					tsb.AppendLine(e.Message);

					foreach (DictionaryEntry entry in e.Data)
					{
						if (StringUtil.IsEquals(entry.Key as string, "TRACE", true) || entry.Value == null)
						{
							continue;
						}

						tsb.Append(entry.Key).Append(": ").Append(entry.Value).AppendLine();
					}

					list.Add(tsb.ToString());
				}

				e = e.InnerException;
			}

			return Join(list, html);
		}

		private static string Join(List<string> items, bool html)
		{
			var sb = InstanceProvider.TryGet<TextBuilder>(); 
			if (sb != null)
			{
				try
				{
					// Walks the list backwards so the innermost exception comes first. With more
					// than one entry, each is numbered: an outer A wrapping B gives '#1 B…' then
					// '#2 A…'.
					for (var i = items.Count - 1; i >= 0; i--)
					{
						if (items.Count > 1)
						{
							sb.Append('#').Append(items.Count - i).Append(' ');
						}

						// Each entry is encoded before line breaks are replaced, so the inserted
						// <br/> tags are not themselves escaped.
						sb.Append(html ? System.Net.WebUtility.HtmlEncode(items[i]) : items[i]);

						// A line break separates entries; none follows the last one.
						if (i != 0)
						{
							sb.AppendLine();
						}
					}

					if (html)
					{
						// HTML mode encodes the entries above and turns line breaks into <br/>.
						sb.Replace(Environment.NewLine, @"<br/>");
					}

					return sb.ToString();
				}
				finally
				{
					sb.Dispose();
				}
			}

			var tsb = new StringBuilder();
			for (var i = items.Count - 1; i >= 0; i--)
			{
				if (items.Count > 1)
				{
					tsb.Append('#').Append(items.Count - i).Append(' ');
				}

				tsb.Append(html ? System.Net.WebUtility.HtmlEncode(items[i]) : items[i]);

				if (i != 0)
				{
					tsb.AppendLine();
				}
			}

			if (html)
			{
				tsb.Replace(Environment.NewLine, @"<br/>");
			}

			return tsb.ToString();
		}

		public static Exception Create(Exception e, params Item[] items)
		{
			// Requires a non-null e. The trace is captured only once, so a second call keeps the
			// first stored trace.
			if (!e.Data.Contains(@"trace"))
			{
				e.Data.Add(@"trace", e.StackTrace);
			}

			if (items != null)
			{
				foreach (var item in items)
				{
					// Null items, names or values are skipped, and a repeated name overwrites the
					// earlier value.
					if (item == null || item.Name == null || item.Value == null)
					{
						continue;
					}

					e.Data[item.Name] = item.Value;
				}
			}

			return e;
		}

		public static T Create<T>(string message, params Item[] items) where T : Exception
		{
			// T is built by InstanceUtil.Create with the message as its single constructor
			// argument. Unlike the other overload, this one stores no trace entry.
			var e = InstanceUtil.Create<T>(typeof(T), message);

			if (items != null)
			{
				foreach (var item in items)
				{
					if (item.Name == null || item.Value == null)
					{
						continue;
					}

					e.Data[item.Name] = item.Value;
				}
			}

			return e;
		}

		public static CustomTable CreateError(string method, string code, string message, string detail = null)
		{
			// The table always gets four keys, and detail is passed on even when it is null.
			var table = new CustomTable(4);

			table.Add(@"method", method);
			table.Add(@"code", code);
			table.Add(@"message", message);
			table.Add(@"detail", detail);

			return table;
		}

		/// <summary>
		/// The message names the value's runtime type, or 'undefined' for null; CreateNotSupported
		/// follows the same pattern.
		/// </summary>
		public static NotImplementedException CreateNotImplemented(object value)
		{
			return new NotImplementedException(string.Format("'{0}' the method is not implemented.", value != null ? value.GetType().FullName : "undefined"));
		}

		public static NotSupportedException CreateNotSupported(object value)
		{
			return new NotSupportedException(string.Format("'{0}' the specified method is not supported.", value != null ? value.GetType().FullName : "undefined"));
		}

		public static Item[] CreateItems(ServiceRequest request, IServer server, int version)
		{
			// Produces one to four items: VERSION always, INVOKE only when there is a request, and
			// SERVER and URL only when there is a server.
			var listItems = new List<Item>(4);

			if (request != null)
			{
				listItems.Add(new Item("INVOKE", request.Method));
			}

			listItems.Add(new Item("VERSION", version));

			if (server != null)
			{
				listItems.Add(new Item("SERVER", server));
				listItems.Add(new Item("URL", server.SecuredUri));
			}

			return listItems.ToArray();
		}
	}
}
