/*
 * Runs the 3D scene for a frame: it owns the object, action, target, animation, camera, controller
 * and preset managers, finds the tagged scene objects, loads frame content and drives the text
 * displayer. The constructor builds the managers, and init must run next because it sets
 * _controller and _textDisplayer. loadFrame is a coroutine that loads prefabs and the background
 * and then instantiates everything. unloadScene takes apart what loadFrame and addComponent set
 * up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public partial class MyModel {
	public partial class Scene {

		/// <summary>
		/// The object manager is built before the target manager because the target manager
		/// receives it.
		/// </summary>
		public Scene(MyModel model) {
			this._model = model;
			this._actionManager = new ActionManager(model, this);
			this._objManager = new ObjectManager(this, model);
			this._targetManager = new TargetManager(this._objManager, model);
			this._animManager = new AnimationManager();
			this._cameraManager = new CameraManager(this);
			this._controllerManager = new ControllerManager(this);
			this._presetManager = new PresetManager();
			this._listSceneComponent = new List<Component>();
		}

		public void init(MyModel.Param.Scene sceneParam, MyModel model) {

			// Runs first because the camera checks below read mainCamera and camera2 from the
			// object manager.
			this._objManager.init(sceneParam);

			// find main objects in scene
			this._controller = GameObject.FindGameObjectWithTag("GameController");
			this._textDisplayer = GameObject.FindGameObjectWithTag("TextDisplayer");
			this._cameraBackground = GameObject.FindGameObjectWithTag("CameraBackground");

			if(this._objManager.mainCamera) {
				this._cameraManager.push(CameraManager.Select.Main, this._objManager.mainCamera);
			}

			// The text displayer is calibrated only when a secondary camera exists, before that
			// camera is registered.
			if(this._objManager.camera2) {
				if(this._textDisplayer) {
					TextDisplayer displayer = this._textDisplayer.GetComponent<TextDisplayer>();
					displayer.calibrate();
				}
				this._cameraManager.push(CameraManager.Select.Secondary, this._objManager.camera2);
			}

			// Load preset
			PresetManager preset;
			// A loaded preset replaces the manager only when load returns one; otherwise the
			// default from the constructor stays.
			if((preset = this._presetManager.load()) != null) {
				this._presetManager = preset;
			}
		}

		// *******************************************
		// Methods
		// *******************************************
		public Component addComponent(string componentType) {
			Component component;
			if((component = this._controller.GetComponent(componentType))) {
				Debug.LogWarning ("Component " + componentType + " is already in scene");
				return component;
			}
			component = this._controller.AddComponent(componentType);
			this._listSceneComponent.Add(component);
			return component;
		}

		public Component getComponent(string componentType) {
			return this._controller.GetComponent(componentType);
		}

		/// <summary>
		/// Destroys the component at once, but leaves it in _listSceneComponent; unloadScene clears
		/// that list after calling this.
		/// </summary>
		public void removeComponent(Component component) {
			GameObject.DestroyImmediate(component);
		}

		/// <summary>
		/// Coroutine. It clears the actions, then picks gallery prefabs by content type. Images
		/// without video load both galleries. A ZallanexTemplate01 document without images loads
		/// only the lightbox. Images together with video load neither. It then loads the prefab or
		/// background of each content in the given language, instantiates everything and sets
		/// _loadingDone.
		/// </summary>
		public IEnumerator loadFrame(global::M3DP.Frame frame, string language)
		{
			bool backgroundFound = false;
			this._actionManager.destroyAll();
			if(frame.hasContentType(global::M3DP.Frame.Content.Type.Image) && !frame.hasContentType(global::M3DP.Frame.Content.Type.Video)) {
				this._objManager.loadPrefab("ImageLightboxGallery");
				this._objManager.loadPrefab("ImageCoverFlow");
			} else if(!frame.hasContentType(global::M3DP.Frame.Content.Type.Image) && this._model.m3dp.m3dp.type == global::M3DP.Type.ZallanexTemplate01) {
				this._objManager.loadPrefab("ImageLightboxGallery");
			}

			foreach(global::M3DP.Frame.Content content in frame.contents) {
				if(content.lang == language) {
					if(content.type == global::M3DP.Frame.Content.Type.Rotate || content.type == global::M3DP.Frame.Content.Type.Legend ||
						content.type == global::M3DP.Frame.Content.Type.Environnement) {
						this._objManager.loadPrefab(content.resource);
						// Waits one frame after each prefab load before reading the next content.
						yield return null;
					} else if(content.type == global::M3DP.Frame.Content.Type.Background) {
						// Each Background content is applied in turn, so the last one wins.
						Texture backTexture = this._model.loadTexture(content.resource);
						this.setCameraBackground(backTexture);
						backgroundFound = true;
					}
				}
			}
			// Without a background in this language, the camera background is cleared rather than
			// kept from the previous frame.
			if(!backgroundFound) {
				this.setCameraBackground(null);
			}

			this._objManager.instantiateAll();
			this._loadingDone = true;
			yield return null;
		}

		// Texts
		public void renderFrameText(MyModel model, MyView view) {
			if(model.m3dp.getCurrentFrame() == null)
				return;

			if(this._textDisplayer == null)
				return;
				
			TextDisplayer displayer;
			if((displayer = this._textDisplayer.GetComponent<TextDisplayer>()) == null)
				return;

			if(model.m3dp.getCurrentFrame().questions.Count == 0) {
				//Create data frame text with text wrapper
				global::M3DP.Frame.DataText textData = model.m3dp.getCurrentFrame().getDataText(model.param.lang, 0);
				HtmlBehaviour html = displayer._textRenderer.GetComponent<HtmlBehaviour>();
				if(textData != null && html) {
					// Loads html
					html.html = textData.text;
					
					// minY and availableHeight come from the same dataMiddleRect as the view rect,
					// cast to int.
					html.minY = (int)model.display.dataMiddleRect.y;
					html.availableHeight = (int)model.display.dataMiddleRect.height;
					html.setViewRect(
						(int)model.display.dataMiddleRect.x,
						(int)model.display.dataMiddleRect.y,
						(int)model.display.dataMiddleAreaRect.width,
						(int)(4f * (model.display.fullscreenButtonSize.x / 7f)),
						(int)(model.display.fullscreenButtonSize.y / 2f)
					);

                    if(model.search.displayTools) {
						foreach (string searchKeyword in model.search.SearchKeywords) {
							string SearchKeywordCapital = StringHelper.UppercaseFirst(searchKeyword);
							// in the text between the tags only, not in the tags and their attributes
							html.html = Regex.Replace(html.html, "[^<>]+(?=<|$)", text => text.Value.Replace(searchKeyword, "<font color=\"#e47f00\">" + searchKeyword + "</font>"));
							html.html = Regex.Replace(html.html, "[^<>]+(?=<|$)", text => text.Value.Replace(SearchKeywordCapital, "<font color=\"#e47f00\">" + SearchKeywordCapital + "</font>"));
						}
					}
				}
			}
			
			// DefaultSizeDiff is a static setting of the HTML engine, so this choice applies to
			// all HTML rendered afterwards.
			if(model.display.mainGUISkin.name.Contains("_HD")) {
				HTMLEngine.HtEngine.DefaultSizeDiff = 6;
			} else {
				HTMLEngine.HtEngine.DefaultSizeDiff = 0;
			}

			displayer.render(model, view, false);

			// Only switches fullscreen mode on; nothing here turns it off.
			if(model.display.isComponentFullscreen(view.marketDataView)) {
				displayer.setIsFullscreenMode(true);
			}
		}

		/// <summary>
		/// Reloads the raw HTML and renders it. Unlike renderFrameText it skips the questions
		/// check, the layout, the search highlights and the skin-based size.
		/// </summary>
		public void resetFrameText(MyModel model, MyView view) {
			if(model.m3dp.getCurrentFrame() == null)
				return;

			if(this._textDisplayer == null)
				return;

			TextDisplayer displayer;
			if((displayer = this._textDisplayer.GetComponent<TextDisplayer>()) == null)
				return;

			global::M3DP.Frame.DataText textData = model.m3dp.getCurrentFrame().getDataText(model.param.lang, 0);
			HtmlBehaviour html = displayer._textRenderer.GetComponent<HtmlBehaviour>();
			if(textData != null && html) {
				// Loads html
				html.html = textData.text;
			}

			displayer.render(model, view, false);

		}
		
		/// <summary>
		/// Unity's object test treats a missing or destroyed displayer object as false.
		/// </summary>
		public void clearFrameText(MyModel model) {
			TextDisplayer displayer;
			if(!this._textDisplayer || (displayer = this._textDisplayer.GetComponent<TextDisplayer>()) == null)
				return;

			displayer.clearAll();
		}
		
		public void destroyFrameText(MyModel model) {
			TextDisplayer displayer;
			if(!this._textDisplayer || (displayer = this._textDisplayer.GetComponent<TextDisplayer>()) == null)
				return;

			HtmlBehaviour html = displayer._textRenderer.GetComponent<HtmlBehaviour>();
			if(html) {
				html.html = string.Empty;
			}
		}

		/// <summary>
		/// Empties the HTML first, so a frame with questions renders with no HTML instead of the
		/// previous text.
		/// </summary>
		public void reloadFrameText(MyModel model, MyView view) {
			this.destroyFrameText(model);
			this.renderFrameText(model, view);
		}

		public void resizeFrameText(MyModel model, float size) {
			TextDisplayer displayer;
			if(!this._textDisplayer || (displayer = this._textDisplayer.GetComponent<TextDisplayer>()) == null)
				return;
			displayer.resize(size, true);
		}

		/// <summary>
		/// Returns -1 when there is no text displayer.
		/// </summary>
		public float getFrameTextSize(MyModel model) {
			TextDisplayer displayer;
			if(!this._textDisplayer || (displayer = this._textDisplayer.GetComponent<TextDisplayer>()) == null)
				return -1.0f;
			return displayer.getTextSize();
		}

		public void setFrameTextIsFullscreen(bool value) {
			TextDisplayer displayer;
			if(!this._textDisplayer || (displayer = this._textDisplayer.GetComponent<TextDisplayer>()) == null)
				return;
			displayer.setIsFullscreenMode(value);
		}

		// cameras
		public int getTextPositionByWorldPosition(Vector2 screenPosition) {
			int pos = -1;

			TextDisplayer displayer;
			if(this._textDisplayer && (displayer = this._textDisplayer.GetComponent<TextDisplayer>())) {
				Vector3 worldPosition = this._cameraManager.screenToWorldPosition(CameraManager.Select.Secondary, screenPosition, 0.95f);
				pos = displayer.getTextPositionByWorldPosition(worldPosition);
			}

			return pos;
		}

		// -------------------------------------------
		// Managers
		// -------------------------------------------
		public GameObject instantiate(UnityEngine.Object obj) {
			return this._objManager.instantiate(obj);
		}

		public GameObject loadAndInstantiatePrefab(string name) {
			return this._objManager.loadAndInstantiatePrefab(name);
		}

		public void destroy(GameObject gObj) {
			this._objManager.destroy(gObj);
		}

		// *******************************************
		// Public methods
		// *******************************************
		// -------------------------------------------
		// getters
		// -------------------------------------------
		public GameObject getSceneGameObject(string name) {
			// Returns the first scene object with that exact name, or null.
			GameObject res = null;
			foreach(GameObject gObj in this._objManager.listSceneGameObject) {
				if(gObj.name == name) {
					res = gObj;
					break;
				}
			}
			return res;
		}

		/// <summary>
		/// Destroys the scene objects, removes the tracked components, then resets animations, the
		/// main camera and the switches. Unused assets are unloaded last, once those objects no
		/// longer hold them.
		/// </summary>
		public void unloadScene() {
			this._objManager.destroyAllInScene();

			foreach(Component comp in this._listSceneComponent) {
				this.removeComponent(comp);
			}

			this._listSceneComponent.Clear();
			this._animManager.reset();
			this._cameraManager.resetCamera(MyModel.Scene.CameraManager.Select.Main);
			this._targetManager.removeAllSwitch();
			Resources.UnloadUnusedAssets();
		}

		public void update() {
			// Only the target manager is updated here.
			this._targetManager.update();
		}

		// *******************************************
		// Privates
		// *******************************************
		private bool _loadingDone;
		private MyModel _model;
		private GameObject _controller;
		private GameObject _textDisplayer;
		private GameObject _cameraBackground;
		private List<Component> _listSceneComponent;
		private ActionManager _actionManager;
		private TargetManager _targetManager;
		private ObjectManager _objManager;
		private AnimationManager _animManager;
		private CameraManager _cameraManager;
		private ControllerManager _controllerManager;
		private PresetManager _presetManager;

	}
}
