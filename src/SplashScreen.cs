/*
 * Saves the screen size, fades in, resets the first-run prefs and loads firstLevel 1.5 s after
 * Start.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour {

	public string firstLevel;
	Fade fader;
	float wait;

	void Awake () {
		PlayerPrefs.SetInt("DefaultWidth", Screen.width);
		PlayerPrefs.SetInt("DefaultHeight", Screen.height);
	}

	void Start () {
		fader = FindObjectOfType<Fade>();
		StartCoroutine(fader.FadeOut());
		// Level1 is only set when unset, so saved progress is kept while the intro and tutorial
		// flags are cleared.
		if (PlayerPrefs.GetInt("Level1") == 0) PlayerPrefs.SetInt ("Level1", 1);
		PlayerPrefs.SetInt("FirstTime", 1);
		PlayerPrefs.SetInt("SeenIntro", 0);
		PlayerPrefs.SetInt ("SeenTutorial", 0);
		Invoke ("Fade", 1.5f);
	}

	void Fade () {
		Load();
	}

	void Video () {
		Handheld.PlayFullScreenMovie("telradex_video_logo_1.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
	}

	IEnumerator WaitVideo (float duration) {
		wait = duration;
		while (wait > 0) {
			wait -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		Load();
	}

	void Loadable (){
	}

	void Update () {
		if (Input.GetMouseButtonDown(0)) 
			wait = 0;
	}

	void Load () {
		Application.LoadLevel (firstLevel);
	}
		
}
