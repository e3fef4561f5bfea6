/*
 * Drives the popup that consumes the cue sourceCueID into the owner's active cue. OnInit calls
 * SetGfx, which fills the delta sliders and texts with the projected stats. The consume button
 * hides both buttons, listens for CombineCuesCompletedEvent and queues a CombineCuesCmd. When that
 * event arrives, the "Show" animation starts. When ConsumeCuePopUpAnimHandler reports that the
 * animation is complete, each stat slider tweens to its delta value and the popup is destroyed
 * DelayAfterAnimFinish seconds later.
 */
using System;
using Drarorel.Multiplayer.Products;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.Commands.Platform;
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Multiplayer.Users;
using Drarorel.ClientSDK.Localization;
using System.Collections.Generic;
using Drarorel.ClientSDK.Core.Tweener;


public class ConsumeCuePopUpMediator : BaseMediator, IPopUpMediator
{
    Animator _anim;
    ConsumeCuePopUpAnimHandler _animHandler;
    GameObject ButtonBack;
    GameObject ButtonConsuming;

    Slider powerSlider, spinSlider, boostSlider, masterySlider;
    Slider powerSliderDelta, spinSliderDelta, boostSliderDelta, masterySliderDelta;

    public long sourceCueID;
    public int SliderUpgradeTime = 1500;
    /// <summary>
    /// Seconds, counted from the start of the slider tweens, before Delay destroys the popup.
    /// </summary>
    public float DelayAfterAnimFinish = 2.0f;

    protected override void OnInit()
    {
        base.OnInit();
        AttachButtonListener("ButtonCancel", Destroy);
        AttachButtonListener("ButtonConsume", HandleConsuming);

        _anim = UI.GetComponent<Animator>();
        _animHandler = UI.GetComponent<ConsumeCuePopUpAnimHandler>();
        _animHandler.OnAnimationComplete += HandleCompleteAnimation;

        // sourceCueID must be assigned before initialisation, because SetGfx looks the cue up in
        // the inventory here.
        SetGfx();

        ButtonBack = GetChildGameObject("ButtonCancel");
        ButtonConsuming = GetChildGameObject("ButtonConsume");
    }

    void SetGfx()
    {

        Cue originalCue = Pool.Model.Inv.GetCue(Pool.Model.Owner.ActiveCueID);
        Cue sourceCue = Pool.Model.Inv.GetCue(sourceCueID);

        GameObject panelCueActive = GetChildGameObject("PanelCueActive");
        GameObject panelCueConsumed = GetChildGameObject("PanelCueConsumed");

        Pool.Factory.Cues.SetCueView(panelCueActive, originalCue, CuesMediator.TextureRoration.Horisontal, CuesMediator.ViewScope.All);
        Pool.Factory.Cues.SetCueView(panelCueConsumed, sourceCue, CuesMediator.TextureRoration.Horisontal, CuesMediator.ViewScope.Gfx);

        // Each source stat is scaled by its star level; e.g. Speed 30 with StarLevel 2 gives
        // ceil(((30 + 10) / 10 / 2) * 2) = 4.
        var sourceCueSpeed = (short)Math.Ceiling(((sourceCue.Speed + 10) / 10f / sourceCue.StarLevel) * 2f );
        var sourceCueSpin = (short)Math.Ceiling(((sourceCue.Spin + 10) / 10f /  sourceCue.StarLevel) * 2f );
        var sourceCueBoost = (short)Math.Ceiling(((sourceCue.Boost + 10) / 10f / sourceCue.StarLevel) * 2f );
        // This is the bonus added to every stat: the source stats' sum divided by 3, shifted and
        // scaled as above, but divided by the active cue's StarLevel.
        var sourceCueLevel = (short)Math.Ceiling((((sourceCue.Boost + sourceCue.Spin + sourceCue.Speed) / 3 + 10) / 10f / originalCue.StarLevel) * 2f);

        // Consuming a cue with the active cue's ID doubles the bonus and shows the perfect-fit
        // label.
        if (originalCue.ID == sourceCue.ID)
        {
            sourceCueLevel = (short)(sourceCueLevel * 2);
            GetChildGameObject("TextPerfectFit").SetActive(true);
        }

        powerSlider = GetChildGameObject(panelCueActive, "SliderPower").GetComponent<Slider>();
        spinSlider = GetChildGameObject(panelCueActive, "SliderSpin").GetComponent<Slider>();
        boostSlider = GetChildGameObject(panelCueActive, "SliderScoreboost").GetComponent<Slider>();
        masterySlider = GetChildGameObject(panelCueActive, "SliderCueLevel").GetComponent<Slider>();

        powerSliderDelta = GetChildGameObject(panelCueActive, "SliderPowerDelta").GetComponent<Slider>();
        // Stats are on a 0-100 scale and sliders on 0-1, so Speed 40 with bonus 4 gives 0.44.
        powerSliderDelta.value = (originalCue.Speed + sourceCueLevel) / 100.0f;
        
        spinSliderDelta = GetChildGameObject(panelCueActive, "SliderSpinDelta").GetComponent<Slider>();
        spinSliderDelta.value = (originalCue.Spin + sourceCueLevel) / 100.0f;
        
        boostSliderDelta = GetChildGameObject(panelCueActive, "SliderScoreboostDelta").GetComponent<Slider>();
        boostSliderDelta.value = (originalCue.Boost + sourceCueLevel) / 100.0f;
        
        masterySliderDelta = GetChildGameObject(panelCueActive, "SliderCueLevelDelta").GetComponent<Slider>();
        float maxBoost = Pool.Defs.Cues.GetItemById(originalCue.ID).Boost;
        float maxExpBoost = Pool.Defs.Cues.GetItemById(originalCue.ID).BoostMax;

        // Mastery is the fraction of the way from the definition's Boost to its BoostMax. For
        // example, Boost 20 plus bonus 4 with limits 20 and 40 gives 4 / 20 = 0.2. If the two
        // limits are equal, the float division yields infinity or NaN.
        masterySliderDelta.value = ((originalCue.Boost + sourceCueLevel-maxBoost)/(maxExpBoost-maxBoost));

        var text = GetChildGameObject("TextPower").GetComponent<LocalizableText>();
        var tokenWithValues = new Dictionary<string,string>();

        // Token 0 is the current real value. Token 1 is the projected value, interpolated linearly
        // between Cue's minimum and maximum by the projected 0-100 stat.
        tokenWithValues["0"] = originalCue.RealSpeed.ToString("0.00");
        tokenWithValues["1"] = (Cue.cueSpeedMin + ((originalCue.Speed + sourceCueLevel) / 100.0f) * (Cue.cueSpeedMax-Cue.cueSpeedMin)).ToString("0.00");

        text.SetLocalTokenValues(tokenWithValues);

        text = GetChildGameObject("TextSpin").GetComponent<LocalizableText>();
        tokenWithValues = new Dictionary<string, string>();

        tokenWithValues["0"] = originalCue.RealSpin.ToString("0.00");
        tokenWithValues["1"] = (Cue.cueSpinMin + ((originalCue.Spin + sourceCueLevel) / 100.0f) * (Cue.cueSpinMax - Cue.cueSpinMin)).ToString("0.00");

        text.SetLocalTokenValues(tokenWithValues);

        text = GetChildGameObject("TextScoreboost").GetComponent<LocalizableText>();
        tokenWithValues = new Dictionary<string, string>();

        tokenWithValues["0"] = originalCue.RealBoost.ToString("0.00");
        tokenWithValues["1"] = (Cue.cueBoostMin + ((originalCue.Boost + sourceCueLevel) / 100.0f) * (Cue.cueBoostMax - Cue.cueBoostMin)).ToString("0.00");

        text.SetLocalTokenValues(tokenWithValues);

    }

