/*
 * Hides a slider's fill image while the value is zero and shows it at full opacity otherwise,
 * keeping its RGB color.
 */
using UnityEngine;
using UnityEngine.UI;

public class CueAttributeSlider : MonoBehaviour
{
    private Slider slider;
    [SerializeField]
    public Image fill;

    private void Start()
    {
        slider = GetComponent<Slider>();

        slider.onValueChanged.AddListener(HandleValueChanged);
        // Sets the fill for the starting value, because the listener only fires on later changes.
        HandleValueChanged(slider.value);
    }

    private void HandleValueChanged(float f)
    {
        // Values below float.Epsilon, so zero or negative, count as empty and get alpha 0.
        if (f < float.Epsilon)
        {
            fill.color = new Color(fill.color.r, fill.color.g, fill.color.b, 0);
        }
        else
        {
            fill.color = new Color(fill.color.r, fill.color.g, fill.color.b, 1);
        }
    }
}
