/*
 * Keeps the Animator's state bools in step with the Toggle on every frame, starting in Start.
 * While the toggle is on and interactable it also sends a pointer-enter event to the object's own
 * handlers. Highlighted and Pressed follow "on", Normal follows "off", and Disabled overrides them
 * when not interactable.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Utils
{
	class ToggleAnimFixer : MonoBehaviorDrarorel
	{
		Toggle toggle;
		Animator toggleAnimator;
		
		// Use this for initialization
		void Start () 
		{
			// Both components must be on this object, or the first RestoreRightAnimState call
			// throws NullReferenceException.
			toggle = gameObject.GetComponent<Toggle> ();
			toggleAnimator = gameObject.GetComponent<Animator>();
			highlightStateHash = Animator.StringToHash("Highlighted");
			normalStateHash = Animator.StringToHash("Normal");
			disabledStateHash = Animator.StringToHash("Disabled");
			pressedStateHash = Animator.StringToHash("Pressed");
			// Called here so the state is right before the first Update.
			RestoreRightAnimState ();
		}

		private int highlightStateHash;
		private int normalStateHash;
		private int disabledStateHash;
		private int pressedStateHash;

		private bool outside = true;
				
		// Update is called once per frame
		void Update() 
		{
			RestoreRightAnimState ();
		}

		void RestoreRightAnimState ()
		{
			// The synthetic pointer-enter reaches every IPointerEnterHandler on this object each
			// frame, so the Toggle's own handler treats the pointer as inside.
			if (toggle.isOn && toggle.interactable)
			{
				PointerEventData pointerData = new PointerEventData(EventSystem.current);
				ExecuteEvents.Execute<IPointerEnterHandler>(gameObject, pointerData, ExecuteEvents.pointerEnterHandler);
			}

			// When interactable, Normal is set or else both Highlighted and Pressed are; when not,
			// only Disabled is true.
			toggleAnimator.SetBool("Normal", !toggle.isOn && toggle.interactable);
			toggleAnimator.SetBool("Highlighted", toggle.isOn && toggle.interactable);
			toggleAnimator.SetBool("Pressed", toggle.isOn && toggle.interactable);
			toggleAnimator.SetBool("Disabled", !toggle.interactable);
		}
	}
}
