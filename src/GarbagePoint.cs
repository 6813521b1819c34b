/*
 * Models one garbage point with three waste amounts (unsorted, bio, paper). A Spawn coroutine
 * started in OnEnable raises them on a randomised timer, and a truck trigger lowers them through
 * GarbageTruckControl.Pickup. UpdateHUD turns each amount into a shader "_Cutoff" fill fraction
 * and raises odor in ScoreManager from how full the bars already are. Upgrade swaps the visible
 * child objects, charges money and sets upgradeLevel, which changes how Spawn, OnTriggerEnter and
 * UpdateHUD behave. At level 3 the point drains itself through EmptyMT, and UpdateMT lowers odor
 * and clouds. FixedUpdate keeps the HUD scaled to the camera and turned towards it.
 */
using UnityEngine;
using System.Collections;

public class GarbagePoint : MonoBehaviour {
	/// <summary>
	/// Divisor for every fill fraction: with the default 20, an amount of 10 gives a "_Cutoff" of
	/// 0.5.
	/// </summary>
	public int capacity = 20;
	/// <summary>
	/// Awake reads entries 0–5, and entries 3–5 must each have a child renderer that supplies a
	/// tube material.
	/// </summary>
	public UnityEngine.Renderer[] wasteHuds;
	public Color unsortedColor;
	public Color bioColor;
	public Color paperColor;
	public Color ixbelorColor;
	public Texture2D texMs;//ixbelor tex
	public bool dummy;
	/// <summary>
	/// Upgrade's branches label 0 as unsorted, 1 as recycled, 2 as Ixbelor and 3 as Telradex.
	/// </summary>
	int upgradeLevel;
	float unsorted;
	float bio;
	float paper;
	/// <summary>
	/// Holds the wasteM index (3, 4 or 5) that EmptyMT is draining, or -1 when none is; Spawn adds
	/// nothing to that stream.
	/// </summary>
	private int emptying = -1;
	/// <summary>
	/// Growth multiplier set by CheckDifficulty, for example difficulty 2 gives 1 + 2*0.45 = 1.9.
	/// </summary>
	float difficultyModifier;
	[HideInInspector]
	public float timer;
	/// <summary>
	/// One material per wasteHuds renderer: 0–2 are the bars refreshed below level 3, and 3–5 are
	/// the bars refreshed at level 3.
	/// </summary>
	Material[] wasteM;
	/// <summary>
	/// Materials of the first child of wasteHuds[3..5], animated by EmptyMT while a stream drains.
	/// </summary>
	Material[] wasteMTube = new Material[3];
	ScoreManager manager;
	Transform htr;
	Camera cam;
	Transform camT;
	Vector3 scaleVector;
	[HideInInspector]
	public bool tutorial;

	public int UpgradeLevel
	{
		get { return upgradeLevel; }
		set { upgradeLevel = value; }
	}

	public int Unsorted
	{
		// Truncates, so 12.9 units reads as 12.
		get { return (int) unsorted; }
		// Writing the amount also refreshes the bars and applies the odor checks in UpdateHUD.
		set { unsorted = value; UpdateHUD(); }
	}

	public int Paper
	{
		get {return (int) paper;}
	}
	
	public int Bio
	{
		get {return (int) bio;}
	}

