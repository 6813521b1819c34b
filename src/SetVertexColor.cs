/*
 * Paints every vertex of this object's mesh with vertexColor once in Awake, then removes the
 * component.
 */
using UnityEngine;

[AddComponentMenu("Rendering/SetVertexColor")]
public class SetVertexColor : MonoBehaviour {
	public Color32 vertexColor;
	void Awake(){
		MeshFilter mf = GetComponent<MeshFilter>();
		Mesh m = mf.mesh;
		Vector3[] vertices = m.vertices;
		Color32[] colors = new Color32[vertices.Length];
		for(int i=0; i<vertices.Length; ++i) colors[i] = vertexColor;
		m.colors32 = colors;
		Destroy(this);
	}
}
