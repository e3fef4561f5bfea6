/*
 * Holds the rate pop-up's three button references, assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateAppPopUpView : MonoBehaviour {

    public Button RateButton;
    public Button AskLaterButton;
    public Button DontAskButton;
}
