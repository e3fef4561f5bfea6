/*
 * Asks the game message provider to sell one owned cue, identified by its user product ID rather
 * than by the cue definition.
 */
namespace Assets.Scripts.Pool.Controller.Commands.Platform
{
    public class SellCueCmd : AbstractCommand
    {
        private long cueUserProductID;

        public SellCueCmd(long cueUserProductID)
        {
            this.cueUserProductID = cueUserProductID;
        }

        protected override void Execute()
        {
            Pool.Service.Platform.GameMsgProvider.SellCue(cueUserProductID);
        }
    }
}
