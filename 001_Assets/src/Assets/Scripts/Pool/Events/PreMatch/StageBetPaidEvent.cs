/*
 * Event reporting that a stage's bet was paid. It carries the stage id and the pre-match opponent
 * type.
 */
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;

namespace Assets.Scripts.Pool.Events.PreMatch
{
    public class StageBetPaidEvent : AbstractEvent
    {
        public short StageId;
        public PreMatchOpponentType Type;

        public StageBetPaidEvent(short stageId, PreMatchOpponentType type)
        {
            StageId = stageId;
            Type = type;
        }
    }
}
