using Drarorel.Collections;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Locations;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;
using Drarorel.Tracing;
using System;

namespace Drarorel.Multiplayer.Channels.Services
{
    /// <summary>
    /// Each method returns its result directly and also takes an optional completion handler for
    /// the asynchronous call.
    /// </summary>
    public interface IApplicationService : Drarorel.Runtime.Services.IService, Drarorel.Runtime.IPoolable, System.IDisposable
    {
        /// <summary>
        /// <para>Return the Game object and required text contents by versions.</para>
        /// </summary>
        /// <typeparam name="T">Game type.</typeparam>
        /// <param name="cvs">ContentVersions.</param>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>Game object and required text contents.</returns>
        T GetGame<T>(Collection<ContentVersion> cvs, CompletionHandler<T> completionHandler = null) where T : GameInfo, new();

        /// <summary>
        /// <para>Gets multilanguage string contents by versions.</para>
        /// </summary>
        /// <param name="cv">ContentVersion.</param>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>StringContents.</returns>
        VersionedContent<CustomTable> GetStrings(ContentVersion cv, CompletionHandler<VersionedContent<CustomTable>> completionHandler = null);

        /// <summary>
        /// <para>Gets trace contents by versions.</para>
        /// </summary>
        /// <param name="cv">ContentVersion.</param>
        /// <param name="completitionHandler">Callback object.</param>
        /// <returns>TraceContents.</returns>
        VersionedContent<TraceDescriptor> GetTrace(ContentVersion cv, CompletionHandler<VersionedContent<TraceDescriptor>> completitionHandler = null);

        /// <summary>
        /// <para>Get online count.</para>
        /// </summary>
        /// <param name="filters">Counter filters.</param>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>Counter.</returns>
        Counter GetOnlineCounter(string filters, CompletionHandler<Counter> completionHandler = null);

        /// <summary>
        /// <para>Gets countries.</para>
        /// </summary>
        /// <param name="isoFilter">Free countries only.</param>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>List of countries.</returns>
        Collection<Country> GetCountries(bool isoFilter, CompletionHandler<Collection<Country>> completionHandler = null);

        /// <summary>
        /// Get next guest ID.
        /// </summary>
        /// <param name="settings">Connect settings.</param>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>Next guest identifier.</returns>
        Integer64 NextGuestID(ConnectSettingsContext settings, CompletionHandler<Integer64> completionHandler = null);

        /// <summary>
        /// <para>Generate text.</para>
        /// </summary>
        /// <param name="length">Generated text length.</param>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>Generated text.</returns>
        VersionedContent<CustomTable> GenerateString(int length, CompletionHandler<VersionedContent<CustomTable>> completionHandler = null);

        /// <summary>
        /// <para>Generate timeout.</para>
        /// </summary>
        /// <param name="sleepDuration">Sleep duration in secs.</param>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>Generated timeout.</returns>
        VersionedContent<CustomTable> GenerateTimeout(int sleepDuration, CompletionHandler<VersionedContent<CustomTable>> completionHandler = null);

        /// <summary>
        /// <para>Send demo event.</para>
        /// </summary>
        /// <param name="completionHandler">Callback object.</param>
        /// <returns>Empty object.</returns>
        VersionedContent<CustomTable> SendEvent(CompletionHandler<VersionedContent<CustomTable>> completionHandler = null);
    }

}
