/*
 * Maps chapter indices onto a repeating color list. It sets the camera background color and offers
 * matching 1x1 textures, which are built in Awake and destroyed with the component.
 */
using UnityEngine;

public class CameraBackgroundColorSwitcher : MonoBehaviour {
	public int startChapterId;
	public Color[] colors;
	public Texture2D[] textures;

	// Use this for initialization
	void Awake () {
		Color[] colorToFill = new Color[1];
		textures = new Texture2D[colors.Length];
		for (int i=0 ; i<colors.Length ; i++) {
			textures[i] = new Texture2D(1, 1);
			for (int j=0 ; j<colorToFill.Length ; j++) {
				colorToFill[j] = colors[i];
			}
			textures[i].SetPixels(colorToFill);
			textures[i].Apply();
		}
	}

	void OnDestroy () {
		for (int i=0 ; i<textures.Length ; i++) {
			Destroy(textures[i]);
		}
	}
	
	public void applyColor(int chapterIndex) {
		// Indices wrap from startChapterId: with a start of 3 and three colors, chapter 7 uses
		// color 1. Chapters before the start leave the background unchanged.
		int i = chapterIndex - startChapterId;
		if (i >= 0) {
			i = i%colors.Length;
			gameObject.camera.backgroundColor = colors[i];
		}
	}

	public Color getColor(int chapterIndex) {
		int i = chapterIndex - startChapterId;
		// Unlike applyColor, chapters before the start mirror through Abs: chapter 1 with a start
		// of 3 uses index 2.
		i = Mathf.Abs(i)%colors.Length;
		return colors[i];
	}

	public Texture2D getTexture(int chapterIndex) {
		int i = chapterIndex - startChapterId;
		i = Mathf.Abs(i)%textures.Length;
		return textures[i];
	}
}
