/*
 * Provides the shared behaviour of platform device providers, while the abstract members supply
 * the platform-specific values. The public query methods wrap those members in RuntimeCompletion
 * results, so an exception turns into an error result instead of reaching the caller. Device-info
 * tables are built on the main thread through the dispatcher, in a short or a full form. App
 * resume, suspend and user connection are reported to the analytics provider, and the advertising
 * and vendor ids are queued as user properties once a user connects.
 */
namespace Drarorel.SDK.Providers.Device
{
    using Drarorel.Collections;
    using Drarorel.Context;
    using Drarorel.Context.Game;
    using Drarorel.Core;
    using Drarorel.Data;
    using Drarorel.Diagnostics;
    using Drarorel.Multiplayer.Runtime.Tasks;
    using Drarorel.Multiplayer.Users;
    using Drarorel.Providers;
    using Drarorel.Providers.Models;
    using Drarorel.Runtime;
    using Drarorel.SDK.Providers;
    using Drarorel.SDK.Providers.Analytics;
    using Drarorel.SDK.Providers.Models;
    using Drarorel.Utilities;
    using System;
    using UnityEngine;
    using Logger = Drarorel.Diagnostics.Logger;

    public abstract class DeviceProviderBase : ProviderBase<DeviceProviderSettings>, IDeviceProvider
    {
        protected DeviceProviderBase()
        {
        }

        public abstract void ClearAllNotifications();
        public abstract void ForceAppCrash(int crashType);
        /// <summary>
        /// Any exception from GetBatteryLevel becomes an Unknown error that carries the exception;
        /// this method writes no log.
        /// </summary>
        public RuntimeCompletion<float, DeviceProviderErrorTypes> BatteryLevel()
        {
            try
            {
                return new RuntimeCompletion<float, DeviceProviderErrorTypes>(this.GetBatteryLevel());
            }
            catch (Exception exception)
            {
                return new RuntimeCompletion<float, DeviceProviderErrorTypes>(DeviceProviderErrorTypes.Unknown, exception);
            }
        }

        /// <summary>
        /// Unlike the simpler wrappers, failures here are logged as warnings and reported as the
        /// Exception error type.
        /// </summary>
        public RuntimeCompletion<CustomTable, DeviceProviderErrorTypes> GetDeviceInfo(DeviceProviderInfoFormat format = DeviceProviderInfoFormat.Short)
        {
            try
            {
                switch (format)
                {
                    case DeviceProviderInfoFormat.Short:
                        return this.GetShortDeviceInfo();

                    case DeviceProviderInfoFormat.Full:
                        return this.GetFullDeviceInfo();
                }
                // Reached only for a format other than Short or Full.
                return new RuntimeCompletion<CustomTable, DeviceProviderErrorTypes>(DeviceProviderErrorTypes.NotSupported);
            }
            catch (Exception exception)
            {
                Logger.WriteWarning(exception, this.GetTag("GetDeviceInfo"), null, null, LogOutputFlags.Location, null);
                return new RuntimeCompletion<CustomTable, DeviceProviderErrorTypes>(DeviceProviderErrorTypes.Exception, exception);
            }
        }

        public abstract string GetAdvertisingId();
        public abstract string GetCountry();
        public abstract string GetISO3Language();
        public abstract string GetLanguage();
        public abstract string GetOpenedNotification();
        public abstract string GetVendorId();
        public RuntimeCompletion<string, DeviceProviderErrorTypes> LanguageISO3()
        {
            try
            {
                return new RuntimeCompletion<string, DeviceProviderErrorTypes>(this.GetISO3Language());
            }
            catch (Exception exception)
            {
                return new RuntimeCompletion<string, DeviceProviderErrorTypes>(DeviceProviderErrorTypes.Unknown, exception);
            }
        }

        public RuntimeCompletion<string, DeviceProviderErrorTypes> Language()
        {
            try
            {
                return new RuntimeCompletion<string, DeviceProviderErrorTypes>(this.GetLanguage());
            }
            catch (Exception exception)
            {
                return new RuntimeCompletion<string, DeviceProviderErrorTypes>(DeviceProviderErrorTypes.Unknown, exception);
            }
        }

