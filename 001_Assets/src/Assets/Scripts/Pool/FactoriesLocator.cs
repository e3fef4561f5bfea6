using Assets.Scripts.Common.View;

namespace Assets.Scripts.Pool {
  public class FactoriesLocator {
    /// <summary>
    /// Each FactoriesLocator builds its own notification factory on construction.
    /// </summary>
    public INotificationFactory Notification = new PoolNotificationFactory();
    public FactoriesLocator() {
    }
  }
}
