/*
 * Drives a day-cycle animation and ties the lighting to it. Start freezes the Animator at
 * startTime until StartDay resumes it from there. Each FixedUpdate sets the ambient light from 80%
 * of its starting value plus a tenth of the light colour, and tints the cloud materials by the sun
 * colour.
 */
using UnityEngine;

public class DayControl : MonoBehaviour {

	public Material[] clouds;
	public Color cloudTint;

	private Animator anim;
	private Light sun;
	private Color ambientStart;
	public float startTime = 0.5f;
	public float speed = 1;

	void Start () {
		sun = light;
		anim = GetComponent<Animator>();
		anim.enabled = true;
		anim.Play(0,0,startTime);
		anim.enabled = false;
		ambientStart = RenderSettings.ambientLight*0.8f;
	}

	public void StartDay () {
		anim.enabled = true;
		anim.Play(0,0,startTime);
	}

	void FixedUpdate () {
		anim.speed = speed;
		RenderSettings.ambientLight = ambientStart + light.color * 0.1f;
		for (int i=0; i<clouds.Length; i++) {
			clouds[i].SetColor("_TintColor",sun.color*cloudTint);
		}
	}
}
