using System;
using System.Collections.Generic;
using Drarorel.Diagnostics;
using Drarorel.Threading;
using Drarorel.Utilities;

namespace Drarorel.ClientSDK.Core.Internal
{
	/// <summary>
	/// Turns a ClientLogMessage into Unity console text and always posts the actual Debug call
	/// through the dispatcher's main-thread queue.
	/// </summary>
	public static class DebugTools
	{
		#region fields

		/// <summary>
		/// Order matters because the first matching entry wins. Entries with a name must come
		/// before a broader entry for the same prefix, e.g. "Drarorel.ClientSDK" plus
		/// "AnalyticHelpers" before plain "Drarorel.ClientSDK". An empty nameSpace matches every
		/// caller, so the "FB" entry applies to any caller name starting with "FB".
		/// </summary>
		private static readonly NameCategoryMap[] filterNameSpaces = new[]
		{	
			//Social
			new NameCategoryMap { nameSpace = "Drarorel.ClientSDK.SocialNetworking", category = Categories.Social },
			new NameCategoryMap { nameSpace = "Facebook", category = Categories.Social }, // Facebook Unity SDK
			new NameCategoryMap { nameSpace = string.Empty, name = "FB", category = Categories.Social }, //Facebook Unity SDK

			new NameCategoryMap { nameSpace = "Drarorel", name = "ApplicationFramework", category = Categories.Platform },
			new NameCategoryMap { nameSpace = "Drarorel.ClientSDK", name = "AnalyticHelpers", category = Categories.Analytics }, //!only logs from anaytic provider go under analytics category
			new NameCategoryMap { nameSpace = "Drarorel.ClientSDK", category = Categories.SDK },
			
			//Platform...
			new NameCategoryMap { nameSpace = "Drarorel.Multiplayer", category = Categories.Platform },
			new NameCategoryMap { nameSpace = "Drarorel.Runtime", category = Categories.Platform },
			new NameCategoryMap { nameSpace = "Drarorel.Diagnostics", category = Categories.Platform },
			new NameCategoryMap { nameSpace = "Drarorel.Net", category = Categories.Platform }
		};

		private enum Categories
		{
			Other, SDK, Platform, Analytics, Social
		}

		private struct NameCategoryMap
		{
			public String nameSpace;
			public String name;
			public Categories category;
		}

		/// <summary>
		/// Every Categories value needs an entry here, or the lookup below throws
		/// KeyNotFoundException.
		/// </summary>
		private static Dictionary<Categories, Colors> categoryToColor = new Dictionary<Categories, Colors>
		{
			{Categories.Other, new Colors { header = "orange", message = "white" } },
			{Categories.SDK, new Colors { header = "green", message = "silver" } },
			{Categories.Platform, new Colors { header = "green", message = "silver" } },
			{Categories.Analytics, new Colors { header = "yellow", message = "silver" } },
			{Categories.Social, new Colors { header = "#FF1493", message = "silver" } }
		};

		private struct Colors
		{
			public String header;
			public String message;
		}

		#endregion

