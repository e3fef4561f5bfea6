/*
 * Drives the computer opponent's quick-chat. It listens for chat, shot-result, turn and aiming
 * events. Each event becomes a PerceivedSituation that holds a chosen ExpressiveAction and a mood
 * shift; the shift is added to a two-axis Affect, and the reaction is queued. A queued situation
 * waits a random delay in a coroutine, then either passes a dice roll weighted by proactivity or
 * is forced, and it is held back while the AI is aiming on its own turn. Performed actions and the
 * owner's messages share one append-ordered log, interactionThread, which the counting helpers
 * scan to limit repeats and spam. Destroy must be called to stop the self-update coroutine and
 * remove the listeners.
 */
#region using

using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.AI;
using Assets.Scripts.Pool.Events.Match;
using Drarorel.ClientSDK.Core;
using Drarorel.Multiplayer.Content;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.SkillShots;
using Drarorel.Multiplayer.Users;
using Drarorel.SDK;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

namespace Assets.Scripts.Pool.Controller.AI.Social
{
    /// <summary>
    /// AICharacter is responsible for expressing mood through chat messages.
    /// It uses simple psychological model of a person. It has an affective state
    /// made of proactivity and enjoyment, which is shifted by shot results and
    /// chat messages and determines how the character reacts.
    /// </summary>
    public class AICharacter
    {
        /// <summary>
        /// Default delay window in seconds between perceiving an event and acting on it;
        /// PrepareToProcess and ProcessWaitingEvent use these as their default bounds.
        /// </summary>
        public const float MIN_REACTION_TIME = 3.5f;
        public const float MAX_REACTIONT_TIME = 6f;
        
        /// <summary>
        /// SelfUpdate waits a random time between half and twice this value, so 12.5 to 50 seconds,
        /// between its checks.
        /// </summary>
        public const float SELF_UPDATE_TIME = 25f;
        /// <summary>
        /// Besides the boredom threshold, MoodShift divides by this value (100) to turn its
        /// percentage arguments into fractions.
        /// </summary>
        public const float NO_INTERACTION_BOREDOM_TIME = 100f;

        /// <summary>
        /// Current mood on two clamped axes; every applied mood shift is added here, and its
        /// proactivity sets the reaction probability.
        /// </summary>
        protected Affect affectiveState;
        /// <summary>
        /// Log of the owner's chat messages and of every action the AI performed, silent ones with
        /// message ID -1 included, appended as they happen; the counting helpers walk it backward
        /// from the tail.
        /// </summary>
        protected LinkedList<ExpressiveAction> interactionThread;
        /// <summary>
        /// Situations whose delayed coroutine has not fired yet; PrepareToProcess refuses new ones
        /// while three are pending.
        /// </summary>
        protected List<PerceivedSituation> waitingEvents;
        /// <summary>
        /// Last shot by the owner and last shot by anyone else, kept so a later shot or chat
        /// message can be judged against them.
        /// </summary>
        protected ShotResultData playrsLastShot;
        protected ShotResultData myLastShot;

        /// <summary>
        /// Handle of the SelfUpdate coroutine, cleared by Destroy.
        /// </summary>
        protected Coroutine updateCoroutine;
        /// <summary>
        /// Together with IsAITurn, used to hold back messages while the AI is aiming; it starts as
        /// Finished, so nothing is held back before the first aiming event.
        /// </summary>
        protected AimingStatusState aimingStatus;
        protected bool IsAITurn;
        /// <summary>
        /// Time.time of the last aiming status change; SendQuickChatMessage delays any message that
        /// would go out within 1.75 seconds of it.
        /// </summary>
        protected float aimingStatusChangedTimestamp;
        

        // CONSTRUCTOR

        #region CONSTRUCTOR

        public AICharacter()
        {
            // Starts in the Happy preset: proactivity 0, enjoyment 40.
            affectiveState = Affect.CreateMood(Affect.MoodType.Happy);
            waitingEvents = new List<PerceivedSituation>();
            interactionThread = new LinkedList<ExpressiveAction>();
            // The listeners and the coroutine started here stay active until Destroy is called.
            RegisterEventListeners();

            // register self-updater function with coroutine callback
            updateCoroutine = CoroutineManager.Instance.RunCoroutine(SelfUpdate());

            aimingStatus = AimingStatusState.Finished;
        }

