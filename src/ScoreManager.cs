/*
 * Tracks the city's money, loan, investments, emissions and odor, and mirrors each into its
 * TextMesh on the HUD whenever it changes. Other components push changes through the Update
 * methods, which clamp the value and refresh the display. Emissions and odor also set the emission
 * rate of every particle system gathered by FindClouds. Once per second UpdateScoreSelf adds to
 * score, which grows with money, investments and difficulty and shrinks with emissions and odor.
 * When money reaches zero and cheated is false, LoseMoney runs after a short delay to move the
 * camera and show the game-over alert.
 */
using UnityEngine;
using System.Collections;

public class ScoreManager : MonoBehaviour
{
	public static int city;
	/// <summary>
	/// Static, so it carries across scenes; each step adds half to the score rate, so 0 gives ×1
	/// and 2 gives ×2.
	/// </summary>
	public static int difficulty = 0;
	/// <summary>
	/// Upper bound that UpdateOdor clamps odor to; at 0, odor stays 0.
	/// </summary>
	public int odorLimit;
	public int money = 5000;
	public float emissions = 0;
	public float odor = 0;
	public int investments = 0;
	public int loan = 0;
	public int score = 0;
	public TextMesh scoreText;
	public TextMesh moneyText;
	public TextMesh loanText;
	public TextMesh nextPurchaseText;
	public TextMesh emissionsText;
	public TextMesh populationText;
	public TextMesh capacityText;
	public Texture2D[] status = new Texture2D[3];
	public GUITexture peopleStatus;
	public GameObject loanGui;
	public GameObject loanArrow;
	public Transform moveLoanGui;
	public Transform moveLoanHud;
	public GUITexture arrowMoney;
	public GUITexture arrowLoan;
	public GUITexture arrowPopulation;
	public GUITexture arrowCO2;
	public Texture2D GreenUp;
	public Texture2D GreenDown;
	public Texture2D RedUp;
	public Texture2D RedDown;
	public bool roadBlocked = false;
	/// <summary>
	/// nMoney counts consecutive negative money changes and picks the money arrow texture.
	/// </summary>
	int nMoney = 0, nPopulation = 0, nCO2 = 0;
	int statusprotect = 0;
	GUITexture alert;
	ParticleSystem[] clouds;
	[HideInInspector] public GameObject alertBar;
	/// <summary>
	/// While set, money reaching zero does not schedule LoseMoney.
	/// </summary>
	public bool cheated = false;
	/// <summary>
	/// Accumulated amount that DoPenalty takes from money before clearing it.
	/// </summary>
	[HideInInspector] public int penalty = 0;

	public void FindClouds ()
	{
		// Every active particle system in the scene is collected, so UpdateClouds drives all of
		// them whatever their purpose.
		ParticleSystem[] foundClouds = (ParticleSystem[])FindObjectsOfType(typeof(ParticleSystem));
		System.Array.Resize(ref clouds, foundClouds.Length);
		for (int i = 0; i < clouds.Length; i++) {
			clouds[i] = foundClouds[i];
		}
	}

	// Use this for initialization
	void Start () {
		alert = FindObjectOfType<UIControl>().alertRed;
		emissions = 0;
		odor = 0;
		// Refreshes the emissions text and drops every cloud to the 0.1 floor; clouds has to be
		// filled by FindClouds before this runs.
		UpdateEmissions(0);
		InvokeRepeating("UpdateScoreSelf", 0, 1);
	}

	void UpdateScoreSelf ()
	{
		if (PauseManager.paused || PauseManager.tutorial || roadBlocked) return;
		// Example: money 5000, no investments, difficulty 0, no pollution gives 5000·0.01·1/1 = 50
		// a tick; emissions 100 doubles the divisor and halves that to 25.
		score += (int)((money + investments) * 0.01f * (1 + difficulty * 0.5f) / (emissions * 0.01f + odor + 1));
		scoreText.text = score.ToString(); 
	}

	public void UpdateMoney (int toAdd) {
		money += toAdd;
		statusprotect++;
		// Any gain or zero change resets the streak; three losses in a row turn the arrow red.
		if (toAdd < 0) nMoney++;
		else nMoney = 0;
		if (nMoney >= 3) arrowMoney.texture = RedDown;
		else arrowMoney.texture = GreenUp;
		money = Mathf.Clamp(money, 0, 999999999);
		moneyText.text = money.ToString();

		// Cancelling first keeps one pending LoseMoney, and because LoseMoney rechecks money, a
		// gain within the 0.4 s window averts the loss.
		if (money == 0 && !cheated) {
			CancelInvoke("LoseMoney");
			Invoke ("LoseMoney", 0.4f);
		}
	}

	public void UpdateInvestments (int toAdd) {
		investments += toAdd;
	}

