/*
 * Shows the post-tutorial login screen and moves to the club either as a guest or after Facebook
 * login. Button and login listeners are added on entry and removed on exit. A Facebook login
 * failure only hides the loading indicator, leaving the screen open for another try. Both login
 * choices log an analytics action with the milliseconds since the tutorial started.
 */
using System;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.ServerEventInterpret;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.User;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.TutorialEnd;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.Model;
using Assets.Scripts.Pool.Service;
using Assets.Scripts.Pool.View.Screen;
using Facebook.Unity;
using Drarorel.Diagnostics;

namespace Assets.Scripts.Pool.Controller.AppFsm.TutorialEndState
{
	internal class TutorialEndStateCtrl : AbstractStateCtrl<TutoralEndScreen>
	{
		public TutorialEndStateCtrl()
		{
			
		}

		public override void TransitionIn()
		{
			screen.In();
			
			Pool.Observer.AddListener<LoginButtonPressedEvent>(HandleLogin);
			Pool.Observer.AddListener<GuestButtonPressedEvent>(HandleGuestLogin);
			Pool.Observer.AddListener<FbLogInFailedEvent>(HandleLogInFailed);
			Pool.Observer.AddListener<OwnerLoggedInEvent>(HandleLogInFinished);
			TransitionInFinished();
		}

		public override void TransitionOut()
		{
			// Removes exactly the listeners added in TransitionIn before handing over.
			Pool.Observer.RemoveListener<LoginButtonPressedEvent>(HandleLogin);
			Pool.Observer.RemoveListener<GuestButtonPressedEvent>(HandleGuestLogin);
			Pool.Observer.RemoveListener<FbLogInFailedEvent>(HandleLogInFailed);
			Pool.Observer.RemoveListener<OwnerLoggedInEvent>(HandleLogInFinished);
			screen.Out();
			TransitionOutFinished();
		}

		protected override void InitProcessors()
		{
			base.InitProcessors();
			eventProcessors.Add(new BaseUserLoggedInEventProcessor());
		}
		
		private void HandleGuestLogin(GuestButtonPressedEvent e)
		{
			// Example: a tutorial started 95.4 s ago logs 95400.
			long time = (long)(DateTime.Now - Pool.Model.MatchAnaliticsData.TutorialStartTime).TotalMilliseconds;
			PoolAnalytics.LogGameAction("login-guest", "tutorial", "step-3", null, time);
			fsm.SwitchState(new ClubStateCtrl());
		}
		
		private void HandleLogin(LoginButtonPressedEvent e)
		{
			screen.SocialLogin();
			long time = (long)(DateTime.Now - Pool.Model.MatchAnaliticsData.TutorialStartTime).TotalMilliseconds;
			PoolAnalytics.LogGameAction("login-facebook", "tutorial", "step-3", null, time);
			
			// If already logged in to Facebook, finish at once with a null event, which
			// HandleLogInFinished does not read; otherwise wait for OwnerLoggedInEvent or
			// FbLogInFailedEvent.
			if (Pool.Service.Platform.LoginManager.IsFacebook)
			{
				HandleLogInFinished(null);
			}
			else
			{
				Pool.Service.Platform.LoginManager.LoginFacebook();
			}
		}

		private void HandleLogInFailed(FbLogInFailedEvent e)
		{
			screen.HideLoading();
		}

		private void HandleLogInFinished(OwnerLoggedInEvent e)
		{
			fsm.SwitchState(new ClubStateCtrl());
		}
	}
}
