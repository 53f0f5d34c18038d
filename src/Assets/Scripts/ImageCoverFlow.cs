/*
 * Runs a cover-flow carousel of image items. Each Item keeps a fixed list index (itemPosition) and
 * a slot relative to the display, where slot 0 is the current item. Only the current item keeps
 * its full and addon textures loaded, while every item carries small previews built when it is
 * added. Drags call updatePosition, and navigation calls displayNext, displayPrevious,
 * displayFirst or displayItem. An outside per-frame caller drives the timed auto-rotation in
 * updateCoverflow, and auto-rotation stops at the first user drag. The controller found in Awake
 * supplies the model that loads textures and gives the preview sizes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImageCoverFlow : MonoBehaviour {

	public class Item {
		private int _contentId;
		/// <summary>
		/// Integer slot relative to the current item: negative before it, positive after it.
		/// </summary>
		private int _position;
		private int _itemPosition;
		/// <summary>
		/// Unrounded slot that follows drags continuously; position is its rounded value.
		/// </summary>
		private float _absPosition;
		private string _textureName;
		private string _addonTextureName;
		private Texture _texture;
		private Texture _addonTexture;
		private Texture2D _minTexture;
		private Texture2D _minAddonTexture;

		public int contentId {
			get {return _contentId;}
			set {_contentId = value;}
		}

		public int position {
			get {return _position;}
			set {_position = value;}
		}

		public int itemPosition {
			get {return _itemPosition;}
			set {_itemPosition = value;}
		}
		
		public float absPosition {
			get {return _absPosition;}
			set {_absPosition = value;}
		}

		public string textureName {
			get {return _textureName;}
			set {_textureName = value;}
		}
		
		public string addonTextureName {
			get {return _addonTextureName;}
			set {_addonTextureName = value;}
		}

		public Texture texture {
			get {return _texture;}
			set {_texture = value;}
		}

		public Texture addonTexture {
			get {return _addonTexture;}
			set {_addonTexture = value;}
		}

		public Texture2D minTexture {
			get {return _minTexture;}
			set {_minTexture = value;}
		}

		public Texture2D minAddonTexture {
			get {return _minAddonTexture;}
			set {_minAddonTexture = value;}
		}

		public Item(string textureName, string addonTextureName) {
			_contentId = -1;
			_position = 0;
			_itemPosition = -1;
			_absPosition = 0;
			_texture = null;
			_textureName = textureName;
			_addonTexture = null;
			_addonTextureName = addonTextureName;
			_minTexture = null;
			_minAddonTexture = null;
		}
	}

	public static int previewTextureWidth = 100;
	private bool _autoRotate;
	private float _autoTimer;
	private float _timeToRotate;

	private float _cameraDistance;
	private float _iconZPosition;
	private float _angleCoef1;
	private float _angleCoef2;
	private float _itemSpace;

	/// <summary>
	/// Fraction of a slot carried between drag calls, so that small drags accumulate.
	/// </summary>
	private float _itemDecalRest;
	private bool _itemPositionChange;
	private int _itemCount;
	/// <summary>
	/// Slots of the first and last items. A value of 0 means that end is current, which blocks
	/// scrolling past it.
	/// </summary>
	private int _itemMinPosition;
	private int _itemMaxPosition;
	private Item _currentItem;
	private MyController _controller;
	private List<Item> _listItem;

	public int size {
		get{return _listItem.Count;}
	}

	public Item currentItem {
		get{return _currentItem;}
	}

	public bool autoRotate {
		get{return _autoRotate;}
	}

	public List<Item> listItem {
		get{return _listItem;}
	}

	/// <summary>
	/// Enabling the component resets the tuning values and state and replaces the item list, so
	/// re-enabling it drops all items. It starts with auto-rotation on and a 5 second interval.
	/// </summary>
	private void OnEnable() {
		_angleCoef1 = 5.1f;
		_angleCoef2 = 261;
		_cameraDistance = 0.31f;
		_itemSpace = 0.36f;
		_iconZPosition = 0.15f;

		_currentItem = null;
		_itemDecalRest = 0;
		_itemPositionChange = true;
		_itemMinPosition = 0;
		_itemMaxPosition = 0;

		_listItem = new List<Item>();
		_autoRotate = true;
		_autoTimer = 0;
		_timeToRotate = 5;
	}

	// Use this for initialization
	void Awake () {
		GameObject controller;
		// Without a tagged controller, texture loading and preview building do nothing.
		if (controller = GameObject.FindGameObjectWithTag("GameController")) {
			_controller = controller.GetComponent<MyController>();
		}else {
			_controller = null;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	void loadItemMinTexture(Item item) {
		if (_controller == null) return;
		minimizeTexture(_controller.model, item);
	}

	void loadItemTexture(Item item) {
		if (_controller == null) return;

		item.texture = _controller.model.loadTexture(item.textureName);
		item.addonTexture = _controller.model.loadTexture(item.addonTextureName);
	}

	/// <summary>
	/// Releases the full textures of an item leaving slot 0; its previews are kept.
	/// </summary>
	void unloadItemTexture(Item item) {
		Resources.UnloadAsset(item.texture);
		Resources.UnloadAsset(item.addonTexture);
		item.texture = null;
		item.addonTexture = null;
	}

	// the texture's pixels sampled down to width x height
	Color[] scalePixels(Texture2D texture, int width, int height) {
		Color[] pixels = new Color[width * height];
		for (int i = 0; i < pixels.Length; i++) {
			// Output index i maps to column i % width and row i / width, sampled at the pixel
			// centre in 0..1 texture space. With a width of 100, i = 0 samples u = 0.005. Rows
			// follow the bottom-to-top order of SetPixels.
			pixels[i] = texture.GetPixelBilinear((i % width + 0.5f) / width, (i / width + 0.5f) / height);
		}
		return pixels;
	}

	/// <summary>
	/// Builds both RGB24 previews, reusing full textures that are already loaded or loading them
	/// through the model. The sizes come from the model's vertical and horizontal preview rects.
	/// </summary>
	void minimizeTexture(MyModel model, Item item) {
		Texture2D normalTexture;
		if (item.texture) {
			normalTexture = (Texture2D)item.texture;
		}else {
			normalTexture = (Texture2D)model.loadTexture(item.textureName);
		}

		Texture2D addonTexture;
		if (item.addonTexture) {
			addonTexture = (Texture2D)item.addonTexture;
		}else {
			addonTexture = (Texture2D)model.loadTexture(item.addonTextureName);
		}

		int width;
		int height;
		width = Mathf.RoundToInt(model.display.coverFlowVerticalPreviewRect.width);
		height = Mathf.RoundToInt(model.display.coverFlowVerticalPreviewRect.height);

		item.minTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
		if (normalTexture) {
			// Only RGB24 and RGBA32 sources are sampled. For other formats or a missing source,
			// the preview keeps its unset pixels.
			if (normalTexture.format == (TextureFormat.RGB24) || normalTexture.format == TextureFormat.RGBA32) {
				item.minTexture.SetPixels(scalePixels(normalTexture, width, height));
				item.minTexture.Apply();
				normalTexture = null;
			}
		}

		width = Mathf.RoundToInt(model.display.coverFlowHorizontalPreviewRect.width);
		height = Mathf.RoundToInt(model.display.coverFlowHorizontalPreviewRect.height);

		item.minAddonTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
		if (addonTexture) {
			if (addonTexture.format == (TextureFormat.RGB24) || addonTexture.format == TextureFormat.RGBA32) {
				item.minAddonTexture.SetPixels(scalePixels(addonTexture, width, height));
				item.minAddonTexture.Apply();
				addonTexture = null;
			}
		}
	}

	public void updatePosition(float screenXDecal, bool userInput) {
		int itemShift;
		int posBefore;
		float itemDecalCalculated;
		float screenDecalCalculated;
		bool blockedFirst = false;
		bool blockedEnd = false;

		// 200 screen units move one slot. A drag of 150 gives 0.75, which with no carried rest
		// rounds to a shift of 1 and leaves -0.25 as the rest.
		itemDecalCalculated = screenXDecal/2/100;
		screenDecalCalculated = _itemDecalRest + itemDecalCalculated;

		itemShift = Mathf.RoundToInt(screenDecalCalculated);
		screenDecalCalculated -= itemShift;
		
		// The whole move is refused, with no state change, if the first item is current and the
		// shift is positive, or the last item is current and the shift is negative. A zero shift
		// is never refused.
		if (itemShift != 0) {
			if (_itemMinPosition == 0 && itemShift > 0) {
				blockedFirst = true;
			}else if (_itemMaxPosition == 0 && itemShift < 0) {
				blockedEnd = true;
			}
			if (blockedFirst || blockedEnd) {
				return;
			}
		}

		_itemMinPosition += itemShift;
		_itemMaxPosition += itemShift;
		_itemDecalRest = screenDecalCalculated;
		
		foreach (Item item in _listItem) {
			// Each item moves by the unrounded drag, and its slot is re-rounded from that.
			item.absPosition += itemDecalCalculated;

			posBefore = item.position;
			item.position = Mathf.RoundToInt(item.absPosition);
			bool positionChanged = posBefore != item.position;
			// An item leaving slot 0 drops its full textures and the item arriving there loads
			// them. An item that stays at 0 is left loaded.
			if (positionChanged && posBefore == 0) {
				unloadItemTexture(item);
			}
			
			if (item.position == 0) {
				_currentItem = item;
				// if position change, load thee texture
				if (positionChanged) {
					loadItemTexture(_currentItem);
				}
			}
		}
		// A user drag stops auto-rotation until setAutoRotate or addItem turns it back on.
		if (userInput && _autoRotate == true) {
			_autoRotate = false;
		}
		_itemPositionChange = true;
	}

	/// <summary>
	/// Must be called each frame by the owner, because Update is empty. Assumes a current item
	/// exists while auto-rotation is on.
	/// </summary>
	public void updateCoverflow() {
		if (_autoRotate == true) {
			_autoTimer += Time.deltaTime;
			if (_autoTimer >= _timeToRotate) {
				// Subtracting the interval keeps the leftover time, so an accumulation of 5.3
				// seconds starts the next interval at 0.3.
				_autoTimer -= _timeToRotate;
				// After the last item the carousel wraps to the first. updatePosition(0, false)
				// then settles the positions without counting as user input.
				if (_currentItem.itemPosition+1 < _itemCount) {
					displayNext();
				}else {
					displayFirst();
				}
				updatePosition(0, false);
			}
		}
	}
	
	public void setAutoRotate(bool value) {
		_autoRotate = value;
	}

	/// <summary>
	/// Slots are assigned in list order, with 0 for the first item. The old current item is
	/// unloaded before the new one loads, so a current item that is already first gets reloaded.
	/// </summary>
	public void displayFirst() {
		int first = 0;
		int posBefore;
		foreach (Item item in _listItem) {
			posBefore = item.position;
			item.position = first;
			if (posBefore == 0) {
				unloadItemTexture(item);
			}
			item.absPosition = item.position;
			if (item.position == 0) {
				_currentItem = item;
				loadItemTexture(_currentItem);
			}
			if (first == 0) {
				_itemMinPosition = item.position;
			}else if (first+1 == _listItem.Count) {
				_itemMaxPosition = item.position;
			}
			first++;
		}
		_itemDecalRest = 0;
	}
	public void displayNext() {
		// Does nothing at the last item or with no current item. Otherwise every slot drops by
		// one, so the item at slot 1 becomes current.
		if (currentItem == null || currentItem.itemPosition >= _listItem.Count-1) {
			return;
		}
		int first = 0;
		foreach (Item item in _listItem) {
			if (item.position == 0) {
				// The slot-0 test runs before the decrement, so it catches the outgoing item, not
				// the incoming one.
				unloadItemTexture(item);
			}
			item.position--;
			item.absPosition = item.position;
			if (item.position == 0) {
				_currentItem = item;
				loadItemTexture(_currentItem);
			}
			if (first == 0) {
				_itemMinPosition = item.position;
			}else if (first+1 == _listItem.Count) {
				_itemMaxPosition = item.position;
			}
			first++;
		}
		_itemDecalRest = 0;
	}
	public void displayPrevious() {
		// Mirror of displayNext: does nothing at the first item, and otherwise every slot rises by
		// one.
		if (currentItem == null || currentItem.itemPosition <= 0) {
			return;
		}
		int first = 0;
		foreach (Item item in _listItem) {
			if (item.position == 0) {
				unloadItemTexture(item);
			}
			item.position++;
			item.absPosition = item.position;
			if (item.position == 0) {
				_currentItem = item;
				loadItemTexture(_currentItem);
			}
			if (first == 0) {
				_itemMinPosition = item.position;
			}else if (first+1 == _listItem.Count) {
				_itemMaxPosition = item.position;
			}
			first++;
		}
		_itemDecalRest = 0;
	}
	public void displayItem(Item toDisplay) {
		if (currentItem == null) {
			return;
		}
		int first = 0;
		// Shifts every slot so the target lands on 0: a target at slot 3 moves all items by -3.
		int decal = -toDisplay.position;
		foreach (Item item in _listItem) {
			if (item.position == 0) {
				unloadItemTexture(item);
			}
			item.position += decal;
			item.absPosition = item.position;
			if (first == 0) {
				_itemMinPosition = item.position;
			}else if (first+1 == _listItem.Count) {
				_itemMaxPosition = item.position;
			}
			first++;
		}
		_itemDecalRest = 0;
		// The new current item is set after the loop, so its textures load after the old ones are
		// released. Choosing the current item again unloads and reloads it.
		_currentItem = toDisplay;
		loadItemTexture(_currentItem);
	}

	public int getCurrentContentId() {
		if (_currentItem == null) {
			return -1;
		}
		return _currentItem.contentId;
	}

	public Texture getCurrentTexture() {
		if (_currentItem == null) {
			Debug.LogWarning("getCurrentTexture() : _currentItem is null");
			return null;
		}
		return _currentItem.texture;
	}

	public Texture getCurrentAddonTexture() {
		if (_currentItem == null) {
			return null;
		}
		return _currentItem.addonTexture;
	}

	/// <summary>
	/// A new item takes the next list index as both its itemPosition and its slot, so an unscrolled
	/// carousel places it after the last item. Only the first item added to an empty list becomes
	/// current. Its preview is built now, but its full textures wait for startRender or a move to
	/// slot 0.
	/// </summary>
	public void addItem(int contentId, string textureName, string addonTextureName = null) {
		Item item = new Item(textureName, addonTextureName);
		item.contentId = contentId;
		item.itemPosition = _listItem.Count;
		item.position = _listItem.Count;
		item.absPosition = item.position;
		_itemMaxPosition = item.position;
		if (item.position == 0) {
			_currentItem = item;
		}
		_listItem.Add(item);
		_itemCount++;
		_autoRotate = true;
		loadItemMinTexture(item);
	}

	/// <summary>
	/// Loads the current item's full textures, which addItem does not do.
	/// </summary>
	public void startRender() {
		if (_currentItem != null) {
			loadItemTexture(_currentItem);
		}
	}

	public void removeAll() {
		foreach (Item item in _listItem) {
			if (item.texture) {
				Resources.UnloadAsset(item.texture);
			}
			if (item.addonTexture) {
				Resources.UnloadAsset(item.addonTexture);
			}
			item.texture = null;
			item.addonTexture = null;
			item.minTexture = null;
			item.minAddonTexture = null;
		}
		_listItem.Clear ();
		_currentItem = null;
		_itemCount = 0;
		_itemMinPosition = 0;
		_itemPositionChange = true;
		// removeAll leaves auto-rotation off, and the next addItem turns it back on.
		_autoRotate = false;
		_autoTimer = 0;
	}
}
