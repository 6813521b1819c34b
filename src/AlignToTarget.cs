/*
 * Adds an editor context-menu action that turns this object to face the target's position.
 */
using UnityEngine;

public class AlignToTarget : MonoBehaviour {

	public Transform target;
	
	[ContextMenu("Align To Target")]
	public void Align()
	{
		transform.LookAt(target.position);
	}
}
