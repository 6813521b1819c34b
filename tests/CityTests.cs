/*
 * Plays sessions in the three cities through taps, frames and alerts. It checks that trucks follow
 * tapped routes, that points in range of a building upgrade for money, how city 3's extension and
 * upgrade counter behave, and that a win is saved to PlayerPrefs and kept by the hall of fame. It
 * also checks how each city's buildings unlock trucks, checkpoints, videos and the next alert.
 * Close requires the named alert to be showing before it taps it away, and most steps run the host
 * for a set time so timed effects land before the asserts.
 */
using UnityEngine;
using Xunit;

public class CityTests
{
	// Opens a city as NewsPaper.LoadLevel does (city 1 by a tap on its view), already set up as its
	// start alert leaves it.
	static Scene Open(int c)
	{
		Scene s = Scene.Game(c == 1);
		Host.Run(1.5f);
		s.main.Setup[c - 1] = true;
		if (c == 1)
			Scene.Tap(s.paperCam, s.views[0].transform.position);
		else
		{
			// For cities 2 and 3 the paper's steps are called directly: the static city index,
			// setup, disabling each other city, camera bounds, then the main setup.
			ScoreManager.city = c;
			s.cities[c - 1].Setup();
			for (int i = 0; i < 3; i++)
				if (i != c - 1)
					s.cities[i].Disable(false);
			s.cameraControl.SetBounds();
			s.main.SetupCity();
		}
		// Three seconds let the opened city settle before a test acts on it.
		Host.Run(3);
		return s;
	}

	static GameObject Button(GameObject point)
	{
		// Reaches a point's upgrade button by the path GarbageHud/Upgrade under the point.
		return point.transform.FindChild("GarbageHud").FindChild("Upgrade").gameObject;
	}

	static void Close(Scene s, string alert)
	{
		// One frame lets a pending alert appear before its texture name is checked; the 0.6 s
		// after the tap lets it close.
		Host.Frame();
		Assert.True(s.ui.alert.gameObject.activeSelf);
		Assert.Equal(alert, s.ui.alert.texture.name);
		Scene.Tap(s.ui.alert);
		Host.Run(0.6f);
	}

	static Transform Placed(Scene s, int c, string name)
	{
		// Looks only among the city object's direct children, such as a placed building's clone.
		return s.cities[c - 1].transform.FindChild(name);
	}

