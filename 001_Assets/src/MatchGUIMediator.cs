/*
 * Adds a countdown and a prompt text to the table cloth canvas on top of the base match GUI, and
 * removes both when the mediator is destroyed. If no object named TableClothCanvas exists, neither
 * element is created, and DoDestroy's null checks skip removal.
 */
using UnityEngine;

public class MatchGUIMediator : BaseMatchGUIMediator
{
    [SerializeField]
    private GameObject inGameCountDownPrefab;
    private InGameCountDown inGameCountDown;

    [SerializeField]
    private GameObject inGamePromptTextPrefab;
    private InGamePromptText inGamePromptText;

    protected override void OnInit()
    {
        base.OnInit();

        GameObject tableClothCanvas = GameObject.Find("TableClothCanvas");
        if (tableClothCanvas != null)
        {
            GameObject newObject = (GameObject)Instantiate(this.inGameCountDownPrefab);
            RectTransform newTransform = (RectTransform)newObject.transform;
            // Local position, rotation and scale are reset after parenting, so the element sits at
            // the canvas origin at unit scale.
            newTransform.parent = tableClothCanvas.transform;
            newTransform.localPosition = Vector3.zero;
            newTransform.localRotation = Quaternion.identity;
            newTransform.localScale = Vector3.one;
            this.inGameCountDown = newObject.GetComponent<InGameCountDown>();

            newObject = (GameObject)Instantiate(this.inGamePromptTextPrefab);
            newTransform = (RectTransform)newObject.transform;
            newTransform.parent = tableClothCanvas.transform;
            newTransform.localPosition = Vector3.zero;
            newTransform.localRotation = Quaternion.identity;
            newTransform.localScale = Vector3.one;
            this.inGamePromptText = newObject.GetComponent<InGamePromptText>();
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        // Each field is cleared after its object is destroyed, so a later call finds nothing left
        // to destroy.
        if (this.inGamePromptText != null)
        {
            Destroy(this.inGamePromptText.gameObject);
            this.inGamePromptText = null;
        }

        if (this.inGameCountDown != null)
        {
            Destroy(this.inGameCountDown.gameObject);
            this.inGameCountDown = null;
        }
    }
}