	void Awake () {
		cam = Camera.main;
		camT = cam.transform;
		htr = transform.FindChild("GarbageHud");
		manager = cam.GetComponent<ScoreManager>();

		// wasteM starts null, and Array.Resize then allocates it with one slot per HUD renderer.
		System.Array.Resize(ref wasteM, wasteHuds.Length);
		for(int i = 0; i < wasteM.Length; i++){
			wasteM[i] = wasteHuds[i].material;
			// wasteMTube has three slots, so this mapping needs exactly six wasteHuds entries.
			if(i>=3){
				wasteMTube[i-3] = wasteHuds[i].transform.GetChild(0).renderer.material;
			}
		}

		wasteM[0].SetFloat("_Cutoff", unsorted/capacity);
		wasteM[0].SetColor("_Color1", unsortedColor);
		// The second colour is the first at 40% brightness with alpha 0.9, e.g. (1, 0.5, 0)
		// becomes (0.4, 0.2, 0, 0.9).
		wasteM[0].SetColor("_Color2", new Color(unsortedColor.r*0.4f,unsortedColor.g*0.4f,unsortedColor.b*0.4f,0.9f));
		wasteM[1].SetFloat("_Cutoff", bio/capacity);
		wasteM[1].SetColor("_Color1", bioColor);
		wasteM[1].SetColor("_Color2", new Color(bioColor.r*0.4f,bioColor.g*0.4f,bioColor.b*0.4f,0.9f));
		wasteM[2].SetFloat("_Cutoff", paper/capacity);
		wasteM[2].SetColor("_Color1", paperColor);
		wasteM[2].SetColor("_Color2", new Color(paperColor.r*0.4f,paperColor.g*0.4f,paperColor.b*0.4f,0.9f));
		wasteM[3].SetFloat("_Cutoff", unsorted/capacity);
		wasteM[3].SetColor("_Color1", unsortedColor);
		wasteM[3].SetColor("_Color2", new Color(unsortedColor.r*0.4f,unsortedColor.g*0.4f,unsortedColor.b*0.4f,0.9f));
		wasteM[4].SetFloat("_Cutoff", bio/capacity);
		wasteM[4].SetColor("_Color1", bioColor);
		wasteM[4].SetColor("_Color2", new Color(bioColor.r*0.4f,bioColor.g*0.4f,bioColor.b*0.4f,0.9f));
		wasteM[5].SetFloat("_Cutoff", paper/capacity);
		wasteM[5].SetColor("_Color1", paperColor);
		wasteM[5].SetColor("_Color2", new Color(paperColor.r*0.4f,paperColor.g*0.4f,paperColor.b*0.4f,0.9f));

		// -0.4 is the resting value that EmptyMT starts from and restores when it finishes.
		wasteMTube[0].SetFloat("_Cutoff", -0.4f);
		wasteMTube[0].SetColor("_Color1", unsortedColor);
		wasteMTube[1].SetFloat("_Cutoff", -0.4f);
		wasteMTube[1].SetColor("_Color1", bioColor);
		wasteMTube[2].SetFloat("_Cutoff", -0.4f);
		wasteMTube[2].SetColor("_Color1", paperColor);

		UpdateHUD();
	}

	public void CheckDifficulty () {
		// Public so the multiplier can be recalculated when ScoreManager.difficulty changes;
		// difficulty 0 leaves growth at 1.
		difficultyModifier = 1f + ScoreManager.difficulty*0.45f;
	}

	void OnEnable () {
		CheckDifficulty();
		// Every enable starts another Spawn loop.
		StartCoroutine(Spawn());
	}

	/// <summary>
	/// Resets amounts and timer; only bars 0–2 are cleared here, so bars 3–5 keep their old fill
	/// until UpdateHUD runs.
	/// </summary>
	public void Empty () {
		unsorted = 0;
		bio = 0;
		paper = 0;
		timer = 0;
		for (int i = 0; i < 3; i++)
		{
			wasteM[i].SetFloat("_Cutoff", 0);
		}
	}

	void OnTriggerEnter (Collider other) {
		// A level-3 point empties itself through EmptyMT, so trucks take nothing from it.
		if(upgradeLevel == 3){
			return;
		}

		float pickup = 0;
		// At level 2 only the "Ixbelor" truck takes unsorted waste and the plain unsorted truck
		// is ignored; at every other level below 3 it is the reverse.
		if(other.tag == "Garbage Truck Unsorted" && upgradeLevel != 2||other.tag == "Garbage Truck Ixbelor" && upgradeLevel == 2){
			// The truck's collider sits on a child, so the controller is taken from the parent;
			// Pickup returns only what fits in the truck.
			pickup = other.transform.parent.GetComponent<GarbageTruckControl>().Pickup(unsorted);
			unsorted -= pickup;
			UpdateHUD();
		}

		if(other.tag == "Garbage Truck Bio"){
			pickup = other.transform.parent.GetComponent<GarbageTruckControl>().Pickup(bio);
			bio -= pickup;
			UpdateHUD();
		}
		
		if(other.tag == "Garbage Truck Paper"){
			pickup = other.transform.parent.GetComponent<GarbageTruckControl>().Pickup(paper);
			paper -= pickup;
			UpdateHUD();
		}

		// Each tag matches at most one branch, so odor drops by 1% of that single pickup, e.g. 5
		// units lower it by 0.05; any other collider passes 0.
		manager.UpdateOdor(-pickup*0.01f);
	}

