/*
 * Settings for the support provider; each property reads and writes one keyed entry of the base
 * settings. Email and Url fall back to built-in defaults when their entry is missing, while
 * ApiKey, DomainName and AppId return null.
 */
using Drarorel.Diagnostics;
using Drarorel.Data;
using Drarorel.Net;
using UnityEngine;
using Drarorel.Core;
using Drarorel.Context;
using Drarorel.Communication;
using Drarorel.Utilities;

namespace Drarorel.SDK.Providers.Support
{
    public class SupportProviderSettings : Drarorel.Providers.ProviderSettings
    {
        public SupportProviderSettings() : base() { }

        public string Email { 
            get { return GetString("email", "helpdesk@company.example"); } 
            set { Add("email", value); }
        }

        public string Url {
            get { return GetString("url", "http://www.company.example/"); }
            set { Add("url", value); }
        }

        public string ApiKey {
            get { return GetString("apiKey", null); }
            set { Add("apiKey", value); }
        }

        public string DomainName { 
            get { return GetString("domainName", null); } 
            set { Add("domainName", value); }
        }

        public string AppId {
            get { return GetString("appId", null); }
            set { Add("appId", value); }
        }
    }
}
