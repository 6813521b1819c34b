/*
 * Marker that turns to face the camera each physics step; when any collider enters, it reports its
 * tutorial and step, then destroys itself.
 */
using UnityEngine;

public class TutorialArrow : MonoBehaviour {

	[HideInInspector] public int tutorial = 0, trigger = 0;
	[HideInInspector] public Tutorial tutorialScript;
	Transform camT;
	Transform tr;

	void Start () {
		camT = Camera.main.transform;
		tr = transform;
	}

	void OnTriggerEnter (Collider other) {
		tutorialScript.Trigger(tutorial, trigger);
		Destroy(this.gameObject);
	}

	void FixedUpdate () {
		tr.rotation = Quaternion.LookRotation(-camT.forward, camT.transform.up);
	}
}
