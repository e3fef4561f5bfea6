using System;
using UnityEngine;

/// <summary>
/// Moves the camera it sits on between the room (menu) view it starts in and the view over the
/// table: ZoomIn flies over the table, ZoomOut back to the room. OnAnimationComplete fires when
/// a flight ends.
/// </summary>
public class CameraAnimation : MonoBehaviour
{
	public Vector3 tablePosition = new Vector3(10f, 43f, 10f);
	public Vector3 tableRotation = new Vector3(90f, 180f, 0f);
	public float animationTime = 0.8f;

	public bool isZoomedIn;

	public event Action OnAnimationComplete;

	private Vector3 menuPosition;
	private Vector3 menuRotation;

	void Awake()
	{
		menuPosition = transform.position;
		menuRotation = transform.rotation.eulerAngles;
	}

	/// <summary>
	/// A camera that has its own Animator (the pre-match camera) plays its opening flight as soon as
	/// it is switched on, as the Animator's entry state would, and reports its end the same way.
	/// </summary>
	void OnEnable()
	{
		if (GetComponent<Animator>() != null)
		{
			ZoomIn();
		}
	}

	/// <summary>
	/// The room position the camera started in.
	/// </summary>
	public Vector3 GetMenuCameraPosition()
	{
		return menuPosition;
	}

	public void ZoomIn()
	{
		isZoomedIn = true;
		FlyTo(tablePosition, tableRotation);
	}

	public void ZoomOut()
	{
		isZoomedIn = false;
		FlyTo(menuPosition, menuRotation);
	}

	/// <summary>
	/// Puts the camera over the table at once, stopping any flight.
	/// </summary>
	public void PositionCameraForShooting()
	{
		iTween.Stop(gameObject);
		isZoomedIn = true;
		transform.position = tablePosition;
		transform.rotation = Quaternion.Euler(tableRotation);
	}

	private void FlyTo(Vector3 position, Vector3 rotation)
	{
		iTween.Stop(gameObject);
		iTween.RotateTo(gameObject, rotation, animationTime);
		iTween.MoveTo(gameObject, iTween.Hash("position", position, "time", animationTime, "oncomplete", "HandleAnimationComplete"));
	}

	private void HandleAnimationComplete()
	{
		if (OnAnimationComplete != null)
		{
			OnAnimationComplete();
		}
	}
}
