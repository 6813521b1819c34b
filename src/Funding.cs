/*
 * Builds date-derived nine-letter codes in two families, MT and MS, for the previous, current and
 * next UTC day, and grants funding when typed input matches one of them. Generate rebuilds all six
 * public code strings from the clock. Each check method calls Generate first, so a result always
 * reflects the moment of checking. CheckCodeMT1 credits the ScoreManager found in Start, so Start
 * must have run before it is called. CheckCodeMT and CheckCodeMS credit the CitySetup on a named
 * scene object and store the last rewarded code in PlayerPrefs, so one day's code pays only once.
 */
using UnityEngine;
using System;

public class Funding : MonoBehaviour {
	/// <summary>
	/// Found in Start and used only by CheckCodeMT1.
	/// </summary>
	ScoreManager scoreManager;
	/// <summary>
	/// Each table turns a digit 0 to 9 into the character at that index. The MT family uses charsy,
	/// charsm and charsd for its three segments, and the MS family uses charsys, charsms and
	/// charsds.
	/// </summary>
	string charsy = "QWERTYUIOP";
	string charsm = "ASDFGHJKLZ";
	string charsd = "XCVBNMQWER";
	string charsds = "QWERTYUIOP";
	string charsys = "ASDFGHJKLZ";
	string charsms = "XCVBNMQWER";
	/// <summary>
	/// code and codeMS hold the current day's codes, the y suffix the previous day's and the t
	/// suffix the next day's; every Generate overwrites all of them.
	/// </summary>
	public string code = string.Empty;
	public string codey = string.Empty;
	public string codet = string.Empty;
	public string codeMS = string.Empty;
	public string codeMSy = string.Empty;
	public string codeMSt = string.Empty;

	void Start () {
		Generate();
		scoreManager = FindObjectOfType<ScoreManager>();
	}
	
