/*
 * Runs the newspaper menu. On start it fits the paper camera to the screen aspect, plays the intro
 * movie once, starts music and fades in. Each frame it turns a short tap on a collider, hit by a
 * raycast from the paper camera, into an action chosen by that collider's name: load one of three
 * cities, stream a video, open a web page, or show funding info and take a funding code. LoadLevel
 * hands control to CitySetup, CameraControl and PauseManager, and NpView.Scale animates the zoom
 * into the city. OnEnable and OnDisable keep PauseManager.newspaper matching whether the paper is
 * shown.
 */
using UnityEngine;
using System.Collections;

public class NewsPaper : MonoBehaviour {
	public GameObject[] objectsToToggle;
	public Material[] viewMats;
	private Transform arrowRoot;
	public GameObject arrowr;
	public NpView[] views;
	public Camera[] rCams;
	public Camera pCam;
	public GameObject alert;
	public GameObject alertF;
	private Vector2 touchPosition;
	private string inputCode = string.Empty;
	private Funding funding;
	private TouchScreenKeyboard kb;
private bool first = true;
	Fade fader;


	void Start() {
		funding = FindObjectOfType<Funding>();
		// The hierarchy Paper/ArrowRoot must exist under this object, because DisableArrows walks
		// its children.
		arrowRoot = transform.FindChild("Paper").FindChild("ArrowRoot");
		
		// Shrinks the size by aspect * 0.7 - 0.94. At 16:9 (aspect 1.778) that is 0.304 smaller;
		// at 4:3 (aspect 1.333) it is 0.007 larger. An aspect of about 1.343 leaves the size
		// unchanged.
		pCam.orthographicSize -= -0.94f + pCam.aspect * 0.7f;

		// GetInt returns 0 for a missing key, so the intro plays on first launch. The flag is
		// stored before the movie starts.
		if(PlayerPrefs.GetInt("SeenIntro") == 0) {
			PlayerPrefs.SetInt("SeenIntro", 1);
			Handheld.PlayFullScreenMovie("IntroComp.mp4",Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit); 
		}

		StartCoroutine(FindObjectOfType<AudioManager>().PlayMusic(0.4f, true));

		fader = FindObjectOfType<Fade>();
		StartCoroutine (fader.FadeOut());
	}


