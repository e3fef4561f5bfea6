/*
 * Reads the debug menu's configuration: a passphrase check value and the list of panel entries.
 * OnLoad builds the list from the "debugMenuItems" setting, and falls back to three built-in
 * Resources paths when that setting is missing or empty. The passphrase value is compared with the
 * CRC32 of typed input.
 */
using Drarorel.Collections;
using Drarorel.Providers;
using Drarorel.SDK.Providers;
using Drarorel.Utilities;

using Object = UnityEngine.Object;

namespace Assets.ClientSDK.Debugging {
    public class DebugMenuProviderSettings : ProviderSettings
    {
        /// <summary>
        /// Stays null until OnLoad runs, and Items returns that null until then.
        /// </summary>
        private Drarorel.Collections.Collection<DebugMenuItemSettings> items;

        public Drarorel.Collections.Collection<DebugMenuItemSettings> Items
        {
            get { return items;}
        }

        public long Password
        {
            get
            {
                // Read on every access, with the constant as the default when no "password"
                // setting exists.
                return GetInt64("password", 4261017542L);
            }
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            this.items = new Drarorel.Collections.Collection<DebugMenuItemSettings>();
            Drarorel.Collections.CustomList menuItems = GetList("debugMenuItems");
            if(CollectionUtil.IsNullOrEmpty(menuItems))
            {
                items.Add(new DebugMenuItemSettings("Logs & Cache",
                                                    "DebugMenu/panels/LogsPanel"));
                items.Add(new DebugMenuItemSettings("Debug actions",
                                                    "DebugMenu/panels/SDKActionPanel"));
                items.Add(new DebugMenuItemSettings("QA",
                                                    "DebugMenu/panels/QAActionsPanel"));
            }
            else
            {
                // Null or empty tables are skipped. A missing title or resourcePath becomes null
                // rather than a skipped entry.
                for(int i = 0; i < menuItems.Count; ++i)
                {
                    Drarorel.Collections.CustomTable item = menuItems.GetTable(i);
                    if(Drarorel.Collections.CustomTable.IsNotNullOrEmpty(item))
                    {
                        items.Add(new DebugMenuItemSettings(item.GetString("title", null),
                                                            item.GetString("resourcePath", null)));
                    }
                }
            }
        }

        public class DebugMenuItemSettings
        {
            private string title;
            private string resourcePath;

            public DebugMenuItemSettings(string title, string resourcePath)
            {
                this.title = title;
                this.resourcePath = resourcePath;
            }

            public string Title
            {
                get { return title; }
            }

            public string ResourcePath
            {
                get { return resourcePath; }
            }
        }
    }
}
