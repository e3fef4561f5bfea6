/*
 * Client side of the server's "Application" calls. Each method passes a remote method name, its
 * optional completion handler and its arguments to the inherited Invoke, and returns what Invoke
 * returns, typed as that call's result. Nothing is validated or converted here, so the arguments
 * must keep the order and types the server expects for each name. SendEvent is the only call with
 * no arguments.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Channels.Services;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Locations;
using Drarorel.Runtime.Services;
using Drarorel.Tracing;

namespace Drarorel.Net.Services
{
	public class ApplicationService : ServiceBase, IApplicationService
	{
		#region Constructors


		public ApplicationService() : base() {
        }
        #endregion


        #region GetGame


        /// <summary>
        /// The whole list of content versions goes out as one argument. Callers pick T to get a
        /// subclass of GameInfo back.
        /// </summary>
        public T GetGame<T>(Collection<ContentVersion> entries, CompletionHandler<T> completionHandler = null) where T : GameInfo, new() {
            return this.Invoke<T>("Application.GetGame", completionHandler, entries);
        }
        #endregion


        #region GetStrings


        /// <summary>
        /// Sends one content version and gets the strings back as a table wrapped in
        /// VersionedContent.
        /// </summary>
        public VersionedContent<CustomTable> GetStrings(ContentVersion cv, CompletionHandler<VersionedContent<CustomTable>> completionHandler = null) {
            return this.Invoke<VersionedContent<CustomTable>>("Application.GetStrings", completionHandler, cv);
        }
        #endregion


        #region GetTrace


        /// <summary>
        /// Same shape as GetStrings, but the wrapped content is a trace descriptor.
        /// </summary>
        public VersionedContent<TraceDescriptor> GetTrace(ContentVersion cv, CompletionHandler<VersionedContent<TraceDescriptor>> completionHandler = null) {
            return this.Invoke<VersionedContent<TraceDescriptor>>("Application.GetTrace", completionHandler, cv);
        }
        #endregion


        #region GetOnlineCounter


        /// <summary>
        /// The filters travel as a single string, not as a table.
        /// </summary>
        public Counter GetOnlineCounter(string filters, CompletionHandler<Counter> completionHandler = null) {
            return this.Invoke<Counter>("Application.GetOnlineCounter", completionHandler, filters);
        }
        #endregion


        #region GetCountries


        public Collection<Country> GetCountries(bool isoFilter, CompletionHandler<Collection<Country>> completionHandler = null) {
            return this.Invoke<Collection<Country>>("Application.GetCountries", completionHandler, isoFilter);
        }
        #endregion


        #region NextGuestID


        /// <summary>
        /// Sends the connect settings context and returns the next guest ID boxed as Integer64.
        /// </summary>
        public Integer64 NextGuestID(Multiplayer.Channels.ConnectSettingsContext settings, CompletionHandler<Integer64> completionHandler = null) {
            return this.Invoke<Integer64>("Application.NextGuestID", completionHandler, settings);
        }


        #endregion


        #region GenerateString


        /// <summary>
        /// Sends one int and gets a table back wrapped in VersionedContent. GenerateTimeout below
        /// has the same shape, with a sleep duration as its int.
        /// </summary>
        public VersionedContent<CustomTable> GenerateString(int length, CompletionHandler<VersionedContent<CustomTable>> completionHandler = null) {
            return this.Invoke<VersionedContent<CustomTable>>("Application.GenerateString", completionHandler, length);
        }
        #endregion


        #region GenerateTimeout


        public VersionedContent<CustomTable> GenerateTimeout(int sleepDuration, CompletionHandler<VersionedContent<CustomTable>> completionHandler = null) {
            return this.Invoke<VersionedContent<CustomTable>>("Application.GenerateTimeout", completionHandler, sleepDuration);
        }
        #endregion


        #region SendEvent


        public VersionedContent<CustomTable> SendEvent(CompletionHandler<VersionedContent<CustomTable>> completionHandler = null) {
            return this.Invoke<VersionedContent<CustomTable>>("Application.SendEvent", completionHandler);
        }
        #endregion
    }
}
