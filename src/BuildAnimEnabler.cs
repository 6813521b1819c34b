/*
 * Starts the vertex build animation on this object, enabling its component first so that Update
 * runs.
 */
using UnityEngine;

public class BuildAnimEnabler : MonoBehaviour {
	
	BuildAnimVertex bav;
	
	void Awake () 
	{
		bav = GetComponent<BuildAnimVertex>();
	}
	
	public void Build ()
	{
		bav.enabled = true;
		bav.Build();
	}
}