        #endregion

        #region PROPERTIES

        #region SecondsFromLastInterAction

        /// <summary>
        /// Seconds since the newest log entry; float.MaxValue when the log is empty, so any "longer
        /// than" comparison holds before the first interaction.
        /// </summary>
        public float SecondsFromLastInterAction
        {
            get
            {
                if (interactionThread.Count == 0){
                    return float.MaxValue;
                }
                return (float)(DateTime.Now - interactionThread.Last.Value.Timestamp).TotalSeconds;
            }
        }

        #endregion

        #endregion

        #region PUBLIC MEMBER

        #region Register/UnregisterEventListeners
        
        /// <summary>
        /// The constructor calls this, and UnregisterEventListeners removes the same four handlers.
        /// </summary>
        public void RegisterEventListeners()
        {
            Pool.Observer.AddListener<ChatMessageEvent>(PerceiveChatMessage);
            Pool.Observer.AddListener<ShotResultEvent>(PerceiveShotResult);
            Pool.Observer.AddListener<MatchInputChangedEvent>(HandleMatchInputChanged);
            Pool.Observer.AddListener<AimingStatusEvent>(HandleAimingStatusChange);
        }

        public void UnregisterEventListeners()
        {
            Pool.Observer.RemoveListener<ChatMessageEvent>(PerceiveChatMessage);
            Pool.Observer.RemoveListener<ShotResultEvent>(PerceiveShotResult);
            Pool.Observer.RemoveListener<MatchInputChangedEvent>(HandleMatchInputChanged);
            Pool.Observer.RemoveListener<AimingStatusEvent>(HandleAimingStatusChange);
        }

        #endregion

        #region Destroy

        /// <summary>
        /// Stops the self-update coroutine at most once and unsubscribes; reaction coroutines that
        /// are already running are not stopped here.
        /// </summary>
        public void Destroy()
        {
            if (updateCoroutine != null){
                CoroutineManager.Instance.KillCoroutine(updateCoroutine);
                updateCoroutine = null;
            }
            UnregisterEventListeners();
        }

        #endregion

        #region SelfUpdate

        public IEnumerator SelfUpdate()
        {
            while (true){

                // Waits a random 12.5 to 50 seconds before each check.
                yield return new WaitForSeconds(UnityEngine.Random.Range(SELF_UPDATE_TIME / 2, 2 * SELF_UPDATE_TIME));

                // if participant is excited but he feels boredom for long time
                if (HowAmI() == Affect.MoodType.Excited && SecondsFromLastInterAction > NO_INTERACTION_BOREDOM_TIME){
                }

                
            }
        }

        #endregion

        #region HandleMatchInputChanged

        public void HandleMatchInputChanged(MatchInputChangedEvent e)
        {
            // It is the AI's turn when match input belongs to the opponent side.
            IsAITurn = (e.Input == MatchInput.Opponent);
        }

        #endregion

        #region HandleAimingStatusChange

        public void HandleAimingStatusChange(AimingStatusEvent aimingStatusEvent)
        {
            aimingStatus = aimingStatusEvent.State;
            // Stores game time rather than wall-clock time, so SendQuickChatMessage can compare it
            // with Time.time.
            aimingStatusChangedTimestamp = Time.time;
        }

        #endregion

        #region PerceiveChatMessage

        public void PerceiveChatMessage(ChatMessageEvent chatEvent)
        {
            // messages from server
            if (chatEvent.Message.Type == ChatMessageTypes.Server){
                return;
            }

            // Server messages are never answered, and only the owner's messages are logged and
            // answered; any other message is ignored.
            if (chatEvent.FromOwner){
                // The owner's message is logged before a reaction is chosen, so the counts in
                // FedUpPrevention already include it.
                interactionThread.AddLast(new ExpressiveAction(chatEvent.Message.ID, affectiveState, false, true));
                // respond to opponent's chat
                PerceivedSituation situation = new PerceivedSituation(howToHandel: PerceivedSituation.HandleType.CouldReact);
                // ChooseReactionToMessage sets AffectShift and may change the handling to
                // MustReact or Ignore; the shift is applied here even if the reaction is dropped
                // later.
                situation.ReactionToEvent = ChooseReactionToMessage(situation, chatEvent.Message.ID);
                AdjustAffectiveState(situation.AffectShift);
                PrepareToProcess(situation);
            }
        }

