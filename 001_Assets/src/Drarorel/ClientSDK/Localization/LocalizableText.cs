using System.Collections.Generic;
using Drarorel.SDK.Localization;
using Drarorel.SDK.Localization.Internal;
using Drarorel.SDK.Providers;
using UnityEngine;
using UnityEngine.UI;

namespace Drarorel.ClientSDK.Localization
{
    /// <summary>
    /// A UI Text that holds a localisation key and shows the key's translation from the text
    /// provider. Assigning text assigns the key; the text authored in the prefab is the first key.
    /// While Localizable is false the key is shown as it is.
    /// </summary>
    public class LocalizableText : Text, ILocalizeInternal
    {
        [SerializeField]
        private string key;
        [SerializeField]
        private bool localizable = true;

        private Dictionary<string, string> localTokenValues;
        private bool registered;

        public bool Localizable
        {
            get { return localizable; }
            set
            {
                localizable = value;
                OnLocalize();
            }
        }

        public override string text
        {
            get { return base.text; }
            set
            {
                key = value;
                OnLocalize();
            }
        }

        /// <summary>
        /// Sets one {name} token of this text only and shows the text again.
        /// </summary>
        public void SetLocalTokenValue(string name, string value)
        {
            if (localTokenValues == null)
            {
                localTokenValues = new Dictionary<string, string>();
            }
            localTokenValues[name] = value;
            OnLocalize();
        }

        /// <summary>
        /// Replaces all tokens of this text; null clears them.
        /// </summary>
        public void SetLocalTokenValues(Dictionary<string, string> values)
        {
            localTokenValues = values != null ? new Dictionary<string, string>(values) : null;
            OnLocalize();
        }

        private void OnEnable()
        {
            if (key == null)
            {
                key = base.text;
            }
            if (!registered)
            {
                // Registered texts are shown again when the language or the strings change.
                TextProvider.Register(this);
                registered = true;
            }
            OnLocalize();
        }

        protected override void OnDestroy()
        {
            if (registered)
            {
                TextProvider.UnRegister(this);
                registered = false;
            }
            base.OnDestroy();
        }

        public string GetKey()
        {
            return key;
        }

        public void OnLocalize()
        {
            if (string.IsNullOrEmpty(key) || !localizable)
            {
                base.text = key;
                return;
            }

            var provider = ProviderContainer.GetText();
            base.text = provider != null ? provider.GetText(key, true, localTokenValues) : key;
        }

        public bool Destroyed
        {
            get { return this == null; }
        }
    }
}
