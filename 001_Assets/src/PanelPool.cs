/*
 * Shows a long element list through a fixed window of at most bufferSize reusable panel
 * GameObjects. activePanels holds the window in screen order, and firstCueInQueue is the element
 * index of its first panel. updatePanelInternal binds a panel to an element and records the
 * element's id for later lookup. OnElementsChange does nothing until InitPanelPool has finished.
 * MoveForward and MoveBackward slide the window by one element by recycling the panel at one end,
 * and EmbraceElement jumps the window to a given id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelPool<E, I> : IPanelPool where I : struct
{
    private Queue<GameObject> disabledPanels;
    private List<GameObject> activePanels;
    private List<E> elements;

    private Action<GameObject, E> updatePanelInternal;
    private Func<GameObject> initPanel;
    private Dictionary<GameObject, I> panelToElementIdDictionary;
    private Func<E, I> elementToId;

    /// <summary>
    /// Index in elements shown by activePanels[0]; panel i always shows elements[firstCueInQueue +
    /// i].
    /// </summary>
    private int firstCueInQueue;
    private int bufferSize = 7;

    public PanelPool(List<E> elements, Func<GameObject> initPanel, Action<GameObject, E> updatePanel, Func<E, I> elementToId,
         int bufferSize)
    {
        this.panelToElementIdDictionary = new Dictionary<GameObject, I>();
        this.disabledPanels = new Queue<GameObject>();
        this.activePanels = new List<GameObject>();
        this.elements = elements;
        // Wraps the caller's updater so every binding also refreshes the panel-to-id map used by
        // PanelElementAction and GetPanelId.
        this.updatePanelInternal =
            (pi, element) =>
            {
                panelToElementIdDictionary[pi] = elementToId(element);
                updatePanel(pi, element);
            };
        this.initPanel = initPanel;
        this.elementToId = elementToId;
        this.bufferSize = bufferSize;
    }

    private bool inited;

    public IEnumerator InitPanelPool(Action onInitComplete = null, Action onPanelAdded = null,
        int defaultElementIndex = 0, int firstBatchSize = 3)
    {
        // Picks indices that alternate outward from the default; default 5 with a buffer of 5 and
        // 10 elements gives 5, 6, 4, 7, 3.
        List<int> elementIndices = new List<int>() {defaultElementIndex};
        int distance = 1;
        while (elementIndices.Count < Math.Min(elements.Count, bufferSize))
        {
            if (defaultElementIndex + distance < elements.Count)
            {
                elementIndices.Add(defaultElementIndex + distance);
            }

            if (defaultElementIndex - distance >= 0)
            {
                elementIndices.Add(defaultElementIndex - distance);
            }

            distance++;
        }

        firstCueInQueue = defaultElementIndex;
        for (int i = 0; i < Math.Min(elements.Count, bufferSize); i++)
        {
            GameObject panel = initPanel();
            // Lower indices arrive in descending order, so inserting each at the front leaves the
            // panels ascending, and firstCueInQueue ends on the lowest index.
            if (elementIndices[i] < defaultElementIndex)
            {
                panel.transform.SetAsFirstSibling();
                activePanels.Insert(0, panel);
                firstCueInQueue = elementIndices[i];
            }
            else
            {
                activePanels.Add(panel);
            }

            updatePanelInternal(panel, elements[elementIndices[i]]);
            if (onPanelAdded != null)
            {
                onPanelAdded();
            }

            // Yields one frame per panel after the first batch; with firstBatchSize 3, panels 0 to
            // 4 are built before the first yield.
            if (i > firstBatchSize)
            {
                yield return null;
            }
        }

        inited = true;
        if (onInitComplete != null)
        {
            onInitComplete();
        }
    }

    public void IncreasePool(int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject panel = initPanel();
            activePanels.Add(panel);
            // New panels take the elements just after the current window, which is taken to hold
            // bufferSize panels before bufferSize grows.
            updatePanelInternal(panel, elements[firstCueInQueue + bufferSize + i]);
        }

        bufferSize += count;
    }

    public void SetElements(List<E> elements)
    {
        this.elements = elements;
        OnElementsChange();
    }

    void UpdatePanels()
    {
        for (int i = 0; i < Math.Min(elements.Count, activePanels.Count); i++)
        {
            updatePanelInternal(activePanels[i], elements[i + firstCueInQueue]);
        }
    }

    public GameObject EmbraceElement(I id)
    {
        // FindIndex returns -1 when no element has this id, which leads to the null return.
        int i = elements.FindIndex((element) => EqualityComparer<I>.Default.Equals(elementToId(element), id));
        if (i >= 0 && i < elements.Count)
        {
            // Starts the window one element before the target, clamped to the list; with 20
            // elements and a buffer of 7, index 10 gives 9 and index 19 gives 13, showing it in
            // panel 6.
            firstCueInQueue = Math.Max(0, Math.Min(Math.Max(0, i - 1), elements.Count - bufferSize));
            UpdatePanels();
            return activePanels[Math.Min(i - firstCueInQueue, activePanels.Count - 1)];
        }
        else
        {
            return null;
        }
    }


    public void OnElementsChange()
    {
        if (!inited)
        {
            return;
        }

        // Surplus panels from the end are disabled and queued for reuse, and the window start
        // moves back with each one.
        while (elements.Count < this.activePanels.Count)
        {
            GameObject panel = activePanels[activePanels.Count - 1];
            panel.SetActive(false);
            disabledPanels.Enqueue(panel);
            activePanels.Remove(panel);

            if (firstCueInQueue > 0)
            {
                firstCueInQueue--;
            }
        }

        // Reactivates queued panels, or creates new ones, until the window is full again, placing
        // each right after the last active panel in the hierarchy.
        while (Math.Min(elements.Count, bufferSize) > this.activePanels.Count)
        {
            GameObject panel = disabledPanels.Count > 0 ? disabledPanels.Dequeue() : initPanel();
            panel.SetActive(true);
            if (this.activePanels.Count > 0)
            {
                panel.transform.SetSiblingIndex(activePanels[activePanels.Count - 1].transform.GetSiblingIndex() + 1);
            }

            this.activePanels.Add(panel);
        }

        // Pulls the window start back so the window ends at the last element.
        if (firstCueInQueue + activePanels.Count >= elements.Count)
        {
            firstCueInQueue = elements.Count - activePanels.Count;
        }

        UpdatePanels();
    }

    public void Iterate(Action<GameObject, E> action)
    {
        for (int i = 0; i < this.activePanels.Count; i++)
        {
            action(activePanels[i], elements[firstCueInQueue + i]);
        }
    }

    public void PanelElementAction(GameObject panel, Action<I> action)
    {
        I element;
        if (panelToElementIdDictionary.TryGetValue(panel, out element))
        {
            action(element);
        }
    }

    public I GetPanelId(GameObject panel)
    {
        // Uses the dictionary indexer, so an unbound panel throws KeyNotFoundException, whereas
        // PanelElementAction skips it.
        return panelToElementIdDictionary[panel];
    }

    public GameObject GetPanel(int index)
    {
        if (index < 0 || index >= activePanels.Count)
        {
            return null;
        }

        return activePanels[index];
    }

    public int GetPanelIndex(GameObject panel)
    {
        return activePanels.IndexOf(panel);
    }

    public int PanelCount()
    {
        return activePanels.Count;
    }

    public bool MoveBackward()
    {
        // Scrolling only happens with a full window and an element before it.
        if (activePanels.Count < bufferSize || firstCueInQueue == 0)
        {
            return false;
        }

        firstCueInQueue--;
        updatePanelInternal(activePanels[activePanels.Count - 1], elements[firstCueInQueue]);
        // The last panel is rebound to the new first element and moved to the first panel's place
        // in the hierarchy and in the list.
        activePanels[activePanels.Count - 1].transform.SetSiblingIndex(activePanels[0].transform.GetSiblingIndex());

        activePanels.Insert(0, activePanels[activePanels.Count - 1]);
        activePanels.RemoveAt(activePanels.Count - 1);

        return true;
    }

    public bool MoveForward()
    {
        if (activePanels.Count < bufferSize || firstCueInQueue + activePanels.Count >= elements.Count)
        {
            return false;
        }

        firstCueInQueue++;
        // The first panel is rebound to the element just after the old window and moved to the
        // end.
        updatePanelInternal(activePanels[0], elements[firstCueInQueue + activePanels.Count - 1]);
        activePanels[0].transform.SetSiblingIndex(activePanels[activePanels.Count - 1].transform.GetSiblingIndex());

        activePanels.Add(activePanels[0]);
        activePanels.RemoveAt(0);

        return true;
    }
}