        #endregion

        #region PerceiveShotResult

        public void PerceiveShotResult(Events.AI.ShotResultEvent shotResultEvent)
        {
            PerceivedSituation situation = new PerceivedSituation(howToHandel: PerceivedSituation.HandleType.CouldReact);
            // The reaction is chosen before the last-shot fields are updated, so the Great case
            // compares this shot with the owner's previous one.
            situation.ReactionToEvent = ChooseReactionToShotResult(situation, shotResultEvent.Data);

            // update last shots data
            if (shotResultEvent.Data.PlayerID == Pool.Model.Owner.UserID){
                playrsLastShot = shotResultEvent.Data;
            } else{
                myLastShot = shotResultEvent.Data;
            }
            

            AdjustAffectiveState(situation.AffectShift);
            // Shot reactions wait 5 to 7 seconds.
            PrepareToProcess(situation, 5, 7);
        }

        #endregion

        #region PerceiveMatchStarted: Send a greeting message after several seconds.

        public void PerceiveMatchStarted()
        {
            // Message 2 is queued with an answer expected: if it is performed and the owner says
            // nothing within 12 seconds, the AI shifts toward Calm. It still has to pass the
            // probability roll.
            PerceivedSituation situation = new PerceivedSituation(reactionToEvent: new ExpressiveAction(2, affectiveState, true), howToHandel: PerceivedSituation.HandleType.CouldReact);
            PrepareToProcess(situation, 8f, 12f);
        }

        #endregion

        #region PerceiveBoredom: Say something everytime, random when bored.

        public void PerceiveBoredom()
        {
            // Only about one call in ten produces anything.
            if (UnityEngine.Random.Range(0f, 1f) > 0.9f)
            {
                PerceivedSituation situation = new PerceivedSituation(reactionToEvent: new ExpressiveAction(12, affectiveState), howToHandel: PerceivedSituation.HandleType.CouldReact);
                situation.AffectShift = MoodShift(Affect.MoodType.Calm, 0, 10f);
                // Message 12 is queued with a short 0 to 1 second delay.
                PrepareToProcess(situation, 0, 1);
            }
        }
        #endregion

        #region PrepareToProcess

        /// <summary>
        /// Queues a situation and starts a coroutine that acts on it after a random delay within
        /// the given bounds. Ignore situations, and any situation that arrives while three are
        /// pending, are dropped without effect.
        /// </summary>
        public void PrepareToProcess(PerceivedSituation perceivedSituation, float minReactionTime = MIN_REACTION_TIME, float maxReactionTime = MAX_REACTIONT_TIME)
        {
            if (perceivedSituation.HowToHandle == PerceivedSituation.HandleType.Ignore || waitingEvents.Count >= 3){
                return;
            }

            waitingEvents.Add(perceivedSituation);
            CoroutineRunner.Instance.RunCoroutine(ProcessWaitingEvent(perceivedSituation, minReactionTime, maxReactionTime));
        }

        #endregion

        #region ProcessWaitingEvent

        public IEnumerator ProcessWaitingEvent(PerceivedSituation perceivedSituation, float minReactionTime = MIN_REACTION_TIME, float maxReactionTime = MAX_REACTIONT_TIME)
        {
            // AI is reacting in the order of the events
            yield return new WaitForSeconds(UnityEngine.Random.Range(minReactionTime, maxReactionTime));

            if (waitingEvents.Contains(perceivedSituation) == false){
                yield break;
            }

            // Removing the situation before acting frees a slot in the three-item queue.
            waitingEvents.Remove(perceivedSituation);
            ExpressiveAction reaction = perceivedSituation.ReactionToEvent;

            if (reaction == null){
                yield break;
            }

            bool shouldReact = false;
            // CouldReact passes a dice roll weighted by proactivity and MustReact always passes;
            // any other handling leaves shouldReact false.
            switch (perceivedSituation.HowToHandle){
                case (PerceivedSituation.HandleType.CouldReact): {
                        shouldReact = ShouldReactThroughProbability();
                    } break;
                case (PerceivedSituation.HandleType.MustReact): {
                        shouldReact = true;
                    } break;
            }

            if (shouldReact == false){
                yield break;
            }

            // The reaction goes out unless it is the AI's turn and aiming has not finished. In
            // that case a MustReact situation is re-queued with a 1.75 to 3.5 second delay and
            // tried again, while a CouldReact one is dropped.
            if (IsAITurn == false || aimingStatus == AimingStatusState.Finished)
            {
                Perform(reaction);
            }
            else 
            {
                // If it is AI's turn and he is already aiming, we don't want to send the message.
                // Repeat the same steps in a moment if it is AI's turn and he is still aiming.
                if (perceivedSituation.HowToHandle == PerceivedSituation.HandleType.MustReact)
                {
                    // Re-queuing goes through the same three-item limit, so a full queue drops the
                    // situation.
                    PrepareToProcess(perceivedSituation, 1.75f, MIN_REACTION_TIME);
                }
            }
        }

