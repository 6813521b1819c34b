/*
 * Keeps static UI sound clips and audio sources, positions the ambient audio for the current city,
 * and fades the music in and out. Awake must run before PlayAudio or the music methods are used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {

	public static AudioClip UI_Click;
	public static AudioClip  UI_Close_PopUp;
	public static AudioClip  UI_Conditions_PopUp;
	public static AudioClip  UI_GameOver;
	public static AudioClip  UI_Info_PopUp;
	public static AudioClip  UI_Truck_Select;
	public static AudioClip UI_Upgrade;
	
	/// <summary>
	/// This one shared source plays UI clips, so a new PlayAudio call replaces any clip that is
	/// still sounding.
	/// </summary>
	static AudioSource audioS;
	public static AudioSource  audioMusic;

	//note: ambient centers should be sorted in order the cities appear in game (first = city 1 etc)
	public List<Transform> audioCenter = new List<Transform>();
	public GameObject ambientSounds;
	
	void Awake()
	{
		audioS = GetComponent<AudioSource>();
		audioMusic = transform.FindChild("Music").GetComponent<AudioSource>(); 
		
		UI_Click = Resources.Load("Audio/UI_Click") as AudioClip ;
		UI_Close_PopUp = Resources.Load("Audio/UI_Close_PopUp") as AudioClip;
		UI_Conditions_PopUp = Resources.Load("Audio/UI_Conditions_PopUp") as AudioClip;
		UI_GameOver = Resources.Load("Audio/UI_GameOver") as AudioClip;
		UI_Info_PopUp = Resources.Load("Audio/UI_Info_PopUp") as AudioClip;
		UI_Truck_Select = Resources.Load("Audio/UI_Truck_Select") as AudioClip;
		UI_Upgrade = Resources.Load("Audio/UI_Upgrade") as AudioClip;
	}
	
	//when change level, set the "listener" transform.position
	//reposition the "Recycling" sound translatioon according to the landfill position of current city
	public void SetAmbient()
	{
		// ScoreManager.city counts from 1, while audioCenter is indexed from 0.
		transform.position = audioCenter[ScoreManager.city - 1].position;
		transform.GetChild(0).FindChild("Recycling").position = GameObject.Find("City" + ScoreManager.city.ToString()).transform.FindChild("Objects").FindChild("Landfill").position;
	}
	
	
	public void PauseMusic()
	{
		if (!audioMusic.isPlaying)
		{
			audioMusic.Play();
			// The music transform's localScale.x stores the saved playback time, so play resumes
			// from where it last paused.
			audioMusic.time = audioMusic.transform.localScale.x;
		}
		else
		{
			audioMusic.Pause();
			// Saves the paused playback position into the x scale so the next play can restore it.
			audioMusic.transform.localScale = new Vector3(audioMusic.time, 0, 0);
		}
	}
	
	public IEnumerator PlayMusic(float volume, bool play)
	{
		if (play && !audioMusic.isPlaying)
		{
			// Ambient sounds are switched off while music plays and are switched back on after a
			// fade-out.
			ambientSounds.SetActive(false);
			audioMusic.Play();
			audioMusic.time = audioMusic.transform.localScale.x;
		}	
		
		// Because && binds tighter than ||, the loop fades up to 0.39 when playing or down to 0.05
		// when not. Each step changes the volume by 0.02 every 0.02 s, so a full fade takes about
		// 17 steps.
		while(audioMusic.volume < 0.39f && play || audioMusic.volume > 0.05f && !play)
		{
			if (play)
				audioMusic.volume += 0.02f;
		    else
		        audioMusic.volume -= 0.02f;
		    
			yield return new WaitForSeconds(0.02f);
		}
		
		if (!play)
		{
			ambientSounds.SetActive(true);
			audioMusic.Pause();
		    audioMusic.transform.localScale = new Vector3(audioMusic.time, 0, 0);
		}
	}
	
	
	public static void PlayAudio(AudioClip clip)
	{
		audioS.clip = clip;
		audioS.Play();
	}
}
