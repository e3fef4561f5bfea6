/*
 * Runs a level-up pop-up. The caller sets the previous and next level and any cash, coins and cue
 * reward through the properties, then calls Show, which fills the texts, hides empty reward slots
 * and fires the "Show" animation trigger. Pressing the reward button starts a one-time chain:
 * coins fly to the top bar, then cash, then a cue pop-up opens over a loading screen if a cue was
 * won. The pop-up destroys itself when that chain, or the cue pop-up, ends. Texts and slot
 * transforms are found by child name in OnInit, so Show and the claim chain need OnInit to have
 * run first.
 */
using Assets.Scripts.Pool;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Products;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPopUpMediator : BaseMediator, IPopUpMediator
{
// <set by inspector>
    [SerializeField]
    private float MaxParticleTime = 2f;
    [SerializeField]
    private float ValueOfMaxParticleTime = 100f;
// </set by inspector>
    private Animator _showingPopUpAnimator;
    private Text _oldLevelText;
    private Text _newLevelText;
    private Text _cashAmountText;
    private Text _coinsAmountText;
    private TopBarMediator _topBar;
    private RectTransform _cashTransform;
    private RectTransform _coinsTransform;
    private RectTransform _cueTransform;

    /// <summary>
    /// Set by OnClaimReward so that later presses of the reward button do not start the transfer
    /// chain again.
    /// </summary>
    private bool _rewardClaimed;
    private long _cashReceived;
    private long _coinsReceived;
    private Cue _cueReceived;
    private int _prevLevel;
    private int _nextLevel;

    public int PrevLevel { get { return _prevLevel; } set { _prevLevel = value; } }
    public int NextLevel { get { return _nextLevel; } set { _nextLevel = value; } }

    public Cue CueReceived { get { return _cueReceived; } set { _cueReceived = value; } }
    public long CoinsReceived { get { return _coinsReceived; } set { _coinsReceived = value; } }
    public long CashReceived { get { return _cashReceived; } set { _cashReceived = value; } }


    protected override void OnInit()
    {
        _showingPopUpAnimator = this.GetComponentFromChildWithName<Animator>("LevelUpAnim");
        _oldLevelText = this.GetComponentFromChildWithName<Text>("TextLevel", "ImageXPStarOld");
        _newLevelText = this.GetComponentFromChildWithName<Text>("TextLevel", "ImageXPStarNew");

        _cashAmountText = this.GetComponentFromChildWithName<Text>("TextAmount", "SlotCash");
        _coinsAmountText = this.GetComponentFromChildWithName<Text>("TextAmount", "SlotCoins");
        _cashTransform = this.GetComponentFromChildWithName<RectTransform>("SlotCash");
        _coinsTransform = this.GetComponentFromChildWithName<RectTransform>("SlotCoins");
        _cueTransform = this.GetComponentFromChildWithName<RectTransform>("SlotCue");
        _topBar = Pool.UI.GetInstance<TopBarMediator>(false);
        base.OnInit();
    }

    public void Show()
    {
        // A zero amount hides the whole slot instead of showing 0. Any other value, negative
        // included, is written as it is.
        if (_cashReceived == 0)
        {
            _cashTransform.gameObject.SetActive(false);
        }
        else
        {
            _cashAmountText.text = _cashReceived.ToString();
        }

        if (_coinsReceived == 0)
        {
            _coinsTransform.gameObject.SetActive(false);
        }
        else
        {
            _coinsAmountText.text = _coinsReceived.ToString();
        }

        if (_cueReceived == null)
        {
            _cueTransform.gameObject.SetActive(false);
        }
        else
        {
            Pool.Factory.Cues.SetCueRewardLogo(this._cueTransform.gameObject, _cueReceived.StarLevel);
        }

        _oldLevelText.text = _prevLevel.ToString();
        _newLevelText.text = _nextLevel.ToString();
        _showingPopUpAnimator.SetTrigger("Show");

        Pool.Sfx.PlaySoundOnCam(SfxType.MenuAndSystem.NewXpLevelReached);
    }

    private void SetCoinsText(float value)
    {
        // The slot text counts down as the transfer reports progress. With 50 coins and a callback
        // value of 20.4, the slot shows Round(29.6) = 30.
        var dispVal = (long)System.Math.Round(_coinsReceived - value);
        _coinsAmountText.text = dispVal.ToString();
    }

    /// <summary>
    /// Second step of the claim chain. It runs when the coin transfer ends, or at once when there
    /// are no positive coins, and starts the cash transfer the same way or skips straight to the
    /// last step.
    /// </summary>
    private void HandleCoinsAnimationComplete()
    {
        //Set totals in top bar after coins anim
        if (_cashReceived > 0)
        {
            // Dividing by the float field keeps small rewards short. With the defaults, 50 cash
            // gives 50 / 100 * 2 = 1 second, while 300 cash would give 6 and is capped to 2.
            var cashMaxTime = System.Math.Min(MaxParticleTime, (_cashReceived / ValueOfMaxParticleTime) * MaxParticleTime);
            _topBar.TransferCurrency(CurrencyType.Cash, _cashReceived, cashMaxTime, _cashTransform.transform.position, SetCashText, HandleCashAnimationComplete);
        }
        else
        {
            HandleCashAnimationComplete();
        }
    }

    private void SetCashText(float value)
    {
        var dispVal = (long)System.Math.Round(_cashReceived - value);
        _cashAmountText.text = dispVal.ToString();
    }
    /// <summary>
    /// Last step of the chain. With a cue won, a loading screen and the cue pop-up are opened with
    /// cue management turned off, and this pop-up is destroyed only when the cue pop-up reports it
    /// closed. Otherwise it is destroyed at once.
    /// </summary>
    private void HandleCashAnimationComplete()
    {
        if (_cueReceived != null)
        {
            Pool.UI.ShowPopUp<LoadingScreenPopUpMediator>();
            var cueWon = Pool.UI.ShowPopUp<CueReceivedPopUpMediator>();
            cueWon.SetWonCue(_cueReceived);
            cueWon.AllowedManageCues(false);
            cueWon.OnClosed += HandleCueReceivedMediatorClosed;
        }
        else
        {
            Destroy();
        }
    }

    private void HandleCueReceivedMediatorClosed()
    {
        Destroy();
    }

    protected void OnClaimReward()
    {
        if (!_rewardClaimed)
        {
            if (_coinsReceived > 0)
            {
                var maxTime = System.Math.Min(MaxParticleTime, (_coinsReceived / ValueOfMaxParticleTime) * MaxParticleTime);
                _topBar.TransferCurrency(CurrencyType.Credits, _coinsReceived, maxTime, _coinsTransform.transform.position, SetCoinsText, HandleCoinsAnimationComplete);
            }
            else
            {
                HandleCoinsAnimationComplete();
            }
            _rewardClaimed = true;
        }
    }

    protected override void SetListeners()
    {
        OnClickHandlers.Add("ButtonReward", OnClaimReward);
        base.SetListeners();
    }
}