        #endregion

        #region ChooseReactionToMessage

        /// <summary>
        /// Builds a list of candidate replies to the owner's message ID, where -1 means staying
        /// silent and repeated entries weight the draw, sets the mood shift, and then picks one
        /// entry uniformly. With a null situation or no candidates the result is a silent action.
        /// </summary>
        protected ExpressiveAction ChooseReactionToMessage(PerceivedSituation perceivedSituation, short MessageId)
        {
            short choosenMessageId = -1;
            if (perceivedSituation != null){

                List<short> possibilities = new List<short>();

                switch (MessageId)
                {
                    // good luck
                    case (2):
                        {
                            // If the AI already used message 2 in the last hour, it answers with
                            // silence or 12 at even odds; otherwise it must reply with 2 and
                            // becomes more excited.
                            if (CountChatMessageUsage(2) > 0){
                                possibilities.Add(-1);
                                possibilities.Add(12);
                            } else{
                                possibilities.Add(2);
                                perceivedSituation.HowToHandle = PerceivedSituation.HandleType.MustReact;
                                perceivedSituation.AffectShift = MoodShift(Affect.MoodType.Excited, 20, 40);
                            }
                        } break;

                    // Player scored a lot of points
                    case(3):
                        {
                            // Judges the AI's own last shot; unless that shot was Good, Great or
                            // GodLike there are no candidates and no mood shift.
                            var classification = AIShotPerception.Classify(myLastShot);
                            if (classification == AIShotPerception.ShotClassificationType.Good || classification == AIShotPerception.ShotClassificationType.Great || classification == AIShotPerception.ShotClassificationType.GodLike)
                            {
                                perceivedSituation.AffectShift = MoodShift(Affect.MoodType.Excited, 20, 50);
                                possibilities.Add(12);
                                possibilities.Add(17);
                                possibilities.Add(19);
                            }
                        } break;

                    // end of a round
                    case (4):
                    case (5):
                        {
                            // The shift is only stored here, so enjoyment is tested against the
                            // mood as it was before this message.
                            perceivedSituation.AffectShift = MoodShift(Affect.MoodType.Active, 0, 10f);

                            // if enough happy
                            if (affectiveState.Enjoyment > 45){
                                // Above 45 enjoyment the answer is silence or 17 at even odds;
                                // otherwise nothing is said.
                                possibilities.Add(-1);
                                possibilities.Add(17);
                            }
                        } break;

                    // Aimoff
                    case (16): 
                        {
                            // Replies in kind with 16 while enjoyment is positive, otherwise with
                            // 11.
                            perceivedSituation.AffectShift = MoodShift(Affect.MoodType.Depressed, 20, 50);
                            if (affectiveState.Enjoyment > 0){
                                possibilities.Add(16);
                            } else {
                                possibilities.Add(11);
                            }
                        } break;
                    
                    // Interacion Time out
                    case(11):
                        {
                            perceivedSituation.AffectShift = MoodShift(Affect.MoodType.Stressed, 10, 20);
                            // With enjoyment above 45 the list is -1, -1, 12, which gives two
                            // chances in three of silence; otherwise it is -1, 11 at even odds.
                            possibilities.Add(-1);

                            // if enough happy
                            if (affectiveState.Enjoyment > 45){
                                possibilities.Add(-1);
                                possibilities.Add(12);
                            }   else{
                                possibilities.Add(11);
                            }
                        }break;
                    
                    default:
                        {
                            // Any other message is answered with 12 or 17 at even odds.
                            perceivedSituation.AffectShift = MoodShift(Affect.MoodType.Active, 0, 10);
                            possibilities.Add(12);
                            possibilities.Add(17);
                        }break;
                }

                // filter out data that we don't have
                FilterOutInvalidMessages(ref possibilities);
                // Runs after the switch, so it can override both the shift and the handling chosen
                // above.
                FedUpPrevention(perceivedSituation, MessageId);


                if (possibilities.Count > 0) {
                    // Range with int bounds excludes the upper bound, so the index is always
                    // valid.
                    int randomIndex = UnityEngine.Random.Range(0, possibilities.Count);
                    choosenMessageId = possibilities[randomIndex];
                }
                
               
            }

           return new ExpressiveAction(choosenMessageId, affectiveState);
        }

