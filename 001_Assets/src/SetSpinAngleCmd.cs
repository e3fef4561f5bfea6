/// <summary>
/// Command holding one spin angle, fixed at construction.
/// </summary>
public class SetSpinAngleCmd : AbstractCommand
{
	private float spinAngle;

	public SetSpinAngleCmd (float spinAngle)
	{
		this.spinAngle = spinAngle;
	}

	protected override void Execute ()
	{
	}
}
