/*
 * Drives one pool ball's look: the BallNum setter loads its material and picks the highlight
 * Animator, and the highlight methods set that animator's Highlight and Aiming flags. The flags
 * are cached in fields because the animator is only touched while the object is active, and
 * ResetBall re-applies them when it reactivates the ball. Pocketing fades the mesh through the
 * material's p_Opacity value and SetBallPocketed hides the ball. The cue-ball pick-up and drop
 * methods raise and restore the mesh and the hand marker.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Utils;
using UnityEngine;

public class Ball : MonoBehaviour
{
	public System.Action<Ball> OnAnimationComplete;
	public System.Action<Ball> OnAnimationInMiddle;

	#region Private Fields
	private MeshRenderer ballMeshRenderer;
	private Animator roundStartAnim;
	private SpriteRenderer shadowSpriteRenderer;

	/// <summary>
	/// Hand marker shown while the cue ball is moved; Awake saves its starting local position.
	/// </summary>
	[SerializeField] private GameObject handMovingBall;

	private Vector3 meshInitPosition;
	private Vector3 handInitPosition;
	private int ballNum;

	public bool IsPocketed;
	public bool IsPocketing;

	private bool highlightAnim;
	private bool aimingAnim;
	#endregion

    #region Public Methods

    /// <summary>
    /// Setting the number reloads the material and re-picks the animator, so it must follow Awake,
    /// which caches the mesh renderer.
    /// </summary>
    public int BallNum
    {
        get { return ballNum; }
        set
        {
            ballNum = value;
            SetBallGfx();
            SetAnimator();
        }
    }

    private void Awake()
    {
      shadowSpriteRenderer = transform.Find("ZeroRotation").Find("Balls_MovingShadow").GetComponent<SpriteRenderer>();
      ballMeshRenderer = transform.Find("Mesh").GetComponent<MeshRenderer>();

      meshInitPosition = ballMeshRenderer.gameObject.transform.localPosition;
      handInitPosition = handMovingBall.transform.localPosition;
      // ballNum is still 0 here, so the cue-ball animator is used until BallNum is set.
      SetAnimator();
    }

    public void PlayStrongHighlightAnim()
    {
      highlightAnim = true;
      aimingAnim = true;
      // An inactive ball only records the flags; ResetBall applies them when it reactivates the
      // ball.
      if (gameObject.activeInHierarchy)
      {
        roundStartAnim.SetBool("Highlight", true);
        roundStartAnim.SetBool("Aiming", true);
      }
    }

    public void PlaySubtleHighlightAnim()
    {
      highlightAnim = true;
      aimingAnim = false;
      if (gameObject.activeInHierarchy)
      {
        roundStartAnim.SetBool("Highlight", true);
        roundStartAnim.SetBool("Aiming", false);
      }
    }

    public void StopHighlightAnims()
    {
      highlightAnim = false;
      aimingAnim = false;
      if (gameObject.activeInHierarchy)
      {
        roundStartAnim.SetBool("Highlight", false);
        roundStartAnim.SetBool("Aiming", false);
      }
    }

    #endregion

    #region Private Methods

    private void SetBallGfx()
    {
        // Numbers are padded to two digits, so ball 7 loads Prefabs/Balls/Materials/Ball07.
        ballMeshRenderer.material = Resources.Load("Prefabs/Balls/Materials/Ball" + ballNum.ToString("00"), typeof(Material)) as Material;
    }

    private void SetAnimator()
    {
      // Number 0 gets its own highlight overlay, the one named for the cue ball.
      if (ballNum == 00)
      {
        roundStartAnim = transform.Find("ZeroRotation").Find("Balls_OverlayAnimatedHighlightCueBall").GetComponent<Animator>();
      }
      else
      {
        roundStartAnim = transform.Find("ZeroRotation").Find("Balls_OverlayAnimatedHighlight").GetComponent<Animator>();
      }
      roundStartAnim.Play("None");
    }

    /// <summary>
    /// Активация шара, установка позиции и прозрачности по умолчанию.
    /// </summary>
    public void ResetBall()
    {
        gameObject.SetActive(true);
        SetHandMovingBallActive(false);
        shadowSpriteRenderer.gameObject.SetActive(true);
        ballMeshRenderer.material.SetFloat("p_Opacity", 1f);
        transform.localPosition = Vector3.zero;

      IsPocketed = false;
      IsPocketing = false;

      roundStartAnim.SetBool("Highlight", highlightAnim);
      roundStartAnim.SetBool("Aiming", aimingAnim);
    }

    public void SetBallPocketed()
    {
        gameObject.SetActive(false);
        IsPocketed = true;
    }

    /// <summary>
    /// Задает значение прозрачности материала.
    /// </summary>
    /// <param name="i">0f..1f: 0 - полностью не прозрачный, 1 - полностью прозрачный </param>
    public void SetPocketingDepth(float i)
    {
        // Opacity is the complement of depth, e.g. 0.3 gives opacity 0.7.
        ballMeshRenderer.material.SetFloat("p_Opacity", 1 - i);
    }

    public void PickUpCueBall()
    {
        var depth = new Vector3(0,0.25f,0);

        // The hand rises with the ball only when it is not the owner's turn.
        if (!Pool.Model.Match.IsOwnerTurn())
        {
            handMovingBall.transform.localPosition = handInitPosition + depth;
        }

        // The mesh is raised by 0.25 from its current world position, so each extra call lifts it
        // again; DropCueBall restores the saved local position instead.
        ballMeshRenderer.gameObject.transform.position = ballMeshRenderer.gameObject.transform.position + depth;
    }

    public void DropCueBall()
    {
        if (!Pool.Model.Match.IsOwnerTurn())
        {
            handMovingBall.transform.localPosition = handInitPosition;
        }

        ballMeshRenderer.gameObject.transform.localPosition = meshInitPosition;
    }

    public void SetHandMovingBallActive(bool active)
    {
        handMovingBall.SetActive(active);
    }
    #endregion
}
