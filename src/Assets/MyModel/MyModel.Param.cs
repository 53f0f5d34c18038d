/*
 * Plain settings containers for display layout, scene camera speeds and legend sizing, along with
 * the language code and the document path. Param's constructor creates one of each nested object
 * with defaults, so none of them is null unless a setter replaces it. No setter here validates or
 * recomputes anything: each property stores and returns a single field. Legend is the one place
 * where values are derived, and only once, in its constructor.
 */
using UnityEngine;

public partial class MyModel {
	public class Param
	{
		// -------------------------------------------
		// Nested classes
		// -------------------------------------------

		public class Display {
			
			/// <summary>
			/// screenWidth and screenHeight are not set here, so they start at 0 until assigned.
			/// coverItemPerLine starts at 10 even though it is a float, and the int literal 10 for
			/// coverItemPadding is widened to float.
			/// </summary>
			public Display() {
				this._skinName = string.Empty;
				this._useHistory = false;
				this._buttonPerLine = 0;
				this._buttonConnectionPadding = 0.0f;
				this._buttonConnectionWidth = 0.0f;
				this._buttonConnectionHeight = 0.0f;
				this._coverItemCount = 0;
				this._coverItemPerLine = 10.0f;
				this._coverItemPadding = 10;
			}

			// member accessors
			// --------------
			public bool useHistory {
				get { return this._useHistory; }
				set { this._useHistory = value; }
			}

			/// <summary>
			/// Stored as integers, unlike the float button and cover sizes below.
			/// </summary>
			public int screenWidth {
				get { return this._screenWidth; }
				set { this._screenWidth = value; }
			}

			public int screenHeight {
				get { return this._screenHeight; }
				set { this._screenHeight = value; }
			}

			/// <summary>
			/// Starts at 0, so any layout that divides by it needs a value set first.
			/// </summary>
			public int buttonPerLine {
				get { return this._buttonPerLine; }
				set { this._buttonPerLine = value; }
			}

			public float buttonConnectionWidth {
				get { return this._buttonConnectionWidth; }
				set { this._buttonConnectionWidth = value; }
			}

			public float buttonConnectionHeight {
				get { return this._buttonConnectionHeight; }
				set { this._buttonConnectionHeight = value; }
			}

			public float buttonConnectionPadding {
				get { return this._buttonConnectionPadding; }
				set { this._buttonConnectionPadding = value; }
			}

			public int coverItemCount {
				get { return this._coverItemCount; }
				set { this._coverItemCount = value; }
			}

			public float coverItemPadding {
				get { return this._coverItemPadding; }
				set { this._coverItemPadding = value; }
			}

			public float coverItemPerLine {
				get { return this._coverItemPerLine; }
				set { this._coverItemPerLine = value; }
			}

			public string skinName{
				get { return this._skinName; }
				set { this._skinName = value; }
			}

			// members
			// --------------
			private string _skinName;
			private bool _useHistory;
			private int _screenWidth;
			private int _screenHeight;
			private int _buttonPerLine;
			private float _buttonConnectionWidth;
			private float _buttonConnectionHeight;
			private float _buttonConnectionPadding;
			/// <summary>
			/// coverItemCount starts at 0.
			/// </summary>
			private int _coverItemCount;
			private float _coverItemPadding;
			private float _coverItemPerLine;
		};

		public class Scene {

			// *******************************************
			// Globals
			// *******************************************
			public static string rotateSetting = "scene.input_sensibility";
			public static string zoomSetting = "scene.zoom_sensibility";

			// *******************************************
			// Constructor
			// *******************************************
			public Scene() {
				// The camera rects start as all-zero rects until assigned.
				this._mainCameraRect = new Rect();
				this._camera2Rect = new Rect();
				// Each current speed starts equal to its default, which keeps a separate copy of
				// the starting value; Vector3 is a value type, so changing one does not change the
				// other.
				this._zoomSpeed = 100.0f;
				this._defaultZoomSpeed = 100.0f;
				this._defaultRotateSpeed = new Vector3(175.0f,175.0f,100.0f);
				// Rotate starts at 175 on x and y and 100 on z.
				this._rotateSpeed = new Vector3(175.0f,175.0f,100.0f);
				this._defaultTranslateSpeed= new Vector3(15.0f,15.0f,15.0f);
				// Translate starts at 15 on every axis.
				this._translateSpeed = new Vector3(15.0f,15.0f,15.0f);
			}

			// *******************************************
			// Accessors
			// *******************************************
			public Rect mainCameraRect {
				get { return this._mainCameraRect; }
				set { this._mainCameraRect = value; }
			}
			
			public Rect camera2Rect {
				get { return this._camera2Rect; }
				set { this._camera2Rect = value; }
			}

			public float zoomSpeed {
				get { return this._zoomSpeed; }
				set { this._zoomSpeed = value; }
			}

