/*
 * Gives every analytics provider one set of typed logging helpers over a single abstract LogEvent.
 * Each helper packs its arguments through CreateEventData into the fixed slots of
 * CustomLogEventData (three ST strings, a level, three values, three S strings, a data object and,
 * in one overload, two dates), so an event kind is told apart only by its action name and by which
 * slot each value fills. The store helpers turn a RuntimeCompletion into a 0 or 1 outcome and an
 * error text through ErrorOf, and CreateLocatorContext builds the global locator entry for
 * DefaultAnalyticsProvider.
 */
namespace Drarorel.SDK.Providers.Analytics
{
    using System;
    using Drarorel.Collections;
    using Drarorel.ClientSDK.Analytics;
    using Drarorel.Multiplayer.Providers.Models;
    using Drarorel.Multiplayer.Providers.Store;
    using Drarorel.Providers;
    using Drarorel.Providers.Models;
    using Drarorel.Runtime;
    using Drarorel.Runtime.Models;

    /// <summary>
    /// Base of the analytics providers. Every Log* helper fills a <see cref="CustomLogEventData"/>
    /// and hands it to <see cref="LogEvent"/>, which the implementation delivers.
    /// </summary>
    public abstract class AnalyticsProviderBase : ProviderBase<AnalyticsProviderSettings>, IAnalyticsProvider
    {
        /// <summary>
        /// Tells whether the implementation treats its event list as a black list.
        /// </summary>
        protected bool IsBlackList { get; set; }

        /// <summary>
        /// Locator entry of the analytics provider that the SDK registers before any other
        /// provider, so that the others can log their initialization.
        /// </summary>
        internal static ProviderLocatorContext CreateLocatorContext()
        {
            // A global entry whose factory always builds a DefaultAnalyticsProvider, filed under
            // the Analytics section with IAnalyticsProvider as its interface and
            // AnalyticsProviderBase as an alias type.
            return new ProviderLocatorContext(LocatorMode.Global, delegate { return new DefaultAnalyticsProvider(); }, null)
            {
                providerType = typeof(DefaultAnalyticsProvider),
                section = "Analytics",
                interfaceTypes = new Collection<Type>
                {
                    typeof(IAnalyticsProvider)
                },
                aliasTypes = new Collection<Type>
                {
                    typeof(AnalyticsProviderBase)
                }
            };
        }

        /// <summary>
        /// Empty here; an implementation that needs setup overrides it.
        /// </summary>
        protected override void OnInit()
        {
        }

        #region IAnalyticsProvider

        public abstract void LogEvent(string eventName, CustomLogEventData parameters, AnalyticsProviderDestination destination = AnalyticsProviderDestination.All);

        public void LogGameAction(string action, string st1 = null, string st2 = null, string st3 = null, byte level = 0,
            long value = 0L, long value2 = 0L, long value3 = 0L, string s1 = null, string s2 = null, string s3 = null,
            object data = null, AnalyticsProviderDestination destination = AnalyticsProviderDestination.All)
        {
            // Unused slots keep the parameter defaults: null strings and zero numbers.
            CustomLogEventData parameters = CreateEventData(st1, st2, st3, level, value, value2, value3, s1, s2, s3, data);
            this.LogEvent(action, parameters, destination);
        }

        public void LogGameAction(string action, DateTime date1, DateTime date2, string st1 = null, string st2 = null,
            string st3 = null, byte level = 0, long value = 0L, long value2 = 0L, long value3 = 0L, string s1 = null,
            string s2 = null, string s3 = null, object data = null, AnalyticsProviderDestination destination = AnalyticsProviderDestination.All)
        {
            CustomLogEventData parameters = CreateEventData(st1, st2, st3, level, value, value2, value3, s1, s2, s3, data);
            // Only this overload fills Date1 and Date2; the other leaves them as a new
            // CustomLogEventData has them.
            parameters.Date1 = date1;
            parameters.Date2 = date2;
            this.LogEvent(action, parameters, destination);
        }

        #endregion

        #region SDK events

        /// <summary>
        /// Application life cycle event ("app-start", "sdk-ready", "app-foreground", ...); the
        /// version goes to st1.
        /// </summary>
        public void LogSdkAppStart(string action, string version, AnalyticsProviderDestination destination = AnalyticsProviderDestination.All)
        {
            // The version fills st1 by position; destination must be named because the other
            // optional parameters lie between.
            this.LogGameAction(action, version, destination: destination);
        }

