/*
 * Connects the SDK's ads-provider contract to the Trialpay offer-wall plugin. OnInit and
 * OnUpdateSettings push the app id, subscriber id and test-mode logging into the static Trialpay
 * API, and turn the configured zone table into a placement-keyed map of TrialpayEvent objects.
 * Show validates a placement and then, on the main thread, tags the global Trialpay state with the
 * app version and event name. It then installs a per-call TrialpayEventsCallback as the global
 * events delegate and fires the event. The outcome of Show arrives later through that callback,
 * which re-fires unavailable events and reports a close as Finished. The events map is the state
 * that settings handling, Show and IsReady share, and it is null until initialization builds it.
 */
namespace Drarorel.ClientSDK.Ads.Trialpay
{
    using static Drarorel.Core.ApplicationFrameworkCore;
    using Drarorel.Collections;
    using Drarorel.ClientSDK.Core;
    using Drarorel.Context;
    using Drarorel.Diagnostics;
    using Drarorel.Multiplayer.Providers.Models;
    using Drarorel.Providers;
    using Drarorel.Runtime;
    using Drarorel.SDK;
    using ClientVersionInfo = Drarorel.SDK.ClientVersionInfo;
    using Drarorel.SDK.Providers.Ads;
    using Drarorel.Utilities;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [ProviderRegistration(new Type[] { typeof(AdsProviderBase) }, new Type[] { typeof(IAdsProvider), typeof(ITrialpayAdsProvider) })]
    public class TrialpayProvider : AdsProviderBase, IAdsProvider, ITrialpayAdsProvider
    {
        // Maps each placement key from the zone table to the event built from that entry's name.
        // These strong references keep the events alive, because TrialpayEvent's own index map
        // holds them only weakly and returns null once one is collected.
        private Dictionary<string, global::TrialpayEvent> events;

        public TrialpayProvider() { }

        protected override bool MainThreadRequired { get { return true; } }

        // Fails early with InitFinished(false) when AppId is empty. Otherwise it sets the
        // subscriber id and logging level before InitApp, and builds events only after InitApp.
        // Any exception becomes a header-plus-message string and is reported as a failed init
        // rather than thrown.
        protected override void OnInit()
        {
            try
            {
                base.OnInit();

                if (StringUtil.IsNullOrEmpty(settings.AppId))
                {
                    InitFinished(false, "A valid appKey is required to initialize Trialpay. Please check game settings in TrialpayProvider.");
                    return;
                }

                // The user index is zero-padded to at least five characters: index 42 gives
                // "00042", and no game context gives "00000". Values of five or more digits stay
                // as they are.
                string sid = GetUserId().PadLeft(5, '0');
                Logger.WriteDebug(GetTag("OnInit"), "sid userid " + sid);

                global::Trialpay.SetSid(sid);
                global::Trialpay.SetVerboseLogging(settings.TestMode);
                global::Trialpay.InitApp(settings.AppId);

                CreateOrUpdateNewEvents(settings.ZoneIds);
                InitFinished(true, null);
            }
            catch (Exception ex)
            {
                string errorMessage = ExceptionUtil.ToHeader(ex) + Environment.NewLine + ExceptionUtil.ToMessage(ex, false);
                Logger.WriteWarning(GetTag("OnInit"), errorMessage);
                InitFinished(false, errorMessage);
            }
        }

        protected override void OnUpdateSettings(AdsProviderSettings newSettings)
        {
            base.OnUpdateSettings(newSettings);

            try
            {
                Logger.WriteWarning(GetTag("OnUpdateSettings"), "Trialpay new settings received.");

                // Trialpay is re-initialized only when AppId or ClientSecurityToken differs from
                // the current settings, and InitApp is then called with the new AppId.
                if (settings.AppId != newSettings.AppId || settings.ClientSecurityToken != newSettings.ClientSecurityToken)
                {
                    settings.AppId = newSettings.AppId;
                    global::Trialpay.InitApp(settings.AppId);
                }

                settings.TestMode = newSettings.TestMode;
                global::Trialpay.SetVerboseLogging(settings.TestMode);

                settings.EnableAds = newSettings.EnableAds;
                settings.EnableAdsGuard = newSettings.EnableAdsGuard;
                settings.ZoneIds = newSettings.ZoneIds;
                // The map is cleared before it is rebuilt, so a placement that is absent from the
                // new zone table stops being accepted by Show and IsReady.
                CreateOrUpdateNewEvents(settings.ZoneIds);

            }
            catch (Exception ex)
            {
                // Failures are only logged, so fields assigned before the exception keep their new
                // values and fields after it keep the old ones.
                Logger.WriteWarning(ex);
            }
        }

        // Always completes with UnrecognizedError without contacting Trialpay. There is no preload
        // step, because Show fires the event directly.
        public override void RequestAd(string placementId, RuntimeCompletionHandler<VoidResult, AdsProviderErrorTypes> onCompleted)
        {
            Logger.WriteError(GetTag("RequestAd"), "Request Ad is not supported for Trialpay.");
            onCompleted.Dispatch(new RuntimeCompletion<VoidResult, AdsProviderErrorTypes>(AdsProviderErrorTypes.UnrecognizedError, "Request Ad is not supported for Trialpay."));
        }

