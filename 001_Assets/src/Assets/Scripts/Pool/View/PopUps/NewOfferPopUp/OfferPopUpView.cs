/*
 * Holds the scene references for an offer pop-up: a localized header, two message lines and an
 * action label, an offer picture, and cancel and action buttons; it has no behaviour of its own.
 */
namespace Assets.Scripts.Pool.View.PopUps.NewOfferPopUp
{
    using Drarorel.ClientSDK.Localization;
    using Assets.Scripts.Common.View.Mediators;
    using UnityEngine;
    using UnityEngine.UI;

    class OfferPopUpView: View
    {
        public LocalizableText Header;
        public LocalizableText Message1;
        public LocalizableText Message2;
        public LocalizableText ActionText;
        public Image OfferPicture;
        public Button CancelButton;
        public Button ActionButton;
    }
}
