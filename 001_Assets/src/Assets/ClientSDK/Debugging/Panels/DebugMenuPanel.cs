/*
 * Base for code-built menu panels. Create lets the subclass build the panel, parents it locally
 * under the given object and keeps it as goRoot; OnTimer receives the menu's ticks.
 */
using UnityEngine;

namespace Assets.ClientSDK.Debugging.Panels
{
    public abstract class DebugMenuPanel
    {
        protected GameObject goRoot;

        protected DebugMenuPanel()
        {
        }

        public GameObject Create(GameObject parentGO)
        {
            goRoot = CreatePanel(parentGO);
            goRoot.transform.SetParent(parentGO.transform,false);

            return goRoot;
        }

        protected abstract GameObject CreatePanel(GameObject parentGO);

        public abstract void OnTimer();
    }
}
