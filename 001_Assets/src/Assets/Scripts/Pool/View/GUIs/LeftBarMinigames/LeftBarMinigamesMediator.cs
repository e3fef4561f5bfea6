/*
 * Side bar of the minigames screen. It finds its labels and buttons by child name, shows the
 * owner's stars and a chosen minigame's fees, and turns back, wheel and cards clicks into Observer
 * events. TransferStars animates a star change by flying particles toward a target while the label
 * counts from the current value by the given amount.
 */
using System;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Common.View.Mediators;
using Drarorel.Multiplayer.Content;
using Drarorel.ClientSDK.Core.Tweener;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.GUIs.LeftBarMinigames
{
	class LeftBarMinigamesMediator : BaseMediator
	{
		[SerializeField]
		private GameObject ResourceParticlePrefab;

		private int stars;
		private Text starsAmountText;
        private Button backButton;
		private Button cardsButton;
		private Button wofButton;

		/// <summary>
		/// The setter writes only the field and its label, not the owner's model.
		/// </summary>
		public int Stars
		{
			get { return stars; }
			private set
			{
				stars = value;
				starsAmountText.text = value.ToString();
			}
		}

		[SerializeField]
		private float StarsSubstractionTime = 1f;

		private Text starsNeededAmountText;
		private Text cashNeededAmountText;

		private void InitUiElements()
		{
			starsAmountText = this.GetComponentFromChildWithName<Text>("TextAmountOfCash");
			wofButton = this.GetComponentFromChildWithName<Button>("ButtonRoulette");
			cardsButton = this.GetComponentFromChildWithName<Button>("ButtonCards");
            backButton = this.GetComponentFromChildWithName<Button>("ButtonBack");
            cashNeededAmountText = this.GetComponentFromChildWithName<Text>("TextCashNeeded");
			starsNeededAmountText = this.GetComponentFromChildWithName<Text>("TextStarsNeeded");
		}

		protected override void OnInit()
		{
			base.OnInit();

			InitUiElements();

			// This must follow InitUiElements, since the Stars setter writes to the label that
			// method finds.
			Stars = Pool.Model.Owner.Stars;

            AttachButtonListener("ButtonBack", () => Pool.Observer.FireEvent(new BackButtonPressedEvent()));
			AttachButtonListener("ButtonRoulette", () => Pool.Observer.FireEvent(new WheelOfFortuneOpenedEvent()));
			AttachButtonListener("ButtonCards", () => Pool.Observer.FireEvent(new Events.Cards.CardsMinigameOpenedEvent()));
        }

		public void SetCurrentMinigame(Minigame minigame)
		{
			SetMinigameFees(minigame.EntryStars, minigame.EntryHC);
		}

		private void SetMinigameFees(int starsFee, int cashFee)
		{
			cashNeededAmountText.text = cashFee.ToString();
			starsNeededAmountText.text = starsFee.ToString();
		}

		public void SetButtonsEnabled(bool value)
		{
			wofButton.interactable = value;
			cardsButton.interactable = value;
            backButton.interactable = value;
        }

		/// <summary>
		/// Tweens a value linearly from 0 to amount over StarsSubstractionTime seconds, passed as
		/// milliseconds. For example, with 50 stars, amount -20 and a time of 1, the label counts
		/// down to 30 over 1000 ms, and onUpdate receives the truncated offset at each step.
		/// </summary>
		internal void TransferStars(int amount, float time, Vector3 target, Action<int> onUpdate = null, System.Action onComplete = null)
		{
			var particles = Instantiate(ResourceParticlePrefab).GetComponent<ResourceParticleMediator>();
			particles.transform.SetParent(UI.transform);
			// The last argument tells the particles whether stars are gained (positive amount) or
			// spent.
			particles.InitAndPlay(ResourceParticleType.Stars, starsAmountText.transform.position, target, amount > 0);

			var initialStarsAmount = Stars;
			TweenerHelper.CustomUpdate(starsAmountText.gameObject, (f) =>
			{
				Stars = initialStarsAmount + (int)f;

				if (onUpdate != null)
				{
					onUpdate((int)f);
				}
			}, 0, amount, (int)(StarsSubstractionTime * 1000f), (o) =>
			{
				particles.Stop(true);
				// The particles are stopped first and destroyed only once their showing completes.
				particles.OnCompleteShowing += () => Destroy(particles.gameObject);

				if (onComplete != null)
				{
					onComplete();
				}
			}, Easing.Linear);
		}
	}
}
