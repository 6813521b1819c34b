/*
 * Tests of the newspaper menu: touch scrolling between pages, the per-level view states read from
 * PlayerPrefs, opening city 1, the items that open links, videos and funding alerts, the funding
 * code panel, the codes display and the settings reset. Touch feeds the first touch at a given x
 * and y 360 and steps one frame, so a Began call and an Ended call make a two-frame swipe; Tap
 * waits half a second and then taps a named paper item through paperCam.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PaperTests
{
	static void Touch(float x, TouchPhase phase)
	{
		// Only x changes between calls, so a swipe's length is the difference between the x values
		// passed.
		Host.Touch(new Touch(0, new Vector2(x, 360), Vector2.zero, Host.frameTime, phase));
		Host.Frame();
	}

	static void Tap(Scene s, string item)
	{
		Host.Run(0.5f);
		Scene.Tap(s.paperCam, s[item].transform.position);
		Host.Frame();
	}

	[Fact]
	public void ViewsShowTheSavedLevelsAndTheScrollTurnsPages()
	{
		Scene s = Scene.Game();
		// Level1 2 marks level 1 solved; the view, lock and solved objects below reflect these
		// values once the page turns.
		PlayerPrefs.SetInt("Level1", 2);
		PlayerPrefs.SetInt("Level2", 1);
		// City 1's checkpoint menu shows lastCheckpoint as Checkpoint 2, even though its object is
		// inactive.
		s.builders[0].lastCheckpoint = 2;
		GameObject checkpoint = GameObject.Find("checkpoint1");
		checkpoint.SetActive(false);
		Assert.True(s["Arrow 1"].activeSelf);
		// A 200-pixel swipe from 700 to 500 turns to page 2 and hides all three page arrows.
		Touch(700, TouchPhase.Began);
		Touch(500, TouchPhase.Ended);
		Assert.Equal(2, SmoothScroll.page);
		Assert.False(s["Arrow 0"].activeSelf || s["Arrow 1"].activeSelf || s["Arrow 2"].activeSelf);
		Assert.Equal("Checkpoint 2", checkpoint.GetComponent<TextMesh>().text);
		Assert.True(s["Solved 1"].activeSelf && s.views[0].collider.enabled);
		Assert.False(s["Locked 1"].activeSelf || s.views[1].collider.enabled);
		Assert.True(s["Locked 2"].activeSelf);
		Host.Run(1f);
		// Level1 drops to 0 before the next swipe so the following page turn shows view 1 locked
		// again.
		PlayerPrefs.SetInt("Level1", 0);
		// Ten stationary frames and then a 260-pixel move right to 340 turn back to page 1.
		Touch(600, TouchPhase.Began);
		for (int i = 0; i < 10; i++)
			Touch(600, TouchPhase.Stationary);
		Touch(340, TouchPhase.Moved);
		Touch(340, TouchPhase.Ended);
		Host.Run(0.5f);
		Assert.Equal(1, SmoothScroll.page);
		Assert.True(s["Locked 1"].activeSelf);
		Assert.False(s["Solved 1"].activeSelf || s.views[0].collider.enabled);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ATapOnTheFirstViewOpensCityOneAndPlaysTheTutorialVideo()
	{
		Scene s = Scene.Game();
		// On a fresh save the tap does not change the city at once; by 1.4 seconds city 1 is open,
		// its view untappable and the camera controllable.
		Scene.Tap(s.paperCam, s.views[0].transform.position);
		Assert.Equal(0, ScoreManager.city);
		Host.Run(1.4f);
		Assert.Equal(1, ScoreManager.city);
		Assert.False(s.views[0].collider.enabled);
		Assert.True(s.cameraControl.Controllable);
		Host.Run(1.2f);
		Assert.False(s.paper.gameObject.activeSelf || PauseManager.paused);
		Assert.Null(Host.moviePlayed);
		// By about six seconds only city 1 is active and the tutorial video has played.
		Host.Run(3.5f);
		Assert.False(s.cities[1].gameObject.activeSelf || s.cities[2].gameObject.activeSelf);
		Assert.True(s.cities[0].gameObject.activeSelf);
		Assert.Equal("00__Tutorial.mp4", Host.moviePlayed);
		Assert.Empty(Host.errors);

		// With level 1 solved and Level1Expert 1, the tap brings the difficulty prompt instead,
		// the solved badges come out enabled, disabled, enabled, and no video plays.
		s = Scene.Game();
		PlayerPrefs.SetInt("Level1", 2);
		PlayerPrefs.SetInt("Level1Expert", 1);
		Host.Run(1.4f);
		Scene.Tap(s.paperCam, s.views[0].transform.position);
		Host.Run(2f);
		Assert.True(s.ui.alert.gameObject.activeSelf && s.difficulty.activeSelf);
		Assert.Equal("Select Difficulty", s.ui.alert.texture.name);
		Assert.Equal(new[] { true, false, true }, Array.ConvertAll(s.difficulty.GetComponent<Difficulty>().solved, b => b.guiTexture.enabled));
		Host.Run(4f);
		Assert.Null(Host.moviePlayed);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void PaperItemsOpenLinksAndVideos()
	{
		Scene s = Scene.Game(false);
		// SeenIntro 0 replaces Game's 1, so showing the paper plays the intro and saves 1.
		PlayerPrefs.SetInt("SeenIntro", 0);
		s.paper.gameObject.SetActive(true);
		Host.Frame();
		Assert.Equal("IntroComp.mp4", Host.moviePlayed);
		Assert.Equal(1, PlayerPrefs.GetInt("SeenIntro"));
		Tap(s, "zenrevo");
		Assert.Equal("http://www.vendor-company.example/company/", Host.openedURL);
		// With no reachability set, telradex shows No Connection and plays nothing new; Escape
		// closes the alert without quitting.
		Tap(s, "telradex");
		Assert.True(s.ui.alert.gameObject.activeSelf);
		Assert.Equal("No Connection", s.ui.alert.texture.name);
		Assert.Equal("IntroComp.mp4", Host.moviePlayed);
		Host.Key(KeyCode.Escape);
		Host.Frame();
		Assert.False(s.ui.alert.gameObject.activeSelf || Host.quit);
		// With a local network reachable, the same item plays the level 1 video from the web.
		Host.reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Tap(s, "telradex");
		Assert.Equal("http://www.waste-systems.example/game/videos/level1_video.mp4", Host.moviePlayed);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void AWrongMSCodeOnThePaperIsRefused()
	{
		Scene s = Scene.Game();
		// GetCodeMS does nothing while Level2 is 0; with Level2 1 it shows Funding Info MS, and
		// closing it by Escape opens a link.
		Tap(s, "GetCodeMS");
		Assert.False(s.ui.alert.gameObject.activeSelf);
		PlayerPrefs.SetInt("Level2", 1);
		Tap(s, "GetCodeMS");
		Assert.True(s.ui.alert.gameObject.activeSelf);
		Assert.Equal("Funding Info MS", s.ui.alert.texture.name);
		Host.Key(KeyCode.Escape);
		Host.Frame();
		Assert.Equal("http://www.vendor-two.example/rfid-based-waste-sorting/", Host.openedURL);
		Tap(s, "ActivateCodeMS");
		// Locked 2 is hidden first so the check below shows that the wrong code puts it back,
		// while city 2 keeps 5000 money, no loan and no Funded MS.
		s["Locked 2"].SetActive(false);
		Host.Type("wrong");
		Host.Key(KeyCode.Return);
		Host.Frame();
		Host.Frame();
		Assert.Equal("Funding Invalid MS", s.ui.alert.texture.name);
		Assert.True(s.ui.alert.gameObject.activeSelf && s["Locked 2"].activeSelf);
		Assert.Equal(5000, s.cities[1].money);
		Assert.Equal(0, s.cities[1].loan);
		Assert.Equal(0, PlayerPrefs.GetInt("Funded MS"));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void TheFundingPanelTakesCapitalsAndRefusesAWrongCode()
	{
		Scene s = Scene.Game(false);
		s.ui.telradexFunding.SetActive(true);
		FundingInput input = s.ui.telradexFunding.GetComponent<FundingInput>();
		Host.Frame();
		// Typing 26 letters over two frames keeps the first 20 in capitals, ABCDEFGHIJKLMNOPQRST.
		Host.Type("abc");
		Host.Frame();
		Host.Type("defghijklmnopqrstuvwxyz");
		Host.Frame();
		Assert.Equal("ABCDEFGHIJKLMNOPQRST", typeof(FundingInput).GetField("inputCode", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(input));
		// Two Returns end the input: the panel disables its FundingInput and queues Funding
		// Invalid MT as the only alert.
		Host.Key(KeyCode.Return);
		Host.Frame();
		Host.Key(KeyCode.Return);
		Host.Frame();
		Host.Frame();
		Assert.False(input.enabled);
		Assert.Equal(new[] { "Funding Invalid MT" }, s.main.alertQueue);
		Assert.True(s.ui.alert.gameObject.activeSelf);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void TheCodesDisplayShowsTheDateAndRefreshesEachSecond()
	{
		Scene.Reset();
		FundingDebug d = Scene.Make<FundingDebug>("Debug");
		TextMesh[] t = new TextMesh[7];
		for (int i = 0; i < 7; i++)
			t[i] = Scene.Make<TextMesh>("Text " + i, d.transform);
		d.timeText = t[0];
		d.yearText = t[1];
		d.monthText = t[2];
		d.dayText = t[3];
		d.datecodeText = t[4];
		d.mttext = t[5];
		d.mstext = t[6];
		Host.Frame();
		DateTime now = DateTime.UtcNow;
		Assert.InRange((now - DateTime.Parse(t[0].text)).TotalSeconds, -1, 5);
		// For year Y, month M and day D the datecode is the digits of Y*D, M*Y*D and D*M joined
		// end to end, since the leading empty string turns each + into string joining.
		Assert.Equal(new[] { now.Year + "", now.Month + "", now.Day + "", "" + now.Year * now.Day + now.Month * now.Year * now.Day + now.Day * now.Month }, Array.ConvertAll(t[1..5], x => x.text));
		// The two code texts are nine capital letters each and differ from each other.
		Assert.Matches("^[A-Z]{9}$", t[5].text);
		Assert.Matches("^[A-Z]{9}$", t[6].text);
		Assert.NotEqual(t[5].text, t[6].text);
		// Clearing the year text shows it is written again within a second.
		t[1].text = "";
		Host.Run(1f);
		Assert.Equal(now.Year + "", t[1].text);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void SettingsResetTheSaveAndTheLevel()
	{
		Scene s = Scene.Game();
		string loaded = null;
		// buildLevel records which level a load asks for instead of loading it.
		Host.levels = new[] { "Game" };
		Host.buildLevel = level => loaded = level;
		Scene.Make<Settings>("Settings");
		PlayerPrefs.SetInt("Level2", 1);
		// A tap 50 pixels from the right edge and 15 below 20 percent of the height resets the
		// save to the values checked next and blocks MainControls without loading a level.
		Scene.Tap(new Vector2(Screen.width - 50, Screen.height * 0.2f - 15));
		Assert.Equal(new[] { 1, 0, 1, 0, 0 }, Array.ConvertAll(new[] { "Level1", "Level2", "FirstTime", "SeenIntro", "SeenTutorial" }, PlayerPrefs.GetInt));
		Assert.True(MainControls.blocked);
		Assert.Null(loaded);
		PlayerPrefs.SetInt("SeenTutorial", 1);
		// A tap 60 pixels higher reloads Game and clears SeenTutorial again.
		Scene.Tap(new Vector2(Screen.width - 50, Screen.height * 0.2f + 45));
		Assert.Equal("Game", loaded);
		Assert.Equal(0, PlayerPrefs.GetInt("SeenTutorial"));
		Assert.Empty(Host.errors);
		// The level list goes back to empty so later tests see no levels.
		Host.levels = new string[0];
	}
}
