/*
 * Keeps the game paused while this component is enabled by setting PauseManager.paused every
 * frame, and unpauses the game when the component is disabled.
 */
using UnityEngine;

public class ForcePause : MonoBehaviour {

	void Update () {
		PauseManager.paused = true;	
	}

	void OnDisable () {
		PauseManager.paused = false;
	}
}
