/*
 * Singleton-attributed holder for shared controllers and for bot and tutorial flags. Friends and
 * Resources are created with the object; the AI players, event router, Fsm and frame update
 * controller stay null until assigned from outside.
 */
using Drarorel;
using Drarorel.DPPE.ai;
using Drarorel.Net;
using Assets.Scripts.Pool.Controller;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.ServerEventRouter;

[Singleton]
public class ControllerLocator
{
    public FriendDialogsController Friends = new FriendDialogsController();
    public PoolResourceController Resources = new PoolResourceController();

    public IAIPlayer AIPlayer;
    public IAIPlayer AIGuide;

    public EventRouter EventRouter;
    public Fsm Fsm;

    public FrameUpdateController FrameUpdateController;

    public bool LoosingBot = false;
    public bool BotPocketingCueBall;

    public bool SkipTutorial = false;
    public bool ForceTutorial = false;
}