	/// <summary>
	/// Runs for the object's lifetime; while paused or while the newspaper is shown it adds nothing
	/// but keeps waiting.
	/// </summary>
	IEnumerator Spawn () {
		while(true){
			if(!PauseManager.paused && !PauseManager.newspaper){
				if(upgradeLevel == 3){
					// With capacity 20 a stream starts draining at 11 units.
					if(unsorted >= capacity-9){
						StartCoroutine(EmptyMT(3,unsorted));
					}
					if(bio >= capacity-9){
						StartCoroutine(EmptyMT(4,bio));
					}
					if(paper >= capacity-9){
						StartCoroutine(EmptyMT(5,paper));
					}
				}
				if(upgradeLevel == 2){
					manager.UpdateOdor(-0.03f);
					manager.UpdateClouds(-0.04f);
				}
				timer += 0.06f;
				// The limit is checked before adding, so an amount can pass capacity by one step:
				// 19.9 + 1.1 gives 21.
				if(upgradeLevel == 0 || upgradeLevel == 2){
					if(unsorted <= capacity){
						unsorted += 1.1f*difficultyModifier;
					}
				}
				else if(upgradeLevel == 1 || upgradeLevel == 3){
					if(ScoreManager.city == 1){
						if(unsorted <= capacity && emptying != 3){
							unsorted += 0.7f*difficultyModifier;
						}
						if(bio <= capacity && emptying != 4){
							bio += 0.6f*difficultyModifier;
						}
						if(paper <= capacity && emptying != 5){
							paper += 0.5f*difficultyModifier;
						}
					}
					else {
						if(unsorted <= capacity && emptying != 3){
							unsorted += 0.8f*difficultyModifier;
						}
						if(bio <= capacity && emptying != 4){
							bio += 0.7f*difficultyModifier;
						}
						if(paper <= capacity && emptying != 5){
							paper += 0.6f*difficultyModifier;
						}
					} 
				}
				UpdateHUD();
			}
			if(upgradeLevel == 3){
				yield return new WaitForSeconds(Random.Range(0.3f, 0.6f));
			}
			else if(ScoreManager.city == 1){
				// Example: with timer 0 the raw value spans 2.3–4.9 and is clamped to 3–4.4; once
				// timer reaches 5 the raw value is at most 2.9, so every wait is 3 seconds.
				yield return new WaitForSeconds(Mathf.Clamp(2.9f - timer*.4f + Random.Range(-0.6f, 2f), 3f, 4.4f));
			}
			else if(ScoreManager.city == 2){
				yield return new WaitForSeconds(Mathf.Clamp(1.8f - timer + Random.Range(-1.3f, 0.8f), 1.7f, 2.7f));
			}
			else if(ScoreManager.city == 3){
				yield return new WaitForSeconds(Mathf.Clamp(3.4f - timer*.6f + Random.Range(-1.2f, 1.9f), 3.2f, 4f));
			}
			else{
				yield return new WaitForSeconds(Mathf.Clamp(3f - timer + Random.Range(-1.3f, 2f), 2.5f, 5f));
			}
		}
	}

