/*
 * Fills one cue card in the UI: its name, 3D cue model and stat sliders, plus, depending on the
 * panel type, the shop price, the equipped and repair controls, or the damage backgrounds. SetCue
 * is the entry point and chooses which helpers run for each CuePanelType. The model is swapped
 * through CueReplacer and sized by a MeshUiFitter, whose fitting runs only when FitCueToPanel is
 * called. Prices and the equipped cue come from the shared Pool definitions and the owner model.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Client.Definitions;
using Drarorel.Multiplayer.Games;

namespace Assets.Scripts.Pool.View.Cue {
    using Cue = Drarorel.Multiplayer.Products.Cue;

    public class CuePanelView : Assets.Scripts.Common.View.Mediators.View {

        [SerializeField]
        private GameObject HighLight;
        [SerializeField]
        private GameObject LockedGroup;
        [SerializeField]
        private GameObject UnLockedGroup;
        [SerializeField]
        private GameObject UnLockedPriceSCGroup;
        [SerializeField]
        private GameObject UnLockedPriceHCGroup;
        [SerializeField]
        private GameObject EquippedGroup;
        [SerializeField]
        private GameObject BoughtGroup;
        [SerializeField]
        private GameObject RepairedGroup;
        [SerializeField]
        private GameObject RepairGroup;
        [SerializeField]
        private Text RepairPriceText;
        [SerializeField]
        private Button RepairButton;
        [SerializeField]
        private Text UnLockedPriceSCText;
        [SerializeField]
        private Text UnLockedPriceHCText;
        [SerializeField]
        private Text CueNameText;
        [SerializeField]
        private Text UnlockLevelText;

        [SerializeField]
        private Slider SpeedSlider;
        [SerializeField]
        private Slider SpeedFullSlider;
        [SerializeField]
        private Slider AimSlider;
        [SerializeField]
        private Slider AimFullSlider;
        [SerializeField]
        private Slider ScoreboostSlider;
        [SerializeField]
        private Slider ScoreboostFullSlider;
        [SerializeField]
        private Slider SpinSlider;
        [SerializeField]
        private Slider SpinFullSlider;

        [SerializeField]
        private GameObject CueObject;
        [SerializeField]
        private RectTransform CueFitTransform;

        /// <summary>
        /// At most one of these is active at a time, picked by SetDamageBackgrounds.
        /// </summary>
        [SerializeField]
        private GameObject[] DamageBackgrounds;
        [SerializeField]
        public Animator RepairAnimator;

        public void SetCue(Cue cue, CuePanelType panelType) {

            // Each panel type runs its own subset of helpers: only MyCues and AfterMatch show
            // damage, AfterMatch and Repair leave the name text untouched, and AfterMatch keeps
            // the current model.
            switch (panelType) {

                case CuePanelType.MyCues:
                    this.CueNameText.text = @cue.Name;
                    this.SetCueViewGfx(cue);
                    this.SetMyCueUI(cue);
                    this.SetCueStats(cue);
                    this.SetDamageBackgrounds(cue);
                    break;

                case CuePanelType.Shop:
                    this.CueNameText.text = @cue.Name;
                    this.SetCueViewGfx(cue);
                    this.SetShopUI(cue);
                    this.SetCueStats(cue);
                    break;

                case CuePanelType.Case:
                    this.CueNameText.text = @cue.Name;
                    this.SetCueViewGfx(cue);
                    this.SetCueStats(cue);
                    break;

                case CuePanelType.AfterMatch:
                    this.SetAftermatchUI(cue);
                    this.SetCueStats(cue);
                    this.SetDamageBackgrounds(cue);
                    break;

                case CuePanelType.Repair:
                    this.SetCueViewGfx(cue);
                    this.SetCueStats(cue);
                    break;
            }

        }

        private void SetCueViewGfx(Cue cue) {
            // Replace returns a new object and destroys the old one, so the field must take the
            // returned reference.
            this.CueObject = CueReplacer.Replace(this.CueObject, cue, CueReplacer.CueRenderType.Ui);
            if (this.CueObject != null) {
                var meshRenderer = this.CueObject.GetComponent<MeshRenderer>();
                var fitter = this.CueObject.GetComponent<MeshUiFitter>();
                // добавляем фиттер если в префабе его нет.
                if (fitter == null) {
                    fitter = this.CueObject.AddComponent<MeshUiFitter>();
                }
                // Points the fitter at the panel rect and the cue mesh; no fitting happens until
                // FitCueToPanel runs.
                fitter.parentRectTransform = this.CueFitTransform;
                fitter.mesh = meshRenderer;
            }
        }

        /// <summary>
        /// Sizes the current model to CueFitTransform, and does nothing if there is no model or no
        /// fitter.
        /// </summary>
        public void FitCueToPanel() {
            if (this.CueObject != null) {
                var fitter = this.CueObject.GetComponent<MeshUiFitter>();
                if (fitter != null) {
                    fitter.FitToParentRect();
                }
            }
        }

        private void SetCueStats(Cue cue) {
            // Each stat uses two sliders: one gets the cue's base value and the "Full" one gets
            // its current value.
            SpeedSlider.value = (float)cue.Speed;
            SpeedFullSlider.value = (float)cue.CurrentSpeed;
            SpinSlider.value = (float)cue.Spin;
            SpinFullSlider.value = (float)cue.CurrentSpin;
            ScoreboostSlider.value = (float)cue.XpBoost;
            ScoreboostFullSlider.value = (float)cue.CurrentXpBoost;
            AimSlider.value = (float)cue.Aim;
            AimFullSlider.value = (float)cue.CurrentAim;
        }

        private void SetShopUI(Cue cue) {
            this.HighLight.SetActive(false);
            this.EquippedGroup.SetActive(false);
            this.BoughtGroup.SetActive(false);

            // Locked cues show the locked group. Unlocked cues show one price group, soft or hard,
            // depending on the currency of the buy price.
            this.LockedGroup.SetActive(cue.IsLocked());
            this.UnLockedGroup.SetActive(!cue.IsLocked());

            // The price is looked up in the cue definitions by ID under the "buy" key and
            // formatted with digit grouping; both price texts get the same string because only one
            // of the groups is visible.
            GameProductPrice price = Pool.Defs.Cues.GetItemById(cue.ID).GetPrice("buy");
            var priceString = price.Value.Amount.ToString("n", FormatingUtils.GroupFormatInfo());
            this.UnLockedPriceSCGroup.SetActive(!cue.IsLocked() && price.Value.Currency == CurrencyType.Soft);
            this.UnLockedPriceHCGroup.SetActive(!cue.IsLocked() && price.Value.Currency == CurrencyType.Hard);
            this.UnLockedPriceSCText.text = priceString;
            this.UnLockedPriceHCText.text = priceString;

            UnlockLevelText.GetComponent<Text>().text = cue.Level.ToString();
        }

        private void SetMyCueUI(Cue cue) {
            // The cue counts as equipped when its user product ID matches the owner's active cue
            // ID, and only then are the repair controls updated.
            bool isEquipped = cue.UserProductID == Pool.Model.Owner.ActiveCueID;
            this.HighLight.SetActive(isEquipped);
            this.BoughtGroup.SetActive(!isEquipped);
            this.EquippedGroup.SetActive(isEquipped);
            if (isEquipped) {
                int price = cue.GetRechargePrice();
                // A positive recharge price shows the repair button, price and group; a price of
                // zero or less shows the repaired group instead.
                bool damageChargeNotEmptyAndButtonVisible = price > 0;
                this.RepairButton.gameObject.SetActive(damageChargeNotEmptyAndButtonVisible);
				this.RepairPriceText.gameObject.SetActive(damageChargeNotEmptyAndButtonVisible);
                this.RepairGroup.SetActive(damageChargeNotEmptyAndButtonVisible);
                this.RepairedGroup.SetActive(!damageChargeNotEmptyAndButtonVisible);
                if (price > 0) {
                    this.RepairPriceText.GetComponentInChildren<Text>().text = price.ToString();
                }
            }
        }

        private void SetAftermatchUI(Cue cue) {
            // Only the price text changes here, and only for a positive price; otherwise it keeps
            // its previous value.
            int price = cue.GetRechargePrice();
            if (price > 0) {
                this.RepairPriceText.GetComponentInChildren<Text>().text = price.ToString();
            }
        }

        private void SetDamageBackgrounds(Cue cue) {
            // Maps damage to a 1-based background index: damage 0.3 with 4 backgrounds gives
            // ceil(1.2) = 2, so element 1 is shown, while damage 0 gives 0 and hides them all.
            int i = (int)Math.Ceiling(cue.GetDamageAmount() * this.DamageBackgrounds.Length);
            for (int j = 0; j < this.DamageBackgrounds.Length; j++) {
                DamageBackgrounds[j].SetActive(i - 1 == j);
            }
        }

        public enum CuePanelType {
            MyCues,
            Shop,
            Case,
            AfterMatch,
            Repair
        }

        /// <summary>
        /// Returns the world position of the repair price text.
        /// </summary>
        public Vector3 GetRepairPaymentTarget() {
            return RepairPriceText.transform.position;
        }
    }
}
