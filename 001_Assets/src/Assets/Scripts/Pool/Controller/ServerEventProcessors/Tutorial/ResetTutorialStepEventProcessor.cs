using Assets.Scripts.Pool.Events.Match;
using UnityEngine;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Tutorial
{
    using Events;
    using Events.Tutorial;
    using Utils;

    /// <summary>
    /// Puts the tutorial balls back at fixed table positions for the given step, then resyncs
    /// physics and camera.
    /// </summary>
    internal class ResetTutorialStepEventProcessor: SingleEventProcessor<ResetTutorialStepCtrlEvent>
    {
        public override void ProcessEvent(ResetTutorialStepCtrlEvent e)
        {
            if(e.Step == ResetTutorialStepCtrlEvent.TutorialStep.Shot)
            {
                Model.Match.Balls[0].Set(1050, 190);
                Model.Match.Balls[0].Return();
                Model.Match.Balls[3].Set(6800, -3110);
                Model.Match.Balls[3].Return();
            }
            if (e.Step == ResetTutorialStepCtrlEvent.TutorialStep.Shot2)
            {
                Model.Match.Balls[0].Set(3500, 0);
                Model.Match.Balls[0].Return();
                Model.Match.Balls[1].Set(-6000, -2500);
                Model.Match.Balls[1].Return();
                // The second step starts with ball 3 already pocketed by the owner.
                Model.Match.Balls[3].Pocket(0, Model.Match.GetOwner().UserID);
            }

            // Physics is rebuilt from the moved balls so the next shot simulates from the new
            // layout.
            Model.Physics.ReInit(Model.Match.Balls);
            PoolObserver.FireEvent(new BallPositionsForcedEvent());

            // The camera zoom is skipped when no ball transforms exist yet.
            if (BallUtil.BallTransforms != null)
                PoolObserver.FireEvent(new TableCamZoomInEvent(BallUtil.BallTransforms[0].position, 3f));
        }
    }
}
