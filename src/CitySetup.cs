/*
 * Keeps one city's economy (emissions, odor, money, loan, score, investments) and swaps it in and
 * out of the shared ScoreManager as the city is entered and left. Setup pushes the stored values
 * into ScoreManager, hands this city's trucks to MainControls, starts the CityBuilder and
 * schedules CheckUpgrades and the music pause. Disable does the reverse, copying ScoreManager's
 * values back only when this city is the current one. Restart destroys the city's scene objects by
 * tag and root name, restores the starting values and runs Setup again 0.1 s later. Start must run
 * before Setup or Restart, since it caches ScoreManager and the starting population and money.
 */
using UnityEngine;

public class CitySetup : MonoBehaviour {

	public int cityNumber;
	public CityBuilder cityBuilder;
	public GarbageTruckControl[] trucks;
	/// <summary>
	/// Switched on by Setup and off by Disable; null entries are skipped both times.
	/// </summary>
	public GameObject[] toDisable;

	/// <summary>
	/// Per-city copies of the ScoreManager values. Setup writes them into ScoreManager and Disable
	/// reads them back.
	/// </summary>
	public float emissions = 0;
	public float odor = 0;
	public int money = 5000;
	public int loan = 0;
	public int score = 0;
	public int investments = 0;
	public int garbagePointCount; // amount of garbage points to level up the city

	private GarbagePoint[] gps;
	/// <summary>
	/// When set, the next Setup call restarts the city instead of resuming it.
	/// </summary>
	[HideInInspector]public bool finished;
	private ScoreManager scoreManager;
	/// <summary>
	/// Money captured at Start. Restart returns to it, and CheckLoan adds its funded amounts on top
	/// of it.
	/// </summary>
	private int moneyStart;
	/// <summary>
	/// CityBuilder population captured at Start so that Restart can put it back.
	/// </summary>
	private int population;
	/// <summary>
	/// Truck HUD transform, found in CheckUpgrades. Its named children are toggled to match the
	/// trucks.
	/// </summary>
	private Transform ttr;

	void Start () 
	{
		// Cached once here; Setup, Disable and Restart all use this reference.
		scoreManager = FindObjectOfType(typeof(ScoreManager)) as ScoreManager;
		scoreManager.FindClouds();

		population = (int)cityBuilder.population;
		moneyStart = money;
	}

