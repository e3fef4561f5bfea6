using System;
using System.Text;

using Drarorel.Collections;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;

namespace Drarorel.Utilities
{
    /// <summary>
    /// A utility to simplify the workflow of exceptions.
    /// </summary>
    public static class ExceptionUtil
    {
        /// <summary>
        /// Gets the exception header.
        /// </summary>
        /// <param name="e">The exception.</param>
        /// <returns>A string with the definition of the location where the error occurred.</returns>
        public static string ToHeader(Exception e)
        {
            if (e == null)
                return string.Empty;

            // A pooled builder is used when available. Otherwise the StringBuilder branch below
            // builds the same text.
            TextBuilder tb = Runtime.InstanceProvider.TryGet<TextBuilder>();
            if (tb != null)
            {
                try
                {
                    // TargetSite is null when the exception was never thrown, so "?.?" stands in
                    // for the location.
                    if (e.TargetSite == null)
                    {
                        tb.Append("?.?").Append(" [").Append(e.GetType().Name).Append(']');
                    }
                    else
                    {
                        // The header is "Type.Method [ExceptionType]". DeclaringType can be null
                        // for global or dynamic methods.
                        tb.Append(e.TargetSite.DeclaringType == null ? "Unknown" : e.TargetSite.DeclaringType.Name).Append('.').Append(e.TargetSite.Name).Append(" [").Append(e.GetType().Name).Append(']');
                    }

                    return tb.ToString();
                }
                finally
                {
                    // The builder is disposed in finally so it is returned even if appending
                    // throws.
                    tb.Dispose();
                }
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                if (e.TargetSite == null)
                {
                    sb.Append("?.?").Append(" [").Append(e.GetType().Name).Append(']');
                }
                else
                {
                    sb.Append(e.TargetSite.DeclaringType == null ? "Unknown" : e.TargetSite.DeclaringType.Name).Append('.').Append(e.TargetSite.Name).Append(" [").Append(e.GetType().Name).Append(']');
                }

                return sb.ToString();
            }
        }
        /// <summary>
        /// Gets the chain of exception traces.
        /// </summary>
        /// <param name="e">The base exception.</param>
        /// <param name="html"><c>true</c> if the message will be formatted as a html page, <c>false</c> if the message wil be formatted as a text file.</param>
        /// <returns>A string with the traces. If the exception has nested exceptions, each trace is numbered starting from the innermost exception.</returns>
        public static string ToTrace(Exception e, bool html = false)
        {
            if (e == null)
                return string.Empty;

            Collection<string> col = new Collection<string>(2);
            while (e != null)
            {
                // A "TRACE" entry stored by Create takes priority over StackTrace. It keeps the
                // first throw site after the exception is rethrown.
                col.Add(e.GetType().Name + Environment.NewLine + ((e.Data["TRACE"] != null) ? e.Data["TRACE"].ToString() : e.StackTrace) + Environment.NewLine);

                // Entries are collected from the outermost to the innermost exception. Join
                // reverses them.
                e = e.InnerException;
            }

            return Join(col, html);
        }
        /// <summary>
        /// Gets the chain of exception messages.
        /// </summary>
        /// <param name="e">The base exception.</param>
        /// <param name="html"><c>true</c> if the message will be formatted as a html page, <c>false</c> if the message wil be formatted as a text file.</param>
        /// <returns>A string with messages and data from exceptions. If the exception has nested exceptions, each message is numbered starting from the innermost exception.</returns>
        public static string ToMessage(Exception e, bool html = false)
        {
            if (e == null)
                return string.Empty;

            Collection<string> col = new Collection<string>(2);
            while (e != null)
            {
                TextBuilder tb = Runtime.InstanceProvider.TryGet<TextBuilder>();
                if (tb != null)
                {
                    try
                    {
                        tb.AppendLine(e.Message);
                        foreach (System.Collections.DictionaryEntry node in e.Data)
                        {
                            // "TRACE" is skipped, matched ignoring case, because it belongs to
                            // ToTrace. Null values are skipped because they would print an empty
                            // field.
                            if (StringUtil.IsEquals(node.Key as string, "TRACE", true) || node.Value == null)
                                continue;

                            tb.Append(node.Key).Append(": ").Append(node.Value).AppendLine();
                        }

                        col.Add(tb.ToString());
                    }
                    finally
                    {
                        tb.Dispose();
                    }
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(e.Message);
                    foreach (System.Collections.DictionaryEntry node in e.Data)
                    {
                        if (StringUtil.IsEquals(node.Key as string, "TRACE", true) || node.Value == null)
                            continue;

                        sb.Append(node.Key).Append(": ").Append(node.Value).AppendLine();
                    }

                    col.Add(sb.ToString());
                }
                
                e = e.InnerException;
            }

            return Join(col, html);
        }
        /// <summary>
        /// Joins the chain of exceptions' trace or messages.
        /// </summary>
        /// <param name="items">The source to be joined.</param>
        /// <param name="html"><c>true</c> if the message will be formatted as a html page, <c>false</c> if the message wil be formatted as a text file.</param>
        /// <returns>A string with the exceptions formatted to be printed.</returns>
        private static string Join(Collection<string> items, bool html)
        {
            TextBuilder tb = Runtime.InstanceProvider.TryGet<TextBuilder>();
            if (tb != null)
            {
                try
                {
                    // Walking backwards prints the innermost exception first, numbered #1. Three
                    // entries give #1 innermost, #2, and #3 outermost.
                    for (int i = items.Count - 1; i >= 0; i--)
                    {
                        // Numbers are added only when there is more than one entry, so a single
                        // exception prints bare.
                        if (items.Count > 1)
                            tb.Append('#').Append((items.Count - i)).Append(' ');

                        tb.Append(html ? System.Net.WebUtility.HtmlEncode(items[i]) : items[i]);

                        if (i != 0)
                            tb.AppendLine();
                    }

                    if (html)
                    {
                        // The line breaks are replaced after joining, so the breaks from entries
                        // and separators all become <br/>. The entry text is HTML-encoded above.
                        tb.Replace(Environment.NewLine, "<br/>");
                    }

                    return tb.ToString();
                }
                finally
                {
                    tb.Dispose();
                }
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    if (items.Count > 1)
                        sb.Append('#').Append((items.Count - i)).Append(' ');

                    sb.Append(html ? System.Net.WebUtility.HtmlEncode(items[i]) : items[i]);

                    if (i != 0)
                        sb.AppendLine();
                }

                if (html)
                {
                    sb.Replace(Environment.NewLine, "<br/>");
                }

                return sb.ToString();
            }
        }
        /// <summary>
        /// Creates an exception to be thrown with additional values about the error contextualization.
        /// </summary>
        /// <param name="e">The exception to be used.</param>
        /// <param name="items">The items that will be added to the exception.</param>
        /// <returns>An exception with the affected values added.</returns>
        public static Exception Create(Exception e, params Item[] items)
        {
            // The first stack trace is saved only once. Calling this again after a rethrow will
            // not overwrite it. Before the exception is thrown, StackTrace is null and nothing is
            // saved.
            if (!e.Data.Contains("TRACE") && e.StackTrace != null)
                e.Data.Add("TRACE", e.StackTrace);

            if (items != null)
            {
                foreach (Item item in items)
                {
                    if (item == null || item.Name == null || item.Value == null)
                        continue;

                    // The indexer overwrites earlier values with the same name, so the last item
                    // wins. Entries missing a name or value are skipped.
                    e.Data[item.Name] = item.Value;
                }
            }

            // The same instance is returned with its Data mutated, so it can be thrown directly.
            return e;
        }
        /// <summary>
        /// Creates a object to inform the error reason.
        /// </summary>
        /// <param name="method">The method where the error occurred.</param>
        /// <param name="code">The code of internal error. Is recommended to be a diferentiable code.</param>
        /// <param name="message">A concise description about the error.</param>
        /// <param name="detail">An detailed description about the error.</param>
        /// <returns>An object formatted with the error information.</returns>
        public static CustomTable CreateError(string method, string code, string message, string detail = null)
        {
            // The four keys are always present. detail may hold null.
            return new CustomTable(4) { { "method", method }, { "code", code }, { "message", message }, { "detail", detail } };
        }
        /// <summary>
        /// Creates a formatted exception for not implemented types.
        /// </summary>
        /// <param name="value">The instance source.</param>
        /// <returns>A <see cref="NotImplementedException"/> with the checked type name.</returns>
        public static NotImplementedException CreateNotImplemented(Object value)
        {
            return new NotImplementedException(string.Format("'{0}' the method is not implemented.", (value == null ? "undefined" : value.GetType().FullName)));
        }
        /// <summary>
        /// Creates a formatted exception for invalid operations.
        /// </summary>
        /// <param name="value">The instance source.</param>
        /// <returns>A <see cref="NotSupportedException"/> with the checked type name.</returns>
        public static NotSupportedException CreateNotSupported(Object value)
        {
            return new NotSupportedException(string.Format("'{0}' the specified method is not supported.", (value == null ? "undefined" : value.GetType().FullName)));
        }
        /// <summary>
        /// Creates a array with common items used in the exceptions.
        /// </summary>
        /// <param name="request">The request being processed.</param>
        /// <param name="server">The server being processed.</param>
        /// <param name="version">The protocol version.</param>
        /// <returns>Adds the information to diagnostic an error.</returns>
        public static Item[] CreateItems(ServiceRequest request, IServer server, int version)
        {
            Collection<Item> items = new Collection<Item>(4);
            if (request != null)
                items.Add(new Item("INVOKE", request.Method));

            items.Add(new Item("VERSION", version));

            if (server != null)
            {
                items.Add(new Item("SERVER", server));
                // The server and its SecuredUri are stored as context values.
                items.Add(new Item("URL", server.SecuredUri));
            }

            return items.ToArray();
        }
    }
}
