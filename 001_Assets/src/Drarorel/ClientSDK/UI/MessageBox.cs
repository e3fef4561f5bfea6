/*
 * Builds a modal message box from the "UI/MessageBox" prefab and returns the new GameObject. Each
 * static Show creates a fresh instance and hands off to the matching ShowInternal. ShowInternal
 * runs InitMessageBox first, which sets the text, attaches the box to a canvas and hides every
 * button and the wait image. It then turns on only the controls that variant needs. A button click
 * runs its callback and then destroys the box.
 */
using System;
using System.Collections.Generic;
using Drarorel.ClientSDK.Localization;
using Drarorel.ClientSDK.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Drarorel.ClientSDK.UI
{
    internal class MessageBox : MonoBehaviour
    {
        /// <summary>
        /// The message, the three buttons and the wait image are wired in the prefab; the three
        /// buttons are used without null checks, so the prefab must assign them.
        /// </summary>
        public LocalizableText Message;
        public GameObject ButtonLeft;
        public GameObject ButtonCenter;
        public GameObject ButtonRight;
        public GameObject WaitImage;

        public static GameObject Show(string message, string buttonKey, Action a)
        {
            // The plain message is sent as the "Info" token of this fixed localization key rather
            // than as a key of its own.
            string key = "SDK/General/Info";
            Dictionary<string, string> variables = new Dictionary<string, string>();
            variables.Add("Info", message);
            return Show(key, variables, buttonKey, a);
        }


        public static GameObject Show(string message, string leftButtonKey, string rightButtonKey, Action a, Action b)
        {
            string key = "SDK/General/Info";
            Dictionary<string, string> variables = new Dictionary<string, string>();
            variables.Add("Info", message);
            return Show(key, variables, leftButtonKey, rightButtonKey, a, b);
        }

        /// <summary>
        /// No button is enabled in this variant, so the box cannot close itself; the caller must
        /// destroy the returned GameObject.
        /// </summary>
        public static GameObject Show(string messageKey, Dictionary<string, string> messageLocalTokens)
        {
            GameObject pref = Resources.Load<GameObject>("UI/MessageBox");
            GameObject go = Instantiate(pref, Vector3.zero, Quaternion.identity) as GameObject;
            MessageBox mb = go.GetComponent<MessageBox>();
            return mb.ShowInternal(messageKey, messageLocalTokens);
        }

        public static GameObject Show(string messageKey, Dictionary<string, string> messageLocalTokens, string buttonKey, Action a)
        {
            GameObject pref = Resources.Load<GameObject>("UI/MessageBox");
            GameObject go = Instantiate(pref, Vector3.zero, Quaternion.identity) as GameObject;
            MessageBox mb = go.GetComponent<MessageBox>();
            return mb.ShowInternal(messageKey, messageLocalTokens, buttonKey, a);
        }

        public static GameObject Show(string messageKey, Dictionary<string, string> messageLocalTokens, string leftButtonKey, string rightButtonKey, Action a, Action b)
        {
            GameObject pref = Resources.Load<GameObject>("UI/MessageBox");
            GameObject go = Instantiate(pref, Vector3.zero, Quaternion.identity) as GameObject;
            MessageBox mb = go.GetComponent<MessageBox>();
            return mb.ShowInternal(messageKey, messageLocalTokens, leftButtonKey, rightButtonKey, a, b);
        }

        private GameObject ShowInternal(string messageKey, Dictionary<string, string> messageLocalTokens)
        {
            InitMessageBox(messageKey, messageLocalTokens);
            // The implicit bool test makes the wait image optional, and it also treats a destroyed
            // object as absent.
            if (WaitImage)
            {
                WaitImage.SetActive(true);
            }

            return gameObject;
        }

        public GameObject ShowInternal(string messageKey, Dictionary<string, string> messageLocalTokens, string buttonKey, Action a)
        {
            InitMessageBox(messageKey, messageLocalTokens);
            EnableButton(ButtonCenter, buttonKey, a);
            return gameObject;
        }

        private GameObject ShowInternal(string messageKey, Dictionary<string, string> messageLocalTokens, string leftButtonKey, string rightButtonKey, Action a, Action b)
        {
            InitMessageBox(messageKey, messageLocalTokens);
            EnableButton(ButtonLeft, leftButtonKey, a);
            EnableButton(ButtonRight, rightButtonKey, b);
            return gameObject;
        }

        private void InitMessageBox(string messageKey, Dictionary<string, string> messageLocalTokens)
        {
            // The key is assigned before the token values, so the tokens apply to the new key.
            Message.text = messageKey;
            Message.SetLocalTokenValues(messageLocalTokens);
            // The box is parented to the first Canvas found, if any; with no canvas it stays at
            // the scene root and may not render.
            UnityEngine.Object[] s = FindObjectsOfType(typeof(Canvas));
            if (s.Length > 0)
            {
                Canvas c = s[0] as Canvas;
                if (c != null)
                {
                    // Passing false keeps the prefab's local layout instead of its world position.
                    transform.SetParent(c.transform, false);
                }
            }

            DisableButtons();
        }

        private void EnableButton(GameObject button, string key, Action a)
        {
            button.SetActive(true);
            Text[] t = button.GetComponentsInChildren<Text>();
            if (t.Length > 0)
            {
                // The key string is written to the first Text child as given, without lookup, so
                // callers pass the text they want shown.
                t[0].text = key;
            }

            Button[] b = button.GetComponentsInChildren<Button>();
            if (b.Length > 0)
            {
                // The listener goes on the first Button child only; the closure captures this
                // button's callback.
                b[0].onClick.AddListener(() => { OnClick(a); });
            }
        }

        private void OnClick(Action a)
        {
            if (a != null)
            {
                // The callback runs before Destroy, so it can still read the box, and a null
                // callback just closes it.
                a();
            }

            Destroy(gameObject);
        }

        private void DisableButtons()
        {
            ButtonLeft.SetActive(false);
            ButtonRight.SetActive(false);
            ButtonCenter.SetActive(false);
            if (WaitImage)
            {
                WaitImage.SetActive(false);
            }
        }
    }
}
