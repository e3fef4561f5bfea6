/*
 * Keeps a vertical ScrollRect and an IPanelPool in step, moving the pool and shifting the scroll
 * position so the view keeps its place. Value changes reach HandleScroll, which acts only when
 * snapping is off and no drag is active. It asks the pool to move forward or backward whenever the
 * position leaves a middle band. With autoSnap, drag start and drag end events from a DragHandler
 * component pick the nearest panel in the drag direction and tween to it. Layout figures are
 * refreshed from the content, window and first-panel sizes whenever the stored content height
 * differs from the current one. Destroy undoes what the constructor subscribed and added.
 */
using System;
using System.Collections;
using Drarorel.ClientSDK.Core.Tweener;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelPoolScrollRectConnection
{
    protected IPanelPool pool;
    private ScrollRect scrollRect;
    private DragHandler dragHandler;
    private bool autoSnap;
    private bool destroyDragHandler;

    protected float lastItemPosition;
    protected float lastAbsoluteScrollHeight;
    protected float scrollableHeight;
    protected float spacing;
    protected float windowHeight;

    //Action<panel> event on snapping done.
    public Action<GameObject> snappingDone;

    /// <summary>
    /// PanelPoolScrollRectConnection connect an IPanelPool to a ScrollRect and handle panel reusing.
    /// </summary>
    public PanelPoolScrollRectConnection(IPanelPool pool, ScrollRect scrollRect, bool autoSnap = false)
    {
        this.pool = pool;
        this.scrollRect = scrollRect;
        this.scrollRect.onValueChanged.AddListener(HandleScroll);
        this.dragHandler = this.scrollRect.gameObject.GetComponent<DragHandler>();
        // Reuses a DragHandler already on the ScrollRect; otherwise adds one and records that
        // Destroy must remove it.
        if (this.dragHandler == null)
        {
            this.dragHandler = this.scrollRect.gameObject.AddComponent<DragHandler>();
            this.destroyDragHandler = true;
        }
        this.dragHandler.OnDragEnd += HandleDragEnd;
        this.dragHandler.OnDragStart += HandleDragStart;
        this.autoSnap = autoSnap;
        if (autoSnap)
        {
            // Inertia is off in snap mode, so the content stops where the drag ends and the snap
            // tween starts from there.
            this.scrollRect.inertia = false;
        }
    }

    /// <summary>
    /// Starting values only; InitScrollParams overwrites all three from the layout.
    /// </summary>
    protected float minScrollNormPos = 0.4f;
    protected float maxScrollNormPos = 0.6f;
    protected float itemScrollNormHeight = 0.179f;

    /// <summary>
    /// Counts how many item steps the view sits below the top, reading the ScrollRect's current
    /// position rather than the argument; 1 is the top in normalized position, so with step 0.179 a
    /// position of 0.642 gives 2.
    /// </summary>
    private float NormPositionToItemPosition(float pos)
    {
        if (lastAbsoluteScrollHeight != scrollRect.content.rect.height)
            InitScrollParams();
        return (1 - scrollRect.verticalNormalizedPosition) / this.itemScrollNormHeight;
    }

    protected void InitScrollParams()
    {
        // All panels are taken to be as tall as the pool's first panel, or 0 when there is none;
        // the content must carry a VerticalLayoutGroup for the spacing lookup.
        float itemHeight = pool.GetPanel(0) != null ? pool.GetPanel(0).GetComponent<RectTransform>().rect.height : 0;
        windowHeight = scrollRect.gameObject.GetComponent<RectTransform>().rect.height;
        spacing = scrollRect.content.GetComponent<VerticalLayoutGroup>().spacing;
        scrollableHeight = scrollRect.content.rect.height - windowHeight;
        // Example: content 1000, window 200, item 100 and spacing 10 give scrollableHeight 800,
        // step 110/800 = 0.1375, max 0.8 and min 0.2, so pool moves happen only outside the 0.2 to
        // 0.8 band.
        itemScrollNormHeight = (float)(itemHeight + spacing) / (float)scrollableHeight;
        maxScrollNormPos = 1.0F - (float)windowHeight / (float)scrollRect.content.rect.height;
        minScrollNormPos = (float)windowHeight / (float)scrollRect.content.rect.height;
    }

    protected void HandleScroll(Vector2 arg)
    {
        HandleScroll();
    }

    protected void HandleScroll()
    {
        if (autoSnap)
            return;
        if (this.dragHandler != null && this.dragHandler.IsDragging())
            return;
        if (lastAbsoluteScrollHeight != scrollRect.content.rect.height)
            InitScrollParams();

        // Reapplied after each compensating jump so a flung scroll keeps its momentum.
        Vector2 savedVelocity = this.scrollRect.velocity;
        // Near the bottom, each successful MoveForward raises the position by one step so the
        // visible content stays put; with min 0.2 and step 0.1375, 0.15 becomes 0.2875 and the
        // loop ends, as it also does when the pool cannot move.
        while (this.scrollRect.verticalNormalizedPosition < minScrollNormPos)
        {
            if (pool.MoveForward())
            {
                this.scrollRect.verticalNormalizedPosition += itemScrollNormHeight;
                this.scrollRect.velocity = savedVelocity;
            }
            else
            {
                break;
            }
        }
        // Mirror case near the top, using MoveBackward and lowering the position.
        while (this.scrollRect.verticalNormalizedPosition > maxScrollNormPos)
        {
            if (pool.MoveBackward())
            {
                this.scrollRect.verticalNormalizedPosition -= itemScrollNormHeight;
                this.scrollRect.velocity = savedVelocity;
            }
            else
            {
                break;
            }
        }
    }

    private float PanelNormalizedPosition(GameObject panel)
    {
        if (lastAbsoluteScrollHeight != scrollRect.content.rect.height)
            InitScrollParams();

        // bottomPosition ends as the summed heights plus spacing of the children above the panel,
        // topPosition as that sum including the panel.
        float bottomPosition = 0.0f;
        float topPosition = 0.0f;
        var panelTransform = panel.GetComponent<RectTransform>();
        foreach (Transform child in scrollRect.content.transform)
        {
            var childTransform = child.GetComponent<RectTransform>();
            topPosition += (float)childTransform.rect.height + spacing;
            if (childTransform == panelTransform)
                break;
            bottomPosition = topPosition;
        }
        var top = scrollRect.content.rect.height - windowHeight;
        // upperBound is the position that puts the panel's bottom edge plus spacing at the window
        // bottom; lowerBound puts its top edge at the window top.
        var upperBound = ((float)scrollRect.content.rect.height - (float)topPosition) / (float)top;
        var lowerBound = 1 - (float)bottomPosition / (float)top;

        var requestersConfigValue = scrollRect.verticalNormalizedPosition;
        // Clamping the current position moves only as far as needed to show the whole panel: with
        // content 1000, window 200 and third 100-high child at spacing 10, bounds are 0.725 and
        // 0.8375, so 0.9 becomes 0.8375; a panel taller than the window gets lowerBound.
        return Math.Max(lowerBound, Math.Min(upperBound, requestersConfigValue));
    }

    public void Reset()
    {
        if (pool != null)
            while (pool.MoveBackward()) ;
        if (scrollRect != null)
            scrollRect.verticalNormalizedPosition = 1.0f;
    }

    public void ScrollToPanel(GameObject panel)
    {
        if (!scrollRect.vertical) return; // cannot scoll since vertical scroll is disabled

        var value = scrollRect.verticalNormalizedPosition;
        var target = PanelNormalizedPosition(panel);
        // Already at the target means no tween and so no snappingDone.
        if (Math.Abs(target - value) > float.Epsilon)
        {
            TweenerHelper.CustomUpdate(scrollRect.gameObject, (f) =>
            {
                scrollRect.verticalNormalizedPosition = f;
            },
            value,
            target,
            duration: 100,
            onEnd: (o) =>
            {
                if (autoSnap)
                {
                    bool wasVerticalEnabled = scrollRect.vertical;
                    // Vertical scrolling is held off until the coroutine callback has applied any
                    // edge shift, then restored to its earlier state.
                    scrollRect.vertical = false;
                    CoroutineRunner.Instance.RunCoroutine(WaitingFor(0, () =>
                    {
                        // After snapping onto the pool's last or first panel, the pool moves one
                        // step if it can and the position shifts by one step so the snapped panel
                        // stays in view.
                        if (pool.GetPanelIndex(panel) == pool.PanelCount() - 1 && pool.MoveForward())
                        {
                            scrollRect.verticalNormalizedPosition += this.itemScrollNormHeight;
                        }
                        else if (pool.GetPanelIndex(panel) == 0 && pool.MoveBackward())
                        {
                            scrollRect.verticalNormalizedPosition -= this.itemScrollNormHeight;
                        }
                        scrollRect.vertical = wasVerticalEnabled;
                    }
                    ));
                }
                snappingDone?.Invoke(panel);
            },
            easing: Easing.Linear
            );
        }
    }

    public void MoveToPanel(GameObject panel)
    {
        // Same target as ScrollToPanel but applied at once, with no snapping and no snappingDone.
        scrollRect.verticalNormalizedPosition = PanelNormalizedPosition(panel);
    }

    protected void HandleDragEnd()
    {
        if (autoSnap)
        {
            float currentItemPosition = NormPositionToItemPosition(scrollRect.verticalNormalizedPosition);
            // Compares with the item position recorded at drag start: a move down the list rounds
            // up to the next panel, otherwise it rounds down, clamped to the pool's indexes; from
            // 2.0, ending at 2.3 picks 3 and ending at 1.6 picks 1.
            if (currentItemPosition - lastItemPosition > float.Epsilon)
            {
                var panelIndex = Math.Min(pool.PanelCount() - 1, Math.Max(0, (int)Math.Ceiling(currentItemPosition)));
                ScrollToPanel(pool.GetPanel(panelIndex));
            }
            else if (currentItemPosition - lastItemPosition < float.Epsilon)
            {
                var panelIndex = Math.Min(pool.PanelCount() - 1, Math.Max(0, (int)Math.Floor(currentItemPosition)));
                ScrollToPanel(pool.GetPanel(panelIndex));
            }
        }
    }

    protected void HandleDragStart()
    {
        if (autoSnap)
        {
            this.lastItemPosition = NormPositionToItemPosition(scrollRect.verticalNormalizedPosition);
        }
    }

    public void Destroy()
    {
        scrollRect.onValueChanged.RemoveListener(HandleScroll);
        this.dragHandler.OnDragEnd -= HandleDragEnd;
        this.dragHandler.OnDragStart -= HandleDragStart;
        // Only a DragHandler the constructor added is removed; one found on the ScrollRect stays.
        if (this.destroyDragHandler)
        {
            GameObject.Destroy(this.dragHandler);
        }
    }

    /// <summary>
    /// Runs callBack once the coroutine has waited secs seconds.
    /// </summary>
    private IEnumerator WaitingFor(float secs, Action callBack)
    {
        yield return new WaitForSeconds(secs);
        callBack();
    }

    /// <summary>
    /// Gets the event system's begin and end drag calls on the ScrollRect's GameObject, forwards
    /// them, and keeps the flag HandleScroll reads.
    /// </summary>
    private class DragHandler : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IEndDragHandler
    {
        private bool _isDragging;
        public Action OnDragEnd;
        public Action OnDragStart;

        public bool IsDragging()
        {
            return _isDragging;
        }

        public void OnBeginDrag(PointerEventData data)
        {
            _isDragging = true;
            OnDragStart?.Invoke();
        }

        public void OnEndDrag(PointerEventData data)
        {
            _isDragging = false;
            OnDragEnd?.Invoke();
        }
    }
}
