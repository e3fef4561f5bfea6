/*
 * Tracks one friend invite between two users: who sent it, whom it targets, a token naming it, its
 * payload and a flag set describing progress. Status moves through SetStatus, which replaces the
 * flags, and Finish, which adds Finished to a terminal flag; Cancel and SetError both route
 * through Finish. Each change made through Finish, and through SetStatus with notify set, is
 * reported by calling the stored handler. InitializeHandler supplies that handler once for
 * instances built without one.
 */
namespace Drarorel.Multiplayer.Plugins.Social
{
    using Drarorel.Collections;
    using Drarorel.Multiplayer.Channels;
    using Drarorel.Multiplayer.Channels.Results;
    using Drarorel.Serialization;
    using Drarorel.Utilities;

    using System;

    using Drarorel;

    /// <summary>
    /// Класс аргументов инвайта платформы.
    /// </summary>
    public class PlatformFriendInviteArgs : Serializable
    {
        #region Class

        /// <summary>
        /// Перечисление флагов текущего состояния инвайта.
        /// </summary>
        [Flags]
        public enum InviteStatus
        {
            /// <summary>
            /// Each named bit is a separate power of two, so states combine with | and are tested
            /// by masking; None is zero and matches no bit.
            /// </summary>
            None = 0,

            Initiated = 1,
            ResponsePending = 1 << 1,
            Accepted = 1 << 2,
            MatchPending = 1 << 3,
            Rejected = 1 << 4,

            Finished = 1 << 5,

            Cancelled = 1 << 6,
            Error = 1 << 7,

            /// <summary>
            /// Composites add two distinct bits, so + equals |: AcceptedNow is 4 + 32 = 36 and
            /// AcceptedPending is 4 + 8 = 12.
            /// </summary>
            AcceptedNow = Accepted + Finished,
            AcceptedPending = Accepted + MatchPending,

            Reset = 1 << 8,
            Timeout = 1 << 9,
            /// <summary>
            /// The sender cancelled the invite; the invitee received the cancel.
            /// </summary>
            CancelReceived = 1 << 10,
            DeclinedInProgress = 1 << 11,
            ResponseReceived = 1 << 12,
            /// <summary>
            /// The invite was completed outside the inviter (for example by a match start).
            /// </summary>
            ExternalCompleting = 1 << 13,

            // Other names the game uses for the flags above.
            Sent = ResponsePending,
            /// <summary>
            /// Aliases share their target's value, so once stored, Sent and Answerless (both 2)
            /// cannot be told apart from ResponsePending.
            /// </summary>
            Answerless = ResponsePending,
            Declined = Rejected,
            Failed = Error,
            CancelSent = Cancelled,
            CanceledBySender = CancelReceived,
            /// <summary>
            /// Accepted and finished: the stake is confirmed and the match can start.
            /// </summary>
            AmountConfirmed = Finished,
            /// <summary>
            /// Accepted with the match still pending reconfirmation.
            /// </summary>
            AmountUnconfirmed = MatchPending,
        }

        /// <summary>
        /// Перечисление типов ошибок инвайта.
        /// </summary>
        public enum InviteErrorType
        {
            None,
            InviteInProgress,
            InviteSendingError,
            /// <summary>
            /// These aliases share the values 1 and 2 with the error names above them.
            /// </summary>
            OtherInviteInProgress = InviteInProgress,
            SendingFailed = InviteSendingError,
        }

        #endregion

        // Fields
        private long originUser;
        private long invitedUser;
        private string invitationToken;
        private CustomTable invitationData;
        private InviteStatus currentStatus;
        private InviteErrorType inviteError;
        // Local
        private SendNotificationState notificationState;
        private InvitationStatusUpdateDlg handler;
        private SendNotificationResult sendNotificationResult;

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="PlatformFriendInviteArgs" />.
        /// </summary>
        public PlatformFriendInviteArgs()
        {
            // Every instance made through this constructor, including the two constructors chained
            // to it, starts as Initiated.
            this.currentStatus = InviteStatus.Initiated;
        }

