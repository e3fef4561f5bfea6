/*
 * Wires five named buttons to click handlers. Each handler only writes its own name to the Unity
 * debug log, and nothing else happens on click.
 */
using Assets.Scripts.Common.View.Mediators;
using UnityEngine;

public class UserMenuMediator : BaseMediator {

    protected override void OnInit() {
        base.OnInit();

        AttachButtonListener("ButtonProfile", OnProfileClick);
        AttachButtonListener("ButtonSkills", OnSkillsClick);
        AttachButtonListener("ButtonCollections", OnCollectionsClick);
        AttachButtonListener("ButtonFriends", OnFriendsClick);
        AttachButtonListener("ButtonTransactions", OnTransactionsClick);
    }

    private void OnProfileClick() {
        Debug.Log("OnProfileClick");
    }

    private void OnSkillsClick() {
        Debug.Log("OnSkillsClick");

    }

    private void OnCollectionsClick() {
        Debug.Log("OnCollectionsClick");

    }

    private void OnFriendsClick() {
        Debug.Log("OnFriendsClick");

    }

    private void OnTransactionsClick() {
        Debug.Log("OnTransactionsClick");

    }
}
