/*
 * Holds the application's runtime state as nested model classes that the MyModel constructor
 * creates and then exposes through properties. Input tracks which view components have switched
 * input off, PieMenuManager keeps named pie menus with at most one open, and QCM walks a frame's
 * questions while counting correct answers. Popup registers info windows, sizes them and places
 * them on screen; Alert and Trigger draw immediate-mode GUI and report clicks through static
 * events. loadLegend turns a frame's legend content into legend parts and calls loadPart for each
 * one, which creates its popup window and, when a matching scene object exists, copies of its
 * materials.
 */
using System.Collections.Generic;
using UnityEngine;
using static M3DP;

public partial class MyModel
{
    /// <summary>
    /// Input gating shared by view components: each component that disables input is recorded, and
    /// input comes back only when the last one re-enables it.
    /// </summary>
    public class Input
    {
        /// <summary>
        /// Global flag read through allowInputEventValue; it is false while at least one component
        /// is in the disabled list.
        /// </summary>
        private bool _raiseInputEvent;
        private List<IViewComponent> _listDisableInputComponent;

        public Input()
        {
            _raiseInputEvent = true;
            _listDisableInputComponent = new List<IViewComponent>();
        }

        public void disableInput(IViewComponent component)
        {
            // The Contains check keeps duplicates out, so one enableInput call always undoes any
            // number of disableInput calls from the same component.
            if (!_listDisableInputComponent.Contains(component))
                _listDisableInputComponent.Add(component);

            _raiseInputEvent = false;
        }

        public void enableInput(IViewComponent component)
        {
            if (_listDisableInputComponent.Contains(component))
                _listDisableInputComponent.Remove(component);

            // If two components disabled input and only one re-enables it, the count stays at 1
            // and input stays off.
            if(_listDisableInputComponent.Count == 0)
                _raiseInputEvent = true;
        }

        /// <summary>
        /// Returns false for a component that is currently in the disabled list and true for every
        /// other one, whatever the global flag says.
        /// </summary>
        public bool allowInputEvent(IViewComponent component)
        {
            return !_listDisableInputComponent.Contains(component);
        }

        public bool allowInputEventValue
        {
            get { return _raiseInputEvent; }
        }
    }

    /// <summary>
    /// Keeps pie menus by name and allows at most one to be open; _opened and _oneOpened always
    /// change together in open and close.
    /// </summary>
    public class PieMenuManager
    {
        private bool _oneOpened;
        /// <summary>
        /// Set by the first open call and never replaced afterwards, so later open and close calls
        /// draw into that first view whatever view they pass.
        /// </summary>
        private MyView _viewToDisplay;
        private PieMenu _opened;
        private MyModel _model;

        private Dictionary<string, PieMenu> _listPieMenu;

        public PieMenuManager(MyModel model)
        {
            _opened = null;
            _oneOpened = false;
            _viewToDisplay = null;
            _model = model;
            _listPieMenu = new Dictionary<string, PieMenu>();

            // The main, action and answer properties index these three names directly, so these
            // entries must exist before those properties are read.
            _listPieMenu.Add("main", new PieMenu(true));
            _listPieMenu.Add("action", new PieMenu(false));
            _listPieMenu.Add("answer", new PieMenu(false));
        }

        public void update(MyModel model)
        {
            // When no menu is open nothing is updated; when one is open, every registered menu is
            // updated, not just the open one.
            if (!_oneOpened) return;

            foreach (KeyValuePair<string, PieMenu> kvp in _listPieMenu)
                kvp.Value.update(model);
        }

        public void create(string name, bool autoRotate, MyModel model)
        {
            // An existing name is left as it is, so its earlier autoRotate setting is kept.
            if(!_listPieMenu.ContainsKey(name))
                _listPieMenu.Add(name, new PieMenu(autoRotate));
        }

        public void destroy(string name, MyModel model)
        {
            // Only the menu's own destroy runs; the entry stays in the dictionary.
            if (_listPieMenu.ContainsKey(name))
                _listPieMenu[name].destroy(model);
        }

        public bool isOpen(string name)
        {
            // Uses the dictionary indexer, so an unknown name throws KeyNotFoundException instead
            // of returning false.
            return _listPieMenu[name].isOpen;
        }

