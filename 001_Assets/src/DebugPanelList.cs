/*
 * Adds text rows to a list by instantiating a Text prefab, resetting its position and scale and
 * then parenting it to this object while keeping its world transform.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugPanelList: MonoBehaviour
{
    [SerializeField]
    private Text textPrefab;

    public void AddText(string text)
    {
        Text textGo = (Instantiate(textPrefab)).GetComponent<Text>();
        textGo.transform.position = Vector3.zero;
        textGo.transform.localScale = Vector3.one;
        textGo.text = text;
        textGo.transform.parent = gameObject.transform;
    }
}
