/*
 * Turns pointer drags on a small or enlarged ball image into a normalized cue-spin offset and
 * broadcasts it through Pool.Observer as CueSpinChangedEvent. The event's last flag is true while
 * the dot moves and false once a gesture ends. Init must run first: it caches the child images,
 * sizes the dot's range and subscribes to second-finger, room-aim and shot events, which OnDestroy
 * unsubscribes. The pointer callbacks only set flags, and Update reads them each frame to open the
 * enlarged preview, drag the dot, or close the preview and commit. SetDotPos clamps the dot,
 * stores dotPos and fires the moving event.
 */
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Pool;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AimBall : UIBehaviour, IPointerDownHandler, IPointerUpHandler
{
    #region Private Fields

    /// <summary>
    /// Last spin as a fraction of maxDistance on each axis, so its magnitude is at most 1;
    /// SetBallAppearance rescales it whenever the ball size changes.
    /// </summary>
    private Vector2 dotPos;
    private Vector2 startPos;
    private Image dot;
    private Image bg;
    private Image ball;
    private Image ballLarge;
    /// <summary>
    /// Dot travel radius; Init and SetBallAppearance replace the 28 with half the visible ball's
    /// width times its x scale, e.g. width 56 at scale 1 gives 28.
    /// </summary>
    private float maxDistance = 28;
    /// <summary>
    /// Position of the control's centre that the dot offset is added to; SetBallAppearance
    /// refreshes it after the control moves.
    /// </summary>
    private Vector2 aimBallPos;

    private bool isMouseDown;
    private bool isEnabled;
    /// <summary>
    /// Used as an index into Input.touches; mouse pointers have negative ids, so Update then falls
    /// back to Input.mousePosition.
    /// </summary>
    private int pointerID;
    private bool isSecondTouch;

    /// <summary>
    /// Opening the preview clears hasPreviewClickEnded and canCloseEnlargedPreview, so the press
    /// that opened it neither drags the dot nor closes it; a release then allows dragging, and a
    /// drag then allows closing.
    /// </summary>
    private bool isPreviewEnlarged = false;
    private bool hasPreviewClickEnded = false;
    private bool canCloseEnlargedPreview = false;
    private Button previewButton;

    #endregion

    #region Public Methods

    public void Init()
    {
        aimBallPos = GetComponent<RectTransform>().position;
        startPos = aimBallPos;

        dot = transform.Find("Dot").GetComponent<Image>();
        bg = transform.Find("Bg").GetComponent<Image>();
        ball = transform.Find("Ball").GetComponent<Image>();
        ballLarge = transform.Find("BallLarge").GetComponent<Image>();

        previewButton = ball.gameObject.GetComponent<Button>();
        // A tap on the small ball opens the enlarged preview, but only while the control is
        // enabled.
        previewButton.onClick.AddListener(() =>
        {
            if (isEnabled)
            {
                SetPreviewEnlarged(true);
            }
        });

        maxDistance = (ball.rectTransform.rect.width / 2) * ball.transform.localScale.x;
        isEnabled = true;

        Pool.Observer.AddListener<AimBallSecondFingerEvent>(HandleSecondFinger);
        Pool.Observer.AddListener<RoomAimChangedEvent>(HandleRoomAimChanged);
        Pool.Observer.AddListener<PlayShotEvent>(HandlePlayShot);
    }

    private void Update()
    {
        // While disabled, the press flag is cleared every frame, so no drag or preview opening can
        // start.
        if (!isEnabled)
        {
            isMouseDown = false;
        }

        if (isSecondTouch)
        {
            // The second-finger gesture ends when its index is no longer in Input.touches or its
            // touch has ended; the small ball returns and the spin is committed with the false
            // flag.
            if (pointerID >= Input.touches.Length || Input.touches[pointerID].phase == TouchPhase.Ended)
            {
                SetBallAppearance(false);

                isSecondTouch = false;
                isMouseDown = false;

                Pool.Observer.FireEvent(new CueSpinChangedEvent(dotPos.x, dotPos.y, false));
            }
        }

        if (isMouseDown)
        {
            // Dragging needs either a second-finger gesture or an open preview whose opening press
            // has been released; any other press only opens the preview. Example: a press opens
            // it, the release sets hasPreviewClickEnded, the next press drags, and the release
            // after that drag closes it.
            if (isSecondTouch || (isPreviewEnlarged && hasPreviewClickEnded))
            {
                var pos = (Vector2) Input.mousePosition;
                if (pointerID >= 0 && pointerID < Input.touches.Length)
                {
                    pos = Input.touches[pointerID].position;
                }

                Vector2 localPoint;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), pos,
                    CameraUtil.GetCameraByName("Canvas Camera"), out localPoint);

                SetDotPos(localPoint);

                // Only after a real drag may the next release close the preview.
                canCloseEnlargedPreview = true;
            }
            else
            {
                SetPreviewEnlarged(true);
            }
        }
        else
        {
            hasPreviewClickEnded = true;
            // A release closes the preview only if a drag happened since it opened, then commits
            // the spin with the false flag.
            if (isPreviewEnlarged && canCloseEnlargedPreview)
            {
                SetPreviewEnlarged(false);

                Pool.Observer.FireEvent(new CueSpinChangedEvent(dotPos.x, dotPos.y, false));
            }
        }
    }

    protected override void OnDestroy()
    {
        isMouseDown = false;

        Pool.Observer.RemoveListener<AimBallSecondFingerEvent>(HandleSecondFinger);
        Pool.Observer.RemoveListener<RoomAimChangedEvent>(HandleRoomAimChanged);
        Pool.Observer.RemoveListener<PlayShotEvent>(HandlePlayShot);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pointerID = eventData.pointerId;
        isMouseDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isMouseDown = false;
    }

    /// <summary>
    /// Dims the ball to alpha 0.65 and the dot to 0.2 when disabled, and restores both to 1 when
    /// enabled; disabling also closes an open preview.
    /// </summary>
    public void SetEnabled(bool b)
    {
        isEnabled = b;

        if (b)
        {
            Color colorBall = ball.color;
            ball.color = new Color(colorBall.r, colorBall.g, colorBall.b, 1f);

            Color colorDot = dot.color;
            dot.color = new Color(colorDot.r, colorDot.g, colorDot.b, 1f);
        }
        else
        {
            Color colorBall = ball.color;
            ball.color = new Color(colorBall.r, colorBall.g, colorBall.b, 0.65f);

            Color colorDot = dot.color;
            dot.color = new Color(colorDot.r, colorDot.g, colorDot.b, 0.2f);
        }

        if (!isEnabled && isPreviewEnlarged)
        {
            SetPreviewEnlarged(false);
        }
    }

    /// <summary>
    /// True hides the background and halves the ball's alpha; SetEnabled writes the same ball
    /// alpha, so whichever runs last decides it.
    /// </summary>
    public void SetVisibility(bool b)
    {
        bg.enabled = !b;
        Color ballColor = ball.color;
        if (b)
        {
            ball.color = new Color(ballColor.r, ballColor.g, ballColor.b, 0.5f);
        }
        else
        {
            ball.color = new Color(ballColor.r, ballColor.g, ballColor.b, 1f);
        }
    }

    public void ResetAim()
    {
        SetDotPos(Vector2.zero);
    }

    #endregion

    public Image Bg
    {
        get { return bg; }
    }

    #region Private Methods

    /// <summary>
    /// pos is an offset from the control's centre; offsets shorter than 5 snap to zero as a dead
    /// zone and longer ones are clamped to maxDistance. With maxDistance 28, (42, 0) becomes (28,
    /// 0) and is stored as (1, 0), while (3, 2) becomes zero.
    /// </summary>
    private void SetDotPos(Vector2 pos)
    {
        var dotPos = pos;

        if (dotPos.magnitude < 5f)
        {
            dotPos = Vector2.zero;
        }

        if (dotPos.magnitude > maxDistance)
        {
            dotPos = dotPos.normalized*maxDistance;
        }

        var dotAnchoredPos = aimBallPos + dotPos;
        dot.rectTransform.position = new Vector3(dotAnchoredPos.x, dotAnchoredPos.y, 0);

        this.dotPos = new Vector2(dotPos.x, dotPos.y)/maxDistance;

        // Every dot move fires the event with the flag true, including ResetAim and appearance
        // changes.
        Pool.Observer.FireEvent(new CueSpinChangedEvent(this.dotPos.x, this.dotPos.y, true));
    }

    /// <summary>
    /// Shows one ball image, recomputes maxDistance for it, and for the small form moves the
    /// control back to startPos. Re-applying dotPos times the new radius keeps the same relative
    /// spin: a stored 0.5 on x lands halfway out on either ball.
    /// </summary>
    private void SetBallAppearance(bool large)
    {
        ball.gameObject.SetActive(!large);
        ballLarge.gameObject.SetActive(large);

        if (!large)
        {
            maxDistance = (ball.rectTransform.rect.width / 2) * ball.transform.localScale.x;
            GetComponent<RectTransform>().position = startPos;
        }
        else
        {
            maxDistance = (ballLarge.rectTransform.rect.width / 2) * ballLarge.transform.localScale.x;
        }

        aimBallPos = GetComponent<RectTransform>().position;
        
        SetDotPos(this.dotPos * maxDistance);
    }

    private void SetPreviewEnlarged(bool value)
    {
        // A call with the current value returns early and leaves the gesture flags alone.
        if (isPreviewEnlarged == value) return;
        canCloseEnlargedPreview = !value;
        hasPreviewClickEnded = !value;

        isPreviewEnlarged = value;

        if (value)
        {
            // The enlarged control sits below startPos by half the large ball's height;
            // SetBallAppearance then reads this position into aimBallPos.
            GetComponent<RectTransform>().position = startPos - new Vector2(0, ballLarge.rectTransform.rect.height / 2);
        }

        SetBallAppearance(value);
    }



    /// <summary>
    /// Starts a second-finger gesture: the control jumps under that finger and shows the large
    /// ball, and Update drags the dot with that finger until it lifts.
    /// </summary>
    private void HandleSecondFinger(AimBallSecondFingerEvent e)
    {
        // fingerId is used as an index into Input.touches, so ids outside its range are ignored.
        if (e.t.fingerId < 0 || e.t.fingerId >= Input.touches.Length) return;

        pointerID = e.t.fingerId;
        // Closing an open preview first puts the control back at startPos, which must happen
        // before the new position below is set.
        SetPreviewEnlarged(false);

        isMouseDown = true;

        Vector2 localPoint;
        // The touch point is converted into the parent's local space because it becomes the
        // control's localPosition.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            GetComponent<RectTransform>().parent as RectTransform,
            Input.touches[pointerID].position,
            CameraUtil.GetCameraByName("Canvas Camera"), out localPoint);

        GetComponent<RectTransform>().localPosition = localPoint;

        SetBallAppearance(true);

        isSecondTouch = true;
    }



    #region Phx-related
    /// <summary>
    /// Shows a spin received from the room by moving the dot only; dotPos is left unchanged and no
    /// CueSpinChangedEvent is fired.
    /// </summary>
    private void HandleRoomAimChanged(RoomAimChangedEvent e)
    {
        Vector2 dotPos = Pool.Model.Physics.GetSpinFromPhx(e.spin);

        dot.rectTransform.position = new Vector3(aimBallPos.x + dotPos.x * maxDistance, aimBallPos.y + dotPos.y * maxDistance, 0);
    }

    /// <summary>
    /// Each played shot re-centres the dot, which also fires a zero-spin CueSpinChangedEvent.
    /// </summary>
    private void HandlePlayShot(PlayShotEvent obj)
    {
        ResetAim();
    }
    #endregion
    #endregion
}
