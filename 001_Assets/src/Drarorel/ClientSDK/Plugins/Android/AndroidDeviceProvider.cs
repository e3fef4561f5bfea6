/*
 * Implements the device provider on Android by forwarding each query or action to two Java
 * singletons, one from the Util class and one from the NotificationManager class. OnInit fetches
 * both into static fields and OnDeInit disposes them. Each method that uses them first checks
 * Application.platform and, off Android, returns a fixed fallback without touching Java. On
 * Android, most calls catch exceptions, log a warning and return a fallback as well, so callers
 * such as the notification providers get a value instead of an exception. The install and
 * deep-link sources come from PlayerPrefs and the current activity's intent, not from the
 * singletons.
 */
namespace Drarorel.ClientSDK.Plugins.Android
{
    using System;
    using Drarorel.Collections;
    using Drarorel.Diagnostics;
    using Drarorel.Providers;
    using Drarorel.SDK;
    using Drarorel.SDK.Providers.Device;
    using Drarorel.SDK.Providers.Models;
    using UnityEngine;
    using Drarorel.Runtime;
    using Drarorel.Utilities;

    [ProviderRegistration(typeof(DeviceProviderBase), typeof(IDeviceProvider))]
    public class AndroidDeviceProvider : DeviceProviderBase
    {
        #region Class variables

        /// <summary>
        /// Static, so every instance shares one Java Util object. It is null until OnInit succeeds
        /// and again after OnDeInit; a native call made then throws into its catch block and
        /// returns the fallback, except in ForceAppCrash, which has no catch.
        /// </summary>
        private static AndroidJavaObject classUtil = null;
        /// <summary>
        /// Same lifetime as classUtil; only the notification methods use it: clear, schedule and
        /// read the opened notification.
        /// </summary>
        private static AndroidJavaObject classNotificationManager = null;
        /// <summary>
        /// Key under which GetDeepLinkSource stores the intent data string in its CustomTable.
        /// </summary>
        private const string JSON_TOKEN_DEEP_LINK = "deeplink";
        private const string CLASS_NAME_UTIL = "com.drarorel.util.Util";
        private const string CLASS_NAME_NOTIFICATION_MANAGER = "com.drarorel.notification.NotificationManager";
        #endregion Class variables

        #region Local methods

        /// <summary>
        /// Initializes a new instance of the <see cref="Drarorel.ClientSDK.Plugins.Android.AndroidDeviceProvider"/> class.
        /// </summary>
        public AndroidDeviceProvider()
        {
        }

        #endregion Local methods

        #region Base class methods

        /// <summary>
        /// Performs specific initializations for this instance.
        /// </summary>
        protected override void OnInit()
        {
            // Starts false so that any exception, including one thrown by base.OnInit, is reported
            // as a failed init.
            bool success = false;

            try
            {
                base.OnInit();
                
                Logger.WriteDebug(this.GetTag("OnInit"), "started.");
                // The Java class handle lives only for the using block; the object returned by its
                // static instance method is kept in the field and released in OnDeInit.
                using (AndroidJavaClass clsUtil = new AndroidJavaClass(CLASS_NAME_UTIL))
                {
                    classUtil = clsUtil.CallStatic<AndroidJavaObject>("instance");
                }

                using (AndroidJavaClass clsNotificationManager = new AndroidJavaClass(CLASS_NAME_NOTIFICATION_MANAGER))
                {
                    classNotificationManager = clsNotificationManager.CallStatic<AndroidJavaObject>("instance");
                }

                success = true;
            }
            catch (Exception e)
            {
                success = false;
                Logger.WriteWarning(e);
            }
            finally
            {
                // In finally, so InitFinished runs once on both the success and the failure path,
                // with success telling which one it was.
                InitFinished(success);
                Logger.WriteDebug(this.GetTag("OnInit"), "done.");
            }
        }

