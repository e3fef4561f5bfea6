/*
 * Drives the free-coin button, which shows either a countdown to the next income or a "full" state
 * with the next amount. Init must run first: it caches child components, applies the current model
 * state, subscribes to state-update and coins-collected events, and registers UpdateTime to run
 * every 15th frame. DoDestroy undoes those four registrations. The flags viewStateFull and update,
 * together with the latest freeCoinsState, decide whether UpdateTime may redraw the slider and
 * time text. A click withdraws income when the view is full, and otherwise opens an info bubble
 * with the remaining time.
 */
namespace Assets.Scripts.Pool.View.FreeCoin
{
    using Drarorel.ClientSDK.Core.Tweener;
    using Drarorel.ClientSDK.Localization;
    using Controller;
    using Defs;
    using Events;
    using Events.FreeCoin;
    using Model;
    using UnityEngine;
    using UnityEngine.UI;
    using Utils;
    using Utils.Time;

    public class AttractivityButton : MonoBehaviorDrarorel
    {
        /// <summary>
        /// Given in seconds and converted to milliseconds for the tween, so 2.5 becomes 2500.
        /// </summary>
        [SerializeField]
        private float WithdrawAnimDuration = 2.5f;

        private LocalizableText textNextVisitor;
        private LocalizableText textFull;
        private LocalizableText textEmptyInfo;
        private LocalizableText textFullInfo;
        private Text textTime;
        private Slider sliderTime;
        private GameObject msgGo;
        private Animator msgAnim;
        private Transform iconTransform;
        private Vector3 startPos;
        private bool viewStateFull;
        /// <summary>
        /// Starts at the default None, so the first SetAttractivityIcon call always swaps the icon
        /// graphics.
        /// </summary>
        private AttractivityLevel attIconLevel;
        private TimeStampedFreeCoinsState freeCoinsState;
        /// <summary>
        /// Cleared while the collect animation runs so UpdateTime does not overwrite the slider
        /// being tweened.
        /// </summary>
        private bool update = true;

        public void Init()
        {
            textNextVisitor = this.transform.Find("TextNextVisitor").GetComponent<LocalizableText>();
            textFull = this.transform.Find("TextFull/TextFullButton").GetComponent<LocalizableText>();
            textTime = this.transform.Find("TextTime").GetComponent<Text>();
            sliderTime = this.transform.Find("SliderTime").GetComponent<Slider>();

            msgGo = this.transform.Find("BubbleInfoCoins").gameObject;
            textEmptyInfo = msgGo.transform.Find("TextInfoCoinsEmpty1").GetComponent<LocalizableText>();
            textFullInfo = msgGo.transform.Find("TextInfoCoinsFull1").GetComponent<LocalizableText>();
            msgAnim = msgGo.GetComponent<Animator>();

            iconTransform = this.transform.Find("IconAttractivity");
            // Saved so SetVisible can put the button back after moving it off-screen.
            startPos = transform.position;

            GetComponent<Button>().onClick.AddListener(HandleClick);

            // Applied before subscribing so the view matches the model right away; a null state
            // deactivates the whole button.
            UpdateState(Pool.Model.FreeCoinsState);
            Pool.Observer.AddListener<FreeCoinsStateUpdateEvent>(HandleFreeCoinsChange);
            Pool.Observer.AddListener<CoinsCollectedEvent>(HandleFreeCoinsCollected);

            // Throttles the countdown redraw to every 15th frame instead of every frame.
            Pool.Controller.FrameUpdateController.EveryNthFrame(15, UpdateTime);
        }

        public void DoDestroy()
        {
            GetComponent<Button>().onClick.RemoveListener(HandleClick);
            Pool.Observer.RemoveListener<FreeCoinsStateUpdateEvent>(HandleFreeCoinsChange);
            Pool.Observer.RemoveListener<CoinsCollectedEvent>(HandleFreeCoinsCollected);
            Pool.Controller.FrameUpdateController.RemoveFrameAction(UpdateTime);
        }

        #region Events

        private void HandleFreeCoinsChange(FreeCoinsStateUpdateEvent e)
        {
            UpdateState(e.State);
        }

        private void HandleFreeCoinsCollected(CoinsCollectedEvent e)
        {
            update = false;
            // Drains the slider from 1 to 0 over WithdrawAnimDuration; only when the tween
            // completes does the view switch to not-full, re-enable UpdateTime and show the bubble
            // with the full-info text.
            TweenerHelper.CustomUpdate(this.gameObject, f => { sliderTime.value = f; }, 1.0f, 0.0f,
                (int) (WithdrawAnimDuration*1000), o =>
                {
                    viewStateFull = false;
                    update = true;
                    textEmptyInfo.gameObject.SetActive(false);
                    textFullInfo.gameObject.SetActive(true);
                    msgAnim.SetTrigger("Show");
                }, Easing.Linear);
            // Runs immediately, before the tween ends: the time text is shown with a zero-second
            // timestamp while the slider drains.
            textTime.gameObject.SetActive(true);
            textTime.text = TimeUtil.GetTimeStamp(0, false, false);
            textNextVisitor.gameObject.SetActive(true);
        }

