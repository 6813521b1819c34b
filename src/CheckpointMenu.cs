/*
 * Shows "Checkpoint N" for the city builder's last checkpoint, or empty text when it is 0 or
 * below. The text is set on load and again each time the object is enabled.
 */
using UnityEngine;

public class CheckpointMenu : MonoBehaviour {

	
	public CityBuilder cityBuilder;
	
	TextMesh tex;
	// Use this for initialization
	void Awake () 
	{
		tex = GetComponent<TextMesh>();

		if (cityBuilder.lastCheckpoint > 0)
	      tex.text = "Checkpoint " + cityBuilder.lastCheckpoint.ToString();
		else tex.text = string.Empty;
	}
	
	void OnEnable()
	{
		if (cityBuilder.lastCheckpoint > 0)
	       tex.text = "Checkpoint " + cityBuilder.lastCheckpoint.ToString();
		else tex.text = string.Empty;
	}
}