        /// <summary>
        /// Performs specific de-initializations for this instance.
        /// </summary>
        protected override void OnDeInit()
        {
            try
            {
                // Each field is set to null even when it was already null, so a later native call
                // lands in its catch instead of using a disposed object.
                if (classUtil != null)
                {
                    classUtil.Dispose();
                }

                classUtil = null;

                if (classNotificationManager != null)
                {
                    classNotificationManager.Dispose();
                }

                classNotificationManager = null;

                // Runs only after both Java objects are released; if a Dispose throws, the catch
                // logs it and base.OnDeInit is skipped.
                base.OnDeInit();
            }
            catch(Exception e)
            {
                Logger.WriteWarning(e);
            }
        }

        /// <summary>
        /// Completion mapping, with the callback optional. Off Android the result is
        /// NotSupportedException. A Java exception gives JavaException carrying it. A non-zero code
        /// from openAppStore gives OpenCompleteResultCode carrying that code, so 3 yields a
        /// completion holding 3. Zero gives success with VoidResult.Instance.
        /// </summary>
        public override void OpenAppStore(RuntimeCompletionHandler<VoidResult, DeviceProviderErrorTypes> onCompleted = null, string packageName = "")
        {
            Logger.WriteDebug(this.GetTag("OpenAppStore"), "Native call openAppStore started");
            if (Application.platform != RuntimePlatform.Android)
            {
                if (onCompleted != null)
                {
                    onCompleted(new RuntimeCompletion<VoidResult, DeviceProviderErrorTypes>(DeviceProviderErrorTypes.NotSupportedException));
                }
                return;
            }
            
            Exception error = null;
            // 0 means success; it also stays 0 when the call throws, but error is tested first, so
            // that case never reads as success.
            int resultCode = 0;
            try
            {
                resultCode = classUtil.CallStatic<int>("openAppStore", packageName);
                
            }
            catch (Exception exc)
            {
                error = exc;
            }
            finally
            {
                // The callback runs inside finally, after the try or the catch has set error or
                // resultCode, and the done line is logged after it.
                if (error != null)
                {
                    if (onCompleted != null)
                    {
                        onCompleted(new RuntimeCompletion<VoidResult, DeviceProviderErrorTypes>(DeviceProviderErrorTypes.JavaException, error));
                    }
                }
                else if (resultCode != 0)
                {
                    if (onCompleted != null)
                    {
                        onCompleted(new RuntimeCompletion<VoidResult, DeviceProviderErrorTypes>(DeviceProviderErrorTypes.OpenCompleteResultCode, null, resultCode));
                    }
                }
                else
                {
                    if (onCompleted != null)
                    {
                        onCompleted(new RuntimeCompletion<VoidResult, DeviceProviderErrorTypes>(VoidResult.Instance));
                    }
                }

                Logger.WriteDebug(this.GetTag("OpenAppStore"), "Native call openAppStore done");
            }
        }

        /// <summary>
        /// Yields the same completions as OpenAppStore; unlike there, onCompleted has no default
        /// value here.
        /// </summary>
        public override void OpenRateApp(RuntimeCompletionHandler<VoidResult, DeviceProviderErrorTypes> onCompleted, string packageName = "")
        {
            // packageName is forwarded to OpenAppStore.
            this.OpenAppStore(onCompleted, packageName);
        }

        /// <summary>
        /// Clears all notification native block from device.
        /// </summary>
        public override void ClearAllNotifications()
        {
            try
            {
                // Logged before the platform check; finally still runs after the early return, so
                // off Android both the start and the done lines appear.
                Debug.Log("Native call ClearAllNotifications");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return;
                }

                // The Google notification provider's ClearAllNotifications reaches this method
                // through ProviderContainer.
                classNotificationManager.CallStatic("clearAllNotifications");
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
            }
            finally
            {
                Debug.Log("Native call ClearAllNotifications done");
            }
        }

