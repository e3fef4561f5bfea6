/*
 * Shows the card minigame's visitor counter and its reward claim button. AddVisitors counts the
 * label up to the owner's current attractivity while a particle flies to the counter image.
 * ShowClaimRewardButton reveals the button and stores the action run when it is pressed.
 */
using Drarorel.ClientSDK.Core;
using Drarorel.ClientSDK.Localization;
using Drarorel.ClientSDK.Core.Tweener;
using UnityEngine;
using UnityEngine.UI;
using Pool = Assets.Scripts.Pool.Pool;

public class CardMinigameUIMediator : BaseMediator
{
    #region Inspector bound fields
    [SerializeField]
    private GameObject ParticlePrefab;
    #endregion

    private ResourceParticleMediator particle;
    private GameObject ClaimButton;
    private LocalizableText textRate;
    private System.Action OnClick;


    public CardMinigameUIMediator()
    {
    }

    protected override void OnInit()
    {
        base.OnInit();

        ClaimButton = GetChildGameObject("ButtonGetReward");
        ClaimButton.SetActive(false);

        textRate = this.GetComponentFromChildWithName<LocalizableText>("TextRate");
        textRate.SetLocalTokenValue("visitors", Pool.Model.Owner.Attractivity.ToString());

        // The button hides itself on press, so each reveal allows one claim; a null action is
        // skipped.
        AttachButtonListener("ButtonGetReward", () =>
        {
            ClaimButton.SetActive(false);
            if (OnClick != null)
                OnClick();
        });
    }

    public void AddVisitors(short value, System.Action onFinished)
    {
        // Attractivity already includes the gain, so the start is backed out: 120 with value 20
        // starts the count at 100.
        long previous = Pool.Model.Owner.Attractivity - value;
        var img = this.GetComponentFromChildWithName<Image>("Image");
         particle = InstantiateChild(ParticlePrefab).GetComponent<ResourceParticleMediator>();
        particle.InitAndPlay(ResourceParticleType.Attractivity, new Vector3(0, 0, 0), img.transform.position, false);
        // onFinished is tied to the particle finishing, not to the counter tween.
        particle.OnCompleteShowing += onFinished;

        // Counts from previous to current over 1400 ms, truncating each value to an integer, and
        // stops the particle when done.
        TweenerHelper.CustomUpdate(this.gameObject, val =>
        {
            textRate.SetLocalTokenValue("visitors", ((int)val).ToString());
        }, previous, Pool.Model.Owner.Attractivity, 1400,
        (o) => {
            particle.Stop(true);
        }, Easing.Linear);

        // This runs before the tween's first update, so the label briefly shows the gain itself.
        textRate.SetLocalTokenValue("visitors", value.ToString());
    }

    public void ShowClaimRewardButton(System.Action OnClick = null)
    {
        ClaimButton.SetActive(true);
        this.OnClick = OnClick;
    }


}