        // Checks run in this order, and the first failure completes the call: initialization, a
        // non-empty zone table, a known placement, ads enabled, then the ads guard. A guarded
        // placement completes with AdsResult.GuardProtection as a result, not as an error.
        public override void Show(string placementId, RuntimeCompletionHandler<AdsResult, AdsProviderErrorTypes> onCompleted)
        {
            try
            {
                var error = CheckInitialization<AdsResult, AdsProviderErrorTypes>();
                if (error != null)
                {
                    onCompleted.Dispatch(error);
                    return;
                }

                if (CustomTable.IsNullOrEmpty(settings.ZoneIds))
                {
                    onCompleted.Dispatch(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(AdsProviderErrorTypes.UnrecognizedError,
                                    "The zoneIds value is not set. A valid zoneIds with value INTERSTITIAL, REWARDED_VIDEO or OFFER_WALL is required to initialize Fyber. Please check game settings in FyberProvider."));
                    return;
                }

                if (!PlacementIdExists(placementId))
                {
                    onCompleted.Dispatch(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(AdsProviderErrorTypes.UnrecognizedError,
                                    "Placement id " + placementId + "doesn't exist. Please check game settings"));
                    return;
                }

                if (!settings.EnableAds)
                {
                    onCompleted.Dispatch(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(AdsProviderErrorTypes.UnrecognizedError, "Ad is disabled. Please check game settings."));
                    return;
                }

                RuntimeCompletion<bool, AdsProviderErrorTypes> guardResult = base.IsProtected(placementId);

                if (guardResult.Result)
                {
                    onCompleted.Dispatch(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(AdsResult.GuardProtection));
                    return;
                }

                // The outer catch covers only the checks and the scheduling. Anything thrown
                // inside the queued work is logged and dispatched by the inner catch.
                DispatcherX.MainThreadExecute(() =>
                {
                    try
                    {
                        global::TrialpayEvent trialpayEvent = events[placementId];

                        if (trialpayEvent != null)
                        {
							// The subscriber id is re-read on each show, so a user index that
							// changed since init is used for this event.
							string sid = GetUserId().PadLeft(5, '0');
							global::Trialpay.SetSid(sid);
							// pub1 and pub2 live on the shared Trialpay state and were last set
							// while events were built, which left pub2 holding the last created
							// event's name. Setting them here makes them match the event being
							// fired.
							global::Trialpay.state.SetCustomParamValue("pub1", Singleton<ClientVersionInfo>.Instance.Version); 
							global::Trialpay.state.SetCustomParamValue("pub2", trialpayEvent.GetName()); 
							Logger.WriteDebug(GetTag("Show"), "fire offerwall event userid " + sid);

                            TrialpayEventsCallback trialpayEventsCallback = new TrialpayEventsCallback(this, placementId, onCompleted);
                            // The events delegate is global, so each Show replaces the previous
                            // callback and only the latest Show's handler receives later events.
                            // Each new callback also starts its retry count at zero.
                            global::Trialpay.SetEventsDelegate(trialpayEventsCallback);
                            trialpayEvent.Fire();
                        }
                        else
                        {
                            onCompleted.Dispatch(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(AdsProviderErrorTypes.UnrecognizedError, "Event is not created"));
                        }
                    }
				catch (Exception e)
				{ 
					Logger.WriteError(e);
					onCompleted.DispatchError<AdsResult, AdsProviderErrorTypes>(e);
				}
                });
            }
            catch (Exception e)
            {
                onCompleted.Dispatch(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(AdsProviderErrorTypes.UnrecognizedError, e.Message));
            }
        }

        // Ready means only that ads are enabled and the placement is in the events map. It does
        // not check initialization or ask Trialpay whether the event is available, and an
        // exception leaves the result false.
        public override RuntimeCompletion<bool, AdsProviderErrorTypes> IsReady(string placementId)
        {
            bool isReady = false;
            try
            {
                if (!settings.EnableAds)
                {
                    return new RuntimeCompletion<bool, AdsProviderErrorTypes>(false);
                }

                if (!PlacementIdExists(placementId))
                {
                    return new RuntimeCompletion<bool, AdsProviderErrorTypes>(false);
                }

                isReady = true;
                Logger.WriteDebug(GetTag("IsReady"), "placementId " + placementId + " " + isReady);
            }
            catch (Exception ex)
            {
                Logger.WriteWarning(ex);
            }

            return new RuntimeCompletion<bool, AdsProviderErrorTypes>(isReady);
        }

        private bool PlacementIdExists(string placementId)
        {
            // Before initialization the map is null, so every placement counts as unknown.
            if (events == null)
            {
                return false;
            }

            return events.ContainsKey(placementId);
        }

