/*
 * Lays out one indicator dot per page under this transform: it reuses existing children, clones
 * the first child for any more, and hides the rest. Each dot's button fires a
 * PageControlButtonClicked event with its index through CommonLocator.Observer. Init must run
 * before MakeActive, which swaps each dot's sprite between the Active and Inactive entries of the
 * map Init stored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of page indicator dots. The first child is the dot template; pressing a dot raises
/// PageControlButtonClicked with its index.
/// </summary>
public class PageControl : MonoBehaviour
{
    public enum State
    {
        Active,
        Inactive
    }

    private readonly List<Image> dots = new List<Image>();
    private Dictionary<State, Sprite> sprites;

    public void Init(int count, Dictionary<State, Sprite> sprites)
    {
        this.sprites = sprites;
        dots.Clear();
        if (transform.childCount == 0) return;

        GameObject template = transform.GetChild(0).gameObject;
        for (int i = 0; i < count; i++)
        {
            GameObject dot;
            if (i < transform.childCount)
            {
                dot = transform.GetChild(i).gameObject;
            }
            else
            {
                // A clone is appended as the last child, at index i, so child and page indices
                // stay aligned.
                dot = (GameObject)Instantiate(template);
                dot.transform.SetParent(transform, false);
            }
            dot.SetActive(true);

            // Copied on each pass so each listener keeps its own index rather than the loop's
            // final value.
            int index = i;
            var button = dot.GetComponent<Button>();
            if (button != null)
            {
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => CommonLocator.Observer.FireEvent(new PageControlButtonClicked(index)));
            }
            dots.Add(dot.GetComponent<Image>());
        }

        // Dots beyond the page count stay hidden.
        for (int i = count; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void MakeActive(int index)
    {
        for (int i = 0; i < dots.Count; i++)
        {
            if (dots[i] != null)
            {
                // An index outside the page range leaves every dot inactive; the map must hold
                // both states.
                dots[i].sprite = sprites[i == index ? State.Active : State.Inactive];
            }
        }
    }
}
