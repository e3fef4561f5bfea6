/*
 * Fills the TrialPay shop tab with a single offer wall tile. It finds the ContentsParent child
 * before the base initialisation runs, then instantiates the prefab under it and creates the
 * tile's view.
 */
using Assets.Scripts.Common.View.Mediators;
using UnityEngine;

namespace Assets.Scripts.Pool.View.PopUps.CurrencyShopPopUp
{
    public class TrialPayTabMediator : TabMediator
    {
        [SerializeField]
        [Header("Custom Vars")]
        private GameObject CurrencyPrefabMediator;

        private Transform contentParent;

        protected override void OnInit()
        {
            contentParent = GetComponentFromChildWithName<Transform>("ContentsParent");

            base.OnInit();

            CreateContent();
        }

        private void CreateContent()
        {
            var instance = InstantiateChild(CurrencyPrefabMediator, contentParent);
            var mediator = instance.GetComponent<TrialPayShopItemMediator>();
            mediator.CreateView<TrialPayShopItemMediator>();
        }
    }
}
