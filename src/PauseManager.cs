/*
 * Holds global pause flags. The paused and PauseMode setters forward to the single instance
 * registered in Start, so a PauseManager must have started before either setter is used. Pause
 * halts every particle system only when newspaper and funding are both false, and stops every
 * CityCar nav agent only when newspaper is false; otherwise both resume. lastCall skips calls that
 * repeat the previous value.
 */
using UnityEngine;

public class PauseManager : MonoBehaviour {
	public static bool newspaper = true;
	public static bool funding;
	public static bool video;
	static bool Paused;
	static bool pauseMode;
	static bool Tutorial;
	static PauseManager ps;

	bool lastCall;

	void Start() {
		ps = this;
	}

	public static bool paused {
		get {
			return Paused;
		}
		set {
			Paused = value;
			ps.Pause(value);
		}
	}

	public static bool tutorial {
		get {
			return Tutorial;
		}
		set{
			Tutorial = value;

		}
	}

	public static bool PauseMode {
		get {
			return pauseMode;
		}
		set {
			pauseMode = value;
			Paused = value;
			ps.Pause(value);
		}
	}

	void Pause(bool pause) {
		if(lastCall == pause)
			return;

		ParticleSystem[] particles= FindObjectsOfType<ParticleSystem>();
		for(int i = 0; i < particles.Length; i++) {
			if(pause && !newspaper && !funding) {
				particles[i].Pause();
			} else
				particles[i].Play();
		}
		particles = null;
		GameObject[] cars = GameObject.FindGameObjectsWithTag("CityCar");
		for(int i = 0 ; i < cars.Length; i++) {
			NavMeshAgent ag = cars[i].GetComponent<NavMeshAgent>();
			if(pause &&!newspaper) {
				if(ag.enabled)
					ag.Stop();
			} else if(ag.enabled) {
				ag.Resume();
			}
		}
		cars = null;
		lastCall = pause;
	}
}