        public void open(string name, MyView view)
        {
            if (_viewToDisplay == null)
                _viewToDisplay = view;

            // A request while another menu is open is ignored; the caller must close first.
            // Unknown names are also ignored.
            if (!_oneOpened && _listPieMenu.ContainsKey(name))
            {
                _listPieMenu[name].open(_viewToDisplay);
                _opened = _listPieMenu[name];
                _oneOpened = true;
            }
        }

        public void close()
        {
            // Closes using the stored view, so close needs no arguments and does nothing when no
            // menu is open.
            if (_oneOpened)
            {
                _opened.close(_viewToDisplay);
                _oneOpened = false;
                _opened = null;
            }
        }

        public void setLanguage(string language)
        {
            foreach (KeyValuePair<string, PieMenu> kvp in _listPieMenu)
                kvp.Value.setLanguage(language);
        }

        public MyView viewToDisplay
        {
            get { return _viewToDisplay; }
        }

        public bool oneIsOpen
        {
            get { return _oneOpened; }
        }

        public PieMenu main
        {
            get { return _listPieMenu["main"]; }
        }

        public PieMenu action
        {
            get { return _listPieMenu["action"]; }
        }
        public PieMenu answer
        {
            get { return _listPieMenu["answer"]; }
        }
    }

    /// <summary>
    /// Multiple-choice quiz state for one frame: loadQcm fills the question list, processAnswer
    /// scores an answer and asks the controller for the next question, and next moves the index
    /// until it passes the last question.
    /// </summary>
    public class QCM
    {
        
        /// <summary>
        /// Id of the frame the questions came from; -1 means nothing is loaded. loadedFrom compares
        /// against it.
        /// </summary>
        private int _frameId;
        private int _questionIndex;
        private int _goodAnswerCount;
        private int _result;
        private bool _finished;
        private MyModel _model;
        private List<global::M3DP.Frame.Question> _listQuestion;
        /// <summary>
        /// Keyed by question position, 0 to n-1, so the key matches _questionIndex; a null value
        /// means that question has no content frame.
        /// </summary>
        private Dictionary<int, global::M3DP.Frame> _listQuestionContent;

        public QCM(MyModel model)
        {
            _frameId = -1;
            _finished = false;
            _questionIndex = 0;
            _goodAnswerCount = 0;
            _result = 0;
            _model = model;
            _listQuestion = new List<global::M3DP.Frame.Question>();
            _listQuestionContent = new Dictionary<int, global::M3DP.Frame>();

        }

        /// <summary>
        /// Both handlers are removed first, so each subscription fires once for whichever alert
        /// button is pressed.
        /// </summary>
        public void onAlertOk()
        {
            Alert.OnOk -= _model.qcm.onAlertOk;
            Alert.OnCancel -= _model.qcm.onAlertCancel;

            // Moves to the frame behind the current frame's first connection, or falls back to the
            // main cover when that connection is missing, and then initFrame rebuilds for the new
            // frame.
            if (_model.m3dp.getCurrentFrame().getConnection(0) != null)
                _model.goNextFrame(_model.m3dp.getCurrentFrame().getConnection(0).frame_id);
            else
                _model.goNextFrame(_model.m3dp.m3dp.getMainCover().id);

            _model.controller.initFrame();
        }

        public void onAlertCancel()
        {
            Alert.OnOk -= _model.qcm.onAlertOk;
            Alert.OnCancel -= _model.qcm.onAlertCancel;

            _model.controller.initFrame();
        }

        public void loadQcm(global::M3DP.Frame frame)
        {
            
            // clear resets the index, the score and both collections, so loading a second frame
            // never mixes in questions from the first.
            _finished = false;
            clear();
            _frameId = frame.id;

            int i = 0;
            global::M3DP.Frame contentFrame;
            foreach(global::M3DP.Frame.Question question in frame.questions)
            {
                _listQuestion.Add(question);

                // A content_frame_id of -1 stores null for that position, which keeps the keys
                // continuous, so currentContent can test the index against Count.
                if (question.content_frame_id != -1)
                    contentFrame = _model.m3dp.m3dp.getFrame(question.content_frame_id);
                else
                    contentFrame = null;
                _listQuestionContent.Add(i, contentFrame);
                i++;
            }
        }

        public bool loadedFrom(global::M3DP.Frame frame)
        {
            return _frameId == frame.id;
        }

        /// <summary>
        /// With 3 questions, the third call takes the index to 3, which reaches Count and sets
        /// _finished. An empty quiz is not marked finished until next is called once.
        /// </summary>
        public void next()
        {
            _questionIndex++;

            if (_questionIndex >= _listQuestion.Count)
                _finished = true;
        }