	public void SetEnabled () {
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Runs through Invoke from Disable. The city is deactivated only if no object named NewsPaper
	/// exists at that moment; otherwise it stays active.
	/// </summary>
	void SetDisabled () {
		if (!GameObject.Find("NewsPaper")) {
			gameObject.SetActive(false);
		}
	}

	public void Setup () {
		for (int o=0; o<toDisable.Length; o++) {
			if (toDisable[o]) {
				toDisable[o].SetActive(true);
			}
		}

		// A finished city is restarted now and again 1.5 s later. Restart schedules Setup itself,
		// and that call runs with finished already cleared.
		if (finished) {
			Restart();
			Invoke ("Restart", 1.5f);
			return;
		}

		// Truck 0 becomes the selected truck and its UI button is toggled on.
		MainControls.SelectedTruck = 0;
		FindObjectOfType<UIControl>().truckButtons[0].GetComponent<TruckButton>().Toggle(true);

		scoreManager.emissions = emissions;
		scoreManager.odor = odor;
		MainControls mc = FindObjectOfType(typeof(MainControls)) as MainControls;
		// CheckLoan runs only while MainControls has not marked this city as set up, at index
		// cityNumber-1 (city 2 reads Setup[1]). A returning city therefore keeps the money and
		// loan that Disable saved.
		if (!mc.Setup[cityNumber-1]) {
			CheckLoan();
		}
		scoreManager.money = money;
		scoreManager.investments = investments;
		scoreManager.score = score;
		scoreManager.loan = loan;
		scoreManager.FindClouds();
		scoreManager.UpdateMoney(0);

		// Turn the loan indicator on if there is a loan
		if (cityNumber!=1) {
			if (loan==0) {
				scoreManager.ToggleLoan(false,true);
			} else {
				scoreManager.ToggleLoan(true,true);
			}
		}

		for (int i=0; i<toDisable.Length; i++) {
			if (toDisable[i]) {
				toDisable[i].SetActive(true);
			}
		}
		// Trucks are copied into MainControls.garbageTrucks at matching indices. A null slot
		// leaves the existing entry in place.
		for (int i=0; i<trucks.Length; i++) {
			if (trucks[i]) {
				mc.garbageTrucks[i] = trucks[i];
			}
		}

		cityBuilder.FirstTick();
		cityBuilder.CheckCam();

		// Alerts that CityBuilder kept while the city was away are shown again.
		if (cityBuilder.ongoingAlerts.Count>0) {
			for (int i=0; i<cityBuilder.ongoingAlerts.Count; i++) {
				if (cityBuilder.ongoingAlerts[i]!=null) {
					cityBuilder.ongoingAlerts[i].SetActive(true);
				}
			}
		}

		// If an alert is visible after the loop above, the game is paused.
		if (GameObject.Find("Alert") || GameObject.Find("Alert Red")) {
			PauseManager.paused = true;
		}

		FindObjectOfType<UIControl>().ToggleTruck(0);

		// Runs 1.2 s later, after the checkpoint load below has already finished in this call.
		Invoke ("CheckUpgrades", 1.2f);

		// Load checkpoint
		if (cityBuilder.lastCheckpoint!=0) {
			cityBuilder.LoadChekPoint(cityBuilder.lastCheckpoint);
		}

		// One second later, music that is still playing is paused.
		Invoke ("EnsureMusicPause", 1f);
	}

	void EnsureMusicPause () {
		if (AudioManager.audioMusic.isPlaying) {
			AudioManager.audioMusic.Pause();
		}
	}

	/// <summary>
	/// Finds the lowest and highest garbage point upgrade level, then turns truck objects and Truck
	/// HUD children on or off to match. lowest starts at 3 so any point below 3 lowers it. Cities 1
	/// to 3 seed both bounds with their start level, which stays in effect when no point goes
	/// beyond it. Example: city 2 with levels 1 and 2 gives lowest 1 and highest 2, so the
	/// lowest==1 block turns trucks 0 to 2 on and the highest==2 block then turns truck 3 on.
	/// </summary>
	void CheckUpgrades () {
		int lowest = 3;
		int highest = 0;

		// Set the starting levels per city
		if (cityNumber==1) {
			lowest = 0;
			highest = 0;
		}
		if (cityNumber==2) {
			lowest = 1;
			highest = 1;
		}
		if (cityNumber==3) {
			lowest = 1;
			highest = 1;
		}

		// Calculate the highest and lowest amount of upgrades
		for (int i=0; i<cityBuilder.garbagePoints.Count; i++) {
			int level = cityBuilder.garbagePoints[i].GetComponent<GarbagePoint>().UpgradeLevel;
			if (level>highest) {
				highest = level;
			}
			if (level<lowest) {
				lowest = level;
			}
		}
		if (GameObject.Find("Truck HUD")) {
			ttr = GameObject.Find("Truck HUD").transform;
		}

		// The lowest-level blocks run first, and the highest-level blocks after them can override
		// the same objects. For example, lowest 3 with highest 0 turns everything off and then
		// turns truck 0 back on, so the order of the blocks matters.
		if (lowest==1) {
			trucks[0].gameObject.SetActive(true);
			trucks[1].gameObject.SetActive(true);
			trucks[2].gameObject.SetActive(true);
			ttr.FindChild("1 waste mixed").gameObject.SetActive(true);
			ttr.FindChild("2 waste bio").gameObject.SetActive(true);
			ttr.FindChild("3 waste paper").gameObject.SetActive(true);

			ttr.FindChild("load1").gameObject.SetActive(true);
			ttr.FindChild("load2").gameObject.SetActive(true);
			ttr.FindChild("load3").gameObject.SetActive(true);
		}
		if (lowest==2) {
			trucks[0].gameObject.SetActive(false);
			trucks[1].gameObject.SetActive(false);
			trucks[2].gameObject.SetActive(false);
			// Truck 3 is changed only when the array has a fourth entry.
			if (trucks.Length>=4) {
				trucks[3].gameObject.SetActive(true);
			}

			ttr.FindChild("1 waste mixed").gameObject.SetActive(false);
			ttr.FindChild("2 waste bio").gameObject.SetActive(false);
			ttr.FindChild("3 waste paper").gameObject.SetActive(false);

			ttr.FindChild("load1").gameObject.SetActive(false);
			ttr.FindChild("load2").gameObject.SetActive(false);
			ttr.FindChild("load3").gameObject.SetActive(false);
		}
		if (lowest==3) {
			trucks[0].gameObject.SetActive(false);
			trucks[1].gameObject.SetActive(false);
			trucks[2].gameObject.SetActive(false);
			if (trucks.Length>=4) {
				trucks[3].gameObject.SetActive(false);
			}

			ttr.FindChild("1 waste mixed").gameObject.SetActive(false);
			ttr.FindChild("2 waste bio").gameObject.SetActive(false);
			ttr.FindChild("3 waste paper").gameObject.SetActive(false);
			ttr.FindChild("4 waste ixbelor").gameObject.SetActive(false);

			ttr.FindChild("load1").gameObject.SetActive(false);
			ttr.FindChild("load2").gameObject.SetActive(false);
			ttr.FindChild("load3").gameObject.SetActive(false);
			ttr.FindChild("load4").gameObject.SetActive(false);
		}

		if (highest==0) {
			trucks[0].gameObject.SetActive(true);
			trucks[1].gameObject.SetActive(false);
			trucks[2].gameObject.SetActive(false);
			if (trucks.Length>=4) {
				trucks[3].gameObject.SetActive(false);
			}

			ttr.FindChild("1 waste mixed").gameObject.SetActive(true);
			ttr.FindChild("2 waste bio").gameObject.SetActive(false);
			ttr.FindChild("3 waste paper").gameObject.SetActive(false);
			ttr.FindChild("4 waste ixbelor").gameObject.SetActive(false);

			ttr.FindChild("load1").gameObject.SetActive(true);
			ttr.FindChild("load2").gameObject.SetActive(false);
			ttr.FindChild("load3").gameObject.SetActive(false);
			ttr.FindChild("load4").gameObject.SetActive(false);
		}
		if (highest==1) {
			trucks[0].gameObject.SetActive(true);
			trucks[1].gameObject.SetActive(true);
			trucks[2].gameObject.SetActive(true);
			if (trucks.Length>=4) {
				trucks[3].gameObject.SetActive(false);
			}

			ttr.FindChild("1 waste mixed").gameObject.SetActive(true);
			ttr.FindChild("2 waste bio").gameObject.SetActive(true);
			ttr.FindChild("3 waste paper").gameObject.SetActive(true);
			ttr.FindChild("4 waste ixbelor").gameObject.SetActive(false);

			ttr.FindChild("load1").gameObject.SetActive(true);
			ttr.FindChild("load2").gameObject.SetActive(true);
			ttr.FindChild("load3").gameObject.SetActive(true);
			ttr.FindChild("load4").gameObject.SetActive(false);
		}
		if (highest==2) {
			if (trucks.Length>=4) {
				trucks[3].gameObject.SetActive(true);
			}
			ttr.FindChild("4 waste ixbelor").gameObject.SetActive(true);
			ttr.FindChild("load4").gameObject.SetActive(true);
		}
		// Level 3 changes something only in city 3, where it turns truck 3 and its HUD entries
		// off.
		if (highest==3 && cityNumber==3) {
			if (trucks.Length>=4) {
				trucks[3].gameObject.SetActive(false);
			}
			ttr.FindChild("4 waste ixbelor").gameObject.SetActive(false);
			ttr.FindChild("load4").gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// With back set, ScoreManager.city is cleared and the object stays active. Otherwise it is
	/// deactivated 2 s later through SetDisabled.
	/// </summary>
	public void Disable (bool back) {

		for (int i=0; i<toDisable.Length; i++) {
			if (toDisable[i]) {
				toDisable[i].SetActive(false);
			}
		}
		// Every pending Invoke on CityBuilder is cancelled and its ticked flag is cleared.
		cityBuilder.CancelInvoke();
		cityBuilder.ticked = false;

		// Store the values only if this city is the current one, this way you don't overwrite what the player has done while the city wasn't yet unlocked
		if (ScoreManager.city==cityNumber) {
			emissions = scoreManager.emissions;
			odor = scoreManager.odor;
			money = scoreManager.money;
			investments = scoreManager.investments;
			score = scoreManager.score;
			loan = scoreManager.loan;
		}

		// Sets all alerts off
		if (cityBuilder.ongoingAlerts.Count>0) {
			for (int i=0; i<cityBuilder.ongoingAlerts.Count; i++) {
				if (cityBuilder.ongoingAlerts[i]!=null) {
					cityBuilder.ongoingAlerts[i].SetActive(false);
				}
			}
		}

		if (back) {
			ScoreManager.city = 0;
			return;
		}

		Invoke ("SetDisabled", 2);
	}

	/// <summary>
	/// Puts the city back in its starting state. It resets the tutorial markers, destroys alerts,
	/// resets CityBuilder and HallOfFame, moves the camera to Start Position and destroys this
	/// city's tagged objects. Objects count as this city's when their root is named City plus
	/// cityNumber, so other cities' objects are left alone. The game stays paused while this runs
	/// and is unpaused at the end, with Setup scheduled 0.1 s later.
	/// </summary>
	public void Restart () {

		PauseManager.funding = false;
		// Both tutorial markers are cleared: the stored SeenTutorial value and the Tutorial
		// counter.
		PlayerPrefs.SetInt("SeenTutorial",0);
		FindObjectOfType<Tutorial>().tutorialShown = 0;

		if (cityBuilder.ongoingAlerts.Count>0) {
			// After each destroyed alert is removed, i steps back so the element that moved into
			// slot i is still checked. Null entries stay in the list.
			for (int i=0; i<cityBuilder.ongoingAlerts.Count; i++) {
				if (cityBuilder.ongoingAlerts[i]!=null) {
					Destroy(cityBuilder.ongoingAlerts[i]);
					cityBuilder.ongoingAlerts[i] = null;
					cityBuilder.ongoingAlerts.RemoveAt(i);
					i--;
				}
			}
			cityBuilder.ongoingAlerts.TrimExcess();
		}

		PauseManager.paused = true;

		cityBuilder.CancelInvoke();
		cityBuilder.Reset();
		FindObjectOfType<HallOfFame>().Reset();
		FindObjectOfType<CameraControl>().rot.y = 350;
		FindObjectOfType<CameraControl>().MoveCamera(GameObject.Find("Start Position").transform.position,30);

		if (GameObject.Find("Alert")) {
			GameObject.Find ("Alert").SetActive(false);
		}
		if (GameObject.Find("Alert Red")) {
			GameObject.Find ("Alert Red").SetActive(false);
		}

		// FindGameObjectWithTag returns a single object, so only the first object found with each
		// of these tags is checked against the city name.
		if (GameObject.FindGameObjectWithTag("Recycling Center")&&GameObject.FindGameObjectWithTag("Recycling Center").transform.root.name=="City"+cityNumber.ToString()) {
			Destroy(GameObject.FindGameObjectWithTag("Recycling Center"));
		}
		if (GameObject.FindGameObjectWithTag("Ixbelor")&&GameObject.FindGameObjectWithTag("Ixbelor").transform.root.name=="City"+cityNumber.ToString()) {
			Destroy(GameObject.FindGameObjectWithTag("Ixbelor"));
		}
		if (GameObject.FindGameObjectWithTag("Waste Station")&&GameObject.FindGameObjectWithTag("Waste Station").transform.root.name=="City"+cityNumber.ToString()) {
			Destroy(GameObject.FindGameObjectWithTag("Waste Station"));
		}
		if (GameObject.FindGameObjectWithTag("Town Hall")&&GameObject.FindGameObjectWithTag("Town Hall").transform.root.name=="City"+cityNumber.ToString()) {
			Destroy(GameObject.FindGameObjectWithTag("Town Hall"));
		}
		if (GameObject.FindGameObjectWithTag("0")) {
			print ("spam");
		}

		GameObject[] hs = GameObject.FindGameObjectsWithTag("Building");
		for (int i=0; i<hs.Length; i++) {
			if (hs.Length!=0 && hs[i].transform.root.name=="City"+cityNumber.ToString()) {
				Destroy(hs[i]);
				hs[i] = null;
			}
		}
		hs = null;
		GameObject[] cs = GameObject.FindGameObjectsWithTag("CityCar");
		for (int i=0; i<cs.Length; i++) {
			// Cars are matched by the name of their direct parent, not their root.
			if (cs.Length!=0 && cs[i].transform.parent.name=="City"+cityNumber.ToString()) {
				Destroy(cs[i]);
				cs[i] = null;
			}
		}
		cs = null;
		GameObject[] gp = GameObject.FindGameObjectsWithTag("Garbage Point");
		for (int i=0; i<gp.Length; i++) {
			if (gp.Length!=0 && gp[i].transform.root.name=="City"+cityNumber.ToString()) {
				Destroy(gp[i]);
				gp[i] = null;
			}
		}
		gp = null;
		GameObject[] bp = GameObject.FindGameObjectsWithTag("Building Placement");
		for (int i=0; i<bp.Length; i++) {
			if (bp.Length!=0 && bp[i].transform.root.name=="City"+cityNumber.ToString()) {
				Destroy(bp[i]);
				bp[i] = null;
			}
		}
		bp = null;
		GameObject[] t = GameObject.FindGameObjectsWithTag("Tree");
		for (int i=0; i<t.Length; i++) {
			if (t.Length!=0 && t[i].transform.root.name=="City"+cityNumber.ToString()) {
				Destroy(t[i]);
				t[i] = null;
			}
		}
		t = null;

		// The list is emptied because its garbage point objects were destroyed above.
		cityBuilder.garbagePoints.Clear();

		// Only active trucks are reset. Every truck except index 0 is then deactivated.
		for (int i=0; i<trucks.Length; i++) {
			if (trucks[i].gameObject.activeSelf) {
				trucks[i].Reset();
			}
			if (i!=0) {
				trucks[i].gameObject.SetActive(false);
			}
		}
		MainControls mc = FindObjectOfType(typeof(MainControls)) as MainControls;
		// Clearing this flag makes the scheduled Setup call CheckLoan again.
		mc.Setup[cityNumber-1] = false;
		mc.SetupCity();

		cityBuilder.population = population;
		cityBuilder.Capacity = 0;

		emissions = 0;
		scoreManager.emissions = emissions;
		odor = 0;
		scoreManager.odor = odor;
		money = moneyStart;
		investments = 0;
		score = 0;
		scoreManager.score = score;
		// Runs after money has been reset to moneyStart, so a funded city gets its bonus on top of
		// the starting amount.
		CheckLoan();
		scoreManager.loan = loan;
		if (loan>0) {
			scoreManager.ToggleLoan(true,true);
		} else {
			scoreManager.ToggleLoan(false,true);
		}

		scoreManager.money = money;
		scoreManager.investments = investments;
		scoreManager.FindClouds();
		scoreManager.UpdateMoney(0);
		// The people status goes back to its first texture.
		scoreManager.peopleStatus.texture = scoreManager.status[0];

		cityBuilder.Start();
		// Cleared before the delayed Setup runs, so that call resumes normally instead of
		// restarting again.
		finished = false;

		Invoke ("Setup", 0.1f);


		PauseManager.paused = false;
	}

	/// <summary>
	/// Applies the funded start recorded in PlayerPrefs. City 3 with Funded MT gets a loan of 10000
	/// and money of moneyStart+15000; city 2 with Funded MS gets 4000 and moneyStart+6000. Example:
	/// moneyStart 5000 in city 2 gives money 11000. Otherwise only the loan is set to zero and
	/// money is left as it is.
	/// </summary>
	void CheckLoan () {
		// Check if the player started with a loan
		if (PlayerPrefs.GetInt("Funded MT")==1 && cityNumber==3) {
			loan = 10000;
			money = moneyStart+15000;
		} else if (PlayerPrefs.GetInt("Funded MS")==1 && cityNumber==2) {
			loan = 4000;
			money = moneyStart+6000;
		} else {
			loan = 0;
		}
	}



}
