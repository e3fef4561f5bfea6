// Stands in for the Helpshift support SDK (HelpshiftSdk). There is no support service on this
// machine: the SDK takes its calls and shows no screen.
using System.Collections;
using System.Collections.Generic;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        private static HelpshiftSdk instance;

        private HelpshiftSdk()
        {
        }

        public static HelpshiftSdk getInstance()
        {
            if (instance == null)
            {
                instance = new HelpshiftSdk();
            }
            return instance;
        }

        public void install(string apiKey, string domainName, string appId, IDictionary config)
        {
        }

        public void setUserIdentifier(string identifier)
        {
        }

        public void registerForPush(string deviceToken)
        {
        }

        public void updateMetaData(Dictionary<string, object> metaData)
        {
        }

        /// <summary>Shows nothing: there is no support screen here.</summary>
        public void showConversation(Dictionary<string, object> configMap)
        {
        }

        /// <summary>Shows nothing: there is no support screen here.</summary>
        public void showFAQs(Dictionary<string, object> configMap)
        {
        }

        /// <summary>Shows nothing: there is no support screen here.</summary>
        public void showSingleFAQ(string publishId)
        {
        }
    }
}
