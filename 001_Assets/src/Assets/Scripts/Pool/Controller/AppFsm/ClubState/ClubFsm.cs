/*
 * Holds the club menu's screen states in a SubFsm that uses one dummy impulse for every change and
 * sets doCheckStateTransition to false. ChangeState overloads take either a menu state or an
 * avatar category, which is first mapped to its avatar shop. Static helpers map avatar categories
 * to shop states and sort states into coarse groups, and IsAtomicStateActive reports the
 * in-progress states.
 */
namespace Assets.Scripts.Pool.Controller.AppFsm.ClubState
{
    using Drarorel.Multiplayer.Products;

    public enum ClubMenuState
    {
        None,
        CoinsShop,
        CashShop,
        MaleAvatarShop,
        FemaleAvatarShop,
        PremiumAvatarShop,
        StandardCuesShop,
        PremiumCuesShop,
        CuesOwned,
        StandardCollectionShop,
        PremiumCollectionShop,
        CollectionsOwned,
        BundleShop, 
        TrialPayShop,
        PlayerProgress,
        LoginInProgress,
        BuyingInProgress,
        UserProfile,
        Settings,
        StageSelectionPvP,
        ItemDetail,
        NewCueCase,
        UnlockedCues,
        UnlockedCollectibles,
        RateMyApp,
        LikeDislike,
        Feedback,
        Offer,
        Challenge
    }

    /// <summary>
    /// Coarse grouping returned by GetStateGroup; every state not listed there falls into Other.
    /// </summary>
    public enum ClubMenuStateGroup
    {
        CurrencyShop,
        Avatars,
        Cues,
        Collections,
        Other
    }

    public enum ClubStateImpulse
    {
        Dummy
    }

    public class ClubFsm : SubFsm<ClubMenuState, ClubStateImpulse>
    {
        public ClubFsm(ClubMenuState initialState = ClubMenuState.None) :
            base(initialState)
        {
            this.doCheckStateTransition = false;

            // Raises an initial change from None to the starting state, but only if a handler is
            // already attached at this point.
            if (this.OnStateChange != null)
            {
                this.OnStateChange(ClubMenuState.None, initialState);
            }
        }

        public void ChangeState(ClubMenuState newState)
        {
            this.ChangeState(newState, ClubStateImpulse.Dummy);
        }

        public void ChangeState(AvatarCategory avatarCategory)
        {
            this.ChangeState(GetStateByAvatarCategory(avatarCategory));
        }

        /// <summary>
        /// True for exactly three states: BuyingInProgress, PlayerProgress and LoginInProgress.
        /// </summary>
        public bool IsAtomicStateActive()
        {
            return this.State == ClubMenuState.BuyingInProgress ||
                   this.State == ClubMenuState.PlayerProgress ||
                   this.State == ClubMenuState.LoginInProgress;
        }

        /// <summary>
        /// Female and Premium map to their own shops; Male and any other category fall through to
        /// MaleAvatarShop.
        /// </summary>
        public static ClubMenuState GetStateByAvatarCategory(AvatarCategory avatarCategory)
        {
            switch (avatarCategory)
            {
                case AvatarCategory.Female:
                    return ClubMenuState.FemaleAvatarShop;
                case AvatarCategory.Premium:
                    return ClubMenuState.PremiumAvatarShop;
                case AvatarCategory.Male:
                default:
                    return ClubMenuState.MaleAvatarShop;
            }
        }

        /// <summary>
        /// Checked in order CurrencyShop, Avatars, Cues, Collections; for example CuesOwned returns
        /// Cues, while ItemDetail or Settings match no branch and return Other.
        /// </summary>
        public static ClubMenuStateGroup GetStateGroup(ClubMenuState state)
        {
            if (state == ClubMenuState.CoinsShop || state == ClubMenuState.CashShop || state == ClubMenuState.BundleShop || state == ClubMenuState.TrialPayShop)
            {
                return ClubMenuStateGroup.CurrencyShop;
            }
            else if (state == ClubMenuState.MaleAvatarShop || state == ClubMenuState.FemaleAvatarShop || state == ClubMenuState.PremiumAvatarShop)
            {
                return ClubMenuStateGroup.Avatars;
            }
            else if (state == ClubMenuState.StandardCuesShop || state == ClubMenuState.PremiumCuesShop || state == ClubMenuState.CuesOwned)
            {
                return ClubMenuStateGroup.Cues;
            }
            else if (state == ClubMenuState.StandardCollectionShop || state == ClubMenuState.PremiumCollectionShop || state == ClubMenuState.CollectionsOwned)
            {
                return ClubMenuStateGroup.Collections;
            }

            return ClubMenuStateGroup.Other;
        }
    }
}