        /// <summary>
        /// Provider or subsystem initialization: the duration in ms goes to value, the success to
        /// value2 (1 or 0), the message to s1.
        /// </summary>
        public void LogInitialization(string action, long duration, string tag, bool success, string message, AnalyticsProviderDestination destination = AnalyticsProviderDestination.All)
        {
            // E.g. a 250 ms successful start with tag "store" logs st1 "store", value 250, value2
            // 1 and the message in s1.
            this.LogGameAction(action, tag, value: duration, value2: success ? 1L : 0L, s1: message, destination: destination);
        }

        public void LogAppInstallSource(string source, AnalyticsProviderDestination destination = AnalyticsProviderDestination.All)
        {
            this.LogGameAction("app-install-source", source, destination: destination);
        }

        public void LogSocial(string action, long value, string st1, string st2, string s1, AnalyticsProviderDestination destination = AnalyticsProviderDestination.All)
        {
            this.LogGameAction(action, st1, st2, value: value, s1: s1, destination: destination);
        }

        public void LogPayment(string action, long value, string st1, string st2, string st3, string s1, AnalyticsProviderDestination destination = AnalyticsProviderDestination.All)
        {
            this.LogGameAction(action, st1, st2, st3, value: value, s1: s1, destination: destination);
        }

        /// <summary>
        /// Outcome of the store's purchase dialog: value 0 when a transaction came back, 1 on error.
        /// </summary>
        public void LogPayment(string productID, RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes> args, AnalyticsProviderDestination destination = AnalyticsProviderDestination.All)
        {
            // Counts as failed also when the completion has neither an error nor a result; the
            // transaction id stays null whenever no result came back.
            bool failed = args == null || args.HasRuntimeError || !args.HasResult;
            string transactionId = args != null && args.HasResult ? args.Result.TransactionIdentifier : null;
            // productID goes to st1 and the transaction id to st2; st3 stays null, and the error
            // text from ErrorOf goes to s1.
            this.LogPayment("payment-purchased", failed ? 1L : 0L, productID, transactionId, null, ErrorOf(args), destination);
        }

        /// <summary>
        /// Outcome of consuming a transaction at the store: value 0 on success, 1 on error.
        /// </summary>
        public void LogConsumedTransaction(StoreTransaction transaction, RuntimeCompletion<string, StoreProviderErrorTypes> args, AnalyticsProviderDestination destination = AnalyticsProviderDestination.All)
        {
            // Only a missing completion or a runtime error counts as failure here, since the
            // string result is never read; transaction must not be null, as its fields are read
            // straight away, and st3 gets this provider's concrete class name.
            bool failed = args == null || args.HasRuntimeError;
            this.LogPayment("payment-consumed", failed ? 1L : 0L, transaction.TransactionIdentifier, transaction.ProductIdentifier, GetType().Name, ErrorOf(args), destination);
        }

        #endregion

        private static string ErrorOf<T>(RuntimeCompletion<T, StoreProviderErrorTypes> args)
        {
            if (args == null)
            {
                // A null completion gives "no result", a runtime error gives its type and message
                // joined by ": ", and a clean completion gives null, so s1 stays empty.
                return "no result";
            }
            return args.HasRuntimeError ? args.RuntimeErrorType + ": " + args.RuntimeError.Message : null;
        }

        private static CustomLogEventData CreateEventData(string st1, string st2, string st3, byte level, long value,
            long value2, long value3, string s1, string s2, string s3, object data)
        {
            // Arguments map one to one: st1..st3 to ST1..ST3, value..value3 to Value1..Value3,
            // s1..s3 to S1..S3.
            CustomLogEventData parameters = new CustomLogEventData();
            parameters.ST1 = st1;
            parameters.ST2 = st2;
            parameters.ST3 = st3;
            parameters.Level = level;
            parameters.Value1 = value;
            parameters.Value2 = value2;
            parameters.Value3 = value3;
            parameters.S1 = s1;
            parameters.S2 = s2;
            parameters.S3 = s3;
            parameters.Data = data;
            return parameters;
        }
    }
}
