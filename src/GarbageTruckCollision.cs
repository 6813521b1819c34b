using UnityEngine;

/// <summary>
/// The landfill's trigger: a garbage truck that enters it unloads.
/// </summary>
public class GarbageTruckCollision : MonoBehaviour {

	void OnTriggerEnter (Collider other) {
		if(other.tag.Contains("Garbage Truck")) {
			other.transform.parent.GetComponent<GarbageTruckControl>().Unload();
		}
	}
}
