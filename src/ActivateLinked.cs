/*
 * Mirrors this object's active state onto every linked object, turning them on and off with it.
 */
using UnityEngine;

public class ActivateLinked : MonoBehaviour {
	
	public GameObject[] linkedObjects;
	
	void OnEnable()
	{
		for(int i = 0; i < linkedObjects.Length; i++)
		    linkedObjects[i].SetActive(true);
	}
	
	void OnDisable()
	{
		for(int i = 0; i < linkedObjects.Length; i++)
		    linkedObjects[i].SetActive(false);
	}
}
