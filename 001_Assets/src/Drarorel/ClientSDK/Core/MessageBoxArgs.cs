/*
 * Holds what a message box needs: a severity, a message key with optional replacement tokens,
 * buttons that each pair a text key with an optional callback, and two flags. The three
 * constructors take a button array, a single confirm button, or exactly two buttons. All members
 * except Buttons have private setters. Buttons is a public field, so it can still be replaced
 * after construction.
 */
using System;
using System.Collections.Generic;

namespace Drarorel.SDK.UI
{
    public class MessageBoxArgs
    {
        public MessageBoxArgs(SeverityTypes severity, string messageKey, Dictionary<string, string> messageLocalTokens, Button[] buttons, bool supportHint = false, bool isPreventive = false)
        {
            Severity = severity;
            MessageKey = messageKey;
            MessageLocalTokens = messageLocalTokens;
            Buttons = buttons;
            SupportHint = supportHint;
            IsPreventive = isPreventive;
        }

        /// <summary>
        /// A call with only severity and key picks this overload. Passing a bare null as the fourth
        /// argument matches both this one and the array overload, so the call does not compile
        /// without a cast.
        /// </summary>
        public MessageBoxArgs(SeverityTypes severity, string messageKey, Dictionary<string, string> messageLocalTokens = null, Button confirmButton = null, bool supportHint = false, bool isPreventive = false)
        {
            Severity = severity;
            MessageKey = messageKey;
            MessageLocalTokens = messageLocalTokens;
            // A null confirmButton still gives a one-element array holding null, so Buttons.Length
            // is 1, not 0.
            Buttons = new Button[] {confirmButton};
            SupportHint = supportHint;
            IsPreventive = isPreventive;
        }

        /// <summary>
        /// This overload has no isPreventive parameter, so IsPreventive stays false.
        /// </summary>
        public MessageBoxArgs(SeverityTypes severity, string messageKey, Dictionary<string, string> messageLocalTokens, Button button1, Button button2, bool supportHint = false)
        {
            Severity = severity;
            MessageKey = messageKey;
            MessageLocalTokens = messageLocalTokens;
            Buttons = new Button[] { button1, button2 };
            SupportHint = supportHint;
        }

        /// <summary>
        /// Information (0) and Info (4) are separate values and do not compare equal.
        /// </summary>
        public enum SeverityTypes
        {
            Information,
            Warning,
            Error,
            None,
            Info
        }

        public class Button
        {
            public Button(string textKey, Action done = null)
            {
                TextKey = textKey;
                Done = done;
            }

            public string TextKey { get; private set; }
            public Action Done { get; private set; }
        }

        public SeverityTypes Severity { get; private set; }
        public string MessageKey { get; private set; }
        public Dictionary<string, string> MessageLocalTokens { get; private set; }
        public Button[] Buttons;
        public bool SupportHint { get; private set; }
        public bool IsPreventive { get; private set; }
    }
}