	[Fact]
	public void ATapOnARoadRoutesTheTruckThroughItsMarkersToAPointOfItsKindAndBackToUnload()
	{
		Scene s = Open(1);
		GarbageTruckControl t = s.trucks[0];
		GarbagePoint p = s.builders[0].garbagePoints[1].GetComponent<GarbagePoint>();
		// A point holding 8 unsorted and odour at 1 give the truck something to collect; after
		// pickup its hud reads 1 and odour drops to 0.94.
		p.Unsorted = 8;
		s.score.odor = 1;
		// Four road taps, the first and last at (-40, 0, 30); the one by the landfill adds
		// nothing.
		Scene.Tap(Camera.main, new Vector3(-40, 0, 30));
		// Within 60 of the landfill: no marker.
		Scene.Tap(Camera.main, new Vector3(-50, 0, 0));
		Scene.Tap(Camera.main, new Vector3(-20, 0, 30));
		Scene.Tap(Camera.main, new Vector3(-40, 0, 30));
		GameObject first = GameObject.Find("Waypoint(Clone)");
		Assert.True(Vector3.Distance(new Vector3(-40, 0, 30), first.transform.position) < 0.01f);
		Assert.Equal(2, t.GetComponent<LineRenderer>().positionCount);
		// About a second on, the truck hud's cutoff is 1, the first marker is hidden and the next
		// stands at (-20, 0, 30); 0.2 s later the truck is full.
		Host.Run(1.1f);
		Assert.Equal(1, t.hud.material.GetFloat("_Cutoff"));
		Assert.Equal(0.94f, s.score.odor, 3);
		Assert.False(first.activeSelf);
		Assert.True(Vector3.Distance(new Vector3(-20, 0, 30), GameObject.Find("Waypoint(Clone)").transform.position) < 0.01f);
		Host.Run(0.2f);
		Assert.True(t.full);
		// A tap while full shows the gtFull warning. A second later the truck has unloaded: hud
		// empty, not full, route line cleared and emissions counted.
		Scene.Tap(Camera.main, Vector3.zero);
		Assert.True(MainControls.gtFull.activeSelf);
		Host.Run(1);
		Assert.Equal(0, t.hud.material.GetFloat("_Cutoff"));
		Assert.False(t.full);
		Assert.Equal(0, t.GetComponent<LineRenderer>().positionCount);
		Assert.True(s.score.emissions > 0);
		// Routes past the truck's 30 markers are passed over.
		for (int i = 0; i < 31; i++)
			t.UpdateRoute(new Vector3(-20, 0, 30));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void PointsInRangeOfAnUpgradeBuildingShowTheirButtonAndATapUpgradesThemForItsCost()
	{
		Scene s = Open(1);
		GameObject near = s.builders[0].garbagePoints[1], far = s.builders[0].garbagePoints[0];
		// A recycling center at (-60, -8, 30) puts point 1 in range but not point 0, so only point
		// 1's button shows, tagged for the first upgrade.
		Object.Instantiate(s["Recycling Center"], new Vector3(-60, -8, 30), Quaternion.identity);
		Host.Frame();
		GameObject b = Button(near);
		Assert.True(b.activeSelf);
		Assert.Equal("Upgrade 1", b.tag);
		Assert.False(Button(far).activeSelf);
		// With 1000 the level stays 0 and the money alert appears. With 5000 the upgrade goes
		// through, leaving 4000 to 4100.
		s.score.money = 1000;
		Scene.Tap(Camera.main, b.transform.position);
		Host.Run(0.2f);
		Assert.Equal(0, near.GetComponent<GarbagePoint>().UpgradeLevel);
		Close(s, "Not Enough Money");
		s.score.money = 5000;
		Scene.Tap(Camera.main, b.transform.position);
		Assert.Equal(1, near.GetComponent<GarbagePoint>().UpgradeLevel);
		Assert.InRange(s.score.money, 4000, 4100);
		Assert.False(b.activeSelf);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void InCityThreeEachUpgradeLowersTheCountAndTheRangeHidesAtZero()
	{
		Scene s = Open(3);
		// With two upgrades left, a tap on point 0's button raises it straight to level 3, cuts
		// the count to 1 and costs 1900 to 2000.
		s.builders[2].upgradesAvailable = 2;
		UpgradeArea a = s.builders[2].scaleTaifun.parent.GetComponent<UpgradeArea>();
		GameObject p0 = Button(s.builders[2].garbagePoints[0]), p1 = Button(s.builders[2].garbagePoints[1]);
		Assert.Equal("Upgrade 3", p1.tag);
		int m = s.score.money;
		Scene.Tap(Camera.main, p0.transform.position);
		Assert.Equal(3, s.builders[2].garbagePoints[0].GetComponent<GarbagePoint>().UpgradeLevel);
		Assert.Equal(1, s.builders[2].upgradesAvailable);
		Assert.InRange(s.score.money, m - 2000, m - 1900);
		Host.Run(1);
		// Point 0's button hides while point 1's and the area stay. The last upgrade brings the
		// count to 0, hides the area and its upgrade child, and raises the win alert.
		Assert.False(p0.activeSelf);
		Assert.True(p1.activeSelf && a.Show);
		Scene.Tap(Camera.main, p1.transform.position);
		Assert.Equal(0, s.builders[2].upgradesAvailable);
		Host.Run(1);
		Assert.False(a.Show);
		Assert.False(a.transform.FindChild("Upgrade").gameObject.activeSelf);
		Assert.Equal("Win TelraDex HV", s.ui.alert.texture.name);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void InCityThreeTheExtensionWidensTheStationForTenThousandAtMostTwice()
	{
		Scene s = Open(3);
		CityBuilder b = s.builders[2];
		GameObject extend = b.scaleTaifunUpgrade;
		// 7000 is short: the money alert shows and the station keeps its 1.1 x scale.
		s.score.money = 7000;
		Host.Run(2);
		Close(s, "MetroTaifun Extension1");
		Assert.True(extend.activeSelf);
		Scene.Tap(Camera.main, extend.transform.position);
		Host.Run(0.6f);
		Assert.Equal("Not Enough Money", s.ui.alert.texture.name);
		Assert.Equal(1.1f, b.scaleTaifun.localScale.x);
		s.ui.alert.gameObject.SetActive(false);
		Host.Run(0.6f);
		// With 30000, two extensions leave 10000 to 11000, about 10000 each.
		s.score.money = 30000;
		Scene.Tap(Camera.main, extend.transform.position);
		Host.Run(1.5f);
		Close(s, "MetroTaifun Extension2");
		Scene.Tap(Camera.main, extend.transform.position);
		Host.Run(1.5f);
		int money = s.score.money;
		Assert.InRange(money, 10000, 11000);
		// A third extension is refused.
		extend.SetActive(true);
		Scene.Tap(Camera.main, extend.transform.position);
		// Money may only rise by income, the scale stays between 2.15 and 2.2, and both extension
		// parts stand with 118 upgrades available.
		Assert.InRange(s.score.money, money, money + 200);
		Assert.InRange(b.scaleTaifun.localScale.x, 1.1f + 1.05f, 1.1f + 1.1f);
		Assert.True(b.mtu1.activeSelf && b.mtu2.activeSelf);
		Assert.Equal(118, b.upgradesAvailable);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ClosingTheWinAlertSolvesTheLevelUnlocksTheNextAndKeepsTheBestScore()
	{
		Scene s = Open(1);
		// Difficulty 1 and every point at level 3 bring the win. Closing its alert records Level1
		// as 2, Level1Advanced as 1, Level2 as 1 and the score as Best1.
		ScoreManager.difficulty = 1;
		foreach (GameObject p in s.builders[0].garbagePoints)
			p.GetComponent<GarbagePoint>().Upgrade(3, true);
		Host.Run(1);
		int score = s.score.score;
		Assert.True(score > 0);
		Close(s, "Win TelraDex");
		Assert.Equal(2, PlayerPrefs.GetInt("Level1"));
		Assert.Equal(1, PlayerPrefs.GetInt("Level1Advanced"));
		Assert.Equal(1, PlayerPrefs.GetInt("Level2"));
		Assert.True(s.cities[0].finished);
		Assert.Equal(score, PlayerPrefs.GetInt("Best1"));
		Host.Run(1);
		Assert.Equal("mt_inlets_thankyou.mp4", Host.moviePlayed);
		HallOfFame h = Object.FindObjectOfType<HallOfFame>();
		// A later Completed with a higher score leaves Best1 alone until Reset. After Reset, a
		// lower score is still kept out and only a higher one replaces it.
		s.score.score = score + 100;
		h.Completed();
		Assert.Equal(score, PlayerPrefs.GetInt("Best1"));
		h.Reset();
		s.score.score = score - 1;
		h.Completed();
		Assert.Equal(score, PlayerPrefs.GetInt("Best1"));
		h.Reset();
		s.score.score = score + 100;
		h.Completed();
		Assert.Equal(score + 100, PlayerPrefs.GetInt("Best1"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void CityOnesBuildingsChargeUnlockAndSaveThenLeadFromTheAnnouncementThroughTheWasteStationToTutorialThree()
	{
		Scene s = Open(1);
		// At 6000 the placement marker's tap brings the money alert; at 25000 it builds the
		// recycling center, booking 20000 as investment.
		s.score.money = 6000;
		Host.Run(1.5f);
		Transform marker = Placed(s, 1, "Building Placement(Clone)");
		Close(s, "Recycling");
		Scene.Tap(Camera.main, marker.position);
		Close(s, "Not Enough Money");
		s.score.money = 25000;
		Scene.Tap(Camera.main, marker.position);
		Assert.NotNull(Placed(s, 1, "Recycling Center(Clone)"));
		Assert.Equal(20000, s.score.investments);
		// The building brings trucks 2 and 3, their waste huds and loads, and checkpoint 1; its
		// video and the checkpoint alert follow within 3.5 s.
		Assert.True(s.trucks[1].gameObject.activeSelf && s.trucks[2].gameObject.activeSelf);
		Assert.True(s["2 waste bio"].activeSelf && s["3 waste paper"].activeSelf && s["load2"].activeSelf && s["load3"].activeSelf);
		Assert.Equal(1, s.builders[0].lastCheckpoint);
		Host.Run(3.5f);
		Assert.Equal("4_traditional_to_recycling.mp4", Host.moviePlayed);
		Assert.True(s.builders[0].checkpointAlert.activeSelf);
		// As a finished tutorial 2 leaves it.
		s.tutorial.tutorialShown = 2;
		Close(s, "Recycling Upgrade");
		s.score.money = 8000;
		Host.Run(1);
		Close(s, "TelraDex Announcement");
		Host.Run(2);
		Assert.Equal("5_mt_esittely_aanestys.mp4", Host.moviePlayed);
		Assert.True(s.ui.telradexFunding.activeSelf);
		// A typed WRONG and Return give the invalid alert, no loan and no solved mark.
		Host.Type("WRONG");
		Host.Frame();
		Host.Key(KeyCode.Return);
		Host.Frame();
		Close(s, "Funding Invalid MT");
		Assert.Equal(0, s.score.loan);
		Assert.False(s.ui.mtfSolved.activeSelf);
		// Behind the gate: paid and answered as a granted code leaves it.
		s.score.money += 30000;
		s.main.StartCoroutine(s.main.ShowAlert("Funding MT1", 0));
		Close(s, "Funding MT1");
		Assert.False(s.ui.telradexFunding.activeSelf);
		// The marker now offers the Taifun type. Building the small waste station takes
		// investments to 45000 and saves checkpoint 2.
		marker = Placed(s, 1, "Building Placement(Clone)");
		Assert.Equal(buildingT.Taifun, marker.GetComponent<BuildingPlacement>().BuildingType);
		Scene.Tap(Camera.main, marker.position);
		Assert.NotNull(Placed(s, 1, "Waste Station Small(Clone)"));
		Assert.Equal(45000, s.score.investments);
		Assert.Equal(2, s.builders[0].lastCheckpoint);
		Assert.True(s.builders[0].checkpointAlert.activeSelf);
		Host.Run(1);
		// The TelraDex Upgrade alert follows within a second, and tapping it starts the tutorial
		// with an arrow.
		Assert.True(s.ui.alert.gameObject.activeSelf);
		Assert.Equal("TelraDex Upgrade", s.ui.alert.texture.name);
		Scene.Tap(s.ui.alert);
		Assert.True(PauseManager.tutorial);
		Assert.NotNull(GameObject.Find("Arrow(Clone)"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void MetrosenseInCityTwoUnlocksTheFourthTruckAndItsHud()
	{
		Scene s = Open(2);
		// At 25000 the city 2 placement builds Metrosense for 20000. This turns on the fourth
		// truck, its hud and load, saves checkpoint 3 and, a second later, shows the IxbeLor
		// alert.
		s.score.money = 25000;
		Host.Run(1.5f);
		Close(s, "MetroSense");
		Scene.Tap(Camera.main, Placed(s, 2, "Building Placement(Clone)").position);
		Assert.NotNull(Placed(s, 2, "Metrosense(Clone)"));
		Assert.Equal(20000, s.score.investments);
		Assert.True(s.cities[1].trucks[3].gameObject.activeSelf);
		Assert.True(s["4 waste ixbelor"].activeSelf && s["load4"].activeSelf);
		Assert.Equal(3, s.builders[1].lastCheckpoint);
		Host.Run(1);
		Assert.Equal("IxbeLor Upgrade", s.ui.alert.texture.name);
		Assert.Empty(Host.errors);
	}
}
