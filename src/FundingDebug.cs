/*
 * Shows the current UTC time, its date parts, the joined digit string and the current day's MT and
 * MS codes on TextMesh labels, refreshing once per second. Generate uses the same tables and steps
 * as Funding but builds only the current day's codes, so the checks here accept only those and not
 * the neighbouring days. The grant and PlayerPrefs handling otherwise mirrors Funding's
 * CheckCodeMT and CheckCodeMS.
 */
using UnityEngine;
using System;

public class FundingDebug : MonoBehaviour {
	public Camera cam;
	public GUISkin skin;
	public char[] charstt;
	public TextMesh mstext;
	public TextMesh mttext;
	public TextMesh timeText;
	public TextMesh yearText;
	public TextMesh monthText;
	public TextMesh dayText;
	public TextMesh datecodeText;
	string charsy = "QWERTYUIOP";
	string charsm = "ASDFGHJKLZ";
	string charsd = "XCVBNMQWER";
	string charsds = "QWERTYUIOP";
	string charsys = "ASDFGHJKLZ";
	string charsms = "XCVBNMQWER";
	public string code = string.Empty;
	public string codeMS = string.Empty;
	
	void Start () {
		// Runs Generate immediately and then every second, so the labels follow the clock. Every
		// TextMesh field written in Generate must be assigned, or the call throws.
		InvokeRepeating("Generate",0,1); 
	}
	
	void Generate(){
		// These are reset before the loops append to them, as in Funding.
		code = codeMS = string.Empty;
		
		DateTime dat = System.DateTime.UtcNow;
		String yeardate =(dat.Year * dat.Day).ToString() + (dat.Month * dat.Year * dat.Day).ToString()+(dat.Day * dat.Month).ToString();
		
		timeText.text = dat.ToString();
		yearText.text = dat.Year.ToString();
		monthText.text = dat.Month.ToString();
		dayText.text = dat.Day.ToString();
		datecodeText.text = yeardate;
		
		//Y
		for(int x=0; x < (dat.Year * dat.Day).ToString().Length; x++){
			code +=charsy.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		//M
		for(int x=0; x < (dat.Month * dat.Year * dat.Day).ToString().Length; x++){
			code +=charsm.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		//D
		for(int x=0; x < (dat.Day * dat.Month).ToString().Length; x++){
			code +=charsd.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		code = code.Substring(0,9);
		mttext.text = code;
		
		//Y
		for(int x=0; x < (dat.Year * dat.Day).ToString().Length; x++){
			codeMS +=charsys.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		//M
		for(int x=0; x < (dat.Month * dat.Year * dat.Day).ToString().Length; x++){
			codeMS +=charsms.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		//D
		for(int x=0; x < (dat.Day * dat.Month).ToString().Length; x++){
			codeMS +=charsds.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		codeMS = codeMS.Substring(0,9);
		mstext.text = codeMS;
	}
	
	public void CheckCodeMT(String inputCodemt){
		// Generate runs again here so the comparison uses the clock at the moment of checking
		// rather than at the last timed refresh.
		Generate();
		if(inputCodemt==code){
			AudioManager.PlayAudio(AudioManager.UI_Upgrade);

			// This uses the same PlayerPrefs key as Funding, so a code already paid there pays
			// nothing here.
			if(code != PlayerPrefs.GetString("LastCode MT")){
			GameObject.Find("City3").GetComponent<CitySetup>().loan +=20000;
			GameObject.Find("City3").GetComponent<CitySetup>().money +=30000;
			}
			
			PlayerPrefs.SetString("LastCode MT",code);
			PlayerPrefs.SetInt("Funded MT",1);
			PlayerPrefs.Save();
			
			StartCoroutine(FindObjectOfType<MainControls>().ShowAlert("Funding MT",0));
		}else if(inputCodemt != code) {
			AudioManager.PlayAudio(AudioManager.UI_Conditions_PopUp);
			StartCoroutine(FindObjectOfType<MainControls>().ShowAlert("Funding Invalid MT",0));
		}else{
			AudioManager.PlayAudio(AudioManager.UI_Conditions_PopUp);
		};
		foreach(NpView view in FindObjectsOfType<NpView>()){
			
			view.CheckStatus();
		}
	}
	
	public void CheckCodeMS(String inputCodems){
		Generate();
		if(inputCodems==codeMS){
			AudioManager.PlayAudio(AudioManager.UI_Upgrade);

			// Pays at most once per distinct MS code, using the key shared with Funding.
			if(codeMS != PlayerPrefs.GetString("LastCode MS")){
			GameObject.Find("City2").GetComponent<CitySetup>().loan +=7000;
			GameObject.Find("City2").GetComponent<CitySetup>().money +=10500;
			}
			
			PlayerPrefs.SetString("LastCode MS",codeMS);
			PlayerPrefs.SetInt("Funded MS",1);
			PlayerPrefs.Save();
			
			StartCoroutine(FindObjectOfType<MainControls>().ShowAlert("Funding MS",0));
		}else if(inputCodems != codeMS) {
			AudioManager.PlayAudio(AudioManager.UI_Conditions_PopUp);
			StartCoroutine(FindObjectOfType<MainControls>().ShowAlert("Funding Invalid MS",0));
		}else{
			AudioManager.PlayAudio(AudioManager.UI_Conditions_PopUp);
		};
		
		foreach(NpView view in FindObjectsOfType<NpView>()){
			view.CheckStatus();
		}
	}
}
