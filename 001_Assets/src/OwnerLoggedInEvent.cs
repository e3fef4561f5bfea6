/*
 * Plain event with the same fields and constructor as OwnerLoggedInCtrlEvent: profile picture URL
 * and texture, user name, country code, and a Facebook flag that defaults to false.
 */
using Assets.Scripts.Pool.Controller.AppFsm;
using UnityEngine;

public class OwnerLoggedInEvent : AbstractEvent
{
    public string profilePicUrl;
    public Texture profilePic;
    public string userName;
    public bool isFacebook;
    public string CountryAlpha3;

    public OwnerLoggedInEvent(string profilePicUrl, Texture profilePic, string userName, string countryAlpha3, bool isFacebook = false)
    {
        this.profilePicUrl = profilePicUrl;
        this.profilePic = profilePic;
        this.userName = userName;
        this.isFacebook = isFacebook;
        CountryAlpha3 = countryAlpha3;
    }
}
