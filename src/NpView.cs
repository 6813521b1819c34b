/*
 * Each NpView is one city picture on the newspaper. Its render camera draws into a screen-sized
 * RenderTexture shown on this object's shared material, and the PlayerPrefs key "Level" + level
 * decides whether the picture is locked, open or solved. Scale grows the picture to fill the paper
 * camera, fades it out and switches on the main, HUD and GUI cameras. ScaleBack reverses this and
 * copies the main camera's pose back to the render camera. Both animations use the first and
 * second timers: the later phase starts at 0.5 s and the coroutine ends at 1 s.
 */
using UnityEngine;
using System.Collections;

public class NpView : MonoBehaviour {
	public int level;
	private Camera mc;
	private Camera mh;
	private Camera mg;
	public Camera rCam;
	public Camera pCam;
	private Material matV;
	GameObject checkPoint;

	public GameObject locked;
	public GameObject solved;
	public GameObject solvedFunding;
	public Texture2D solvedTexture;

	private Vector2 touchPosition;

	private Transform tp;
	private Vector3 op;
	private Vector3 os;

	private float width;
	private float height;

	private float first;
	private float second;

	private int scaleFrames;
	private Animator hudAnim;
	private Animator truckHudAnim;

	private MainControls mainControls;

	void Awake () {
		checkPoint = GameObject.Find("checkpoint" + level);
		CheckStatus();

		RenderTexture rMat = new RenderTexture(Screen.width, Screen.height, 16);
		rCam.targetTexture = rMat;
		// sharedMaterial is used, so _Alpha and the texture change on every object that shares
		// this material.
		matV  = renderer.sharedMaterial;
		matV.SetFloat("_Alpha", 1);
		transform.root.GetComponent<NewsPaper>().ToggleNewspaper(true);
		matV.mainTexture = rMat;
		// At 1920x1080, x is multiplied by 1.778 and then the whole scale by 0.28 + 0.5625 =
		// 0.8425. That gives x about 1.498 times and y and z 0.8425 times the original.
		transform.localScale = new Vector3(transform.localScale.x * ((float)Screen.width / (float)Screen.height),transform.localScale.y, transform.localScale.z) * (0.28f + (float)Screen.height / (float)Screen.width) ;

		mc = Camera.main;
		mainControls = mc.GetComponent<MainControls>();
		mh = mc.transform.GetChild(0).camera;
		mg = GameObject.Find("GUICam").camera;
		
		tp = transform.parent;

		// Stored after the rescale, so ScaleBack returns the view to this on-paper size and place.
		op = transform.localPosition;
		os = transform.localScale;

		hudAnim = GameObject.Find("HUD").GetComponent<Animator>();
		truckHudAnim = GameObject.Find("Truck HUD").GetComponent<Animator>();

		// Discam runs only while no city is loaded. It matches the render camera's FOV to the main
		// camera, cuts the main far clip to 2 and turns off the HUD and GUI cameras.
		Invoke("Discam", 1);
	}

	/// <summary>
	/// The render camera draws only while this picture is visible.
	/// </summary>
	void OnBecameVisible() {
		rCam.enabled = true;
	}

	void OnBecameInvisible() {
		rCam.enabled = false;
	}

	void Discam() {
		if(ScoreManager.city != 0)
			return;
		
		rCam.fieldOfView = mc.fieldOfView;
		mc.farClipPlane = 2;
		mh.enabled = false;
		mg.enabled = false;
	}

	public void Scale(Transform view) {
		transform.position -= new Vector3(0,0,1);
		transform.root.GetComponent<NewsPaper>().DisableArrows();
		tp.GetComponent<SmoothScroll>().enabled = false;
		scaleFrames = 0;
		locked.SetActive(false);
		checkPoint.SetActive(false);
		solved.SetActive(false);
		if(solvedFunding)
		  solvedFunding.SetActive(false);
		// The target is the paper camera's visible area: height is twice the orthographic size and
		// width follows the screen aspect. A size of 5 at 1920x1080 gives 10 by 17.78.
		height = pCam.orthographicSize * 2f;
		width = height / Screen.height * Screen.width;
		// Reparenting to the root keeps the scroll parent from moving the view during the zoom.
		// SmScale puts it back under tp.
		view.parent = view.root;

		first = 0.5f;
		second = 1;

		StartCoroutine("SmScale", view);
		FindObjectOfType<AudioManager>().SetAmbient();
		StartCoroutine(FindObjectOfType<AudioManager>().PlayMusic(0.4f, false));
		FindObjectOfType<UIControl>().CurrentView = this;
		// The main camera takes the render camera's position, rotation and FOV, so play starts
		// from the spot the picture showed.
		mc.GetComponent<CameraControl>().DummyTransform.position = rCam.transform.parent.position;
		mc.transform.root.rotation = rCam.transform.parent.rotation;
		mc.GetComponent<CameraControl>().defaultFov = rCam.fieldOfView;
	}

