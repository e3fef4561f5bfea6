/*
 * Receives log calls, wraps each one as a ClientLogMessage and passes it to three distributors: a
 * tracing queue, a debug-output queue and a local file store. Write captures the stack to find the
 * caller type and drops Debug messages from the Drarorel.Framework.Client and
 * Drarorel.Multiplayer.Client assemblies unless DebugSDK is set. It then hands the message to
 * AddInternal, which filters it under a lock using the current TraceDescriptorEx.
 * UpdateTracingDescriptor swaps in a new descriptor whose rules and profile drive every filter.
 * OnApplicationStart deletes old dated .log files, registers the rest with local storage and then
 * notifies the distributors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Security.Principal;

namespace Drarorel
{
	namespace Diagnostics
	{
		using Context;
		using Collections;
		using Tracing;
		using Utilities;
		using LogDistributor;
		using Runtime;

		public sealed class ClientLogWriter : ILogWriter, IApplicationAwareContext, IContext
		{
			/// <summary>
			/// Turns a TraceDescriptor's rule list into lookup sets and exposes profile settings
			/// that fall back to DiagnosticsSection values when the profile lacks the key.
			/// </summary>
			private class TraceDescriptorEx : TraceDescriptor
			{
				/// <summary>
				/// Each set stays null until a rule of its kind appears, so null means there is no
				/// such rule; IsAllowedTrace tests for null before using any of them.
				/// </summary>
				internal HashSet<string> excludedActions = null;
				internal HashSet<string> detailedNamespaces = null;
				internal HashSet<string> excludedNamespaces = null;

				/// <summary>
				/// Used when no descriptor has been supplied; its empty profile makes every setting
				/// getter below return the DiagnosticsSection value.
				/// </summary>
				public TraceDescriptorEx() : base("default", true, false, null, new CustomTable()) { }
				public TraceDescriptorEx(TraceDescriptor traceDescriptor)
				{
					if (CollectionUtil.IsNotNullOrEmpty(traceDescriptor.Rules))
					{
						for (int i = 0; i < traceDescriptor.Rules.Count; ++i)
						{
							switch (traceDescriptor.Rules[i].Mode)
							{
								case TraceRuleMode.Action:
									// Action rules only ever add to the exclusion set; an Include
									// action rule is accepted but changes nothing.
									switch (traceDescriptor.Rules[i].Action)
									{
										case TraceRuleAction.Exclude:
											if (this.excludedActions == null)
											{
												this.excludedActions = new HashSet<string>();
											}
											this.excludedActions.Add(traceDescriptor.Rules[i].Value);
											break;
										case TraceRuleAction.Include:
											break;
									}
									break;
								case TraceRuleMode.Namespace:
									// For namespaces, Include fills the detailed set and Exclude
									// fills the excluded set; duplicate values collapse in the
									// HashSet.
									switch (traceDescriptor.Rules[i].Action)
									{
										case TraceRuleAction.Exclude:
											if (this.excludedNamespaces == null)
											{
												this.excludedNamespaces = new HashSet<string>();
											}
											this.excludedNamespaces.Add(traceDescriptor.Rules[i].Value);
											break;
										case TraceRuleAction.Include:
											if (this.detailedNamespaces == null)
											{
												this.detailedNamespaces = new HashSet<string>();
											}
											this.detailedNamespaces.Add(traceDescriptor.Rules[i].Value);
											break;
									}
									break;
							}
						}
					}

					// A null profile becomes an empty table, so the setting getters below never
					// read from null.
					this.profile = traceDescriptor.Profile ?? new CustomTable();
					this.enabled = traceDescriptor.Enabled;
					this.debugEnabled = traceDescriptor.DebugEnabled;
				}

				/// <summary>
				/// Each getter reads the profile key first and otherwise returns the matching
				/// DiagnosticsSection value, so a profile can override any single setting.
				/// </summary>
				public bool DebugSDK
				{
					get { return this.profile.GetBoolean("diagnostics.debugSDK", Configuration.DiagnosticsSection.Instance.DebugSDK); }
				}
				public bool DebugStackTrace
				{
					get { return this.profile.GetBoolean("diagnostics.debugStackTrace", Configuration.DiagnosticsSection.Instance.DebugStackTrace); }
				}
				public bool LogServiceResponse
				{
					get { return this.profile.GetBoolean("diagnostics.logServiceResponse", Configuration.DiagnosticsSection.Instance.LogServiceResponse); }
				}
				public bool TracingEnabled
				{
					get { return this.enabled; }
				}
				public bool FileEnabled
				{
					get
					{
						return this.profile.GetBoolean("diagnostics.file.enabled",
							Configuration.DiagnosticsSection.Instance.FileEnabled);
					}
				}
				/// <summary>
				/// OnApplicationStart uses this as the age limit: a file whose name parses to a
				/// time earlier than now minus this span is deleted.
				/// </summary>
				public TimeSpan FileRemoveOlder
				{
					get
					{
						return this.profile.GetTimeSpan("diagnostics.file.removeOlder",
							Configuration.DiagnosticsSection.Instance.FileRemoveOlder);
					}
				}
			}

			/// <summary>
			/// Static hook read by DebugOutputLogDistributor; while it is null, that distributor
			/// holds every queued message.
			/// </summary>
			internal static Action<ClientLogMessage> OnWriteMessage;

			private DebugOutputLogDistributor debug;
			private LocalStorageLogDistributor localStorage;
			private TracingLogDistributor tracing;

			private TraceDescriptorEx descriptor;

			/// <summary>
			/// Starts with the default descriptor, so filtering works before
			/// UpdateTracingDescriptor is ever called.
			/// </summary>
			internal ClientLogWriter()
			{
				this.descriptor = new TraceDescriptorEx();
				this.debug = new DebugOutputLogDistributor();
				this.localStorage = new LocalStorageLogDistributor();
				this.tracing = new TracingLogDistributor();
			}

			/// <summary>
			/// Constant true, unlike DebugEnabled below, which follows the current descriptor.
			/// </summary>
			public bool IsDebugEnabled
			{
				[DebuggerStepThrough]
				get { return true; }
			}
			public string Name
			{
				[DebuggerStepThrough]
				get { return "LogWriter"; }
			}
			public int TimerIntervalMilis
			{
				[DebuggerStepThrough]
				get { return 100; }
			}
			internal string LocalStorageLogFile { [DebuggerStepThrough] get { return (this.localStorage != null) ? this.localStorage.LogFile : null; } }
			internal List<string> LocalStorageLogFiles { [DebuggerStepThrough] get { return (this.localStorage != null) ? this.localStorage.HistoricLogFiles : null; } }

			public bool DebugEnabled { [DebuggerStepThrough] get { return this.descriptor.DebugEnabled; } }
			public bool LogServiceResponse { [DebuggerStepThrough] get { return this.descriptor.LogServiceResponse; } }

			/// <summary>
			/// A stack is captured on every call because the caller type is read from it. The stack
			/// itself is attached only for Error or Warning messages, or when IncudeStackTrace is
			/// set, either by the caller or through DebugStackTrace.
			/// </summary>
			public void Write(LogType type, string header, string trace, string message, LogOutputFlags flags, Exception e)
			{
				if ((flags & LogOutputFlags.DoNotLog) == LogOutputFlags.DoNotLog) { return; }
				if (this.descriptor.DebugStackTrace) { flags |= LogOutputFlags.IncudeStackTrace; }
				bool computeStackTrace = false;
				StackTrace st = new StackTrace(true);
				if ((flags & LogOutputFlags.IncudeStackTrace) == LogOutputFlags.IncudeStackTrace || type == LogType.Error || type == LogType.Warning)
				{
					computeStackTrace = true;
				}
				Type callerType = null;
				bool dropMessage = false;
				try
				{
					// Frame 0 is this method, so index 3 is three frames further up the call
					// chain; when there is no such frame, callerType stays null and the message is
					// still logged.
					StackFrame f = st.GetFrame(3);
					if (f != null)
					{
						try
						{
							callerType = f.GetMethod().ReflectedType;
							if (type == LogType.Debug && !this.descriptor.DebugSDK)
							{
								// If ReflectedType is null, reading its name throws and control
								// lands in the catch, which applies the same Debug and DebugSDK
								// drop rule.
								if (StringUtil.Contains(callerType.AssemblyQualifiedName, "Drarorel.Framework.Client") || StringUtil.Contains(callerType.AssemblyQualifiedName, "Drarorel.Multiplayer.Client"))
								{
									dropMessage = true;
									// The return still runs the finally block; only dropMessage
									// being true keeps that block from adding the message.
									return;
								}
							}
						}
						catch (Exception)
						{
							// Fallback used when reading the reflected type fails; under the Debug
							// and DebugSDK condition the message is dropped whatever its origin.
							callerType = f.GetMethod().GetType();
							if (type == LogType.Debug && !this.descriptor.DebugSDK) { dropMessage = true; return; }
						}
					}
				}
				finally
				{
					// Also runs if frame inspection throws an unexpected exception, in which case
					// the message is still added and the exception then continues to the caller.
					if (!dropMessage)
					this.AddInternal(new ClientLogMessage(type, // type
						header, // textHeader
						trace, // textTrace
						message, // textMessage
						e, // exceptionObj
						!computeStackTrace ? null : st, // stackTrace
						callerType, // callerType
						flags // flags
					));
				}
			}

			/// <summary>
			/// Records a structured trace event stamped with the current UTC time. Values go into
			/// the list in a fixed order that differs from the parameter order: clientAction, st1
			/// to st3, level, value to value3, s1 to s3, date1, date2, data, and origin last.
			/// Readers depend on these positions.
			/// </summary>
			public void Write(string action, int version, string clientAction, string origin, string st1, string st2, string st3, byte level, long value, long value2, long value3, string s1, string s2, string s3, DateTime date1, DateTime date2, object data)
			{
				DateTime date = DateTime.UtcNow;
				string functionName = action;
				int functionVersion = version;
				CustomList parms = new CustomList();
				parms.Add(clientAction);
				parms.Add(st1);
				parms.Add(st2);
				parms.Add(st3);
				parms.Add(level);
				parms.Add(value);
				parms.Add(value2);
				parms.Add(value3);
				parms.Add(s1);
				parms.Add(s2);
				parms.Add(s3);
				parms.Add(date1);
				parms.Add(date2);
				parms.Add(data);
				parms.Add(origin);

				this.AddInternal(new TraceEventLogMessage(date, functionName, functionVersion, parms));
			}


			public void Destroy(bool abortThread)
			{
			}
			public void OnTimer()
			{
			}

			/// <summary>
			/// For example, with FileRemoveOlder at 7 days, a file whose name parses to a time more
			/// than 7 days before now is deleted, and newer ones are recorded as history in local
			/// storage.
			/// </summary>
			public void OnApplicationStart()
			{
				string dataPath = null;

				try
				{
					// put here all kind of initialization that are not dependant on application status or communicator status...
					DateTime removeOlder = DateTime.UtcNow.Add(-this.descriptor.FileRemoveOlder);
					dataPath = FileUtil.GetDataDirectory();
					// Without a data directory there is nothing to clean; the finally block still
					// notifies the distributors.
					if (StringUtil.IsNullOrEmpty(dataPath))
					{
						return;
					}
					string[] fileNames = Directory.GetFiles(dataPath);
					foreach (string f in fileNames)
					{
						if (StringUtil.IsEquals(Path.GetExtension(f), ".log"))
						{
							try
							{
								// Names must match the pattern exactly; any other .log file throws
								// here, is logged and left in place.
								DateTime t = DateTime.ParseExact(Path.GetFileNameWithoutExtension(f), "yyyyMMdd_HH-mm-ss", DateTimeFormatInfo.InvariantInfo);
								if (t < removeOlder)
								{ // delete
									try
									{
										File.Delete(f);
									}
									catch (Exception e)
									{
										Logger.WriteError(e, "ClientLogWriter.OnApplicationStart", "Error deleting local log file " + f);
									}
								}
								else
								{
									this.localStorage.AddLogFileHistory(f);
								}
							}
							catch (Exception e)
							{ 
								// just skipping
								Logger.WriteError(e, "ClientLogWriter.OnApplicationStart", "Error evaluating log file " + f);
							}
						}
					}
				}
				catch (Exception e)
				{
					Logger.WriteError(e, "ClientLogWriter.OnApplicationStart", "Error performing log files cleanup in data path: " + (!StringUtil.IsNullOrEmpty(dataPath) ? dataPath : "NULL"));
				}
				finally
				{
					// Always reached, including after the early return or a failed directory scan,
					// so the distributors start whatever the cleanup result.
					LogDistributorBase.OnApplicationStart();
				}
			}
			public void OnApplicationStop()
			{
			}
			public void OnApplicationStatusChanged(ApplicationStatus oldStatus, ApplicationStatus newStatus)
			{
				// nothing new... just let know the distributors
				LogDistributorBase.OnApplicationStatusChanged(oldStatus, newStatus);
			}
			public void OnConnectionStatusChanged(Net.ConnectionStatus oldStatus, Net.ConnectionStatus newStatus)
			{
				// nothing new... just let know the distributors
				LogDistributorBase.OnConnectionStatusChanged(oldStatus, newStatus);
			}

			/// <summary>
			/// Replaces the whole descriptor, and a null argument restores the defaults; the next
			/// AddInternal call uses the new rules.
			/// </summary>
			internal void UpdateTracingDescriptor(TraceDescriptor descriptor)
			{
				this.descriptor = (descriptor != null) ? new TraceDescriptorEx(descriptor) : new TraceDescriptorEx();
			}

			/// <summary>
			/// The lock serializes callers, so each distributor receives messages in the same
			/// order. Tracing gets a message only when it is enabled and IsAllowedTrace passes,
			/// debug output always gets it, and the local file gets it only when FileEnabled is on.
			/// </summary>
			private void AddInternal(ClientLogMessage msg)
			{
				lock (this) // only one at a time...
				{
					if (this.descriptor.TracingEnabled)
					{
						Tracing.ClientTraceEvent traceEvent = msg.ToTraceEvent();
						if (this.IsAllowedTrace(msg, traceEvent))
						{
							this.tracing.Enqueue(traceEvent);
						}
					}

					this.debug.Enqueue(msg);

					if (this.descriptor.FileEnabled)
					{
						this.localStorage.Enqueue(msg);
					}
				}
			}
			/// <summary>
			/// Checks run in order and the first decisive one wins. Trace and Debug messages need
			/// DebugEnabled, and internal messages and events without an action are never traced.
			/// </summary>
			private bool IsAllowedTrace(ClientLogMessage msg, Tracing.ClientTraceEvent evt)
			{
				if (!this.descriptor.Enabled) { return false; }
				if (msg.Type == LogType.Trace || msg.Type == LogType.Debug)
				{
					if (!this.descriptor.DebugEnabled) { return false; }
				}
				if ((msg.flags & LogOutputFlags.Internal) == LogOutputFlags.Internal) { return false; }
				if (evt == null || StringUtil.IsNullOrEmpty(evt.Action_Value)) { return false; }
				if (this.descriptor.excludedActions != null && this.descriptor.excludedActions.Contains(evt.Action_Value)) { return false; }
				// When detailed namespaces exist, they alone decide for Trace and Debug: if
				// namespace A is in the set, a caller in A gives true and a caller in B gives
				// false, and the excluded set is never consulted. Other log types fall through.
				if (this.descriptor.detailedNamespaces != null)
				{
					if (msg.Type == LogType.Trace || msg.Type == LogType.Debug)
					{
						if (this.descriptor.detailedNamespaces.Contains(msg.CallerNS)) { return true; }
						else { return false; }
					}
				}
				// Only reached for Trace and Debug when there is no detailed set; other log types
				// end at true.
				if (this.descriptor.excludedNamespaces != null)
				{
					if(msg.Type == LogType.Trace || msg.Type == LogType.Debug)
					{
						if (this.descriptor.excludedNamespaces.Contains(msg.CallerNS)) { return false; }
						else { return true; }
					}
				}

				return true;
			}

			/// <summary>
			/// Renders frames from index skipFramesCount onward, one per line, as "   at
			/// Namespace.Type.Method[T](Type name)", plus " (in file:line)" when file information
			/// is available. Any exception yields an empty string.
			/// </summary>
			public static string ToStackString(StackTrace st, int skipFramesCount, string prependTraceMessage = null)
			{
				try
				{
					using (var builderHandle = InstanceProvider.Get<TextBuilder>())
					{
						if (StringUtil.IsNotNullOrEmpty(prependTraceMessage))
						{
							builderHandle.Append(prependTraceMessage).AppendLine().AppendLine();
						}
						for (int iStackTrace = 0; iStackTrace < st.FrameCount; ++iStackTrace)
						{
							if (iStackTrace < skipFramesCount) { continue; }

							StackFrame sf = st.GetFrame(iStackTrace);
							System.Reflection.MethodBase methodBase = sf.GetMethod();
							if (methodBase == null) { continue; }
							// The newline goes before every emitted frame after index
							// skipFramesCount; if that first frame had no method, the text begins
							// with a newline.
							if (iStackTrace > skipFramesCount) { builderHandle.Append(Environment.NewLine); }
							builderHandle.Append("   at ");
							Type t = methodBase.DeclaringType;
							if (t != null)
							{
								builderHandle.Append(ClientLogWriter.FormatTypeName(t));
								builderHandle.Append(".");
							}

							builderHandle.Append(methodBase.Name);

							if (methodBase is System.Reflection.MethodInfo && methodBase.IsGenericMethod)
							{
								Type[] genericArguments = methodBase.GetGenericArguments();
								builderHandle.Append("[");
								for (int j = 0; j < genericArguments.Length; )
								{
									if (j > 0) { builderHandle.Append(","); }

									// Generic arguments use the short type name, unlike parameter
									// types, which go through FormatTypeName.
									builderHandle.Append(genericArguments[j].Name);

									j++;
								}
								builderHandle.Append("]");
							}

							builderHandle.Append("(");
							System.Reflection.ParameterInfo[] parameters = methodBase.GetParameters();
							for (int j = 0; j < parameters.Length; ++j)
							{
								if (j > 0) { builderHandle.Append(", "); }

								Type paramType = parameters[j].ParameterType;
								string typeName = "<UnknownType>";
								if (paramType != null) { typeName = FormatTypeName(paramType); }
								builderHandle.Append(typeName + " " + parameters[j].Name);
							}
							builderHandle.Append(")");

							// An offset of -1 means no IL offset is known, and no file information
							// is looked up.
							if (sf.GetILOffset() != -1)
							{
								// If we don't have a PDB or PDB-reading is disabled for the module,
								// then the file name will be null.
								string fileName = null;

								try
								{
									fileName = sf.GetFileName();
								}
								catch (System.Security.SecurityException)
								{
									// If the demand for displaying filenames fails, then it won't
									// be displayed.
								}

								if (fileName != null)
								{
									builderHandle.Append(" (in ").Append(fileName).Append(":").Append(sf.GetFileLineNumber()).Append(")");
								}
							}
						}
						return builderHandle.ToString();
					}
				}
				catch { } // wrapping with -try ... -catch { } - fail silently...

				return string.Empty;
			}
			/// <summary>
			/// Produces C#-like names: a trailing "&amp;" is dropped, nested enum names use "."
			/// instead of "+", and generics are expanded recursively, so List&lt;int&gt; gives
			/// System.Collections.Generic.List&lt;System.Int32&gt;.
			/// </summary>
			private static string FormatTypeName(Type type, string genericParameterReplacement = null)
			{
				string name = type.FullName;

				if (name != null && name.EndsWith("&"))
				{
					name = name.Substring(0, name.Length - 1);
				}

				if (type.IsEnum)
				{
					return type.FullName.Replace('+', '.');
				}
				if (type.IsGenericType)
				{
					name = type.GetGenericTypeDefinition().FullName;
					// The backtick starts the arity suffix, as in List`1, so everything before it
					// is the bare name.
					int i = (name != null) ? name.IndexOf('`') : -1;
					if (i != -1)
					{
						using (var builder = Drarorel.Runtime.InstanceProvider.Get<TextBuilder>())
						{
							builder.Append(name.Substring(0, i));
							builder.Append('<');
							foreach (System.Type genArg in type.GetGenericArguments())
							{
								builder.Append(ClientLogWriter.FormatTypeName(genArg, genericParameterReplacement));
								builder.Append(',').Append(' ');
							}
							// Removes the trailing ", " left after the last argument.
							builder.Length -= 2;
							builder.Append('>');

							return builder.ToString();
						}
					}
				}
				if (type.IsGenericParameter)
				{
					// Open type parameters print as the replacement when one is given, and
					// otherwise as their own name, such as T.
					return genericParameterReplacement ?? type.Name;
				}
				// By-ref types return their short Name instead of the trimmed full name.
				return (type.IsByRef ? type.Name : name);
			}
		}
	}
}
