/*
 * A Unity component whose public methods each take a single string and only write a debug log
 * line. None of them changes state or returns data. The provider looks this component up through
 * the coroutine manager, and its GameObject name is what the provider puts into the plugin
 * configuration.
 */
namespace Drarorel.ClientSDK.Support.Helpshift
{
    using Drarorel.Diagnostics;

    using UnityEngine;

    using Logger = Drarorel.Diagnostics.Logger;

    public class HelpshiftReceiver : MonoBehaviour
    {
        /// <summary>
        /// Public, static and writable; every method below uses it as its log tag.
        /// </summary>
        public static string TAG = "HelpshiftReceiver";

        /// <summary>
        /// Logs the argument after a fixed banner text.
        /// </summary>
        public void updateMetaData(string nothing)
        {
            Logger.WriteDebug(TAG, "Update metadata ************************************************************ " + nothing);
        }

        /// <summary>
        /// The message argument is ignored here and in helpshiftSessionEnded; only fixed text is
        /// logged.
        /// </summary>
        public void helpshiftSessionBegan(string message)
        {
            Logger.WriteDebug(TAG, "Session Began ************************************************************");
        }

        public void helpshiftSessionEnded(string message)
        {
            Logger.WriteDebug(TAG, "Session ended ************************************************************");
        }

        public void alertToRateAppAction(string result)
        {
            Logger.WriteDebug(TAG, "User action on alert :" + result);
        }

        /// <summary>
        /// The count arrives as a string and is logged without parsing, here and in the in-app
        /// variant.
        /// </summary>
        public void didReceiveNotificationCount(string count)
        {
            Logger.WriteDebug(TAG, "Notification async count : " + count);
        }

        public void didReceiveInAppNotificationCount(string count)
        {
            Logger.WriteDebug(TAG, "In-app Notification count : " + count);
        }

        public void newConversationStarted(string message)
        {
            Logger.WriteDebug(TAG, "newConversationStarted : " + message);
        }

        public void userRepliedToConversation(string newMessage)
        {
            Logger.WriteDebug(TAG, "userRepliedToConversation : " + newMessage);
        }

        public void userCompletedCustomerSatisfactionSurvey(string json)
        {
            Logger.WriteDebug(TAG, "Customer satisfaction information : " + json);
        }
    }
}
