/*
 * Finishes startup after the owner logs in. It requests player levels, ranks and chat messages,
 * refreshes free coins and shows the table for the last selected stage. Each successful response
 * stores its data, sets its bit in a flags mask and calls FinishInitialization; minigames arrive
 * through the overridden handler. Once levels, ranks and minigames have all arrived, it fires
 * AppInitedEvent and switches the FSM exactly once. A failure in a critical load goes through
 * OnInitFailed, which restarts the app or shows a retry dialog. A chat-message failure is only
 * logged.
 */
using System;
using System.Linq;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Common.Events.Exceptions;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.AppFsm.TutorialState;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.User;
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Collections;
using Drarorel.Multiplayer.Content;
using Drarorel.Multiplayer.Products;
using Drarorel.Runtime.Services;
using Drarorel.SDK;
using Drarorel.SDK.UI;
using UnityEngine;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.LoadingApp
{
    internal class InitialUserLoggedInEventProcessor : BaseUserLoggedInEventProcessor
    {
        /// <summary>
        /// The values are distinct powers of two, so the handlers can OR completed loads together
        /// in any order.
        /// </summary>
        [Flags]
        enum LoadingProcesses
        {
            PlayerLevels = 1,
            PlayerRanks = 2,
            ChatMessages = 4,
            Minigames = 8
        }

        private const LoadingProcesses allFinished = LoadingProcesses.PlayerLevels | LoadingProcesses.PlayerRanks | LoadingProcesses.ChatMessages | LoadingProcesses.Minigames;
        /// <summary>
        /// This equals 1 | 2 | 8 = 11. ChatMessages is left out, so slow or failed chat messages
        /// never hold up startup.
        /// </summary>
        private const LoadingProcesses criticalStuff = LoadingProcesses.PlayerLevels | LoadingProcesses.PlayerRanks | LoadingProcesses.Minigames;

        /// <summary>
        /// The field is static, so the count is shared by all instances, and this class never
        /// resets it.
        /// </summary>
        public static int restartCounter = 0;

        protected Fsm fsm;
        /// <summary>
        /// Bits of the loads that completed successfully. It starts empty, and the handlers only
        /// ever add bits.
        /// </summary>
        private LoadingProcesses finishedLoadingProcesses = 0;
        /// <summary>
        /// More handlers, for example chat messages, may call FinishInitialization after the
        /// critical set is complete. This flag keeps the state switch from running twice.
        /// </summary>
        private bool stateSwitched = false;

        public InitialUserLoggedInEventProcessor(Fsm fsm)
        {
            this.fsm = fsm;
        }

        #region Init

        public override void ProcessEvent(OwnerLoggedInCtrlEvent e)
        {
            base.ProcessEvent(e);

            // The three requests are issued back to back without waiting. Completion order doesn't
            // matter, because each handler sets only its own bit.
            using (var contentService = Drarorel.Runtime.ServiceProvider.Get<Drarorel.Multiplayer.Content.IContentService>())
            {
                contentService.GetPlayerLevels(HandlePlayerLevelsObtained);
                contentService.GetPlayerRanks(HandlePlayerRanksObtained);
                contentService.GetChatMessages(HandleChatMessagesObtained);
            }

            Pool.Service.Platform.GameMsgProvider.UpdateFreeCoins();

            short stage = Pool.Model.Owner.GetLastSelectedStageID();
            // A stage ID of 0 means no stage was selected before, so the first stage definition is
            // used instead.
            if (stage== 0)
            {
                stage = Pool.Defs.Stages.GetAllItems()[0].ID;
            }
            Pool.UI.Table.ShowTableForStage(stage);
        }

        #region Res handlers

        /// <summary>
        /// Both branches leave OnInitFailed untouched here, so startup goes on without quick
        /// messages when this load fails.
        /// </summary>
        private void HandleChatMessagesObtained(CompletionArgs<Collection<ChatMessage>> respond)
        {
            if (!respond.HasError)
            {
                Pool.Model.Inv.SetQuickMessages(respond.Result);
                finishedLoadingProcesses |= LoadingProcesses.ChatMessages;
                FinishInitialization();
            }
            else
            {
                Drarorel.Diagnostics.Logger.WriteError("UserLoggedInEventProcessor HandleChatMessagesObtained", "GetChatMessages returned error: " + respond.Error);
            }
        }

        private void HandlePlayerLevelsObtained(CompletionArgs<Collection<PlayerLevel>> respond)
        {
            if (!respond.HasError)
            {
                Pool.Defs.XpValues.Levels = respond.Result.ToList();
                finishedLoadingProcesses |= LoadingProcesses.PlayerLevels;
                FinishInitialization();
            }
            else
            {
                Drarorel.Diagnostics.Logger.WriteError("UserLoggedInEventProcessor HandlePlayerLevelsObtained", "GetPlayerLevels returned error: " + respond.Error);
                OnInitFailed();
            }
        }

        private void HandlePlayerRanksObtained(CompletionArgs<Collection<PlayerRank>> respond)
        {
            if (!respond.HasError)
            {
                Pool.Defs.XpValues.Ranks = respond.Result.ToList();
                
                // Ranks are stored in ascending ID order, whatever order the server sent them in.
                Pool.Defs.XpValues.Ranks.Sort((a, b) => a.ID.CompareTo(b.ID));

                finishedLoadingProcesses |= LoadingProcesses.PlayerRanks;
                FinishInitialization();
            }
            else
            {
                Drarorel.Diagnostics.Logger.WriteError("UserLoggedInEventProcessor HandlePlayerRanksObtained", "GetPlayerRanks returned error: " + respond.Error);
                OnInitFailed();
            }
        }

        protected override void HandleMinigamesObtained(CompletionArgs<Collection<Drarorel.Multiplayer.Content.Minigame>> respond)
        {
            if (!respond.HasError)
            {
                Pool.Defs.Minigames.Reset();
                respond.Result.ForEach(minigame =>
                {
                    Pool.Defs.Minigames.AddMinigame(minigame);
                });
                finishedLoadingProcesses |= LoadingProcesses.Minigames;
                FinishInitialization();
            }
            else
            {
                Drarorel.Diagnostics.Logger.WriteError("UserLoggedInEventProcessor HandleMinigamesObtained", "GetMinigames returned error: " + respond.Error);
                OnInitFailed();
            }
        }

        private void FinishInitialization()
        {
            // Worked case: levels (1) and ranks (2) give 3, and 3 & 11 = 3 ≠ 11, so it keeps
            // waiting. When minigames arrive the mask becomes 11 and the switch happens.
            if ((finishedLoadingProcesses & criticalStuff) == criticalStuff && !stateSwitched)
            {
                Pool.Observer.FireEvent(new AppInitedEvent());

                string version = Drarorel.ClientSDK.Core.Singleton<ClientVersionInfo>.Instance.Version;
                // Time.time is cast to long, so the logged startup time is in whole seconds.
                PoolAnalytics.LogGameActionExt("user-ready", "system", "app-start", value3: (long)Time.time, string1: version);
                ChangeState();
                stateSwitched = true;
            }
        }

        /// <summary>
        /// Several critical loads can fail in the same login, and each failure calls this and uses
        /// up one of the automatic restarts. Retries started from the dialog do not raise the
        /// counter.
        /// </summary>
        private void OnInitFailed()
        {
            // The first three failures restart the app on their own; after that the player is
            // asked and restarts with Retry.
            if (restartCounter < 3)
            {
                restartCounter++;
                Pool.Controller.EventRouter.DispatchEvent(new Assets.Scripts.Pool.Events.Application.RestartAppRequestCtrlEvent());
            }
            else
            {
                var message = new MessageBoxArgs(MessageBoxArgs.SeverityTypes.Error, "SDK/Connection/ConnectionUnavailable",
                    confirmButton: new MessageBoxArgs.Button("SDK/General/Retry", () =>
                                {
                                    Pool.Controller.EventRouter.DispatchEvent(new Assets.Scripts.Pool.Events.Application.RestartAppRequestCtrlEvent());
                                }));

                Pool.Observer.ThrowException(new PlatformConnectionErrorException(new Assets.Scripts.Pool.Events.PoolMessageBoxArgs(message)));
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// The tutorial is skipped if it was completed, if any match was played, or if SkipTutorial
        /// is set, but ForceTutorial overrides all three. For example, a player with 5 matches and
        /// ForceTutorial set still gets the tutorial.
        /// </summary>
        protected virtual void ChangeState()
        {
            if ((Pool.Model.Owner.HasCompletedTutorial() || Pool.Model.Owner.Stats.MatchesPlayed > 0 || Pool.Controller.SkipTutorial) && !Pool.Controller.ForceTutorial)
            {
                fsm.SwitchState(new ClubStateCtrl(ClubMenuState.None));
            }
            else
            {
                fsm.SwitchState(new TutorialStartStateCtrl());
            }
        }


    }
}
