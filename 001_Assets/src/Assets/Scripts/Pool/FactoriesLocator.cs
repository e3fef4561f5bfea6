using Assets.Scripts.Common.View;

namespace Assets.Scripts.Pool {
  public class FactoriesLocator {
    /// <summary>
    /// Each FactoriesLocator builds its own notification factory on construction.
    /// </summary>
    public INotificationFactory Notification = new PoolNotificationFactory();
    private CuesMediator cues;
    /// <summary>
    /// Draws cue images and stats into panels; created through the UI manager on first use.
    /// </summary>
    public CuesMediator Cues {
      get { return cues != null ? cues : (cues = Pool.UI.CreateView<CuesMediator>()); }
    }
    public FactoriesLocator() {
    }
  }
}
