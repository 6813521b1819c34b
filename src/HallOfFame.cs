using UnityEngine;

/// <summary>
/// Keeps each city's best score in PlayerPrefs under "Best" plus the city number.
/// </summary>
public class HallOfFame : MonoBehaviour {

	// One flag per city, indexed by city minus one, so a win is recorded once per attempt.
	bool[] recorded = new bool[3];

	public void Completed () {
		if (recorded[ScoreManager.city - 1])
			return;
		recorded[ScoreManager.city - 1] = true;

		int score = FindObjectOfType<ScoreManager>().score;
		if (score > PlayerPrefs.GetInt("Best" + ScoreManager.city))
			PlayerPrefs.SetInt("Best" + ScoreManager.city, score);
	}

	/// <summary>
	/// Called by CitySetup.Restart while ScoreManager.city is the city opened again.
	/// </summary>
	public void Reset () {
		recorded[ScoreManager.city - 1] = false;
	}
}
