/*
 * Controller event carrying the logged-in owner's details: profile picture URL, loaded picture
 * texture, user name, three-letter country code, and whether the login was through Facebook.
 */
using Assets.Scripts.Common.Events;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.Platform
{
    internal class OwnerLoggedInCtrlEvent : AbstractControllerEvent
    {
        public string profilePicUrl;
        public Texture profilePic;
        public string userName;
        public bool isFacebook;
        public string CountryAlpha3;

        /// <summary>
        /// If isFacebook is omitted it stays false; the country code comes before it in the
        /// parameter order.
        /// </summary>
        public OwnerLoggedInCtrlEvent(string profilePicUrl, Texture profilePic, string userName, string countryAlpha3, bool isFacebook = false)
        {
            this.profilePicUrl = profilePicUrl;
            this.profilePic = profilePic;
            this.userName = userName;
            this.isFacebook = isFacebook;
            CountryAlpha3 = countryAlpha3;
        }
    }
}
