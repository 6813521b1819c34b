/*
 * Moves a navmesh agent between random points around a center. Setup stores the center and city
 * builder and starts a coroutine that picks a new destination whenever the agent gets close to its
 * current one. OnEnable restarts that polling once the vehicle has been placed.
 */
using UnityEngine;
using System.Collections;

public class AIVehicle : MonoBehaviour {
	
	private CityBuilder cb;
	private Vector3 wp;
	private NavMeshAgent navAgent;
	private Vector3 tp;
	private bool initialized;
	
	public void Setup(Vector3 pos, CityBuilder cityBuilder)
	{
		cb = cityBuilder;
		navAgent = GetComponent<NavMeshAgent>();
		tp = pos;
		
		StartCoroutine(Check());
	}
	
	
	void OnEnable()
	{
		if (!initialized)
			return;
		
		StopAllCoroutines();
		StartCoroutine(Check());

		if (PauseManager.paused)
			navAgent.Stop();
	}
	
	public void ChoosePoint()
	{
		if( ! gameObject.activeSelf )
			return;


		// Picks a random offset inside a sphere of radius cb.X × 1.2; for example, cb.X of 50
		// allows points up to 60 units from tp.
		wp = Random.insideUnitSphere * cb.X * 1.2f;
		
		wp += tp;
		wp.y = 4.5f;
		
		NavMeshHit hit;


		// Snaps the flat point to the nearest navmesh position in area mask 1, searching up to
		// 100000 units away.
		NavMesh.SamplePosition(wp, out hit, 100000, 1);
		
		wp = hit.position;
		
		// The first chosen point teleports the vehicle there, so it starts on the navmesh rather
		// than driving in from its spawn position.
		if (!initialized)
		{
			transform.position = wp;
			 
			initialized = true;
		}
		navAgent.SetDestination(wp);
	}
	
	IEnumerator Check()
	{
		while (true)
		{
			if (navAgent.remainingDistance < 6)
				ChoosePoint();
			
			
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	
}
