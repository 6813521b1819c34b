/*
 * Each time this object is enabled, it waits, plays its close animation, then deactivates itself.
 */
using UnityEngine;
using System.Collections;

public class CheckpointAlert : MonoBehaviour {

	void OnEnable() {
		StartCoroutine(Disable());
	}

	IEnumerator Disable() {
		yield return new WaitForSeconds(1.2f);
		GetComponent<Animator>().Play("Alert Close");
		// Deactivating before this short delay ends would cut the close animation off.
		yield return new WaitForSeconds(0.14f);
		gameObject.SetActive(false);
	}
}
