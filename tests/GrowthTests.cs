/*
 * Runs city 1 after a short paper phase and checks how population, buildings, money and score
 * grow, and how points fill, raise odour and drain. It also covers the tutorials and free
 * upgrades, checkpoints saved and reloaded across reopenings, the level 3 road block, the radar
 * and each video. City opens the scene; P, Cut and Built read back a point, a hud's fill and built
 * clones; Reopen repeats the way back through the paper.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GrowthTests
{
	/// <summary>After 0.6 s of the paper (cities 2 and 3 place their background recycling centres), opens city 1 as NewsPaper does (Setup, Disable for the others, bounds), then the paper closes.</summary>
	static Scene City(float population = 100)
	{
		Scene s = Scene.Game();
		Host.Run(0.6f);
		ScoreManager.city = 1;
		s.builders[0].population = population;
		s.cities[0].Setup();
		s.cities[1].Disable(false);
		s.cities[2].Disable(false);
		s.cameraControl.SetBounds();
		s.paper.gameObject.SetActive(false);
		return s;
	}

	static GarbagePoint P(Scene s, int i)
	{
		return s.builders[0].garbagePoints[i].GetComponent<GarbagePoint>();
	}

	static float Cut(GarbagePoint p, int i)
	{
		return p.wasteHuds[i].material.GetFloat("_Cutoff");
	}

	static GameObject[] Built(Scene s, string name)
	{
		// Searches only direct children of city 1 by the clone name Instantiate gives, so deeper
		// objects are not found.
		return s.cities[0].transform.Cast<Transform>().Where(t => t.name == name + "(Clone)").Select(t => t.gameObject).ToArray();
	}

	[Fact]
	public void TheCityBuildsItsSpawnsShowsTheRadiusGrowsPaysAndSendsCars()
	{
		// At population 40 under capacity 50, city 1 shows two houses, the first active and blue
		// in every vertex colour. There is one of each other spawn, and only the first point.
		Scene s = City(40);
		CityBuilder cb = s.builders[0];
		s.main.Alerted("Start");
		s.score.loan = 1000;
		GameObject[] houses = Built(s, "talo");
		Assert.Equal(2, houses.Length);
		Assert.True(houses[0].activeSelf);
		Assert.False(houses[1].activeSelf);
		Assert.All(houses[0].GetComponent<MeshFilter>().mesh.colors32, c => Assert.Equal(new Color32(0, 0, 255, 255), c));
		foreach (string n in new[] { "Tree", "Town Hall", "Bench", "Swing", "Bridge" })
			Assert.True(Built(s, n).Single().activeSelf);
		Assert.True(P(s, 0).gameObject.activeSelf);
		Assert.False(P(s, 1).gameObject.activeSelf);
		Assert.Equal(50, cb.Capacity);
		// One frame raises the population to 41, takes 50 off the 1000 loan, and shows money as
		// 4988 and the capacity.
		Host.Frame();
		Assert.Equal(41, cb.population);
		Assert.Equal(950, s.score.loan);
		Assert.Equal("4988", s.score.moneyText.text);
		Assert.Equal(cb.Capacity.ToString(), s.score.capacityText.text);
		// By 7.5 s the population is at 48 to capacity plus one, the second point shows, the road
		// mask is past scale 5 and a score is displayed.
		Host.Run(7.5f);
		Assert.InRange(cb.population, 48, cb.Capacity + 1);
		Assert.True(P(s, 1).gameObject.activeSelf);
		Assert.True(cb.roadMask.localScale.x > 5);
		Assert.True(s.score.score > 0);
		Assert.Equal(s.score.score.ToString(), s.score.scoreText.text);
		int money = s.score.money;
		// Odour 10 drains more than 100 money in 1.4 s.
		s.score.odor = 10;
		Host.Run(1.4f);
		Assert.True(s.score.money < money - 100);
		// No car runs at this population. At 300 one appears within 3.5 s and, half a second
		// later, has a path and has moved.
		Assert.Empty(Built(s, "Car"));
		cb.population = 300;
		Host.Run(3.5f);
		NavMeshAgent car = Built(s, "Car").Single().GetComponent<NavMeshAgent>();
		Vector3 at = car.transform.position;
		Host.Run(0.5f);
		Assert.True(car.hasPath);
		Assert.NotEqual(at, car.transform.position);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void PointsFillByLevelAndDifficultyRaiseOdourAndDrainThroughTheirTubes()
	{
		Scene s = City();
		GarbagePoint a = P(s, 0), b = P(s, 1);
		// Point b goes to level 1, and difficulty 2 is pushed into the builder before the run.
		b.Upgrade(1, true);
		ScoreManager.difficulty = 2;
		s.builders[0].UpdateDifficulty();
		// Each point fills once by 4.4 s and not again before 6 s.
		Host.Run(4.9f);
		// Each hud should hold its share × 1.9 / 20: a's first hud 1.1 × 1.9 / 20 = 0.1045, and
		// b's three huds 0.0665, 0.057 and 0.0475.
		Assert.Equal(1.1f * 1.9f / 20, Cut(a, 0), 4);
		Assert.Equal(0.7f * 1.9f / 20, Cut(b, 0), 4);
		Assert.Equal(0.6f * 1.9f / 20, Cut(b, 1), 4);
		Assert.Equal(0.5f * 1.9f / 20, Cut(b, 2), 4);
		s.score.odor = 3.49f;
		// Setting 11 twice leaves odour at 3.49, while 19 twice adds 0.048 to 3.538 with the
		// status still neutral; at 5.69, one more 19 turns it angry.
		a.Unsorted = 11;
		a.Unsorted = 11;
		Assert.Equal(3.49f, s.score.odor);
		a.Unsorted = 19;
		a.Unsorted = 19;
		Assert.Equal(3.538f, s.score.odor, 4);
		Assert.Equal("neutral", s.score.peopleStatus.texture.name);
		s.score.odor = 5.69f;
		a.Unsorted = 19;
		Assert.Equal("angry", s.score.peopleStatus.texture.name);
		// At level 3 with 15 unsorted the fourth hud shows. Within 150 frames the tube's cutoff
		// rises above -0.4 at queue 3001 with the hud under 0.75; within 100 more it is back at
		// -0.4, with the point under 2.
		a.Upgrade(3, true);
		a.Unsorted = 15;
		Assert.True(a.wasteHuds[3].gameObject.activeInHierarchy);
		Material tube = a.wasteHuds[3].transform.GetChild(0).renderer.material;
		for (int i = 0; i < 150 && tube.GetFloat("_Cutoff") <= -0.4f; i++)
			Host.Frame();
		Assert.Equal(3001, tube.renderQueue);
		Assert.True(Cut(a, 3) < 0.75f);
		for (int i = 0; i < 100 && tube.renderQueue == 3001; i++)
			Host.Frame();
		Assert.Equal(-0.4f, tube.GetFloat("_Cutoff"));
		Assert.True(a.Unsorted < 2);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void TutorialsRunFromWelcomeToStartAndEndWithTheFreeUpgrades()
	{
		Scene s = City();
		s.main.StartCoroutine(s.main.ShowAlert("Welcome", 0));
		Host.Frame();
		// Each step: close the alert, or tap the road beside the arrow so that the truck drives to it.
		for (int i = 0; i < 9 && PlayerPrefs.GetInt("SeenTutorial") == 0; i++)
		{
			if (s.ui.alert.gameObject.activeSelf)
				Scene.Tap(s.ui.alert);
			else
				Scene.Tap(Camera.main, s.main.tutorialTarget - new Vector3(0, 0, 3.5f));
			Host.Run(2.5f);
		}
		Host.Run(1);
		// The run must end on the Start alert with tutorial 1 shown, the city set up and the
		// tutorial's second point holding at least 20.
		Assert.Equal("Start", s.ui.alert.texture.name);
		Assert.Equal(1, s.tutorial.tutorialShown);
		Assert.False(PauseManager.tutorial);
		Assert.True(s.main.Setup[0]);
		Assert.True(s.tutorial.garbagePoints[1].GetComponent<GarbagePoint>().Unsorted >= 20);
		GarbagePoint a = P(s, 0);
		Transform upgrade = a.transform.FindChild("GarbageHud").FindChild("Upgrade");
		Scene.Tap(s.ui.alert);
		string[] starts = { "Recycling Upgrade", "TelraDex Upgrade" }, buildings = { "Recycling Center", "Waste Station Small" };
		// For each building, its start alert pauses for a tutorial. A tap on point a's upgrade
		// then gives level 1, then 3, moves the tutorial on, books no investment and shows the
		// truck button.
		for (int t = 0; t < 2; t++)
		{
			Object.Instantiate(s[buildings[t]], new Vector3(30, -8, -20), Quaternion.identity);
			Host.Frame();
			s.main.Alerted(starts[t]);
			Host.Run(1);
			Assert.True(PauseManager.tutorial);
			Scene.Tap(s.ui.alert);
			Host.Run(1);
			Scene.Tap(Camera.main, upgrade.position);
			Assert.Equal(t * 2 + 1, a.UpgradeLevel);
			Assert.Equal(t + 2, s.tutorial.tutorialShown);
			Assert.False(PauseManager.tutorial);
			Assert.Equal(0, s.score.investments);
			Assert.True(s.ui.activateTrucksButton.gameObject.activeSelf);
		}
		// Four seconds later the first video has played.
		Host.Run(4);
		Assert.Equal("1_telradex_vs_traditional_inlets.mp4", Host.moviePlayed);
		Assert.Empty(Host.errors);
	}

	// Back to the paper and into city 1 again, as UIControl.openNewsPaper and NewsPaper do.
	static void Reopen(Scene s)
	{
		s.paper.gameObject.SetActive(true);
		s.cities[0].Disable(true);
		foreach (CitySetup c in s.cities)
			c.SetEnabled();
		ScoreManager.city = 1;
		s.cities[0].Setup();
		s.paper.gameObject.SetActive(false);
	}

	[Fact]
	public void ABuildSavesACheckpointTheNextSetupLoadsAndAFinishedCityRestartsCleanly()
	{
		Scene s = City();
		CityBuilder cb = s.builders[0];
		s.main.Alerted("Start");
		s.score.money = 30000;
		// With 30000 and the start alert closed, the first placement builds and saves checkpoint 1
		// with the second truck on.
		Host.Run(1.2f);
		Scene.Tap(s.ui.alert);
		Host.Run(0.7f);
		Scene.Tap(Camera.main, GameObject.FindGameObjectWithTag("Building Placement").transform.position);
		Assert.Equal(1, cb.lastCheckpoint);
		Assert.True(s.trucks[1].gameObject.activeSelf);
		int capacity = cb.Capacity;
		Host.Run(8);
		// These changes come after the save. Reopen loads the checkpoint: population back at 100,
		// capacity and upgrade level 1 kept, score 0 and the point drained.
		cb.population = 250;
		P(s, 0).Unsorted = 15;
		Reopen(s);
		Assert.Empty(Host.errors);
		Assert.True(Built(s, "Recycling Center")[0].GetComponent<UpgradeArea>().Show);
		Assert.Equal(100, cb.population);
		Assert.Equal(capacity, cb.Capacity);
		Assert.Equal(1, cb.cityUpgradeLevel);
		Assert.Equal(0, s.score.score);
		Assert.True(P(s, 0).Unsorted < 2);
		Assert.NotNull(GameObject.FindGameObjectWithTag("Recycling Center"));
		// Checkpoint 2 with no waste station standing.
		cb.SaveCheckPoint(2);
		Reopen(s);
		Host.Run(1);
		s.trucks[0].UpdateRoute(new Vector3(0, 0, -30));
		Host.Run(1);
		// The win records Best1. The next Reopen restarts the city with 5000 money, score,
		// checkpoint and upgrade level at 0, and the setup flag cleared.
		s.main.Alerted("Win TelraDex");
		Assert.True(PlayerPrefs.GetInt("Best1") > 0);
		GameObject oldPoint = cb.garbagePoints[0];
		Reopen(s);
		Assert.Equal(5000, s.score.money);
		Assert.Equal(0, s.score.score);
		Assert.Equal(0, cb.lastCheckpoint);
		Assert.Equal(0, cb.cityUpgradeLevel);
		Assert.False(s.main.Setup[0]);
		// Two seconds on, the old point is destroyed and city 1 has no recycling center while
		// cities 2 and 3 keep theirs. City 1 has two level 0 points, the first truck at (-100, 0,
		// 0) and the next two off.
		Host.Run(2);
		Assert.False(oldPoint);
		Assert.Empty(Built(s, "Recycling Center"));
		Assert.True(s.cities[1].transform.FindChild("Recycling Center(Clone)") && s.cities[2].transform.FindChild("Recycling Center(Clone)"));
		Assert.Equal(2, cb.garbagePoints.Count);
		Assert.Equal(0, P(s, 0).UpgradeLevel);
		Assert.Equal(new Vector3(-100, 0, 0), s.trucks[0].transform.position);
		Assert.False(s.trucks[1].gameObject.activeSelf || s.trucks[2].gameObject.activeSelf);
		Assert.False(s.cities[0].finished);
		// After the restart, Completed records 999999 as Best1.
		s.score.score = 999999;
		Object.FindObjectOfType<HallOfFame>().Completed();
		Assert.Equal(999999, PlayerPrefs.GetInt("Best1"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void AtUpgradeLevelThreeTheRoadBlockStopsTrucksReroutesCarsAndTheScore()
	{
		Scene s = City(300);
		CityBuilder cb = s.builders[0];
		// With no purchases and upgrade level 3, the road block stays off through 76 s and is up
		// by 78 s, with the Road Work alert.
		cb.purchases = new int[0];
		s.main.Alerted("Start");
		cb.cityUpgradeLevel = 3;
		Host.Run(76);
		Assert.False(cb.roadBlock.activeSelf);
		Host.Run(2);
		Assert.True(cb.roadBlock.activeSelf);
		Assert.True(s.ui.alert.gameObject.activeSelf);
		Assert.Equal("Road Work", s.ui.alert.texture.name);
		Scene.Tap(s.ui.alert);
		Host.Run(0.7f);
		// After the alert the road under the block is hidden, and a car set just above the block
		// gets a new next corner within one frame.
		Assert.False(cb.roadBlock.GetComponent<RoadBlock>().road.activeSelf);
		NavMeshAgent car = Built(s, "Car")[0].GetComponent<NavMeshAgent>();
		Vector3 goal = car.path.corners[1];
		car.transform.position = cb.roadBlock.transform.position + new Vector3(0, 4.5f, 0);
		Host.Frame();
		Assert.NotEqual(goal, car.path.corners[1]);
		int score = s.score.score;
		// A truck sent to the block stops between x 30 and 40 and stays put on a new route; play
		// is not paused and the score is unchanged.
		s.trucks[0].UpdateRoute(cb.roadBlock.transform.position);
		Host.Run(3);
		Vector3 stop = s.trucks[0].transform.position;
		Assert.True(stop.x > 30 && stop.x < 40);
		s.trucks[0].UpdateRoute(new Vector3(0, 0, -30));
		Host.Run(1);
		Assert.Equal(stop, s.trucks[0].transform.position);
		Assert.False(PauseManager.paused);
		Assert.Equal(score, s.score.score);
		// Lifted again within half a second, the block leaves its road standing.
		cb.roadBlock.SetActive(false);
		cb.roadBlock.SetActive(true);
		cb.roadBlock.SetActive(false);
		Host.Run(1);
		Assert.True(cb.roadBlock.GetComponent<RoadBlock>().road.activeSelf);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void TheRadarLightsTheSideOfEachOffScreenPointAboveTwelve()
	{
		Scene s = City();
		Renderer[] arrows = Object.FindObjectOfType<GarbageRadar>().garbageIndicator;
		// Both points at 13 while on screen light no arrow.
		P(s, 0).Unsorted = 13;
		P(s, 1).Unsorted = 13;
		Host.Run(1);
		Assert.DoesNotContain(arrows, r => r.enabled);
		// Point 1 drops to 10, not above twelve. With the camera at x -100 only arrow 2 lights;
		// lifting point 1 to 13 lights arrow 1 as well.
		P(s, 1).Unsorted = 10;
		s.cameraControl.MoveCamera(new Vector3(-100, 0, 0), 8);
		Host.Run(4);
		Assert.Equal(new[] { false, false, true, false }, arrows.Select(r => r.enabled));
		P(s, 1).Unsorted = 13;
		Host.Run(0.5f);
		Assert.Equal(new[] { false, true, true, false }, arrows.Select(r => r.enabled));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void EachVideoPlaysMovesAndRestoresTheCameraAndRunsItsFollowUp()
	{
		Scene s = City();
		Transform cam = Camera.main.transform;
		Vector3 home = cam.localPosition;
		string[] movies = { "00__Tutorial", "1_telradex_vs_traditional_inlets", "2", "3__amendment_to_the_law", "4_traditional_to_recycling", "5_mt_esittely_aanestys", "mt_inlets_thankyou" };
		// Videos run from 6 down to 0. Only 0, 2, 3 and 4 take the camera off its rig; each plays
		// its file within 3.6 s, and 2.4 s later the camera is home on Rig with the video camera
		// off.
		for (int v = 6; v >= 0; v--)
		{
			s.main.PlayVideo(v);
			Host.Run(1);
			Assert.Equal(v == 0 || v > 1 && v < 5, cam.parent == null);
			Host.Run(2.6f);
			Assert.Equal(movies[v] + ".mp4", Host.moviePlayed);
			// The checkpoint alert shows only after video 4, the funding panel after videos 5 and
			// below, and the red alert after 3 and below.
			Assert.Equal(v == 4, s.builders[0].checkpointAlert.activeSelf);
			Host.Run(2.4f);
			Assert.Equal("Rig", cam.parent.name);
			Assert.Equal(home, cam.localPosition);
			Assert.False(s.main.videoCam.activeSelf);
			Assert.Equal(v <= 5, s.ui.telradexFunding.activeSelf);
			Assert.Equal(v <= 3, s.ui.alertRed.gameObject.activeSelf);
		}
		// The red alert ends as Mandatory Recycling with one ongoing alert, and Welcome is in the
		// main alert; showing the paper again hides the ongoing alert.
		Assert.Equal("Mandatory Recycling", s.ui.alertRed.texture.name);
		Assert.Single(s.builders[0].ongoingAlerts);
		Assert.True(s.ui.alert.gameObject.activeSelf);
		Assert.Equal("Welcome", s.ui.alert.texture.name);
		s.paper.gameObject.SetActive(true);
		Assert.False(s.builders[0].ongoingAlerts[0].activeSelf);
		Assert.Empty(Host.errors);
	}
}
