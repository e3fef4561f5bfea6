/*
 * Asks the platform to combine the given source cue with the owner's active cue, read from
 * Owner.ActiveCueID when the command executes.
 */
namespace Assets.Scripts.Pool.Controller.Commands.Platform
{
    public class CombineCuesCmd : AbstractCommand
    {
        private long sourceCueProductID;

        public CombineCuesCmd(long sourceCueProductID)
        {
            this.sourceCueProductID = sourceCueProductID;
        }

        protected override void Execute()
        {
            Assets.Scripts.Pool.Pool.Service.Platform.GameMsgProvider.CombineCues(sourceCueProductID, Pool.Model.Owner.ActiveCueID);
        }
    }
}