    void HandleCompleteAnimation()
    {
        // update slider animaci
        TweenerHelper.CustomUpdate(this.gameObject, f =>
        {
            powerSlider.value = f / 100;
        }
        , powerSlider.value * 100, powerSliderDelta.value * 100, SliderUpgradeTime);

        TweenerHelper.CustomUpdate(this.gameObject, f =>
        {
            spinSlider.value = f / 100;
        }
        , spinSlider.value * 100, spinSliderDelta.value * 100, SliderUpgradeTime);

        TweenerHelper.CustomUpdate(this.gameObject, f =>
        {
            boostSlider.value = f / 100;
        }
        , boostSlider.value * 100, boostSliderDelta.value * 100, SliderUpgradeTime);

        // The mastery sound started here is stopped by the completion callback of the mastery
        // tween below.
        Pool.Sfx.PlaySoundOnCam(SfxType.MenuAndSystem.CueMasteryUpdate, 1f, true, 0f, 0f);

        TweenerHelper.CustomUpdate(this.gameObject, f =>
        {
            masterySlider.value = f / 100;
        }
        , masterySlider.value * 100, masterySliderDelta.value * 100, SliderUpgradeTime, o => Pool.Sfx.StopSound(SfxType.MenuAndSystem.CueMasteryUpdate, 0f));

        // Delay starts together with the tweens, so the wait counts from their start, not their
        // end.
        StartCoroutine(Delay());
    }

    IEnumerator Delay()
    {
        yield return new WaitForSeconds(DelayAfterAnimFinish);
        Destroy();
    }

    /// <summary>
    /// Removes the combine listener in case the popup is destroyed while a combine is still
    /// pending.
    /// </summary>
    protected override void DoDestroy()
    {
        Pool.Observer.RemoveListener<CombineCuesCompletedEvent>(HandleCueCombineCompleted);
        _animHandler.OnAnimationComplete -= Destroy;
        base.DoDestroy();
    }

    void HandleConsuming()
    {
        // Hiding both buttons blocks a second consume or a cancel while the command is
        // outstanding.
        ButtonBack.SetActive(false);
        ButtonConsuming.SetActive(false);

        Pool.Observer.AddListener<CombineCuesCompletedEvent>(HandleCueCombineCompleted);
        Pool.CmdQueue.Add(new CombineCuesCmd(sourceCueID));
    }

    void HandleCueCombineCompleted(CombineCuesCompletedEvent e)
    {
        // The listener is removed on the first completion, so any later CombineCuesCompletedEvent
        // is ignored here.
        Pool.Observer.RemoveListener<CombineCuesCompletedEvent>(HandleCueCombineCompleted);
        _anim.SetTrigger("Show");
        Pool.Sfx.PlaySoundOnCam(SfxType.MenuAndSystem.CueCombined, 1f, false, 0f, 0f);
    }
}
