/*
 * Holds the inspector references of a daily challenge day tile, with one set per state: today,
 * today done, done and coming. Each set has a group that is toggled as a whole, a list of icons
 * indexed by day, and a coin text. The today sets also carry star texts, and the done and coming
 * sets have a localizable day label.
 */
using Assets.Scripts.Common.View.Mediators;
using Drarorel.ClientSDK.Localization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.DailyChallangePopUp {
   class DailyChallengeDayView : global::Assets.Scripts.Common.View.Mediators.View {
      [SerializeField]
      public GameObject TodayGroup;
      [SerializeField]
      public List<GameObject> TodayIcons;
      [SerializeField]
      public Text TodayCoinsText;
      [SerializeField]
      public Text TodayStarsText;
      [SerializeField]
      public Animator TodayAnimator;

      [SerializeField]
      public GameObject TodayDoneGroup;
      [SerializeField]
      public List<GameObject> TodayDoneIcons;
      [SerializeField]
      public Text TodayDoneCoinsText;
      [SerializeField]
      public Text TodayDoneStarsText;

      [SerializeField]
      public GameObject DoneGroup;
      [SerializeField]
      public List<GameObject> DoneIcons;
      [SerializeField]
      public LocalizableText DoneLabelText;
      [SerializeField]
      public Text DoneCoinsText;

      [SerializeField]
      public GameObject ComingGroup;
      [SerializeField]
      public List<GameObject> ComingIcons;
      [SerializeField]
      public LocalizableText ComingLabelText;
      [SerializeField]
      public Text ComingCoinsText;
      [SerializeField]
      public Text ComingStarsText;
   }
}
