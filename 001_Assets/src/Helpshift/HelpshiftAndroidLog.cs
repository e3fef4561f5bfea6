/*
 * A static wrapper that forwards log calls to the Java class com.helpshift.support.Log through
 * Unity's AndroidJavaClass. Each level method first makes sure the Java class handle exists. It
 * then calls the static Java method of the same name with the tag and text, and returns that
 * method's int result.
 */
namespace Helpshift
{
    using UnityEngine;

    public class HelpshiftAndroidLog
    {
        static HelpshiftAndroidLog()
        {
        }

        /// <summary>
        /// The private constructor means the class is used only through its static methods.
        /// </summary>
        private HelpshiftAndroidLog()
        {
        }

        private static AndroidJavaClass logger;

        /// <summary>
        /// Creates the handle on first use and reuses it afterwards; every public method calls this
        /// before logging.
        /// </summary>
        private static void initLogger()
        {
            if (logger == null)
            {
                logger = new AndroidJavaClass("com.helpshift.support.Log");
            }
        }

        public static int v(string tag, string log)
        {
            initLogger();
            return logger.CallStatic<int>("v", tag, log);
        }

        public static int d(string tag, string log)
        {
            initLogger();
            return logger.CallStatic<int>("d", tag, log);
        }

        public static int i(string tag, string log)
        {
            initLogger();
            return logger.CallStatic<int>("i", tag, log);
        }

        public static int w(string tag, string log)
        {
            initLogger();
            return logger.CallStatic<int>("w", tag, log);
        }

        public static int e(string tag, string log)
        {
            initLogger();
            return logger.CallStatic<int>("e", tag, log);
        }
    }
}
