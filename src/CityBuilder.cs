/*
 * Grows one city over time by building objects at tagged spawn points and showing only those
 * within a radius x of this transform, where x follows the population. Start gathers the spawns.
 * FirstTick builds every spawn at once and then starts three repeating timers. Tick, every 0.7 s,
 * grows population, pays money through ScoreManager and advances the purchase sequence. TickCheck,
 * every 3.5 s, runs a coroutine that reveals or hides buildings, adds cars and raises city alerts.
 * ScaleTick, every 0.05 s, grows the road mask toward the radius. SaveCheckPoint records a
 * snapshot of the city that LoadChekPoint later restores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CityBuilder : MonoBehaviour {
	private Transform tr;

	/// <summary>
	/// One-based city number. It picks the spawn root "City"+city, indexes
	/// mainControls.Setup[city-1], and selects the branches for cities 1, 2 and 3 in purchases,
	/// alerts and upgrades.
	/// </summary>
	public int city=1;

	/// <summary>
	/// Spawn transforms found in Start. Its indexes run parallel to builded.
	/// </summary>
	private List<Transform> buildingSpawns= new List<Transform>();
	/// <summary>
	/// Every object spawned by TickCheckCblock, garbage points included. Each pass toggles these
	/// objects on or off by distance.
	/// </summary>
	private List<GameObject> buildingArray=new List<GameObject>();
	/// <summary>
	/// Garbage points only. Each is also in buildingArray, so it shares the same visibility rules.
	/// </summary>
	[HideInInspector]
	public List<GameObject> garbagePoints=new List<GameObject>();

	/// <summary>
	/// Sum of BuildCost.capacity over the buildings that have been switched on. Tick stops growing
	/// the population once it reaches this value.
	/// </summary>
	private int capacity;
	/// <summary>
	/// Visibility radius, usually (population+25)*0.6. For example, a population of 100 gives 75,
	/// and buildings closer than 75 units are shown.
	/// </summary>
	private float x;
	/// <summary>
	/// Number of cars spawned so far. The target is one car per 140 population.
	/// </summary>
	private int cars;
	private GUITexture alertRed;
	private CameraControl cameraControl;
	private ScoreManager scoreManager;
	private MainControls mainControls;
	[HideInInspector]
	public UpgradeArea upgradeArea;
	[HideInInspector]
	public bool ticked=false;
	
	/// <summary>
	/// Per-spawn marker. Zero means not yet built. Each kind writes its own nonzero code, but only
	/// zero is ever tested.
	/// </summary>
	private int[] builded;
	/// <summary>
	/// Colour picked for the building being created in TickCheckCblock.
	/// </summary>
	private Color32 bc;
	
	[HideInInspector]
	public List<GameObject> ongoingAlerts=new List<GameObject>();
	
	[HideInInspector]
	public int cityUpgradeLevel=0;
	/// <summary>
	/// Rises by 3.5 on each TickCheckC run in city 1 while cityUpgradeLevel is 3. It passes 80 on
	/// the 23rd run (23*3.5=80.5), and that triggers the road block.
	/// </summary>
	private float mtTimer=0;
	

	public float X
	{
		get
		{
			return x;
		}
		set
		{
			x = value;
		}
	}

	public int Capacity
	{
		get
		{
			return capacity;
		}
		set
		{
			capacity = value;
		}
	}

	/// <summary>
	/// Float, so growth by populationFactor can be fractional. It is cast to int when displayed or
	/// saved.
	/// </summary>
	public float population=100;
	
	public float populationFactor=1;
	/// <summary>
	/// Base term of the payment formula in Tick. An odor-dependent bonus in the range -1.8..1.2 is
	/// added to it.
	/// </summary>
	public float moneyFactor=0.7f;
	public float moneyCoef=0.5f;
	/// <summary>
	/// In city 3, CheckPurchase shows upgrade ranges only while this is above zero. Reset sets it
	/// to 0 for city 3 and to 100 for the other cities.
	/// </summary>
	public int upgradesAvailable=100;

	//City Alerts
	public GameObject checkpointAlert;
	public GameObject recyclingAlert;

	/// <summary>
	/// Index 0 marks the "New Regulations" alert and index 1 marks the road block. City 1 needs at
	/// least two entries.
	/// </summary>
	public bool[] alerted;
	/// <summary>
	/// Money thresholds in order. nextPurchase is the index of the next one to reach.
	/// </summary>
	public int[] purchases;
	private int nextPurchase=0;
	
	public GameObject roadBlock;

	public GameObject[] buildings;
	public Mesh[] variations1;
	public Color32[] buildingColors;
	public GameObject townHall;
	public GameObject tree;
	public GameObject bench;
	public GameObject swing;
	public GameObject bridge;
	public GameObject garbagePoint;
	public GameObject buildingPlacement;
	public GameObject recyclingCenter;
	public GameObject wasteStation;
	public GameObject metroSense;
	public GameObject car;
	public Transform roadMask;
	/// <summary>
	/// Once the road mask's x scale passes this, the mask is hidden and ScaleTick stops. While it
	/// sits between 65% and 66% of this value, the mask's first child is hidden.
	/// </summary>
	public float maxMaskScale;
	
	public void Reset()//Clean everything from the city (used with checkpoints)
	{
		scoreManager.roadBlocked=false;
		cityUpgradeLevel=0;
		nextPurchase=0;
		mtTimer=0;
		for(int i=0; i<garbagePoints.Count; i++)
		{
			Destroy(garbagePoints[i]);
			garbagePoints[i]=null;
			Resources.UnloadAsset(garbagePoints[i]);
		}
		garbagePoints.Clear();
		garbagePoints.TrimExcess();
		buildingSpawns.Clear();
		buildingSpawns.TrimExcess();
		for(int i=0; i<buildingArray.Count; i++)
		{
			Destroy(buildingArray[i]);
			buildingArray[i]=null;
			Resources.UnloadAsset(buildingArray[i]);
		}
		buildingArray.Clear();
		buildingArray.TrimExcess();
		
		ongoingAlerts.Clear();
		ongoingAlerts.TrimExcess();
		for(int i=0; i<alerted.Length; i++)
		{
			alerted[i]=false;
		}
		roadBlock.SetActive(false);

		cars=0;
		
		ticked=false;
		
		lastCheckpoint=0;
		
		// City 3 starts with no upgrades available, matching the value SaveCheckPoint stores for
		// it.
		if(city==3)
		{
			upgradesAvailable=0;
		}else
		{
			upgradesAvailable=100;
		}
		upgradeLevel=0;
		// Only a city with a scaleTaifun assigned restores the station scale and hides its
		// extension markers.
		if(scaleTaifun)
		{
			scaleTaifun.localScale=new Vector3(1.1f,1,1);
			scaleTaifun.parent.FindChild("Upgrade").gameObject.SetActive(false);
			mtu1.SetActive(false);
			mtu2.SetActive(false);
		}
		Resources.UnloadUnusedAssets();
	}
	
	public void Start()
	{
		tr=transform;

		scoreManager=Camera.main.GetComponent<ScoreManager>();
		mainControls=FindObjectOfType<MainControls>();
		cameraControl=FindObjectOfType<CameraControl>();
		alertRed=FindObjectOfType<UIControl>().alertRed;

		//Building Spawns
		GameObject[] taggedSpawns=GameObject.FindGameObjectsWithTag("BuildingSpawn");
		// Keeps only the spawns whose root is named "City"+city, for example "City2" when city is
		// 2.
		buildingSpawns.Clear();
		buildingSpawns.TrimExcess();
		for(int i=0; i<taggedSpawns.Length; i++)
		{
			if(taggedSpawns[i].transform.root.name=="City"+city)
			{
				this.buildingSpawns.Add(taggedSpawns[i].transform);
			}
		}
		// Sized after filtering so that each index matches buildingSpawns.
		builded=new int[buildingSpawns.Count];
		// When an object named "NewsPaper" exists, every spawn is built at once. Otherwise the
		// coroutine only toggles existing objects, so nothing is built until FirstTick or
		// CheckBuildings calls TickCheckCblock.
		if(GameObject.Find("NewsPaper"))
		{
			TickCheckCblock();
		}else
		{
			StartCoroutine(TickCheckC(0.0007f));
		}
		// Runs after any build above, so the starting radius uses 0.5. With population 100 that
		// gives 62.5 instead of 75, until the next Tick restores the 0.6 factor.
		x=(population+25)*0.5f;
		
		// Delayed by 0.5 s so that garbage points already created can be upgraded to match the
		// facilities present.
		Invoke("SetupUpgrades", 0.5f);
	}
	
	public void UpdateDifficulty()
	{
		for(int i=0; i<garbagePoints.Count; i++)
		{
			garbagePoints[i].GetComponent<GarbagePoint>().CheckDifficulty();
		}
	}
	
	public void FirstTick()
	{
		// These lookups and the mask activation run on every call, even a repeated one. The ticked
		// guard below only keeps the timers from being registered twice.
		upgradeArea=FindObjectOfType<UpgradeArea>();
		FindObjectOfType<GarbageRadar>().UpdateCity(this);
		roadMask.gameObject.SetActive(true);
		roadMask.GetChild(0).gameObject.SetActive(true);
		
		if(ticked)
		{
			return;
		}
		
		ticked=true;


		TickCheckCblock();
		
		if(nextPurchase<purchases.Length)
		{
			scoreManager.UpdateNextPurchase(purchases[nextPurchase]);
		}
		// The 3.5 s TickCheck period matches the 3.5 added to mtTimer on each run.
		InvokeRepeating("Tick", 0, 0.7f);
		InvokeRepeating("TickCheck", 0.05f, 3.5f);
		// The mask was switched on above, so ScaleTick is started here.
		if(roadMask.gameObject.activeSelf)
		{
			InvokeRepeating("ScaleTick", 0.05f, 0.05f);
		}
	}
	
	public void CheckBuildings()
	{
		roadMask.gameObject.SetActive(true);
		roadMask.GetChild(0).gameObject.SetActive(true);
		
		// Recomputes the radius, builds any unbuilt spawns, then does one mask step and one
		// visibility pass at once instead of waiting for the timers.
		x=(population+25)*0.6f;
		
		TickCheckCblock();
		
		// The child is hidden only inside a narrow band. For example, with maxMaskScale 100 the
		// scale must fall between 65 and 66.
		if(roadMask.localScale.x>maxMaskScale*0.65f)
		{
			if(roadMask.localScale.x<maxMaskScale*0.66f)
			{
				roadMask.GetChild(0).gameObject.SetActive(false);
			}
		}
		
		if(roadMask.localScale.x>maxMaskScale)
		{
			roadMask.gameObject.SetActive(false);
			CancelInvoke("ScaleTick");
		}
		// Moves 10% of the way toward 5+0.8x on every axis. With x=75 the target is 65.
		roadMask.localScale=Vector3.Lerp(roadMask.localScale, new Vector3(5+x*0.8f, 5+x*0.8f,5+x*0.8f), 0.1f);
		
		// Objects coming inside the radius are switched on, add their capacity and play their
		// build animation. Objects beyond it are switched off. An object exactly on the radius is
		// left as it is.
		for(int i=0; i<buildingArray.Count; i++)
		{
			if(!buildingArray[i].activeInHierarchy)
			{
				if(Mathf.Abs((buildingArray[i].transform.position-tr.position).sqrMagnitude)<x*x)
				{
					buildingArray[i].SetActive(true);
					if(buildingArray[i].GetComponent<BuildCost>())
					{
						capacity+=buildingArray[i].GetComponent<BuildCost>().capacity;
					}
					if(buildingArray[i].GetComponent<BuildAnimEnabler>())
					{
						buildingArray[i].GetComponent<BuildAnimEnabler>().Build();
					}
				}
			}else if(Mathf.Abs((buildingArray[i].transform.position-tr.position).sqrMagnitude)>x*x)
			{
				buildingArray[i].SetActive(false);
			}
		}
		CheckCam();
	}
	
	private void SetupUpgrades()
	{
		//Background Recycling center
		if(city==2||city==3)
		{
			// Cities 2 and 3 get a background recycling centre at the Landfill's x and z, sunk to
			// y -8. This needs an object named "Landfill".
			Vector3 p=GameObject.Find("Landfill").transform.position+new Vector3(0, 6, 0);
			GameObject rc2=(GameObject)Instantiate(recyclingCenter, new Vector3(p.x, -8, p.z), recyclingCenter.transform.rotation);
			rc2.transform.parent=transform.root;
			// Removes the upgrade child, collider, UpgradeArea and tag, so the copy is inert and
			// is not found by tag searches.
			Destroy(rc2.transform.FindChild("Upgrade").gameObject);
			Destroy(rc2.collider);
			Destroy(rc2.GetComponent<UpgradeArea>());
			rc2.tag="Untagged";
			rc2=null;
			Resources.UnloadAsset(rc2);
		}
		// The highest facility found under the root sets the level: Waste Station gives 3, then
		// Metrosense gives 2, then Recycling Center gives 1. The "(Clone)" suffix matches Unity's
		// naming of instantiated prefabs.
		if(transform.root.FindChild("Waste Station Small(Clone)"))
		{
			cityUpgradeLevel=3;
			for(int i=0; i<garbagePoints.Count; i++)
			{
				garbagePoints[i].GetComponent<GarbagePoint>().Upgrade(3, true);
			}
		}else if(transform.root.FindChild("Metrosense(Clone)"))
		{
			cityUpgradeLevel=2;
			for(int i=0; i<garbagePoints.Count; i++)
			{
				garbagePoints[i].GetComponent<GarbagePoint>().Upgrade(2, true);
			}
		}else if(transform.root.FindChild("Recycling Center(Clone)"))
		{
			cityUpgradeLevel=1;
			for(int i=0; i<garbagePoints.Count; i++)
			{
				garbagePoints[i].GetComponent<GarbagePoint>().Upgrade(1, true);
			}
		}
	}
	
	/// <summary>
	/// Same mask step as in CheckBuildings. Because each call moves 10% of the remaining distance,
	/// the scale approaches its target gradually and only stops once it passes maxMaskScale.
	/// </summary>
	private void ScaleTick()
	{
		if(PauseManager.paused)
		{
			return;
		}
		if(roadMask.localScale.x>maxMaskScale*0.65f)
		{
			if(roadMask.localScale.x<maxMaskScale*0.66f)
			{
				roadMask.GetChild(0).gameObject.SetActive(false);
			}
		}
		
		if(roadMask.localScale.x>maxMaskScale)
		{
			roadMask.gameObject.SetActive(false);
			CancelInvoke("ScaleTick");
		}
		roadMask.localScale=Vector3.Lerp(roadMask.localScale, new Vector3(5+x*0.8f, 5+x*0.8f,5+x*0.8f), 0.1f);
	}

	private void Tick()
	{
		if(PauseManager.paused)
		{
			return;
		}
		// Growth stops at capacity, but the last step can overshoot it by less than
		// populationFactor.
		if(population<capacity)
		{
			population+=populationFactor;
		}
		
		x=(population+25)*0.6f;
		
		if(!PauseManager.tutorial)
		{
			// With odor 0 the bonus is -15+100-0=85, clamped to 1.2, so population 100 pays
			// 100*(0.7+1.2)*0.5=95. With odor 20 the bonus is -15+5.88-20, clamped to -1.8, so it
			// pays 100*(0.7-1.8)*0.5=-55.
			int Payment=(int)(population*(moneyFactor+Mathf.Clamp(-15+100/(scoreManager.odor*0.8f+1)-scoreManager.odor, -1.8f, 1.2f))*moneyCoef);

			// The loan falls by 50 every tick. In tutorial mode no money, loan or population
			// display changes happen, but purchases are still checked.
			scoreManager.UpdateLoan(-50);
			scoreManager.UpdateMoney(Payment);
			scoreManager.UpdatePopulation((int)population, capacity);
		}
		CheckPurchase();
	}

	/// <summary>
	/// Only purchase 0 does anything. It places a waste-station placement of type Taifun over the
	/// "metro" object.
	/// </summary>
	public void EnablePurchase(int purchase)
	{
		if(purchase==0)
		{
			Transform p=GameObject.Find("metro").transform;
			GameObject ws=(GameObject)Instantiate(buildingPlacement, p.position+new Vector3(0, 6, 0), p.rotation);
			ws.transform.parent=tr.root;
			BuildingPlacement b=ws.GetComponent<BuildingPlacement>();
			b.BuildingType=buildingT.Taifun;
			b.Building=wasteStation;
			b.Rot=Quaternion.identity;
			b.transform.GetChild(0).renderer.material=(Material)Resources.Load("Materials/Upgrade mt");
			return;
		}
	}

	private void CheckPurchase()
	{
		// Does nothing until mainControls reports this city as set up.
		if(!mainControls.Setup[city-1])
		{
			return;
		}
		if(city==3)
		{
			UpgradeArea[] ua=FindObjectsOfType<UpgradeArea>();
			for(int i=0; i<ua.Length; i++)
			{
				// In city 3, each upgrade area shows its range only while upgrades remain and the
				// area itself is flagged to Show.
				if(upgradesAvailable>0&&ua[i].Show)
				{
					ua[i].ToggleRange(true);
				}else
				{
					ua[i].ToggleRange(false);
				}
			}
		}
		// Keeps the displayed price current in city 1 once a recycling centre exists.
		if(city==1&&nextPurchase==1&&tr.root.FindChild("Recycling Center(Clone)"))
		{
			scoreManager.UpdateNextPurchase(purchases[nextPurchase]);
		}
		// Reaching the threshold only starts the next step. No money is taken here.
		if(nextPurchase<purchases.Length&&scoreManager.money>=purchases[nextPurchase])
		{
			if(city==1)
			{
				// First city-1 step: a recycling-centre placement goes over the Landfill, the
				// camera moves to it and the displayed price is cleared.
				if(nextPurchase==0)
				{
					Transform p=GameObject.Find("Landfill").transform;
					GameObject rc=(GameObject)Instantiate(buildingPlacement, p.position+new Vector3(0, 6, 0), p.rotation);
					rc.transform.parent=tr.root;
					BuildingPlacement b=rc.GetComponent<BuildingPlacement>();
					b.BuildingType=buildingT.RecyclingCenter;
					b.Building=recyclingCenter;
					b.Rot=Quaternion.identity;
					b.transform.GetChild(0).renderer.material=(Material)Resources.Load("Materials/Upgrade r");
					
					cameraControl.MoveCamera(rc.transform.position, 8);
					
					nextPurchase++;
					scoreManager.UpdateNextPurchase(0);
					
					StartCoroutine(mainControls.ShowAlert("Recycling", 0.8f));
				}else if(nextPurchase==1&&cityUpgradeLevel==1)
				{
					if(tr.root.FindChild("Building Placement(Clone)"))
					{
						Destroy(tr.root.FindChild("Building Placement(Clone)").gameObject);
						Resources.UnloadUnusedAssets();
					}
					nextPurchase++;
					scoreManager.UpdateNextPurchase(0);

					StartCoroutine(mainControls.ShowAlert("TelraDex Announcement", 0));
				}
			} else if(city==2&&nextPurchase==0)
			{
				Transform p=GameObject.Find("Landfill").transform;
				GameObject ms=(GameObject)Instantiate(buildingPlacement, p.position+new Vector3(0, 6, 0), p.rotation);
				ms.transform.parent=tr.root;
				BuildingPlacement b=ms.GetComponent<BuildingPlacement>();
				b.BuildingType=buildingT.Metrosense;
				b.Building=metroSense;
				b.Rot=Quaternion.identity;
				b.transform.GetChild(0).renderer.material=(Material)Resources.Load("Materials/Upgrade ms");
				
				cameraControl.MoveCamera(ms.transform.position, 8);
				
				nextPurchase++;
				scoreManager.UpdateNextPurchase(0);
				
				StartCoroutine(mainControls.ShowAlert("MetroSense", 0.8f));
			}else if(city==3)
			{
				if(nextPurchase==0)
				{
					scaleTaifunUpgrade.SetActive(true);
					cameraControl.MoveCamera(GameObject.Find("Start Position Metro").transform.position, 9);
					nextPurchase++;
					scoreManager.UpdateNextPurchase(purchases[nextPurchase]);
					StartCoroutine(mainControls.ShowAlert("MetroTaifun Extension1", 0.8f));
				}else if(nextPurchase==1&&upgradeLevel==1)
				{
					scaleTaifunUpgrade.SetActive(true);
					cameraControl.MoveCamera(GameObject.Find("Start Position Metro").transform.position, 9);
					nextPurchase++;
					scoreManager.UpdateNextPurchase(0);
					StartCoroutine(mainControls.ShowAlert("MetroTaifun Extension2", 0.8f));
				}
			}
		}
	}

	/// <summary>
	/// Shown while a station extension can be bought. ExtendMT hides it again.
	/// </summary>
	public GameObject scaleTaifunUpgrade;
	public GameObject mtu1;
	public GameObject mtu2;
	
	/// <summary>
	/// Number of ExtendMT calls since the last reset or checkpoint load.
	/// </summary>
	private int upgradeLevel=0;
	
	public Transform scaleTaifun;
	/// <summary>
	/// upgradesAvailable is clamped to 0..100 before 18 is added, so it ends between 18 and 118.
	/// </summary>
	public void ExtendMT()
	{
		upgradesAvailable=Mathf.Clamp(upgradesAvailable, 0, 100);
		upgradesAvailable+=18;
		upgradeLevel++;
		StartCoroutine(ScaleStation(scaleTaifun.localScale));
		scaleTaifunUpgrade.SetActive(false);
		scaleTaifun.parent.GetComponent<UpgradeArea>().ToggleRange(true);
	}
	
	/// <summary>
	/// Widens the station along x by 0.015 every 0.03 s. The first extension adds 0.35, which takes
	/// 24 steps and about 0.72 s; later ones add 0.7. The loop tests "less than", so the final
	/// width can overshoot by up to 0.015. After that, mtu1 or mtu2 is shown.
	/// </summary>
	private IEnumerator ScaleStation(Vector3 ls)
	{
		float scalePlus;
		if(upgradeLevel==1)
		{
			scalePlus=0.35f;
		}else
		{
			scalePlus=0.7f;
		}
		
		while(scaleTaifun.localScale.x<ls.x+scalePlus)
		{
			scaleTaifun.localScale+=new Vector3(0.015f, 0, 0);
			yield return new WaitForSeconds(0.03f);
		}
		
		if(upgradeLevel==1)
		{
			mtu1.SetActive(true);
		}else
		{
			mtu2.SetActive(true);
		}

	}

	/// <summary>
	/// Starts a new pass each time, even if the previous pass is still waiting between buildings.
	/// </summary>
	private void TickCheck()
	{
		StartCoroutine(TickCheckC(0.04f));
		
	
	}
	
	/// <summary>
	/// Only alert 0 in city 1 is handled. Its object goes to the front of ongoingAlerts, where
	/// LoadChekPoint looks for it.
	/// </summary>
	public void Alert(int alert)
	{
		if(city==1)
		{
			if(alert==0)
			{
				ongoingAlerts.Insert(0, Instantiate(recyclingAlert) as GameObject);
				alertRed.texture=(Texture)Resources.Load("Alerts/Mandatory Recycling");
				alertRed.gameObject.SetActive(true);
			}
		}
	}
	
	private IEnumerator TickCheckC(float delay)
	{
		if(city==1)
		{
			// Only the city-1 alert checks respect pause. Cars and the visibility pass below still
			// run while paused.
			if(!PauseManager.paused)
			{
				if(!alerted[0])
				{
					if(population>490)
					{
						alerted[0]=true;
						StartCoroutine(mainControls.ShowAlert("New Regulations", 0));
					}
				}
				if(cityUpgradeLevel==3)
				{
					mtTimer+=3.5f;
				}
				if(mtTimer>80&&!alerted[1])
				{
					roadBlock.SetActive(true);
					roadBlock.GetComponent<BuildAnimEnabler>().Build();
					cameraControl.MoveCamera(roadBlock.transform.position, 7);
					//Notify the player of the changes
					StartCoroutine(mainControls.ShowAlert("Road Work", 0.6f));
					alerted[1]=true;
				}
			}
			
		}
		// A population of 700 gives 5 cars. Only one car is added per call, so a larger gap closes
		// over several calls.
		int carCount=(int)population/140;
		if(carCount>cars)
		{
			GameObject g=Instantiate(car, tr.position, Quaternion.identity) as GameObject;
			g.transform.parent=transform.root;
			g.GetComponent<AIVehicle>().Setup(tr.position,this);
			cars++;
		}
		// Reveals are spread out by waiting delay after each object shown and delay*0.01 after
		// each object hidden.
		int i=0;
		while(i<buildingArray.Count)
		{
			if(!buildingArray[i].activeInHierarchy)
			{
				if(Mathf.Abs((buildingArray[i].transform.position-tr.position).sqrMagnitude)<x*x)
				{
					buildingArray[i].SetActive(true);
					BuildCost bc=buildingArray[i].GetComponent<BuildCost>();
					if(bc)
					{
						capacity+=bc.capacity;
					}
					bc=null;
					BuildAnimEnabler bae=buildingArray[i].GetComponent<BuildAnimEnabler>();
					if(bae)
					{
						bae.Build();
					}
					bae=null;
					GarbagePoint gp=buildingArray[i].GetComponent<GarbagePoint>();
					if(gp)
					{
						// City 1 upgrades a newly shown garbage point to match the highest
						// facility present. Cities 2 and 3 always use level 1.
						if(city==1)
						{
							if(transform.root.FindChild("Waste Station Small(Clone)"))
							{
								gp.Upgrade(3, true);
							}else if(transform.root.FindChild("Metrosense(Clone)"))
							{
								gp.Upgrade(2, true);
							}else if(transform.root.FindChild("Recycling Center(Clone)"))
							{
								gp.Upgrade(1, true);
							}
						}
						else if(city==2)
						{
							gp.Upgrade(1, true);
						}
						else if(city==3)
						{
							gp.Upgrade(1, true);
						}
					}
					gp=null;
					
					yield return new WaitForSeconds(delay);
				}
			}else if(Mathf.Abs((buildingArray[i].transform.position-tr.position).sqrMagnitude)>x*x)
			{
				buildingArray[i].SetActive(false);
				yield return new WaitForSeconds(delay*0.01f);
			}
			i++;
		}
		CheckCam();
	}


	public void TickCheckCblock()
	{
		// Builds every unbuilt spawn at once, then redoes visibility and capacity. built holds the
		// list size before this call's additions, which the capacity loop below relies on.
		x=(population+25)*0.6f;
		int built=buildingArray.Count;
		int carCount=(int)population/140;
		if(carCount>cars)
		{
			GameObject g=Instantiate(car, tr.position, Quaternion.identity) as GameObject;
			g.transform.parent=transform.root;
			g.GetComponent<AIVehicle>().Setup(tr.position,this);
			cars++;
		}
		for(int i=0; i<buildingSpawns.Count; i++)
		{
			if(builded[i]==0)
			{
				string name=buildingSpawns[i].name;
				// The kind is chosen by substrings of the spawn name, tested in this order. A name
				// matching several kinds takes the first.
				if(name.Contains("Garbage") || name.Contains("inlet"))
				{
					GameObject newGarbagePoint=(GameObject)Instantiate(garbagePoint, new Vector3(buildingSpawns[i].position.x, buildingSpawns[i].position.y, buildingSpawns[i].position.z), buildingSpawns[i].rotation);
					newGarbagePoint.transform.parent=tr.root;
					garbagePoints.Add(newGarbagePoint);
					buildingArray.Add(newGarbagePoint);
					GarbagePoint gp=newGarbagePoint.GetComponent<GarbagePoint>();
					// Dummy points in city 3 go straight to level 3 and are flagged. The facility
					// check below may call Upgrade again.
					if(city==3&&name.Contains("dummy"))
					{
						gp.Upgrade(3, true);
						gp.dummy=true;
					}
					if(transform.root.FindChild("Waste Station Small(Clone)"))
					{
						gp.Upgrade(3, true);
					}else if(transform.root.FindChild("Metrosense(Clone)"))
					{
						gp.Upgrade(2, true);
					}else if(transform.root.FindChild("Recycling Center(Clone)"))
					{
						gp.Upgrade(1, true);
					}
					newGarbagePoint=null;
					gp=null;
					builded[i]=2;
				}
				else if(name.Contains("talo") || name.Contains("build"))
				{
					int variation=Random.Range(0, buildings.Length);
					bc=buildingColors[Random.Range(0, buildingColors.Length-1)];
					
					// Exactly one digit is read after "size=" or "color=". For example, "build
					// size=2 color=4" uses buildings[2] and buildingColors[4].
					if(name.Contains("size="))
					{
						variation=int.Parse(name.Substring(name.IndexOf("size=")+5, 1));
					}
					if(name.Contains("color="))
					{
						bc=buildingColors[int.Parse(name.Substring(name.IndexOf("color=")+6,1))];
					}
					GameObject newBuilding=(GameObject)Instantiate(buildings[variation], new Vector3(buildingSpawns[i].position.x, buildingSpawns[i].position.y-0.4f, buildingSpawns[i].position.z), buildingSpawns[i].rotation);
					
					// Variation 0 gets a different mesh 30% of the time. It is drawn from
					// variations1 starting at index 1, so index 0 is never chosen here.
					if(variation==0&&Random.Range(0, 100)<30)
					{
						int variation1=Random.Range(1, variations1.Length);
						newBuilding.GetComponent<MeshFilter>().sharedMesh=variations1[variation1];
						
					}
					
					newBuilding.GetComponent<BuildCost>().skipCost=true;
					newBuilding.transform.parent=tr.root;
					SetColor(newBuilding, bc);
					buildingArray.Add(newBuilding);
					
					builded[i]=1;
					newBuilding=null;
				}else if(name.Contains("tree"))
				{
					GameObject newBuilding=(GameObject)Instantiate(tree, new Vector3(buildingSpawns[i].position.x, buildingSpawns[i].position.y-0.4f, buildingSpawns[i].position.z), Quaternion.Euler(new Vector3(-90, Random.Range(0,360), 0)));
					newBuilding.transform.parent=tr.root;
					buildingArray.Add(newBuilding);
					builded[i]=5;
					newBuilding=null;
				}else if(name.Contains("Eduskunta"))
				{
					GameObject newBuilding=(GameObject)Instantiate(townHall, new Vector3(buildingSpawns[i].position.x, buildingSpawns[i].position.y-0.4f, buildingSpawns[i].position.z), buildingSpawns[i].rotation);
					newBuilding.transform.parent=tr.root;
					buildingArray.Add(newBuilding);
					builded[i]=6;
					newBuilding=null;
				}else if(name.Contains("Cube"))
				{
					GameObject newBuilding=(GameObject)Instantiate(bench, new Vector3(buildingSpawns[i].position.x, buildingSpawns[i].position.y-0.4f, buildingSpawns[i].position.z), buildingSpawns[i].rotation);
					newBuilding.transform.parent=tr.root;
					buildingArray.Add(newBuilding);
					builded[i]=7;
					newBuilding=null;
				}else if(name.Contains("keinu"))
				{
					GameObject newBuilding=(GameObject)Instantiate(swing, new Vector3(buildingSpawns[i].position.x, buildingSpawns[i].position.y, buildingSpawns[i].position.z), buildingSpawns[i].rotation);
					newBuilding.transform.parent=tr.root;
					buildingArray.Add(newBuilding);
					builded[i]=8;
					newBuilding=null;
				}else if(name.Contains("Silta"))
				{
					GameObject newBuilding=(GameObject)Instantiate(bridge, new Vector3(buildingSpawns[i].position.x, buildingSpawns[i].position.y, buildingSpawns[i].position.z), buildingSpawns[i].rotation);
					newBuilding.transform.parent=tr.root;
					buildingArray.Add(newBuilding);
					builded[i]=9;
					newBuilding=null;
				}
			}
		}
		// Combines everything under this object's parent for static batching, after all colours
		// have been set.
		StaticBatchingUtility.Combine(buildingArray.ToArray(), transform.parent.gameObject);
		
		for(int i=0; i<buildingArray.Count; i++)
		{
			// Everything is switched off first and then switched back on if it lies inside the
			// radius. Only a building that was off, or was built in this call, adds its capacity.
			bool counted=i<built&&buildingArray[i].activeSelf;
			buildingArray[i].SetActive(false);
			if(Mathf.Abs((buildingArray[i].transform.position-tr.position).sqrMagnitude)<x*x)
			{
				buildingArray[i].SetActive(true);
				BuildCost bc=buildingArray[i].GetComponent<BuildCost>();
				if(bc&&!counted)
				{
					capacity+=bc.capacity;
					bc=null;
				}
			}
		}
		
		CheckCam();
		// The radar receives the city again so it sees the newly added garbage points.
		FindObjectOfType<GarbageRadar>().UpdateCity(this);
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Reading meshFilter.mesh gives this object its own mesh instance, so the colour does not
	/// spread to other objects that share the prefab mesh. Every vertex gets the same colour.
	/// </summary>
	private void SetColor(GameObject g, Color32 color)
	{
		MeshFilter meshFilter = g.GetComponent<MeshFilter>();
		Mesh mesh = meshFilter.mesh;
		Vector3[] vertices = mesh.vertices;
		Color32[] colours = new Color32[vertices.Length];
		
		// Change color of vertices here
		for (int i = 0; i < vertices.Length; i++)
		{
			colours[i] = color;
		}
		mesh.colors32 = colours;
	}
	
	/// <summary>
	/// Highest checkpoint saved. A lower number is ignored and an equal number overwrites the
	/// snapshot. For example, saving 2 and then 1 keeps the checkpoint 2 data.
	/// </summary>
	[HideInInspector]
	public int lastCheckpoint=0;
	
	/// <summary>
	/// Snapshot written by SaveCheckPoint and read back by LoadChekPoint.
	/// </summary>
	private int cppopulation;
	private int cpcapacity;
	private int cpnextPurchase;
	private int cpupgradesAvailable;
	private int cpupgradeLevel;
	private int cpcityUpgradeLevel;
	private int cpemissions;
	private int cploan;
	private bool cpmtu1;
	private bool cpmtu2;
	private Vector3 cpscaleTaifun;
	
	public void SaveCheckPoint(int checkPoint)
	{
		
		if(lastCheckpoint>checkPoint)
		{
			return;
		}
		
		lastCheckpoint=checkPoint;
		
		cppopulation=(int)population;
		
		cpcapacity=capacity;
		
		cpnextPurchase=nextPurchase;
		
		cpemissions=(int)scoreManager.emissions;
		
		cploan=scoreManager.loan;
		
		cpcityUpgradeLevel=cityUpgradeLevel;
		
		if(city==3)
		{
			cpupgradesAvailable=upgradesAvailable;
		}else
		{
			// Outside city 3 the stored upgrade count is always 100.
			cpupgradesAvailable=100;
		}
		
		cpupgradeLevel=upgradeLevel;

		
		if(scaleTaifun)
		{
			cpscaleTaifun=scaleTaifun.localScale;
			
			cpmtu1=mtu1.activeInHierarchy;
			cpmtu2=mtu2.activeInHierarchy;
		}
	}
	
	public void LoadChekPoint(int checkPoint)//..loads the city to how it was at the checkPoint number, 1-> build 1, 2-> build 2
	{
		scoreManager.roadBlocked=false;
		
		population=cppopulation;
		
		capacity=cpcapacity;
		
		nextPurchase=cpnextPurchase;
		upgradesAvailable=cpupgradesAvailable;
		upgradeLevel=cpupgradeLevel;

		cityUpgradeLevel=cpcityUpgradeLevel;

		mtTimer=0;
		cars=0;
		// Money, odor and score are zeroed rather than restored. Only the loan and emissions come
		// from the snapshot.
		scoreManager.money=0;
		scoreManager.loan=cploan;
		
		scoreManager.emissions=cpemissions;
		
		scoreManager.odor=0;
		
		scoreManager.score=0;
		
		scoreManager.UpdateOdor(0.0001f);
		
		//Disable alerts
		UIControl ui=FindObjectOfType<UIControl>();
		ui.alert.gameObject.SetActive(false);
		ui.alertRed.gameObject.SetActive(false);

		GarbageTruckControl[] gt=FindObjectsOfType<GarbageTruckControl>();
		for(int i=0; i<gt.Length; i++)
		{
			gt[i].Unload();
		}
		
		x=(population+25)*0.6f;
		
		roadMask.gameObject.SetActive(true);

		if(scaleTaifun)
		{
			scaleTaifun.localScale=cpscaleTaifun;
			mtu1.SetActive(cpmtu1);
			mtu2.SetActive(cpmtu2);
		}
		
		
		//City Cars
		GameObject[] cityCars=GameObject.FindGameObjectsWithTag("CityCar");
		if(cityCars!=null)
		{
			for(int i=0;i<cityCars.Length;i++)
			{
				Destroy(cityCars[i]);
				cityCars[i]=null;
			}
		}
		//Building Placements
		GameObject[] buildingPlacements=GameObject.FindGameObjectsWithTag("Building Placement");
		if(buildingPlacements!=null)
		{
			for(int i=0;i<buildingPlacements.Length;i++)
			{
				Destroy(buildingPlacements[i]);
				buildingPlacements[i]=null;
			}
		}
		// In city 1, checkpoint 1 maps to garbage level 0 and checkpoint 2 to level 1. All other
		// cases use 0.
		int pointUpgradeLevel=0;
		if(city==1)
		{
			if(checkPoint==1)
			{
				pointUpgradeLevel=0;
			}
			if(checkPoint==2)
			{
				pointUpgradeLevel=1;
			}
			alerted[1]=false;
			roadBlock.SetActive(false);
		}
		
		for(int i=0; i<garbagePoints.Count; i++)
		{
			if(Mathf.Abs((garbagePoints[i].transform.position-tr.position).sqrMagnitude)<x*x)
			{
				// Points inside the radius are only raised to the checkpoint level, never lowered.
				// Every point is emptied, wherever it is.
				if(garbagePoints[i].GetComponent<GarbagePoint>().UpgradeLevel<pointUpgradeLevel)
				{
					garbagePoints[i].GetComponent<GarbagePoint>().Upgrade(pointUpgradeLevel, true);
				}
			}
			garbagePoints[i].GetComponent<GarbagePoint>().Empty();
		}
		
		if(checkPoint==1)//No Recycling
		{
			GameObject r=GameObject.FindGameObjectWithTag("Recycling Center");
			GameObject m=GameObject.FindGameObjectWithTag("Metrosense");
			if(r)
			{
				r.GetComponent<UpgradeArea>().ToggleRange(true);
			}
			if(m)
			{
				Destroy(m);
				m=null;
			}
			if(city==1)
			{
				// Replaces the front alert object with a new recycling alert and marks alert 0 as
				// already shown.
				if(ongoingAlerts.Count>0)
				{
					Destroy(ongoingAlerts[0]);
					ongoingAlerts[0]=null;
					ongoingAlerts.RemoveAt(0);
					alerted[0]=true;
					ongoingAlerts.TrimExcess();
					ongoingAlerts.Insert(0, Instantiate(recyclingAlert) as GameObject);
				}
				
				scoreManager.loan=0;
				scoreManager.ToggleLoan(false, false);
			}
		}else if(checkPoint==2)//No Landfill
		{
			if(city==1)
			{
				GameObject ws=GameObject.FindGameObjectWithTag("Waste Station");
				
				if(ongoingAlerts.Count>0)
				{
					Destroy(ongoingAlerts[0]);
					ongoingAlerts[0]=null;
					ongoingAlerts.RemoveAt(0);
					ongoingAlerts.TrimExcess();
					// Alert 0 counts as shown only when a waste station exists, so without one it
					// can fire again.
					if(ws)
					{
						alerted[0]=true;
					}
					else
					{
						alerted[0]=false;
					}
				}

				if(scoreManager.loan>0)
				{
					scoreManager.ToggleLoan(true, true);
				}
			}
			
			GameObject station=GameObject.FindGameObjectWithTag("Waste Station");
			if(station)
			{
				station.GetComponent<UpgradeArea>().ToggleRange(true);
			}
		}else if(checkPoint==3)
		{
			// Checkpoint 3 needs an object tagged "Metrosense" in the scene.
			GameObject.FindGameObjectWithTag("Metrosense").GetComponent<UpgradeArea>().ToggleRange(true);
		}
		
		// One mask step, then a full rebuild and visibility pass using the restored radius.
		ScaleTick();
		
		TickCheckCblock();
		
		for(int i=0; i<buildingArray.Count; i++)
		{
			if(!buildingArray[i].activeInHierarchy)
			{
				if(Mathf.Abs((buildingArray[i].transform.position-tr.position).sqrMagnitude)<x*x)
				{
					if(buildingArray[i].GetComponent<BuildCost>())
					{
						capacity+=buildingArray[i].GetComponent<BuildCost>().capacity;
					}
					if(buildingArray[i].GetComponent<BuildAnimEnabler>())
					{
						buildingArray[i].GetComponent<BuildAnimEnabler>().Build();
					}
					buildingArray[i].SetActive(true);
				}
			}else if(Mathf.Abs((buildingArray[i].transform.position-tr.position).sqrMagnitude)>x*x)
			{
				buildingArray[i].SetActive(false);
			}
		}
		
		cameraControl.Controllable=true;
		
		Resources.UnloadUnusedAssets();
		// Forces a collection after the unload, once the checkpoint has been restored.
		System.GC.Collect();
	}
	
	public void CheckCam()
	{
		// For example, with ScreenRatio 1 and x 75: 75*0.2+15=30, which lies inside the 23..50
		// range, so maxFov becomes 30. The camera's range follows the radius.
		cameraControl.maxFov=Mathf.Clamp(x*0.2f+cameraControl.ScreenRatio*15, 8+cameraControl.ScreenRatio*15, 10+cameraControl.ScreenRatio*40);
		cameraControl.range=x;
	}
}