	public void ScaleBack(Transform view) {
		scaleFrames = 0;
		transform.position += new Vector3(0,0,1);
		// Copying the main camera's pose back makes the picture show the last spot viewed in the
		// city.
		rCam.transform.parent.position = mc.GetComponent<CameraControl>().DummyTransform.position;
		rCam.transform.parent.rotation = mc.transform.root.rotation;
		rCam.fieldOfView = mc.fieldOfView;
		first = 0.5f;
		second = 1;
		StartCoroutine("SmbScale", view);
		StartCoroutine(FindObjectOfType<AudioManager>().PlayMusic(0.4f, true));
		mc.GetComponent<CameraControl>().AmbientOff();
	}

	IEnumerator SmbScale(Transform view) {

		while(true){
			first -= Time.deltaTime;
			second -= Time.deltaTime;
			// The alpha moves 22 * deltaTime of the way toward 1 each frame, which at 60 fps is
			// about 37%.
			matV.SetFloat("_Alpha", Mathf.Lerp(matV.GetFloat("_Alpha"), 1, Time.deltaTime * 22));
			if(first <= 0) {
				view.localScale = Vector3.Lerp(view.localScale, os, Time.deltaTime * 10f);
				view.localPosition = Vector3.Lerp(view.localPosition, op, Time.deltaTime * 10f);
				tp.GetComponent<SmoothScroll>().enabled = true;
				transform.root.GetComponent<NewsPaper>().ToggleNewspaper(true);
			}
			// At 1 s: the main far clip goes back to 2 and the status is rechecked. All view
			// alphas are reset, the game pauses and the collider accepts taps again. MainControls'
			// coroutines and this object's coroutines are then stopped.
			if(second <= 0){
				mc.farClipPlane = 2;
				Invoke("DisableHudAnim", 2);

				mh.enabled = false;
				mg.enabled = false;
				Invoke("CheckStatus", 0.2f);
				transform.root.GetComponent<NewsPaper>().EnableAllViews();
				PauseManager.paused = true;
				view.collider.enabled = true;
				mainControls.StopAllCoroutines(); 
				StopAllCoroutines(); 
				break;
			}
			yield return new WaitForEndOfFrame();
		}
	}
	

	IEnumerator SmScale(Transform view) {
		while(true){	
			first -= Time.deltaTime;
			second -= Time.deltaTime;
			// Each frame closes 8 * deltaTime of the remaining gap toward full size and the
			// centre, about 13% at 60 fps.
			view.localScale = Vector3.Lerp(view.localScale, new Vector3(width, height, view.localScale.z), Time.deltaTime * 8);
			view.position = Vector3.Lerp(view.position, new Vector3(0, 0, view.position.z), Time.deltaTime * 8);
			// From 0.5 s the picture fades, the paper hides and the main camera's far clip opens
			// to 800.
			if(first <= 0) {
				matV.SetFloat("_Alpha", Mathf.Lerp(matV.GetFloat("_Alpha"), 0, Time.deltaTime * 22));
				transform.root.GetComponent<NewsPaper>().ToggleNewspaper(false);
				mc.farClipPlane = 800;

				mh.enabled = true;
				mg.enabled = true;
			}
			scaleFrames++;
			if(second <= 0) {
				Invoke("DisableHudAnim", 2);
				// Deactivates the whole newspaper root this view belongs to, then unpauses and
				// reparents the view.
				view.root.gameObject.SetActive(false);
				PauseManager.paused = false;
				view.parent = tp;
				
				StopAllCoroutines();
				break;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	void DisableHudAnim() {
		hudAnim.enabled = false;
		truckHudAnim.enabled = false;
	}

	void OnEnable() {
		// Refreshes the lock state 1 s after the view is enabled again.
		Invoke("CheckStatus", 1);
	}

	/// <summary>
	/// A saved value of 0 locks the view and 1 opens it. For levels other than 2 and 3, a value of
	/// 2 opens it, marks it solved and swaps the texture on the child Paper{level}/Paper{level}.
	/// </summary>
	public void CheckStatus() {
		checkPoint.SetActive(true);

		if(PlayerPrefs.GetInt("Level" + level) == 0) {
			collider.enabled = false;
			locked.SetActive(true);
			solved.SetActive(false);
		}
		if(PlayerPrefs.GetInt("Level" + level) == 1) {
			collider.enabled = true;
			locked.SetActive(false);
			solved.SetActive(false);
		}
		if(level == 2 || level == 3) {
			collider.enabled = false;
			locked.SetActive(true);
			solved.SetActive(false);
			solvedFunding.SetActive(false);
		} else if(PlayerPrefs.GetInt("Level" + level) == 2) {
			collider.enabled = true;
			locked.SetActive(false);
			if(solvedTexture)
				transform.parent.FindChild("Paper" + level).FindChild("Paper" + level).renderer.material.mainTexture = solvedTexture;
			if(solved.activeSelf)
				return;
			solved.SetActive(true);
		}
	}
}
