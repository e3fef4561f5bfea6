/*
 * Emoticon quick-chat item. PreInit chooses the prefab from message.Data, so Init must run first;
 * the child named "Button" reports the message ID through the stored callback.
 */
using System;
using Assets.Scripts.Pool.Defs;
using Drarorel.Multiplayer.Content;
using UnityEngine;
using UnityEngine.UI;

public class ChatItemEmotionMediator : BaseMediator
{
    public const string EMOTIONS_PATH = "Prefabs/UI/GUIs/QuickChatMenu/Emoticons/";

    private ChatMessage message;

    private Action<short> onItemSelected;

    protected override void PreInit()
    {
        // The prefab path is EMOTIONS_PATH plus message.Data; for example, Data "smile" loads
        // ".../Emoticons/smile". It is assigned before base.PreInit runs.
        Prefab = CommonLocator.Assets.GetPrefabByPath<GameObject>(EMOTIONS_PATH + message.Data);

        base.PreInit();
    }

    protected override void OnInit()
    {
        base.OnInit();
        AttachButtonListener("Button", () =>
        {
            // Reports the message ID set by Init.
            onItemSelected.Invoke(message.ID);
        });
    }

    public void Init(ChatMessage message, Action<short> onItemSelected, GameObject parent)
    {
        this.onItemSelected = onItemSelected;
        UIParent = parent.transform;
        this.message = message;
    }
}