	private float wait;
	/// <summary>
	/// Counts the given seconds down by frame time, resuming at the end of each frame, then calls
	/// StopVideo.
	/// </summary>
	IEnumerator WaitVideo(float duration){
		wait = duration;
		while(wait > 0){
			wait -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		StopVideo();
	}

	void StopVideo(){
	}

	/// <summary>
	/// Hides every child of ArrowRoot. NpView.Scale calls this when a view starts to zoom.
	/// </summary>
	public void DisableArrows() {
		for(int i = 0; i < arrowRoot.childCount; i++) {
			arrowRoot.GetChild(i).gameObject.SetActive(false);
		}
	}


	public void ToggleNewspaper(bool enable) {
		for(int i = 0; i < objectsToToggle.Length; i++) {
			if(enable) {
				objectsToToggle[i].SetActive(true);
			} else {
				objectsToToggle[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Puts _Alpha back to 1 on every view material, the value SmScale fades toward 0.
	/// NpView.SmbScale calls this when the zoom back out ends.
	/// </summary>
	public void EnableAllViews() {
		for(int i = 0; i < viewMats.Length; i++) {		
			viewMats[i].SetFloat("_Alpha", 1);
		}
	}


	void Update() {
		// While either alert is showing, no taps or keyboard results are handled, including the
		// keyboard poll at the end.
		if(alert.activeSelf || alertF.activeSelf)
			return;

		if(Input.GetMouseButtonDown(0)) {
			// The press position is kept so the release can be compared with it.
			touchPosition = Input.GetTouch(0).position;
		}
		if(Input.GetMouseButtonUp(0)) {
			RaycastHit hit;
			Vector2 position = Input.GetTouch(0).position;
			// A set MainControls.blocked swallows exactly one release: the flag is cleared and the
			// tap is ignored.
			if(MainControls.blocked) {
				MainControls.blocked = false;
				return;
			}
			if(Physics.Raycast(pCam.ScreenPointToRay (Input.mousePosition),out hit, 1000)) {
				// A tap counts only if the release lies within 2% of the press on each axis. Press
				// (500,300) and release (505,303) give ratios of 1.01 and are accepted. A release
				// at (520,300) gives 1.04 and is ignored as a drag.
				if(position.x / touchPosition.x > 0.98f && position.x / touchPosition.x < 1.02f && position.y / touchPosition.y > 0.98f && position.y / touchPosition.y < 1.02f){
					AudioManager.PlayAudio (AudioManager.UI_Click);
					// Each matching branch returns, so a tap triggers at most one action.
					if(hit.collider.gameObject.name == "NpView1") {
						StartCoroutine(LoadLevel(1));
						return;
					} else if(hit.collider.gameObject.name == "NpView2") {
						StartCoroutine(LoadLevel(2));
						return;
					} else if(hit.collider.gameObject.name == "NpView3") {
						StartCoroutine(LoadLevel(3));
						return;
					} else if(hit.collider.gameObject.name == "telradex") {
						PlayVideo("http://www.waste-systems.example/game/videos/level1_video.mp4");
						return;
					} else if(hit.collider.gameObject.name == "chute system") {
						PlayVideo("http://www.waste-systems.example/game/videos/chute.mp4");
						return;
					} else if (hit.collider.gameObject.name == "commercial center") {
						PlayVideo("http://www.waste-systems.example/game/videos/level4_video_commercial_systems.mp4");
						return;
					} else if (hit.collider.gameObject.name == "hospital") {
						PlayVideo ("http://www.waste-systems.example/game/videos/level4_hospital_systems.mp4");
						return;
					} else if (hit.collider.gameObject.name == "lifecycle") {
						PlayVideo ("http://www.waste-systems.example/game/videos/level3_video_lifecycle.mp4");
						return;
					} else if (hit.collider.gameObject.name == "ixbelor") {
						PlayVideo ("http://www.waste-systems.example/game/videos/level2_video_sorting.mp4");
						return;
					} else if (hit.collider.gameObject.name == "mobile systems") {
						PlayVideo("http://www.waste-systems.example/game/videos/level4_mobile_systems.mp4");
						return;
					}
					// The MT funding buttons respond only once Level3 is nonzero and "Funded MT"
					// is still 0.
					if (PlayerPrefs.GetInt("Level3")!= 0 && PlayerPrefs.GetInt("Funded MT") == 0) {
						if(hit.collider.gameObject.name == "GetCode") {
							StartCoroutine(FindObjectOfType<MainControls>().ShowAlert("Funding Info MT", 0));
							return;
						} else if(hit.collider.gameObject.name == "ActivateCode") {
							// In portrait the code already held in funding.code is checked at
							// once. Otherwise a keyboard opens, prefilled with the last entered
							// code, and its result is handled below.
							if(Input.deviceOrientation == DeviceOrientation.Portrait)
								funding.CheckCodeMT(funding.code);
							else 
								kb = TouchScreenKeyboard.Open(inputCode, TouchScreenKeyboardType.Default, false, false, false,false, "Input Code");
							return;
						}

					}
					// The MS buttons follow the same rule, gated on Level2 and "Funded MS".
					if (PlayerPrefs.GetInt("Level2")!= 0 && PlayerPrefs.GetInt("Funded MS") == 0) {
						if(hit.collider.gameObject.name == "GetCodeMS") {
							StartCoroutine(FindObjectOfType<MainControls>().ShowAlert("Funding Info MS", 0));
							return;
						} else if(hit.collider.gameObject.name == "ActivateCodeMS") {
							if(Input.deviceOrientation == DeviceOrientation.Portrait)
								funding.CheckCodeMS(funding.codeMS);
							else 
								kb = TouchScreenKeyboard.Open(inputCode, TouchScreenKeyboardType.Default, false, false, false,false, "Input Code");
							return;
						}

					}
					if(hit.collider.gameObject.name == "zenrevo") {
						Application.OpenURL("http://www.vendor-company.example/company/");
						return;
					}
					else if(hit.collider.gameObject.name == "telradexc") {
						Application.OpenURL("http://www.waste-systems.example/automatic_solid_waste_collection_system/");
						return;
					}
					else if(hit.collider.gameObject.name == "cytavo") {
						Application.OpenURL("http://www.game-studio.example/eng/");
						return;
					}
					else if(hit.collider.gameObject.name == "ixbelorc") {
						Application.OpenURL("http://www.sorting-systems.example/rfid-based-waste-sorting/");
						return;
					}
					else if(hit.collider.gameObject.name == "halloffame") {
						Application.OpenURL("http://www.waste-systems.example/game/hall_of_fame.html");
						return;
					}
				}
			}
		}

		// The open keyboard is polled each unblocked frame and its text is uppercased. When it is
		// done, scroll page 3 sends the code to the MT check and any other page sends it to the MS
		// check. kb is then cleared so the code is checked only once.
		if(kb != null) {
			inputCode = kb.text.ToUpper();
			if(kb.done) {
				if(SmoothScroll.page == 3) {
					funding.CheckCodeMT(inputCode);
				} else {
					funding.CheckCodeMS(inputCode);
				}
				kb = null;
			}
		}

	}


	/// <summary>
	/// Waits until at least 1.4 s have passed since the scene loaded; a tap at 0.5 s waits 0.9 s
	/// more. Level values other than 1 to 3 do nothing after the wait.
	/// </summary>
	IEnumerator LoadLevel (int level) {
		if (Time.timeSinceLevelLoad < 1.4f) {
			yield return new WaitForSeconds(1.4f-Time.timeSinceLevelLoad);
		}
		if(level == 1) {
			// The chosen view's collider is turned off so it can't be tapped again during the
			// zoom. The other two cities are disabled, and MainControls.SetupCity runs 1.5 s
			// later, after the 1 s zoom.
			views[0].collider.enabled = false;
			ScoreManager.city = 1;
			GameObject.Find("City1").GetComponent<CitySetup>().Setup();
			GameObject.Find("City2").GetComponent<CitySetup>().Disable(false);
			GameObject.Find("City3").GetComponent<CitySetup>().Disable(false);
			FindObjectOfType<CameraControl>().SetBounds();
			views[0].Scale(views[0].transform);
			FindObjectOfType<MainControls>().Invoke("SetupCity",1.5f);
			FindObjectOfType<CameraControl>().Controllable = true;
			// The camera rig starts at the chosen view's render camera position.
			FindObjectOfType<CameraControl>().DummyTransform.position = rCams[0].transform.parent.position;
			PauseManager.paused = false;
			// The PauseMode setter also clears Paused and calls Pause again. Pause's lastCall
			// check makes that second call return early.
			PauseManager.PauseMode = false;
		} else if(level == 2) {
			views[1].collider.enabled = false;
			ScoreManager.city = 2;
			GameObject.Find("City2").GetComponent<CitySetup>().Setup();
			GameObject.Find("City1").GetComponent<CitySetup>().Disable(false);
			GameObject.Find("City3").GetComponent<CitySetup>().Disable(false);
			FindObjectOfType<CameraControl>().SetBounds();
			views[1].Scale(views[1].transform);
			FindObjectOfType<MainControls>().Invoke("SetupCity",1.5f);
			FindObjectOfType<CameraControl>().Controllable = true;
			FindObjectOfType<CameraControl>().DummyTransform.position = rCams[1].transform.parent.position;
			PauseManager.paused = false;
			PauseManager.PauseMode = false;

		} else if(level == 3) {
			views[2].collider.enabled = false;
			ScoreManager.city = 3;
			GameObject.Find("City3").GetComponent<CitySetup>().Setup();
			GameObject.Find("City1").GetComponent<CitySetup>().Disable(false);
			GameObject.Find("City2").GetComponent<CitySetup>().Disable(false);
			FindObjectOfType<CameraControl>().SetBounds();
			views[2].Scale(views[2].transform);
			FindObjectOfType<MainControls>().Invoke("SetupCity",1.5f);
			FindObjectOfType<CameraControl>().Controllable = true;
			FindObjectOfType<CameraControl>().DummyTransform.position = rCams[2].transform.parent.position;
			PauseManager.paused = false;
			PauseManager.PauseMode = false;
		}
	}

	/// <summary>
	/// GameObject.Find only finds active objects, so each alert is hidden only if it is currently
	/// shown. PlayerPrefs.Save writes the intro flag and progress to disk.
	/// </summary>
	void OnEnable() {
		PauseManager.newspaper = true;
		if(PlayerPrefs.GetInt("Level1") == 2 && PlayerPrefs.GetInt("Level2") == 1 && first) {
			first = false;
		}
		if(GameObject.Find("Alert"))
			GameObject.Find("Alert").SetActive(false);
		if(GameObject.Find("Alert Red"))
			GameObject.Find("Alert Red").SetActive(false);
		if(GameObject.Find("Recycling Alert(Clone)"))
			GameObject.Find("Recycling Alert(Clone)").SetActive(false);
		PlayerPrefs.Save();
	}

	void OnDisable() {
		PauseManager.newspaper = false;
	}

	/// <summary>
	/// With no network an alert is shown instead. Otherwise the URL streams full screen and any
	/// input cancels it.
	/// </summary>
	void PlayVideo(string video) {
		if(Application.internetReachability == NetworkReachability.NotReachable)
			StartCoroutine(FindObjectOfType<MainControls>().ShowAlert("No Connection", 0));
		else
			Handheld.PlayFullScreenMovie(video,Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit); 
	}



}
