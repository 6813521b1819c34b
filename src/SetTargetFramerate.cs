using UnityEngine;

public class SetTargetFramerate : MonoBehaviour
{
	void Awake ()
	{
		// Keeps targetFrameRate at -1, the platform default, on Awake, Start, half a second later
		// and every level load.
		Application.targetFrameRate = -1;
		Invoke("SetFrameRate", 0.5f);
	}

	void SetFrameRate ()
	{
		Application.targetFrameRate = -1;
	}

	void Start ()
	{
		Application.targetFrameRate = -1;
	}

	void OnLevelWasLoaded ()
	{
		Application.targetFrameRate = -1;
	}
}