	/// <summary>
	/// The local copy of the amount drops by 1 and the tube cutoff rises by 0.03 every 0.015 s.
	/// From -0.4 it takes 47 steps to reach 0.99, so an 11-unit stream goes down to -36 before the
	/// end sets it to 0.
	/// </summary>
	IEnumerator EmptyMT (int gIndex, float garbage) {
		float tubeF = -0.4f;
		// The queue is raised to 3001 only while the tube animates and goes back to 3000 at the
		// end.
		wasteMTube[gIndex-3].renderQueue = 3001;
		// The loop's state is the cutoff stored on the material, not a local counter.
		while(wasteMTube[gIndex-3].GetFloat("_Cutoff") < 0.99){
			emptying = gIndex;
			garbage -= 1f;
			tubeF += 0.03f;
			if(gIndex == 3){ 
				unsorted = garbage;
			}
			else if(gIndex == 4){
				bio = garbage;
			}
			else if(gIndex == 5){
				paper = garbage;
			}
			wasteM[gIndex].SetFloat("_Cutoff", garbage/capacity);
			wasteMTube[gIndex-3].SetFloat("_Cutoff", tubeF);
			yield return new WaitForSeconds(0.015f);
		}
		if(gIndex == 3){ 
			unsorted = 0f;
		}
		else if(gIndex == 4){
			bio = 0f;
		}
		else if(gIndex == 5){
			paper = 0f;
		}
		wasteMTube[gIndex-3].renderQueue = 3000;
		wasteMTube[gIndex-3].SetFloat("_Cutoff", -0.4f);
		emptying = -1;
	}

	/// <summary>
	/// Started by Upgrade(3). Outside city 3 it lowers odor and clouds by more than inside it.
	/// </summary>
	IEnumerator UpdateMT () {
		while(true){
			if(!PauseManager.paused && !PauseManager.newspaper){
				if(ScoreManager.city != 3){
					manager.UpdateOdor(-0.03f);
					manager.UpdateClouds(-0.05f);
				}
				else if(ScoreManager.city == 3){
					manager.UpdateOdor(-0.015f);
					manager.UpdateClouds(-0.005f);
				}
			}
			// The raw value is at most 6 because timer is never negative, so waits fall between
			// 4.5 and 6 seconds.
			yield return new WaitForSeconds(Mathf.Clamp(4f - timer + Random.Range(-1.2f, 2f), 4.5f, 7f));
		}
	}

	/// <summary>
	/// Called on every Spawn tick and every pickup, so the odor added here builds up with each
	/// call.
	/// </summary>
	public void UpdateHUD () {
		if(upgradeLevel == 3){
			wasteM[3].SetFloat("_Cutoff", unsorted/capacity);
			wasteM[4].SetFloat("_Cutoff", bio/capacity);
			wasteM[5].SetFloat("_Cutoff", paper/capacity);
		}
		else {
			for(int i = 0; i < 3; i++){
				if(ScoreManager.city != 3){
					// The cutoff read here is the value left from the previous refresh. A bar at
					// or above 0.89 passes both tests, adding 0.048 outside city 3.
					if(wasteM[i].GetFloat("_Cutoff") > 0.58f){
						manager.UpdateOdor(0.02f);
					}
					if(wasteM[i].GetFloat("_Cutoff") >= 0.89f){
						manager.UpdateOdor(0.028f);
					}
				}
				else if(ScoreManager.city == 3){
					if(wasteM[i].GetFloat("_Cutoff") > 0.59f){
						manager.UpdateOdor(0.013f);
					}
					if(wasteM[i].GetFloat("_Cutoff") >= 0.89f){
						manager.UpdateOdor(0.02f);
					}
				}
			}
			wasteM[0].SetFloat("_Cutoff", unsorted/capacity);
			// All three bars add odor at any level below 3, but bars 1 and 2 get new values only
			// at level 1.
			if(upgradeLevel == 1){
				wasteM[1].SetFloat("_Cutoff", bio/capacity);
				wasteM[2].SetFloat("_Cutoff", paper/capacity);
			}
		}
	}

