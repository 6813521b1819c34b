/*
 * Every 0.2 s hides all edge indicators, then for each tracked garbage point with more than 12
 * units of any stream that lies off screen, lights one indicator on that side: 0 left, 2 right, 1
 * top, 3 bottom. UpdateCity replaces the tracked points and restarts the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GarbageRadar : MonoBehaviour {
	public Renderer[] garbageIndicator;
	Camera cam;
	CityBuilder cityBuilder;
	List<Transform> gpTransform = new List<Transform>();
	List<GarbagePoint> gpScript = new List<GarbagePoint>();

	void Start () {
		StartCoroutine(UpdateRadar());
		// The list is still empty on the loop's first pass, so cam being set after StartCoroutine
		// is never read unset.
		cam = Camera.main;
	}

	public void UpdateCity (CityBuilder city) {
		// Stopping first keeps a single radar loop running.
		StopAllCoroutines();
		StartCoroutine(UpdateRadar());
		cityBuilder = city;
		gpTransform.Clear();
		gpScript.Clear();
		for(int i = 0; i < cityBuilder.garbagePoints.Count; i++){
			gpTransform.Add(cityBuilder.garbagePoints[i].transform);
			gpScript.Add(cityBuilder.garbagePoints[i].GetComponent<GarbagePoint>());
		}
	}

	IEnumerator UpdateRadar () {
		while(true){
			for(int i = 0; i < garbageIndicator.Length; i ++){
				if(garbageIndicator[i].enabled){
					garbageIndicator[i].enabled = false;
				}
			}
			// Markers are still updated while paused if PauseManager.PauseMode is set.
			if(!PauseManager.paused || PauseManager.PauseMode){
				for(int i = 0; i < gpTransform.Count; i++){
					Vector3 vpPos = Vector3.zero;
					// Points whose objects were destroyed test false and are skipped.
					if(gpTransform[i]){
						vpPos = cam.WorldToViewportPoint(gpTransform[i].position);
					}
					else{
						continue;
					}


					// The amounts are truncated, so 12.9 units does not count. A point lights the
					// first unlit side that it is beyond, so a point both left and above lights
					// the top marker if the left one is already on.
					if(gpScript[i].Unsorted > 12 || gpScript[i].Paper > 12 || gpScript[i].Bio > 12){
						if(!garbageIndicator[0].enabled && vpPos.x < 0){
							garbageIndicator[0].enabled = true;
						}
						else if(!garbageIndicator[2].enabled && vpPos.x > 1){
							garbageIndicator[2].enabled = true;
						}
						else if(!garbageIndicator[1].enabled && vpPos.y > 1){
							garbageIndicator[1].enabled = true;
						}
						else if(!garbageIndicator[3].enabled && vpPos.y < 0){
							garbageIndicator[3].enabled = true;
						}
					}
				}
			}
			yield return new WaitForSeconds(0.2f);
		}
	}
}
