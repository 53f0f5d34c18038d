/*
 * Sizes and places the required CCText component to fit screen fractions as seen through a chosen
 * camera. The layout is redone on the first frame and whenever the screen size changes. Scale is
 * applied first because the width and the offset are divided by the resulting local scale.
 */
using UnityEngine;

[ RequireComponent(typeof(CCText)) ]
public class MyTextBoxRenderer : MonoBehaviour {
	public bool isInit;
	public int globalFontSize;
	// TextBox
	public string text;
	public GameObject cameraToRender;
	public Vector2 screenPosition;
	public Vector2 displaySize;
	public Vector2 currentScreenSize;

	// Use this for initialization
	void Start () {
		isInit = false;
		globalFontSize = 12;
		currentScreenSize = new Vector2(Screen.width, Screen.height);
	}

	void OnEnable() {
	}

	// Update is called once per frame
	void Update () {
		// Comparing against the stored size makes this block run only on the first frame and after
		// a resize.
		if (!isInit || Screen.width != currentScreenSize.x || Screen.height != currentScreenSize.y) {
			if (!isInit) isInit = true;
			currentScreenSize = new Vector2(Screen.width, Screen.height);

			applyTextScale();
			applyTextWidth();
			applyTextPosition();
		}
	}

	void OnGUI() {
	}

	/// <summary>
	/// Scale grows linearly with screen height: 800 pixels gives 0.012 and 1600 gives 0.024.
	/// </summary>
	void applyTextScale() {
		float localTextScale;

		/*
			Calculate localTextScale
		*/
		localTextScale = currentScreenSize.y * 0.012f / 800;

		/*
			Apply localTextScale to local transform
		*/
		transform.localScale = new Vector3(
			localTextScale,
			localTextScale,
			localTextScale
		);
	}
	void applyTextWidth() {
		if (cameraToRender) {
			float width;
			float height;

			// The left border is taken at the displaySize fraction of the screen and the right
			// border one displaySize.x width further on. The world distance between them therefore
			// spans displaySize.x of the screen width, and dividing by the scale turns it into
			// local units for Width.
			width = currentScreenSize.x * displaySize.x;
			height = currentScreenSize.y * displaySize.y;
			float textBoxWidth;
			Vector3 leftBorderWorld = cameraToRender.camera.ScreenToWorldPoint(new Vector3(width, height, cameraToRender.camera.nearClipPlane));
			width = width + displaySize.x * currentScreenSize.x;
			Vector3 rightBorderWorld = cameraToRender.camera.ScreenToWorldPoint(new Vector3(width, height, cameraToRender.camera.nearClipPlane));
			textBoxWidth = Vector3.Distance(leftBorderWorld, rightBorderWorld);
			GetComponent<CCText>().Width = textBoxWidth / transform.localScale.x;
		}
	}
	void applyTextPosition() {
		if (cameraToRender) {
			Vector3 topLeftCornerWorld;
			float width;
			float height;

			// screenPosition is a screen fraction. The y value is flipped into Unity's bottom-up
			// screen space, and the point is projected at the camera's near distance.
			width = currentScreenSize.x * screenPosition.x;
			height = currentScreenSize.y * screenPosition.y;

			/*
				Calculate TextBox offset
			*/
			topLeftCornerWorld = cameraToRender.camera.ScreenToWorldPoint(new Vector3(width + screenPosition.x, Screen.height - height - screenPosition.y, cameraToRender.camera.near));
			// Both offset axes are divided by localScale.x, which works because applyTextScale
			// sets a uniform scale.
			GetComponent<CCText>().Offset = new Vector3(topLeftCornerWorld.x / transform.localScale.x, topLeftCornerWorld.y / transform.localScale.x, 0);

			/*
				Calculate local transform position (TextBox depends)
			*/
			transform.position = new Vector3(0, 0, topLeftCornerWorld.z);
			currentScreenSize = new Vector2(Screen.width, Screen.height);
		}
	}

	void setGlobalFontSize(float perc) {
	}
}