	/// <summary>
	/// A dummy point never changes, and a tutorial point upgrades for free.
	/// </summary>
	public void Upgrade (int level, bool skipCost) {
		if(dummy){
			return;
		}
		if(tutorial){
			skipCost = true;
		}

		if(level == 0){
			// Unsorted
			transform.FindChild("Recycled").gameObject.SetActive(false);
			transform.FindChild("Unsorted").gameObject.SetActive(true);
			transform.FindChild("IxbeLor").gameObject.SetActive(false);
			transform.FindChild("TelraDex").gameObject.SetActive(false);
			transform.FindChild("GarbageHud").FindChild("Unsorted").gameObject.SetActive(true);
			transform.FindChild("GarbageHud").FindChild("Bio").gameObject.SetActive(false);
			transform.FindChild("GarbageHud").FindChild("Paper").gameObject.SetActive(false);
			transform.FindChild("GarbageHud").FindChild("GarbageHudMT").gameObject.SetActive(false);
			transform.FindChild("GarbageHud").FindChild("Upgrade").gameObject.SetActive(false);
			wasteM[0].SetColor("_Color1", unsortedColor);
			wasteM[0].SetColor("_Color2", new Color(unsortedColor.r*0.4f,unsortedColor.g*0.4f,unsortedColor.b*0.4f,0.9f));
			upgradeLevel = level;
		}
		else if(level == 1){
			// Recycled
			if(!skipCost && manager.money > 1000){
				AudioManager.PlayAudio(AudioManager.UI_Upgrade);
				manager.UpdateMoney(-1000);
				manager.UpdateInvestments(100);
			}
			else if(!skipCost){
				NoMoney();
				return;
			}
			transform.FindChild("Recycled").gameObject.SetActive(true);
			transform.FindChild("Unsorted").gameObject.SetActive(false);
			transform.FindChild("IxbeLor").gameObject.SetActive(false);
			transform.FindChild("TelraDex").gameObject.SetActive(false);
			transform.FindChild("GarbageHud").FindChild("Unsorted").gameObject.SetActive(true);
			transform.FindChild("GarbageHud").FindChild("Bio").gameObject.SetActive(true);
			transform.FindChild("GarbageHud").FindChild("Paper").gameObject.SetActive(true);
			transform.FindChild("GarbageHud").FindChild("GarbageHudMT").gameObject.SetActive(false);
			transform.FindChild("GarbageHud").FindChild("Upgrade").gameObject.SetActive(false);
			wasteM[0].SetColor("_Color1", unsortedColor);
			wasteM[0].SetColor("_Color2", new Color(unsortedColor.r*0.4f,unsortedColor.g*0.4f,unsortedColor.b*0.4f,0.9f));
			upgradeLevel = level;
			if(tutorial){
				FindObjectOfType<Tutorial>().Trigger(2, 1);
				tutorial = false;
			}
		}
		else if(level == 2){
			// Ixbelor
			if(!skipCost && manager.money > 100){
				AudioManager.PlayAudio(AudioManager.UI_Upgrade);
				manager.UpdateMoney(-100);
				manager.UpdateInvestments(100);
			}
			else if(!skipCost){
				NoMoney();
				return;
			}
			transform.FindChild("Recycled").gameObject.SetActive(false);
			transform.FindChild("Unsorted").gameObject.SetActive(false);
			transform.FindChild("IxbeLor").gameObject.SetActive(true);
			transform.FindChild("TelraDex").gameObject.SetActive(false);
			transform.FindChild("GarbageHud").FindChild("Unsorted").gameObject.SetActive(true);
			transform.FindChild("GarbageHud").FindChild("Bio").gameObject.SetActive(false);
			transform.FindChild("GarbageHud").FindChild("Paper").gameObject.SetActive(false);
			transform.FindChild("GarbageHud").FindChild("GarbageHudMT").gameObject.SetActive(false);
			transform.FindChild("GarbageHud").FindChild("Upgrade").gameObject.SetActive(false);
			wasteM[0].SetColor("_Color1", ixbelorColor);
			wasteM[0].SetColor("_Color2", new Color(ixbelorColor.r*0.4f,ixbelorColor.g*0.4f,ixbelorColor.b*0.4f,0.9f));
			transform.FindChild("GarbageHud").FindChild("Unsorted").renderer.material.SetTexture("_MainTex", texMs);
			upgradeLevel = level;
			if(ScoreManager.city == 2){
				int sPointCheck = 0;
				// Counts every GarbagePoint found at level 2 against the count in the root's
				// CitySetup.
				upgradeLevel = level;
				GarbagePoint[] spPoints = FindObjectsOfType<GarbagePoint>();
				foreach(GarbagePoint i in spPoints) {
					if(i.UpgradeLevel == 2){
						sPointCheck++;
					}
				}
				// Passes only when that count equals garbagePointCount on the root's CitySetup.
				if(sPointCheck == transform.root.GetComponent<CitySetup>().garbagePointCount){
					WinM("Win IxbeLor");
				}
			}
		}
		else if(level == 3){
			// Telradex
			if(!skipCost && manager.money > 2000){
				AudioManager.PlayAudio(AudioManager.UI_Upgrade);
				manager.UpdateMoney(-2000);
				manager.UpdateInvestments(2000);
			}
			else if(!skipCost){
				NoMoney();
				return;
			}
			transform.FindChild("GarbageHud").FindChild("Unsorted").gameObject.SetActive(false);
			transform.FindChild("GarbageHud").FindChild("Bio").gameObject.SetActive(false);
			transform.FindChild("GarbageHud").FindChild("Paper").gameObject.SetActive(false);
			transform.FindChild("GarbageHud").FindChild("GarbageHudMT").gameObject.SetActive(true);
			transform.FindChild("Unsorted").gameObject.SetActive(false);
			transform.FindChild("Recycled").gameObject.SetActive(false);
			transform.FindChild("IxbeLor").gameObject.SetActive(false);
			transform.FindChild("TelraDex").gameObject.SetActive(true);
			transform.FindChild("GarbageHud").FindChild("Upgrade").gameObject.SetActive(false);
			// Unlike level 2, the win check compares against the number of GarbagePoint objects
			// found, not against CitySetup.
			int spPointCheck = 0;
			upgradeLevel = level;
			GarbagePoint[] spPoints = FindObjectsOfType<GarbagePoint>();
			foreach(GarbagePoint i in spPoints) {
				if(i.UpgradeLevel == 3){
					spPointCheck++;
				}
			}
			if(ScoreManager.city == 3){
				FindObjectOfType<CityBuilder>().upgradesAvailable--;
			}
			if(!dummy){
				StartCoroutine(UpdateMT());
			}
			if(spPointCheck == spPoints.Length && ScoreManager.city == 1){
				WinM("Win TelraDex");
			}
			else if(spPointCheck == spPoints.Length && ScoreManager.city == 3){
				WinM("Win TelraDex HV");
			}
			// Clearing the flag means later upgrades of this point cost money.
			if(tutorial){
				FindObjectOfType<Tutorial>().Trigger(3, 1);
				tutorial = false;
			}
		}
	}