			/// <summary>
			/// The defaults are stored apart from the current values, so the current ones can be
			/// set back to them.
			/// </summary>
			public float defaultZoomSpeed {
				get { return this._defaultZoomSpeed; }
				set { this._defaultZoomSpeed = value; }
			}

			public Vector3 rotateSpeed {
				get { return this._rotateSpeed; }
				set { this._rotateSpeed = value; }
			}

			public Vector3 defaultRotateSpeed {
				get { return this._defaultRotateSpeed; }
				set { this._defaultRotateSpeed = value; }
			}

			public Vector3 translateSpeed {
				get { return this._translateSpeed; }
				set { this._translateSpeed = value; }
			}

			public Vector3 defaultTranslateSpeed {
				get { return this._defaultTranslateSpeed; }
				set { this._defaultTranslateSpeed = value; }
			}

			// *******************************************
			// Privates
			// *******************************************
			private Rect _mainCameraRect;
			private Rect _camera2Rect;
			private float _zoomSpeed;
			private float _defaultZoomSpeed;
			private Vector3 _rotateSpeed;
			private Vector3 _defaultRotateSpeed;
			private Vector3 _translateSpeed;
			private Vector3 _defaultTranslateSpeed;
		};

		public class Legend {
			
			// *******************************************
			// Constructor
			// *******************************************
			public Legend() {
				// defaultHeight starts at 0.
				this._defaultHeight = 0.0f;
				this._itemWidth = 100.0f;
				this._itemHeight = 20.0f;
				this._itemPadding = 0.0f;
				// The max sizes are item size plus padding on both sides, computed once here. With
				// the defaults that gives 100 + 2 × 0 = 100 wide and 20 + 0 = 20 high. Later
				// changes to itemWidth, itemHeight or itemPadding do not update them.
				this._itemMaxWidth = this._itemWidth + (2.0f * this._itemPadding);
				this._itemMaxHeight = this._itemHeight + (2.0f * this._itemPadding);
				// The switch is a square as tall as a padded item, 20 by default, and also keeps
				// that value if the item settings change later.
				this._switchSize = this._itemMaxHeight;
				// Set through the auto-property, so it has no backing field below.
				this.maxItemCount = 6;
			}
			
			// *******************************************
			// Accessors
			// *******************************************
			public float defaultHeight {
				get { return this._defaultHeight; }
				set { this._defaultHeight = value; }
			}
			
			public float itemWidth {
				get { return this._itemWidth; }
				set { this._itemWidth = value; }
			}
			
			public float itemHeight {
				get { return this._itemHeight; }
				set { this._itemHeight = value; }
			}
			
			/// <summary>
			/// Can be set directly, independent of itemWidth and itemPadding.
			/// </summary>
			public float itemMaxWidth {
				get { return this._itemMaxWidth; }
				set { this._itemMaxWidth = value; }
			}
			
			public float itemMaxHeight {
				get { return this._itemMaxHeight; }
				set { this._itemMaxHeight = value; }
			}
			
			public float itemPadding {
				get { return this._itemPadding; }
				set { this._itemPadding = value; }
			}
			
			public float switchSize {
				get { return this._switchSize; }
				set { this._switchSize = value; }
			}
			
			public int maxItemCount { get; set; }

			// *******************************************
			// Privates
			// *******************************************
			private float _defaultHeight;
			private float _itemWidth;
			private float _itemHeight;
			private float _itemMaxWidth;
			private float _itemMaxHeight;
			private float _itemPadding;
			private float _switchSize;
		};
		
		// -------------------------------------------
		// Constructor
		// -------------------------------------------
		public Param()
		{
			// All three nested objects exist after construction, each with its own defaults.
			this._display = new MyModel.Param.Display();
			this._scene = new MyModel.Param.Scene();
			this._legend = new MyModel.Param.Legend();
			// The language code and document path start empty until assigned.
			this._lang = string.Empty;
			this._xmlPath = string.Empty;
		}

		// -----------------------------------------
		// Accessors
		// -----------------------------------------
		public string lang {
			get { return this._lang; }
			set { this._lang = value; }
		}

		public string xmlPath {
			get { return this._xmlPath; }
			set { this._xmlPath = value; }
		}

		public MyModel.Param.Display display {
			get { return this._display; }
			set { this._display = value; }
		}
		
		public MyModel.Param.Scene scene {
			get { return this._scene; }
			set { this._scene = value; }
		}
		
		public MyModel.Param.Legend legend {
			get { return this._legend; }
			set { this._legend = value; }
		}

		// -----------------------------------------
		// Privates
		// -----------------------------------------
		// members
		private string _lang;
		private string _xmlPath;
		private MyModel.Param.Display _display;
		private MyModel.Param.Scene _scene;
		private MyModel.Param.Legend _legend;
	};
}
