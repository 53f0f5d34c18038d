/*
 * Keeps the gallery's image list and each image's on-screen rectangles, and finds which image lies
 * under a screen point. Each Image records load flags, asset names and textures. loadAll and
 * loadAllAddon only raise pending flags, and nothing in this file loads a texture. empty unloads
 * the textures, then clears the image list, both rectangle maps and frontImage together so they
 * stay in step. screenPointToImage uses the order of listImgs to choose between overlapping
 * rectangles, and computeLightboxRect sizes the full-screen lightbox and its close button from the
 * screen size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MyModel {

	public partial class ImageData {

		// ----------------
		// Nested Classes
		// ----------------
		public class Image {

			/// <summary>
			/// A new image starts with no textures, empty asset names and every flag false.
			/// </summary>
			public Image() {
				this.isLoaded = false;
				this.hasAddon = false;
				this.textureLoadPending = false;
				this.addonTextureLoadPending = false;
				this.assetName = string.Empty;
				this.addonAssetName = string.Empty;
				this.texture = null;
				this.addonTexture = null;
			}

			/// <summary>
			/// Derived only from texture being non-null, so it can disagree with isLoaded, which is
			/// set separately.
			/// </summary>
			public bool textureLoaded {
				get {
					return this.texture != null;
				}
			}

			public bool addonTextureLoaded {
				get {
					return this.addonTexture != null;
				}
			}

			// ----------------
			// Accessors
			// ----------------
			public bool isLoaded { get; set; }

			public bool hasAddon { get; set; }

			public bool textureLoadPending { get; set; }

			public bool addonTextureLoadPending { get; set; }

			public string assetName { get; set; }

			public string addonAssetName { get; set; }

			public Texture texture { get; set; }

			public Texture addonTexture { get; set; }
		}

		// *****************************************************

		// ----------------
		// Public Methods
		// ----------------
		public void loadAllAddon() {
			// Marks every image, whatever its hasAddon value; images already pending are left as
			// they are.
			this._listImgs.ForEach((Image img) => {
				if(!img.addonTextureLoadPending)
					img.addonTextureLoadPending = true;
			});
		}

		public void loadAll() {
			this._listImgs.ForEach((Image img) => {
				if(!img.textureLoadPending)
					img.textureLoadPending = true;
			});
		}

		public void empty() {
			if(this._listImgs.Count > 0) {
				foreach(Image img in this._listImgs) {
					// Unity's object test is false for a null or destroyed texture, so only live
					// textures are unloaded.
					if(img.texture) {
						Resources.UnloadAsset(img.texture);
						img.texture = null;
					}
					if(img.addonTexture) {
						Resources.UnloadAsset(img.addonTexture);
						img.addonTexture = null;
					}
				}
				// Runs after the per-texture unloads and the nulling of references, so the engine
				// and the garbage collector can reclaim what those textures held.
				Resources.UnloadUnusedAssets();
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				// The list and maps are cleared only after the textures are released; when
				// listImgs is already empty, none of this block runs.
				this._listImgs.Clear();
				this._listDisplayRects.Clear();
				this._listCloseRects.Clear();
				this._frontImage = null;
			}
		}

		/// <summary>
		/// Returns the image whose display rect contains the point and that sits latest in
		/// listImgs, or null. Example: listImgs is A, B, C, and the point lies inside A and C;
		/// listFrontSort gets 0 and 2, the loop keeps the larger, and C is returned. If an image in
		/// displayRects is missing from listImgs, or appears there twice, the counts at the check
		/// below differ and null is returned.
		/// </summary>
		public Image screenPointToImage(Vector2 screenPosition) {
			int n;
			Image imgPosSelected = null;
			List<int> listFrontSort = new List<int>();
			List<Image> listFronts = new List<Image>();

			// tri des images cliquées par leur position dans la liste _listImgs, plus la position
			// est haute plus l'image sera devant
			foreach(KeyValuePair<Image,Rect> pair in _listDisplayRects) {
				if(pair.Value.Contains(screenPosition)) {
					listFronts.Add(pair.Key);
				}
			}

			if (listFronts.Count > 0) {
				foreach (Image img in listFronts) {
					n = 0;
					// Records the position in listImgs for each hit, so listFrontSort[i] pairs
					// with listFronts[i].
					foreach (Image imgDatas in listImgs) {
						if (imgDatas == img) {
							listFrontSort.Add(n);
						}
						n++;
					}
				}

				if (listFronts.Count > 0 && listFronts.Count == listFrontSort.Count) {
					n = 0;
					for (int i = 0; i < listFronts.Count; i++) {
                        // Keeps the index of the highest list position; on a tie the first one
                        // found is kept.
                        if(listFrontSort[i] > listFrontSort[n]) {
							n = i;
						}
					}

					if(n < listFronts.Count) {
						if(_listDisplayRects[listFronts[n]].Contains(screenPosition)) {
							imgPosSelected = listFronts[n];
						}
					}
				}
			}

			return imgPosSelected;
		}

		/// <summary>
		/// Moves rect so its top-left corner lies within the given bounds, and moves close by the
		/// same amount so the close button stays attached. Example: rect.x = -20 and minx = 0 give
		/// offsetX = 20, so both x values rise by 20. The width and height are never changed.
		/// </summary>
		public static void clampImagePosition(float minx, float maxx, float miny, float maxy, ref Rect rect, ref Rect close) {
			
			float offsetX = Mathf.Clamp(rect.x, minx, maxx) - rect.x;
			rect.x += offsetX;
			close.x += offsetX;
			 
			float offsetY = Mathf.Clamp(rect.y, miny, maxy) - rect.y;
			rect.y += offsetY;
			close.y += offsetY;
		}

		/// <summary>
		/// Writes into model.imageData, not into this instance. The lightbox covers the whole
		/// screen. The close rect is a square of side margin at the right edge, placed 1.3 margins
		/// down. Example: a 1280-wide screen gives margin 89.6, with x = 1190.4 and y = 116.48.
		/// </summary>
		public void computeLightboxRect(MyModel model) {

			float margin = model.display.screen.x * 0.07f;

			// gallery
            model.imageData.lightboxRect = new Rect(
				0f,
				0f,
				model.display.screen.x,
				model.display.screen.y);

			// close image
			model.imageData.lightboxCloseRect = new Rect(
				model.imageData.lightboxRect.x + model.imageData.lightboxRect.width - margin,
				model.imageData.lightboxRect.y + (margin * 1.3f),
				margin,
				margin);

		}

		// ----------------
		// Accessors
		// ----------------
		public bool changed {
			get { return this._changed; }
			set { this._changed = value; }
		}

		public Image frontImage {
			get { return this._frontImage; }
			set { this._frontImage = value; }
		}

		public Image selection {
			get { return this._clickSelection; }
			set { this._clickSelection = value; }
		}

		public Image lightboxSelection {
			get { return this._lightboxSelection; }
			set { this._lightboxSelection = value; }
		}

		public Rect lightboxCloseRect {
			get { return this._lightboxCloseRect; }
			set { this._lightboxCloseRect = value; }
		}

		public Rect lightboxRect {
			get { return this._lightboxRect; }
			set { this._lightboxRect = value; }
		}

		public Image drag {
			get { return this._dragSelection; }
			set { this._dragSelection = value; }
		}

		public List<Image> listImgs {
			get { return this._listImgs; }
		}

		public Texture loadingTexture {
			get { return this._loadTexture; }
			set { this._loadTexture = value; }
		}

		public Texture closeIconTexture {
			get { return this._closeTexture; }
			set { this._closeTexture = value; }
		}

		/// <summary>
		/// Returns the live dictionary, keyed by Image, that screenPointToImage searches; the close
		/// rects use the same keys.
		/// </summary>
		public Dictionary<Image,Rect> displayRects {
			get { return this._listDisplayRects; }
		}

		public Dictionary<Image,Rect> closeRects {
			get { return this._listCloseRects; }
		}

		public bool usedByView {
			get { return this._usedByView; }
			set { this._usedByView = value; }
		}
	}
}
