/*
 * Runs, for each resource type, one flying particle and one value tween, and keeps them in
 * AnimComponents keyed by type. AddXp and AddCurrency first stop any animation of that type, then
 * capture the value on display. They wrap the caller's callbacks so each tween step writes the
 * starting value plus the step, rounded up, into the mediator, and completion writes the exact
 * total. Tween callbacks check IsCurrent, so a replaced tween no longer writes values or stops
 * particles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarorel.ClientSDK.Core.Tweener;
using Drarorel.Multiplayer;
using Drarorel.SDK.Utilities;
using UnityEngine;
using Math = System.Math;

public class TopBarResourceAnimator {
    private TopBarMediator topBarMediator;
    private GameObject resourceParticlePrefab;

    private Dictionary<ResourceParticleType, CurrencyAnimComponents> AnimComponents;

    public TopBarResourceAnimator(TopBarMediator topBarMediator, GameObject resourceParticlePrefab) {
        this.topBarMediator = topBarMediator;
        this.resourceParticlePrefab = resourceParticlePrefab;
        AnimComponents = new Dictionary<ResourceParticleType, CurrencyAnimComponents>();
    }

    /// <summary>
    /// The particle flies from source (or from the icon itself when source is null) to the icon,
    /// and is told whether delta is negative. Its OnCompleteShowing removes the entry, destroys the
    /// particle and runs the completion.
    /// </summary>
    private void AddResource(ResourceParticleType resource, long delta, float seconds, Vector3? source, Action<float> onChange, Action onAnimationComplete) {
		Vector3 targetVect = topBarMediator.GetIconByType(resource).transform.position;
        ResourceParticleMediator particles = UnityEngine.Object.Instantiate(resourceParticlePrefab).GetComponent<ResourceParticleMediator>();
        particles.transform.SetParent(topBarMediator.UI.transform);

		particles.InitAndPlay(resource, source ?? targetVect, targetVect, delta < 0);

        Action onCompleteShowing = () => {
            AnimComponents.Remove(resource);
            UnityEngine.Object.Destroy(particles.gameObject);
            if (onAnimationComplete != null) {
                onAnimationComplete();
            }
        };

        particles.OnCompleteShowing += onCompleteShowing;

        // The tween counts from 0 to delta linearly over seconds times 1000 ms, so 1.5 s becomes
        // 1500. When it ends it stops the particle, but only while this particle is still current.
        Tweener tweener = TweenerHelper.CustomUpdate(topBarMediator.gameObject, (x) => { if (IsCurrent(resource, particles)) onChange(x); }, 0, delta, (int)(seconds*1000f), (x) => { if (IsCurrent(resource, particles)) particles.Stop(true); }, Easing.Linear);

        // Replacing the entry makes IsCurrent false for the earlier particle of the same type.
        AnimComponents[resource] = new CurrencyAnimComponents { Particle = particles, Tweener = tweener };
    }

    public void AddXp(long delta, float seconds, Vector3 source, Action<float> onChange = null, Action onAnimationComplete = null) {
        StopAnimation(ResourceParticleType.Xp);

        long initValue = topBarMediator.Xp;
        Action<float> onChangeOverride = (value) => {
            if (onChange != null) {
                onChange(value);
            }
            // Rounded up, e.g. initValue 100 and a step of 12.3 give 113.
            topBarMediator.Xp = (long) Math.Ceiling(initValue + value);
        };

        Action onAnimationCompleteOverride = () => {
            // Completion sets the exact total, whatever the last rounded step was.
            topBarMediator.Xp = initValue + delta;

            if (onAnimationComplete != null) {
                onAnimationComplete();
            }
        };

        AddResource(ResourceParticleType.Xp, delta, seconds, source, onChangeOverride, onAnimationCompleteOverride);
    }

    public void AddCurrency(CurrencyType resource, long delta, float seconds, Vector3? source, Action<float> onChange = null, Action onAnimationComplete = null) {
        // Any currency other than Cash is animated as coins.
        ResourceParticleType rpt = (resource == CurrencyType.Cash) ? ResourceParticleType.Cash : ResourceParticleType.Coins;

        StopAnimation(rpt);

        long initValue = (resource == CurrencyType.Cash) ? topBarMediator.Cash : topBarMediator.Coins;
        Action<float> onChangeOverride = (value) => {
            if (onChange != null) {
                onChange(value);
            }

            if (resource == CurrencyType.Cash) {
                topBarMediator.Cash = (long) Math.Ceiling(initValue + value);
            } else {
                topBarMediator.Coins = (long) Math.Ceiling(initValue + value);
            }
        };

        Action onAnimationCompleteOverride = () => {
            if (resource == CurrencyType.Cash) {
                topBarMediator.Cash = initValue + delta;
            } else {
                topBarMediator.Coins = initValue + delta;
            }
            
            if (onAnimationComplete != null) {
                onAnimationComplete();
            }
        };

        AddResource(rpt, delta, seconds, source, onChangeOverride, onAnimationCompleteOverride);
    }

    /// <summary>
    /// Calls the particle's completion handler first, which removes the entry, destroys the
    /// particle, writes the final total and calls the caller's callback; then it stops the particle
    /// without the flag the tween end uses.
    /// </summary>
    private void StopAnimation(ResourceParticleType type) {
        CurrencyAnimComponents ca = null;
        AnimComponents.TryGetValue(type, out ca);

        if (ca != null) {
            ca.Particle.OnCompleteShowing();
            ca.Particle.Stop(false);
            AnimComponents.Remove(type);
        }
    }

    public void StopAnimations() {
        // Iterates over a copy because StopAnimation removes entries from the dictionary.
        var keys = AnimComponents.ToArray();
        foreach (var ac in keys) {
            StopAnimation(ac.Key);
        }
    }

    private bool IsCurrent(ResourceParticleType type, ResourceParticleMediator particles) {
        CurrencyAnimComponents current;
        return AnimComponents.TryGetValue(type, out current) && current.Particle == particles;
    }

    private class CurrencyAnimComponents {
        public ResourceParticleMediator Particle;
        public Tweener Tweener;
    }
}
