/*
 * Applies the same bias to every listed texture's mipmap bias at Start.
 */
using UnityEngine;

public class MipmapBias : MonoBehaviour {

public float bias;
public Texture[] textures;

// Use this for initialization
void Start () 
{
	for (int i = 0; i < textures.Length; i++) {
		textures [i].mipMapBias = bias;
	}
}
}
