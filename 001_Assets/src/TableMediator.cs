/*
 * Owns the pool table's visuals. On init it adds collision and shadow children, records the
 * table's home position, creates the rails view and starts listening for stage changes.
 * ShowTableForStage swaps in the cloth and frame prefabs named by a stage's table setting. In fall
 * mode it plays their change animation. In slide mode, ChangeStage slides the old table off one
 * side, places the new one off the other side and tweens it home. MoveTable drags the table
 * sideways with input deltas in slide mode only.
 */
using UnityEngine;
using System.Collections;
using Drarorel.Multiplayer.Client;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.View.Camera;
using Assets.Scripts.Pool.Events.PreMatch;
using Assets.Scripts.Pool.Events;

public class TableMediator : BaseMediator
{
	#region Public Fields

	/// <summary>
	/// Starts at -1, so the first stage requested always loads.
	/// </summary>
	public long ActiveTableId
	{
		get { return activeTableId; }
	}

	public enum TableAnimation
	{
		Slide,
		Fall
	}

	public Vector3 TableCenter
	{
		get
		{
			return new Vector3(10, 10, 10);
		}
	}

	#endregion

	#region Private Fields

	[SerializeField]
	private GameObject CollisionPrefab = null;
	[SerializeField]
	private GameObject RailsPrefab = null;
	[SerializeField]
	private GameObject ShadowPrefab = null;
	[SerializeField]
	private TableMediator.TableAnimation tableAnimation = TableMediator.TableAnimation.Slide;

	private GameObject currentCloth;
	private GameObject currentFrame;

	[SerializeField]
	private float positionOffset = 30f;
	[SerializeField]
	private float movementSpeed = 30f;
	/// <summary>
	/// The main camera's left axis, set on first use by MoveTable or OffsetVectorOffScreen and kept
	/// after that.
	/// </summary>
	private Vector3? movementDirection = null;
	private Vector3 defaultTablePosition = Vector3.zero;
	private long activeTableId = -1;

	#endregion

	#region Lifecycle

	protected override void OnInit()
	{
		InstantiateChild(this.CollisionPrefab, this.UI.transform);
		InstantiateChild(this.ShadowPrefab, this.UI.transform);

		// Recorded before anything moves the table. It is the home that ResetTablePosition tweens
		// back to and that off-screen positions are measured from.
		this.defaultTablePosition = this.UI.transform.position;
		Pool.UI.Rails = Pool.UI.CreateCustomView<RailsMediator>(UI, "Table/Rails", true);

		Pool.Observer.AddListener<StageChangedEvent>(HandleStageChanged);

		base.OnInit();
	}

	#endregion

	public void ShowTableForStage(short id, Vector3? tablePosition = null)
	{
		if (id == this.activeTableId)
			return;

		var stage = Pool.Defs.Stages.GetItemById(id);

		// The table setting must hold a dot: the text before the first dot names the cloth, and
		// the text after it up to any next dot names the frame. For example, "green.wood" gives
		// cloth "green" and frame "wood".
		var clothPrefabName = stage.Settings.Table.Split('.')[0];
		var framePrefabName = stage.Settings.Table.Split('.')[1];

		var clothPrefab = Pool.Assets.GetTableCloth(clothPrefabName);
		var framePrefab = Pool.Assets.GetTableFrame(framePrefabName);

		// If either prefab is missing, the old table stays and activeTableId is unchanged, so a
		// later call with the same id tries again.
		if (clothPrefab == null || framePrefab == null)
			return;

		Destroy(this.currentCloth);
		Destroy(this.currentFrame);

		this.currentCloth = this.InstantiateChild(clothPrefab, this.UI.transform);
		this.currentFrame = this.InstantiateChild(framePrefab, this.UI.transform);

		if (this.tableAnimation == TableAnimation.Fall)
		{
			var clothAnim = this.currentCloth.GetComponent<Animator>();
			clothAnim.enabled = true;
			clothAnim.SetTrigger("changetable");

			var frameAnim = this.currentFrame.GetComponent<Animator>();
			frameAnim.enabled = true;
			frameAnim.SetTrigger("changetable");
		}

		// The table is moved only when a position is given; otherwise it stays where it is.
		if (tablePosition != null)
			this.UI.transform.position = tablePosition.Value;

		this.activeTableId = id;
	}

	public void HandleStageChanged(StageChangedEvent e)
	{
		ShowTableForStage(e.StageId);
	}

	public void MoveTable(Vector3 delta, int border = 0)
	{
		if (UI.transform == null || Camera.main == null)
			return;

		if (this.tableAnimation != TableAnimation.Slide)
			return;
		
		if (movementDirection == null)
			movementDirection = -Camera.main.transform.right.normalized;
		
		// Mathf.Sign gives 1 for zero or positive values, so the default border of 0 never
		// matches. A border of 1 or -1 matches when the drag heads that way.
		var isLeftBorder = Mathf.Sign(-delta.x) == border;
		
		// Example: with delta.x -60 and movementSpeed 30, the table moves 2 units along
		// movementDirection. If border is 1, that drag matches the border and the table moves only
		// 1 unit.
		UI.transform.Translate(movementDirection.Value * -delta.x / (!isLeftBorder ? movementSpeed : movementSpeed * 2));
	}

	public void ResetTablePosition()
	{
		iTween.MoveTo(UI, this.defaultTablePosition, 0.5f);
	}

	public IEnumerator ChangeStage(float direction, Drarorel.Multiplayer.Game.Stage stage)
	{
		//slide table off screen in direction of stage order
		yield return this.tableAnimation == TableAnimation.Slide ? StartCoroutine(MoveOffScreen(-direction)) : null;

		// The new table appears off the side opposite to where the old one left, and
		// ResetTablePosition then tweens it home over half a second.
		ShowTableForStage(stage.ID,
			tableAnimation == TableAnimation.Slide ? OffsetVectorOffScreen(defaultTablePosition, direction) : (Vector3?)null);
		ResetTablePosition ();
	}

	private IEnumerator MoveOffScreen(float direction)
	{
		var destination = OffsetVectorOffScreen (defaultTablePosition, direction);
		var maxPositionDelta = defaultTablePosition - destination;
		var currentPositionDelta = defaultTablePosition - UI.transform.position;
		// The time shrinks by how far the table has already been dragged. With positionOffset 30,
		// a table 6 units from home takes 0.5 - 6/30 = 0.3 seconds.
		var duration = 0.5f - currentPositionDelta.magnitude / maxPositionDelta.magnitude;
		
		iTween.MoveTo(UI, destination, duration);
		
		// Waits out the tween, so ChangeStage swaps tables only after the old one has left.
		yield return new WaitForSeconds(duration);
	}

	protected override void DoDestroy()
	{
		Pool.Observer.RemoveListener<StageChangedEvent>(HandleStageChanged);
	}

	private Vector3 OffsetVectorOffScreen(Vector3 vector, float direction)
	{
		if (movementDirection == null)
			movementDirection = -Camera.main.transform.right.normalized;

		// With the default offset of 30, a direction of 1 gives home minus 30 units along
		// movementDirection, and -1 gives home plus 30. A direction of 0 acts like a positive one.
		return vector + movementDirection.Value * positionOffset * -Mathf.Sign(direction);
	}	
}
