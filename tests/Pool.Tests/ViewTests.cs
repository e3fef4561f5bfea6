using System.Linq;
using Drarorel.ClientSDK.Localization;
using UnityEngine;
using Xunit;
using PoolRoot = Assets.Scripts.Pool.Pool;

namespace Pool.Tests
{
    /// <summary>
    /// The view side in the running game: a popup opened through the UI manager from its prefab
    /// description, with its texts taken from the text provider and the language files in Resources/Localization.
    /// </summary>
    [Collection("Game"), Trait("Program", "Game")]
    public class ViewTests
    {
        readonly GameFixture game;

        public ViewTests(GameFixture game) { this.game = game; }

        [Fact]
        public void CreatePopUp_OpensTheDialogFromItsPrefabAndShowsTheMessageKeyTranslated()
        {
            // The running game's text provider is up once the start has ended.
            game.WaitForStart();

            DialogPopUpMediator popUp = PoolRoot.UI.CreatePopUp<DialogPopUpMediator>();
            try
            {
                Assert.True(popUp.Inited);
                Assert.True(PoolRoot.UI.IsModalPopUpActive());
                Transform msg = popUp.UI.transform.Find("MsgText");
                Assert.False(msg.gameObject.activeSelf);

                popUp.Message = "SDK/Application/InitFail";

                LocalizableText shown = msg.GetComponent<LocalizableText>();
                Assert.True(shown.gameObject.activeSelf);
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
                popUp.Destroy();
            }
            Assert.True(game.RunUntil(() => !PoolRoot.UI.IsModalPopUpActive(), 5));
        }

        [Fact]
        public void TopBar_OwnerLoggedInWithoutACountry_KeepsTheCountryAndShowsTheOwnersValues()
        {
            game.ToClub();
            TopBarMediator bar = UnityEngine.Object.FindObjectOfType<TopBarMediator>();
            UnityEngine.UI.Text country = bar.UI.GetComponentsInChildren<UnityEngine.UI.Text>(true).Single(t => t.name == "TextCountry");
            string shown = country.text;
            bar.Coins = PoolRoot.Model.Owner.Coins + 1;

            PoolRoot.Observer.FireEvent(new OwnerLoggedInEvent(null, null, PoolRoot.Model.Owner.Nick, null));

            Assert.Equal(PoolRoot.Model.Owner.Coins, bar.Coins);
            Assert.Equal(shown, country.text);
        }

        [Fact]
        public void TopBar_WithDisabledButtonsAndThePortraitShown_LeavesThePortraitButtonUnclickable()
        {
            game.ToClub();
            TopBarMediator bar = UnityEngine.Object.FindObjectOfType<TopBarMediator>();
            UnityEngine.UI.Button portrait = bar.UI.GetComponentsInChildren<UnityEngine.UI.Button>(true).Single(b => b.name == "ButtonPortrait");
            try
            {
                bar.SetAppearance(TopBarMediator.Appearance.DisabledButtons, true);

                Assert.False(portrait.interactable);
            }
            finally
            {
                // The club's own appearance.
                bar.SetAppearance(TopBarMediator.Appearance.Default, true);
            }
            Assert.True(portrait.interactable);
        }
    }
}
