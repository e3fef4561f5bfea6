/*
 * Shows every player rank as a row of panels with an arrow between each pair, marks the owner's
 * current rank, and scrolls the row so that rank is centred. Panels and arrows are created under
 * "ContentParent" in the order of Pool.Defs.XpValues.Ranks. The back button only hides the popup.
 */
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Content;
using UnityEngine;

namespace Assets.Scripts.Pool.View.PopUps.BenefitsPopUp
{
    class BenefitsPopUpMediator : BaseMediator
    {
        [SerializeField] private GameObject ArrowPrefab;

        private GameObject parent;

        protected override void OnInit()
        {
            base.OnInit();

            parent = GetChildGameObject("ContentParent");

            bool isInitial = true;
            RankPanelMediator currentRankPanelMediator = null;
            foreach(PlayerRank rank in Pool.Defs.XpValues.Ranks)
            {
                // The arrow is skipped before the first panel, so N ranks give N - 1 arrows.
                if (!isInitial)
                {
                    InstantiateChild(ArrowPrefab, parent.transform);
                }

                RankPanelMediator rankPanelMediator = Pool.UI.CreateView<RankPanelMediator>(parent, string.Empty, false);
                rankPanelMediator.SetRank(rank, rank.ID == Pool.Model.Owner.Rank);

                if (rank.ID == Pool.Model.Owner.Rank)
                {
                    currentRankPanelMediator = rankPanelMediator;
                }

                isInitial = false;
            }

            // If no rank matches the owner's rank, the row keeps its prefab position.
            if (currentRankPanelMediator != null)
            {
                var scrollRectTransform = GetChildGameObject("ScrollArea").GetComponent<RectTransform>();
                var viewRectTransform = currentRankPanelMediator.View.GetComponent<RectTransform>();
                var containerRectTransform = parent.GetComponent<RectTransform>();
                var containerPosition = containerRectTransform.anchoredPosition;
                // Forces the layout pass so that the panel's localPosition and the widths are
                // final before they are read.
                Canvas.ForceUpdateCanvases();
                // Example: with a scroll area 800 wide and a panel 200 wide at local x 1000, the
                // container x is 300 - 1000 = -700, which puts the panel in the middle.
                containerPosition.x = ((scrollRectTransform.rect.width - viewRectTransform.rect.width) / 2) - currentRankPanelMediator.transform.localPosition.x;
                containerRectTransform.anchoredPosition = containerPosition;
            }

            AttachButtonListener("BackButton", () =>
            {
                this.SetEnable(false);
            });
        }
    }
}
