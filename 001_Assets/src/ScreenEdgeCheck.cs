/*
 * Tracks pointer positions within OFFSCREEN_OFFSET pixels of any screen edge and decides, when
 * input ends, whether a shot should be blocked. OnInputUpdated is fed each new position and builds
 * a queue of recent edge samples. ShouldPreventShooting then consumes the oldest sample, and Reset
 * empties the queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Screen edge input dragback protection.
/// </summary>
public class ScreenEdgeCheck
{
    public const int MAX_INPUTS_TRACKED_BACK = 60;
    public const int OFFSCREEN_OFFSET = 20;
    public const int MIN_CHANGE_DISTANCE = 10;
    public const float TIME_BEFORE_SHOOT = 0.5f;

    public Queue<InputInfo> LastInputsOnEdge;

    public bool IsActive = true;

    public ScreenEdgeCheck(bool isActive = true)
    {
        IsActive = isActive;
        LastInputsOnEdge = new Queue<InputInfo>(MAX_INPUTS_TRACKED_BACK);
    }

    public void Reset()
    {
        LastInputsOnEdge.Clear();
    }

    public void OnInputUpdated(Vector2 inputPosition)
    {
        if (IsInputCloseToEdge(inputPosition))
        {
            InputInfo input = new InputInfo(inputPosition, Time.time);

            // After this trim at most MAX_INPUTS_TRACKED_BACK samples remain, so the queue peaks
            // one above that after the enqueue.
            while (LastInputsOnEdge.Count > MAX_INPUTS_TRACKED_BACK)
            {
                LastInputsOnEdge.Dequeue();
            }

            // Drops the oldest samples lying over MIN_CHANGE_DISTANCE pixels from the new one. For
            // example, a head at (5,100) and a new sample at (5,115) are 15 apart, so the head
            // goes.
            while (LastInputsOnEdge.Count > 0 && Vector2.Distance(input.Position, LastInputsOnEdge.Peek().Position) > MIN_CHANGE_DISTANCE)
            {
                LastInputsOnEdge.Dequeue();
            }

            LastInputsOnEdge.Enqueue(input);
        }
        else if (LastInputsOnEdge.Count > 0)
        {
            // Leaving the edge band forgets the whole run.
            LastInputsOnEdge.Clear();
        }
    }

    public bool IsInputCloseToEdge(Vector2 pos)
    {
        // Positions are in screen pixels. On a 1080-wide screen, x above 1060 counts.
        if (pos.x < OFFSCREEN_OFFSET || pos.x > Screen.width - OFFSCREEN_OFFSET)
        {
            return true;
        }

        if (pos.y < OFFSCREEN_OFFSET || pos.y > Screen.height - OFFSCREEN_OFFSET)
        {
            return true;
        }

        return false;
    }

    public bool ShouldPreventShooting(Vector2 inputEndedPosition)
    {
        if (IsActive && LastInputsOnEdge.Count > 0)
        {
            // Dequeuing means each call checks a newer sample than the one before.
            InputInfo input = LastInputsOnEdge.Dequeue();
            // Blocks only if that sample is under TIME_BEFORE_SHOOT seconds old and the end point
            // lies over MIN_CHANGE_DISTANCE pixels from it.
            if (Time.time - input.Timestamp < TIME_BEFORE_SHOOT && Vector2.Distance(input.Position, inputEndedPosition) > MIN_CHANGE_DISTANCE)
            {
                return true;
            }
        }

        return false;
    }

    public void PrintDebugInfo(string str = "")
    {
        str += "\n";
        str += "Screen.width: " + Screen.width;
        str += "\n";
        str += "Screen.height: " + Screen.height;
        str += "\n";
        str += "Screen.dpi: " + Screen.dpi;
        str += "\n";
        Debug.LogWarning(str);
    }

    public class InputInfo
    {
        public float Timestamp;
        public Vector2 Position;

        public InputInfo() { }

        public InputInfo(Vector2 position, float timestamp)
        {
            Position = position;
            Timestamp = timestamp;
        }

        /// <summary>
        /// True when the argument has the earlier timestamp.
        /// </summary>
        public bool IsOlder(InputInfo other)
        {
            return other.Timestamp < Timestamp;
        }
    }
}
