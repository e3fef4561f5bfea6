using System;
using System.Collections.Generic;
using Drarorel.ClientSDK.UI;
using UnityEngine;

namespace Drarorel.SDK.UI.Providers
{
    /// <summary>
    /// Presents MessageBoxArgs with the MessageBox prefab (Resources "UI/MessageBox"): no button
    /// shows the wait image, one button the centre button, more the left and right ones.
    /// </summary>
    public class MessageBoxProvider : IMessageBoxProvider
    {
        /// <summary>
        /// The returned handler closes the box; it does nothing once a button has closed it.
        /// </summary>
        public Action ShowMessageBox(MessageBoxArgs args)
        {
            var buttons = new List<MessageBoxArgs.Button>();
            if (args.Buttons != null)
            {
                foreach (var button in args.Buttons)
                {
                    if (button != null) buttons.Add(button);
                }
            }

            GameObject box;
            if (buttons.Count == 0)
            {
                box = MessageBox.Show(args.MessageKey, args.MessageLocalTokens);
            }
            else if (buttons.Count == 1)
            {
                box = MessageBox.Show(args.MessageKey, args.MessageLocalTokens, buttons[0].TextKey, buttons[0].Done);
            }
            else
            {
                box = MessageBox.Show(args.MessageKey, args.MessageLocalTokens, buttons[0].TextKey, buttons[1].TextKey, buttons[0].Done, buttons[1].Done);
            }

            return () =>
            {
                if (box != null) UnityEngine.Object.Destroy(box);
            };
        }
    }
}
