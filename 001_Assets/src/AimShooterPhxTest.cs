using System.Collections.Generic;
using Drarorel.Multiplayer.Matches;
using UnityEngine;
using Assets.Scripts.Pool.View.Aiming;

/// <summary>
/// The aim shooter of the physics test scene: it draws the aim line from the cue ball without a
/// match, so there is no player cue to take the power from.
/// </summary>
public class AimShooterPhxTest : AimShooterBase
{
    public AimShooterPhxTest() : base() { }

    /// <summary>
    /// Sets up the cue ball and the aim line drawing; the match's events are listened to only
    /// when registerListeners is set (the bare physics scene has no match to send them).
    /// </summary>
    public void Init(GameObject cueBall, MatchPlayer player, bool registerListeners)
    {
        this.cueBall = cueBall;
        this.player = player;
        this.ballRadius = cueBall.GetComponent<SphereCollider>().radius;
        this.ballScale = cueBall.transform.localScale.x;
        lastDirections = new List<Vector3>();
        draw = new AimingDraw();
        draw.Init(ballRadius * ballScale);
        if (registerListeners)
            RegisterListeners();
        SetNumOfLastDirections(6);
    }
}
