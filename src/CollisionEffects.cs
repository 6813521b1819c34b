/*
 * Plays a random clip from clips on this object's AudioSource when a trigger is entered. It always
 * plays for tags containing Garbage Truck, and half the time for CityCar.
 */
using UnityEngine;

public class CollisionEffects : MonoBehaviour {

	public AudioClip[] clips;
	private AudioSource asrc;

	void Awake () {
		asrc = audio;
	}

	void OnTriggerEnter (Collider col) {

		if (col.tag=="CityCar") {
			if (Random.Range(0,100)<50) {
				PlaySound();
			}
		} else 
		if (col.tag.Contains("Garbage Truck")) {
			PlaySound();
		}
	}

	void PlaySound () {
		asrc.clip = clips[Random.Range(0,clips.Length)];
		asrc.Play();
	}
}