        #endregion

        #region ChooseReactionToShotResult

        /// <summary>
        /// A notable shot by the owner may earn praise or a taunt, while the AI's own shots only
        /// move its mood. Candidates are filtered and drawn the same way as in
        /// ChooseReactionToMessage. Owner shots never set AffectShift, so it stays the zero shift
        /// from the constructor.
        /// </summary>
        protected ExpressiveAction ChooseReactionToShotResult(PerceivedSituation perceivedSituation, ShotResultData shotData)
        {
            bool isPlayer = shotData.PlayerID == Pool.Model.Owner.UserID;
            short choosenMessageId = -1;
            List<short> possibilities = new List<short>();

            if (isPlayer)
            {
                // check skill shots to react to players awesomeness
                var classification = AIShotPerception.Classify(shotData);
                
                switch (classification)
                {
                    // A Good shot by the owner adds no candidate, so the AI stays silent.
                    case (AIShotPerception.ShotClassificationType.Good):
                        {

                        } break;

                    case (AIShotPerception.ShotClassificationType.Great):
                        {
                            var lastShotClassification = AIShotPerception.Classify(playrsLastShot);                            
                            // Message 17 needs the owner's previous shot to be Good or Great and
                            // no use of 17 by the AI in the last 360 seconds; message 3 needs no
                            // use in the last 40 seconds.
                            if (lastShotClassification == AIShotPerception.ShotClassificationType.Good || lastShotClassification == AIShotPerception.ShotClassificationType.Great)
                            {
                                if (CountChatMessageUsage(17, false, 360) == 0){
                                    possibilities.Add(17);
                                }
                            }

                            if (CountChatMessageUsage(3, false, 40) == 0)
                            {
                                possibilities.Add(3);
                            }

                        } break;

                    case (AIShotPerception.ShotClassificationType.GodLike):
                        {
                            // The taunt is 17 while enjoyment is positive, otherwise 4, and is
                            // used at most once per 360 seconds.
                            short goodTaunt = 4;
                            if (affectiveState.Enjoyment > 0){
                                goodTaunt = 17;
                            }

                            if (CountChatMessageUsage(goodTaunt, false, 360) == 0){
                                possibilities.Add(goodTaunt);
                            }

                        } break;

                    case (AIShotPerception.ShotClassificationType.End):
                        {
                            // End comes from the HitIll and RuleWin states in Classify.
                            possibilities.Add(18);
                        }break;

                    default:
                        {}break;
                }
            }
            else
            {
                // check skill shots to evaluate strategic plans of the opponent
                var classification = AIShotPerception.Classify(shotData);

                switch (classification)
                {
                    case (AIShotPerception.ShotClassificationType.Good):
                    case (AIShotPerception.ShotClassificationType.Great):
                    case (AIShotPerception.ShotClassificationType.GodLike):
                        {
                            // Good AI shots raise excitement slightly but produce no message.
                            perceivedSituation.AffectShift = MoodShift(Affect.MoodType.Excited, 0, 5);
                        }
                        break;

                    case (AIShotPerception.ShotClassificationType.Bad):
                        {
                            // Two silent entries against one message 5 give two chances in three
                            // of silence when 5 is allowed, and certain silence otherwise.
                            possibilities.Add(-1);
                            possibilities.Add(-1);
                            if (CountChatMessageUsage(5, false, 360) == 0){
                                possibilities.Add(5);
                            }
                            perceivedSituation.AffectShift = MoodShift(Affect.MoodType.Depressed, 0, 10);
                        }
                        break;

                    case (AIShotPerception.ShotClassificationType.Terrible):
                        {
                            // One silent entry against message 5 gives even odds when 5 is
                            // allowed.
                            possibilities.Add(-1);
                            if (CountChatMessageUsage(5, false, 360) == 0){
                                possibilities.Add(5);
                            }
                            perceivedSituation.AffectShift = MoodShift(Affect.MoodType.Depressed, 0, 20);
                        }
                        break;
                    case (AIShotPerception.ShotClassificationType.WTF):
                        {
                            perceivedSituation.AffectShift = MoodShift(Affect.MoodType.Depressed, 0, 3);
                        }
                        break;

                    default:
                        {
                            perceivedSituation.AffectShift = MoodShift(Affect.MoodType.Depressed, 0, 3);
                        } break;
                }
            }

            FilterOutInvalidMessages(ref possibilities);
            if (possibilities.Count > 0){
                int randomIndex = UnityEngine.Random.Range(0, possibilities.Count);
                choosenMessageId = possibilities[randomIndex];
            }
            
            // Only message 3 expects an answer from the owner; Perform then starts the 12-second
            // wait.
            bool isSomeReactionExpected = (choosenMessageId == (short)3);
            return new ExpressiveAction(choosenMessageId, affectiveState, isSomeReactionExpected);
        }

