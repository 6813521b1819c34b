/*
 * Half a second after enabling, charges the object's build cost, but only if money is strictly
 * above that cost and skipCost is off.
 */
using UnityEngine;

public class BuildCost : MonoBehaviour {
	
	public int cost;
	public int capacity;
	public bool skipCost;
	
	ScoreManager scm;
	
	void Awake()
	{
		scm = Camera.main.GetComponent("ScoreManager") as ScoreManager;
	}
	
	void OnEnable()
	{
		Invoke("Build", 0.5f);
	}
	
	void Build()
	{
		if (scm.money > cost && ! skipCost)
			scm.UpdateMoney(-cost);
	}
}
