/*
 * Holds the global pause for as long as the object is active, blocks UI input when it appears, and
 * unpauses when it is hidden.
 */
using UnityEngine;

public class AlertPause : MonoBehaviour {
	
	UIControl uc;
	
	void Awake()
	{
		uc = FindObjectOfType<UIControl>();
	}
	
	void Update()
	{
		// Reasserts the pause every frame so that other code cannot clear it while the alert is
		// shown.
		PauseManager.paused = true;
	}
	
	void OnEnable()
	{
		PauseManager.paused = true;
		uc.Block();
	}
	
	void OnDisable()
	{
		PauseManager.paused = false;
	}
}