        #endregion

        #region ShouldReactThroughProbability

        /// <summary>
        /// Draws a value from 0 to 1.01 and reacts when normalized proactivity reaches it. For
        /// example, proactivity 0 normalizes to 0.5, which is about a 50 percent chance; even at
        /// the maximum of 1.0, a draw above 1.0 still declines.
        /// </summary>
        protected bool ShouldReactThroughProbability()
        {
            // Random Function [returns values between [0, 1.01]]
            float selectValue = UnityEngine.Random.Range(0f, 1.01f);

            // because showing emotion is costly, we show it only when we think
            // it could have IMPACT on other participants
            return (affectiveState.NormalizedProactivity >= selectValue);
        }

        #endregion

        #region Perform

        /// <summary>
        /// Logs the action, silent ones included, so the interaction timer and the counters see it.
        /// It then sends the message and, if an answer is expected, starts watching for one.
        /// </summary>
        protected void Perform(ExpressiveAction expressiveAction)
        {
            interactionThread.AddLast(expressiveAction);
            CoroutineManager.Instance.RunCoroutine(SendQuickChatMessage(expressiveAction.MessageId));

            if (expressiveAction.IsSomeReactionExpected)
            {
                CoroutineRunner.Instance.RunCoroutine(ReactionExpectedInTimeFromNow(12f, moodShiftOnNoReaction: MoodShift(Affect.MoodType.Calm, 20, 40)));
            }
        }

        protected IEnumerator SendQuickChatMessage(short messageId)
        {
            // ID -1 sends nothing.
            if (messageId != -1)
            {
                // wait AI until the usual time of getting the result of the shot
                if (Time.time - aimingStatusChangedTimestamp < 1.75f)
                {
                    yield return new WaitForSeconds(1.75f);
                }

                // get messages with the given ID
                ChatMessage message = Pool.Model.Inv.GetMessageById(messageId);
                // Nothing is sent when the inventory has no message with this ID.
                if (message != null)
                {
                    Pool.Observer.FireEvent(
                        new ChatMessageEvent(
                            message,
                            false
                            )
                        );
                }
            }

            yield return null;
        }

        /// <summary>
        /// After the given number of seconds, checks whether the owner sent any message in that
        /// same window; if none arrived, the optional shift is applied.
        /// </summary>
        private IEnumerator ReactionExpectedInTimeFromNow(float seconds, Affect moodShiftOnNoReaction = null)
        {
            DateTime now = DateTime.Now;
            yield return new WaitForSeconds(seconds);

            if (CountChatMessages(true, seconds) > 0)
            {
                // Good
            } else{
                // bad
                if (moodShiftOnNoReaction != null){
                    AdjustAffectiveState(moodShiftOnNoReaction);
                }
            }
        }

        #endregion

        #region MoodShift

        /// <summary>
        /// Returns the named preset with each axis scaled by its own random percentage in the given
        /// range. For example, Calm is (-40, 0); with draws of 30 and 25 the result is (-12, 0).
        /// </summary>
        public static Affect MoodShift(Affect.MoodType moodType, float minPercentage = 0, float maxPercentage = 5)
        {
            Affect result = Affect.CreateMood(moodType);
            result.Proactivity *= UnityEngine.Random.Range(minPercentage, maxPercentage) / NO_INTERACTION_BOREDOM_TIME;
            result.Enjoyment *= UnityEngine.Random.Range(minPercentage, maxPercentage) / NO_INTERACTION_BOREDOM_TIME;
            return result;
        }