	void NoMoney () {
		StartCoroutine(Camera.main.GetComponent<MainControls>().ShowAlert("Not Enough Money", 0.1f));
	}

	/// <summary>
	/// Lowers clouds by 5 and then adds 0.1, moves the camera to "Start Position Mid" at its widest
	/// field of view and shows the alert named by winStyle. WinStatus is scheduled at 0.8 s and
	/// again at 0.85 s.
	/// </summary>
	void WinM (string winStyle) {
		manager.UpdateClouds(-5f);
		CameraControl camControl = FindObjectOfType<CameraControl>();
		camControl.MoveCamera(GameObject.Find("Start Position Mid").transform.position, camControl.maxFov);
		StartCoroutine(Camera.main.GetComponent<MainControls>().ShowAlert(winStyle, 0.8f));
		Invoke("WinStatus",0.8f);
		Invoke("WinStatus",0.85f);
		manager.UpdateClouds(0.1f);
	}

	void WinStatus () {
		// Sets the people-status image to the first texture in ScoreManager.status.
		manager.peopleStatus.texture = manager.status[0];
	}

	void FixedUpdate () {
		// The HUD grows with zoom: a field of view of 20 gives 3.6, and 60 gives 10.8, which is
		// clamped to 5.5.
		float scaleFloat = Mathf.Clamp(cam.fieldOfView*0.18f, 1.75f, 5.5f);
		scaleVector.Set(scaleFloat, scaleFloat, scaleFloat);
		htr.localScale = scaleVector;
		// Points the HUD against the camera's forward direction, using the camera's up vector, so
		// its face stays turned to the viewer.
		htr.rotation = Quaternion.LookRotation(-camT.forward, camT.transform.up);
	}
}
