/*
 * Builds one text element showing a report from Describe: build version, platform, device model
 * and OS, system language, then one "name: value" line per provider entry. CreatePanel creates the
 * object and keeps its Text in a field. OnTimer later overwrites that Text with a fresh report,
 * and does nothing until CreatePanel has run.
 */
using System.Text;
using Drarorel;
using Drarorel.ClientSDK.Core;
using Drarorel.Collections;
using Drarorel.SDK;
using ClientVersionInfo = Drarorel.SDK.ClientVersionInfo;
using Drarorel.SDK.Providers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.ClientSDK.Debugging.Panels.Default
{
    /// <summary>
    /// The debug menu's "System Info" page: the game's version, the device and the state of the
    /// SDK's providers, refreshed on every timer tick.
    /// </summary>
    public class SDKDebugPanel : DebugMenuPanel
    {
        private Text text;

        protected override GameObject CreatePanel(GameObject parentGO)
        {
            GameObject panel = new GameObject("SDKDebugPanel");
            panel.AddComponent<RectTransform>();
            panel.AddComponent<DebugMenuPanelMono>();
            panel.AddComponent<CanvasRenderer>();

            // Kept in the field so OnTimer can rewrite this same element instead of building a new
            // one.
            this.text = panel.AddComponent<Text>();
            this.text.alignment = TextAnchor.UpperLeft;
            this.text.color = new Color(0, 0, 0, 1);
            this.text.font = Font.CreateDynamicFontFromOSFont("Arial", 24);
            // Filled at once so the panel shows data before the first tick.
            this.text.text = Describe();

            return panel;
        }

        public override void OnTimer()
        {
            if (this.text != null)
            {
                this.text.text = Describe();
            }
        }

        private static string Describe()
        {
            StringBuilder sb = new StringBuilder();
            // Reading Instance creates the version singleton on first use if nothing else has yet.
            sb.AppendLine("Version: " + Singleton<ClientVersionInfo>.Instance.VersionWithBuildNumber);
            sb.AppendLine("Platform: " + Application.platform);
            sb.AppendLine("Device: " + SystemInfo.deviceModel + ", " + SystemInfo.operatingSystem);
            sb.AppendLine("Language: " + Application.systemLanguage);
            sb.AppendLine();
            sb.AppendLine("Providers:");
            // A null state drops only the provider lines; the "Providers:" heading is still
            // written.
            Collection<UnknownItem> providers = ProviderContainer.GetState();
            if (providers != null)
            {
                foreach (UnknownItem item in providers)
                {
                    sb.AppendLine(item.Name + ": " + item.Value);
                }
            }
            return sb.ToString();
        }
    }
}
