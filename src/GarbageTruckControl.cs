/*
 * Drives a truck along player-clicked waypoints. UpdateRoute snaps each click onto the NavMesh,
 * stores it and shows one of 30 pooled markers. LateUpdate moves to the next waypoint as each one
 * is reached and sends the truck to returnPos once the route ends or the truck is full.
 * GarbagePoint fills the load through Pickup, and the landfill trigger calls Unload to empty it.
 * Unload, Stop and Reset all clear the route and hide the markers.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarbageTruckControl : MonoBehaviour {
	public int capacity = 6;
	//Part of object pooling.
	Transform[] GTs = new Transform[30];
	List<Vector3> targetArray = new List<Vector3>();
	private bool controllable = true;
	public bool full;
	public Renderer hud;
	public Color hudColor;
	public GameObject GTproto;
	public CityBuilder cityBuilder;
	public Transform landfill;
	public Vector3 landfillOffset;
	ScoreManager scoreManager;
	TruckRoute truckRoute;	
	int next;
	/// <summary>
	/// Kept between 0 and capacity by Pickup and cleared by Unload.
	/// </summary>
	float load;
	NavMeshAgent navAgent;
	TextMesh loadGui;
	Material hudM;
	public AudioSource loadAudio;
	public AudioClip[] loadClips;

	Vector3 startPos;
	Vector3 returnPos;
	Quaternion startRot;
	GameObject gtFull;
	bool commanded;
	GameObject selectedCircle;
	Animator selectedCircleAnim;

	public void ToggleSelected (bool toggle) {
		if(!selectedCircle){
			selectedCircle = transform.FindChild("SCircle").gameObject;
			selectedCircleAnim = selectedCircle.GetComponent<Animator>();
		}
		selectedCircle.SetActive(toggle);
		selectedCircleAnim.enabled = toggle;
	}

	void Awake () {
		selectedCircle = transform.FindChild("SCircle").gameObject;
		selectedCircleAnim = selectedCircle.GetComponent<Animator>();
	}

	// Use this for initialization
	void Start () {
		startPos = transform.position;
		startRot = transform.rotation;
		// Markers are parked here while hidden, and the truck drives here once its route ends.
		returnPos = startPos+landfillOffset;
		truckRoute = GetComponent<TruckRoute>();
		//Instantiates the Waypoint prefap 30 times in the beginning, loads controll onto this class to manage its position.
		for(int i = 0; i < GTs.Length; i++){
			GTs[i] = (Instantiate(GTproto, landfill.position, Quaternion.identity) as GameObject).transform;
		}
		gtFull = MainControls.gtFull;
		scoreManager = Camera.main.GetComponent<ScoreManager>();
		navAgent = GetComponent<NavMeshAgent>();
		hudM = hud.material;
		UpdateHud();
		hudM.SetColor("_Color1", hudColor);
		hudM.SetColor("_Color2", hudColor*0.4f);
		// Once a second, emissions rise by 0.4 × speed, e.g. 4 at a speed of 10.
		InvokeRepeating("Emissions",1,1);
	}
	
	void Emissions () {
		if(!PauseManager.paused && gameObject.activeInHierarchy){
			scoreManager.UpdateEmissions(navAgent.velocity.magnitude*0.4f);
		}
	}
	
	public float Pickup (float garbage) {
		// Takes only the room left: with capacity 6 and load 4, 5 offered units return 2. A
		// negative offer clamps to 0.
		float pickup = Mathf.Clamp(garbage, 0f, capacity-load);
		if(load<capacity){
			load+= pickup;
			PlayCollect();
			UpdateHud();
		}
		else{
			full = true;
		}
		return pickup;
	}
		
	public void UpdateHud () {
		hudM.SetFloat("_Cutoff", load/capacity);
	}

	void PlayCollect () {
		if(!loadAudio.isPlaying){
			loadAudio.clip = loadClips[Random.Range(0, loadClips.Length)];
			loadAudio.Play();
		}
	}
	public void Reset () {
		controllable = true;
		commanded = false;
		targetArray.Clear();
		// The agent is disabled while the truck is moved to its start pose, then re-enabled there.
		// Load and full are left unchanged.
		navAgent.enabled = false;
		transform.position = startPos;
		transform.rotation = startRot;
		navAgent.enabled = true;
		navAgent.ResetPath();
		next = 0;
		if(truckRoute){
			truckRoute.ResetRoute();
		}
		for(int i = 0; i < GTs.Length; i++){
			GTs[i].position = returnPos;
			GTs[i].gameObject.SetActive(false);
		}
		navAgent.Stop();
	}

	public void Unload () { //This function gets called when the truck is at the landfill position
		commanded = false;
		targetArray.Clear();
		if(navAgent){
			navAgent.ResetPath();
			navAgent.Stop();
		}
		for(int i = 0; i < GTs.Length; i ++){
			if(GTs[i]){
				GTs[i].position = returnPos;
				GTs[i].gameObject.SetActive(false);
			}
		}
		next = 0;
		if(truckRoute){
			truckRoute.ResetRoute();
		}
		// The route is cleared even when nothing is carried.
		if(load == 0){
			return;
		}
		PlayCollect();
		load = 0;
		UpdateHud();
		full = false;
	}

	public void Stop () {
		commanded = false;
		targetArray.Clear();
		if(navAgent){
			navAgent.ResetPath();
			navAgent.Stop();
			// Set only when an agent exists; until Reset, UpdateRoute ignores clicks.
			controllable = false;
		}
		for(int i = 0; i < GTs.Length; i ++){
			if(GTs[i]){
				GTs[i].position = returnPos;
				GTs[i].gameObject.SetActive(false);
			}
		}
		next = 0;
		if(truckRoute){
			truckRoute.ResetRoute();
		}
	}

	void LateUpdate () {
		if(!commanded){ // Only works when truck is driven manually.
			return;
		}
		if(next < targetArray.Count && !full){
			// Both rounded x and z must differ by less than 6, e.g. x 103.4 against 98.0 gives 103
			// − 98 = 5, which counts as reached.
			if(Mathf.Abs(Mathf.RoundToInt(navAgent.nextPosition.x)-Mathf.RoundToInt(targetArray[next].x))<6){ //Is the truck close to the next waypoint? If yes, set next waypoint.
				if(Mathf.Abs(Mathf.RoundToInt(navAgent.nextPosition.z)-Mathf.RoundToInt(targetArray[next].z))<6){
					next++;
					if(next < targetArray.Count){
						navAgent.SetDestination(targetArray[next]);
					}
					// next has already been increased, so this hides the marker of the waypoint
					// just reached.
					GTs[next-1].position = returnPos;
					GTs[next-1].gameObject.SetActive(false);
				}
			}
		}
		else {
			// Reached once the route is used up or the truck is full; the destination is set again
			// every frame.
			navAgent.SetDestination(returnPos);
		}
		// Also halts trucks belonging to a city other than the one in play.
		if(PauseManager.paused || ScoreManager.city != cityBuilder.city){
			navAgent.Stop();
		}
		else{
			navAgent.Resume();
		}
	}

	public void UpdateRoute (Vector3 point) { //Settin route onto waypoint that has been clicked.
		if(!controllable){
			return;
		}
		// Pulls clicks onto a circle of radius X*1.1 around the city, e.g. with X 100 a point 150
		// away moves to 110.
		if((point - cityBuilder.transform.position).magnitude > cityBuilder.X*1.1f){
			Vector3 v3 = point - cityBuilder.transform.position;
			Vector3 newv3 = v3.normalized * cityBuilder.X*1.1f;
			point = cityBuilder.transform.position + newv3;
		}

		NavMeshHit hit;
		// Searches up to 100 units on area mask 1; the result is used without checking the return
		// value.
		NavMesh.SamplePosition (point, out hit, 100.0f, 1);
		// A full truck only shows the gtFull marker at the click and adds no waypoint.
		if(full){
			gtFull.SetActive(true);
			gtFull.transform.position = hit.position;
		}
		else if(!(Vector3.Distance(landfill.position, hit.position) < 60) && hit.position.x <= 1000000 && targetArray.Count < GTs.Length){
			commanded = true;
			targetArray.Add(hit.position);
			GTs[targetArray.Count-1].position = hit.position;
			GTs[targetArray.Count-1].gameObject.SetActive(true);
			if(navAgent){
				// Aims at the current waypoint, not at the one just added.
				navAgent.SetDestination(targetArray[next]);
			}
		}
	}
}
