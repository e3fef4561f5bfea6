/*
 * Shows the tutorial start screen, with no wait for the screen before reporting either transition
 * finished. A click anywhere in the scene hands the app FSM to a new TutorialStateCtrl. The click
 * listener is added and removed together with the base view handlers.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Match;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.WheelOfFortune;
using Assets.Scripts.Pool.View.Screen;
using Drarorel.Framework;

namespace Assets.Scripts.Pool.Controller.AppFsm.TutorialState
{
	public class TutorialStartStateCtrl : AbstractStateCtrl<TutorialStartScreen>
	{
		public TutorialStartStateCtrl()
		{
		}

		protected override void RegisterViewEventHandlers()
		{
			base.RegisterViewEventHandlers();
			Pool.Observer.AddListener<ClickedInSceneEvent>(HandleClickInTheScene);
		}

		protected override void UnregisterViewEventHandlers()
		{
			base.UnregisterViewEventHandlers();
			Pool.Observer.RemoveListener<ClickedInSceneEvent>(HandleClickInTheScene);
		}

		protected override void InitProcessors()
		{
			base.InitProcessors();
		}

		public override void TransitionIn()
		{
            screen.In();
			TransitionInFinished();
        }

		public override void TransitionOut()
		{
            screen.Out();
			TransitionOutFinished();
        }

		private void HandleClickInTheScene(ClickedInSceneEvent e)
		{
			// Each click builds a fresh TutorialStateCtrl, whose constructor sets up a new
			// tutorial match.
			fsm.SwitchState(new TutorialStateCtrl());
		}
	}
}
