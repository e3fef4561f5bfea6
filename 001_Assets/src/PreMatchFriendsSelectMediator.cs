/*
 * Friend list panel for the pre-match screen. It slides up from y -400 to 0 over one second, keeps
 * its back button hidden until the slide ends, and shows the owner's friends, refreshing them on
 * each FriendsUpdatedEvent. Hide slides the panel down to -700 and destroys it a second later;
 * DoDestroy removes the listener.
 */
using Assets.Scripts.Pool;
using UnityEngine;
using System.Collections;
using Assets.Scripts.Pool.Events.PreMatch;
using Assets.Scripts.Pool.Model;
using Assets.Scripts.Pool.Events.Friends;
using Drarorel.Multiplayer.Users;
using Drarorel.ClientSDK.Core.Tweener;
using Assets.Scripts.Utils;
using Assets.Scripts.Pool.View.PopUps.FriendMatchPopUp;
using System.Collections.Generic;
using Drarorel;
using Drarorel.Net;
using Assets.Scripts.Pool.Defs;

class PreMatchFriendsSelectMediator : BaseMediator
{
    public PreMatchFriendsSelectMediator()
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        // Starts below its resting position so the MoveTo tween can slide it in.
        UI.transform.localPosition = new Vector3(0f, -400f, 0f);
        UI.GetComponent<FriendMatchView>().BackButton.SetActive(false);
        UI.GetComponent<FriendMatchView>().ShowFriends(Pool.Model.Owner.Friends);
        iTween.MoveTo(UI, new Vector3(0f, 0f, 0f), 1f);
        // The back button appears only after the 1-second slide-in.
        StartCoroutine(ShowBackButtonAfter(1f));

        Pool.Observer.AddListener<FriendsUpdatedEvent>(HandleFriendsUpdatedEvent);

        AttachButtonListener(UI.GetComponent<FriendMatchView>().BackButton, OnClickBack);
    }

    /// <summary>
    /// Fires a global BackButtonPressedEvent.
    /// </summary>
    public void OnClickBack()
    {
        Pool.Observer.FireEvent<Assets.Scripts.Pool.Events.BackButtonPressedEvent>(new Assets.Scripts.Pool.Events.BackButtonPressedEvent());
    }

    IEnumerator ShowBackButtonAfter(float time)
    {
        yield return new WaitForSeconds(time);
        UI.GetComponent<FriendMatchView>().BackButton.SetActive(true);
    }

    /// <summary>
    /// Hides the back button first so it can't be pressed during the 1-second slide-out, then
    /// destroys the panel.
    /// </summary>
    internal void Hide(GameObject go = null)
    {
        UI.GetComponent<FriendMatchView>().BackButton.SetActive(false);
        iTween.MoveTo(UI, new Vector3(0f, -700f, 0f), 1f);
        StartCoroutine(DestroyAfterDealay(1f));
    }

    IEnumerator DestroyAfterDealay(float time)
    {
        yield return new WaitForSeconds(time);
        Destroy();
    }

    void HandleFriendsUpdatedEvent(FriendsUpdatedEvent e)
    {
        UI.GetComponent<FriendMatchView>().ShowFriends(e.Friends);
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        // Removes the listener added in OnInit.
        Pool.Observer.RemoveListener<FriendsUpdatedEvent>(HandleFriendsUpdatedEvent);
    }
}
