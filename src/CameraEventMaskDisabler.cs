/*
 * Setting the event mask to 0 stops this camera from sending mouse events to any layer.
 */
using UnityEngine;

public class CameraEventMaskDisabler : MonoBehaviour {
	
	void Start () 
	{
		camera.eventMask = 0;
	}
}
