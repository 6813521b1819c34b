/*
 * Coroutines that activate this object, play one of four named Animator states and turn the
 * Animator off after 0.7 s. The object stays active afterwards, holding whatever pose the
 * animation reached by then. They must be started as coroutines for the wait to take effect.
 */
using UnityEngine;
using System.Collections;

public class Fade : MonoBehaviour {

	private Animator anim;
	private GameObject go;

	void Awake () {
		anim = GetComponent<Animator>();
		go = gameObject;
	}
	public IEnumerator FadeOut () {
		anim.enabled = true;
		go.SetActive(true);
		anim.Play("Fade Out");
		yield return new WaitForSeconds(0.7f);
		anim.enabled = false;
	}
	public IEnumerator FadeOutHalf () {
		anim.enabled = true;
		go.SetActive(true);
		anim.Play("Fade Out Half");
		yield return new WaitForSeconds(0.7f);
		anim.enabled = false;
	}
	public IEnumerator FadeIn () {
		anim.enabled = true;
		go.SetActive(true);
		anim.Play("Fade In");
		yield return new WaitForSeconds(0.7f);
		anim.enabled = false;
	}
	public IEnumerator FadeInHalf () {
		anim.enabled = true;
		go.SetActive(true);
		anim.Play("Fade In Half");
		yield return new WaitForSeconds(0.7f);
		anim.enabled = false;
	}
}
