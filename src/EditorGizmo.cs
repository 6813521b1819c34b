/*
 * Draws a sphere of radius 2 in gizmoColor at this object's position in the editor.
 */
using UnityEngine;

public class EditorGizmo : MonoBehaviour {

	public Color gizmoColor;

	void OnDrawGizmos () {
		Gizmos.color = gizmoColor;
		Gizmos.DrawSphere(transform.position,2);
	}
}