	/// <summary>
	/// With force, both parts snap to their end positions and ForceMove holds them there; otherwise
	/// the MoveLoan animations play and DisableAnims turns the animators off a second later.
	/// </summary>
	public void ToggleLoan (bool on, bool force) {
		if (on && loan != 0) {
			loanText.transform.parent.gameObject.SetActive(true);
			loanGui.SetActive(true);
			loanArrow.SetActive(true);
			if (force) {
				moveLoanGui.parent.GetComponent<Animator>().enabled = false;
				moveLoanHud.parent.GetComponent<Animator>().enabled = false;
				moveLoanGui.position = new Vector3(0, -0.39f, 0);
				moveLoanHud.position = new Vector3(0, -0.08f, 0);
				StartCoroutine(ForceMove());
			}
			else {
				Animator anim1 = moveLoanGui.parent.GetComponent<Animator>();
				anim1.enabled = true;
				anim1.StopPlayback();
				anim1.Play("MoveLoanGuiTo");
				Animator anim2 = moveLoanHud.parent.GetComponent<Animator>();
				anim2.enabled = true;
				anim2.StopPlayback();
				anim2.Play("MoveLoanHudTo");
				Invoke ("DisableAnims", 1);
			}
		}
		else if (!on && loanGui.activeSelf || loan == 0) {
			loanText.transform.parent.gameObject.SetActive(false);
			loanGui.SetActive(false);
			loanArrow.SetActive(false);
			moveLoanGui.position = Vector3.zero;
			moveLoanHud.position = Vector3.zero;
		}
	}

	/// <summary>
	/// Re-pins both positions with animators off for 40 physics steps, overriding any other
	/// movement during that time.
	/// </summary>
	IEnumerator ForceMove () {
		int i = 0;
		Animator moveGui = moveLoanGui.parent.GetComponent<Animator>();
		Animator moveHud = moveLoanHud.parent.GetComponent<Animator>();
		while (i < 40) {
			moveGui.enabled = false;
			moveHud.enabled = false;
			moveLoanGui.position = new Vector3(0, -0.39f, 0);
			moveLoanHud.position = new Vector3(0, -0.08f, 0);
			i++;
			yield return new WaitForFixedUpdate();
		}
	}

	void DisableAnims () {
		moveLoanGui.parent.GetComponent<Animator>().enabled = false;
		moveLoanHud.parent.GetComponent<Animator>().enabled = false;
	}

	public void UpdateLoan (int toAdd) {
		// With no outstanding loan, toAdd is ignored; otherwise money and loan move together, so
		// repaying -500 takes 500 from each, both floored at 0.
		if (loan <= 0) {
			loan = 0;
		}
		else {
			money += toAdd;
			loan += toAdd;
			money = Mathf.Clamp(money, 0, 999999999);
			moneyText.text = money.ToString();
			loan = Mathf.Clamp(loan, 0, 999999999);
			loanText.text = loan.ToString();
		}
	}

	public void UpdateNextPurchase (int np) {
		nextPurchaseText.text = np.ToString();
	}

	public void UpdateEmissions (float toAdd) {
		// Cloud rate follows this change, not the total: adding 100 gives 0.35, while a removal
		// gives a negative value that is raised to 0.1.
		UpdateClouds(toAdd*0.0035f);
		emissions += toAdd;
		emissions = Mathf.Clamp(emissions, 0, 999999);
		emissionsText.text = ((int)emissions).ToString();
	}

	public void UpdateOdor (float toAdd) {
		// Exactly 0.0001f only resets the people status to status[0]; odor is left unchanged, even
		// while paused.
		if (toAdd == 0.0001f) {
			peopleStatus.texture = status[0];
		}
		else {
			if (PauseManager.paused) return;
			// Uses odor before this change: odor 100 with emissions 1000 gives 0.4 + 0.1 = 0.5.
			UpdateClouds(odor*0.004f+emissions*0.0001f);
			odor += toAdd;
			odor = Mathf.Clamp(odor, 0, odorLimit);
			if (odor < 3.5f) {
				peopleStatus.texture = status[0];			
			}
			else if (odor > 5.7f) {
				peopleStatus.texture = status[2];		
			}
			else {
				peopleStatus.texture = status[1];		
			}
		}
	}

	public void UpdatePopulation (int population, int maxCapacity) {
		// Shown population is offset by half the capacity and capped, so 20 of 100 shows 70 and 80
		// of 100 shows 100.
		populationText.text = Mathf.Clamp((int)(population + maxCapacity * 0.5f), 0, maxCapacity).ToString();
		capacityText.text = maxCapacity.ToString();
		moneyText.text = money.ToString();
	}

	public void UpdateClouds (float toAdd) {
		for (int i = 0; i < clouds.Length; i++) {
			clouds[i].emissionRate = toAdd;
			clouds[i].emissionRate = Mathf.Clamp(clouds[i].emissionRate, 0.1f, 1.5f);
		}
	}

	public void DoPenalty ()
	{
		// Going through UpdateMoney keeps the arrow streak and the zero-money check.
		UpdateMoney(-penalty);
		penalty = 0;
	}

	void LoseMoney ()
	{
		// Money regained since scheduling cancels the loss.
		if (money > 0) return;
		CameraControl camC = FindObjectOfType<CameraControl>();
		camC.MoveCamera(GameObject.Find("Start Position Mid").transform.position, camC.maxFov);
		StartCoroutine(ShowAlert("Lose Money", 0.2f));
		AudioManager.PlayAudio(AudioManager.UI_GameOver);
	}

	IEnumerator ShowAlert (string tex, float delay) {
		// Loads the texture from Resources/Alerts by name; the alert object appears only after
		// delay.
		alert.texture = Resources.Load("Alerts/" + tex) as Texture;
		yield return new WaitForSeconds(delay);
		alert.gameObject.SetActive(true);
	}
}
