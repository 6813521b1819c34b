/*
 * Runs a touch-driven city camera rig. The parent container eases toward a logic dummy that pinch,
 * twist and drag gestures move within the city limits. The child camera copies the main camera's
 * field of view. A free-camera mode detaches this camera for scripted shots. ToggleSlow damps the
 * motion during transitions. The audio listener's height follows the zoom.
 */
using UnityEngine;
using System.Collections;

public class CameraControl : MonoBehaviour {
	
	[HideInInspector]
	public Vector3 rot;
	
	Camera cam;
	public Camera[] rCams;
	public Transform listener;
	public Renderer[] streets;
	public float maxFov;
	
	public float range = 20;
	public float fovDamping = 27;
	public float defaultFov = 28;
	
	float touchDelta;
    float screenRatio = 0.75f;
	float smooth;
	float scrw;
	float scrh;
	
	Transform tr;
	Transform thisTr; //for the cam of this camera
	/// <summary>
	/// The invisible target the container follows; gestures and clamping act on it, never on the
	/// container directly.
	/// </summary>
	Transform dummyTransform;
	
	Camera cCam;		
	Vector3 pos;
	Vector3 lp;
	Vector2 delta; //for touch delta movement
	Vector2 lastPos;
	/// <summary>
	/// Center of the current city, set by SetBounds before clamping uses it.
	/// </summary>
	Vector3 cityBounds;
	Vector3 targetPos;
	Vector3 resetPos;
	
	float resetZoom;
	float slow = 1;
	
	Quaternion targetRot;
	Quaternion resetRot;
	
	Transform resetParent;
	
	Bounds cityLimit;
	
	/// <summary>
	/// Extra pan room on the landfill side, in world x, added to range.
	/// </summary>
	float landFillOffsetL;
	float landFillOffsetR;
	
	GameObject guiCam;
	
	/// <summary>
	/// While true, the dummy is not moved by drag input or clamped.
	/// </summary>
	bool forceMoving;
	
		public Transform DummyTransform
	{
	get{return dummyTransform;}
	}
	
	bool controllable;
	
	public bool Controllable
	{
		get { return controllable; }
	    set { controllable = value;}
	}
	
	public float ScreenRatio
	{
		get {return screenRatio; }
        set { screenRatio = value;}
	}
	
	public void AmbientOff()
	{
	   // Raises the listener 2000 units, far above the scene, to silence positional ambient sound.
	   lp.y = 2000;
	   listener.position = lp;
	}
	
	public void SetBounds()
	{
		cityBounds = GameObject.Find("CityCenter" + ScoreManager.city.ToString()).transform.position;
		
		// Uses city - 1 because the streets array is indexed from 0 and cities from 1.
		cityLimit = streets[ScoreManager.city-1].bounds;
		
		landFillOffsetL = -1;
		landFillOffsetR = 1;
		
		if (ScoreManager.city > 0)
		{		
			float landFillX = GameObject.Find("City"+ScoreManager.city.ToString()).transform.FindChild("Objects").FindChild("Landfill").position.x;
			
			// The landfill side gets 150 extra units of pan room; the other side keeps 1.
			if (landFillX > cityBounds.x)
			   landFillOffsetR = 150;
			else
			   landFillOffsetL = -150;
		}
		
		// Bounds.Expand grows the total size by 40, so each side moves out by 20.
		cityLimit.Expand(40);
	}
	
	// Use this for initialization
	void Awake () 
	{
		controllable = false;
		guiCam = GameObject.Find("GUICam");
	}
	
	void Start()
	{
		AmbientOff();
		
		thisTr = transform;
		tr = thisTr.parent;
		cCam = thisTr.GetChild(0).camera;

		// Creates the dummy at the container's pose so the first frames do not jump.
		dummyTransform = new GameObject().transform;
		dummyTransform.position = tr.position;
		dummyTransform.rotation = tr.rotation;
		
		rot = dummyTransform.eulerAngles;
		cam = camera;
		
		///////////////////////////////////DEFAULT RESOLUTION///////////////////
		screenRatio = (float)Screen.height/(float)Screen.width;
		
		scrw = Screen.width;
		scrh = Screen.height;

		if (PlayerPrefs.HasKey("DefaultWidth")) 
		{
			// Stored default resolution, when present, replaces the live screen size for
			// normalising drag distances.
			scrw = PlayerPrefs.GetInt("DefaultWidth");
			scrh = PlayerPrefs.GetInt("DefaultHeight");
		}
		///////////////////////////////////DEFAULT RESOLUTION///////////////////
	}
	
	[HideInInspector]
	public bool freeCamera;

    bool to;

	void Update()
	{
		// Keeps zoom between 6 and maxFov before easing the camera toward it.
		defaultFov = Mathf.Clamp(defaultFov, 6, maxFov);
		
		if (cam.fieldOfView != defaultFov)
		{
			cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, defaultFov, Time.deltaTime * fovDamping);
			cCam.fieldOfView = cam.fieldOfView;
		}
		
		///////////////////////////camera movement on touch control//////////////////////
		if (PauseManager.paused && !PauseManager.PauseMode)
			controllable = false;
		else controllable = true;

