using UnityEngine;
using System.Collections;

/// <summary>
/// The HUD: alerts, truck buttons and the screen buttons. A tap is a release of the first touch on
/// a GUITexture that is shown.
/// </summary>
public class UIControl : MonoBehaviour {
	public GUITexture alert;
	public GUITexture alertRed;
	public GUITexture[] truckButtons;
	public GUITexture activateTrucksButton;
	// Beginner, Advanced and Expert, shown with the "Select Difficulty" alert.
	public GUITexture[] difficultyButtons;
	public GUITexture flipButton;
	public GUITexture musicButton;
	public GUITexture pauseButton;
	public GameObject mtfSolved;
	public GameObject telradexFunding;

	NpView currentView;
	public NpView CurrentView
	{
		get { return currentView; }
		set { currentView = value; }
	}

	string[] difficultyAlerts = { "Difficulty Beginner", "Difficulty Advanced", "Difficulty Expert" };
	MainControls mainControls;
	CameraControl cameraControl;
	// Kept while every city is active, since GameObject.Find misses the ones switched off.
	CitySetup[] cities;
	Vector3 tapPosition;

	void Start () {
		mainControls = FindObjectOfType<MainControls>();
		cameraControl = FindObjectOfType<CameraControl>();
		cities = FindObjectsOfType<CitySetup>();
	}

	/// <summary>
	/// The city ignores the next tap; MainControls clears the block itself after 0.5 s.
	/// </summary>
	public void Block () {
		MainControls.Blocked = true;
	}

	public void ToggleTruck (int truck) {
		MainControls.SelectedTruck = truck;
		for (int i = 0; i < truckButtons.Length; i++) {
			truckButtons[i].GetComponent<TruckButton>().Toggle(i == truck);
		}
		AudioManager.PlayAudio(AudioManager.UI_Truck_Select);
	}

	/// <summary>
	/// Hides the alert without answering it.
	/// </summary>
	public void DisableAlert () {
		alert.gameObject.SetActive(false);
	}

	public IEnumerator DisableAlert (GameObject panel) {
		panel.GetComponent<Animator>().Play("Alert Close");
		yield return new WaitForSeconds(0.14f);
		panel.SetActive(false);
	}

	public void openNewsPaper (float delay) {
		StartCoroutine(BackToPaper(delay));
	}

	IEnumerator BackToPaper (float delay) {
		yield return new WaitForSeconds(delay);
		// Disable(true) keeps the city's values and sets ScoreManager.city to 0.
		if (ScoreManager.city != 0)
			GameObject.Find("City" + ScoreManager.city).GetComponent<CitySetup>().Disable(true);
		for (int i = 0; i < cities.Length; i++) {
			cities[i].SetEnabled();
		}
		mainControls.newsPaper.SetActive(true);
		currentView.ScaleBack(currentView.transform);
	}

	void Update () {
		if (!Input.GetMouseButtonUp(0))
			return;
		tapPosition = Input.mousePosition;

		// The difficulty buttons lie over their alert, so they are checked first.
		for (int i = 0; i < difficultyButtons.Length; i++) {
			if (Tapped(difficultyButtons[i])) {
				alert.gameObject.SetActive(false);
				Block();
				mainControls.Alerted(difficultyAlerts[i]);
				return;
			}
		}
		if (Tapped(alert)) {
			alert.gameObject.SetActive(false);
			Block();
			mainControls.Alerted(alert.texture.name);
			return;
		}
		if (Tapped(alertRed)) {
			alertRed.gameObject.SetActive(false);
			Block();
			mainControls.Alerted(alertRed.texture.name);
			return;
		}
		for (int i = 0; i < truckButtons.Length; i++) {
			if (Tapped(truckButtons[i])) {
				Block();
				ToggleTruck(i);
				return;
			}
		}
		if (Tapped(flipButton)) {
			Block();
			StartCoroutine(cameraControl.FlipCamera());
			return;
		}
		if (Tapped(musicButton)) {
			Block();
			FindObjectOfType<AudioManager>().PauseMusic();
			return;
		}
		if (Tapped(pauseButton)) {
			Block();
			PauseManager.PauseMode = !PauseManager.PauseMode;
		}
	}

	/// <summary>
	/// Buttons the scene leaves unassigned are never tapped.
	/// </summary>
	bool Tapped (GUITexture button) {
		return button && button.enabled && button.gameObject.activeInHierarchy && button.HitTest(tapPosition);
	}
}
