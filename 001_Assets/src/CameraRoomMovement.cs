/*
 * Drives the room camera with two kinds of movement. One is drag-to-pan with a flick that glides
 * after release. The other is tweened moves to a close-up, a vault view, a chosen point and back,
 * each started by a Pool.Observer event. The constructor subscribes the handlers and Destroy
 * removes them, so the two calls must be paired, and Update must run every frame to feed
 * MouseInput. The canMove flag blocks dragging while a scripted move runs. A return move names
 * HandleCamAnimComplete as its oncomplete callback, and that can fire CameraMoveToPointEvent back
 * into SetOnPoint.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.Camera;
using Assets.Scripts.Pool.Events;

class CameraRoomMovement{
	/// <summary>
	/// Number of per-frame drag displacements averaged to estimate flick speed on release.
	/// </summary>
	private int numOfLastPositions = 6;
	private Camera cam;
	private bool mouseDown = false;
	private Vector3 startingPos;
	private Vector3 startingCam;
	/// <summary>
	/// X and Z bounds, applied to the fling target in MouseInput and to camLastPos in
	/// UpdateMovement.
	/// </summary>
	private int MINX = -100;
	private int MAXX = 80;
	
	private int MINZ = -10;
	private int MAXZ = 220;
	
	private bool canMove = true;
	
	/// <summary>
	/// Camera position on the previous drag frame; each entry in lastPositions is measured from it.
	/// </summary>
	private Vector3 camLastPos;
	
	/// <summary>
	/// Rolling window of at most numOfLastPositions displacements, recreated on each press that
	/// hits the floor.
	/// </summary>
	private List<Vector3> lastPositions;

	private Vector3 closeUpPosition = new Vector3(-21f, 30f, 60f);
	private Vector3 closeUpRotation = new Vector3(16.46968f, 137.3952f, 0f);
	/// <summary>
	/// Filled from the menu camera position each time a close-up, vault or reset move starts, and
	/// used as the target when returning.
	/// </summary>
	private Vector3 returnPosition = new Vector3();
	private Vector3 returnRotation = new Vector3(53f, 180f, 0f);
	private Vector3 vaultPosition = new Vector3(56f, 61f, -5.5f);
	private Vector3 vaultRotation = new Vector3(31.2f, 199f, 5f);
	private Vector3 mainCameraStartPos = new Vector3(10f, 150f, 100f);
	private Vector3 mainCameraStartRot = new Vector3(53f, 180f, 0f);

	private bool isCloseUp = false;
	private bool isOnVault = false;
	/// <summary>
	/// Pending ResetCanMove run, cancelled when a close-up or vault move starts so an older timer
	/// cannot re-enable dragging mid-move.
	/// </summary>
	private Coroutine resetMovementCoroutine;
	
	public CameraRoomMovement(){
		cam = CameraUtil.GetCameraByName("camera_room");
		Pool.Observer.AddListener<CameraCloseUpEvent>(SetCloseUp);
		Pool.Observer.AddListener<CameraToVaultEvent>(SetOnVault);
		Pool.Observer.AddListener<Assets.Scripts.Pool.Events.Camera.CameraMoveToPointEvent>(SetOnPoint);
		Pool.Observer.AddListener<CameraResetEvent>(ResetCamera);
		Pool.Observer.AddListener<Assets.Scripts.Pool.Events.AppRestartedEvent>(HandleAppRestarted);
	}
	
	public void Update()
	{
		MouseInput();
	}
	
	public void Destroy()
	{
		Pool.Observer.RemoveListener<CameraCloseUpEvent>(SetCloseUp);
		Pool.Observer.RemoveListener<CameraToVaultEvent>(SetOnVault);
		Pool.Observer.RemoveListener<Assets.Scripts.Pool.Events.Camera.CameraMoveToPointEvent>(SetOnPoint);
		Pool.Observer.RemoveListener<CameraResetEvent>(ResetCamera);
		Pool.Observer.RemoveListener<Assets.Scripts.Pool.Events.AppRestartedEvent>(HandleAppRestarted);
	}
	
	/// <summary>
	/// Snaps the main camera to its start pose at once, without tweening or touching any flags.
	/// </summary>
	private void HandleAppRestarted(Assets.Scripts.Pool.Events.AppRestartedEvent e)
	{
		Camera.main.transform.position = mainCameraStartPos;
		Quaternion rotation = new Quaternion();
		rotation.eulerAngles = mainCameraStartRot;
		Camera.main.transform.rotation = rotation;
	}
	
	/// <summary>
	/// Pans while keeping the view direction by casting the screen-centre ray onto the Floor layer.
	/// It then steps back from the target (e.pos x and z, at the hit's height) along the reversed
	/// ray by the hit distance plus the near clip plane. For example, a hit distance of 100 and a
	/// near plane of 0.3 put the camera 100.3 units from the target. If the ray misses the floor,
	/// nothing moves.
	/// </summary>
	private void SetOnPoint(Assets.Scripts.Pool.Events.Camera.CameraMoveToPointEvent e)
	{
		Ray ray = UnityEngine.Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2));
		RaycastHit hitInfo;
		if(Physics.Raycast(ray, out hitInfo, 1000f, 1 << LayerMask.NameToLayer("Floor")))
		{
			float cameraDistance = hitInfo.distance + UnityEngine.Camera.main.nearClipPlane;
			Vector3 newHeading = (new Ray(new Vector3(e.pos.x, hitInfo.point.y, e.pos.z), -ray.direction)).GetPoint(cameraDistance);
				
			iTween.MoveTo(Camera.main.gameObject, newHeading, 0.7f);
		}
	}


	/// <summary>
	/// On entering, a repeat is ignored while isCloseUp is set. That flag is only set when ToCamera
	/// is null or the main camera, so other targets can re-enter.
	/// </summary>
	public void SetCloseUp(CameraCloseUpEvent e)
	{
		if(e.CloseUp)
		{
			
			Pool.UI.IsVisibleAvatarIcons = false;
			if(isCloseUp)
			{
				return;
			}
			if(e.ToCamera == null || e.ToCamera == Camera.main)
			{
				isCloseUp = true;
			}
			isOnVault=false;
			canMove = false;
			if(resetMovementCoroutine != null)
			{
				CoroutineRunner.Instance.CancelCoroutine(resetMovementCoroutine);
				resetMovementCoroutine = null;
			}
			returnPosition = Camera.main.GetComponent<CameraAnimation>().GetMenuCameraPosition();
			iTween.Stop(Camera.main.gameObject);
			iTween.RotateTo(Camera.main.gameObject, closeUpRotation, 1f);

			iTween.MoveTo(Camera.main.gameObject, closeUpPosition, 1f);
		}
		else
		{
			// Leaving goes to ToCamera's pose when one is given, else to returnPosition and
			// returnRotation, passing e.TargetPosition to the completion callback.
			Pool.UI.IsVisibleAvatarIcons = true;
			if(!isCloseUp)
			{
				return;
			}
			if(e.ToCamera == null || e.ToCamera == Camera.main)
			{
				isCloseUp = false;
			}
			iTween.Stop(Camera.main.gameObject);
			
			if(e.ToCamera)
			{
				iTween.RotateTo(Camera.main.gameObject, e.ToCamera.transform.rotation.eulerAngles, 1f);
				// The move is named as the callback target, so HandleCamAnimComplete can chain a
				// move to e.TargetPosition once the camera arrives.
				iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", e.ToCamera.transform.position, 
																  "oncomplete", "HandleCamAnimComplete",
																  "oncompletetarget", Camera.main.gameObject,
																  "oncompleteparams", e.TargetPosition));
			
			}
			else
			{
				iTween.RotateTo(Camera.main.gameObject, returnRotation, 1f);
				iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", returnPosition, 
																  "oncomplete", "HandleCamAnimComplete",
																  "oncompletetarget", Camera.main.gameObject,
																  "oncompleteparams", e.TargetPosition));

			}
			// Dragging is re-enabled by the timer only if isCloseUp was cleared above; a ToCamera
			// other than the main camera leaves it off.
			canMove = false;
			if(!isCloseUp)
			{
				resetMovementCoroutine = CoroutineRunner.Instance.RunCoroutine(ResetCanMove());
			}
		}
	}
	
	/// <summary>
	/// Tweens e.MainCamera but reads the return spot from Camera.main. With no time given, MoveTo
	/// uses iTween's default duration, and no flags change.
	/// </summary>
	public void ResetCamera(CameraResetEvent e)
	{
		returnPosition = Camera.main.GetComponent<CameraAnimation>().GetMenuCameraPosition();
		iTween.RotateTo(e.MainCamera.gameObject, returnRotation, 1f);
		iTween.MoveTo(e.MainCamera.gameObject, iTween.Hash("position", returnPosition));
	}
	
	/// <summary>
	/// Mirrors SetCloseUp for the vault view, but the flags are set unconditionally, and leaving
	/// always starts the ResetCanMove timer.
	/// </summary>
	public void SetOnVault(CameraToVaultEvent e)
	{

		if(e.toVault)
		{
			Pool.UI.IsVisibleAvatarIcons = false;
			if(isOnVault)
			{
				return;
			}
			isOnVault = true;
			isCloseUp=false;
			canMove = false;
			if(resetMovementCoroutine != null)
			{
				CoroutineRunner.Instance.CancelCoroutine(resetMovementCoroutine);
				resetMovementCoroutine = null;
			}
			returnPosition = Camera.main.GetComponent<CameraAnimation>().GetMenuCameraPosition();
			iTween.Stop(Camera.main.gameObject);
			
			iTween.RotateTo(Camera.main.gameObject, vaultRotation, 1f);
			iTween.MoveTo(Camera.main.gameObject, vaultPosition, 1f);
		}
		else
		{
			Pool.UI.IsVisibleAvatarIcons = true;
			if(!isOnVault)
			{
				return;
			}
			isOnVault = false;
			iTween.Stop(Camera.main.gameObject);

			iTween.RotateTo(Camera.main.gameObject, returnRotation, 1f);
			iTween.MoveTo(Camera.main.gameObject, returnPosition, 1f);
			canMove = false;
			resetMovementCoroutine = CoroutineRunner.Instance.RunCoroutine(ResetCanMove());
		}
	}
	
	/// <summary>
	/// Waits a little longer than the 1-second return tweens, so dragging resumes only after the
	/// camera arrives.
	/// </summary>
	IEnumerator ResetCanMove()
	{
		yield return new WaitForSeconds(1.1f);
		canMove = true;
	}

	/// <summary>
	/// Keeps the floor point under the pointer fixed. If the press hit (0,0,0) and the pointer now
	/// hits (5,0,2), the camera moves by (-5,0,-2) from startingCam. It then appends this frame's
	/// displacement, dropping the oldest entry once the window is full.
	/// </summary>
	private void UpdateMovement()
	{
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo;
		if(Physics.Raycast(ray, out hitInfo, 1000f, 1 << LayerMask.NameToLayer("Floor")))
		{
			UnityEngine.Camera.main.transform.position = startingCam - (hitInfo.point - startingPos);
			if(lastPositions.Count < numOfLastPositions)
			{
				lastPositions.Add(UnityEngine.Camera.main.transform.position - camLastPos);
			}
			else
			{
				lastPositions.Remove(lastPositions.First());
				lastPositions.Add(UnityEngine.Camera.main.transform.position - camLastPos);
			}
			camLastPos = UnityEngine.Camera.main.transform.position;
			
			// Only the reference for the next displacement is clamped; the camera position set
			// above is not.
			if(camLastPos.x > MAXX)
			{
				camLastPos.x = MAXX;
			}
			
			if(camLastPos.x < MINX)
			{
				camLastPos.x = MINX;
			}
			
			if(camLastPos.z > MAXZ)
			{
				camLastPos.z = MAXZ;
			}
			
			if(camLastPos.z < MINZ)
			{
				camLastPos.z = MINZ;
			}
		}
	}
	
	/// <summary>
	/// Does nothing during scripted moves. A press over UI is ignored, checked per finger for a new
	/// touch and for the mouse pointer otherwise. A press must hit the Floor layer to start a drag,
	/// and starting one stops any running tween.
	/// </summary>
	protected void MouseInput()
	{
		if(!canMove)
		{
			return;
		}
		if(!mouseDown)
		{
			if(Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
			{
				if(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
				{
					return;			
				}
			}
			else
			{
			if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
				return;
			}
			
			if(Input.GetMouseButtonDown(0))
			{
				Ray ray = cam.ScreenPointToRay(Input.mousePosition);
				RaycastHit hitInfo;
				
				if(Physics.Raycast(ray, out hitInfo, 1000f, 1 << LayerMask.NameToLayer("Floor")))
				{
					mouseDown = true;
					startingCam = UnityEngine.Camera.main.transform.position;
					startingPos = hitInfo.point;
					lastPositions = new List<Vector3>(numOfLastPositions);
					camLastPos = startingCam;
					iTween.Stop(UnityEngine.Camera.main.gameObject);
				}
			}
		}
		else if(Input.GetMouseButtonUp(0))
		{
			// The fling vector is the mean displacement times numOfLastPositions. For example, a
			// mean of (1,0,0.5) gives (6,0,3), whose magnitude is about 6.7, so the camera glides
			// for 0.5 s to its position plus that vector, clamped to the bounds.
			mouseDown = false;
			Vector3 throwvel = Vector3.zero;
			foreach(Vector3 lastPos in lastPositions)
			{
				throwvel += lastPos;
			}
			throwvel = (throwvel/lastPositions.Count) * numOfLastPositions;
			
			if(throwvel.magnitude > 2)
			{
				throwvel += Camera.main.transform.position;
				
				if(throwvel.x > MAXX)
				{
					throwvel.x = MAXX;
				}
				
				if(throwvel.x < MINX)
				{
					throwvel.x = MINX;
				}
				
				if(throwvel.z > MAXZ)
				{
					throwvel.z = MAXZ;
				}
				
				if(throwvel.z < MINZ)
				{
					throwvel.z = MINZ;
				}
				
				iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", throwvel, "time", 0.5f, "easetype", "easeOutCubic"));
			}
		}
		
		// Runs on the press frame too, so the window is never empty at release; on the release
		// frame mouseDown is already false.
		if(mouseDown)
		{
			UpdateMovement();
		}	
	}
	
	/// <summary>
	/// Ends a drag without a fling and leaves canMove unchanged.
	/// </summary>
	public void Reset()
	{
		mouseDown = false;
	}
}
