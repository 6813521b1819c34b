/*
 * Raises a newly built object from below the ground to a height of 4 + offset, then makes it
 * static and removes this component after 3 seconds.
 */
using UnityEngine;

public class BuildAnim : MonoBehaviour {

	Transform tr;
	public float offset;
	
	float up;
	
	// Use this for initialization
	void Start () 
	{
		tr = transform;
		
		up = 4+offset;
		
		// With an offset of 1, the target height is 5, and the object starts 20 units lower than
		// where it was placed.
		tr.position -= new Vector3(0, up*4, 0);
		
		Invoke("Stop", 3);
	}
	
	void Update()
	{
		// Eases toward the absolute height up, not back to the starting y.
		tr.position = Vector3.Lerp(tr.position, new Vector3(tr.position.x, up, tr.position.z), 3*Time.deltaTime);
	}
	
	void Stop()
	{
		gameObject.isStatic = true;
		Destroy(this);
	}
}
