using Assets.Scripts.Pool.Controller.AppFsm;

/// <summary>
///     Dispatched when anything changes in the local settings
/// </summary>
internal class SettingsChangedEvent : AbstractEvent
{
}
