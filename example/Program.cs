// The host's part for the game's first scene: it makes what that scene holds, runs frames until the
// splash screen asks for its level, and prints what the game did.
using System;
using UnityEngine;

static class Program
{
	static void Main()
	{
		string requested = null;
		Host.buildLevel = level => requested = level;
		Host.Load(() =>
		{
			GameObject fade = new GameObject("Fade");
			fade.AddComponent<Animator>();
			fade.AddComponent<Fade>();
			GameObject splash = new GameObject("SplashScreen");
			splash.AddComponent<SplashScreen>().firstLevel = "Game";
			splash.AddComponent<SetTargetFramerate>();
		});
		while (requested == null && Time.time < 10)
			Host.Frame();
		Console.WriteLine("Screen stored: " + PlayerPrefs.GetInt("DefaultWidth") + "x" + PlayerPrefs.GetInt("DefaultHeight"));
		foreach (string key in new[] { "Level1", "FirstTime", "SeenIntro", "SeenTutorial" })
			Console.WriteLine(key + " = " + PlayerPrefs.GetInt(key));
		Console.WriteLine("Target frame rate: " + Application.targetFrameRate);
		Console.WriteLine("Level asked for after " + Time.time.ToString("0.00") + " s: " + requested);
		if (Host.errors.Count > 0)
			Environment.Exit(1);
	}
}
