/*
 * Drives a paged view from drags: the view follows the finger, flings with decaying speed on
 * release and eases to the column of the current page. Pages change when the view slides 0.32 past
 * that column or after a fast sideways flick, and a 0.4 s changing window stops repeat changes.
 */
using UnityEngine;
using System.Collections;

public class SmoothScroll : MonoBehaviour 
{
	/// <summary>
	/// Per page, x is the snap column and y the upper vertical limit.
	/// </summary>
	public Vector2[] plock;
	public GameObject[] views;
	public GameObject[] arrow;
	public GameObject alert;

	/// <summary>
	/// Static, so the current page outlives this instance.
	/// </summary>
	public static int page = 1;    
	public float fStopThreshold = 0.01f;

	private bool  bTranslating;
	private bool changing;	
	public  float coef = 1;
	private Vector3  v3StartPos;
	private Vector3  v3LastPos;
	private Vector3 v3Delta;
	private float  fStartTime;
	private bool lockBreak;
	float fResistanceFactor = 0.9f;
	Transform tr;
	float scrw, scrh;
	[HideInInspector] public bool controllable = true;

	void Start ()
	{        
		tr = transform;
		StartCoroutine(CheckArrow1());
		scrw = Screen.width;
		scrh = Screen.height;
	}

	/// <summary>
	/// Polls every 0.3 s and hides arrow[0] for good once the view rises above y -2.3.
	/// </summary>
	IEnumerator CheckArrow1 () {
		while (true) {
			if (tr.position.y > -2.3f) { 
				arrow[0].SetActive(false);
				StopCoroutine("CheckArrow1");
				break;
			}
			yield return new WaitForSeconds(0.3f);
		}
	}


	void Update()
	{
		if (alert.activeSelf || !controllable) return;
		if (Input.GetMouseButtonDown(0))
		{
		    bTranslating = false;
			v3StartPos = Input.GetTouch(0).position;
			v3LastPos = v3StartPos;
			fStartTime = Time.time;                        
		}        
		if (Input.GetMouseButtonUp(0))
		{
			lockBreak = false;
			v3Delta  = Input.GetTouch(0).position;
			// Release velocity in pixels per second; horizontal speed under 800 is dropped so only
			// a fast sideways flick counts.
			v3Delta = (v3Delta - v3StartPos) / (Time.time-fStartTime);
			bTranslating = true;
			if (Mathf.Abs(v3Delta.x) < 800) v3Delta.x = 0;
		}       
      
		if (Input.GetMouseButton(0)) 
		{
			Vector3 v = Input.GetTouch(0).position;
			// Freezes x while no fling is pending, the finger has moved under 190 px since the
			// last frame and the view sits within 0.12 of the column; once broken, the lock stays
			// off until release.
			if (!lockBreak && Mathf.Abs(v3Delta.x) < 20 && Mathf.Abs(v.x-v3LastPos.x) < 190 && Mathf.Abs(tr.position.x - plock[page].x) < 0.12f && !bTranslating) {
				v.x = v3LastPos.x;
			}
			else if (!lockBreak) {
				lockBreak = true;
				v3LastPos = Input.mousePosition;
			}
            
			Vector2 v2Off =  (v-v3LastPos) * 1000;
			v2Off.x /= scrw;
			v2Off.y /= scrh;
			tr.Translate(-v2Off*coef);
			v3LastPos = v;
		}
		
		// A 1000 px/s fling moves 10·coef, then decays to 900, 810 and so on until it falls below
		// 100.
		if (bTranslating && v3Delta.magnitude > 100)
		{
			tr.position -= v3Delta*coef*0.01f;
			v3Delta = v3Delta *fResistanceFactor;
			if (v3Delta.magnitude < fStopThreshold )
				bTranslating = false;
		}
		
		if (!Input.GetMouseButton(0)) tr.position = Vector3.Lerp(tr.position, new Vector3(plock[page].x, Mathf.Clamp(tr.position.y, -2.6f, plock[page].y), tr.position.z), Time.deltaTime*16);
		
		// CHANGE PAGE
		if (tr.position.x < plock[page].x-0.32f || v3Delta.x < -800) {
			if (!changing) {
				changing = true;
				// A 0.01 decay kills any fling within one frame until ChangePage restores 0.9.
				fResistanceFactor = 0.01f;
				Invoke ("ChangePage", 0.4f);
				page ++;
				// Clamping keeps page inside plock, so pushing past an end stays on that page.
				page = Mathf.Clamp(page, 0, plock.Length-1);
				if (arrow[1]) if (page == 2) arrow[1].SetActive(false);
				if (arrow[2]) arrow[2].SetActive(false);
				CheckStatus();
			}
		}
		else if (tr.position.x > plock[page].x+0.32f || v3Delta.x > 800) {
			if (!changing) {
				changing = true;
				fResistanceFactor = 0.01f;
				Invoke ("ChangePage", 0.4f);
				page --;				
				page = Mathf.Clamp(page, 0, plock.Length-1);
				CheckStatus();
			}
		}
	}

	void CheckStatus () {
		for (int i=0; i<views.Length; i++) {
			views[i].GetComponent<NpView>().CheckStatus();
		}
	}
	
	void ChangePage () 
	{
		changing = false;
		fResistanceFactor = 0.9f;
	}
}
