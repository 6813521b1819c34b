/*
 * Plays a rise-from-the-ground shader effect. It swaps in an animation material, eases its _Height
 * from -12 toward 0, and after 3 seconds restores the original shared material.
 */
using UnityEngine;

public class BuildAnimVertex : MonoBehaviour {
	
	Material mat;
	
	public Material originalMaterial;
	public Material animMaterial;
	
	bool stopped = true;
	
	public void Build () 
	{		
		//for paths
		if (renderer)
		{
			renderer.material = animMaterial;
		    // Reading renderer.material gives this object its own material instance, which
		    // OnDisable destroys.
		    mat = renderer.material;
		}
		else
		{
			GetComponentInChildren<Renderer>().material = animMaterial;
            mat = GetComponentInChildren<Renderer>().material;
		}
		
		mat.SetFloat("_Height", -12);
		
		stopped = false;
		
		Invoke("Stop", 3);
	}
	
	void Update()
	{
		if (!stopped && mat)
		    mat.SetFloat("_Height", Mathf.Lerp(mat.GetFloat("_Height"), 0, 3*Time.deltaTime * Random.Range(0.9f, 1.1f)));
		else 
		{
			Stop();
			enabled = false;
		}
	}
	
	void OnDisable()
	{
		Destroy(mat);
	}
	
	void Stop()
	{
		if (renderer)
		    renderer.sharedMaterial = originalMaterial;
		else
			GetComponentInChildren<Renderer>().sharedMaterial = originalMaterial;
		
		stopped = true;
		
		enabled = false;
	}
}
