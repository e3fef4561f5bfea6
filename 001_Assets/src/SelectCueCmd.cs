/*
 * Makes a cue the owner's active cue; CheckConditions returns an error when the inventory has no
 * such cue and otherwise defers to the base check.
 */
using Assets.Scripts.Pool;

public class SelectCueCmd : AbstractCommand
{
    readonly long _cueId;
    public SelectCueCmd(long cueID)
    {
        _cueId = cueID;
    }
    protected override void Execute()
    {
        Pool.Model.Owner.SetActiveCue(_cueId);
    }

    protected override ExceptionEventBase CheckConditions()
    {
        if (Pool.Model.Inv.GetCue(_cueId) == null)
        {
            return new ExceptionEventBase();
        }
        return base.CheckConditions();
    }
}
