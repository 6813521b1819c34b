/*
 * Draws the agent's current path through a LineRenderer each frame.
 */
using UnityEngine;

public class TruckRoute : MonoBehaviour {
	NavMeshAgent agent;
	LineRenderer line;

	void Start () {
		agent = GetComponent<NavMeshAgent>();
		line = GetComponent<LineRenderer>();
	}
	
	// Update is called once per frame
	public void Update () {
		// Without a path, the line keeps its last route until ResetRoute clears it.
		if (!agent.hasPath) return;
		NavMeshPath p = agent.path;
		for (int i = 0; i < p.corners.Length; i++) {
			line.SetVertexCount(p.corners.Length);
			line.SetPosition(i, p.corners[i]);
		}
	}

	public void ResetRoute () {
		line.SetVertexCount(0);
	}
}
