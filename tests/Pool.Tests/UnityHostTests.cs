/*
 * Checks coroutine and trigger-manager behaviour by stepping frames by hand with Engine.Run and
 * Engine.RunUntil. Each test starts a routine or builds objects, advances frames, then asserts on
 * progress, callbacks or the hierarchy.
 */
using System;
using System.Collections;
using Drarorel.ClientSDK.Core;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;
using Object = UnityEngine.Object;

namespace Pool.Tests
{
    /// <summary>Game code that rests on the engine stand-in, run headless over frames.</summary>
    public class UnityHostTests
    {
        /// <summary>
        /// Writes progress into reached[0] (1, then 2 after the wait, then 3 one frame later); an
        /// array is used because iterators cannot take ref parameters.
        /// </summary>
        static IEnumerator Steps(int[] reached, float wait)
        {
            reached[0] = 1;
            yield return new WaitForSeconds(wait);
            reached[0] = 2;
            yield return null;
            reached[0] = 3;
        }

        [Fact]
        public void RunCoroutine_CallsOnFinishedOnlyOnceTheRoutineHasRunToItsEnd()
        {
            int[] reached = new int[1];
            bool finished = false;
            CoroutineManager.Instance.RunCoroutine(Steps(reached, 0.5f), () => finished = true);
            // RunCoroutine runs the routine up to its first yield straight away.
            Assert.Equal(1, reached[0]);

            // Ten frames of 0.02 s make 0.2 s, short of the 0.5 s wait.
            Engine.Run(10, 0.02f);
            Assert.Equal(1, reached[0]);
            Assert.False(finished);

            Assert.True(Engine.RunUntil(() => finished, 60));
            Assert.Equal(3, reached[0]);
        }

        [Fact]
        public void KillCoroutine_StopsTheRoutineBeforeItsEnd()
        {
            int[] reached = new int[1];
            bool finished = false;
            Coroutine c = CoroutineManager.Instance.RunCoroutine(Steps(reached, 0.1f), () => finished = true);
            // Killed right after its first step, so even 20 frames (0.4 s, past the 0.1 s wait)
            // never reach step 2 or the callback.
            CoroutineManager.Instance.KillCoroutine(c);

            Engine.Run(20, 0.02f);
            Assert.Equal(1, reached[0]);
            Assert.False(finished);
        }

        [Fact]
        public void CreateManager_BuildsTheManagerWithOneTriggerChildPerTypeFromPrefabs()
        {
            // The repeated ClickTrigger must still yield its own child, in array order.
            TriggerManager manager = TriggerHelper.CreateManager(new[] { typeof(ClickTrigger), typeof(TableTrigger), typeof(ClickTrigger) });

            Assert.Equal("TriggerManager", manager.name);
            Trigger[] triggers = manager.GetComponentsInChildren<Trigger>();
            Assert.Equal(3, triggers.Length);
            Assert.IsType<ClickTrigger>(triggers[0]);
            Assert.IsType<TableTrigger>(triggers[1]);
            Assert.IsType<ClickTrigger>(triggers[2]);
            Assert.NotSame(triggers[0], triggers[2]);
            Assert.Same(manager.transform, triggers[0].transform.parent);

            Trigger first = triggers[0];
            // Destroying the manager's GameObject must also destroy its children; destroyed engine
            // objects compare equal to null.
            Object.DestroyImmediate(manager.gameObject);
            Assert.True(first == null);
        }
    }
}
