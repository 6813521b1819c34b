/*
 * Hides its GameObject 1.6 s after each enable; re-enabling restarts the countdown.
 */
using UnityEngine;

public class TruckFull : MonoBehaviour {

	void OnEnable () {
		CancelInvoke();
		Invoke ("Dis", 1.6f);
	}

	void Dis () {
		gameObject.SetActive(false);
	}
}
