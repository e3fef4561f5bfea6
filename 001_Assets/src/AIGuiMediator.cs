/// <summary>
/// The GUI of the AI test scene (AIStarter): a mediator over its view under the GUI parent.
/// </summary>
public class AIGuiMediator : BaseMediator
{
}
