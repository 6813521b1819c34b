/*
 * Tests of the in-city HUD played through the full level scene: opening city 1 from the paper,
 * choosing a difficulty, the truck, pause, flip and music buttons, chained alerts and leaving a
 * city by Escape or by running out of money. City and Expert are shared set-ups: City saves level
 * 1 as solved and taps the first paper view so the difficulty prompt comes up, and Expert then
 * picks the third difficulty. Private fields are read through reflection where the game offers no
 * accessor.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class HudTests
{
	/// <summary>Opens city 1 from the paper with level 1 solved, so that it asks for a difficulty.</summary>
	internal static Scene City()
	{
		Scene s = Scene.Game();
		// Written after Scene.Game, so this 2 replaces the Level1 value of 1 that Game saves.
		PlayerPrefs.SetInt("Level1", 2);
		Host.Run(1.5f);
		// views[0] is the paper view that opens city 1.
		Scene.Tap(s.paperCam, s.views[0].transform.position);
		Host.Run(3.5f);
		return s;
	}

	internal static Scene Expert()
	{
		Scene s = City();
		// Expert is the third button, index 2, which sets ScoreManager.difficulty to 2.
		Scene.Tap(s.ui.difficultyButtons[2]);
		return s;
	}

	[Fact]
	public void SolvedLevelOneAsksForADifficultyAndExpertSetsFillRateAndScoreAndSkipsTheTutorial()
	{
		Scene s = City();
		Assert.Equal("Select Difficulty", s.ui.alert.texture.name);
		Assert.True(s.difficulty.activeSelf);
		Assert.True(PauseManager.paused);
		Scene.Tap(s.ui.difficultyButtons[2]);
		Assert.False(s.ui.alert.gameObject.activeSelf);
		Assert.False(s.difficulty.activeSelf);
		Assert.Equal(2, ScoreManager.difficulty);
		// The private difficultyModifier of city 1's first garbage point holds the fill rate;
		// expert gives 1.9.
		FieldInfo rate = typeof(GarbagePoint).GetField("difficultyModifier", BindingFlags.NonPublic | BindingFlags.Instance);
		Assert.Equal(1.9f, (float)rate.GetValue(s.builders[0].garbagePoints[0].GetComponent<GarbagePoint>()), 3);
		// Expert counts the tutorial as seen, so no tutorial video plays in the next three
		// seconds.
		Assert.Equal(1, PlayerPrefs.GetInt("SeenTutorial"));
		Assert.False(PauseManager.paused);
		Assert.True(s.cameraControl.Controllable);
		Host.Run(3);
		Assert.Null(Host.moviePlayed);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void BeginnerPlaysTheTutorialVideoThenClosingWelcomeByEscapeStartsTheTutorial()
	{
		Scene s = City();
		// Beginner, index 0, plays the tutorial video within seven seconds and then shows Welcome;
		// closing it by Escape is what turns PauseManager.tutorial on.
		Scene.Tap(s.ui.difficultyButtons[0]);
		Assert.Equal(0, ScoreManager.difficulty);
		Host.Run(7);
		Assert.Equal("00__Tutorial.mp4", Host.moviePlayed);
		Assert.Equal("Welcome", s.ui.alert.texture.name);
		Assert.True(s.ui.alert.gameObject.activeSelf);
		Assert.False(PauseManager.tutorial);
		Host.Key(KeyCode.Escape);
		Host.Frame();
		Assert.False(s.ui.alert.gameObject.activeSelf);
		Assert.True(PauseManager.tutorial);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void TruckAndScreenButtons()
	{
		Scene s = Expert();
		// Scene.Build leaves every truck but the first inactive, so truck 1 is activated before
		// its button is used.
		s.trucks[1].gameObject.SetActive(true);
		Host.Frame();
		Vector3 start = s.trucks[1].transform.position;
		Scene.Tap(s.ui.truckButtons[1]);
		Assert.Equal(1, MainControls.SelectedTruck);
		Host.Run(1);
		Assert.Equal(start, s.trucks[1].transform.position);
		// Selecting leaves no waypoint copy behind except those at a city's landfill position, and
		// draws no route line.
		Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "Waypoint(Clone)" && !System.Array.Exists(s.cities, c => c.trucks[0].landfill.position == t.position));
		Assert.Equal(0, s.trucks[1].GetComponent<LineRenderer>().positionCount);
		Scene.Tap(s.ui.truckButtons[0]);
		// PauseMode pauses the game while the camera stays controllable and truck buttons still
		// switch the selection, circle, button textures and sound.
		Scene.Tap(s.ui.pauseButton);
		Assert.True(PauseManager.PauseMode);
		Assert.True(PauseManager.paused);
		Host.Frame();
		Assert.True(s.cameraControl.Controllable);
		Assert.Equal(0, MainControls.SelectedTruck);
		Assert.Equal("selected", s.ui.truckButtons[0].texture.name);
		Scene.Tap(s.ui.truckButtons[2]);
		Assert.Equal(2, MainControls.SelectedTruck);
		Assert.True(s.trucks[2].transform.FindChild("SCircle").gameObject.activeSelf);
		Assert.False(s.trucks[0].transform.FindChild("SCircle").gameObject.activeSelf);
		Assert.Equal("selected", s.ui.truckButtons[2].texture.name);
		Assert.Equal("unselected", s.ui.truckButtons[0].texture.name);
		Assert.Equal("UI_Truck_Select", s.audio.audio.clip.name);
		Scene.Tap(s.ui.truckButtons[0]);
		Assert.Equal(0, MainControls.SelectedTruck);

		Scene.Tap(s.ui.pauseButton);
		Assert.False(PauseManager.PauseMode);
		Assert.False(PauseManager.paused);
		Transform cam = s.cameraControl.transform;
		start = s.trucks[0].transform.position;
		// Flip moves the camera to a top-down view at (0, 75, 0) and 90 degrees within 1.1
		// seconds; the second tap brings it back to (0, 54, -257), and the trucks stay put.
		Scene.Tap(s.ui.flipButton);
		Assert.True(s.cameraControl.flip);
		Host.Run(1.1f);
		Assert.Equal(start, s.trucks[0].transform.position);
		Assert.Equal(new Vector3(0, 75, 0), cam.localPosition);
		Assert.Equal(90, cam.localEulerAngles.x, 2);
		Scene.Tap(s.ui.flipButton);
		Host.Run(1.1f);
		Assert.False(s.cameraControl.flip);
		Assert.Equal(new Vector3(0, 54, -257), cam.localPosition);

		// The music button toggles playback and resumes from where it stopped, here 12 seconds.
		Assert.False(AudioManager.audioMusic.isPlaying);
		Scene.Tap(s.ui.musicButton);
		Assert.True(AudioManager.audioMusic.isPlaying);
		AudioManager.audioMusic.time = 12;
		Scene.Tap(s.ui.musicButton);
		Assert.False(AudioManager.audioMusic.isPlaying);
		Scene.Tap(s.ui.musicButton);
		Assert.Equal(12, AudioManager.audioMusic.time);

		Assert.Empty(Host.errors);
	}

	[Fact]
	public void AlertsPauseCloseAndChainAndTheRecyclingAlertChargesOnClosing()
	{
		Scene s = Expert();
		// Cut from the 100 seconds set in Scene.Build so the alert's countdown ends within the
		// test.
		s["Recycling Alert"].GetComponent<Alert>().time = 10;
		// ShowAlert queues the name, shows it after a frame and has paused the game a second
		// later.
		s.main.StartCoroutine(s.main.ShowAlert("New Regulations", 0));
		Host.Frame();
		Assert.Equal("New Regulations", s.ui.alert.texture.name);
		Assert.Contains("New Regulations", s.main.alertQueue);
		Host.Run(1);
		Assert.True(PauseManager.paused);
		Scene.Tap(s.ui.alert);
		Assert.False(s.ui.alert.gameObject.activeSelf);
		// Closing the regulation alert leads within six seconds to its video and then the red
		// Mandatory Recycling alert.
		Host.Run(6);
		Assert.Equal("3__amendment_to_the_law.mp4", Host.moviePlayed);
		Assert.True(s.ui.alertRed.gameObject.activeSelf);
		Assert.Equal("Mandatory Recycling", s.ui.alertRed.texture.name);
		Assert.True(PauseManager.paused);
		Scene.Tap(s.ui.alertRed);
		Assert.False(s.ui.alertRed.gameObject.activeSelf);
		Assert.False(PauseManager.paused);
		// 1.5 seconds after that alert closes, its countdown has run out: Lose Recycling shows a
		// 4000 penalty, and closing it lowers money by 3800 to 4000.
		Host.Run(1.5f);
		Assert.Equal("Lose Recycling", s.ui.alertRed.texture.name);
		Assert.True(s.ui.alertRed.gameObject.activeSelf);
		Assert.Equal("4000", s["PenaltyText"].GetComponent<TextMesh>().text);
		int money = s.score.money;
		Scene.Tap(s.ui.alertRed);
		Assert.InRange(money - s.score.money, 3800, 4000);

		// The checkpoint alert closes before 1.4 seconds, while GT Full stays until between 1.4
		// and 1.7 seconds.
		s.builders[0].checkpointAlert.SetActive(true);
		MainControls.gtFull.SetActive(true);
		Host.Run(1.4f);
		Assert.False(s.builders[0].checkpointAlert.activeSelf);
		Assert.True(MainControls.gtFull.activeSelf);
		Host.Run(0.3f);
		Assert.False(MainControls.gtFull.activeSelf);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void EscapeOrLosingAllMoneyGoesBackToThePaperAndEscapeThereQuits()
	{
		Scene s = Expert();
		Host.Run(1);
		// Escape in a city leads back to the paper within 1.2 seconds: city 0, the money stored on
		// city 1, all cities active, the view tappable again and the music on.
		Host.Key(KeyCode.Escape);
		Host.Run(1.2f);
		Assert.Equal(0, ScoreManager.city);
		Assert.Equal(s.score.money, s.cities[0].money);
		Assert.True(s.paper.gameObject.activeSelf);
		Assert.True(s.cities[1].gameObject.activeSelf && s.cities[2].gameObject.activeSelf);
		Assert.True(s.views[0].collider.enabled);
		Assert.True(AudioManager.audioMusic.isPlaying);
		Assert.False(Host.quit);

		Scene.Tap(s.paperCam, s.views[0].transform.position);
		Host.Run(3.5f);
		Assert.Equal(1, ScoreManager.city);
		// Bringing money to 0 raises Lose Money; closing it marks city 1 finished and returns to
		// the paper, where Escape quits.
		s.score.UpdateMoney(-s.score.money);
		Host.Run(1);
		Assert.Equal("Lose Money", s.ui.alertRed.texture.name);
		Scene.Tap(s.ui.alertRed);
		Host.Run(1.2f);
		Assert.True(s.cities[0].finished);
		Assert.True(s.paper.gameObject.activeSelf);
		Host.Key(KeyCode.Escape);
		Host.Frame();
		Assert.True(Host.quit);
		Assert.Empty(Host.errors);
	}
}
