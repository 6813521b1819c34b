/*
 * Swaps this object's GUITexture between the selected and unselected textures.
 */
using UnityEngine;

public class TruckButton : MonoBehaviour {
	public Texture selected, unselected;

	public void Toggle (bool on) {
		if (on) {
			guiTexture.texture = selected;
		}
		else {
			guiTexture.texture = unselected;
		}
	}
}
