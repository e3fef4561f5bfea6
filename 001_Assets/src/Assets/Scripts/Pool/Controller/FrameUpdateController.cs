using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Pool.Controller
{
    /// <summary>
    /// Component that runs registered actions from its Update: some every frame, some every n-th
    /// frame. An action may add or remove actions, itself included, while it runs.
    /// </summary>
    public class FrameUpdateController : MonoBehaviour
    {
        private class FrameAction
        {
            public Action Action;
            public int Interval;
            public int FramesLeft;
        }

        private readonly List<FrameAction> actions = new List<FrameAction>();

        public void EveryFrame(Action action)
        {
            EveryNthFrame(1, action);
        }

        /// <summary>
        /// Runs the action on every n-th frame from now; n below 2 means every frame.
        /// </summary>
        public void EveryNthFrame(int n, Action action)
        {
            actions.Add(new FrameAction { Action = action, Interval = n, FramesLeft = n });
        }

        public void RemoveFrameAction(Action action)
        {
            actions.RemoveAll(a => a.Action == action);
        }

        private void Update()
        {
            foreach (FrameAction frameAction in actions.ToArray())
            {
                // An action removed by one that ran before it in this frame is skipped.
                if (!actions.Contains(frameAction))
                {
                    continue;
                }
                if (--frameAction.FramesLeft > 0)
                {
                    continue;
                }
                frameAction.FramesLeft = frameAction.Interval;
                frameAction.Action();
            }
        }
    }
}
