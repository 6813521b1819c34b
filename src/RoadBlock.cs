/*
 * While enabled, sets ScoreManager.roadBlocked and hides the linked road after 0.5 s. Garbage
 * trucks entering the trigger are stopped and city cars pick a new point. Disabling cancels the
 * pending hide, restores the road and clears the flag.
 */
using UnityEngine;

public class RoadBlock : MonoBehaviour {
	public 	GameObject road;

	void OnTriggerEnter (Collider other) {
		if(other.tag == "Garbage Truck Unsorted" || other.tag == "Garbage Truck Bio" || other.tag == "Garbage Truck Paper") {
			other.transform.parent.GetComponent<GarbageTruckControl>().Stop();
		} else if(other.tag == "CityCar") {
			other.transform.parent.GetComponent<AIVehicle>().ChoosePoint();
		}
	}

	void OnEnable() {
		Invoke("DisableRoad", 0.5f);
		FindObjectOfType<ScoreManager>().roadBlocked = true;
	}

	void OnDisable() {
		CancelInvoke("DisableRoad");
		road.SetActive(true);
		FindObjectOfType<ScoreManager>().roadBlocked = false;
	}

	void DisableRoad() {
		road.SetActive(false);
	}
}
