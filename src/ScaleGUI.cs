/*
 * Sizes a GUITexture to size times the screen width, centred across the screen and vertically
 * around its anchor. Its aspect ratio comes either from the editor inset, applied once in Awake,
 * or from the texture itself, applied on enable and in UpdateScale. The screen width is read only
 * in Awake.
 */
using UnityEngine;

public class ScaleGUI : MonoBehaviour {

	GUITexture tex;
	int textureHeight, textureWidth, screenWidth;
	float xPosition, textureAspectRatio, scaledHeight, scaledWidth;
	
	public float size = 1f;
	public bool aspectFromTexture;
	
	void Awake () {
		tex = guiTexture;
		screenWidth = Screen.width;
		scaledWidth = screenWidth * size;
		// screenWidth/2 is integer division. With width 1080 and size 0.5, scaledWidth is 540 and
		// xPosition is 270. An inset of 200x100 then gives a height of 270, drawn from -135.
		xPosition = (screenWidth/2) - (scaledWidth / 2);
		
		if(aspectFromTexture)
			return;
			
		textureHeight = (int)tex.pixelInset.height;
		textureWidth = (int)tex.pixelInset.width;
		
		textureAspectRatio = (float)textureWidth / (float)textureHeight;
		
		scaledHeight = scaledWidth / textureAspectRatio;
		
		tex.pixelInset = new Rect(xPosition, -scaledHeight * .5f, scaledWidth, scaledHeight);
	}

	/// <summary>
	/// Recomputes the height when the texture has changed, keeping the width fixed in Awake.
	/// </summary>
	public void UpdateScale () {
		if(!aspectFromTexture)
			return;
			
		textureHeight = tex.texture.height;
		textureWidth = tex.texture.width;
		
		textureAspectRatio = (float)textureWidth / (float)textureHeight;
		
		scaledHeight = scaledWidth / textureAspectRatio;
		
		tex.pixelInset = new Rect(xPosition, -scaledHeight * .5f, scaledWidth, scaledHeight);
	}

	void OnEnable () {
		if(!aspectFromTexture)
			return;
			
		textureHeight = tex.texture.height;
		textureWidth = tex.texture.width;
		
		textureAspectRatio = (float)textureWidth / (float)textureHeight;
		
		scaledHeight = scaledWidth / textureAspectRatio;
		
		tex.pixelInset = new Rect(xPosition, -scaledHeight * .5f, scaledWidth, scaledHeight);
	}
}
