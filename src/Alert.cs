/*
 * Counts down a pixel progress bar for one city and then removes the alert. If the alert is of
 * point type, it charges 2000 for each garbage point that has no upgrade, shows a red warning and
 * passes the total to ScoreManager.
 */
using UnityEngine;
using System.Collections;

public class Alert : MonoBehaviour {
	
	public int city; 
	public alertType type;
	public GUITexture progressBar;
	public float time;
	
	Rect pixl;
	int penalty;
	GUITexture alert;
	TextMesh penaltyText;

	void Start ()
	{
		// The delay gives the progress bar its start-up state before its width is read.
		Invoke("Check", 0.1f);
		
		alert = FindObjectOfType<UIControl>().alertRed;
		FindObjectOfType<ScoreManager>().alertBar = gameObject;
	}
	
	void Check()
	{
		progressBar.enabled = true;
		
		pixl = progressBar.pixelInset;
		
		// Turns the inspector duration into a per-tick width step; for example, a time of 10
		// removes 0.1 pixels every 0.03 s.
		time = 1/time;
		
		InvokeRepeating("UpdateProgress", 0.3f, 0.03f);
	}
	
	void UpdateProgress()
	{
		// The countdown freezes while another city is shown or the game is paused.
		if (city != ScoreManager.city || PauseManager.paused)
			return;
		
		pixl.width -= time;
		progressBar.pixelInset = pixl;
		
		if (pixl.width < 0.5f)
			End();
	}
	
	void End()
	{
		if (pixl.width > 0.5f)
			return;
		
		CancelInvoke("UpdateProgress");
		
		if (type == alertType.point)
		{
			// Each point with UpgradeLevel 0 adds 2000; three such points give a penalty of 6000.
			GarbagePoint[] points = FindObjectsOfType<GarbagePoint>();
            
			for (int i = 0; i< points.Length; i++)
			 if (points[i].UpgradeLevel == 0)
				 DoPenalty();
		}
        
        Destroy(transform.FindChild("alert bar").gameObject);
        Destroy(transform.FindChild("alert bar bg").gameObject);

		Invoke("Des", 0.4f);
	}
	
	void Des()
	{
		Destroy(gameObject);
	}
	
	void DoPenalty()
	{
		if (penalty == 0)
		{
			StartCoroutine(ShowAlert("Lose Recycling", 0.2f));
			// The text object is looked up only on the first penalty and reused for later ones.
			penaltyText = GameObject.Find("PenaltyText").GetComponent<TextMesh>();
			
			penaltyText.renderer.enabled = true;
		}

		penalty += 2000;
		penaltyText.text = penalty.ToString();
	}
	
	IEnumerator ShowAlert(string tex, float delay)
	{
		alert.texture = Resources.Load("Alerts/" + tex) as Texture;
		
		yield return new WaitForSeconds(delay);
		alert.gameObject.SetActive(true);
		AudioManager.PlayAudio(AudioManager.UI_Conditions_PopUp);
		
		// Runs after the delay, when the synchronous penalty loop in End has finished, so the full
		// sum is passed on.
		FindObjectOfType<ScoreManager>().penalty = penalty;
		
		Destroy(gameObject);
	}
}
