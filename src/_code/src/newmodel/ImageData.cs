/*
 * Keeps a list of at most ten images ordered oldest first, looked up by asset name, plus a front
 * image and maps of display and close rects. Adding appends at the end; setFrontImage also moves
 * an image there, and eviction removes index 0, the oldest. destroyImage clears an image's
 * texture, forces a garbage collection, drops the image from the list and display map, and marks
 * the data changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public partial class MyModel {
	
	public partial class ImageData {
		#region properties
		
		private bool _usedByView;
		
		private Texture _loadTexture;
		private Texture _closeTexture;
		
		private Image _frontImage;
		private Image _clickSelection;
		
		private Rect _lightboxRect;
		private Rect _lightboxCloseRect;
		private Image _lightboxSelection;
		
		private Image _dragSelection;
		
		private bool _changed;
		
		private List<Image> _listImgs;
		private Dictionary<Image, Rect> _listDisplayRects;
		private Dictionary<Image, Rect> _listCloseRects;
		
		#endregion
		
		#region constructors
		
		public ImageData () {
			_usedByView = false;
			_frontImage = null;
			_clickSelection = null;
			_lightboxSelection = null;
			_dragSelection = null;
			_loadTexture = null;
			_closeTexture = null;
			_listImgs = new List<Image>();
			_listCloseRects = new Dictionary<Image, Rect>();
			_listDisplayRects = new Dictionary<Image, Rect>();
		}
		
		#endregion
		
		#region methods
		
		/// <summary>
		/// Returns null and adds nothing when ten images are held or one with an equal asset name
		/// exists.
		/// </summary>
		public Image addImage (string assetName) {
			int nbImages = 10;
			
			Image img = null;
			
			if (_listImgs.Count < nbImages && _listImgs.Find(i => i.assetName.CompareTo(assetName) == 0) == null) {
				img = new Image();
				img.assetName = assetName;
				img.hasAddon = false;
				
				_listImgs.Add(img);
			} 
			
			
			return img;
		}
		
		/// <summary>
		/// Unlike addImage, a known name is brought to the front instead of returning null. When
		/// the list is full, a new name evicts index 0 first: with ten images the oldest goes and
		/// the count stays ten.
		/// </summary>
		public Image addImageOrReplaceFirst (string assetName) {
			int nbImages = 10;
			Image img = null;
			
			if (_listImgs.Count < nbImages) {
				img = _listImgs.Find(i => i.assetName.CompareTo(assetName) == 0);
				if (img == null) {
					img = new Image();
					img.assetName = assetName;
					img.hasAddon = false;
					
					_listImgs.Add(img);
				} else {
					setFrontImage(img);
				}
			} else {
				img = _listImgs.Find(i => i.assetName.CompareTo(assetName) == 0);
				if (img == null) {
					destroyImage(_listImgs[0]);
					
					img = new Image();
					img.assetName = assetName;
					img.hasAddon = false;					
					
					_listImgs.Add(img);
				} else if (img != null) {
					setFrontImage(img);
				}
			}
			
			return img;
			
		}
		
		/// <summary>
		/// With addToList false it always returns a fresh image that isn't listed and ignores the
		/// limit.
		/// </summary>
		public Image addImage (string assetName, bool addToList) {
			int nbImages = 10;
			
			Image img = null;
			
			if ((addToList && _listImgs.Count < nbImages && _listImgs.Find(i => i.assetName.CompareTo(assetName) == 0) == null) || (!addToList)) {
				img = new Image();
				img.assetName = assetName;
				img.hasAddon = false;
				
				if (addToList)
					_listImgs.Add(img);
			}
			
			
			return img;
		}
		
		/// <summary>
		/// Also marks the new image as having the given add-on and makes it the front image.
		/// </summary>
		public Image addImage (string assetName, string addonAssetName) {
			int nbImages = 10;
			
			Image img = null;
			
			if (_listImgs.Count < nbImages && _listImgs.Find(i => i.assetName.CompareTo(assetName) == 0) == null) {
				img = new Image();
				img.assetName = assetName;
				img.hasAddon = true;
				img.addonAssetName = addonAssetName;
				
				_listImgs.Add(img);
				
				_frontImage = img;
			}
			
			return img;
		}
		
		public Image create (string assetName) {
			Image img = new Image();
			img.assetName = assetName;
			return img;
		}
		public void destroyImage (Image img) {
			if (img.texture) {
				img.texture = null;
			}
			// Blocks the caller until a full collection and pending finalizers finish, on every
			// destroy.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			if (_listDisplayRects.ContainsKey(img))
				_listDisplayRects.Remove(img);
			
			if (_listImgs.Contains(img))
				_listImgs.Remove(img);
			
			_changed = true;
		}
		
		public Image find (string assetName) {
			return _listImgs.Find(i => i.assetName.CompareTo(assetName) == 0);
		}
		
		public Image findInstance (Image img) {
			return _listImgs.Find(i => i == img);
		}
		
		/// <summary>
		/// Remove-then-append moves the image to the end without duplicating it; an unlisted image
		/// is appended with no count check.
		/// </summary>
		public void setFrontImage (Image image) {
			if (_listImgs.Contains(image))
				_listImgs.Remove(image);
			
			_listImgs.Add(image);
			_frontImage = image;
		}
		#endregion
	}
}
