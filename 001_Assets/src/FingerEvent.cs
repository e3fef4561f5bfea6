/*
 * Data for one finger event: its name, detector, finger, selected object and raycast result. Other
 * code in the assembly fills these through internal setters. Position is read live from the finger
 * rather than stored.
 */
using System;
using UnityEngine;

public class FingerEvent
{
	FingerEventDetector detector;
	FingerGestures.Finger finger;
	GameObject selection;
	/// <summary>
	/// Name starts empty rather than null.
	/// </summary>
	string name = string.Empty;
	/// <summary>
	/// Raycast starts as a fresh instance, so it is non-null before any setter runs.
	/// </summary>
	ScreenRaycastData raycast = new ScreenRaycastData();

	public string Name
	{
		get
		{ 
			return name;
		}

		internal set
		{
			name = value;
		}
	}

	public FingerEventDetector Detector
	{ 
		get
		{
			return detector;
		}

		internal set
		{
			detector = value;
		}
	}

	public FingerGestures.Finger Finger
	{ 
		get
		{
			return finger;
		}

		internal set
		{
			finger = value;
		}
	}

	public virtual Vector2 Position
	{
		get
		{ 
			// Each read reflects the finger's current position, not its position when the event
			// was created.
			return finger.Position;
		}
		
		internal set
		{
			// The base class refuses writes; only a subclass overriding Position can accept a
			// stored value.
			throw new NotSupportedException("Setting position is not supported on " + GetType());
		}
	}

	public GameObject Selection
	{ 
		get
		{
			return selection;
		}

		internal set
		{
			selection = value;
		}
	}

	public ScreenRaycastData Raycast
	{ 
		get
		{
			return raycast;
		}

		internal set
		{
			raycast = value;
		}
	}
}