		public static void ConsoleWriteColoredMessage(ClientLogMessage msg, IDispatcher dispatcher)
		{
			String header = msg.Header;
			String message = msg.Message;
			String trace = msg.Trace;

			Categories Category = Categories.Other;

			// If either caller field is null, the category stays Other.
			if (msg.CallerNS != null && msg.CallerName != null) {
				for (int i = 0; i < filterNameSpaces.Length; ++i) {
					if (msg.CallerNS.StartsWith(filterNameSpaces[i].nameSpace)) {
						// A null name means the namespace prefix alone decides.
						if (filterNameSpaces[i].name == null || msg.CallerName.StartsWith(filterNameSpaces[i].name)) {
							Category = filterNameSpaces[i].category;
							break;
						}
					}
				}
			}

			String headerColor = categoryToColor[Category].header;
			String messageColor = categoryToColor[Category].message;
            
			//distinct Exception info, when present.
			if (msg.Ex != null) {
				// Exception parts are added after any existing text, on a new line. A null part is
				// replaced by the exception's part.
				header = header == null ? ExceptionUtil.ToHeader(msg.Ex) : (header + Environment.NewLine + ExceptionUtil.ToHeader(msg.Ex));
				message = message == null ? ExceptionUtil.ToMessage(msg.Ex) : (message + Environment.NewLine + ExceptionUtil.ToMessage(msg.Ex));
				trace = trace == null ? ExceptionUtil.ToTrace(msg.Ex) : (trace + Environment.NewLine + ExceptionUtil.ToTrace(msg.Ex));
			}

			//Append caller Stack Trace in trace
			if (StringUtil.IsNotNullOrEmpty(msg.CallerStack)) {
				trace = trace + Environment.NewLine + msg.CallerStack + Environment.NewLine;
			}

			// Either msg.Message or msg.Ex must be non-null by this point.
			string[] messageSplit = message.Split('\n');
			String finalMessage = String.Empty;
			String finalMessageTrace = String.Empty;

			// The first two lines form the colored message and the rest go into a separate block.
			// E.g. "a\nb\nc" gives "a" + newline + "b", then "c" + newline.
			for (int i = 0; i < messageSplit.Length; ++i) {
				if (i > 1) {
					finalMessageTrace += messageSplit[i] + Environment.NewLine;
				} else if (i == 0) {
					finalMessage += messageSplit[i] + Environment.NewLine;
				} else {
					finalMessage += messageSplit[i];
				}
			}

			//Fix Unity's "remote console message conversion" introduced by its LogCallback, as there is no public means of parse it back.
			header = header.Replace('\n', ' ').Replace('\r', ' ');

            var text =
                "[" + FormatTime(msg.Time) + "] " +
                "<color=" + headerColor + ">" + header + "</color>" +
                ": <color=" + messageColor + ">" + finalMessage + "</color>" +
                Environment.NewLine + "<color=" + messageColor + ">" + finalMessageTrace + "</color>" +
                Environment.NewLine + trace;

			// LogType is tested as flags. Error is checked first, so a value with both bits set
			// logs as an error.
			if ((msg.Type & LogMessageType.Error) > 0) {
                dispatcher.MainThreadEnqueue(() => UnityEngine.Debug.LogError(text));
			} else if ((msg.Type & LogMessageType.Warning) > 0) {
                dispatcher.MainThreadEnqueue(() => UnityEngine.Debug.LogWarning(text));
			} else {
                dispatcher.MainThreadEnqueue(() => UnityEngine.Debug.Log(text));
			}
		}

		

		/// <summary>
		/// Uncolored variant. The message is flattened to one line, and the trace is added only
		/// when non-empty.
		/// </summary>
		public static void ConsoleWriteMessage(ClientLogMessage msg, IDispatcher dispatcher)
		{
			String header = msg.Header;
			String message = msg.Message;
			String trace = msg.Trace;

			//Distinct Exception info, when present.
			if (msg.Ex != null) {
				header = header == null ? ExceptionUtil.ToHeader(msg.Ex) : (header + Environment.NewLine + ExceptionUtil.ToHeader(msg.Ex));
				message = message == null ? ExceptionUtil.ToMessage(msg.Ex) : (message + Environment.NewLine + ExceptionUtil.ToMessage(msg.Ex));
				trace = trace == null ? ExceptionUtil.ToTrace(msg.Ex) : (trace + Environment.NewLine + ExceptionUtil.ToTrace(msg.Ex));
			}

			//Append caller Stack Trace in trace
			if (StringUtil.IsNotNullOrEmpty(msg.CallerStack)) {
				trace = trace + Environment.NewLine + msg.CallerStack + Environment.NewLine;
			}

			//Fix Unity's "remote console message conversion" introduced by its LogCallback, as there is no public means of parse it back.
			String text = "[" + FormatTime(msg.Time) + "]" + header + ": " + message.Replace('\r', ' ').Replace('\n', ' ');
			if (!String.IsNullOrEmpty(trace)) text += Environment.NewLine + trace;

			//Console write...
			if ((msg.Type & LogMessageType.Error) > 0) {
                dispatcher.MainThreadEnqueue(() => UnityEngine.Debug.LogError(text));
			} else if ((msg.Type & LogMessageType.Warning) > 0) {
                dispatcher.MainThreadEnqueue(() => UnityEngine.Debug.LogWarning(text));
			} else {
                dispatcher.MainThreadEnqueue(() => UnityEngine.Debug.Log(text));
			}
		}

		/// <summary>
		/// Fields are not zero-padded: 9:05:03.007 prints as "9:5:3.7".
		/// </summary>
		private static string FormatTime(DateTime time)
		{
			DateTime localTime = time.ToLocalTime();
			return localTime.Hour + ":" + localTime.Minute + ":" + localTime.Second + "." + localTime.Millisecond;
		}
	}
}