        #endregion Events

        #region Logic

        private void HandleClick()
        {
            // Hides every bubble child except those named "Image", so only the info text picked
            // below stays visible.
            ResetMsgGo();
            if (viewStateFull)
            {
                WithdrawIncome();
            }
            else
            {
                textFullInfo.gameObject.SetActive(false);
                textEmptyInfo.gameObject.SetActive(true);
                // Fills token "0" with the formatted time left until the next income.
                textEmptyInfo.SetLocalTokenValue("0",
                    TimeUtil.GetTimeStamp(freeCoinsState.GetSecondsToNextIncome(), false, false));

                msgAnim.SetTrigger("Show");
            }
        }

        private void WithdrawIncome()
        {
            Pool.Observer.FireEvent(new CoinsWithdrawPressedEvent());
        }

        private enum AttractivityLevel
        {
            None,
            Empty,
            Filling,
            Full
        }

        private void UpdateTime()
        {
            if (!viewStateFull && update && freeCoinsState != null)
            {
                // Elapsed part of the recharge; e.g. recharge 600 s with 150 s left gives 450, so
                // the slider shows 450/600 = 0.75. The clamp keeps the value in 0..1 if the
                // remaining time is negative or larger than the recharge time.
                float duration = Pool.Defs.Settings.FreeCoinRechargeSeconds - freeCoinsState.GetSecondsToNextIncome();
                sliderTime.value = Scripts.Utils.MathUtils.Clamp(duration / Pool.Defs.Settings.FreeCoinRechargeSeconds, 0, 1);

                textTime.text = TimeUtil.GetTimeStamp(freeCoinsState.GetSecondsToNextIncome(), false, false);
            }
        }

        public void SetVisible(bool value)
        {
            // Hides by moving the button far off-screen to (10000, 10000) rather than deactivating
            // it; true restores the position saved in Init.
            transform.position = value ? startPos : new Vector3(10000, 10000);
        }

        #endregion Logic

        #region View

        private void UpdateState(TimeStampedFreeCoinsState state)
        {
            // A null state hides the button and keeps the previously stored freeCoinsState.
            gameObject.SetActive(state != null);
            if (state == null) return;

            freeCoinsState = state;

            if (state.IsFull)
            {
                SetViewStateFull(true);
                SetAttractivityIcon(AttractivityLevel.Full);
            }
            else
            {
                SetViewStateFull(false);
                SetAttractivityIcon(AttractivityLevel.Empty);
            }

            textNextVisitor.SetLocalTokenValue("amount", state.NextAmount.ToString());
            textFull.SetLocalTokenValue("amount", state.NextAmount.ToString());
        }

        private void SetAttractivityIcon(AttractivityLevel level)
        {
            // Skips re-toggling the child icons when the level has not changed.
            if (attIconLevel != level)
            {
                switch (level)
                {
                    case AttractivityLevel.Empty:
                        SetAttIconGfx("IconAttractivityEmpty");
                        break;
                    case AttractivityLevel.Filling:
                        SetAttIconGfx("IconAttractivityFilled");
                        break;
                    case AttractivityLevel.Full:
                        SetAttIconGfx("IconAttractivityFull");
                        break;
                }
                attIconLevel = level;
            } 
        }

        private void SetAttIconGfx(string iconName)
        {
            for (int i = 0; i < iconTransform.childCount; i++)
            {
                iconTransform.GetChild(i).gameObject.SetActive(false);
            }
            // Hides every icon child first, then shows only the one named iconName.
            iconTransform.Find(iconName).gameObject.SetActive(true);
        }

        private void SetViewStateFull(bool isFull)
        {
            viewStateFull = isFull;

            textTime.gameObject.SetActive(!isFull);
            // Toggles the parent "TextFull" object, whereas the cached textFull field points at
            // its child "TextFull/TextFullButton".
            transform.Find("TextNextVisitor").gameObject.SetActive(!isFull);
            transform.Find("TextFull").gameObject.SetActive(isFull);

            // Snaps the slider to 1 when full and to 0 otherwise; UpdateTime then refines it while
            // not full.
            sliderTime.value = isFull ? 1.0f : 0.0f;
        }

        private void ResetMsgGo()
        {
            for (int i = 0; i < msgGo.transform.childCount; i++)
            {
                Transform child = msgGo.transform.GetChild(i);
                if (child.name != "Image")
                {
                    child.gameObject.SetActive(false);
                }
            }
        }

        #endregion View
    }
}
