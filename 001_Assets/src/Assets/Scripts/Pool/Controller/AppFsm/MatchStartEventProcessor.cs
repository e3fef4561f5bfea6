/*
 * Reacts to the server's match-start event by storing the match in the model, confirming it to the
 * room and announcing the start and the stage. It then builds the physics table from the match
 * balls and sets up AI helpers on Pool.Controller. The base class holds this shared work; the
 * pre-match and rematch subclasses run it and then advance their own state machine, while the
 * tutorial subclass adds nothing. The pre-match variant's postpone condition is tied to
 * OpponentConnected, the state PlayerConnectEventProcessor sets.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool.Controller.AppFsm.AfterMatchState;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Match;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.PreMatch;
using Assets.Scripts.Utils;
using Drarorel.DPPE.ai;

namespace Assets.Scripts.Pool.Controller.AppFsm
{
    internal class BaseMatchStartEventProcessor : AbstractRoomEventProcessor<MatchStartServerEvent>
    {
        protected void CreateAIGuide()
        {
            // A guide left from a previous match is destroyed and cleared first, so only one guide
            // is held at a time.
            if (Pool.Controller.AIGuide != null)
            {
                Pool.Controller.AIGuide.Destroy();
                Pool.Controller.AIGuide = null;
            }

            var validBallTypes = new List<Int32>();
            validBallTypes.Add(5);
            validBallTypes.Add(14);
            // The guide uses a fixed accuracy and difficulty of 0.5 and a fixed two-entry ball
            // type list, not any profile values.
            Pool.Controller.AIGuide = new Drarorel.DPPE.ai.AIPlayer();
            Pool.Controller.AIGuide.Init(Pool.Model.Physics.Scene, 0.5f, 0.5f, validBallTypes, false);
        }

        protected void CreateAIPlayer()
        {
            if (Pool.Controller.AIPlayer != null)
            {
                Pool.Controller.AIPlayer.Destroy();
                Pool.Controller.AIPlayer = null;
            }

            Pool.Controller.AIPlayer = new Drarorel.DPPE.ai.AIPlayer();
            // Shot priorities come from the opponent profile, and a missing list passes null as
            // the ball types. Accuracy and ShotsDifficulty fall back to 0.5 when the profile lacks
            // them.
            var profileValidTypes = Pool.Model.Opponent.Profile.GetList("ShotsPriorities");
            var validBallTypes = profileValidTypes == null ? null : profileValidTypes.ToCollection<int>();
            Pool.Controller.AIPlayer.Init(Pool.Model.Physics.Scene, Pool.Model.Opponent.Profile.GetSingle("Accuracy", 0.5f), Pool.Model.Opponent.Profile.GetSingle("ShotsDifficulty", 0.5f), validBallTypes, true);
        }
       
        protected override void ProcessRoomEvent(MatchStartServerEvent e)
        {
            Pool.Model.Match = e.Data;
            Pool.Service.Platform.Context.RoomManager.SendMatchStartConfirm();
            Pool.Observer.FireEvent(new MatchStartEvent(e.Data));
            Pool.Observer.FireEvent(new StageChangedEvent(e.Data.GetStage().ID));
            // Physics is initialised from the match balls before the AI helpers are built, and
            // both helpers are initialised with Physics.Scene.
            Pool.Model.Physics.Init(e.Data.Balls);

            // Only an AI opponent gets its own AIPlayer, which MatchEndEventProcessor destroys at
            // match end; the guide is created for every match.
            if (Drarorel.Multiplayer.Users.AIPlayer.IsAI(e.Data.GetOpponent().UserID))
            {
                this.CreateAIPlayer();
            }
            this.CreateAIGuide();
        }
    }

    internal class MatchStartEventProcessor : BaseMatchStartEventProcessor
    {
        private readonly PreMatchFsm preMatchFsm;

        public MatchStartEventProcessor(PreMatchFsm preMatchFsm)
        {
            this.preMatchFsm = preMatchFsm;
            postponeCondition = (e) => preMatchFsm.State != PreMatchState.PreMatchState.OpponentConnected;
        }

        protected override void ProcessRoomEvent(MatchStartServerEvent e)
        {
            // The base work runs first, so the match and physics exist before the FSM enters
            // MatchStarted, the state HandshakeDoneEventProcessor's postpone condition is tied to.
            base.ProcessRoomEvent(e);
            preMatchFsm.ChangeState(PreMatchState.PreMatchState.MatchStarted, PreMatchImpulse.MatchStartedEvent);
        }
    }

    internal class TutorialMatchStartEventProcessor : BaseMatchStartEventProcessor
    {
    }
    
    internal class ReMatchStartEventProcessor : BaseMatchStartEventProcessor
    {
        private readonly AfterMatchFsm fsm;

        public ReMatchStartEventProcessor(AfterMatchFsm fsm)
        {
            this.fsm = fsm;
        }

        protected override void ProcessRoomEvent(MatchStartServerEvent e)
        {
            // As in the pre-match flow, the match is set up before the after-match FSM enters
            // MatchStarted, the state RematchHandshakeDoneEventProcessor's condition checks.
            base.ProcessRoomEvent(e);
            this.fsm.ChangeState(AfterMatchState.AfterMatchState.MatchStarted);
        }
    }
}
