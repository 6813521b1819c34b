/*
 * Completes a pending upgrade building. It picks a price by building type and refuses when there
 * is not enough money. Otherwise it spawns the construction, charges money, records the
 * investment, unlocks trucks and HUD items, raises the city upgrade level, saves a checkpoint and
 * removes the placement marker.
 */
using UnityEngine;

public class BuildingPlacement : MonoBehaviour {
	
	buildingT buildingType;
	GameObject building;
	Quaternion rot;
	
	public GameObject Building
	{
		get { return building; }
       set { building = value; }
    }
	
	public Quaternion Rot
	{
		get { return rot; }
		set { rot = value; }
	}
	
	public buildingT BuildingType
	{
		get { return buildingType; }
		set { buildingType = value; }
	}
	
	public void Build()
	{
		// Restores normal game speed before building.
		Time.timeScale = 1;
		
		ScoreManager scm = FindObjectOfType<ScoreManager>();
		MainControls mc = FindObjectOfType<MainControls>();
		CityBuilder cb = FindObjectOfType<CityBuilder>();

		// Types other than the three below cost 0 and then pass through without building anything.
		int costadd = 0;

		if (buildingType == buildingT.RecyclingCenter)
			costadd = 20000;
		
		if (buildingType == buildingT.Metrosense)
			costadd = 20000;
		
		if (buildingType == buildingT.Taifun)
			costadd = 25000;

		// Money must exceed the price; exactly 20000 for a recycling center is refused with an
		// alert.
		if (scm.money <= costadd)
		{
			StartCoroutine(mc.ShowAlert("Not Enough Money", 0));

			return;
		}

		if (buildingType == buildingT.RecyclingCenter)
		{
			// Spawns the building below ground at y -8, at this marker's x and z, under the scene
			// root.
			GameObject construction = Instantiate(building, new Vector3(transform.position.x, -8, transform.position.z), building.transform.rotation)as GameObject;
			construction.transform.parent = transform.root;
             construction = null;
			 
			 mc.Alerted("RecyclingT");

			scm.UpdateMoney(-costadd);
			scm.UpdateInvestments(costadd);
			
			Transform hud = GameObject.Find("Truck HUD").transform;
			// The recycling center unlocks trucks 1 and 2 and their bio, paper and load HUD
			// entries.
			mc.garbageTrucks[1].gameObject.SetActive(true);
			mc.garbageTrucks[2].gameObject.SetActive(true);
			hud.FindChild("2 waste bio").gameObject.SetActive(true);
			hud.FindChild("3 waste paper").gameObject.SetActive(true);
			hud.FindChild("load2").gameObject.SetActive(true);
			hud.FindChild("load3").gameObject.SetActive(true);

		    AudioManager.PlayAudio(AudioManager.UI_Upgrade);
			FindObjectOfType<CityBuilder>().cityUpgradeLevel = 1;
			// Saves checkpoint 1 at upgrade level 1; the other branches save 3 for level 2 and 2
			// for level 3.
			cb.SaveCheckPoint(1);
		
			if (ScoreManager.city == 1)
			    mc.PlayVideo(4);
		
			// Destroying the marker means one Build call completes a single upgrade.
			Destroy(this.gameObject);
			Resources.UnloadUnusedAssets();
		}
		
		if (buildingType == buildingT.Metrosense)
		{
			GameObject construction = Instantiate(building, new Vector3(transform.position.x, -8, transform.position.z), building.transform.rotation)as GameObject;
			construction.transform.parent = transform.root;
             construction = null;
			
			mc.Alerted("IxbeLorT");
			
			scm.UpdateMoney(-costadd);
			scm.UpdateInvestments(costadd);
			
			// Unlocks truck 3 and its HUD entries.
			mc.garbageTrucks[3].gameObject.SetActive(true);
			Transform hud = GameObject.Find("Truck HUD").transform;
			hud.FindChild("4 waste ixbelor").gameObject.SetActive(true);
			hud.FindChild("load4").gameObject.SetActive(true);
			
		    AudioManager.PlayAudio(AudioManager.UI_Upgrade);
			FindObjectOfType<CityBuilder>().cityUpgradeLevel = 2;
			cb.SaveCheckPoint(3);
			
			Destroy(this.gameObject);
			Resources.UnloadUnusedAssets();
		}
		
		if (buildingType == buildingT.Taifun)
		{
			// This building is spawned deeper, at y -16.
			GameObject construction = Instantiate(building, new Vector3(transform.position.x, -16, transform.position.z), building.transform.rotation)as GameObject;
			construction.transform.parent = transform.root;
             construction = null;

			mc.Alerted("TelraDexT");
			
			scm.UpdateMoney(-costadd);
			scm.UpdateInvestments(costadd);
			
		    AudioManager.PlayAudio(AudioManager.UI_Upgrade);
			FindObjectOfType<CityBuilder>().cityUpgradeLevel = 3;
			cb.SaveCheckPoint(2);
			// This branch also shows the checkpoint alert.
			cb.checkpointAlert.SetActive(true);
			
			Destroy(this.gameObject);
			Resources.UnloadUnusedAssets();
		}
		
	}
	
}
