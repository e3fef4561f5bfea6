/*
 * Chooses and schedules automatic camera cuts while a shot plays back. When a shot starts, and
 * again when its result arrives, every analyzer proposes cuts from the shot data and result. A
 * greedy pass keeps the most attractive cuts that do not overlap, and each one is put on a delayed
 * action timed from the end of the cue animation. When a cut fires it is shown with a probability
 * that drops as recently shown cut time (the saturation) builds up. Stop-playback events and
 * Destroy kill all pending cuts.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.View.Camera.Director.Analyzers;
using Assets.Scripts.Pool.View.Camera.Director.Cuts;
using Drarorel.ClientSDK.Core;
using Assets.Scripts.Pool.Events.AI;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Matches;
using Drarorel.Physics.Framework;
using ShotData = Drarorel.Physics.Framework.ShotData;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Utilities;
using Drarorel.SDK;
using Assets.Scripts.Utils;
using Assets.Scripts.Pool.Events.Camera;
using Assets.Scripts.Pool.Events.Platform.Room;
using Coroutine = UnityEngine.Coroutine;

namespace Assets.Scripts.Pool.View.Camera.Director
{
    internal class MatchDirector
    {
        /// <summary>
        /// Seconds subtracted from elapsed playback time, so cut times count from the end of the
        /// cue animation; see RecomputeCuts.
        /// </summary>
        private const float CUE_ANIM_DURATION = 0.8f;
        /// <summary>
        /// Factor applied to cutsSaturation on every shot result, so shown-cut pressure decays: 3
        /// becomes 1.8, then 1.08.
        /// </summary>
        private const float SATURATION_ATTENUATION = 0.6f;
        private DateTime playbackStartedTime;
        private ShotData currentShotData;
        private ShotResultData currentShotResult;
        /// <summary>
        /// Sum of durations of the cuts actually shown, reduced on each shot result; dividing
        /// attractiveness by it lowers the odds of further cuts.
        /// </summary>
        private float cutsSaturation;

        /// <summary>
        /// Pending delayed cut actions; CancelCuts kills and clears them whenever cuts are
        /// recomputed, playback stops or the director is destroyed.
        /// </summary>
        List<Coroutine> cameraAnimationsCoroutines;
        List<AbstractPlaybackAnalyzer> playbackAnalyzers; 
        /// <summary>
        /// The pocketed-ball analyzer reacts to the owner's turn only; the others react to both
        /// turns. The listeners registered here stay until Destroy.
        /// </summary>
        public MatchDirector(Match match)
        {
            cameraAnimationsCoroutines = new List<Coroutine>();
            playbackAnalyzers = new List<AbstractPlaybackAnalyzer>();
            playbackAnalyzers.Add(new PocketedBallPlaybackAnalyzer(match, AbstractPlaybackAnalyzer.TurnType.Owner));
            playbackAnalyzers.Add(new MatchEndPlaybackAnalyzer(match, AbstractPlaybackAnalyzer.TurnType.Both));
            playbackAnalyzers.Add(new SkillshotPlaybackAnalyzer(match, AbstractPlaybackAnalyzer.TurnType.Both));
            playbackAnalyzers.Add(new EndNearMissPlaybackAnalyzer(match, AbstractPlaybackAnalyzer.TurnType.Both));

            Pool.Observer.AddListener<StopPlaybackEvent>(HandleStopPlayback);
            Pool.Observer.AddListener<BallsStoppedMovingEvent>(HandleStopPlayback);
            Pool.Observer.AddListener<PlayShotEvent>(HandlePlayShot);
            Pool.Observer.AddListener<ShotResultEvent>(HandleShotResult);
        }

        public void Destroy()
        {
            // Pending cuts are killed first so none fires after the listeners are gone.
            CancelCuts();
            Pool.Observer.RemoveListener<BallsStoppedMovingEvent>(HandleStopPlayback);
            Pool.Observer.RemoveListener<StopPlaybackEvent>(HandleStopPlayback);
            Pool.Observer.RemoveListener<PlayShotEvent>(HandlePlayShot);
            Pool.Observer.RemoveListener<ShotResultEvent>(HandleShotResult);
        }

        /// <summary>
        /// A result that arrives while shot data is held replaces the first, result-less schedule
        /// with one built from both. Attenuation runs after the recompute, and the scheduled
        /// actions read cutsSaturation only when they fire, so they see the reduced value.
        /// </summary>
        private void HandleShotResult(ShotResultEvent e)
        {
            currentShotResult = e.Data;
            if (currentShotData != null)
            {
                RecomputeCuts();
            }

            cutsSaturation *= SATURATION_ATTENUATION;
        }

        private void HandlePlayShot(PlayShotEvent e)
        {
            currentShotData = e.ShotData;
            // Later recomputes measure elapsed time from this instant.
            playbackStartedTime = DateTime.UtcNow;
            RecomputeCuts();
        }

        private void RecomputeCuts()
        {
            CancelCuts();

            // Example: a result arriving 1.5 s into playback gives extra time 0.7, so a cut at
            // Time 2 waits 1.3 s and a cut at Time 0.5 is dropped. At shot start the extra time is
            // about -0.8, so every cut is pushed back by the cue animation.
            var elapsedTime = (float)(DateTime.UtcNow - playbackStartedTime).TotalSeconds;
            float totalExtraTime = elapsedTime - CUE_ANIM_DURATION;

            List<AbstractCameraCut> cuts = new List<AbstractCameraCut>();

            foreach (var playbackAnalyzer in playbackAnalyzers)
            {
                // currentShotResult is null until a ShotResultEvent arrives for this shot.
                cuts.AddRange(playbackAnalyzer.AnalyzePlayback(currentShotData, currentShotResult));
            }

            cuts = NonOverlapingCuts(cuts);
            Logger.WriteDebug("MatchDirector.Recompute", "Found " + cuts.Count + " non overlapping cuts.");

            foreach (var cut in cuts)
            {
                var timeLeft = cut.Time - totalExtraTime;
                if (timeLeft >= 0f)
                {
                    cameraAnimationsCoroutines.Add(DelayedActions.WaitFor(timeLeft, () =>
                    {
                        // Example: attractiveness 50 over saturation 2 gives 25, so the cut is
                        // shown when the random draw is below 25. With saturation at zero, a
                        // positive attractiveness divides to infinity and the cut is shown.
                        float animProbability = (cut.Attractiveness / cutsSaturation);
                        if (RandomUtil.NextInt32(0, 100) < animProbability)
                        {
                            // Showing a cut raises saturation by its duration, which lowers the
                            // odds for the cuts that follow.
                            cutsSaturation += cut.Duration;
                            Pool.Observer.FireEvent(new CameraCutChangedEvent(cut));
                        }
                        else
                        {
                            Logger.WriteDebug("MatchDirector.Recompute", "Skipping cut (probability of showing: " + animProbability + ")");
                        }
                    }));
                }
                else
                {
                    Logger.WriteDebug("MatchDirector.Recompute", "Skipping cut due to negative time left (" + timeLeft+ ")");
                }
            }
        }

        /// <summary>
        /// Shared by StopPlaybackEvent and BallsStoppedMovingEvent. Clearing the shot data means a
        /// later ShotResultEvent only stores its result and schedules nothing.
        /// </summary>
        private void HandleStopPlayback(AbstractEvent e)
        {
            currentShotResult = null;
            currentShotData = null;

            CancelCuts();
        }

        /// <summary>
        /// Greedy selection: cuts are sorted by attractiveness, highest first, with earlier time
        /// breaking ties, and each cut is kept only if it overlaps none kept so far. Example: A
        /// (9), B (7) overlapping A, and C (5) overlapping only B yields A and C. The passed list
        /// is sorted in place.
        /// </summary>
        private List<AbstractCameraCut> NonOverlapingCuts(List<AbstractCameraCut> cuts)
        {
            cuts.Sort((a, b) =>
            {
                if (a.Attractiveness != b.Attractiveness)
                {
                    return b.Attractiveness.CompareTo(a.Attractiveness);
                }
                else
                {
                    return a.Time.CompareTo(b.Time);
                }
            });

            List<AbstractCameraCut> nonOverlapingCuts = new List<AbstractCameraCut>();
            for (int i = 0; i < cuts.Count; i++)
            {
                bool overLaps = false;
                for (int j = 0; j < nonOverlapingCuts.Count; j++)
                {
                    if (AbstractCameraCut.AreOverlaping(cuts[i], nonOverlapingCuts[j]))
                    {
                        overLaps = true;
                        break;
                    }
                }

                if (!overLaps)
                {
                    nonOverlapingCuts.Add(cuts[i]);
                }
            }

            return nonOverlapingCuts;
        }

        private void CancelCuts()
        {
            if (cameraAnimationsCoroutines == null)
            {
                return;
            }

            foreach (var coroutine in cameraAnimationsCoroutines)
            {
                SingletonMono<CoroutineManager>.Instance.KillCoroutine(coroutine);
            }

            cameraAnimationsCoroutines.Clear();
        }
    }
}
