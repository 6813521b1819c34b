/*
 * Runs three guided tutorials as chains of steps. StartTutorial pauses play through
 * PauseManager.tutorial, moves the camera, shows an alert and spawns a TutorialArrow marker. When
 * something enters the marker, it calls Trigger with its tutorial and step numbers, and Trigger
 * performs that step and spawns the next marker until the last step hands control back. Before
 * each tutorial, garbagePoints is sorted nearest first around a target, so the steps address those
 * points by index. tutorialShown records the last tutorial finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour {

	public CityBuilder cityBuilder;

	MainControls mainControls;
	CameraControl cameraControl;
	/// <summary>
	/// StartTutorial ignores any tutorial numbered at or below this.
	/// </summary>
	[HideInInspector] public int tutorialShown = 0;
	public GameObject tutorialTrigger;
	public Transform[] tutorialTargets, triggerTargets;
	public List<Transform> garbagePoints = new List<Transform>();
	/// <summary>
	/// Markers spawned here, all destroyed by ClearTutorial.
	/// </summary>
	List<GameObject> arrows = new List<GameObject>();

	void Start () {
		mainControls = Camera.main.GetComponent<MainControls>();
		cameraControl = Camera.main.GetComponent<CameraControl>();
	}

	public void ClearTutorial () {
		for (int i = 0; i < arrows.Count; i++) {
			Destroy(arrows[i]);
			arrows[i] = null;
		}
		arrows.Clear();
		arrows.TrimExcess();
		Resources.UnloadUnusedAssets();
	}

	public void StartTutorial (int tutorial) {
		// Tutorials only advance, so repeating or going back does nothing.
		if (tutorialShown >= tutorial) return;
		ClearTutorial();
		PauseManager.tutorial = true;
		if (tutorial == 1) {
			// Sorting first makes garbagePoints[0] and [1] the points nearest tutorialTargets[0],
			// which Fill later stocks.
			CheckDistance(tutorialTargets[0]);
			cameraControl.MoveCamera(tutorialTargets[0].transform.position, 10);
			StartCoroutine(mainControls.ShowAlert("Tutorial 1", 0.8f));
			GameObject go = Instantiate(tutorialTrigger, triggerTargets[0].position, tutorialTrigger.transform.rotation) as GameObject;
			mainControls.tutorialTarget = triggerTargets[0].position;
			TutorialArrow ta = go.GetComponent<TutorialArrow>();
			arrows.Add(ta.gameObject);
			ta.tutorialScript = this;
			ta.tutorial = tutorial;
			ta.trigger = 1;
		}
		else if (tutorial == 2) {
			CheckDistance(tutorialTargets[0]);
			garbagePoints[0].GetComponent<GarbagePoint>().tutorial = true;
			StartCoroutine(mainControls.ShowAlert("Recycling Tutorial 1", 0.8f));
			cameraControl.MoveCamera(tutorialTargets[3].transform.position, 10);
			GameObject go = Instantiate(tutorialTrigger, triggerTargets[3].position, tutorialTrigger.transform.rotation) as GameObject;
			TutorialArrow ta = go.GetComponent<TutorialArrow>();
			arrows.Add(ta.gameObject);
			ta.tutorialScript = this;
			ta.tutorial = tutorial;
			ta.trigger = 1;
		}
		else if (tutorial == 3) {
			CheckDistance(tutorialTargets[4]);
			garbagePoints[0].GetComponent<GarbagePoint>().tutorial = true;
			StartCoroutine(mainControls.ShowAlert("MT Tutorial 1", 0.8f));
			cameraControl.MoveCamera(tutorialTargets[4].transform.position, 10);
			GameObject go = Instantiate(tutorialTrigger, triggerTargets[4].position, tutorialTrigger.transform.rotation) as GameObject;
			TutorialArrow ta = go.GetComponent<TutorialArrow>();
			arrows.Add(ta.gameObject);
			ta.tutorialScript = this;
			ta.tutorial = tutorial;
			ta.trigger = 1;
		}
	}

	void CheckDistance (Transform calculatePoint) {
		garbagePoints.Clear();
		for (int i = 0; i < cityBuilder.garbagePoints.Count; i++) {
			garbagePoints.Add(cityBuilder.garbagePoints[i].transform);
		}
		// Squared distances keep the same order without square roots; ties compare as 0.
		garbagePoints.Sort(delegate(Transform a, Transform b) {
			Vector3 v1 = a.position - calculatePoint.position;
			Vector3 v2 = b.position - calculatePoint.position;
			
			if (v1.sqrMagnitude > v2.sqrMagnitude)
				return 1;
			else if (v1.sqrMagnitude < v2.sqrMagnitude)
				return -1;
			return 0;
		});
	}

	public void Trigger (int tutorial, int trigger) {
		if (tutorial == 1) {
			if (trigger == 1) {
				cameraControl.MoveCamera(tutorialTargets[1].transform.position, 10);
				StartCoroutine(mainControls.ShowAlert("Tutorial 2", 0));
				// Stocks the nearest point with 10 unsorted units; step 2 stocks the second
				// nearest with 20.
				StartCoroutine(Fill(10, 0));
				GameObject go = Instantiate(tutorialTrigger, triggerTargets[1].position, tutorialTrigger.transform.rotation) as GameObject;
				TutorialArrow ta = go.GetComponent<TutorialArrow>();
				mainControls.tutorialTarget = triggerTargets[1].position;
				arrows.Add(ta.gameObject);
				ta.tutorialScript = this;
				ta.tutorial = tutorial;
				ta.trigger = 2;
				return;
			}
			else if (trigger == 2) {
				cameraControl.MoveCamera(tutorialTargets[2].transform.position, 16f);
				StartCoroutine(Fill(20, 1));
				GameObject go = Instantiate(tutorialTrigger, triggerTargets[2].position, tutorialTrigger.transform.rotation) as GameObject;
				TutorialArrow ta = go.GetComponent<TutorialArrow>();
				mainControls.tutorialTarget = triggerTargets[2].position;
				arrows.Add(ta.gameObject);
				ta.tutorialScript = this;
				ta.tutorial = tutorial;
				ta.trigger = 3;
				// The final step of this tutorial is played paused and unpauses on completion.
				PauseManager.paused = true;
				return;
			}
			else if (trigger == 3) {
				cameraControl.MoveCamera(GameObject.Find("Start Position").transform.position, cameraControl.maxFov-2);
				StartCoroutine(mainControls.ShowAlert("Start", 0.8f));
				PauseManager.tutorial = false;
				PauseManager.paused = false;
				cameraControl.Controllable = true;
				mainControls.Setup[0] = true; 
				// Persisting SeenTutorial marks the first tutorial as done across sessions.
				PlayerPrefs.SetInt("SeenTutorial", 1);
				tutorialShown = tutorial;
				return;
			}
		}
		else if (tutorial == 2) {
			if (trigger == 1) {
				ClearTutorial();
				cameraControl.MoveCamera(GameObject.Find("Start Position").transform.position, cameraControl.maxFov-2);
				PauseManager.tutorial = false;
				PauseManager.paused = false;
				cameraControl.Controllable = true;
				tutorialShown = tutorial;
				FindObjectOfType<UIControl>().activateTrucksButton.gameObject.SetActive(true);
			}
		}
		else if (tutorial == 3) {
			if (trigger == 1) {
				ClearTutorial();
				// Widens the default field of view by 8.
				cameraControl.defaultFov += 8;
				PauseManager.tutorial = false;
				PauseManager.paused = false;
				cameraControl.Controllable = true;
				tutorialShown = tutorial;
				mainControls.PlayVideo(1);
			}
		}
		// Tutorial 1 steps return early, so only tutorials 2 and 3 and unmatched steps reach this
		// unload.
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Waits 0.8 s, then adds one unit every 0.1 s, so fill 10 ends about 1.8 s after starting.
	/// </summary>
	IEnumerator Fill (int fill, int point) {
		int tmpfill = 0;
		yield return new WaitForSeconds(0.8f);
		while (tmpfill < fill) {
			garbagePoints[point].GetComponent<GarbagePoint>().Unsorted++;
			tmpfill++;
			yield return new WaitForSeconds(0.1f);
		}
	}

}
