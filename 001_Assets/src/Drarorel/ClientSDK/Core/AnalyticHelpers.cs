/*
 * Builds analytics events and passes each one to Logger twice: once as a formatted debug line
 * under TAG, and once as a structured WriteEvent call. WriteEvent takes a fixed positional layout:
 * version, action, origin, two dates, three category strings, level, three longs, three strings
 * and a data object. The public LogGameAction tags events with the game origin. The internal
 * helpers tag events with the sdk origin, fill the categories from the nested constant classes and
 * put milliseconds since startup in the first long. The methods share no state and need no call
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Drarorel.Diagnostics;
using Facebook.MiniJSON;

namespace Drarorel.ClientSDK.Core
{
	public static class AnalyticHelpers
	{
		/// <summary>
		/// Tag for every debug line written here.
		/// </summary>
		public const string TAG = "DrarorelAnalytics";

		/// <summary>
		/// Passed as the first argument of every WriteEvent call made here.
		/// </summary>
		public const int VERSION = 0;


		/// <summary>
		/// Goes into WriteEvent's origin slot: GAME for LogGameAction and SDK for the internal
		/// helpers.
		/// </summary>
		public static class Origin
		{
			public const string SDK = "sdk";
			public const string GAME = "game";
		}

		/// <summary>
		/// Values for the first category slot; the helpers use SYSTEM for lifecycle and social
		/// events and PAYMENTS for payment events.
		/// </summary>
		public static class St1
		{
			public const string SYSTEM = "system";
			public const string PAYMENTS = "payments";
			public const string UI = "ui";
		}

		/// <summary>
		/// Values for the second category slot.
		/// </summary>
		public static class St2
		{
			public const string ONBOARDING = "onboarding";
			public const string APP_START = "app-start";
			public const string SOCIAL = "social";
			public const string PAYMENTS = "payments";
		}

		public static class String3
		{
			public const string SUCCESS = "success";
			public const string FAIL = "fail";
		}

		/// <summary>
		/// Event names passed as the action argument; LogSdkAppStart compares its action against
		/// APP_START to decide whether to attach device data.
		/// </summary>
		public static class Action
		{
			public const string APP_INITED = "app-inited";
			public const string APP_START = "app-start";
			public const string APP_FOREGROUND = "app-foreground";
			public const string APP_BACKGROUND = "app-background";
			public const string APP_END = "app-end";

			public const string STORE_INITED = "store-inited";
			public const string SOCIAL_INITED = "social-inited";
			public const string ADS_INITED = "ads-inited";
			public const string RESOURCES_INITED = "resources-inited";
			public const string CLOUD_INITED = "cloud-inited";
			public const string TEXTS_INITED = "texts-inited";
			public const string NOTIFICATION_INITED = "notifications-inited";

			public const string SDK_READY = "sdk-ready";
			public const string APP_READY = "app-ready";
			public const string USER_READY = "user-ready";

			public const string LOGIN_START = "login-start";
			public const string LOGIN_SUCCESS = "login-success";
			public const string LOGIN_CANCELLED = "login-cancelled";
			public const string LOGIN_FAILED = "login-failed";

			public const string PAYMENT_START = "payment-start";
			public const string PAYMENT_SUCCESS = "payment-success";
			public const string PAYMENT_VALIDATED = "payment-validated";
			public const string PAYMENT_FAILED = "payment-failed";
			public const string PAYMENT_CANCELLED = "payment-cancelled";
			public const string PAYMENT_CONSUM_FAILED = "payment-consum-failed";
			public const string PAYMENT_END = "payment-end";
			public const string CLICK_VALID = "click-valid";
		}





		/// <summary>
		/// Shorthand for the full overload that passes DateTime.MinValue for both dates, the same
		/// value the SDK helpers use when an event carries no dates.
		/// </summary>
		public static void LogGameAction(string action, string st1 =null,
			string st2 = null, string st3 = null,
			byte level = 0, long value = 0,
			long value2 = 0, long value3 = 0,
			string s1 = null, string s2 = null, string s3 = null,
			object data = null) {
			LogGameAction(action, DateTime.MinValue, DateTime.MinValue, st1, st2, st3, 
				level, value, value2, value3, s1, s2, s3, data);
		}

		public static void LogGameAction(string action, DateTime date1, DateTime date2,
			string st1 =null, string st2 = null, string st3 = null,  byte level = 0, long value = 0,
			long value2 = 0, long value3 = 0, string s1 =null, string s2 = null,
			string s3 = null, object data = null)
		{
			Logger.WriteDebug(TAG, String.Format("LogGameAction action={0} st1={2} st2={3} st3={4} level={5} value={6} value2={7} value3={8} string1={9} string2={10} string3={11} data={12} date1={13} date2={14}",
				action, null,st1,st2,st3,level,value,value2,value3,s1,s2,s3,data, date1,date2));

			// Forwards the caller's fields unchanged into the same slots, using the game origin.
			Logger.WriteEvent(VERSION, action, Origin.GAME, date1, date2, st1, st2, st3, level, value, value2, value3, s1, s2, s3, data);
		}

		/// <summary>
		/// Records an SDK setup step, such as a store or ads initialization.
		/// </summary>
		internal static void LogInitialization(string action, long duration, string provider, bool success)
		{
			// Converts seconds since startup to whole milliseconds, so 2.5 becomes 2500.
			var timestamp = Convert.ToInt64(Time.realtimeSinceStartup * 1000);
			var frameCount = Time.frameCount;

			Logger.WriteDebug(TAG, String.Format("LogInitialization action={0} duration={1} provider={2} success={3} realtimeSinceStartup={4} frameCount={5}",
				action,duration,provider,success, timestamp,frameCount));

			// Layout: the first long is the timestamp, the second is the duration, and the third
			// is 0 on success and 1 on failure; provider goes in the second string slot.
			Logger.WriteEvent(VERSION, action, Origin.SDK, DateTime.MinValue, DateTime.MinValue,
				St1.SYSTEM, St2.ONBOARDING, 
				null, 0, timestamp, duration, (success == true)?0:1, null, provider, null, null);
		}

		internal static void LogSocial(string action, long duration, string provider, string st3, string data)
		{
			var timestamp = Convert.ToInt64(Time.realtimeSinceStartup * 1000);
			var frameCount = Time.frameCount;

			Logger.WriteDebug(TAG, String.Format("LogInitialization action={0} duration={1} provider={2} data={3} realtimeSinceStartup={4} frameCount={5}",
				action, duration, provider, data, timestamp, frameCount));

			// Same layout as LogInitialization, but the third long is fixed at 0, the caller's st3
			// fills the third category and data goes in the data slot.
			Logger.WriteEvent(VERSION, action, Origin.SDK, DateTime.MinValue, DateTime.MinValue,
				St1.SYSTEM, St2.SOCIAL, st3,
				0, timestamp, duration, 0, null, provider, null, data);
		}

		/// <summary>
		/// The debug label calls value2 priceInMicros; it lands in the second long, next to the
		/// timestamp.
		/// </summary>
		internal static void LogPayment(string action, long value2, string provider, string st2, string string3, string data)
		{
			var timestamp = Convert.ToInt64(Time.realtimeSinceStartup * 1000);

			Logger.WriteDebug(TAG, String.Format("LogPayment action={0} priceInMicros={1} provider={2} data={3} realtimeSinceStartup={4}",
				action, value2, provider, data, timestamp));

			// Here the caller chooses the second category, and string3 fills the third string slot
			// beside provider.
			Logger.WriteEvent(VERSION, action, Origin.SDK, DateTime.MinValue, DateTime.MinValue,
				St1.PAYMENTS, st2, null,
				0, timestamp, value2, 0, null, provider, string3, data);
		}

		internal static void LogSdkAppStart(string action, string string2="")
		{
			var timestamp = Convert.ToInt64(Time.realtimeSinceStartup * 1000);
			string data = null;

			// Only the app-start event carries a device description; every other action is logged
			// with null data.
			if(action.Equals(Action.APP_START))
			{
				// The device and app details are collected into a dictionary and serialized with
				// MiniJSON into one JSON string for the data slot.
				Dictionary<string, object> deviceData = new Dictionary<string, object >();
				deviceData["os"] = SystemInfo.operatingSystem;
				deviceData["model"] = SystemInfo.deviceModel;
				deviceData["name"] = SystemInfo.deviceName;
				deviceData["deviceID"] = SystemInfo.deviceUniqueIdentifier;

				deviceData["sdkVersion"] = "1.0.5";
				deviceData["language"] = Application.systemLanguage;
				deviceData["gameVersion"] = Application.version;
				// Written as width x height, for example "1080x1920".
				deviceData["screenSize"] = Screen.width + "x" + Screen.height;

				data = Json.Serialize(deviceData);
			}

			Logger.WriteDebug(TAG, String.Format("LogAppStart action={0} fromStart={1} data={2} frameCount={3} ",
				action,timestamp, data, Time.frameCount));

			// string2 goes in the second string slot, which the other helpers use for provider.
			Logger.WriteEvent(VERSION, action, Origin.SDK, DateTime.MinValue, DateTime.MinValue,
				St1.SYSTEM, St2.APP_START,
				null, 0, timestamp, 0, 0, null, string2, null, data);
		}
	}
}