        public bool finished()
        {
            return _finished;
        }

        public void clear()
        {
            _frameId = -1;
            _questionIndex = 0;
            _listQuestion.Clear();
            _listQuestionContent.Clear();
            _goodAnswerCount = 0;
            _result = 0;
        }

        public void processAnswer(global::M3DP.Frame.Question.Answer answer)
        {
            // Only the running count of correct answers is kept; the chosen answer itself is not
            // stored.
            if(answer.good_choice)
                _goodAnswerCount++;
            _model.controller.OnRequestNextQuestion();
        }

        public int result
        {
            get { return _result; }
        }

        public int goodAnswerCount
        {
            get { return _goodAnswerCount; }
        }

        public int currentIndex
        {
            get { return _questionIndex; }
        }

        public int questionCount
        {
            get { return _listQuestion.Count; }
        }

        public global::M3DP.Frame.Question currentQuestion
        {
            get
            {
                // Past the last question this returns null instead of throwing, so callers can
                // read it after the quiz ends.
                if (_questionIndex < _listQuestion.Count)
                    return _listQuestion[_questionIndex];
                else
                    return null;
            }
        }

        public global::M3DP.Frame currentContent
        {
            get
            {
                if (_questionIndex < _listQuestionContent.Count)
                    return _listQuestionContent[_questionIndex];
                else
                    return null;
            }
        }
    }

    /// <summary>
    /// Registry of popup windows keyed by integer id, plus the ids and Window objects of the open
    /// ones held in two lists that are kept in step.
    /// </summary>
    public class Popup
    {
        /// <summary>
        /// Plain data for one popup: its content, button style and optional legend part, and its
        /// on-screen rectangle, which computeWindowSize and computeWindowPosition fill in.
        /// </summary>
        public class Window
        {
            
            private int _id;
            private Rect _displayRect;
            private Vector2 _displayPosition;
            private string _title;
            private string _text;
            private Texture _texture;
            private string _reference;
            private string _hlink;
            private string _buttonStyle; //popup-connect-button, popup-buy-button, popup-url-button
            private Legend.Part _legendPart;

            public Window()
            {
                // -1 marks a window that Popup has not yet registered; ids given out by
                // createWindow start at 1.
                _id = -1;
                _displayRect = new Rect();
                _displayPosition = new Vector2();
                _title = null;
                _text = null;
                _texture = null;
                _reference = null;
                _buttonStyle = null;
                _hlink = null;
                _legendPart = null;
            }

            public int id
            {
                get { return _id; }
                set { _id = value; }
            }
            public Rect displayRect
            {
                get { return _displayRect; }
                set { _displayRect = value; }
            }
            public Vector2 displayPosition
            {
                get { return _displayPosition; }
                set { _displayPosition = value; }
            }
            public string title
            {
                get { return _title; }
                set { _title = value; }
            }
            public string text
            {
                get { return _text; }
                set { _text = value; }
            }
            public Texture texture
            {
                get { return _texture; }
                set { _texture = value; }
            }
            public string reference
            {
                get { return _reference; }
                set { _reference = value; }
            }
            public string buttonStyle
            {
                get { return _buttonStyle; }
                set { _buttonStyle = value; }
            }
            public string hlink
            {
                get { return _hlink; }
                set { _hlink = value; }
            }
            public Legend.Part legendPart
            {
                get { return _legendPart; }
                set { _legendPart = value; }
            }
        }

        /// <summary>
        /// Next id to hand out; it only grows, so ids of destroyed windows are not reused.
        /// </summary>
        private int _windowIndex;
        /// <summary>
        /// Open window ids in the order they were opened; _listOpenWindowObject holds the matching
        /// Window objects at the same positions.
        /// </summary>
        private List<int> _listOpenWindow;
        private List<Window> _listOpenWindowObject;
        private Dictionary<int, Window> _listWindow;

        public Popup()
        {
            _windowIndex = 1;
            _listWindow = new Dictionary<int, Window>();
            _listOpenWindow = new List<int>();
            _listOpenWindowObject = new List<Window>();
        }

        public int createWindow()
        {
            Window window = new Window();
            // Post-increment: with _windowIndex at 1, the window gets id 1 and the counter moves
            // to 2.
            window.id = _windowIndex++;
            _listWindow.Add(window.id, window);
            return window.id;
        }

