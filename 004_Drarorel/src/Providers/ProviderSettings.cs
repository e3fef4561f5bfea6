/*
 * Settings table for a provider: Load replaces all current entries with those of the given table,
 * then calls the OnLoad hook so subclasses can read the new values.
 */
using System;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Utilities;

namespace Drarorel.Providers {
    public class ProviderSettings : CustomTable {
        public ProviderSettings() {
        }

         internal bool TraceProviderInit { get { return this.GetBoolean(string.Empty, true); } }

        internal bool DebugEnabled { get { return this.GetBoolean("debugEnabled", false); } }

        public void Load(CustomTable settings) {
            // Clearing first means keys from an earlier Load do not survive.
            Clear();
            if (CustomTable.IsNotNullOrEmpty(settings)) {
                Merge(settings, true);
            }
            try {
                OnLoad();
            } catch (Exception ex) {
                Logger.WriteError(ex, "ProviderSettings.OnLoad");
            }
        }

        protected virtual void OnLoad() {
        }
    }
}