        #endregion

        #region AdjustAffectiveState

        /// <summary>
        /// Adds the shift on both axes, and the Affect setters clamp each sum to -50..50, so
        /// enjoyment 40 plus 20 becomes 50.
        /// </summary>
        protected void AdjustAffectiveState(Affect affectShift)
        {
            affectiveState.Proactivity += affectShift.Proactivity;
            affectiveState.Enjoyment += affectShift.Enjoyment;
        }

        #endregion

        #region HowAmI

        /// <summary>
        /// Names the preset mood nearest to the current state.
        /// </summary>
        public Affect.MoodType HowAmI()
        {
            return Affect.Diagnose(affectiveState);
        }

        #endregion

        #region FilterOutInvalidMessages

        /// <summary>
        /// Filter out data that we don't have - the case when the bot doesn't
        /// have the message because of the different tier.
        /// </summary>
        protected void FilterOutInvalidMessages(ref List<short> messages)
        {
            if (messages == null){
                return;
            }

            // Keeps -1, because it stands for silence rather than a missing message.
            messages.RemoveAll(m => Pool.Model.Inv.GetMessageById(m) == null && m != -1);
        }

        #endregion

        #region FedUpPrevention

        /// <summary>
        /// Marks the situation Ignore, with a depressed shift of up to 20 percent, when the owner
        /// has sent more than five messages in the last 5 seconds or the same ID more than four
        /// times in 10 seconds. If both hold, the second shift replaces the first.
        /// </summary>
        public void FedUpPrevention(PerceivedSituation perceivedSituation, short messageId)
        {
            // In case we react too much in the short period of time
            if (CountChatMessages(true, 5) > 5)
            {
                perceivedSituation.AffectShift = MoodShift(Affect.MoodType.Depressed, 0, 20);
                perceivedSituation.HowToHandle = PerceivedSituation.HandleType.Ignore;
            }

            // In case that the same message was used too many times in the last 10 seconds
            if (CountChatMessageUsage(messageId, true, 10) > 4)
            {
                perceivedSituation.AffectShift = MoodShift(Affect.MoodType.Depressed, 0, 20);
                perceivedSituation.HowToHandle = PerceivedSituation.HandleType.Ignore;
            }
        }

        #endregion

        #region CountChatMessageUsage

        /// <summary>
        /// Counts log entries with this ID and owner flag that are newer than secondsBack, one hour
        /// by default. It walks backward from the tail and stops at the first entry at or before
        /// the cutoff, so it relies on newer entries being appended later.
        /// </summary>
        public int CountChatMessageUsage(short messageId, bool fromOwner = false, float secondsBack = 3600)
        {
            int result = 0;
            DateTime back = DateTime.Now.AddSeconds(-secondsBack);

            if (interactionThread.Count > 0) {

                LinkedListNode<ExpressiveAction> node = interactionThread.Last;

                // for each message since back time
                while (true){
                    if (node.Value.Timestamp > back) {
                        if (node.Value.FromOwner == fromOwner && node.Value.MessageId == messageId){
                            result += 1;
                        }
                    }
                    else {
                        break;
                    }

                    node = node.Previous;

                    if (node == null)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        #endregion

        #region CountChatMessages

        /// <summary>
        /// Uses the same backward walk as CountChatMessageUsage but counts every entry with the
        /// given owner flag.
        /// </summary>
        public int CountChatMessages(bool fromOwner = false, float secondsBack = 3600)
        {
            int result = 0;
            DateTime back = DateTime.Now.AddSeconds(-secondsBack);

            if (interactionThread.Count > 0)
            {

                LinkedListNode<ExpressiveAction> node = interactionThread.Last;

                // for each message since back time
                while (true)
                {
                    if (node.Value.Timestamp > back)
                    {
                        if (node.Value.FromOwner == fromOwner){
                            result += 1;
                        }
                    }
                    else
                    {
                        break;
                    }

                    node = node.Previous;

                    if (node == null)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        #endregion

        #endregion
    }
}