        /// <summary>
        /// Schedule the specified local notification native block to device.
        /// </summary>
        /// <param name="title">Title.</param>
        /// <param name="message">Message.</param>
        /// <param name="whenTimeInMs">When time in ms.</param>
        /// <param name="icon">Icon.</param>
        public override void ScheduleLocalNotification(string title, string message, long whenTimeInMs, string icon)
        {
            try
            {
                Debug.Log("Native call ScheduleLocalNotification");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return;
                }

                // The Java method receives icon before the time, unlike this method's parameter
                // order; keep both sides in step when changing either one.
                classNotificationManager.CallStatic("scheduleLocalNotification", title, message, icon, whenTimeInMs);
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
            }
            finally
            {
                Debug.Log("Native call ScheduleLocalNotification done");
            }
        }

        /// <summary>
        /// Gets the opened notification native block from device..
        /// </summary>
        /// <returns>The opened notification native block from device.</returns>
        public override string GetOpenedNotification()
        {
            // Stays empty off Android or if the Java call throws, so the Apple and Google
            // providers' GetNotificationOpenedPayload get an empty payload rather than an
            // exception.
            string notification = string.Empty;
            try
            {
                Debug.Log("Native call GetOpenedNotification");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return string.Empty;
                }

                notification = classNotificationManager.CallStatic<string>("getOpenedNotification");
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
            }
            finally
            {
                Debug.Log("Native call GetOpenedNotification done");
            }

            return notification;
        }

        /// <summary>
        /// Create message box - used by trace logger. 
        /// </summary>
        /// <param name="message">Message to show.</param>
        protected internal override void ShowToast(string message)
        {
            try
            {
                Debug.Log("Native call ShowToast");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return;
                }

                // A failure here is only logged as a warning, so a failing toast does not
                // propagate to the logger that requested it.
                classUtil.CallStatic("showToast", message);
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
            }
            finally
            {
                Debug.Log("Native call ShowToast done");
            }
        }

        /// <summary>
        /// Sends an email.
        /// </summary>
        /// <returns><c>true</c>, if email was sent, <c>false</c> otherwise.</returns>
        /// <param name="subject">Subject.</param>
        /// <param name="to">To.</param>
        /// <param name="message">Message.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="cc">Cc.</param>
        /// <param name="bcc">Bcc.</param>
        /// <param name="mimeType">MIME type.</param>
        public override bool SendEmail(string subject, string to, string message, string fileName = "", string cc = "", string bcc = "", string mimeType = "text/plain")
        {
            try
            {
                Debug.Log("Native call SendEmail");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return false;
                }

                // Arguments reach Java in the declared order; the defaults pass an empty fileName,
                // cc and bcc and "text/plain". A false result covers non-Android, a Java exception
                // and a Java-side false alike.
                return classUtil.CallStatic<bool>("sendEmail", subject, to, message, fileName, cc, bcc, mimeType);
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
                return false;
            }
        }

        /// <summary>
        /// Forces the application crash.
        /// </summary>
        /// <param name="crashType">Type of crash.</param>
        public override void ForceAppCrash(int crashType)
        {
            Debug.Log("Native call ForceAppCrash");
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            // No try/catch here: a Java exception reaches the caller, and the done line is logged
            // only if the call returns.
            classUtil.CallStatic("forceAppCrash", crashType);
            Debug.Log("Native call ForceAppCrash done");
        }

        /// <summary>
        /// Gets the battery level.
        /// </summary>
        /// <returns>The battery level.</returns>
        protected internal override float GetBatteryLevel()
        {
            // The platform check sits outside the try; -1 is the fallback both off Android and
            // when the Java call throws.
            if (Application.platform != RuntimePlatform.Android)
            {
                return -1;
            }

            float ret = -1;

            try
            {
                Debug.Log("Native call GetBatteryLevel");
                ret = classUtil.CallStatic<float>("getBatteryLevel");
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
            }

            return ret;
        }

        /// <summary>
        /// Gets the name of the carrier (service provider).
        /// </summary>
        /// <returns>The carrier name.</returns>
        protected internal override string GetCarrierName()
        {
            try
            {
                Debug.Log("Native call GetCarrierName");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return string.Empty;
                }

                // Off Android the result is an empty string, while an exception yields "n/a", so
                // callers can tell the two cases apart.
                return classUtil.CallStatic<string>("getCarrierName");
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
                return "n/a";
            }
        }

        /// <summary>
        /// Gets the data network type of carrier (service provider) used on this device.
        /// </summary>
        /// <returns>The carrier data network information.</returns>
        protected internal override string GetCarrierDataNetwork()
        {
            try
            {
                Debug.Log("Native call GetCarrierDataNetwork");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return string.Empty;
                }

                // Same fallback split as GetCarrierName: empty off Android, "n/a" on an exception.
                return classUtil.CallStatic<string>("getCarrierDataNetwork");
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
                return "n/a";
            }
        }

        /// <summary>
        /// Gets the documents folder size.
        /// Mobile and Web platform only.
        /// </summary>
        /// <returns>The documents folder size.</returns>
        protected internal override long GetDocumentsFolderSize()
        {
            try
            {
                Debug.Log("Native call GetDocumentsFolderSize");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return -1;
                }

                // -1 is the no-value result both off Android and on failure.
                return classUtil.CallStatic<long>("getDocumentsFolderSize");
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
                return -1;
            }
        }

        /// <summary>
        /// Gets the free diskspace of device.
        /// </summary>
        /// <returns>The free diskspace</returns>
        protected internal override long GetFreeDiskspace()
        {
            try
            {
                Debug.Log("Native call GetFreeDiskspace");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return -1;
                }

                // Same -1 fallback as GetDocumentsFolderSize.
                return classUtil.CallStatic<long>("getFreeDiskspace");
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
                return -1;
            }
        }

        /// <summary>
        /// Gets the total diskspace of device.
        /// </summary>
        /// <returns>The total diskspace</returns>
        protected internal override long GetTotalDiskspace()
        {
            try
            {
                Debug.Log("Native call GetTotalDiskspace");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return -1;
                }

                // Same -1 fallback as GetFreeDiskspace.
                return classUtil.CallStatic<long>("getTotalDiskspace");
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
                return -1;
            }
        }

        /// <summary>
        /// Gets the type of the connection used by device (see Android Network Type).
        /// WIFI, UNKNOWN
        /// </summary>
        /// <returns>The connection type.</returns>
        protected internal override string GetConnectionType()
        {
            try
            {
                Debug.Log("Native call GetConnectionType");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return string.Empty;
                }

                // Empty off Android and "n/a" on an exception, as in the carrier methods.
                return classUtil.CallStatic<string>("getConnectionType");
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
                return "n/a";
            }
        }

        /// <summary>
        /// Determines whether has specified package installed.
        /// </summary>
        /// <returns>
        /// Non-zero if tested package is installed and compatible, zero otherwise.</returns>
        /// <param name='packageName'>
        /// Package name.
        /// </param>
        protected internal override int IsPackageInstalled(string packageName)
        {
            try
            {
                if (Application.platform != RuntimePlatform.Android)
                {
                    return 0;
                }

                // The Java int is returned unchanged; 0 is also the answer off Android and on
                // failure, so it cannot be told apart from a not-installed result.
                int resultCode = classUtil.CallStatic<int>("isPackageInstalled", packageName);
                return resultCode;
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
                return 0;
            }
        }

		protected internal override string GetInstallSource()
		{
            string installSource;
            try
            {
                // No native call and no platform check. PlayerPrefs.GetString returns an empty
                // string when the key is absent, and the key is deleted right after reading, so
                // each stored value is returned at most once.
                installSource = PlayerPrefs.GetString("openURLString");
                PlayerPrefs.DeleteKey("openURLString");
                return installSource;
            }
            catch (Exception ex)
            {
                Logger.WriteWarning(ex);
                return string.Empty;
            }
		}

		protected internal override string GetDeepLinkSource()
		{
			try
			{
                string deepLingString = string.Empty;
				// The current activity comes from Unity's UnityPlayer Java class; any exception on
				// the way ends in the catch and an empty result.
				using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					if (cls_UnityPlayer == null)
					{
						Logger.WriteError(this.GetTag("GetDeepLinkSource"), "cls_UnityPlayer is null");
						return string.Empty;
					}

					using (AndroidJavaObject cls_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
					{
						if (cls_Activity == null)
						{
							Logger.WriteError(this.GetTag("GetDeepLinkSource"), "cls_Activity is null");
							return string.Empty;
						}

		                // getDataString gives the intent's data as a string; when that is null or
		                // empty, the method falls through to the empty result.
		                deepLingString = cls_Activity.Call<AndroidJavaObject>("getIntent").Call<string>("getDataString");
		                if (StringUtil.IsNotNullOrEmpty(deepLingString))
		                {
		                    CustomTable tableDeepLink = new CustomTable();
		                    tableDeepLink[JSON_TOKEN_DEEP_LINK] = cls_Activity.Call<AndroidJavaObject>("getIntent").Call<string>("getDataString");
		                    return tableDeepLink.ToString();
		                }
					}
				}
			}
			catch (Exception e)
			{
				Logger.WriteWarning(e);
			}

			return string.Empty;
		}

		/// <summary>
		/// Determines whether this instance is google play services available.
		/// </summary>
		/// <returns>True if google play services available.</returns>
		protected internal override bool IsGooglePlayServicesAvailable()
		{
			try
			{
				Debug.Log("Native call IsGooglePlayServicesAvailable");
				if (Application.platform != RuntimePlatform.Android)
				{
					return false;
				}

				// The boolean from checkPlayServices is returned as is; false also stands for
				// non-Android and for failure.
				bool res = classUtil.CallStatic<bool>("checkPlayServices");
				Debug.Log("Native call IsGooglePlayServicesAvailable done");
				return res;
			}
			catch (Exception e)
			{
				Logger.WriteWarning(e);
				return false;
			}
		}

        public override string GetCountry()
        {
            // "unknown" is returned when the Java call throws, but off Android the result is an
            // empty string instead.
            string country = "unknown";

            try
            {
                Debug.Log("Native call GetCountry");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return string.Empty;
                }

                country = classUtil.CallStatic<string>("getCountry");
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
            }
            finally
            {
                Debug.Log("Native call GetCountry done ");
            }

            return country;
        }

        public override string GetLanguage()
        {
            // "en" is both the non-Android answer and the failure fallback, and the finally log
            // shows whichever value is returned.
            string language = "en";

            try
            {
                Debug.Log("Native call GetLanguage");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return language;
                }

                language = classUtil.CallStatic<string>("getLanguage");
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
            }
            finally
            {
                Debug.Log("Native call GetLanguage done with language=" + language);
            }

            return language;
        }

        public override string GetISO3Language()
        {
            // Works like GetLanguage, with "eng" as the three-letter fallback.
            string language = "eng";

            try
            {
                Debug.Log("Native call GetISO3Language");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return language;
                }

                language = classUtil.CallStatic<string>("getISO3Language");
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
            }
            finally
            {
                Debug.Log("Native call GetISO3Language done with ISO3language=" + language);
            }

            return language;
        }

        /// <summary>
        /// Gets the advertising id.
        /// </summary>
        /// <returns>The advertising id.</returns>
        public override string GetAdvertisingId()
        {
            // Empty off Android and on failure; the finally line logs whichever id is returned.
            string advertisingId = string.Empty;
            try
            {
                Debug.Log("Native call GetAdvertisingId");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return advertisingId;
                }

                advertisingId = classUtil.CallStatic<string>("getAdvertisingId");
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
            }
            finally
            {
                Debug.Log("Native call GetAdvertisingId done with advertisingId=" + advertisingId);
            }

            return advertisingId;
        }

        /// <summary>
        /// Gets the vendor id.
        /// </summary>
        /// <returns>The vendor id.</returns>
        public override string GetVendorId()
        {
            string androidId = string.Empty;

            try
            {
                Debug.Log("Native call GetVendorId");
                if (Application.platform != RuntimePlatform.Android)
                {
                    return androidId;
                }

				// The vendor id is whatever the Java getAndroidId call returns.
				androidId = classUtil.CallStatic<string>("getAndroidId");
            }
            catch (Exception e)
            {
                Logger.WriteWarning(e);
            }
            finally
            {
                Debug.Log("Native call GetVendorId done with androidID=" + androidId);
            }

            return androidId;
        }
        #endregion Base class methods
    }
}
