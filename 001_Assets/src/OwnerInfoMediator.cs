/*
 * Adds avatar buttons to the owner-info screen that step through the user's avatars via
 * Pool.UI.Avatars.
 */
using UnityEngine;
using Assets.Scripts.Pool;

class OwnerInfoMediator : OwnerInfoBaseMediator
{
    int currentAvatarIndex = 0;

    protected override void SetListeners()
    {
        // The right button passes false, which ChangeAvatar maps to the previous avatar; the left
        // button passes true for the next one.
        AttachButtonListener("ButtonChangeAvatarRight", () => ChangeAvatar(false));
        AttachButtonListener("ButtonChangeAvatarLeft", () => ChangeAvatar(true));
        base.SetListeners();
    }

    private void ChangeAvatar(bool next)
    {
        if(next)
            Pool.UI.Avatars.GetNextUserAvatar();
        else
            Pool.UI.Avatars.GetPrevUserAvatar();
    }

   
}
