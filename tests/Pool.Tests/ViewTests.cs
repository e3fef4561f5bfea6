using System;
using System.IO;
using System.Reflection;
using Drarorel.ClientSDK.Analytics;
using Drarorel.ClientSDK.Localization;
using Drarorel.Collections;
using Drarorel.Configuration;
using Drarorel.Core;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Providers.Models;
using Drarorel.Runtime;
using Drarorel.Runtime.Providers;
using Drarorel.SDK.Localization;
using Drarorel.SDK.Providers.Analytics;
using Drarorel.SDK.Providers.PersistedStorage;
using Drarorel.Serialization;
using Drarorel.Serialization.Json;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using PoolRoot = Assets.Scripts.Pool.Pool;

namespace Pool.Tests
{
    /// <summary>
    /// The view side: a popup opened through the UI manager from its prefab, with its texts taken
    /// from the text provider and the language files in Resources/Localization.
    /// </summary>
    public class ViewTests
    {
        /// <summary>The test's own thread is the main thread, so init runs in place.</summary>
        private sealed class InPlaceTextProvider : TextProvider
        {
            protected override bool MainThreadRequired { get { return false; } }
        }

        /// <summary>
        /// The providers the text provider needs (analytics for its init report, local settings for
        /// the chosen language), registered as the SDK registers them, and the text provider itself.
        /// </summary>
        private static TextProvider StartTextProvider()
        {
            const BindingFlags statics = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
            Type locatorInterface = typeof(ProviderInstanceLocator).GetInterface("IProviderInstanceLocator");
            object current = typeof(ContainerProvider).GetMethod("Get", statics).MakeGenericMethod(locatorInterface).Invoke(null, new object[] { false });
            var providers = current as ProviderInstanceLocator;
            if (providers == null)
            {
                providers = new ProviderInstanceLocator();
                typeof(ContainerProvider).GetMethod("Register", statics).MakeGenericMethod(locatorInterface).Invoke(null, new object[] { providers });
            }
            typeof(Drarorel.SDK.Providers.ProviderContainer).GetMethod("Reset", statics).Invoke(null, null);

            // Local settings (the chosen language) are files below the application path, which the
            // framework takes from the platform config at start.
            if (ConfigManager.ApplicationPath == null)
            {
                string configXml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "platform_local.xml.txt"));
                string dataPath = Path.Combine(Path.GetTempPath(), "pool-view-tests");
                ConfigManager.Init(configXml, dataPath, Path.Combine(dataPath, "cache"), dataPath, dataPath);
            }

            // The language files are JSON, read through the parser the framework registers at start.
            if (Serializer.VersionInfo == null) Serializer.VersionInfo = new Drarorel.Multiplayer.VersionInfo();
            object instances = typeof(InstanceProvider).GetField("locator", statics).GetValue(null);
            MethodInfo register = Array.Find(instances.GetType().GetMethods(), m => m.Name == "Register" && m.IsGenericMethodDefinition && m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 0);
            foreach (Type type in new[] { typeof(JsonBuilder), typeof(JsonParser) })
            {
                if (InstanceProvider.TryGet<object>(type) == null) register.MakeGenericMethod(type).Invoke(instances, null);
            }

            if (providers.TryGet(typeof(AnalyticsProviderBase)) == null)
            {
                providers.Register(typeof(AnalyticsProviderBase), () => new DefaultAnalyticsProvider());
            }
            if (providers.TryGet(typeof(IPersistedStorageAccessProvider)) == null)
            {
                providers.Register(typeof(IPersistedStorageAccessProvider), () => new PersistedStorageAccessProvider());
            }
            var text = providers.TryGet(typeof(ITextProvider)) as TextProvider;
            if (text == null)
            {
                text = new InPlaceTextProvider();
                providers.Register(typeof(ITextProvider), () => text);
            }
            text.Init(new CustomTable());
            return text;
        }

        [Fact]
        public void LocalizableText_ShowsTheTranslationOfItsKeyFromTheTextProvider()
        {
            TextProvider text = StartTextProvider();
            Assert.True(text.IsInitialized);
            Assert.Equal("en", text.CurrentLanguageCode);

            var msgText = new GameObject("MsgText");
            LocalizableText shown = msgText.AddComponent<LocalizableText>();
            try
            {
                shown.text = "SDK/Application/InitFail";
                Assert.Equal("SDK/Application/InitFail", shown.GetKey());
                Assert.Equal("The game could not start.", shown.text);

                // A key without a translation is shown as it is, and so is any key while the text
                // is not localizable.
                shown.text = "SDK/NoSuchText";
                Assert.Equal("SDK/NoSuchText", shown.text);
                shown.text = "SDK/Application/InitFail";
                shown.Localizable = false;
                Assert.Equal("SDK/Application/InitFail", shown.text);
            }
            finally
            {
                Object.Destroy(msgText);
            }
        }

        [Fact]
        public void CreatePopUp_OpensTheDialogFromItsPrefabAndShowsTheMessageKeyTranslated()
        {
            StartTextProvider();

            // Until the application has preloaded, the asset manager loads prefabs straight from
            // Resources; an application started by another test may have left a later status.
            ApplicationStatus status = ApplicationFrameworkCore.applicationStatus;
            ApplicationFrameworkCore.applicationStatus = ApplicationStatus.Unknown;
            DialogPopUpMediator popUp = null;
            try
            {
                // The placeholder prefab of the dialog carries the mediator; its UI prefab gets the
                // message field that the real prefab has.
                GameObject mediatorPrefab = PoolRoot.Assets.GetPopUpMediatorPrefabByID(UIManager.TypeToMediatorId<DialogPopUpMediator>());
                Assert.NotNull(mediatorPrefab);
                FieldInfo uiPrefabField = typeof(BaseMediator).GetField("Prefab", BindingFlags.NonPublic | BindingFlags.Instance);
                var uiPrefab = uiPrefabField.GetValue(mediatorPrefab.GetComponent<DialogPopUpMediator>()) as GameObject;
                Assert.NotNull(uiPrefab);
                if (uiPrefab.transform.Find("MsgText") == null)
                {
                    var msgText = new GameObject("MsgText");
                    msgText.AddComponent<LocalizableText>();
                    msgText.transform.SetParent(uiPrefab.transform, false);
                    msgText.SetActive(false);
                }

                popUp = PoolRoot.UI.CreatePopUp<DialogPopUpMediator>();
                Assert.True(popUp.Inited);
                Assert.True(PoolRoot.UI.IsModalPopUpActive());

                popUp.Message = "SDK/Application/InitFail";

                LocalizableText shown = popUp.UI.transform.Find("MsgText").GetComponent<LocalizableText>();
                Assert.True(shown.gameObject.activeSelf);
                Assert.Equal("SDK/Application/InitFail", shown.GetKey());
                Assert.Equal("The game could not start.", shown.text);
            }
            finally
            {
                if (popUp != null) popUp.Destroy();
                ApplicationFrameworkCore.applicationStatus = status;
            }
        }
    }
}
