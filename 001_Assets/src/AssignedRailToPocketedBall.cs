/*
 * Event that holds the list of pocketed simulation balls. The list is publicly readable but can
 * only be set inside the class.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;
using System.Collections.Generic;

public class AssignedRailToPocketedBall : AbstractEvent
{
	public AssignedRailToPocketedBall(List<Drarorel.Multiplayer.Simulation.Ball> pocketedBalls)
    {
        this.PocketedBalls = pocketedBalls;
        // Writes each ball's ID to the Unity log as rich-text colored output. A null list would
        // throw here.
        foreach (Drarorel.Multiplayer.Simulation.Ball b in PocketedBalls)
        {
            Debug.Log("<color=aqua>SHR: " + b.ID + "</color>");
        }

    }
	public List<Drarorel.Multiplayer.Simulation.Ball> PocketedBalls { get; private set; }
}
