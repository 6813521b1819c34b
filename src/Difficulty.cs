/*
 * When enabled, shows the first solved marker in every case. The Advanced and Expert markers show
 * only when PlayerPrefs holds 1 under Level plus ScoreManager.city plus that name.
 */
using UnityEngine;

public class Difficulty : MonoBehaviour {

	public GameObject[] solved = new GameObject[3];

	void OnEnable () {
		for (int i=0; i<solved.Length; i++) {
			solved[i].guiTexture.enabled = false;
		}
		solved[0].guiTexture.enabled = true;
		if (PlayerPrefs.GetInt ("Level"+ScoreManager.city.ToString()+"Advanced")==1) {
			solved[1].guiTexture.enabled = true;
		}
		if (PlayerPrefs.GetInt ("Level"+ScoreManager.city.ToString()+"Expert")==1) {
			solved[2].guiTexture.enabled = true;
		}
	}
	
}
