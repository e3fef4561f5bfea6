using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.ServerEventRouter;

namespace Assets.Scripts.Pool.Controller.AppFsm
{
    /// <summary>
    /// One state of the app state machine. Fsm calls PreInit when the state is requested, Init and
    /// TransitionIn when it starts, TransitionOut when it closes and Destroy once it has closed;
    /// the router hands it controller events through TryProcessEvent.
    /// </summary>
    public interface IAppState
    {
        void PreInit(Fsm fsm, EventRouter router);
        void Init();
        void TransitionIn();
        void TransitionOut();
        void Destroy();
        void TryProcessEvent(AbstractControllerEvent e);
    }
}