	void Generate(){
		// Clearing first matters because the loops append with +=; without it, a second call would
		// keep the old prefix after the cut to nine characters.
		code = codey = codet = codeMS = codeMSy = codeMSt = string.Empty;
		DateTime dat = System.DateTime.UtcNow;
		// The digit source is the decimal strings of Year*Day, Month*Year*Day and Day*Month joined
		// end to end.
		String yeardate =(dat.Year * dat.Day).ToString() + (dat.Month * dat.Year * dat.Day).ToString()+(dat.Day * dat.Month).ToString();
		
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
		
		// With a four-digit year, the first two products have at least four digits each and the
		// third has at least one, so at least nine characters exist before this cut.
		code = code.Substring(0,9);
		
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
		
		//YESTERDAY
		dat = dat.AddDays(-1);
		
		yeardate =(dat.Year * dat.Day).ToString() + (dat.Month * dat.Year * dat.Day).ToString()+(dat.Day * dat.Month).ToString();
		
		//Y
		for(int x=0; x < (dat.Year * dat.Day).ToString().Length; x++){
			codey +=charsy.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		//M
		for(int x=0; x < (dat.Month * dat.Year * dat.Day).ToString().Length; x++){
			codey +=charsm.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		//D
		for(int x=0; x < (dat.Day * dat.Month).ToString().Length; x++){
			codey +=charsd.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		codey = codey.Substring(0,9);
		
		
		//Y
		for(int x=0; x < (dat.Year * dat.Day).ToString().Length; x++){
			codeMSy +=charsys.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		//M
		for(int x=0; x < (dat.Month * dat.Year * dat.Day).ToString().Length; x++){
			codeMSy +=charsms.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		//D
		for(int x=0; x < (dat.Day * dat.Month).ToString().Length; x++){
			codeMSy +=charsds.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		codeMSy = codeMSy.Substring(0,9);
		
		//TOMORROW
		dat = dat.AddDays(2);
		
		yeardate =(dat.Year * dat.Day).ToString() + (dat.Month * dat.Year * dat.Day).ToString()+(dat.Day * dat.Month).ToString();
		
		//Y
		for(int x=0; x < (dat.Year * dat.Day).ToString().Length; x++){
			codet +=charsy.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		//M
		for(int x=0; x < (dat.Month * dat.Year * dat.Day).ToString().Length; x++){
			codet +=charsm.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		//D
		for(int x=0; x < (dat.Day * dat.Month).ToString().Length; x++){
			codet +=charsd.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		codet = codet.Substring(0,9);
		
		
		//Y
		for(int x=0; x < (dat.Year * dat.Day).ToString().Length; x++){
			codeMSt +=charsys.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		//M
		for(int x=0; x < (dat.Month * dat.Year * dat.Day).ToString().Length; x++){
			codeMSt +=charsms.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		//D
		for(int x=0; x < (dat.Day * dat.Month).ToString().Length; x++){
			codeMSt +=charsds.Substring(int.Parse(yeardate.Substring(x,1)),1);
		};
		
		codeMSt = codeMSt.Substring(0,9);
	}
	
	public void CheckCodeMT1(String inputCodemt){
		Generate();
		// A code from the previous, current or next UTC day is accepted.
		if(inputCodemt==code || inputCodemt == codey || inputCodemt == codet){
			AudioManager.PlayAudio(AudioManager.UI_Upgrade);

			// Unlike the other two checks, no PlayerPrefs record is read or written here.
			scoreManager.loan +=7000;
			scoreManager.money +=10000;
			scoreManager.UpdateMoney(0);
			scoreManager.UpdateLoan(0);
			scoreManager.ToggleLoan(true,false);
			FindObjectOfType<UIControl>().mtfSolved.SetActive(true);
			
			StartCoroutine(FindObjectOfType<MainControls>().ShowAlert("Funding MT1",0.8f));
		}else if(inputCodemt != code && inputCodemt != codey && inputCodemt != codet) {
			AudioManager.PlayAudio(AudioManager.UI_Conditions_PopUp);
			StartCoroutine(FindObjectOfType<MainControls>().ShowAlert("Funding Invalid MT",0));
		}else{
			AudioManager.PlayAudio(AudioManager.UI_Conditions_PopUp);
		}
		
	}
	
	public void CheckCodeMT(String inputCodemt){
		Generate();

		if(inputCodemt==code || inputCodemt == codey || inputCodemt == codet){
			AudioManager.PlayAudio(AudioManager.UI_Upgrade);

			// The grant is paid only when the current day's code differs from the stored one. The
			// current day's code is stored below even when the previous or next day's code
			// matched, so a second entry within the same UTC day pays nothing.
			if(code != PlayerPrefs.GetString("LastCode MT")){
			GameObject.Find("City3").GetComponent<CitySetup>().loan +=20000;
			GameObject.Find("City3").GetComponent<CitySetup>().money +=30000;
			}
			
			PlayerPrefs.SetString("LastCode MT",code);
			PlayerPrefs.SetInt("Funded MT",1);
			PlayerPrefs.Save();
			
			StartCoroutine(FindObjectOfType<MainControls>().ShowAlert("Funding MT",0));
		}else if(inputCodemt != code && inputCodemt != codey && inputCodemt != codet) {
			AudioManager.PlayAudio(AudioManager.UI_Conditions_PopUp);
			StartCoroutine(FindObjectOfType<MainControls>().ShowAlert("Funding Invalid MT",0));
		}else{
			AudioManager.PlayAudio(AudioManager.UI_Conditions_PopUp);
		};
		
		// Views re-check their status after every attempt, whether it matched or not.
		NpView[] views = FindObjectsOfType<NpView>();
        for (int i = 0; i < views.Length; i++)
        {
            views[i].CheckStatus();
        }
		
	}
	
	public void CheckCodeMS(String inputCodems){
		Generate();
		if(inputCodems==codeMS || inputCodems == codeMSy || inputCodems == codeMSt){
			AudioManager.PlayAudio(AudioManager.UI_Upgrade);

			// Uses the same once-per-day rule as CheckCodeMT, keyed on the current MS code under
			// its own PlayerPrefs key.
			if(codeMS != PlayerPrefs.GetString("LastCode MS")){
			GameObject.Find("City2").GetComponent<CitySetup>().loan +=7000;
			GameObject.Find("City2").GetComponent<CitySetup>().money +=10500;
			}
			
			PlayerPrefs.SetString("LastCode MS",codeMS);
			PlayerPrefs.SetInt("Funded MS",1);
			PlayerPrefs.Save();
			
			StartCoroutine(FindObjectOfType<MainControls>().ShowAlert("Funding MS",0));
		}else if(inputCodems != codeMS && inputCodems != codeMSy && inputCodems != codeMSt) {
			AudioManager.PlayAudio(AudioManager.UI_Conditions_PopUp);
			StartCoroutine(FindObjectOfType<MainControls>().ShowAlert("Funding Invalid MS",0));
		}else{
			AudioManager.PlayAudio(AudioManager.UI_Conditions_PopUp);
		};
		
		NpView[] views = FindObjectsOfType<NpView>();
        for (int i = 0; i < views.Length; i++)
        {
            views[i].CheckStatus();
        }
	}
}
