/*
 * Message box arguments that extend MessageBoxArgs with a localization key for the header. The
 * constructors come in pairs, with or without an explicit header, and take either a button array,
 * a single button or two buttons. Each one forwards everything except the header to the matching
 * base constructor. When no header is given, the default key from the field initializer stays in
 * place.
 */
using System.Collections.Generic;
using Drarorel.SDK.UI;

namespace Assets.Scripts.Pool.Events
{
    public class PoolMessageBoxArgs : MessageBoxArgs
    {
        /// <summary>
        /// C# runs field initializers before the base constructor, so every constructor starts with
        /// this default. Only the constructors that take a header overwrite it.
        /// </summary>
        public string MessageHeader = "PopUps/DialogPopUp/Default/Header";

        /// <summary>
        /// Copies the severity, message key, tokens, buttons and support hint from an existing args
        /// object. If that object is itself a PoolMessageBoxArgs, its header is not copied, and the
        /// default applies instead.
        /// </summary>
        public PoolMessageBoxArgs(MessageBoxArgs args) : base(args.Severity,
            args.MessageKey, args.MessageLocalTokens, args.Buttons, args.SupportHint)
        {
        }

        public PoolMessageBoxArgs(SeverityTypes severity,
            string messageKey, Dictionary<string, string> messageLocalTokens, Button[] buttons, bool supportHint = false) : base(
            severity,
            messageKey, messageLocalTokens, buttons, supportHint)
        {
        }

        public PoolMessageBoxArgs(SeverityTypes severity,
            string messageKey, Dictionary<string, string> messageLocalTokens, Button button, bool supportHint = false) : base(
            severity,
            messageKey, messageLocalTokens, button, supportHint)
        {
        }

        public PoolMessageBoxArgs(SeverityTypes severity,
            string messageKey, Dictionary<string, string> messageLocalTokens,
            Button button1, Button button2, bool supportHint = false) : base(severity,
            messageKey, messageLocalTokens, button1, button2, supportHint)
        {
        }
        
        public PoolMessageBoxArgs(SeverityTypes severity, string messageHeader,
            string messageKey, Dictionary<string, string> messageLocalTokens, Button[] buttons, bool supportHint = false) : base(
            severity,
            messageKey, messageLocalTokens, buttons, supportHint)
        {
            MessageHeader = messageHeader;
        }

        public PoolMessageBoxArgs(SeverityTypes severity, string messageHeader,
            string messageKey, Dictionary<string, string> messageLocalTokens, Button button, bool supportHint = false) : base(
            severity,
            messageKey, messageLocalTokens, button, supportHint)
        {
            MessageHeader = messageHeader;
        }

        public PoolMessageBoxArgs(SeverityTypes severity, string messageHeader,
            string messageKey, Dictionary<string, string> messageLocalTokens,
            Button button1, Button button2, bool supportHint = false) : base(severity,
            messageKey, messageLocalTokens, button1, button2, supportHint)
        {
            MessageHeader = messageHeader;
        }
    }
}
