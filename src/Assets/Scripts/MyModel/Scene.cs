/*
 * Holds the scene part of the model: a preset store that saves the target's pose and each legend
 * part's visibility to an XML file, an object manager that loads prefabs from Resources,
 * instantiates them and sorts them into roles by tag and component, and a target manager that
 * rotates, moves, saves and restores the target and the target box. Scene exposes these managers
 * through properties, and its reset puts the target, box and main camera zoom back. Prefabs are
 * queued with loadPrefab and only become a target, pivot, environment or set of points of view
 * when instantiateAll runs; destroyAllInScene undoes that. The object manager's target, target box
 * and pivot are the shared state that every rotation, point of view and preset call reads.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public partial class MyModel
{
    public partial class Scene
    {
        /// <summary>
        /// Returns the target to the pose last taken by savePositionAndRotation and ends both auto
        /// rotations, then puts the target box back at the world origin facing the main camera and
        /// resets the main camera zoom. If no pose was ever saved, the saved fields hold zero
        /// position and identity rotation.
        /// </summary>
        public void reset()
        {
            // Reset object to initial position and rotation
            if (_objManager.target)
            {
                _targetManager.resetPositionAndRotation();
                // Both stops run so a combined state ends as Static: the first turns
                // AutoXYRotation into AutoYRotation, the second turns that into Static.
                _targetManager.stopAutoXRotation();
                _targetManager.stopAutoYRotation();
            }

            // Reset scene to initial position and rotation
            if (_objManager.targetBox)
            {
                _objManager.targetBox.transform.position = Vector3.zero;
                _objManager.targetBox.transform.rotation = Quaternion.identity;
                // LookAt runs after the rotation is cleared, so the box ends turned toward the
                // main camera rather than at identity; it needs the main camera found by
                // ObjectManager.init.
                _objManager.targetBox.transform.LookAt( _objManager.mainCamera.transform );
            }

            _cameraManager.zoomReset( CameraManager.Select.Main );
        }

        /// <summary>
        /// Reading renderer.material gives this renderer its own material instance, so only this
        /// background's texture changes. A missing background object or renderer makes the call do
        /// nothing.
        /// </summary>
        public void setCameraBackground( Texture texture )
        {
            if (_cameraBackground && _cameraBackground.renderer)
            {
                _cameraBackground.renderer.material.mainTexture = texture;
            }
        }

        /// <summary>
        /// Plain stored flag: the getter returns whatever was last set, false until then.
        /// </summary>
        public bool loadingDone
        {
            get { return _loadingDone; }
            set { _loadingDone = value; }
        }

        /// <summary>
        /// Forwarded from the object manager, so the value changes when instantiateAll registers a
        /// target or destroyAllInScene clears it.
        /// </summary>
        public GameObject scenePivot
        {
            get { return _objManager.scenePivot; }
        }
        /// <summary>
        /// Found by the MainCamera tag in ObjectManager.init; null before init runs.
        /// </summary>
        public GameObject mainCamera
        {
            get { return _objManager.mainCamera; }
        }
        public GameObject camera2
        {
            get { return _objManager.camera2; }
        }
        public GameObject controller
        {
            get { return _controller; }
        }
        public GameObject textDisplayer
        {
            get { return _textDisplayer; }
        }
        public GameObject CameraBackground
		{
			get { return _cameraBackground; }
		}

        /// <summary>
        /// The manager accessors return the stored references, so every caller shares the same
        /// manager instances.
        /// </summary>
        public ActionManager    action
        {
            get { return _actionManager; }
        }
        public TargetManager    target
        {
            get { return _targetManager; }
        }
        public ObjectManager    objects
        {
            get { return _objManager; }
        }
        public AnimationManager animations
        {
            get { return _animManager; }
        }
        public CameraManager    cameras
        {
            get { return _cameraManager; }
        }
        public ControllerManager    control
        {
            get { return _controllerManager;  }
        }
        public PresetManager presetManager
		{
			get { return _presetManager; }
		}

        /// <summary>
        /// Serialized to and from an XML document whose root element is m3dp_presets; XmlSerializer
        /// writes only public members that are not XmlIgnore, so autoIncrementId and listPresets
        /// are saved while the file path and selection state are not.
        /// </summary>
        [XmlRoot( "m3dp_presets" )]
        public class PresetManager
        {
            // Save/Current relative xml path.
            private String PresetsXmlPath = Application.persistentDataPath + "/preset.xml";

            // Used to generate new preset name default.
            public int autoIncrementId;

            /// <summary>
            /// Each Preset is written as a preset element inside a presets element.
            /// </summary>
            [XmlArray( "presets" )]
            [XmlArrayItem( "preset" )]
            public List<Preset> listPresets;

            /// <summary>
            /// Selection state lives only in memory; a loaded manager starts with it empty because
            /// the serializer builds the object through the parameterless constructor.
            /// </summary>
            [XmlIgnore]
            private String _gameObjectSelectionName;
            [XmlIgnore]
            private List<Preset> _listSelectionPreset;

            /// <summary>
            /// The counter starts at zero, so the first default name offered is Preset #0.
            /// </summary>
            public PresetManager()
            {
                autoIncrementId     = 0;
                _gameObjectSelectionName = string.Empty;
                listPresets         = new List<Preset>();
                _listSelectionPreset = new List<Preset>();
            }

            /// <summary>
            /// Reads the preset file into a new PresetManager and returns it; this instance is left
            /// unchanged, so the caller has to keep the returned object. Returns null when the file
            /// is missing or its root element is not one the serializer accepts.
            /// </summary>
            public PresetManager load()
            {
                PresetManager    tPresets = null;

                // PresetsXmlPath shouldn't be null !
                if ( !File.Exists( PresetsXmlPath ) )
                    return ( null );

                XmlReader           tReader;
                XmlSerializer       tSerializer = new XmlSerializer( typeof( PresetManager ) );
                // FileMode.Open needs the file to exist; the stream is closed in the finally block
                // whether or not deserializing succeeds.
                Stream              tFs = new FileStream( PresetsXmlPath, FileMode.Open );
                try
                {
                    if ( tFs.CanRead )
                    {
                        // A null XmlResolver stops the reader from fetching external entities or
                        // DTDs named in the file.
                        tReader = new XmlTextReader( tFs ) { XmlResolver = null };
                        // CanDeserialize checks the root element, so a well-formed file with
                        // another root yields null instead of an exception.
                        if ( tReader != null && tSerializer.CanDeserialize( tReader ) )
                            tPresets = ( PresetManager ) tSerializer.Deserialize( tReader );
                    }
                }
                finally
                {
                    tFs.Close();
                }

                return ( tPresets );
            }

            /// <summary>
            /// Writes the whole manager and replaces the file's content each time, so every call
            /// persists all presets and the current id counter.
            /// </summary>
            public void save()
            {
                // Serialize and Save the PresetManager object.
                XmlSerializer   tSerializer = new XmlSerializer( typeof( PresetManager ) );

                // An empty file is created first when none exists; the writer below opens with
                // append set to false, which truncates any earlier content.
                if ( !File.Exists( PresetsXmlPath ) )
                {
                    Stream tFs = File.Create( PresetsXmlPath );
                    tFs.Close();
                }

                // System.IO.TextWriter seem to have bug with unicode so we specify the encoding
                StreamWriter    tWriter = new StreamWriter( PresetsXmlPath, false, Encoding.Unicode );
                if ( tWriter == null )
                    return;
                try
                {
                    // Encoding.Unicode writes UTF-16 with a byte-order mark, and the serializer
                    // puts that encoding in the XML declaration, which load then reads back.
                    tSerializer.Serialize( tWriter, this );
                }
                finally
                {
                    tWriter.Close();
                }
            }

            /*
             * scene_action
             *
             */
            public void loadPreset( Preset preset, MyModel model )
            {
                // The target gets the stored rotation and then position; with no target loaded
                // this is skipped, but the part states below are still applied.
                if (model.scene.objects.target)
                {
                    model.scene.objects.target.transform.rotation = preset.objectRotation;
                    model.scene.objects.target.transform.position = preset.objectPosition;
                }

                // Each stored part is matched through the legend by object name and set to exactly
                // its saved state, hidden or shown and highlighted or not, one part at a time with
                // HighlightMode.One. Legend parts absent from the preset are not touched.
                foreach ( Preset.Part part in preset.listParts )
                {
                    if ( part.isHidden )
                        model.legend.hidePartObject( Legend.HighlightMode.One, part.objectName );
                    else
                        model.legend.unhidePartObject( Legend.HighlightMode.One, part.objectName );
                    if ( part.isObjectHighlight )
                        model.legend.highlightPartObject( Legend.HighlightMode.One, part.objectName );
                    else
                        model.legend.unhighlightPartObject( Legend.HighlightMode.One, part.objectName );
                }
            }

            /// <summary>
            /// Snapshots the current target and legend, then advances the counter so
            /// defaultPresetName moves on: with autoIncrementId 3 the suggested name was Preset #3
            /// and becomes Preset #4. addPreset alone does not advance it, and a null target makes
            /// addPreset throw when it reads the transform.
            /// </summary>
            public void createNewPreset( String name, MyModel model )
            {
                addPreset( name, model.scene.objects.target, model.legend );
                autoIncrementId++;
            }

            /// <summary>
            /// Records the object's world position and rotation plus one Part per legend part with
            /// its hidden and highlight flags.
            /// </summary>
            public void addPreset( String name, GameObject gObj, Legend legend )
            {
                Preset  tPreset = new Preset();

                tPreset.name = name;
                tPreset.objectPosition = gObj.transform.position;
                tPreset.objectRotation = gObj.transform.rotation;
                // Unity appends (Clone) to instantiated object names, so stripping it stores the
                // prefab name, Hull(Clone) becoming Hull, which is what selection compares
                // against.
                tPreset.objectName = gObj.name.Replace( "(Clone)", string.Empty );

                foreach ( Legend.Part modelPart in legend.listParts )
                    tPreset.addPart( modelPart.objectName, modelPart.isHidden, modelPart.isObjectHighlight, modelPart.isLabelHighlight );

                // The filtered list is kept in step when the new preset belongs to the selected
                // object, and the file is then saved at once.
                listPresets.Add( tPreset );

                // Refriche current selection
                if ( tPreset.objectName == _gameObjectSelectionName )
                    _listSelectionPreset.Add( tPreset );

                // Save to file to ensure no crash lose
                save();
            }

            /// <summary>
            /// Removal compares references, as Preset defines no equality of its own; an unknown
            /// preset is ignored but the file is still rewritten. The selection list is not touched
            /// here and is rebuilt by the next selectPresetFromGameObject.
            /// </summary>
            public void removePreset( Preset preset )
            {
                if ( listPresets.Contains( preset ) )
                    listPresets.Remove( preset );

                // Save to file to ensure no crash lose
                save();
            }

            /// <summary>
            /// The raw name stored here is replaced straight away by the stripped name inside
            /// selectPresetFromGameObjectName, so the stored selection ends as the prefab name
            /// without (Clone).
            /// </summary>
            public void selectPresetFromGameObject( GameObject gObj )
            {
                // Use this because the gameObject can be destroy
                // so we can't get the name.
                _gameObjectSelectionName = gObj.name;
                String tname = gObj.name.Replace( "(Clone)", string.Empty );
                selectPresetFromGameObjectName( tname );
            }

            /// <summary>
            /// Sets the selected name and refills the filtered list from all presets.
            /// </summary>
            private void selectPresetFromGameObjectName( String name )
            {
                // Before change the selection, we save the old one
                _gameObjectSelectionName = name;

                // We refriche the presetList to only return list selection's preset
                _listSelectionPreset.Clear();
                // Exact, case-sensitive match on objectName; an empty name matches only presets
                // whose objectName is empty.
                foreach ( Preset preset in listPresets )
                {
                    if ( preset.objectName == name )
                        _listSelectionPreset.Add( preset );
                }
            }

            /*
             * Getters and Setters
             */
            [XmlIgnore]
            public int presetCount
            {
                get { return ( listPresets.Count ); }
            }

            [XmlIgnore]
            public List<Preset> presetList
            {
                // Returns the live list, not a copy, so changes made through it reach the file
                // only at the next save.
                get { return ( listPresets ); }
            }

            [XmlIgnore]
            public List<Preset> selectionList
            {
                // Presets for the selected object, filled by selection and by addPreset.
                get { return ( _listSelectionPreset ); }
            }

            [XmlIgnore]
            public String defaultPresetName
            {
                get {
                    // With autoIncrementId 0 this gives Preset #0.
                    return ( "Preset #" + this.autoIncrementId );
                }
            }

            /*
             * Preset object.
             *
             */
            public class Preset
            {
                /// <summary>
                /// Display name of the preset, written as a name element.
                /// </summary>
                public String name;

                // Related GameObject infos "should be the prefab name !"
                [XmlAttribute( "object" )]
                public string objectName;
                /// <summary>
                /// World-space pose read from the transform; Unity's Vector3 and Quaternion are
                /// written through their public x, y, z and w fields.
                /// </summary>
                public Vector3 objectPosition;
                public Quaternion objectRotation;

                /// <summary>
                /// Each Part is written as a part element inside a parts element.
                /// </summary>
                [XmlArray( "parts" )]
                [XmlArrayItem( "part" )]
                public List<Part> listParts;


                public Preset()
                {
                    name = string.Empty;

                    objectName = string.Empty;
                    objectPosition = Vector3.zero;
                    objectRotation = Quaternion.identity;

                    listParts = new List<Part>();
                }

                /// <summary>
                /// Appends without checking for an existing part of the same name, so duplicate
                /// legend names give duplicate records, each applied in order by loadPreset.
                /// </summary>
                public void addPart( String objectName, bool isHidden, bool isObjectHighlight, bool isLabelHighlight )
                {
                    Part    tPart = new Part();

                    tPart.objectName = objectName;
                    tPart.isHidden = isHidden;
                    tPart.isObjectHighlight = isObjectHighlight;
                    tPart.isLabelHighlight = isLabelHighlight;

                    listParts.Add( tPart );
                }

            public class Part
                {
                    public bool isHidden;
                    public bool isObjectHighlight;
                    public bool isLabelHighlight;
                    public string objectName;

                    /// <summary>
                    /// XmlSerializer builds each part through this constructor before filling its
                    /// fields; every flag starts false.
                    /// </summary>
                    public Part()
                    {
                        isHidden = false;
                        isObjectHighlight = false;
                        isLabelHighlight = false;
                        objectName = String.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Tracks the scene objects it creates and the roles found in them: target, pivot and
        /// points of view are filled while registering, the cameras and box come from init, and
        /// _listSceneGameObject is what destroyAllInScene destroys.
        /// </summary>
        public class ObjectManager
        {
            private GameObject              _target;
            private GameObject              _targetBox;
            private GameObject              _scenePivot;
            private GameObject              _mainCamera;
            private GameObject              _mainCameraBackground;
            private GameObject              _camera2;
            private Scene                   _scene;
            private MyModel                 _model;
            /// <summary>
            /// Prefabs loaded by loadPrefab wait here until instantiateAll creates and registers
            /// them, after which the list is emptied.
            /// </summary>
            private List<UnityEngine.Object>          _listLoadedObject;
            private List<MyPointOfView>     _listPointOfView;
            private List<GameObject>        _listSceneGameObject;

            /// <summary>
            /// Only records the scene and model; cameras and box stay null until init runs.
            /// </summary>
            public ObjectManager( Scene scene, MyModel model )
            {
                _listSceneGameObject = new List<GameObject>();
                _listPointOfView = new List<MyPointOfView>();
                _listLoadedObject = new List<UnityEngine.Object>();

                _scenePivot = null;
                _target = null;
                _targetBox = null;
                _mainCamera = null;
                _mainCameraBackground = null;
                _model = model;
                _scene = scene;
            }

            /// <summary>
            /// Looks up the cameras, the background and the target box by tag and gives each camera
            /// the viewport rect from the scene parameters, with ResetAspect letting the aspect
            /// follow screen and viewport again. A tag with no object leaves its field null.
            /// </summary>
            public void init( Param.Scene sceneParam )
            {
                _mainCamera = GameObject.FindGameObjectWithTag( "MainCamera" );
                if ( _mainCamera != null )
                {
                    _mainCamera.camera.ResetAspect();
                    _mainCamera.camera.rect = sceneParam.mainCameraRect;
                }

                _mainCameraBackground = GameObject.FindGameObjectWithTag( "CameraBackground" );

                _camera2 = GameObject.FindGameObjectWithTag( "Camera2" );
                if ( _camera2 != null )
                {
                    _camera2.camera.ResetAspect();
                    _camera2.camera.rect = sceneParam.camera2Rect;
                }

                _targetBox = GameObject.FindGameObjectWithTag( "CameraTargetBox" );
            }

            /// <summary>
            /// Loads Prefab/&lt;name&gt; from a Resources folder and queues it for instantiateAll;
            /// a failed load returns null and queues nothing. Nothing is placed in the scene yet.
            /// </summary>
            public UnityEngine.Object loadPrefab( String name )
            {
                String      url = "Prefab/";
                UnityEngine.Object    tObj;          

                if ( ( tObj = Resources.Load( url + name ) ) )
                {
                    _listLoadedObject.Add( tObj );
                }
                return ( tObj );
            }

            /// <summary>
            /// Loads and instantiates in one step; the copy is tracked for destruction but skips
            /// registerGameObject, so it gets no target, environment or action role. Returns null
            /// if the prefab is not found.
            /// </summary>
            public GameObject loadAndInstantiatePrefab( String name )
            {
                String      url = "Prefab/";
                UnityEngine.Object    tObj;
                GameObject  tGObj = null;

                if ( ( tObj = Resources.Load( url + name ) ) )
                {
                    tGObj = instantiate( tObj );
                }
                return ( tGObj );
            }

            /// <summary>
            /// Walks the descendants of a target child depth-first. A child with
            /// StartScreenActivator creates a trigger labelled by the trigger.start_uc string and
            /// subscribes the activator to the trigger click; otherwise a Switchable child becomes
            /// a switch. Recursion then covers grandchildren and below, whichever branch ran.
            /// </summary>
            private void parseTargetPart( GameObject gObj )
            {
                foreach ( Transform child in gObj.transform )
                {
                    StartScreenActivator    tActivator;
                    if ( ( tActivator = child.GetComponent< StartScreenActivator >() ) != null )
                    {
                        _model.trigger.create( Internationalisation.get( "trigger.start_uc" ) );
                        // The static OnClick event gains one handler per activator found, each
                        // time a target is parsed.
                        MyModel.Trigger.OnClick += tActivator.onTapActivate;
                    }
                    else if ( child.gameObject.GetComponent< Switchable >() ) {
                        _scene.target.addSwitch( child.gameObject );
                    }
                    // Parse recursively child of our child.
                    if ( child.gameObject.transform.childCount > 0 ) {
                        parseTargetPart( child.gameObject );
                    }
                }
            }

            /// <summary>
            /// Copies the skybox material onto a Skybox added to the main camera and hides the
            /// background plane so the skybox shows; restoreBackground turns the plane back on.
            /// _mainCamera must have been found by init before a skybox is parsed.
            /// </summary>
            private void onParseSkyBoxComponent( Component component )
            {
                Skybox  tSkyBox;

                if ( !( tSkyBox = ( Skybox ) component ) )
                    return;

                // GetComponent returns the first Skybox on the camera, so when one already exists
                // the material lands on that earlier one.
                _mainCamera.AddComponent<Skybox>();
                _mainCamera.GetComponent<Skybox>().material = tSkyBox.material;

                if ( _mainCameraBackground && _mainCameraBackground.renderer )
                    _mainCameraBackground.renderer.enabled = false;
            }

            /// <summary>
            /// Makes gObj the target and sorts its direct children: a Pivot-tagged child becomes
            /// the scene pivot, the last one seen winning, a CameraAddon child may supply a skybox,
            /// a Switchable child becomes a switch, and any other child may add a point of view.
            /// Every direct child then goes to parseTargetPart, which looks only at that child's
            /// own children.
            /// </summary>
            private void registerTarget( GameObject gObj, Boolean isStatic )
            {
                // Acknoledge for target
                _target = gObj;
                // The static flag is kept on the target manager, not in this class.
                _scene.target.isStatic = isStatic;

                // Initial set
                _scenePivot = null;

                foreach ( Transform child in gObj.transform )
                {
                    Component   tComponent;

                    if ( child.gameObject.tag == "Pivot" )
                    {
                        _scenePivot = child.gameObject;
                    }
                    else if ( child.gameObject.tag == "CameraAddon" )
                    {
                        // SkyBox of the GameObject and update scene's environnement and camera.
                        if ( ( tComponent = child.gameObject.GetComponent< Skybox >() ) )
                            onParseSkyBoxComponent( tComponent );
                    }
                    else if ( child.gameObject.GetComponent< Switchable >() ) {
                        _scene.target.addSwitch( child.gameObject );
                    }
                    else
                    {
                        // Acknoledge for pov(s).
                        if ( ( tComponent = child.GetComponent< MyPointOfView >() ) )
                            _listPointOfView.Add( ( MyPointOfView ) tComponent );
                    }
                    parseTargetPart( child.gameObject );
                }
            }

            /// <summary>
            /// Only direct children of the environment root are read, and children that match none
            /// of the three cases are left alone.
            /// </summary>
            private void registerEnvironnement( GameObject gObj )
            {
                Component   tComponent;
                /*
                 * For environnement, the pivot is different or doesn't exist, 
                 * so we the child found here are NOT related to targetBox, and 
                 * will not be affected by rotations around target, they will 
                 * be affected by rotation around environnement pivot.
                 */
                foreach ( Transform child in gObj.transform )
                {
                    if ( child.gameObject.tag == "CameraAddon" ) {
                        // Setup skybox if available
                        if ( ( tComponent = child.gameObject.GetComponent< Skybox >() ) )
                            onParseSkyBoxComponent( tComponent );
                    }
                    else if ( child.gameObject.tag == "Player" ) {
                        registerController( child.gameObject );
                    }
                    else if ( child.GetComponent< Light >() )
                    {
                        // Detaching stops the light from following the root's transform, and
                        // registering it keeps it in the list destroyAllInScene destroys.
                        child.transform.parent = null;
                        registerSceneObject( child.gameObject );
                    }
                }
            }

            /// <summary>
            /// Hands a Player-tagged child to the controller manager by its Controllable type; only
            /// the Boat type is wired, and any other type, or a child without Controllable, is
            /// ignored.
            /// </summary>
            private void registerController( GameObject gObj )
            {
                Controllable    tController;

                if ( ( tController = gObj.GetComponent< Controllable>() ) == null )
                    return;

                switch ( tController._type )
                {
                    case Controllable.Type.Boat:
                        _scene.control.setController( _scene.control.Boat, tController );
                        break;
                }
            }

            /// <summary>
            /// The role comes from the tag: the first Target or StaticTarget object becomes the
            /// target, the latter marked static, and once a target exists another target-tagged
            /// object gets no role. Environnement objects are parsed as environment, and every
            /// object, whatever its tag, goes to the action manager.
            /// </summary>
            private void registerGameObject( GameObject gObj )
            {
                // Target hierarchy
                if ( _target == null && gObj.tag == "Target" )
                    registerTarget( gObj, false );
                else if ( _target == null && gObj.tag == "StaticTarget" )
                    registerTarget( gObj, true );

                // Environnement hierarchy
                else if ( gObj.tag == "Environnement" )
                    registerEnvironnement( gObj );

                // Action target have to be registered no matter what the file is
                // since it contain trigger's fire action.
                _scene.action.registerAllAction( gObj );
            }

            /* Use this function if the loaded object is outside the main
             * bundle assestbundle file
             */
            public void registerSceneObject( GameObject gObj )
            {
                // Adds an object created elsewhere to the list destroyAllInScene destroys; no role
                // is registered.
                _listSceneGameObject.Add( gObj );
            }

            /// <summary>
            /// The cast requires obj to be a GameObject prefab; any other Unity object type makes
            /// it throw. The copy is tracked for destroyAllInScene.
            /// </summary>
            public GameObject instantiate( UnityEngine.Object obj )
            {
                GameObject  tGObj;

                tGObj = ( GameObject ) UnityEngine.Object.Instantiate( obj );

                _listSceneGameObject.Add( tGObj );
                return ( tGObj );
            }

            /// <summary>
            /// Instantiates and registers every queued prefab in load order, then empties the queue
            /// so the next call starts fresh. Order matters: the first target-tagged prefab in the
            /// queue becomes the target.
            /// </summary>
            public void instantiateAll()
            {
                GameObject  tGObj;

                foreach ( UnityEngine.Object obj in _listLoadedObject )
                {
                    if ( ( tGObj = instantiate( obj ) ) != null )
                    {
                        registerGameObject( tGObj );
                    }
                }
                _listLoadedObject.Clear();
            }

            /// <summary>
            /// Unity destroys the object at the end of the frame, so it still exists for the rest
            /// of this frame, while the list entry is removed now.
            /// </summary>
            public void destroy( GameObject gObj )
            {
                UnityEngine.Object.Destroy( gObj );
                if ( _listSceneGameObject.Contains( gObj ) )
                    _listSceneGameObject.Remove( gObj );
            }

            /* Utility functions called when finished rendering the scene, prepare
             * the manager.
             */
            public void destroyAllInScene()
            {
                // Destroys every tracked object and forgets the roles found in them. The target
                // box, cameras, pending prefab queue and the target manager's switch list are
                // kept.
                foreach ( GameObject gObj in _listSceneGameObject )
                    UnityEngine.Object.Destroy( gObj );

                _listPointOfView.Clear();
                _listSceneGameObject.Clear();

                _target = null;
                _scenePivot = null;
                // Manager is null while we are leaving scene.
                if ( _scene != null && _scene.target != null )
                    _scene.target.isStatic = false;

                // Turns the background plane back on in case a skybox hid it.
                restoreBackground();
            }

            public void restoreBackground()
            {
                if ( _mainCameraBackground && _mainCameraBackground.renderer )
                    _mainCameraBackground.renderer.enabled = true;
            }

            // Called after loading scene
            public void resetScene()
            {
                // Moves the box to the origin with no rotation; unlike Scene.reset it does not
                // turn it toward the camera.
                if ( _targetBox )
                {
                    _targetBox.transform.rotation = Quaternion.identity;
                    _targetBox.transform.position = Vector3.zero;
                }
            }

            /// <summary>
            /// Returns the first point of view of the given type in registration order, or null
            /// when none matches.
            /// </summary>
            public MyPointOfView findPointOfView( MyPointOfView.Type type )
            {
                MyPointOfView   tPointOfView = null;

                foreach ( MyPointOfView pov in _listPointOfView )
                {
                    if ( pov.type == type )
                    {
                        tPointOfView = pov;
                        break;
                    }
                }
                return ( tPointOfView );
            }

            /// <summary>
            /// Same search with the index also required to match: with two Start views at indices 0
            /// and 1, asking for index 1 returns the second.
            /// </summary>
            public MyPointOfView findPointOfView( MyPointOfView.Type type, Int32 index )
            {
                MyPointOfView   tPointOfView = null;

                foreach ( MyPointOfView pov in _listPointOfView )
                {
                    if ( pov.type == type && pov.index == index )
                    {
                        tPointOfView = pov;
                        break;
                    }
                }
                return ( tPointOfView );
            }

            /// <summary>
            /// Settable so another camera object can replace the one found by tag; the viewport
            /// rect from init is not applied to it.
            /// </summary>
            public GameObject mainCamera
            {
                get { return _mainCamera; }
                set { _mainCamera = value; }
            }
            public GameObject camera2
            {
                get { return _camera2; }
                set { _camera2 = value; }
            }

            public GameObject target
            {
                get { return _target; }
            }
            public GameObject targetBox
            {
                get { return _targetBox; }
            }
            public GameObject scenePivot
            {
                get { return _scenePivot; }
            }
            /// <summary>
            /// Live list references, not copies.
            /// </summary>
            public List<MyPointOfView> listPointOfView
            {
                get { return _listPointOfView; }
            }
            public List<GameObject> listSceneGameObject
            {
                get { return _listSceneGameObject; }
            }
        }

        public partial class TargetManager
        {
            /// <summary>
            /// _listSwitch holds the switchable child objects, shown or hidden by switchToIndex,
            /// and _listSwitchLabel is rebuilt from their labels each time one is added.
            /// </summary>
            private bool                    _isSwitchable;
            private Int32                   _switchIndex;
            private List<GameObject>        _listSwitch;
            private List<String>            _listSwitchLabel;

            private Boolean                 _isStatic;
            /// <summary>
            /// _rotationState decides which auto rotations update runs, while the two flags
            /// remember which auto rotations were asked for so breakManualRotation can resume them
            /// after a manual rotation.
            /// </summary>
            private RotationState           _rotationState;
            private Boolean                 _autoXRotation;
            private Boolean                 _autoYRotation;
            /// <summary>
            /// Speeds are multiplied by Time.deltaTime, so they are per second rather than per
            /// frame.
            /// </summary>
            private Single                  _autoXRotationSpeed;
            private Single                  _autoYRotationSpeed;
            private Quaternion              _targetSavedRotation;
            private Vector3                 _targetSavedPosition;
            private Quaternion              _targetBoxSavedRotation;
            private Vector3                 _targetBoxSavedPosition;

            private MyModel                 _model;
            private ObjectManager           _objManager;

            public TargetManager( ObjectManager objectManager, MyModel model )
            {
                _isSwitchable = false;
                _switchIndex = 0;
                _listSwitch = new List<GameObject>();
                _listSwitchLabel = new List<String>();

                _isStatic = false;
                _rotationState = RotationState.Static;
                _autoXRotation = false;
                _autoYRotation = false;
                _autoXRotationSpeed = 5;
                _autoYRotationSpeed = 5;

                _targetSavedRotation = Quaternion.identity;
                _targetBoxSavedPosition = Vector3.zero;
                _targetBoxSavedRotation = Quaternion.identity;
				
                _model = model;
                _objManager = objectManager;
            }

            /// <summary>
            /// Turns only the target, about axis converted by TransformDirection of the pivot when
            /// one exists, or of the target itself otherwise; without a target nothing happens.
            /// </summary>
            public void rotateAroundLocal( Vector3 axis, Single velocity )
            {
                if ( !_objManager.target )
                    return;

                // Global GameObject rotation
                if ( _objManager.scenePivot )
                    _objManager.target.transform.RotateAround( _objManager.scenePivot.transform.TransformDirection( axis ), velocity );
                else
                    _objManager.target.transform.RotateAroundLocal( _objManager.target.transform.TransformDirection( axis ), velocity );
            }

            /// <summary>
            /// With a pivot and a non-zero target axis, target and box both turn around the pivot
            /// position, the target about the axis in pivot space and the box about boxAxis as
            /// given. Otherwise, when boxAxis is non-zero, the target turns about its own converted
            /// axis and the box about the pivot or target position. A zero box axis with no pivot
            /// moves nothing.
            /// </summary>
            public void rotateAroundLocal( Vector3 targetAxis, Single velocity, Vector3 boxAxis, float boxVelocity )
            {
                if ( !_objManager.target || !_objManager.targetBox )
                    return;

                // Each case, the axis must be updated with auto rotation bool
                // Note: boja have no pivot so we can check for target axis.
                if ( _objManager.scenePivot && targetAxis != Vector3.zero )
                {
                    _objManager.target.transform.RotateAround(_objManager.scenePivot.transform.position, _objManager.scenePivot.transform.TransformDirection(targetAxis), velocity );

                    // Box must rotate in the pivot space, not global or local target space
                    _objManager.targetBox.transform.RotateAround( _objManager.scenePivot.transform.position, boxAxis , boxVelocity );
                }
                // target rotate "localy" in target space, to get free rotation, and box rotate only not the X axis
                else if ( boxAxis != Vector3.zero )
                {
                    _objManager.target.transform.RotateAround( _objManager.target.transform.TransformDirection( targetAxis ), velocity );
                    _objManager.targetBox.transform.RotateAround( ( _objManager.scenePivot ? _objManager.scenePivot : _objManager.target ).transform.position, boxAxis, boxVelocity );
                }
            }
            /// <summary>
            /// Moves the box along its own axes, so once the box has turned, (0, 0, 1) moves it
            /// along its facing direction rather than world z.
            /// </summary>
            public void translateLocal( Vector3 axis )
            {
                if ( !_objManager.targetBox )
                    return;

                // Not using any physics now, no need to use the RigidBody.
                _objManager.targetBox.transform.Translate( axis.x, axis.y, axis.z, Space.Self );
            }

            /// <summary>
            /// Same move, measured along world axes whatever the box's rotation.
            /// </summary>
            public void translate( Vector3 axis )
            {
                if ( !_objManager.targetBox )
                    return;

                // Not using any physics now, no need to use the RigidBody.
                _objManager.targetBox.transform.Translate( axis.x, axis.y, axis.z, Space.World );
            }

            /// <summary>
            /// Snapshots target and box poses for resetPositionAndRotation and Scene.reset; an
            /// absent object keeps its earlier snapshot.
            /// </summary>
            public void savePositionAndRotation()
            {
                if ( _objManager.target )
                {
                    _targetSavedPosition = _objManager.target.transform.position;
                    _targetSavedRotation = _objManager.target.transform.rotation;
                }

                if ( _objManager.targetBox )
                {
                    _targetBoxSavedPosition = _objManager.targetBox.transform.position;
                    _targetBoxSavedRotation = _objManager.targetBox.transform.rotation;
                }
            }

            public void resetPositionAndRotation()
            {
                if ( _objManager.target )
                {
                    _objManager.target.transform.position = _targetSavedPosition;
                    _objManager.target.transform.rotation = _targetSavedRotation;
                }
                if ( _objManager.targetBox )
                {
                    _objManager.targetBox.transform.position = _targetBoxSavedPosition;
                    _objManager.targetBox.transform.rotation = _targetBoxSavedRotation;
                }
            }

            /// <summary>
            /// Manual states only make update run no auto rotation; the auto flags stay set so
            /// breakManualRotation can resume them.
            /// </summary>
            public void startManualXRotation()
            {
                _rotationState = RotationState.ManualXRotation;
            }

            /// <summary>
            /// From AutoYRotation the state becomes AutoXYRotation; from any other state, manual
            /// ones included, the Y request is dropped and the state becomes AutoXRotation. So
            /// during ManualYRotation with Y auto on, this call ends Y auto rotation.
            /// </summary>
            public void startAutoXRotation()
            {
                _autoXRotation = true;

                if ( _rotationState == RotationState.AutoYRotation )
                    _rotationState = RotationState.AutoXYRotation;
                else
                {
                    _autoYRotation = false;
                    _rotationState = RotationState.AutoXRotation;
                }
            }

            public void startManualYRotation()
            {
                _rotationState = RotationState.ManualYRotation;
            }

            /// <summary>
            /// Mirror of startAutoXRotation with the axes swapped.
            /// </summary>
            public void startAutoYRotation()
            {
                _autoYRotation = true;

                if ( _rotationState == RotationState.AutoXRotation )
                    _rotationState = RotationState.AutoXYRotation;
                else
                {
                    _autoXRotation = false;
                    _rotationState = RotationState.AutoYRotation;
                }
            }

            /// <summary>
            /// No range check: a negative speed turns the other way, and zero holds still while the
            /// state stays active.
            /// </summary>
            public void setAutoXRotationSpeed( Single speed )
            {
                _autoXRotationSpeed = speed;
            }

            /// <summary>
            /// AutoXYRotation becomes AutoYRotation, AutoYRotation stays, and every other state,
            /// manual ones included, becomes Static.
            /// </summary>
            public void stopAutoXRotation()
            {
                _autoXRotation = false;

                if ( _rotationState == RotationState.AutoXYRotation )
                    _rotationState = RotationState.AutoYRotation;

                else if ( _rotationState != RotationState.AutoYRotation )
                    _rotationState = RotationState.Static;
            }

            /// <summary>
            /// Mirror of stopAutoXRotation: AutoXYRotation becomes AutoXRotation, AutoXRotation
            /// stays, anything else becomes Static.
            /// </summary>
            public void stopAutoYRotation()
            {
                _autoYRotation = false;

                 if ( _rotationState == RotationState.AutoXYRotation )
                    _rotationState = RotationState.AutoXRotation;

                else if ( _rotationState != RotationState.AutoXRotation )
                    _rotationState = RotationState.Static;
            }

            /// <summary>
            /// Manual and Static states run nothing here.
            /// </summary>
            public void updateAutoRotation()
            {
                switch ( _rotationState )
                {
                    case RotationState.AutoXRotation:
                        updateAutoXRotation();
                        break;

                    case RotationState.AutoYRotation:
                        updateAutoYRotation();
                        break;

                    case RotationState.AutoXYRotation:
                        updateAutoXRotation();
                        updateAutoYRotation();
                        break;

                    default:
                        break;
                }
            }

            /// <summary>
            /// Clears the X request as soon as the camera manager reports it cannot move right;
            /// otherwise turns the target about the up axis by speed times deltaTime, for instance
            /// 5 × 0.02 s = 0.1 per frame, with a zero box axis and speed.
            /// </summary>
            private void updateAutoXRotation()
            {
                if ( !_autoXRotation )
                    return;

                if ( !_model.scene.cameras.canMoveRight() )
                {
                    stopAutoXRotation();
                }
                else
                    rotateAroundLocal( Vector3.up, ( _autoXRotationSpeed * Time.deltaTime ), Vector3.zero, 0 );
            }

            /// <summary>
            /// Same for Y, checked with canMoveUp; the target axis and speed are zero, so only the
            /// box turns, about world left through the pivot or target position.
            /// </summary>
            private void updateAutoYRotation()
            {
                if ( !_autoYRotation )
                    return;

                if ( !_model.scene.cameras.canMoveUp() )
                {
                    stopAutoYRotation();
                }
                else
                    rotateAroundLocal( Vector3.zero, 0, Vector3.left, ( _autoYRotationSpeed * Time.deltaTime ) );
            }

            public void update()
            {
                updateAutoRotation();
            }

            /// <summary>
            /// Leaves a manual state for whichever auto rotations are still requested: both flags
            /// give AutoXYRotation, one flag its single-axis state, none Static.
            /// </summary>
            public void breakManualRotation()
            {
                if ( _autoXRotation && !_autoYRotation )
                    _rotationState = RotationState.AutoXRotation;

                else if ( !_autoXRotation && _autoYRotation )
                    _rotationState = RotationState.AutoYRotation;

                else if ( _autoXRotation && _autoYRotation )
                    _rotationState = RotationState.AutoXYRotation;

                else
                    _rotationState = RotationState.Static;
            }

            /// <summary>
            /// Clears the flags and state without moving anything; speeds and switches are kept.
            /// </summary>
            public void resetTargetData()
            {
                _isStatic = false;
                _rotationState = RotationState.Static;
                _autoXRotation = false;
                _autoYRotation = false;
            }

            /// <summary>
            /// The range check is against the number of switch objects. Index is zero-based while
            /// Switchable.index is compared with index + 1, so switchToIndex(0) activates objects
            /// whose Switchable index is 1 and deactivates every other one.
            /// </summary>
            public void switchToIndex( Int32 index )
            {
                if ( index < 0 || index >= _listSwitch.Count )
                    return;

                // Get the corresponding list of object
                Int32 idx = index + 1;
                Switchable tSwitchable;
                foreach ( GameObject gObj in _listSwitch )
                {
                    // Switch action
                    tSwitchable = gObj.GetComponent< Switchable >();
                    // Only objects whose active state differs are changed, and
                    // SetActiveRecursively applies the state to all their children too.
                    if ( idx == tSwitchable.index && !gObj.active  )
                        gObj.SetActiveRecursively( true );
                    else if ( idx != tSwitchable.index && gObj.active  )
                        gObj.SetActiveRecursively( false );
                }
                _switchIndex = index;
            }

            /// <summary>
            /// Labels are rebuilt in full after each addition.
            /// </summary>
            public void addSwitch( GameObject gObj )
            {
                _listSwitch.Add( gObj );
                buildSwitchLabels();
            }

            public void removeAllSwitch()
            {
                _listSwitch.Clear();
                _listSwitchLabel.Clear();
                _switchIndex = 0;
            }

            /// <summary>
            /// Orders labels by ascending Switchable.index from 0, scanning all switches for each
            /// index until every switch has given one label. Example: indices 1, 2, 1 with labels
            /// A, B, C give nothing for 0, A then C for 1, B for 2, so the list is A, C, B and the
            /// loop ends at length 3.
            /// </summary>
            private void buildSwitchLabels()
            {
                Int32 index = 0;
                Int32 length = 0;
                _listSwitchLabel.Clear();
                while ( length < _listSwitch.Count )
                {
                    Switchable tSwitchable;
                    foreach ( GameObject gObj in _listSwitch )
                    {
                        tSwitchable = gObj.GetComponent< Switchable >();
                        if ( tSwitchable.index == index )
                        {
                            _listSwitchLabel.Add( tSwitchable.label );
                            length++;
                        }
                    }
                    index++;
                }
            }

            /// <summary>
            /// Places the box at pov.targetPosition, puts the target at zero and clears both
            /// rotations, then splits the stored rotation between them; target and box must both
            /// exist. The view's flags then start or stop each auto rotation.
            /// </summary>
            public void apply( MyPointOfView pov )
            {
                _model.scene.objects.targetBox.transform.position = pov.targetPosition;

                _model.scene.objects.target.transform.position = Vector3.zero;
                _model.scene.objects.target.transform.localPosition = Vector3.zero;
                _model.scene.objects.targetBox.transform.rotation = Quaternion.identity;
                _model.scene.objects.targetBox.transform.localRotation = Quaternion.identity;
                _model.scene.objects.target.transform.rotation = Quaternion.identity;
                _model.scene.objects.target.transform.localRotation = Quaternion.identity;

                /* Target Rotation:
                    x: is a free UI rotation, not affect targetBox.
                    z: ~
                    y: rotate around the targetBox, have same effect than x axis.
                */
                Vector3 rot = pov.targetRotation;
                // Example: a rotation of (30, 90, 0) tilts the target 30 about its own x axis and
                // turns the box 90 about world y.
                _model.scene.objects.target.transform.Rotate( new Vector3( rot.x, 0.0f, rot.z ), Space.Self );
                _model.scene.objects.targetBox.transform.Rotate( new Vector3( 0.0f, rot.y, 0.0f ), Space.World );

                if ( pov.activateXRotation )
                    _model.scene.target.startAutoXRotation();
                else
                    _model.scene.target.stopAutoXRotation();

                if ( pov.activateYRotation )
                    _model.scene.target.startAutoYRotation();
                else
                    _model.scene.target.stopAutoYRotation();
            }

            /// <summary>
            /// Applies the first Start point of view if the target provided one; otherwise nothing
            /// changes.
            /// </summary>
            public void applyStartPointOfView()
            {
                MyPointOfView   pov;

                if ( ( pov = _objManager.findPointOfView( MyPointOfView.Type.Start ) ) )
                    apply( pov );
            }

            /// <summary>
            /// Defaults to true when there is no target or it has no Target component, so only a
            /// Target component can forbid the mode.
            /// </summary>
            public Boolean allowModeOnlyU()
            {
                if ( _objManager.target )
                {
                    Target   tTarget;
                    if ( ( tTarget = _objManager.target.GetComponent< Target >() ) )
                        return ( tTarget.allowModeOnlyU );
                }
                return ( true );
            }

            /// <summary>
            /// Counts switch objects, so objects sharing a Switchable index each count.
            /// </summary>
            public Int32 switchCount
            {
                get { return _listSwitch.Count; }
            }
            public Int32 switchIndex
            {
                get { return _switchIndex;}
            }
            public List<GameObject> listSwitch
            {
                get { return _listSwitch; }
            }
            public List<String> listSwitchLabel
            {
                get{ return _listSwitchLabel; }
            }
        }
    }
}
