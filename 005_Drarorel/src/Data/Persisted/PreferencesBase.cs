/*
 * Reads and writes connection identity values kept in the "Comm" section of local settings: a
 * guest ID that defaults to 0, the current network identifier and a separate guest-network
 * identifier. Assigning a guest-network value to Nid also copies it into NidPowerguest. Reading
 * Nid falls back to NidPowerguest when nothing is stored, and NidPowerguest itself falls back to a
 * guest-network identifier with a null ID and token. Assigning null to either identifier removes
 * its entry.
 */
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Multiplayer.Users;
using Drarorel.Net;
using Drarorel.Utilities;

namespace Drarorel.Data.Persisted
{
    public static class PreferencesBase
    {
        public static long GuestID {
            get => Context.ContextContainer.LocalSettings.GetInt64("Comm", "guestID", 0);
            internal set => Context.ContextContainer.LocalSettings.Add("Comm", "guestID", value);
        }


        public static NetworkIdentifier Nid {
            get => Context.ContextContainer.LocalSettings.GetValue<NetworkIdentifier>("Comm", "nid", NidPowerguest);
            internal set {
                if (value == null)
                    Context.ContextContainer.LocalSettings.Remove("Comm", "nid");
                else {
                    Context.ContextContainer.LocalSettings.Add("Comm", "nid", value);
                    if (value.Network == NetworkType.PowerGuest)
                        NidPowerguest = value;
                }
            }
        }



        
        public static NetworkIdentifier NidPowerguest {
            get => Context.ContextContainer.LocalSettings.GetValue<NetworkIdentifier>("Comm", "nidpg", new NetworkIdentifier(NetworkType.PowerGuest, null, null));
            internal set { 
                if (value == null)
                    Context.ContextContainer.LocalSettings.Remove("Comm", "nidpg");
                else
                    Context.ContextContainer.LocalSettings.Add("Comm", "nidpg", value);
            }
        }


        public static CustomTable SDKSettings => Context.ContextContainer.LocalSettings.GetValue<CustomTable>("SDK_Cache", "providerSettings", null);
    }
}
