/*
 * Spreads instantiated children across numbered content columns in turn, and scrolls back to the
 * top on reset. At init it gathers ContentColumn1, ContentColumn2 and so on until a name is not
 * found. Each InstantiateColumnChild call then places one child in the current column and moves on
 * to the next, wrapping to the first.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

namespace Assets.Scripts.Common.View.Mediators
{
    public class ColumnTabMediator : TabMediator
    {
        List<Transform> columnList = new List<Transform>();
        int activeColumnIndex;

        public ColumnTabMediator() : base() { }

        protected override void OnInit()
        {
            base.OnInit();

            InitColumns();
        }

        private void InitColumns()
        {
            int i = 1;
            GameObject column;
            // A gap ends the scan: with ContentColumn1, 2 and 4, only the first two are used.
            while ((column = GetChildGameObject("ContentColumn" + i)) != null)
            {
                columnList.Add(column.transform);
                i++;
            }
        }

        public GameObject InstantiateColumnChild(GameObject prefab)
        {
            // Needs at least one column, since an empty list has no index 0.
            GameObject instance = this.InstantiateChild(prefab, columnList[activeColumnIndex]);

            activeColumnIndex++;
            // With three columns the index runs 0, 1, 2, 0, 1.
            activeColumnIndex %= columnList.Count;

            return instance;
        }

        public override void Reset()
        {
            base.Reset();

            if (this.UI != null)
            {
                ScrollRect scrollRect = this.UI.GetComponent<ScrollRect>();

                if (scrollRect != null)
                {
                    // 1 is the top of the vertical scroll range.
                    scrollRect.verticalNormalizedPosition = 1.0f;
                }
            }
        }
    }
}
