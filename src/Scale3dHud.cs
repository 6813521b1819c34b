/*
 * Each physics step, scales this object uniformly by the main camera's FOV times 0.19, clamped to
 * 1.8–5.5, so FOV 60 gives 5.5. It also turns the object to face the camera.
 */
using UnityEngine;

public class Scale3dHud : MonoBehaviour {
	public float dasd;

	Transform htr;
	Camera cam;
	Transform camT;
	Vector3 scaleVector;
	
	void Start() {
		htr = transform;
		
		cam = Camera.main;
		camT = cam.transform;
	}
	
	
	void FixedUpdate() {	
		float scl = Mathf.Clamp(cam.fieldOfView * 0.19f, 1.8f, 5.5f);

		scaleVector.Set(scl,scl,scl);
		htr.localScale = scaleVector;
		
		htr.rotation = Quaternion.LookRotation(-camT.forward, camT.up);
	}
}
