/*
 * Controls a rank badge. OnInit treats each direct child of "Anim" as one rank graphic and gathers
 * every Text found directly under a rank as a level label. SetRank shows exactly one rank by its
 * 1-based id and hides the rest, and SetLevel writes the same number into all gathered labels.
 */
namespace Assets.Scripts.Pool.View.GUIs.BadgeRank
{
    using System.Collections.Generic;
    using Controller;
    using Model;
    using UnityEngine;
    using UnityEngine.UI;
    using Utils;

    internal class BadgeRankMediator : BaseMediator
    {
        private Animator badgeAnimator;
        private List<GameObject> ranks;
        private List<Text> levelTexts;

        protected override void OnInit()
        {
            base.OnInit();

            badgeAnimator = this.GetComponentFromChildWithName<Animator>("Anim");

            GameObject anim = GetChildGameObject("Anim");
            ranks = new List<GameObject>();
            levelTexts = new List<Text>();
            foreach (Transform rank in anim.transform)
            {
                ranks.Add(rank.gameObject);

                // Searches only one level down; a Text nested deeper under a rank is not gathered.
                foreach (Transform child in rank)
                {
                    var levelText = child.GetComponent<Text>();
                    if (levelText != null) levelTexts.Add(levelText);
                }
            }
        }

        public void SetRank(short id)
        {
            // Ids are 1-based: id 1 shows ranks[0]. An id of 0, a negative id, or one above the
            // rank count leaves every rank hidden.
            int rankIndex = id - 1;
            foreach (GameObject rank in ranks)
            {
                rank.SetActive(false);
            }

            if (rankIndex >= 0 && rankIndex < ranks.Count)
            {
                ranks[rankIndex].SetActive(true);
            }
        }

        public void SetLevel(int level)
        {
            foreach (Text levelText in levelTexts)
            {
                levelText.text = level.ToString();
            }
        }

        public Animator GetAnimator()
        {
            return badgeAnimator;
        }
    }
}