        public abstract void OpenAppStore(RuntimeCompletionHandler<VoidResult, DeviceProviderErrorTypes> onCompleted = null, string packageName = "");
        public abstract void OpenRateApp(RuntimeCompletionHandler<VoidResult, DeviceProviderErrorTypes> onCompleted = null, string packageName = "");
        /// <summary>
        /// Each return to the foreground is logged as an app-foreground start, and a deep link is
        /// logged again whenever one is present on resume.
        /// </summary>
        public override void OnApplicationResumed(ApplicationResumeArgs args)
        {
            base.OnApplicationResumed(args);
            ProviderContainer.Get<AnalyticsProviderBase>().LogSdkAppStart("app-foreground", string.Empty, AnalyticsProviderDestination.Authenticated);
            string deepLink = this.GetDeepLinkSource();
            if (deepLink.IsNotNullOrEmpty())
            {
                Logger.WriteDebug(this.GetTag("OnApplicationResumed"), "LogAppInstallSource deepLink=" + deepLink, null, null, LogOutputFlags.Location, null);
                ProviderContainer.Get<AnalyticsProviderBase>().LogAppInstallSource(deepLink, AnalyticsProviderDestination.Authenticated);
            }
        }

        public override void OnApplicationSuspend()
        {
            base.OnApplicationSuspend();
            ProviderContainer.Get<AnalyticsProviderBase>().LogSdkAppStart("app-background", string.Empty, AnalyticsProviderDestination.Authenticated);
        }

        protected override void OnInit()
        {
        }

        /// <summary>
        /// The base call runs outside the try, so its exceptions propagate, while any failure in
        /// the analytics or user-property steps below is only logged.
        /// </summary>
        public override void OnUserConnected(UserModel user, ConnectionSetup connectionSetup, GameContextSetup gameContextSetup)
        {
            base.OnUserConnected(user, connectionSetup, gameContextSetup);
            try
            {
                string installSource = this.GetInstallSource();
                if (installSource.IsNotNullOrEmpty())
                {
                    Logger.WriteDebug(this.GetTag("OnUserConnected"), "LogAppInstallSource app-install-source = " + installSource, null, null, LogOutputFlags.Location, null);
                    ProviderContainer.Get<AnalyticsProviderBase>().LogAppInstallSource(installSource, AnalyticsProviderDestination.Authenticated);
                }
                string deepLink = this.GetDeepLinkSource();
                if (deepLink.IsNotNullOrEmpty())
                {
                    Logger.WriteDebug(this.GetTag("OnUserConnected"), "LogAppInstallSource deepLink= " + deepLink, null, null, LogOutputFlags.Location, null);
                    ProviderContainer.Get<AnalyticsProviderBase>().LogAppInstallSource(deepLink, AnalyticsProviderDestination.Authenticated);
                }
                // The ids are sent only while a game context exists; without one they are skipped
                // with no retry.
                if (ContextContainer.GameContext != null)
                {
                    CustomTable param = new CustomTable {
                        { 
                            "aid",
                            this.GetAdvertisingId()
                        },
                        { 
                            "vid",
                            this.GetVendorId()
                        }
                    };
                    ContextContainer.GameContext.AddTask(new SetUserPropertiesTask(param));
                }
            }
            catch (Exception exception)
            {
                Logger.WriteWarning(exception, null, null, null, LogOutputFlags.Location, null);
            }
        }

        public abstract void ScheduleLocalNotification(string title, string message, long whenTimeInMs, string icon);
        public abstract bool SendEmail(string subject, string to, string message, string fileName = "", string cc = "", string bcc = "", string mimeType = "text/plain");

        protected internal abstract void ShowToast(string message);
        protected internal abstract float GetBatteryLevel();
        protected internal abstract string GetCarrierDataNetwork();
        protected internal abstract string GetCarrierName();
        protected internal abstract string GetConnectionType();
        protected internal abstract string GetDeepLinkSource();
        protected internal abstract long GetDocumentsFolderSize();
        protected internal abstract long GetFreeDiskspace();
        protected internal abstract string GetInstallSource();
        protected internal abstract long GetTotalDiskspace();
        /// <summary>
        /// The table is built on the main thread because it reads Unity SystemInfo, Screen and
        /// Application values. MainThreadExecute returns object, so the result is cast back.
        /// </summary>
        private RuntimeCompletion<CustomTable, DeviceProviderErrorTypes> GetFullDeviceInfo()
        {
            return (RuntimeCompletion<CustomTable, DeviceProviderErrorTypes>) ApplicationFrameworkCore.DispatcherX.MainThreadExecute(new Func<object>(() => this.OnFullDeviceInfo()));
        }

