/*
 * Places tutorial balls at fixed table coordinates for the requested step and rebuilds physics
 * from the match balls. It then announces that ball positions were forced and zooms the camera on
 * ball 0 when ball transforms exist.
 */
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Tutorial
{
    using Events;
    using Events.Tutorial;
    using Utils;

    internal class ResetTutorialStepEventProcessor: SingleEventProcessor<ResetTutorialStepCtrlEvent>
    {
        public override void ProcessEvent(ResetTutorialStepCtrlEvent e)
        {
            if(e.Step == ResetTutorialStepCtrlEvent.TutorialStep.Shot)
            {
                // Step Shot sets balls 0 and 3 to fixed coordinates and calls Return on each.
                Pool.Model.Match.Balls[0].Set(1050, 190);
                Pool.Model.Match.Balls[0].Return();
                Pool.Model.Match.Balls[3].Set(6800, -3110);
                Pool.Model.Match.Balls[3].Return();
            }
            if (e.Step == ResetTutorialStepCtrlEvent.TutorialStep.Shot2)
            {
                Pool.Model.Match.Balls[0].Set(3500, 0);
                Pool.Model.Match.Balls[0].Return();
                Pool.Model.Match.Balls[1].Set(-6000, -2500);
                Pool.Model.Match.Balls[1].Return();
                // For Shot2, ball 3 is pocketed for the owner rather than placed.
                Pool.Model.Match.Balls[3].Pocket(0, Pool.Model.Match.GetOwner().UserID);
            }

            // Physics is rebuilt for every step value, so the simulation matches the model after
            // any repositioning.
            Pool.Model.Physics.ReInit(Pool.Model.Match.Balls);
            Pool.Observer.FireEvent(new BallPositionsForcedEvent());

            if (BallUtil.BallTransforms != null)
                Pool.Observer.FireEvent(new TableCamZoomInEvent(BallUtil.BallTransforms[0].position, 3f));
        }
    }
}
