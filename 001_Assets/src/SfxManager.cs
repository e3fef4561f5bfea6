/*
 * Plays game sound effects through a fixed pool of AudioSources taken from this object's children,
 * and turns match events and UI open and close notifications into those plays. Start fills the
 * pool, builds the SfxType groups and the UI-to-sound maps, then subscribes the handlers, so the
 * public methods only work after Start has run. Each play takes a source from the queue and
 * records it in playingEffects with a PlayedEffect countdown. Update returns a finished non-looped
 * source to the queue, and StopSound does the same on request. The sound setting is read on each
 * play and on SettingsChangedEvent, which stops or restarts every tracked source.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.View;
using Assets.Scripts.Pool.View.PopUps.BenefitsPopUp;
using Assets.Scripts.Pool.View.PopUps.CollectionsPopUp;
using Assets.Scripts.Pool.View.PopUps.CurrencyShopPopUp;
using Assets.Scripts.Pool.View.PopUps.ProfilePopUp;
using Assets.Scripts.Utils;
using Drarorel.ClientSDK.Core.Tweener;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Rules;
using UnityEngine;

public class SfxManager : MonoBehaviorDrarorel
{
    /// <summary>
    /// Default cap on simultaneous plays that share one effect Id, used when PlaySoundOnCam
    /// receives a concurrentPlays of 0.
    /// </summary>
    private const int maximalConcurrentPlays = 4;

    //how many effects can be played simultaneous
    private const int maximalAudioSources = 8;

    //how many sources are on camera
    private Queue<AudioSource> audioSourcesPool;

    //this is where we keep track of which effects are playing
    private List<KeyValuePair<PlayedEffect, AudioSource>> playingEffects;
    /// <summary>
    /// Maps the Type reported by Pool.UI.Opened to the sound played for it; types without an entry
    /// play nothing.
    /// </summary>
    private Dictionary<Type, SoundEffect> openingEffects;
    /// <summary>
    /// Same kind of lookup for Pool.UI.Closed, filled together with openingEffects in
    /// InitEffectsDictionaries.
    /// </summary>
    private Dictionary<Type, SoundEffect> closingEffects;
    /// <summary>
    /// Seconds per rail position, indexed by RailAnimationStartedEvent.railPosition; with nine
    /// entries, a position outside 0 to 8 throws IndexOutOfRangeException.
    /// HandleRailAnimationStarted subtracts the entry from the clip length to pick where playback
    /// starts.
    /// </summary>
    private readonly float[] rightStackRollTime = {2.13f, 2.1f, 1.93f, 1.666f, 1.5f, 1.433f, 1.3f, 1.033f, 0.83f};
    /// <summary>
    /// Left-rail counterpart of rightStackRollTime, with the same indexing.
    /// </summary>
    private readonly float[] leftStackRollTime = {2.26f, 2f, 1.866f, 1.666f, 1.566f, 1.433f, 1.233f, 1f, 0.83f};
    /// <summary>
    /// Added to the table value before subtracting, so each rail sound covers 0.25 s more of the
    /// clip's end.
    /// </summary>
    private readonly float stackRollTimeAddition = 0.25f;

    /// <summary>
    /// Awake runs before any Start in the scene, so other components can reach this manager through
    /// Pool.Sfx from their own Start.
    /// </summary>
    private void Awake()
    {
        Pool.Sfx = this;
    }

    private void Start()
    {
        // The pool and the play list exist only from this point on; PlaySoundOnCam, StopSound and
        // the lookups depend on them.
        audioSourcesPool = new Queue<AudioSource>();
        playingEffects = new List<KeyValuePair<PlayedEffect, AudioSource>>();

        // Takes at most eight children, in child order: 5 children give 5 sources, and 12 give the
        // first 8. Each child is expected to carry an AudioSource.
        for (var i = 0; i < Math.Min(maximalAudioSources, transform.childCount); i++)
        {
            audioSourcesPool.Enqueue(transform.GetChild(i).GetComponent<AudioSource>());
        }

        // Must precede InitEffectsDictionaries, which reads the SfxType static groups; those stay
        // null until InitSfxType creates them.
        SfxType.InitSfxType();
        InitEffectsDictionaries();
        
        // Handlers are registered only after the effects exist, since each handler reads SfxType
        // fields.
        Pool.Observer.AddListener<BallPocketingStartedEvent>(HandleBallPocketingStarted);
        Pool.Observer.AddListener<RailAnimationStartedEvent>(HandleRailAnimationStarted);
        Pool.Observer.AddListener<CueBallPocketingStartedEvent>(HandleCueBallPocketingStarted);
        Pool.Observer.AddListener<BallCollidedWithOtherBallEvent>(HandleBallCollidedWithOtherBall);
        Pool.Observer.AddListener<BallCollidedWithCussionEvent>(HandleBallCollidedWithCussion);
        Pool.Observer.AddListener<CueShotAnimationFinishedEvent>(HandleCueShot);
        Pool.Observer.AddListener<CueBallPlacingEvent>(HandleCueBallPlacing);
        Pool.Observer.AddListener<ShotFailEvent>(HandleShotFailEvent);
        Pool.Observer.AddListener<UpdateMoveTimeEvent>(HandleUpdateMoveTime);
        Pool.Observer.AddListener<SettingsChangedEvent>(HandleSettingsChanged);

        // The UI reports the Type of the element opened or closed, and the two handlers look it up
        // in the maps built above.
        Pool.UI.Opened += HandleUiElementOpened;
        Pool.UI.Closed += HandleUiElementClosed; 
    }

    /// <summary>
    /// Counts each play down by frame time. A non-looped play whose TimeLeft reaches zero gives its
    /// source back to the queue and leaves the list; for example, a 1.5 s clip is released on the
    /// first frame after 1.5 s have passed. Looped plays keep counting into negative values but
    /// stay tracked until StopSound removes them.
    /// </summary>
    private void Update()
    {
        playingEffects.RemoveAll(x =>
        {
            var playedEffect = x.Key;
            playedEffect.TimeLeft -= Time.deltaTime;
            if (playedEffect.TimeLeft <= 0 && !playedEffect.Looped)
            {
                // The source is not stopped here; the next play reassigns its clip, time and
                // volume.
                audioSourcesPool.Enqueue(x.Value);
                return true;
            }
            return false;
        });
    }

    /// <summary>
    /// Tweens the source volume linearly from its current value to newVolume over time seconds,
    /// converted to whole milliseconds (0.2 s gives 200). It can raise volume as well as lower it:
    /// PlaySoundOnCam uses it to fade in from 0. onMuteFinished is handed to the tween.
    /// </summary>
    private void MuteSource(AudioSource source, float newVolume, float time, Action<object> onMuteFinished = null)
    {
        TweenerHelper.CustomUpdate(gameObject, x =>
        {
            source.volume = x;
        }, source.volume, newVolume, (int)(time * 1e3), onMuteFinished, Easing.Linear);
    }

    /// <summary>
    /// Same linear tween, always aiming at volume 1 rather than at the volume the effect was
    /// started with.
    /// </summary>
    private void UnMuteSource(AudioSource source, float time, Action<object> onUnMuteFinished = null)
    {
        TweenerHelper.CustomUpdate(gameObject, x =>
        {
            source.volume = x;
        }, source.volume, 1, (int)(time * 1e3), onUnMuteFinished, Easing.Linear);
    }

    /// <summary>
    /// Affects every tracked source whose effect shares this effect's Id, so all variants built
    /// with one id fade together. A time of 0 gives a 0 ms tween.
    /// </summary>
    public void MuteEffects(SoundEffect effect, float newVolume, float time = 0f)
    {
        var sources = GetSourcesPlayingEffect(effect);
        foreach (var src in sources)
            MuteSource(src, newVolume, time);
    }

    public void UnMuteEffects(SoundEffect effect, float time = 0f)
    {
        var sources = GetSourcesPlayingEffect(effect);
        foreach (var src in sources)
            UnMuteSource(src, time);
    }

    /// <summary>
    /// Matches by Id rather than by object, so separately built SoundEffects with one id, such as
    /// the numbered variants of a CoupledSoundEffects, count as one effect. Returns an empty list
    /// when nothing matches.
    /// </summary>
    private List<AudioSource> GetSourcesPlayingEffect(SoundEffect effect)
    {
        var sources = new List<AudioSource>();
        foreach (var pair in playingEffects)
        {
            if (pair.Key.Effect.Id == effect.Id)
                sources.Add(pair.Value);
        }
        return sources;
    }

    /// <summary>
    /// Starts effect on a pooled source and tracks it until it ends or StopSound runs. A null
    /// effect, a full per-Id limit or an empty pool each drop the request without notice.
    /// </summary>
    public void PlaySoundOnCam(SoundEffect effect, float volume = 1f, bool looped = false, float fadeInTime = 0f,
        float offset = 0f, int concurrentPlays = default(int))
    {
        if (effect == null)
            return;
        // A concurrentPlays of 0 means the default of 4, so zero itself cannot be requested. With
        // a limit of 4, a play is refused once 4 tracked plays share the effect's Id.
        concurrentPlays = concurrentPlays != default(int) ? concurrentPlays : maximalConcurrentPlays;
        //you cannot play same sound at the same time more than maximalConcurrentPlays
        if (GetSourcesPlayingEffect(effect).Count > concurrentPlays - 1)
            return;
        // Null when every pooled source is in use; existing plays are never cut short to make
        // room.
        var source = FindFreeAudioSourceOnCamera();
        if (source == null) return;
        // The caller's volume scales the effect's default: MenuOpen at 1 gives 0.05, and a
        // collision at 0.6 with default 1 gives 0.6.
        volume *= effect.DefaultVolume;
        source.loop = looped;
        // With a fade-in the source starts silent, and the tween below raises it to the target
        // volume.
        source.volume = fadeInTime > float.Epsilon ? 0f : volume;
        source.clip = effect.GetAudioClip();
        // The offset is clamped into 0 to clip length: -1 becomes 0, and an offset past the end
        // becomes the end.
        source.time = Math.Max(Math.Min(offset, effect.GetAudioClip().length), 0);
        // When sound is off the source is not started but is still reserved and tracked, so
        // HandleSettingsChanged can start it later and Update still frees it after the clip
        // length.
        if (Pool.Defs.Settings.SoundOn)
            source.Play();
        // Stores the target volume, not the 0 used at the start of a fade-in; the countdown starts
        // from the full clip length whatever the offset.
        var playedEffect = new PlayedEffect(effect, volume, looped);
        playingEffects.Add(new KeyValuePair<PlayedEffect, AudioSource>(playedEffect, source));
        if (fadeInTime > float.Epsilon)
            MuteSource(source, volume, fadeInTime);
    }

    /// <summary>
    /// Turning sound on restarts every tracked source at a position derived from its countdown.
    /// Turning it off stops each source but keeps all entries, so Update still returns non-looped
    /// sources to the pool on schedule.
    /// </summary>
    private void HandleSettingsChanged(SettingsChangedEvent e)
    {
        if (Pool.Defs.Settings.SoundOn)
        {
            foreach (var pair in playingEffects)
            {
                var pEffect = pair.Key;
                var source = pair.Value;
                var clipLength = pEffect.Effect.GetAudioClip().length;
                // For a 2 s clip with TimeLeft 0.5, spentTime is 0.5 + 0 = 0.5 and playback
                // resumes at 1.5 s; with TimeLeft 2 (just started), spentTime is 2 + 2 = 4 and the
                // clamp below gives 0.
                var spentTime = pEffect.TimeLeft + (int) (pEffect.TimeLeft / clipLength) * clipLength;
                source.time = Math.Max(Math.Min(clipLength - spentTime, clipLength), 0);
                source.Play();
            }
        }
        else
        {
            foreach (var pair in playingEffects)
            {
                var source = pair.Value;
                source.Stop();
            }
        }
    }

    /// <summary>
    /// Matches by object reference, unlike the Id-based lookup used for limits and muting. A
    /// nonzero fadeOutTime fades each matching source to 0 and only then removes, stops and returns
    /// it; zero does all of this at once.
    /// </summary>
    public void StopSound(SoundEffect effect, float fadeOutTime = 0f)
    {
        if (fadeOutTime != 0)
        {
            foreach (var pair in playingEffects)
            {
                var playedEffect = pair.Key;
                var source = pair.Value;
                if (playedEffect.Effect == effect)
                {
                    MuteSource(source, 0, fadeOutTime, o =>
                    {
                        // Remove compares the captured pair by its PlayedEffect reference and its
                        // source. False means Update or another StopSound already took the entry
                        // out, and returning early keeps the source from entering the queue twice.
                        if (!playingEffects.Remove(pair))
                            return;
                        source.Stop();
                        audioSourcesPool.Enqueue(source);
                    });
                }
            }
        }
        else
        {
            // Every matching entry is returned to the pool and stopped, which also ends looped
            // sources that Update never releases.
            playingEffects.RemoveAll(x =>
            {
                if (x.Key.Effect == effect)
                {
                    audioSourcesPool.Enqueue(x.Value);
                    x.Value.Stop(); //If there was looped audio it should stop
                    return true;
                }
                return false;
            });    
        }
    }

    /// <summary>
    /// Uses reference comparison, and is also true for plays tracked while sound is off, because
    /// those entries stay in the list.
    /// </summary>
    public bool IsPlayingEffect(SoundEffect effect)
    {
        foreach (var pair in playingEffects)
        {
            if (pair.Key.Effect == effect)
                return true;
        }
        return false;
    }

    #region Registration, private methods

    private AudioSource FindFreeAudioSourceOnCamera()
    {
        return audioSourcesPool.Count == 0 ? null : audioSourcesPool.Dequeue();
    }

    /// <summary>
    /// Only the Finished status plays a sound; other statuses fall through the switch.
    /// </summary>
    private void HandleCueBallPlacing(CueBallPlacingEvent e)
    {
        switch (e.Status)
        {
            case CueBallPlacingStatus.Finished:
                PlaySoundOnCam(SfxType.MatchCollision.PlacingBall);
                break;
        }
        
    }

    /// <summary>
    /// Ticking starts while the truncated move time is 5, so both 5.9 and 5.0 trigger it; the
    /// IsPlayingEffect check keeps repeated events within that second from stacking plays.
    /// </summary>
    private void HandleUpdateMoveTime(UpdateMoveTimeEvent e)
    {
        if ((int)e.time == 5 && !IsPlayingEffect(SfxType.MatchInterface.TimeTicking))
            PlaySoundOnCam(SfxType.MatchInterface.TimeTicking);
    }

    /// <summary>
    /// Any failed shot stops the ticking; the timeout sound plays only when Type is TurnTimeout and
    /// IsOwners is set.
    /// </summary>
    private void HandleShotFailEvent(ShotFailEvent e)
    {
        StopSound(SfxType.MatchInterface.TimeTicking);
        if (e.Type == ShotResultStatus.TurnTimeout && e.IsOwners)
            PlaySoundOnCam(SfxType.MatchInterface.TimeOut);
    }

    /// <summary>
    /// Uses the shot distance as the velocity against a fixed maximum of 5: a distance of 2.5 gives
    /// a ratio of 1.5, which selects the Middle set at volume 1. Ticking stops once the shot
    /// animation has finished.
    /// </summary>
    private void HandleCueShot(CueShotAnimationFinishedEvent e)
    {
        PlayBallCollisionSound(SfxType.MatchCollision.CollisionCueBall, e.distance, 5f);
        StopSound(SfxType.MatchInterface.TimeTicking);
    }
    
    private void HandleBallCollidedWithOtherBall(BallCollidedWithOtherBallEvent e)
    {
        PlayBallCollisionSound(SfxType.MatchCollision.CollisionBallBall, e.velocity, e.maxVelocity);
    }

    /// <summary>
    /// The volume is velocity divided by maxVelocity; the cushion sound has no speed variants.
    /// </summary>
    private void HandleBallCollidedWithCussion(BallCollidedWithCussionEvent e)
    {
        //Coefficient from 0 to 1
        PlaySoundOnCam(SfxType.MatchCollision.CollisionBallCushion, e.velocity / e.maxVelocity);
    }

    private void HandleBallPocketingStarted(BallPocketingStartedEvent e)
    {
        PlayBallCollisionSound(SfxType.MatchCollision.CollisionBallHole, e.velocity.magnitude, e.maxVelocity);
    }

    /// <summary>
    /// Starts the stack roll clip partway in, so only its last (table value + 0.25) seconds play.
    /// For a 3 s clip at left position 0, 3 - (2.26 + 0.25) = 0.49, so playback starts at 0.49 s. A
    /// negative result is clamped to 0 by PlaySoundOnCam.
    /// </summary>
    private void HandleRailAnimationStarted(RailAnimationStartedEvent e)
    {
        var duration = SfxType.MatchCollision.StackRoll.GetAudioClip().length;
        if (e.rail == RailAnimationStartedEvent.Rail.Left)
            duration -= leftStackRollTime[e.railPosition] + stackRollTimeAddition;
        else
            duration -= rightStackRollTime[e.railPosition] + stackRollTimeAddition;
        PlaySoundOnCam(SfxType.MatchCollision.StackRoll,
            offset: duration,  
            fadeInTime: 0.2f);
    }

    /// <summary>
    /// Plays the same hole sound as object-ball pocketing, but this event gives the velocity as a
    /// number rather than a vector.
    /// </summary>
    private void HandleCueBallPocketingStarted(CueBallPocketingStartedEvent e)
    {
        PlayBallCollisionSound(SfxType.MatchCollision.CollisionBallHole, e.velocity, e.maxVelocity);
    }
    
    /// <summary>
    /// Splits maxVelocity into thirds. The truncated ratio velocity/(maxVelocity/3) picks the speed
    /// set, capped at Fast, and the same ratio capped at 1 is the volume. With maxVelocity 9,
    /// velocity 2 gives Slow at 0.67, 4 gives Middle at 1, and 10 gives 3, capped to Fast. A random
    /// variant of the chosen set plays.
    /// </summary>
    private void PlayBallCollisionSound(CollisionSoundEffects effects, float velocity, float maxVelocity)
    {
        var standardVelocity = maxVelocity / 3f;
        var speed = (CollisionSoundEffects.Speed)Math.Min((int)(velocity / standardVelocity), 2);
        PlaySoundOnCam(effects.SpeedRankEffects(speed).RandomEffect(), Math.Min(1, velocity / standardVelocity));
    }
    
    /// <summary>
    /// TryGetValue leaves effect null for unmapped types, so only mapped types play an opening
    /// sound.
    /// </summary>
    private void HandleUiElementOpened(Type type)
    {
        SoundEffect effect;
        openingEffects.TryGetValue(type, out effect);
        if (effect != null)
        {
            PlaySoundOnCam(effect);
        }

        // The after-match popup has no map entry and is handled here. In PvP the win or lose sound
        // plays at once, and in every stage type a second sound follows through
        // DelayedActions.WaitFor with 1. A match without a winner counts as a loss for the owner.
        if (type == typeof(AfterMatchPopUpMediator))
        {
            var match = Pool.Model.Match;
            var stageType = match.GetStage().Type;
            var isOwnerWinner = match.Winner != null && match.Winner.UserID == match.GetOwner().UserID;
            if (stageType == StageType.PvP && isOwnerWinner)
                PlaySoundOnCam(SfxType.AfterMatch.WinPvP);
            if (stageType == StageType.PvP && !isOwnerWinner)
                PlaySoundOnCam(SfxType.AfterMatch.LosePvP);
            
            if (isOwnerWinner)
                DelayedActions.WaitFor(1, () => PlaySoundOnCam(SfxType.MatchEnvironment.ApplauseNormal));
            else
                DelayedActions.WaitFor(1, () => PlaySoundOnCam(SfxType.MatchEnvironment.IncorrectBallPocketed));
        }
    }

    /// <summary>
    /// Closing counterpart of HandleUiElementOpened, with no special cases.
    /// </summary>
    private void HandleUiElementClosed(Type type)
    {
        SoundEffect effect;
        closingEffects.TryGetValue(type, out effect);
        if (effect != null)
        {
            PlaySoundOnCam(effect);
        }
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so each Type may appear only once per map. The two
    /// maps differ: some types sound only on open, and PreMatchFriendsSelectMediator sounds only on
    /// close.
    /// </summary>
    private void InitEffectsDictionaries()
    {
        openingEffects = new Dictionary<Type, SoundEffect>();
        
        openingEffects.Add(typeof (CueReceivedPopUpMediator),       SfxType.CueReward.CaseAppears);
        openingEffects.Add(typeof (CuesPopUpMediator),              SfxType.MenuAndSystem.MenuOpen);
        openingEffects.Add(typeof (CurrencyShopPopUpMediator),      SfxType.MenuAndSystem.MenuOpen);
        openingEffects.Add(typeof (OpponentPlayerInfoMediator),     SfxType.MenuAndSystem.MenuOpen);
        openingEffects.Add(typeof (OwnerPlayerInfoMediator),        SfxType.MenuAndSystem.MenuOpen);
        openingEffects.Add(typeof (CollectionsPopUpMediator),       SfxType.MenuAndSystem.MenuOpen);
        openingEffects.Add(typeof (StageSelectionMediator),         SfxType.MenuAndSystem.MenuOpen);
        openingEffects.Add(typeof (SettingsPopUpMediator),          SfxType.MenuAndSystem.MenuOpen);
        openingEffects.Add(typeof (ProfilePopUpMediator),           SfxType.MenuAndSystem.MenuOpen);
        openingEffects.Add(typeof (BenefitsPopUpMediator),          SfxType.MenuAndSystem.MenuOpen);
        openingEffects.Add(typeof (CurrencyNotificationMediator),   SfxType.MenuAndSystem.CurrencyNotificationOpen);
        openingEffects.Add(typeof (MatchXPNotificationMediator),    SfxType.MatchInterface.ScoreMessageAppears);
        openingEffects.Add(typeof (MatchNotificationMediator),      SfxType.MatchInterface.PlayerBreaking);
        openingEffects.Add(typeof (MatchOnboardingMediator),        SfxType.MatchInterface.PlayerBreaking);
        
        closingEffects = new Dictionary<Type, SoundEffect>();

        closingEffects.Add(typeof (CuesPopUpMediator),              SfxType.MenuAndSystem.MenuClose);
        closingEffects.Add(typeof (CurrencyShopPopUpMediator),      SfxType.MenuAndSystem.MenuClose);
        closingEffects.Add(typeof (OwnerPlayerInfoMediator),        SfxType.MenuAndSystem.MenuClose);
        closingEffects.Add(typeof (OpponentPlayerInfoMediator),     SfxType.MenuAndSystem.MenuClose);
        closingEffects.Add(typeof (CollectionsPopUpMediator),       SfxType.MenuAndSystem.MenuClose);
        closingEffects.Add(typeof (StageSelectionMediator),         SfxType.MenuAndSystem.MenuClose);
        closingEffects.Add(typeof (PreMatchFriendsSelectMediator),  SfxType.MenuAndSystem.MenuClose);
        closingEffects.Add(typeof (SettingsPopUpMediator),          SfxType.MenuAndSystem.MenuClose);
        closingEffects.Add(typeof (ProfilePopUpMediator),           SfxType.MenuAndSystem.MenuClose);
        closingEffects.Add(typeof (BenefitsPopUpMediator),          SfxType.MenuAndSystem.MenuClose);
    }
    /// <summary>
    /// One tracked play: the effect, its target volume, whether it loops, and a countdown that
    /// Update lowers each frame, starting from the clip length.
    /// </summary>
    private class PlayedEffect
    {
        public SoundEffect Effect;
        public float Volume;
        public float TimeLeft;
        public bool Looped;

        public PlayedEffect(SoundEffect effect, float volume, bool looped)
        {
            Effect = effect;
            Volume = volume;
            Looped = looped;
            TimeLeft = effect.GetAudioClip().length;
        }
    }
    #endregion
}
