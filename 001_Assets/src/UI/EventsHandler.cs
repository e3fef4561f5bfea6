/*
 * Turns game exceptions raised through the observer into popups. A ResourceException opens a
 * not-enough-money popup that carries the error. A platform connection error opens a system dialog
 * whose header, message, tokens and buttons come from the exception args. Any other exception type
 * is ignored.
 */
namespace UI
{
    using System.Collections.Generic;

    public class EventsHandler
    {
        public EventsHandler()
        {
            // Subscribing in the constructor makes the handler active as soon as an instance
            // exists.
            Assets.Scripts.Pool.Pool.Observer.OnGameException += ExceptionHandler;
        }

        void ExceptionHandler(ExceptionEventBase error)
        {
            if (error is ResourceException)
            {
                var popUp = Assets.Scripts.Pool.Pool.UI.CreatePopUp<NotEnougthMoneyPopUpMediator>();
                popUp.Error = (ResourceException)error;
            }
            else if (error is Assets.Scripts.Common.Events.Exceptions.PlatformConnectionErrorException)
            {
                HandlePlatformConnectionException(error as Assets.Scripts.Common.Events.Exceptions.PlatformConnectionErrorException);
            }
        }

        private void HandlePlatformConnectionException(Assets.Scripts.Common.Events.Exceptions.PlatformConnectionErrorException exc)
        {
            DialogPopUpMediator popUp = Assets.Scripts.Pool.Pool.UI.CreatePopUp<Assets.Scripts.Pool.View.PopUps.DialogPopUp.SystemDialogPopUpMediator>();
            popUp.MessageLocalTokens = exc.args.MessageLocalTokens;
            popUp.Header = exc.args.MessageHeader;
            popUp.Message = exc.args.MessageKey;

            //Regular buttons
            int len = exc.args.Buttons.Length;
            // Reserves one extra slot for the support button; e.g. 2 regular buttons plus a hint
            // gives 3 slots.
            if (exc.args.SupportHint)
                len++;

            ButtonProperties[] buttons = new ButtonProperties[len];
            int i = 0;
            foreach (var button in exc.args.Buttons)
            {
                ButtonProperties props = new ButtonProperties();
                props.Label = button.TextKey;
                props.CallBack = button.Done;
                buttons[i] = props;
                i++;
            }

            // The first regular button becomes the default choice.
            if (exc.args.Buttons.Length > 0)
                buttons[0].IsDefault = true;

            //Support button
            if (exc.args.SupportHint)
            {
                // Metadata for the contact form, holding the message key plus one entry per
                // message token.
                Dictionary<string, object> metaData = new Dictionary<string, object>
                {
                    {
                        "ErrorDialog", exc.args.MessageKey
                    }
                };
                if (exc.args.MessageLocalTokens != null)
                    foreach (var t in exc.args.MessageLocalTokens)
                    {
                        // Token keys are prefixed, so token "code" is stored as "ErrorDialogcode".
                        metaData.Add("ErrorDialog" + t.Key, t.Value);
                    }
               
                ButtonProperties props = new ButtonProperties();
                props.Label = Assets.Scripts.Pool.Pool.Loc.Buttons.HelpAndSupport;
                props.CallBack = () =>
                {
                    // The provider is resolved only when the button is clicked, using the metadata
                    // captured above.
                    Drarorel.SDK.Providers.ProviderContainer.Get<Drarorel.Multiplayer.Providers.Models.ISupportProvider>().ShowContactForm(metaData);
                };
                // Keeps the dialog open after the contact form is requested.
                props.CloseDialog = false;
                // At this point i equals the number of regular buttons, so the support button is
                // the default only when there are none.
                props.IsDefault = i == 0;
                buttons[i] = props;
            }

            popUp.Buttons = buttons;
            popUp.Localize = false;
        }
    }
}
