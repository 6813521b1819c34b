/*
 * Draws two debug buttons at the right edge: one reloads the current scene and clears
 * SeenTutorial, the other wipes all saved prefs and restores first-run values.
 */
using UnityEngine;

public class Settings : MonoBehaviour {

	void OnGUI () {
		if (GUI.Button (new Rect (Screen.width-100,Screen.height*0.8f-60,100,30), "Reset Level")) {
			MainControls.Blocked = true;
			AudioManager.PlayAudio(AudioManager.UI_Click);
			Application.LoadLevel(Application.loadedLevel);
			PlayerPrefs.SetInt("SeenTutorial", 0);
		} 
		if (GUI.Button (new Rect (Screen.width-100,Screen.height*0.8f, 100,30), "Reset Save")) {
			MainControls.Blocked = true;
			AudioManager.PlayAudio(AudioManager.UI_Click);
			PlayerPrefs.DeleteAll();
			// After DeleteAll the read always returns 0, so Level1 is reset to 1.
			if (PlayerPrefs.GetInt("Level1") == 0) PlayerPrefs.SetInt ("Level1", 1);
			PlayerPrefs.SetInt("FirstTime", 1);
			PlayerPrefs.SetInt("SeenIntro", 0);
			PlayerPrefs.SetInt ("SeenTutorial", 0);
		} 
	}
}