		if (PauseManager.tutorial)
			controllable = false;
		
		DetectTouchMovement.Calculate();
		
		
		float tUpdated = 0;
		
		 
		if (controllable && Mathf.Abs(DetectTouchMovement.pinchDistanceDelta) > 0.2f )
		    tUpdated = DetectTouchMovement.pinchDistanceDelta;
		
		///////////////////
    
		if (controllable && Mathf.Abs(DetectTouchMovement.turnAngleDelta) > 0.2f ) 
		{
		    rot = dummyTransform.eulerAngles;
			rot.y += DetectTouchMovement.turnAngleDelta * 0.1f / Time.deltaTime;
		}
		
		
		
		// Pinch zoom scales with the current view; a pinch of 10 at fov 28 lowers it by 1.12 to
		// 26.88.
		defaultFov -= tUpdated*defaultFov*0.004f;
		
		if (controllable && Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved) //move
		{
			    // Scales the finger movement by the frame time over the touch's own delta time,
			    // clamped to 0.002–0.5 s, then normalises it by screen size.
			    delta = Input.GetTouch(0).deltaPosition  * (Time.deltaTime/Mathf.Clamp(Input.GetTouch(0).deltaTime, 0.002f, 0.5f));
				delta.x /= scrw;
				delta.y /= scrh;
					
				// Pan distance grows with field of view; a drag of a tenth of the screen width at
				// fov 28 gives x = -25.2.
				pos.x = -delta.x * defaultFov * 9;
				pos.z = -delta.y * defaultFov * 8;
					
				smooth = 20;
		}
		else 
		{
			// With no drag, the pan velocity decays toward zero so the motion glides to a stop.
			pos =  Vector3.Lerp(pos, Vector3.zero, 11 * Time.deltaTime);
			smooth = 20;
		}
		
		smooth *= slow;
		
		///////////////////copy real (camera container) to dummy(logic position)
		tr.rotation = dummyTransform.rotation;
		/////////////////////////////////////////////////flip camera horizontal
		if (flipping)
		{
			thisTr.localRotation = Quaternion.Lerp(thisTr.localRotation, flipRot, 5*Time.deltaTime);
			thisTr.localPosition = Vector3.Lerp(thisTr.localPosition, flipPos, 5*Time.deltaTime);
		}
		
		// In the top-down flipped view, forward and back panning is reduced to 60%.
		if (flip)
			pos.z *= 0.6f;
		////////////////////////// modify dummy's position
		
		if (!forceMoving)
		{
			dummyTransform.Translate(pos, Space.World);
			
			// X limits come from range plus the landfill offset, clamped into the expanded street
			// bounds. For example, a center of 100, range 20 and offset -150 gives -70, raised to
			// cityLimit.min.x if that is larger.
			float cbx = Mathf.Clamp(landFillOffsetL - range + cityBounds.x, cityLimit.min.x, cityBounds.x);
			float cbrx = Mathf.Clamp(landFillOffsetR + range  + cityBounds.x, cityBounds.x, cityLimit.max.x);
			
			float cbz = Mathf.Clamp(-range + cityBounds.z, cityLimit.min.z, cityBounds.z);
			float cbrz = Mathf.Clamp(range + cityBounds.z, cityBounds.z, cityLimit.max.z);
			
			dummyTransform.position = new Vector3(Mathf.Clamp(dummyTransform.position.x, cbx, cbrx),dummyTransform.position.y,Mathf.Clamp(dummyTransform.position.z, cbz, cbrz));
		}
		
		//camera lerping towards dummy
		tr.position =  Vector3.Lerp(tr.position, dummyTransform.position, smooth * Time.deltaTime);
		
		// LerpAngle clamps t to 1, which re-expresses rot.y as the nearest equivalent angle to the
		// container's yaw. For example, 10 with a container at 350 becomes 370, so the Vector3
		// lerp below turns the short way.
		rot.y = Mathf.LerpAngle(tr.eulerAngles.y, rot.y, 15f);
		
		//that's how dummy's transform is being projected forward
		dummyTransform.eulerAngles = Vector3.Lerp(dummyTransform.eulerAngles, rot, Time.deltaTime * 9);
		
		// When to is true, the camera, detached by MoveCameraWithRot, eases in world space.
		// Otherwise, after a reset, it eases back in local space to the saved pose.
		if (freeCamera)
		{
           if (to)
           {
			    thisTr.position =  Vector3.Lerp(thisTr.position, targetPos, smooth * Time.deltaTime);
			    thisTr.rotation = Quaternion.Lerp(thisTr.rotation, targetRot, smooth * 0.9f * Time.deltaTime);
           }
			
		   else
			{
				thisTr.localPosition =  Vector3.Lerp(thisTr.localPosition, targetPos, smooth * Time.deltaTime);
			    thisTr.localRotation = Quaternion.Lerp(thisTr.localRotation, targetRot, smooth * 0.9f * Time.deltaTime);		
			}
        }


