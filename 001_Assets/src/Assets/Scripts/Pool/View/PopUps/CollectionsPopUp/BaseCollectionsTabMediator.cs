/*
 * Base for collection tabs that lay collectible panels out in two columns and rebuild them
 * whenever a collectible is obtained. Subclasses supply the list through UpdatedCollectibleList
 * and can override InitPanel to fill each panel, because the base only creates the view. The
 * columns must be found before the panels are built, since InitPanels parents every panel to one
 * of them. The CollectibleObtainedEvent listener is added in OnInit and removed in DoDestroy.
 */
using System.Collections.Generic;
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.Events.Room;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Pool.View.PopUps.CollectionsPopUp
{
    public abstract class BaseCollectionsTabMediator : global::Assets.Scripts.Common.View.Mediators.TabMediator
    {
        [SerializeField] protected GameObject CollectiblePanelPrefab;
        [SerializeField] protected GameObject NoCollectiblePanelPrefab;

        /// <summary>
        /// The list is fetched again on every CollectibleObtainedEvent, and panels[i] is built from
        /// collectibles[i].
        /// </summary>
        protected List<Drarorel.Multiplayer.Products.Collectible> collectibles;
        protected List<ItemPanelMediator> panels;
        protected Transform leftColumn;
        protected Transform rightColumn;
        private GameObject leftPlaceholder;
        private GameObject rightPlaceholder;

        protected override void OnInit()
        {
            base.OnInit();

            FindColumns();
            collectibles = UpdatedCollectibleList();
            panels = new List<ItemPanelMediator>();
            InitPanels();

            Pool.Observer.AddListener<CollectibleObtainedEvent>(HandleCollectibleObtained);
        }

        protected override void DoDestroy()
        {
            base.DoDestroy();
            if (panels != null)
            {
                foreach (var panel in panels)
                    panel.Destroy();
                panels.Clear();
            }

            Pool.Observer.RemoveListener<CollectibleObtainedEvent>(HandleCollectibleObtained);
        }

        private void HandleCollectibleObtained(CollectibleObtainedEvent e)
        {
            // The whole layout is rebuilt rather than one panel being patched, so order and
            // columns always follow the subclass's current list.
            collectibles = UpdatedCollectibleList();
            InitPanels();
        }

        protected virtual void InitPanels()
        {
            if (panels == null)
                panels = new List<ItemPanelMediator>();
            else
            {
                foreach (var pair in panels)
                    pair.Destroy();
                panels.Clear();
            }

            for (var i = 0; i < collectibles.Count; i++)
            {
                // Even indices go to the left column and odd ones to the right, so items 0, 2 and
                // 4 stack on the left and items 1 and 3 on the right.
                panels.Add(InitPanel((i % 2 != 0) ? rightColumn : leftColumn, collectibles[i]));
            }

            // Each column ends with one placeholder panel. These are not tracked in the panel
            // list, so they are kept separately and destroyed here when the panels are rebuilt.
            if (leftPlaceholder != null)
                UnityEngine.Object.Destroy(leftPlaceholder);
            if (rightPlaceholder != null)
                UnityEngine.Object.Destroy(rightPlaceholder);
            leftPlaceholder = InstantiateChild(NoCollectiblePanelPrefab, leftColumn);
            rightPlaceholder = InstantiateChild(NoCollectiblePanelPrefab, rightColumn);
        }

        /// <summary>
        /// Returns a panel with no data, so subclasses call this and then Init the result.
        /// </summary>
        protected virtual ItemPanelMediator InitPanel(Transform parent, Drarorel.Multiplayer.Products.Collectible collectible)
        {
            var itemMediator = Pool.UI.CreateCustomView<ItemPanelMediator>(parent.gameObject,
                "UI/PopUps/CollectionsPopUp/ItemPanel");
            return itemMediator;
        }

        public override void Reset()
        {
            base.Reset();
            if (UI != null)
            {
                var scrollRect = UI.GetComponent<UnityEngine.UI.ScrollRect>();
                if (scrollRect != null)
                {
                    // A vertical normalized position of 1 is the top of the scroll area, so a
                    // reset tab starts at the first row.
                    scrollRect.verticalNormalizedPosition = 1;
                }
            }
        }

        protected abstract List<Drarorel.Multiplayer.Products.Collectible> UpdatedCollectibleList();

        protected void FindColumns()
        {
            // Expects a "HorizontalGroup" child holding "ContentColumn1" as the left column and
            // "ContentColumn2" as the right.
            var horizontalGroup = UI.transform.FindChild("HorizontalGroup");
            leftColumn = horizontalGroup.FindChild("ContentColumn1");
            rightColumn = horizontalGroup.FindChild("ContentColumn2");
        }
    }
}
