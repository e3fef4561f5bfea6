/*
 * Shows a currency award. Init fills the message and the amount field that matches the currency,
 * hides the UI, and reveals it 0.2 seconds later with the Show trigger. The animator's completion
 * callbacks drive the rest. Value 0 fires a TransferMoneyEvent carrying ChangeLabel and
 * OnCurrencyAdded as callbacks, and value 1 unsubscribes and hides.
 */
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Utils;
using Drarorel.ClientSDK.Localization;
using Drarorel.Multiplayer;
using UnityEngine;
using UnityEngine.UI;
using Pool = Assets.Scripts.Pool.Pool;

public class CurrencyNotificationMediator : PoolNotificationBaseMediator
{
    [SerializeField] private GameObject ParticlesPrefab;
    
    private CurrencyData data;
    private LocalizableText message;
    private Text amount;
    private Animator animator;
    private AnimRedispatcher redispatcher;

    private GameObject particleCurrency;
    private GameObject particleEnd;
    private ResourceParticleMediator particles;

    private ResourceParticleType rpt;
    private float time;

    protected override void PreInit()
    {
        // Parents the pop-up under the special pop-up parent before init builds it.
        UIParent = Pool.UI.SpecialPopUpParent.transform;
    }

    protected override void OnInit()
    {
        data = (CurrencyData)Data;
        
        message = GetLocTextField("TextInfo");
        message.text = data.Text;

        // Every currency other than soft uses the cash field, and soft uses the coins field; the
        // other field is hidden below.
        amount =
            GetTextField(data.Currency != CurrencyType.SoftCurrency ? "TextAmountOfCash" : "TextAmountOfCoins");
        amount.gameObject.SetActive(true);
        amount.text = data.Amount.ToString();
        
        Text otherAmount =
            GetTextField(data.Currency == CurrencyType.SoftCurrency ? "TextAmountOfCash" : "TextAmountOfCoins");
        otherAmount.gameObject.SetActive(false);
        
        GetChildGameObject("IconCoin").SetActive(data.Currency == CurrencyType.SoftCurrency);
        GetChildGameObject("IconCash").SetActive(data.Currency == CurrencyType.HardCurrency);
        
        animator = UI.GetComponent<Animator>();
        redispatcher = UI.GetComponent<AnimRedispatcher>();
        redispatcher.OnAnimComplete += HandleAnimComplete;

        UI.SetActive(false);
        
        WaitFor(0.2f, SetupAndPlayParticles);
        
        base.OnInit();
    }

    private void SetupAndPlayParticles()
    {
        UI.SetActive(true);

        animator.SetTrigger("Show");
    }
    
    public override void PlayAnimation(bool ToOpen)
    {
        base.PlayAnimation(ToOpen);

        if (animator)
        {
            animator.SetTrigger("Show");
        }
    }

    private void HandleAnimComplete(int val)
    {
        if (val == 0)
        {
            // The long Amount is narrowed to int for Money.
            Pool.Observer.FireEvent(new TransferMoneyEvent(
                new Money((int)data.Amount, data.Currency),
                amount.transform.position,
                1f, ChangeLabel, OnCurrencyAdded));
                
            // Hides after 2 seconds independently of the transfer's own callback, unless the
            // mediator has been destroyed by then.
            DelayedActions.WaitFor(2f, () =>
            {
                if (!Destroyed)
                {
                    OnCurrencyAdded();
                }
            });
        }
        else if (val == 1)
        {
            redispatcher.OnAnimComplete -= HandleAnimComplete;
            Hide(true);
        }
    }

    private void ChangeLabel(float transferred)
    {
        // Shows what is left to transfer; for example, Amount 100 with 37.6 transferred rounds to
        // 38 and displays 62.
        var remaining = data.Amount - (long)Mathf.Round(transferred);
        amount.text = remaining.ToString();
    }

    private void OnCurrencyAdded()
    {
        Hide(true);
    }
}