        /// <summary>
        /// This constructor does not chain to the default one, so the status is exactly the one
        /// passed and no users, token or handler are set.
        /// </summary>
        public PlatformFriendInviteArgs(InviteStatus currentStatus, InviteErrorType inviteError)
        {
            this.currentStatus = currentStatus;
            this.inviteError = inviteError;
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="PlatformFriendInviteArgs" />.
        /// </summary>
        public PlatformFriendInviteArgs(long originUser, long invitedUser,
                                        CustomTable invitationData,
                                        SendNotificationState notificationState,
                                        InvitationStatusUpdateDlg handler)
            : this()
        {
            this.originUser = originUser;
            this.invitedUser = invitedUser;
            this.invitationData = invitationData;

            // Local
            this.notificationState = notificationState;
            this.handler = handler;

            // Builds the token from both ids and a random number; users 12 and 34 with a draw of
            // 567 give "12-34-567". The random part makes repeated invites between the same pair
            // unlikely to share a token.
            invitationToken = String.Concat(originUser, "-", invitedUser, "-", RandomUtil.NextInt32(1, Int32.MaxValue));
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="PlatformFriendInviteArgs" />.
        /// </summary>
        public PlatformFriendInviteArgs(long originUser, long invitedUser, string invitationToken,
                                        CustomTable invitationData)
            : this()
        {
            this.originUser = originUser;
            this.invitedUser = invitedUser;
            this.invitationData = invitationData;
            this.invitationToken = invitationToken;
            // Runs after : this() has set Initiated, so an invite rebuilt from a received token
            // starts as ResponsePending instead.
            this.currentStatus = InviteStatus.ResponsePending;
        }

        /// <summary>
        /// Получить идентификатор пользователя-отправителя.
        /// </summary>
        public long OriginUser
        {
            get
            {
                return originUser;
            }
        }

        /// <summary>
        /// Получить идентификатор приглашённого пользователя.
        /// </summary>
        public long InvitedUser
        {
            get
            {
                return invitedUser;
            }
        }

        /// <summary>
        /// Получить токен инвайта.
        /// </summary>
        public string InvitationToken
        {
            get
            {
                return invitationToken;
            }
        }

        /// <summary>
        /// Получить данные инвайта.
        /// </summary>
        public CustomTable InvitationData
        {
            get
            {
                return invitationData;
            }
        }

        /// <summary>
        /// Получить текущий статус.
        /// </summary>
        public InviteStatus CurrentStatus
        {
            get
            {
                return currentStatus;
            }
            // Only code in the same assembly can set the status directly, and doing so does not
            // call the handler.
            internal set
            {
                currentStatus = value;
            }
        }

        /// <summary>
        /// Получать обработчик сообщений изменения статуса.
        /// </summary>
        public InvitationStatusUpdateDlg Handler
        {
            get
            {
                return handler;
            }
        }

        /// <summary>
        /// Получить тип ошибки инвайта.
        /// </summary>
        public InviteErrorType InviteError
        {
            get
            {
                return inviteError;
            }
        }

        public SendNotificationState NotificationState
        {
            get
            {
                return notificationState;
            }
            set
            {
                notificationState = value;
            }
        }

        public SendNotificationResult SendNotificationResult
        {
            get 
            {
                return sendNotificationResult;
            }
            set
            {
                sendNotificationResult = value;
            }
        }

        public void Cancel()
        {
            // Yields Cancelled | Finished, which is 64 + 32 = 96, and calls the handler.
            Finish(InviteStatus.Cancelled);
        }

        /// <summary>
        /// Replaces the whole flag set rather than adding to it, so any earlier Finished bit is
        /// lost. With notify false the handler is not called and may be null.
        /// </summary>
        public void SetStatus(InviteStatus status, bool notify)
        {
            currentStatus = status;

            if(notify)
            {
                handler(this);
            }
        }

        public void SetError(InviteErrorType inviteError)
        {
            this.inviteError = inviteError;
            // The error kind is stored before Finish runs, so the handler already sees it; the
            // status becomes Error | Finished, which is 128 + 32 = 160.
            Finish(PlatformFriendInviteArgs.InviteStatus.Error);
        }
        public void Finish(InviteStatus status)
        {
            // Always ORs in Finished, so Finish(InviteStatus.Accepted) yields 36, the same value
            // as AcceptedNow.
            currentStatus = status | InviteStatus.Finished;

            // Invokes the delegate directly; a null handler raises NullReferenceException, so one
            // must first be set through the constructor or InitializeHandler.
            handler(this);
        }

        public void InitializeHandler(InvitationStatusUpdateDlg handler)
        {
            // The first handler wins; later calls are ignored while one is set.
            if(this.handler != null)
            {
                return;
            }

            this.handler = handler;
        }
    }
}
