/*
 * Shows the cues a player has just unlocked as a list of shop panels, sorted by "buy" price, and
 * blocks their buy buttons while a purchase is in progress. OnInit subscribes to the unlocked-cues
 * and transaction-state events and wires the back button. The first unlocked-cues event builds
 * every panel and then unsubscribes. Each panel's buy button fires a product-buy event with its
 * cue and the button's position. The transaction listener stays active until DoDestroy, and it
 * toggles every button collected in panelButtons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.View.Cue;
using Assets.Scripts.Pool.View.PopUps.CollectionsPopUp;
using Drarorel.Multiplayer.Content;
using Drarorel.Multiplayer.Products;
using Drarorel.SDK.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.BenefitsPopUp {
    class UnlockCuesPopUpMediator : ProductsMediator {
        [SerializeField]
        private GameObject CuePanelPrefab;

        protected GameObject panelsParent;
        private List<Button> panelButtons;

        /// <summary>
        /// Orders cues by their price under the "buy" key, as the base ProductPriceComparator
        /// defines it.
        /// </summary>
        private int ShopCuesComparator(Drarorel.Multiplayer.Products.Cue cueA, Drarorel.Multiplayer.Products.Cue cueB) { return ProductPriceComparator(cueA, cueB, "buy"); }

        protected override void OnInit() {
            
            base.OnInit();

            Pool.Observer.AddListener<UnlockedCuesEvent>(HandleData);
            Pool.Observer.AddListener<TransactionStateChangeEvent>(HandleTransactionStateChange);

            panelsParent = GetChildGameObject("ContentParent");
            panelButtons = new List<Button>();

            AttachButtonListener("BackButton", () => Pool.Observer.FireEvent(new BackButtonPressedEvent()));
        }

        private void HandleData(UnlockedCuesEvent e) {
            // Unsubscribes before building, so a later unlocked-cues event cannot add a second set
            // of panels.
            Pool.Observer.RemoveListener<UnlockedCuesEvent>(HandleData);

            // Sorts a copy, which leaves the event's own collection unchanged.
            var normalCues = e.NewCues.ToList();
            normalCues.Sort(ShopCuesComparator);

            foreach (var cue in normalCues) {
                GameObject panel;
                {
                    panel = InstantiateChild(CuePanelPrefab, panelsParent.transform);
                    panel.SetActive(true);
                    var button = GetChildGameObject(panel, "ButtonBuy").GetComponent<Button>();
                    // Kept so HandleTransactionStateChange can reach every buy button later.
                    panelButtons.Add(button);
                    // Only the id goes into the click lambda, so the cue is looked up again from
                    // the definitions when the button is clicked.
                    short cueId = cue.ID;
                    AttachButtonListener(button.gameObject, () => BuyButtonClicked(button, cueId));
                }

                UpdateCuePanel(panel, cue);
            }
        }

        private void BuyButtonClicked(Button button, short cueId) {
            Drarorel.Multiplayer.Products.Cue cue = Pool.Defs.Cues.GetItemById(cueId);
                
            Pool.Observer.FireEvent(new ProductBuyButtonPressedEvent(cue.Name, cue, button.transform.position));    
        }

        protected void UpdateCuePanel(GameObject panel, Drarorel.Multiplayer.Products.Cue c) {
            panel.GetComponent<CuePanelView>().SetCue(c, CuePanelView.CuePanelType.Shop);
        }

        protected override void DoDestroy() {
            base.DoDestroy();
            Pool.Observer.RemoveListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
        }

        private void HandleTransactionStateChange(TransactionStateChangeEvent e) {
            foreach (var button in panelButtons) {
                // Buttons are disabled only while the state is Started. Any other state turns them
                // back on.
                button.interactable = e.state != TransactionStateChangeEvent.State.Started;
            }
        }
    }
}
