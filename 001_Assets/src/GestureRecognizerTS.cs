using UnityEngine;

/// <summary>
/// Recognizes one gesture of type T from the fingers on the screen, frame by frame: it waits in
/// Possible until RequiredFingerCount fingers are down and CanBegin agrees, then begins, and
/// OnRecognize decides each frame whether the gesture goes on, ends or fails. Once over, it waits
/// for every finger to lift before the next one can begin. Events are sent by name
/// (GetDefaultEventMessageName) to this object and, if it listens, to the gesture's selection.
/// </summary>
public abstract class GestureRecognizerTS<T> : MonoBehaviour where T : Gesture, new()
{
    public int RequiredFingerCount = 1;

    T gesture;

    protected GestureRecognizerTS()
    {
        gesture = new T();
        gesture.StateChanged = OnStateChanged;
    }

    public abstract string GetDefaultEventMessageName();

    protected abstract GameObject GetDefaultSelectionForSendMessage(T gesture);

    protected abstract void OnBegin(T gesture, FingerGestures.IFingerList touches);

    protected abstract GestureRecognitionState OnRecognize(T gesture, FingerGestures.IFingerList touches);

    protected virtual bool CanBegin(T gesture, FingerGestures.IFingerList touches)
    {
        return touches.Count == RequiredFingerCount;
    }

    protected virtual void Reset(T gesture)
    {
        gesture.State = GestureRecognitionState.Possible;
    }

    protected virtual void OnStateChanged(Gesture sender)
    {
    }

    /// <summary>
    /// Converts a distance in centimetres on the screen to pixels.
    /// </summary>
    protected float ToPixels(float distance)
    {
        return distance * Screen.dpi / 2.54f;
    }

    protected void RaiseEvent(T gesture)
    {
        string message = GetDefaultEventMessageName();
        gameObject.SendMessage(message, gesture);

        // Whatever lies under the fingers may not listen for gestures.
        GameObject selection = GetDefaultSelectionForSendMessage(gesture);
        if (selection != null && selection != gameObject)
            selection.SendMessage(message, gesture, SendMessageOptions.DontRequireReceiver);
    }

    void Update()
    {
        FingerGestures.IFingerList touches = FingerGestures.Touches;

        switch (gesture.State)
        {
            case GestureRecognitionState.Possible:
                if (touches.Count > 0 && CanBegin(gesture, touches))
                {
                    gesture.StartSelection = PickObject(touches.GetAverageStartPosition());
                    OnBegin(gesture, touches);
                    gesture.State = GestureRecognitionState.Started;
                }
                break;

            case GestureRecognitionState.Started:
            case GestureRecognitionState.InProgress:
                gesture.State = OnRecognize(gesture, touches);
                break;

            default:
                if (touches.Count == 0)
                    Reset(gesture);
                break;
        }
    }

    static GameObject PickObject(Vector2 screenPosition)
    {
        Camera camera = Camera.main;
        RaycastHit hit;
        if (camera != null && Physics.Raycast(camera.ScreenPointToRay(screenPosition), out hit))
            return hit.collider.gameObject;
        return null;
    }
}