        private string GetUserId()
        {
            // Falls back to user index 0 when there is no game context.
            return (ContextContainer.GameContext == null ? 0 : ContextContainer.GameContext.UserIndex).ToString();
        }

        // Reuses the same dictionary after clearing it, then adds one event for each zone entry
        // whose value is a string. The entry key becomes the placement id and the value becomes
        // the Trialpay event name. Entries with a null or non-string value are logged and skipped.
        private void CreateOrUpdateNewEvents(CustomTable zoneids)
        {
            if (events == null)
            {
                events = new Dictionary<string, global::TrialpayEvent>();
            }
            else
            {
                events.Clear();
            }

            if (CustomTable.IsNotNullOrEmpty(zoneids))
            {
                foreach (var item in zoneids)
                {
                    string eventName = item.Value as string;

                    if (eventName == null)
                    {
                        Drarorel.Diagnostics.Logger.WriteWarning(GetTag("OnInit"), "Event name is null");
                    }
                    else
                    {
                        // pub1 and pub2 are set on the shared state before each CreateEvent, so
                        // every event is created with its own name in pub2.
                        global::Trialpay.state.SetCustomParamValue("pub1", Singleton<ClientVersionInfo>.Instance.Version); 
                        global::Trialpay.state.SetCustomParamValue("pub2", eventName); 
                        global::TrialpayEvent trialpayEvent = global::TrialpayEvent.CreateEvent(eventName);
                        events.Add(item.Key, trialpayEvent);
                    }
                }
            }
        }
        
        // MonoBehaviour implements ITrialpayEventsDelegate interface
        # pragma warning disable 618
        private class TrialpayEventsCallback : MonoBehaviour, ITrialpayEventsDelegate
        {
            private string placementId = string.Empty;
            private RuntimeCompletionHandler<AdsResult, AdsProviderErrorTypes> onCompleted;
            private TrialpayProvider parent;
            /// <summary>
            /// Counts EventIsUnavailable callbacks for this single Show call.
            /// </summary>
            private int retryCounter;

            public TrialpayEventsCallback(TrialpayProvider parent, string placementId, RuntimeCompletionHandler<AdsResult, AdsProviderErrorTypes> onCompleted)
            {
                this.parent = parent;
                this.placementId = placementId;
                this.onCompleted = onCompleted;
                this.retryCounter = 0;
            }

            /// <summary>
            /// Only logs. Opening an event does not complete the Show call.
            /// </summary>
            public void DidOpenEvent(global::TrialpayEvent tpEvent)
            {
                if (tpEvent == null)
                {
                    Logger.WriteError(parent.GetTag("DidOpenEvent"), "Trialpay event is null");
                    return;
                }

                Logger.WriteDebug(parent.GetTag("DidOpenEvent"), "event name=" + tpEvent.GetName());
            }

            public void EventIsUnavailable(global::TrialpayEvent tpEvent)
            {
                if (tpEvent == null)
                {
                    Logger.WriteError(parent.GetTag("EventIsUnavailable"), "Trialpay event is null");
                    onCompleted.Dispatch(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(AdsProviderErrorTypes.UnrecognizedError, "EventIsUnavailable Trialpay event is null"));
                    return;
                }

                Logger.WriteDebug(parent.GetTag("EventIsUnavailable"), "event name=" + tpEvent.GetName());

                // try to re-fire event until unrecognized error occurs.
                this.retryCounter = this.retryCounter + 1;

                // With a limit of three, the first three unavailable reports re-fire the event and
                // the fourth completes with UnrecognizedError.
                if (this.retryCounter > 3)
                {
                    onCompleted.Dispatch(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(AdsProviderErrorTypes.UnrecognizedError, "EventIsUnavailable"));
                }
                else
                {
                    tpEvent.Fire();
                }
            }

            /// <summary>
            /// The only path that completes Show successfully: closing the event yields
            /// AdsResult.Finished.
            /// </summary>
            public void DidCloseEvent(global::TrialpayEvent tpEvent)
            {
                if (tpEvent == null)
                {
                    Logger.WriteError(parent.GetTag("DidCloseEvent"), "Trialpay event is null");
                    onCompleted.Dispatch(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(AdsProviderErrorTypes.UnrecognizedError, "DidCloseEvent Trialpay event is null"));
                    return;
                }

                Logger.WriteDebug(parent.GetTag("DidCloseEvent"), "event name=" + tpEvent.GetName());
                this.onCompleted(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(AdsResult.Finished));
            }

            /// <summary>
            /// Flow notifications are only logged and do not complete the call.
            /// </summary>
            public void OpenFlow(global::TrialpayEvent tpEvent, string flowId)
            {
                if (tpEvent == null)
                {
                    Logger.WriteError(parent.GetTag("OpenFlow"), "Trialpay event is null");
                    return;
                }

                Logger.WriteDebug(parent.GetTag("OpenFlow"), "event name=" + tpEvent.GetName() + " flowid=" + flowId);
            }
        }
        # pragma warning restore 618

    }


}
