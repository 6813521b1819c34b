/*
 * Draws a text field for a funding code. On Return, End, keypad Enter or Escape, it sends the text
 * to one of Funding's three check methods, chosen by the type given to Show, and then closes.
 * OnGUI and Update both watch for those keys, and the fundTimeOut flag lets only the first
 * detection submit.
 */
using UnityEngine;

public class FundingInput : MonoBehaviour {
	public GUISkin skin;
	int fundingType;
	Fade fader;
	string inputCode=string.Empty;
	/// <summary>
	/// Set on submission and cleared one second after Close, which blocks a second submission from
	/// the other handler or a repeated key press.
	/// </summary>
	bool fundTimeOut;

	public void Show(int fundType){
		fundingType = fundType;
		// Type 0 skips the fade and leaves fader unset; Close checks the same condition before
		// using fader.
		if(fundType==0) return;
		fader = FindObjectOfType<Fade>();
		StartCoroutine(fader.FadeInHalf());
	}
	
	public void Close(){
	if(fundingType!=0)	StartCoroutine(fader.FadeOutHalf());
		Invoke("FundTimeOut", 1.0f);
		enabled = false;
	}

	void FundTimeOut(){
		fundTimeOut= false;
	}
	
	void OnGUI(){
		GUI.skin = skin;
		
		// Sizes scale with screen width; for example, a 1000-pixel-wide screen gives scale 1 and a
		// 250 by 50 field.
		float scale = Screen.width * 0.001f;
		inputCode = GUI.TextField(new Rect(Screen.width*0.5f-130*scale, Screen.height*0.468f, 250*scale,50*scale), inputCode, 20 );
		// Upper-casing lets lower-case input match the generated codes, which use only capital
		// letters.
		inputCode = inputCode.ToUpper();
		
		if( Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.End || Event.current.keyCode == KeyCode.KeypadEnter || Event.current.keyCode == KeyCode.Escape){
			
			if(fundTimeOut){
				return;
			}
			fundTimeOut=true;
			
			if(fundingType == 0){
				FindObjectOfType<Funding>().CheckCodeMT1(inputCode);
			}else if(fundingType == 1){
				FindObjectOfType<Funding>().CheckCodeMS(inputCode);
			}else if(fundingType == 2){
				FindObjectOfType<Funding>().CheckCodeMT(inputCode);
			};
			
			Close();
		}
	}
	
	void Update(){
    	// Set on every frame while this component is enabled.
    	MainControls.blocked = true;
		if(Input.GetKeyDown(KeyCode.Return)|| Input.GetKeyDown(KeyCode.End)  || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Escape)){
			
			if(fundTimeOut){
				return;
			}
			fundTimeOut=true;
			
			if(fundingType == 0){
				FindObjectOfType<Funding>().CheckCodeMT1(inputCode);
			}else if(fundingType == 1){
				FindObjectOfType<Funding>().CheckCodeMS(inputCode);
			}else if(fundingType == 2){
				FindObjectOfType<Funding>().CheckCodeMT(inputCode);
			}
			
			Close();
		}
    }
}
