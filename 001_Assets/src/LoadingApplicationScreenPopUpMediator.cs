/// <summary>
/// Mediator for the application loading popup; adds nothing to BaseMediator.
/// </summary>
public class LoadingApplicationScreenPopUpMediator : BaseMediator
{
}
