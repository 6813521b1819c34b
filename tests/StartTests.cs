/*
 * Builds a scene with a fade and a splash screen, then advances time to check that after one
 * second the screen width and level flags are saved, and after 0.6 more seconds the "Game" level
 * loads.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashFadesStoresTheScreenOpensLevelOneAndLoadsTheFirstLevel()
	{
		Scene.Reset();
		Host.SetScreen(1920, 1080);
		string loaded = null;
		// Records the level name handed to the host, so the test can see when loading happens.
		Host.buildLevel = level => loaded = level;
		// Set to 1 first, so the later check for 0 shows that startup clears it.
		PlayerPrefs.SetInt("SeenIntro", 1);
		Animator fade = null;
		Host.Load(() =>
		{
			fade = Scene.Make<Animator>("Fade");
			fade.gameObject.AddComponent<Fade>();
			Scene.Make<SplashScreen>("Splash").firstLevel = "Game";
			GameObject.Find("Splash").AddComponent<SetTargetFramerate>();
		});
		Host.Run(1f);
		Assert.False(fade.enabled);
		Assert.Equal(1920, PlayerPrefs.GetInt("DefaultWidth"));
		Assert.Equal(1, PlayerPrefs.GetInt("Level1"));
		Assert.Equal(0, PlayerPrefs.GetInt("SeenIntro"));
		Assert.Equal(0, PlayerPrefs.GetInt("SeenTutorial"));
		// No level has loaded at one second; the load only shows up after the extra 0.6 seconds
		// below.
		Assert.Null(loaded);
		Host.Run(0.6f);
		Assert.Equal("Game", loaded);
		Assert.Null(GameObject.Find("Splash"));
		Assert.Empty(Host.errors);
		// Sets the screen size back to 1280 by 720 once the checks are done.
		Host.SetScreen(1280, 720);
	}

}
