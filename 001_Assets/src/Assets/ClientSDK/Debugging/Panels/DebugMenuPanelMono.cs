/*
 * Component that marks a panel as hostable. Subclasses raise the close request, which makes the
 * debug menu destroy itself.
 */
using System;

using UnityEngine;

namespace Assets.ClientSDK.Debugging.Panels
{
    public class DebugMenuPanelMono:MonoBehaviour
    {
        public event Action OnPanelCloseRequested;

        protected void DispatchOnPanelCloseRequested()
        {
            if(OnPanelCloseRequested != null)
            {
                OnPanelCloseRequested();
            }
        }
    }
}
