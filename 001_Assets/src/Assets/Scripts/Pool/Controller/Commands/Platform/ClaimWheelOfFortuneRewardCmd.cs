/*
 * Tells the game message provider that the wheel-of-fortune reward was claimed; it takes no
 * arguments.
 */
namespace Assets.Scripts.Pool.Controller.Commands.Platform
{
    public class ClaimWheelOfFortuneRewardCmd : AbstractCommand
    {
        public ClaimWheelOfFortuneRewardCmd()
        {

        }
        protected override void Execute()
        {
            Pool.Service.Platform.GameMsgProvider.SendWofRewardClaimed();
        }
    }
}