        public int createWindow(
            string title,
            string text,
            Texture texture,
            string reference,
            string buttonStyle,
            string hlink)
        {
            Window window = new Window();
            window.id = _windowIndex++;
            window.title = title;
            window.text = text;
            window.texture = texture;
            window.reference= reference;
            window.buttonStyle= buttonStyle;
            window.hlink = hlink;
            _listWindow.Add(window.id, window);
            
            return window.id;
        }

        /// <summary>
        /// Returns null for an unknown id, unlike openWindow, which throws on one.
        /// </summary>
        public Window find(int id)
        {
            if (!_listWindow.ContainsKey(id))
                return null;

            return _listWindow[id];
        }

        /// <summary>
        /// Returns the internal list itself, so callers see later open and close changes, and any
        /// change they make to it alters the open set.
        /// </summary>
        public List<Window> findOpenWindow()
        {
            return _listOpenWindowObject;
        }

        /// <summary>
        /// Places the window from a screen-space point, such as a camera's WorldToScreenPoint
        /// result, and needs the size from computeWindowSize first because both clamps use
        /// displayRect's width and height.
        /// </summary>
        public void computeWindowPosition(int id, Vector3 position, MyModel model)
        {
            if (!_listWindow.ContainsKey(id))
                return;
 
            float newX, maxX, newY, maxY;

            Window window = _listWindow[id];

            newX = position.x + model.display.popupWindowDecal.x;
            maxX = model.display.dynRect.x + model.display.dynRect.width;

            // Screen positions count y from the bottom, GUI rectangles from the top; subtracting
            // the height puts the window above the point. With Screen.height 600, y 200, height
            // 100 and a decal of 0, newY is 300.
            newY = Screen.height - position.y - window.displayRect.height + model.display.popupWindowDecal.y;
            maxY = model.display.dynRect.y + model.display.dynRect.height;

            // Keeps the window inside the right and bottom edges of dynRect and at or above 0 on
            // the left and top; with maxY 350, that newY of 300 plus 100 is moved up to 250.
            if (newX + window.displayRect.width > maxX)
                newX = maxX - window.displayRect.width;
            else if (newX < 0.0f) newX = 0.0f;

            if (newY + window.displayRect.height > maxY)
                newY = maxY - window.displayRect.height;
            else if (newY < 0.0f) newY = 0.0f;

            window.displayPosition = new Vector2(newX, newY);
            window.displayRect = new Rect(newX, newY, window.displayRect.width, window.displayRect.height);
        }

        /// <summary>
        /// Width is fixed; height starts at one line block and grows with each section present. A
        /// window with a title and text but no image, reference or button is two line blocks plus
        /// one rect block.
        /// </summary>
        public void computeWindowSize(int id, MyModel model)
        {
            if (!_listWindow.ContainsKey(id))
                return;

            float width, height;
            Window window = _listWindow[id];

            width = model.display.popupWindowSize.x;
            height = model.display.popupWindowLineBlockSize.y;

            if (window.title != null)
                height += model.display.popupWindowLineBlockSize.y;

            if (window.texture != null)
                height += model.display.popupWindowRectBlockSize.y;

            if (window.text != null)
                height += model.display.popupWindowRectBlockSize.y;

            if (window.reference != null)
                height += model.display.popupWindowLineBlockSize.y;

            if (window.buttonStyle != null)
                height += model.display.popupWindowLineBlockSize.y;

            // Keeps the current position and replaces only the size, so calling this after
            // computeWindowPosition leaves that position in place.
            window.displayRect = new Rect(window.displayPosition.x, window.displayPosition.y, width, height);
        }

        public void openWindow(int id)
        {
            // Opening a window that is already open does nothing, so it cannot appear twice in the
            // lists; an id never created throws on the indexer below.
            if (_listOpenWindow.Contains(id))
                return;

            _listOpenWindow.Add(id);
            _listOpenWindowObject.Add(_listWindow[id]);
        }

        public void openSingleWindow(int id)
        {
            // Every other window is closed first, so afterwards this is the only open one.
            _listOpenWindow.Clear();
            _listOpenWindowObject.Clear();

            if (_listOpenWindow.Contains(id))
                return;

            _listOpenWindow.Add(id);
            _listOpenWindowObject.Add(_listWindow[id]);
        }

        public void closeWindow(int id)
        {
            if (!_listOpenWindow.Contains(id))
                return;

            _listOpenWindow.Remove(id);
            _listOpenWindowObject.Remove(_listWindow[id]);
        }

