/*
 * Shifts a GUI element by how far the screen aspect ratio differs from 4:3. At 16:9 the ratio
 * differs by about 0.444, so an xcoef of 10 moves the element about 4.44 units right.
 */
using UnityEngine;

public class AlignGUI : MonoBehaviour {
	
	public float xcoef;
	public float ycoef;
	Vector3 trp;
	
	void Start()
	{
		trp = transform.position;
		
		float ra = (float)Screen.width/(float)Screen.height;
		
		transform.position = trp + new Vector3(-1.333f*xcoef + ra*xcoef, -1.333f*ycoef + ra*ycoef, 0);
	}

}
