/*
 * Holds the string constants that label analytics events: a tag and a version number, then nested
 * static classes of action names, origin values, the St1 and St2 value sets, and success and fail
 * outcomes. Nothing here runs. Because every value is const, it is copied into calling code at
 * compile time, so changing one means rebuilding every caller.
 */
namespace Drarorel.SDK.Diagnostics 
{
    public static class AnalyticHelpers
    {
        public const string TAG = "DrarorelAnalytics";
        public const int VERSION = 0;

        /// <summary>
        /// Referenced as AnalyticHelpers.Action, this nested class does not clash with
        /// System.Action. Inside AnalyticHelpers, however, the bare name Action means this class
        /// and not the delegate.
        /// </summary>
        public static class Action {
            // General
            public const string APP_INITED  = "app-inited";
            public const string APP_START = "app-start";
            public const string APP_FOREGROUND = "app-foreground";
            public const string APP_BACKGROUND = "app-background";
            public const string APP_END = "app-end";
            public const string APP_INSTALL_REFERRER = "app-install-referrer";
            public const string APP_INSTALL_SOURCE = "app-install-source";

            // Init
            public const string STORE_INITED = "store-inited";
            public const string SOCIAL_INITED  = "social-inited"; 
            public const string ADS_INITED = "ads-inited";
            public const string RESOURCES_INITED  = "resources-inited";
            public const string CLOUD_INITED = "cloud-inited";
            public const string TEXTS_INITED  = "texts-inited";
            /// <summary>
            /// The emitted value is plural, notifications-inited, while the constant's name is
            /// singular.
            /// </summary>
            public const string NOTIFICATION_INITED  = "notifications-inited";
            public const string ANALYTICS_INITED  = "analytics-inited";
            public const string SDK_READY  = "sdk-ready";
            public const string APP_READY  = "app-ready";
            public const string USER_READY = "user-ready";

            // Login
            public const string LOGIN_START = "login-start";
            public const string LOGIN_SUCCESS = "login-success";
            public const string LOGIN_CANCELLED = "login-cancelled";
            public const string LOGIN_FAILED = "login-failed";

            // Payment
            public const string PAYMENT_START = "payment-start";
            public const string PAYMENT_SUCCESS = "payment-success";
            public const string PAYMENT_VALIDATED = "payment-validated";
            public const string PAYMENT_FAILED = "payment-failed";
            public const string PAYMENT_CANCELLED = "payment-cancelled";
            public const string PAYMENT_CONSUM_FAILED = "payment-consum-failed";
            public const string PAYMENT_END = "payment-end";

            /// <summary>
            /// Unlike the other actions, this value is camelCase rather than lowercase with
            /// hyphens, so any code matching actions by pattern must allow for it.
            /// </summary>
            public const string CRASH_LOG = "crashLog";

            public const string CLICK_VALID = "click-valid";
        }

        public static class Origin {
            public const string SDK  = "sdk";
            public const string GAME  = "game";
        }

        public static class St1 {
            public const string SYSTEM  = "system";
            public const string PAYMENTS  = "payments";
            public const string UI = "ui";
        }

        /// <summary>
        /// APP_START and PAYMENTS here have the same text as Action.APP_START and St1.PAYMENTS, so
        /// a bare string alone cannot show which set it came from.
        /// </summary>
        public static class St2 {
            public const string ONBOARDING  = "onboarding";
            public const string APP_START = "app-start";
            public const string SOCIAL = "social";
            public const string PAYMENTS = "payments";
            public const string INSTALL = "install";
            public const string ERROR = "error";
        }

        public static class String3 {
            public const string SUCCESS =  "success";
            public const string FAIL =  "fail";
        }

    }
}
