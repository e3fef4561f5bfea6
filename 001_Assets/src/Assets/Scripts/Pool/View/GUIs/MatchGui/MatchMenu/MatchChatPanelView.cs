/*
 * Holds the inspector-assigned references that the chat panel mediator reads: the emoticon
 * container, the bubble containers it cycles through, the bounding rect, and the free-text input
 * with its send button.
 */
using System.Collections.Generic;
using Assets.Scripts.Common.View.Mediators;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.GUIs.MatchGui.MatchMenu
{
    class MatchChatPanelView : global::Assets.Scripts.Common.View.Mediators.View
    {
        [SerializeField]
        public GameObject EmoticonsParent;

        [SerializeField]
        public List<GameObject> MessagesParents;

        [SerializeField]
        public RectTransform BoundingTransform;

        [SerializeField]
        public InputField Input;

        [SerializeField]
        public Button SendButton;
    }
}