        public bool isWindowOpen(int id)
        {
            return _listOpenWindow.Contains(id);
        }

        public void destroyAll()
        {
            _listOpenWindow.Clear();
            _listOpenWindowObject.Clear();
            _listWindow.Clear();
        }

        /// <summary>
        /// Removes the window from the open lists and the registry; an unknown id does nothing.
        /// </summary>
        public void destroy(int id)
        {
            if (_listOpenWindow.Contains(id))
                _listOpenWindow.Remove(id);

            if (_listWindow.ContainsKey(id))
            {
                Window window = _listWindow[id];

                if (_listOpenWindowObject.Contains(window))
                    _listOpenWindowObject.Remove(window);

                _listWindow.Remove(id);
            }
        } 

        /// <summary>
        /// Refreshes text and image of each open window linked to a legend part that has a source
        /// part, using the current language from param; title, reference and button are left as
        /// they are.
        /// </summary>
        public void updateWindowContent(MyModel model)
        {
            global::M3DP.Legend.Part part;
            foreach (Window window in _listOpenWindowObject)
            {
                if (window.legendPart != null)
                {
                    if (window.legendPart.refPart != null)
                    {
                        part = window.legendPart.refPart;
                        window.text = part.getDescription(model.param.lang);
                        window.texture = model.loadTexture(part.getImageResource(model.param.lang));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Remembers the legend part shown as a hotspot; show and close keep the open flag and the part
    /// in step.
    /// </summary>
    public class Hotspot
    {
        private bool _isOpened;
        private Legend.Part _partDisplayed;

        public Hotspot()
        {
            _isOpened = false;
            _partDisplayed = null;
        }

        public void show(Legend.Part part)
        {
            _isOpened = true;
            _partDisplayed = part;

        }

        public void close()
        {
            _isOpened = false;
            _partDisplayed = null;
        }

        public bool isOpened
        {
            get { return _isOpened; }
        }

        /// <summary>
        /// Setting the part directly leaves isOpened unchanged.
        /// </summary>
        public Legend.Part partDisplayed
        {
            get { return _partDisplayed; }
            set { _partDisplayed = value; }
        }
    }

    /// <summary>
    /// A single modal message with up to two buttons; the button outcome is delivered through
    /// static events, so every subscriber hears the result whichever Alert instance raised it.
    /// </summary>
    public class Alert
    {
        public delegate void OnOkHandler();
        public delegate void OnCancelHandler();
        public static event OnOkHandler OnOk;
        public static event OnCancelHandler OnCancel;

        private bool _isOpen;
        private string _content;
        private string _okStr;
        private string _cancelStr;

        public Alert()
        {
            _isOpen = false;
        }

        /// <summary>
        /// The null check avoids invoking an event with no subscribers.
        /// </summary>
        internal static void RaiseOnOk()
        {
            if (OnOk != null)
                OnOk();
        }

        internal static void RaiseOnCancel()
        {
            if (OnCancel != null)
                OnCancel();
        }

        /// <summary>
        /// When contentUseInt is true, content is a key looked up through Internationalisation;
        /// otherwise it is shown as given. A null ok or cancel label hides that button.
        /// </summary>
        public void display(string content, bool contentUseInt, string ok, string cancel)
        {
            if (contentUseInt)
                _content = Internationalisation.get(content);
            else
                _content = content;
            _okStr = ok;
            _cancelStr = cancel;

            _isOpen = true;
        }

        /// <summary>
        /// Immediate-mode GUI, so it must be called on every GUI pass while the alert is open.
        /// Nothing is drawn while the lightbox is open, although the alert stays open.
        /// </summary>
        public void updateGUI(MyModel model)
        {
            if (model.lightbox.isOpen || !_isOpen)
                return;

            GUILayout.BeginArea(model.display.alertRect);
            GUILayout.BeginVertical(GUI.skin.GetStyle("legend-content-background"));

            GUILayout.Label(_content);

            GUILayout.BeginHorizontal();

            // The null test comes first so a missing label draws no button. The flag is cleared
            // before the event is raised, so a handler can open a new alert without it being
            // closed again.
            if (_cancelStr != null && GUILayout.Button(_cancelStr))
            {
                _isOpen = false;
                RaiseOnCancel();
            }

            if (_okStr != null && GUILayout.Button(_okStr))
            {
                _isOpen = false;
                RaiseOnOk();
            }

            GUILayout.EndHorizontal();

            GUILayout.EndVertical();
            GUILayout.EndArea();
        }

        public void close()
        {
            _isOpen = false;
        }

        public bool isOpen
        {
            get { return _isOpen; }
        }
    }

    /// <summary>
    /// A single labelled on-screen button; create shows it and clicks are reported through the
    /// static OnClick event.
    /// </summary>
    public class Trigger
    {
        public delegate void OnClickHandler();
        public static event OnClickHandler OnClick;

        private bool _displayed;
        private string _label;

        public Trigger()
        {
            _displayed = false;
            _label = string.Empty;
        }

        internal static void RaiseOnClick()
        {
            if (OnClick != null)
                OnClick();
        }

        public void create(string label)
        {
            _label = label;
            _displayed = true;
        }

        /// <summary>
        /// Hides the button and removes every OnClick subscriber, so whoever calls create next must
        /// subscribe again.
        /// </summary>
        public void clear()
        {
            _displayed = false;
            OnClick = null;
        }

        public void updateGUI(MyModel model)
        {
            // The button is not drawn while a pie menu is open, so it cannot be clicked then.
            if (model.pieMenu.oneIsOpen)
                return;

            if (_displayed)
                if (GUI.Button(model.display.triggerButtonRect, _label))
                    RaiseOnClick();
            
        }
    }

    /// <summary>
    /// Holds a GUI style built at run time rather than loaded from a skin.
    /// </summary>
    public class RuntimeStyle
    {
        private GUIStyle _chapterColor;

        public RuntimeStyle()
        {
            // Each of the normal and active states gets its own 10x10 texture, so both backgrounds
            // exist as soon as the style is built.
            _chapterColor = new GUIStyle();
            _chapterColor.normal.background = new Texture2D(10, 10);
            _chapterColor.active.background = new Texture2D(10, 10);
        }

        public GUIStyle chapterColor
        {
            get
            {
                return _chapterColor;
            }
            set
            {
                Debug.Log("set 42 ");
                _chapterColor = value;
            }
        }
    }

    /// <summary>
    /// The controller passed in at construction, reachable through the controller property.
    /// </summary>
    private MyController _controller;
    private MyModel.Display _display;
    private MyModel.Input _input;
    private MyModel.PieMenuManager _pieMenu;
    private MyModel.QCM _qcm;
    private MyModel.Hotspot _hotspot;
    private MyModel.Popup _popup;
    private MyModel.Alert _alert;
    private MyModel.Trigger _trigger;
    private MyModel.CoverFlow _coverFlow;
    private MyModel.Lightbox _lightbox;
    private MyModel.ImageData _imageData;
    private MyModel.M3DP _m3dp;
    private MyModel.Param _param;
    private MyModel.RuntimeStyle _styles;
    private SearchEngine _search;
    private MyModel.Scene _scene;
    private MyModel.Legend _legend;
    private MySettings _settings;

    /// <summary>
    /// Order matters where one part needs another: _m3dp is created before SearchEngine, which
    /// receives it. PieMenuManager, QCM and Scene get this model before construction has finished.
    /// </summary>
    public MyModel(MyController controller)
    {
        _controller = controller;
        _input = new MyModel.Input();
        _pieMenu = new MyModel.PieMenuManager(this);
        _qcm = new MyModel.QCM(this);
        _hotspot = new MyModel.Hotspot();
        _alert = new MyModel.Alert();
        _popup = new MyModel.Popup();
        _trigger = new MyModel.Trigger();
        _display = new MyModel.Display();
        _coverFlow = new MyModel.CoverFlow();
        _imageData = new MyModel.ImageData();
        _lightbox = new MyModel.Lightbox();
        _m3dp = new MyModel.M3DP();
        _param = new MyModel.Param();
        _styles = new MyModel.RuntimeStyle();
        _scene = new MyModel.Scene(this);
        _search = new SearchEngine(controller, _m3dp);
        _legend = new MyModel.Legend();
        _settings = new MySettings();
    }

    /// <summary>
    /// Fills a legend part from its source part in the current language and creates its popup
    /// window. With linkToGameObject, the scene object is found by the source part's entitle name.
    /// </summary>
    public void loadPart(global::M3DP.Legend.Part reference, MyModel.Legend.Part dest, bool linkToGameObject)
    {
        if(linkToGameObject)
            dest.gameObject = GameObject.Find(reference.entitle);

        int i;
        string title = reference.getPopupTitle(_param.lang);
        // A double underscore in a popup title becomes a line break.
        if (title != null)
            title = title.Replace("__", "\n");
        string description = reference.getDescription(_param.lang);
        string referenceText = reference.getReference(_param.lang);
        string hlink = reference.getHLink(_param.lang);
        // An empty link is turned into null, so only a non-empty link counts as present.
        if (hlink != null && hlink.Length == 0)
            hlink = null;
        Texture image;
        if (reference.getImageResource(_param.lang) != null)
            image = loadTexture(reference.getImageResource(_param.lang));
        else
            image = null;
        string button;

        // Chooses the popup button style from the reference type; any other type leaves it null,
        // which gives no button row in computeWindowSize.
        if (reference.referenceType == global::M3DP.Legend.Part.ReferenceType.Url)
            button = "popup-url-button";
        else if (reference.referenceType == global::M3DP.Legend.Part.ReferenceType.Price)
            button = "popup-buy-button";
        else if (reference.referenceType == global::M3DP.Legend.Part.ReferenceType.Connection)
            button = "popup-connect-button";
        else
            button = null;

        // hasHotspot is only set to true here, never back to false, and only when there is a
        // non-empty description.
        if (description != null && description.Length > 0)
            dest.hasHotspot = true;

        dest.popupWindowId = _popup.createWindow(title, description, image, referenceText, button, hlink);
        // Uses Unity's object-to-bool conversion, so a missing object and a destroyed one both
        // skip placement and material setup.
        if (dest.gameObject)
        {
            if (_popup.find(dest.popupWindowId) != null)
            {
                _popup.find(dest.popupWindowId).legendPart = dest;
                // Size comes before position because computeWindowPosition clamps using the
                // window's height and width.
                _popup.computeWindowSize(dest.popupWindowId, this);
                Vector3 position = _scene.mainCamera.camera.WorldToScreenPoint(dest.gameObject.transform.position);
                _popup.computeWindowPosition(dest.popupWindowId,
                                            position,
                                            this);
            }

            
            // For each renderer material, tmpMaterials gets a copy of it and invisibleMaterials
            // gets a copy of the legend's invisible material carrying that material's main
            // texture; both arrays line up with the renderer's materials.
            if (dest.gameObject.renderer)
            {
                i = 0;
                dest.invisibleMaterial = new Material(_legend.invisibleDefaultMaterial);
                dest.invisibleMaterials = new Material[dest.gameObject.renderer.materials.Length];
                dest.tmpMaterial = new Material(dest.gameObject.renderer.material);
                dest.tmpMaterials = new Material[dest.gameObject.renderer.materials.Length];
                foreach (Material mat in dest.gameObject.renderer.materials)
                {
                    dest.tmpMaterials[i] = new UnityEngine.Material(mat);
                    dest.invisibleMaterials[i] = new UnityEngine.Material(_legend.invisibleDefaultMaterial);
                    dest.invisibleMaterials[i].mainTexture = mat.mainTexture;
                    i++;
                }
                
            }
        }
        
    }

    /// <summary>
    /// Rebuilds the legend for a frame. With no legend content, or a resource that does not
    /// resolve, it returns with the legend emptied.
    /// </summary>
    public void loadLegend(global::M3DP.Frame frame, MyView view)
    {
        //First step : seek if current frame has legend content
        _legend.name = string.Empty;
        _legend.empty();

        float width, itemHeight;
        int gameObjectCount;
        global::M3DP.Legend legendRef;
        global::M3DP.Frame.Content content;

        content = frame.getContent(global::M3DP.Frame.Content.Type.Legend);

        if (content == null)
        {
            return;
        }

        legendRef = _m3dp.m3dp.getLegend(content.resource);
        if (legendRef == null)
            return;

        _legend.refLegend = legendRef;
        _legend.title = legendRef.getTitleObject(_param.lang);

        width = _param.legend.switchSize;
        itemHeight = _param.legend.itemMaxHeight;
        MyModel.Legend.Part root, p;
        // Top-level parts are added by entitle and title but loaded without a scene object; their
        // sub-parts are looked up in the scene.
        foreach (global::M3DP.Legend.Part part in legendRef.parts)
        {
            gameObjectCount = 0;
            root = _legend.addPart(part.entitle, part.getTitle(_param.lang));
            root.refPart = part;
            loadPart(part, root, false);

            foreach (global::M3DP.Legend.Part subPart in part.parts)
            {
                p = new MyModel.Legend.Part();
                p.refPart = subPart;
                loadPart(subPart, p, true);

                root.parts.Add(p);
                
                // Counts only sub-parts whose scene object was found: with 3 sub-parts and 2
                // found, gameObjectCount is 2.
                if(p.gameObject)
                    ++gameObjectCount;
            }

            root.gameObjectCount = gameObjectCount;
            itemHeight += _param.legend.itemMaxHeight;
        }

        // The legend rectangle is sized from the number of top-level parts; sub-parts do not add
        // to it.
        display.resizeLegendRect(legendRef.parts.Count, _param.legend, view);
    }

    /// <summary>
    /// The frame changes in m3dp before the current scene is unloaded.
    /// </summary>
    public void goNextFrame(int frameId)
    {
        _m3dp.goNextFrame(frameId);
        _scene.unloadScene();
    }

    public void goBackFrame()
    {
        _m3dp.goBackFrame();
        _scene.unloadScene();
    }

    /// <summary>
    /// Loads from the Texture folder of a Resources directory; a missing asset gives null, and an
    /// asset of another type throws on the cast.
    /// </summary>
    public Texture loadTexture(string name)
    {
        string path = ("Texture/" + name);
        return (Texture)Resources.Load(path);
    }

    public Material loadMaterial(string name)
    {
        string path = ("Material/" + name);
        return (Material)Resources.Load(path);
    }

    public GUISkin loadGUISkin(string name)
    {
        string path = ("GUI/" + name);
        return (GUISkin)Resources.Load(path);
    }

    /// <summary>
    /// Unity's object-to-bool check leaves null as the result when nothing is found under Prefab.
    /// </summary>
    public GameObject loadPrefab(string name)
    {
        UnityEngine.Object obj;
        string dir;

        dir = "Prefab";

        GameObject retVal = null;
        if ((obj = Resources.Load(dir + "/" + name)))
        {
            retVal = (GameObject)obj;
        }

        return retVal;
    }

    public void loadSettings()
    {
    }

    /// <summary>
    /// Frees an asset loaded through Resources, such as one returned by the load methods above.
    /// </summary>
    public void unload(UnityEngine.Object obj)
    {
        Resources.UnloadAsset(obj);
    }

    public MovieTexture loadMovieTexture(string name)
    {
        string path = ("Video/" + name);
        return (MovieTexture)Resources.Load(path);
    }

    public MyController controller
    {
        get { return _controller; }
    }

    public MyModel.Input input
    {
        get { return _input; }
        set { _input = value; }
    }

    public MyModel.PieMenuManager pieMenu
    {
        get { return _pieMenu; }
        set { _pieMenu = value; }
    }

    public MyModel.QCM qcm
    {
        get { return _qcm; }
        set { _qcm = value; }
    }

    public MyModel.Hotspot hotspot
    {
        get { return _hotspot; }
        set { _hotspot = value; }
    }

    public MyModel.Popup popup
    {
        get { return _popup; }
        set { _popup = value; }
    }

    public MyModel.Alert alert
    {
        get { return _alert; }
        set { _alert = value; }
    }

    public MyModel.Trigger trigger
    {
        get { return _trigger; }
        set { _trigger = value; }
    }

    public MyModel.Display display
    {
        get { return _display; }
        set { _display = value; }
    }

    public MyModel.CoverFlow coverFlow
    {
        get { return _coverFlow; }
        set { _coverFlow = value; }
    }

    /// <summary>
    /// Read-only: the lightbox made in the constructor cannot be replaced, unlike the other parts.
    /// </summary>
    public MyModel.Lightbox lightbox
    {
        get { return _lightbox; }
    }

    public MyModel.ImageData imageData
    {
        get { return _imageData; }
        set { _imageData = value; }
    }

    public MyModel.M3DP m3dp
    {
        get { return _m3dp; }
        set { _m3dp = value; }        
    }

    public MyModel.Param param
    {
        get { return _param; }
        set { _param = value;  }
    }

    public MyModel.RuntimeStyle styles
    {
        get { return _styles; }
        set { _styles = value; }
    }

    public MyModel.Scene scene
    {
        get { return _scene; }
        set { _scene = value; }
    }

    public SearchEngine search
    {
        get { return _search; }
        set { _search = value; }
    }

    public MyModel.Legend legend
    {
        get { return _legend; }
        set { _legend = value; }
    }

    public MySettings settings
    {
        get { return _settings; }
        set { _settings = value; }
    }
}