		// The listener follows zoom only during normal control; at fov 28 it sits at a height of
		// 140.
		if (PauseManager.paused || ! controllable)
			return;


		lp = listener.position;
		lp.y = cam.fieldOfView*5;
		listener.position = lp;
	}
	
	[HideInInspector]
	public bool flip; //used for case flipping

	Vector3 flipPos;
	Quaternion flipRot;

	[HideInInspector]
	public bool flipping;
	
	/// <summary>
	/// Toggles between the tilted 47° view and the straight-down 90° view. It eases for one second
	/// while flipping is set, then snaps to the exact pose.
	/// </summary>
	public IEnumerator FlipCamera()
	{	
		if (flip)
		    flip = false;
		else 
		    flip = true;
		
		
		if (!flip)
		{
			flipRot = Quaternion.Euler(new Vector3(47,0,0));
			flipPos.Set(0,54, -257);
		}
		else 
		{
			flipRot = Quaternion.Euler(new Vector3(90,0,0));
            flipPos.Set(0,75, 0);
		}
		
		flipping = true;
		
		yield return new WaitForSeconds(1);
		
		flipping = false;
		
		thisTr.localRotation = flipRot;
        thisTr.localPosition = flipPos;
	}
	
	/// <summary>
	/// Starts a scripted shot. It saves the camera's parent and local pose, detaches it, sets the
	/// zoom, and pauses the game after 0.3 s. ResetControllable later uses the saved values to
	/// return.
	/// </summary>
	public void MoveCameraWithRot(Vector3 targetPosition, Quaternion targetRotation, float zoom, bool snap, bool overridePos, Vector3 posToReset, float overrideZoom)
	{
		guiCam.SetActive(false);
		
		controllable = false;
		// The far clip plane stays at 5 until FreeOff restores it to 800.
		cCam.farClipPlane = 5;
		
		resetParent = thisTr.parent;
		resetPos = thisTr.localPosition;
		resetRot = thisTr.localRotation;

		
		thisTr.parent = null;
		if (overrideZoom > 0)
		  resetZoom = overrideZoom;//overrides what to reset on default zoom. useful for garbage point action
		else
		  resetZoom = defaultFov;
		
		defaultFov = zoom;
		
		if (overridePos)
		   SnapMoveCamera(posToReset, defaultFov);
	
		StopAllCoroutines();
		StartCoroutine(ToggleSlow(true));
		
		targetPos = targetPosition;
		targetRot = targetRotation;
		
		to = true;
		
		freeCamera = true;
		
		if(snap)
		{
		    thisTr.position = targetPos;
		    thisTr.rotation = targetRot;
		}
		
		Invoke("Pause", 0.3f);
    }
	
	void Pause()
	{
		PauseManager.paused = true;
	}
	
	/// <summary>
	/// Reparents the camera and eases it back to the saved local pose. FreeOff then finalises the
	/// pose and unpauses after 1.8 s, matching ToggleSlow's duration.
	/// </summary>
	public void ResetControllable()
	{
		controllable = false;
		
		StopAllCoroutines();
		StartCoroutine(ToggleSlow(false));
		
		defaultFov = resetZoom;
		to = false;
		thisTr.parent = resetParent;
		targetPos = resetPos;
		targetRot = resetRot;
		
		Invoke("FreeOff", 1.8f);
	}
	
	void FreeOff()
	{
		guiCam.SetActive(true);
		
		thisTr.localPosition = resetPos;
		thisTr.localRotation = resetRot;
		freeCamera = false;
		
		controllable = true;
		
		PauseManager.paused = false;
		cCam.farClipPlane = 800;
	}
	
	public void MoveCamera(Vector3 targetPosition, float zoom)
	{
		dummyTransform.position = tr.position;
		
		controllable = false;
		
		StopAllCoroutines();
		StartCoroutine(ToggleSlow(false));
		
		float z = 0;
		
		// In the tilted view the dummy stops 10 units further along z than the target; in the
		// top-down view it centres on the target.
		if (!flip)
			z = targetPosition.z + 10;
		else z = targetPosition.z;
		
		dummyTransform.position = new Vector3(targetPosition.x, dummyTransform.position.y, z);
		defaultFov = zoom;
	}
	
	public void ResetRotation()
	{
		rot.y = 350;
	}

	public void SnapMoveCamera(Vector3 targetPosition, float zoom)
	{
		controllable = false;
		
		StopAllCoroutines();
		StartCoroutine(ToggleSlow(false));
		
		tr.position = new Vector3(targetPosition.x, tr.position.y, targetPosition.z + 10);
		dummyTransform.position = tr.position;
		
		camera.fieldOfView = zoom;
	}
	     
	/// <summary>
	/// For 1.8 s it lowers smoothing to 18% and suspends drag and clamping. Without freeze, it sets
	/// controllable back to true at the end.
	/// </summary>
	IEnumerator ToggleSlow(bool freeze)
	{
		forceMoving = true;
		
		slow = 0.18f;
		 
		yield return new WaitForSeconds(1.8f);
		 
		slow = 1;
		
		if (!freeze)
		   controllable = true;
		
		forceMoving = false;
	}
	
}
