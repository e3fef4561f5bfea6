/*
 * Turns mouse or first-touch input into click, press and hold calls on Trigger objects under the
 * pointer. Each frame it checks whether the pointer is over UI, and if not, raycasts from the
 * camera while ignoring the Floor layer. The hit is passed to the first trigger that accepts it.
 * Init must supply the trigger array before the first frame that reaches UpdateTriggers.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
///
/// Click and touch => UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()
/// </summary>
public class TriggerManager : MonoBehaviour
{
    /// <summary>
    /// Seconds the left button has been held; reset to zero on press and on release.
    /// </summary>
    public float ButtonHeldTime;
    public Camera Cam;
    /// <summary>
    /// Last-frame mouse movement, computed as previous minus current position; only its magnitude
    /// is read.
    /// </summary>
    public Vector3 MouseDelta = Vector3.zero;

    private Trigger[] triggers;
    private Vector3 lastMousePosition = Vector3.zero;

    /// <summary>
    /// Result of the previous frame's UI check, reused on the frame a touch ends.
    /// </summary>
    private bool didTouchUI;

    private void Start()
    {
        Cam = Camera.main;
    }

    private void Update()
    {
        didTouchUI = IsTouchingUI();
        if (Cam == null || didTouchUI)
        {
            return;
        }

        UpdateTriggers(GetRaycastHit());
    }

    public void Init(Trigger[] triggers)
    {
        this.triggers = triggers;
    }

    private bool IsTouchingUI()
    {
        if (Input.touchCount == 0)
        {
            return UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
        }
        else
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Ended)
            {
                // On the release frame the earlier result is kept, so a touch that was over UI
                // stays blocked through its release.
                return didTouchUI;
            }
            else
            {
                return UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch.fingerId);
            }
        }
    }

    private RaycastHit GetRaycastHit()
    {
        Ray ray = Cam.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // Every layer except Floor; if no Floor layer exists, NameToLayer gives -1, which C#
        // shifts as 31, so layer 31 is excluded instead.
        int layerMask = ~(1 << LayerMask.NameToLayer("Floor"));
        // A miss leaves hit at its default value, with a null collider, and the triggers still
        // receive it.
        Physics.Raycast(ray, out hit, 1000f, layerMask);
        return hit;
    }

    private void UpdateTriggers(RaycastHit hit)
    {
        MouseDelta = GetMouseDelta();

        if (Input.GetMouseButtonUp(0))
        {
            // A click is a release within 0.25 s of the press with under 10 pixels of movement;
            // that movement is only the last frame's delta, not the total since the press.
            if (ButtonHeldTime < 0.25f && MouseDelta.magnitude < 10f)
            {
                IEnumerable<Trigger> edibleTriggers = EdibleTriggers(hit);
                if (edibleTriggers.Any())
                {
                    edibleTriggers.First().HandleOnMouseButtonClick(this, hit);
                }
            }

            ButtonHeldTime = 0f;
        }
        else if (Input.GetMouseButtonDown(0))
        {
            ButtonHeldTime = 0f;

            if (EdibleTriggers(hit).Any())
            {
                // Only the first accepting trigger gets the call, and EdibleTriggers is evaluated
                // again for it.
                EdibleTriggers(hit).First().HandleOnMouseButtonDown(this, hit);
            }
        }
        else if (Input.GetMouseButton(0))
        {
            if (EdibleTriggers(hit).Any())
            {
                EdibleTriggers(hit).First().HandleOnMouseButton(this, hit);
            }

            ButtonHeldTime += Time.deltaTime;
        }
    }

    private IEnumerable<Trigger> EdibleTriggers(RaycastHit hit)
    {
        return triggers
            .Where(t => t.ShouldRecieveEvents(this, hit));
    }

    private Vector3 GetMouseDelta()
    {
        Vector3 mousedelta = lastMousePosition - Input.mousePosition;
        lastMousePosition = Input.mousePosition;
        return mousedelta;
    }
}