        protected internal abstract int IsPackageInstalled(string packageName);
        protected internal abstract bool IsGooglePlayServicesAvailable();
        /// <summary>
        /// If one getter throws, the keys written before it are kept and the result still reports
        /// success. For example, if GetCarrierName throws, the table holds os through batteryLevel
        /// only.
        /// </summary>
        private RuntimeCompletion<CustomTable, DeviceProviderErrorTypes> OnFullDeviceInfo()
        {
            CustomTable args = new CustomTable();
            try
            {
                args["os"] = SystemInfo.operatingSystem;
                args["model"] = SystemInfo.deviceModel;
                args["name"] = SystemInfo.deviceName;
                args["sdkVersion"] = "2.1.0";
                args["language"] = Application.systemLanguage.ToString();
                args["screenSize"] = string.Concat(new object[] { Screen.width, "x", Screen.height });
                args["batteryLevel"] = this.GetBatteryLevel();
                args["carrierName"] = this.GetCarrierName();
                args["carrierDataNetwork"] = this.GetCarrierDataNetwork();
                args["documentsFolderSize"] = this.GetDocumentsFolderSize();
                args["freeDiskSpace"] = this.GetFreeDiskspace();
                args["totalDiskSpace"] = this.GetTotalDiskspace();
                args["connectionType"] = this.GetConnectionType();
                args["userCountry"] = this.GetCountry();
                args["languageNative"] = this.GetLanguage();
                args["languageISO3Native"] = this.GetISO3Language();
                args["advertisingId"] = this.GetAdvertisingId();
                args["vendorId"] = this.GetVendorId();
                // Each configured package name becomes its own key, whose value is the integer
                // returned by IsPackageInstalled.
                CustomList packageNames = this.settings.PackageNames;
                if (packageNames != null)
                {
                    foreach (string packageName in packageNames)
                    {
                        args[packageName] = this.IsPackageInstalled(packageName);
                    }
                }
                return new RuntimeCompletion<CustomTable, DeviceProviderErrorTypes>(args);
            }
            catch (Exception exception)
            {
                Logger.WriteWarning(exception, null, null, null, LogOutputFlags.Location, null);
                return new RuntimeCompletion<CustomTable, DeviceProviderErrorTypes>(args);
            }
        }

        /// <summary>
        /// The collection initializer is assigned only after all four values are read, so one
        /// failing getter leaves an empty table rather than a partial one.
        /// </summary>
        private RuntimeCompletion<CustomTable, DeviceProviderErrorTypes> OnShortDeviceInfo()
        {
            CustomTable result;
            try
            {
                result = new CustomTable {
                    { 
                        "os",
                        SystemInfo.operatingSystem
                    },
                    { 
                        "model",
                        SystemInfo.deviceModel
                    },
                    { 
                        "carrier",
                        this.GetCarrierName()
                    },
                    { 
                        "network",
                        this.GetCarrierDataNetwork()
                    }
                };
            }
            catch (Exception exception)
            {
                Logger.WriteWarning(exception, null, null, null, LogOutputFlags.Location, null);
                result = new CustomTable();
            }
            return new RuntimeCompletion<CustomTable, DeviceProviderErrorTypes>(result);
        }

        /// <summary>
        /// Runs on the main thread for the same reason as GetFullDeviceInfo.
        /// </summary>
        private RuntimeCompletion<CustomTable, DeviceProviderErrorTypes> GetShortDeviceInfo()
        {
            return (RuntimeCompletion<CustomTable, DeviceProviderErrorTypes>) ApplicationFrameworkCore.DispatcherX.MainThreadExecute(new Func<object>(() => this.OnShortDeviceInfo()));
        }
    }
}
