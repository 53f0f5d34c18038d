/*
 * Shows an on-screen navigation panel for a paged document, with six listings: current-chapter
 * pictures, an alphabetical picture library, current-chapter text references, general contents, an
 * alphabetical index, and a search page. The constructor derives every rect and size it uses from
 * model.display. The first onUpdateView call then precomputes absolute label and button rects for
 * the index and picture lists, measured with GUI.skin styles. Each frame, update() copies the
 * DragableList offset into _scroll and closes the panel when model.lightbox.isOpen was cleared
 * elsewhere. updateView() draws either the cover button row or the bar buttons, plus whichever
 * listing _display selects. On repaint, each listing writes its content height into _drag.max,
 * which bounds dragging. Picks go out as goNextFrame/goBackFrame through RaiseLogicEvent, or open
 * an image in the lightbox through model.imageData.
 */
using UnityEngine;
using System.Collections.Generic;
using static M3DP;

public class ImageGalleryIndexerView : IViewComponent {

    /// <summary>
    /// GUIStyle names looked up in GUI.skin. SkinBackButton and SkinCoverBackButton hold the same
    /// string, so the bar and cover back buttons share one style.
    /// </summary>
    string       SkinShortcutCurrent           = "market-shortcut-current";
    string       SkinShortcutOther             = "market-shortcut-other";
    string       SkinIndexLabel                = "index-label";
    string       SkinIndexBackground           = "index-background";
    string       SkinIndexActionLabel          = "index-action-label";
    string       SkinIndexHeaderLabel          = "index-header-label";
    string       SkinIndexColHeaderLabel       = "index-col-header-label";
    string       SkinIndexPageLabel            = "index-page-label";
    string       SkinBackButton                = "cover-back-button";
    string       SkinCoverBackButton           = "cover-back-button";
    string       SkinNavPageButton             = "nav-page-button";
    string       SkinNavFigureButton           = "nav-figure-button";
    string       SkinListSeparator             = "list-separator";
    string       SkinNavActive                 = "nav-active";
    string       SkinMenuIndex                 = "menu-index";
    string       SkinMenuPictureLibrary        = "menu-picture-library";
    string       SkinMenuGeneralContent        = "menu-general-content";
    string       SkinMenuSearch                = "menu-search";
    string       SkinSearchStateLabel          = "search-state-label";
    string       SkinSearchFilterLabel         = "search-filter-label";
    string       SkinSearchFilterToggle        = "search-filter-toggle";
    string       SkinSectionColoredLabel       = "section-colored-label";
    string       SkinSuggestionLabel           = "search-suggest-label";

    /// <summary>
    /// Selects which listing the open panel draws. None means no listing, and it is the value set
    /// whenever the panel closes.
    /// </summary>
    public enum Display
    {
        None,
        ChapterPicture,
        AllChapterPicture,
        ChapterText,
        AllChapterText,
        Index,
        Search
    }

    //String
    private string _searchText;

    //Collections
    private IndexContent _index;
    /// <summary>
    /// Twenty fixed chapter rows filled in buildIndex and drawn by onAllChapterTextReferenceGUI.
    /// </summary>
    private Index _generalContent;
    /// <summary>
    /// Filled by initPicturesItemsHeight from the main cover's content references, with a letter
    /// header inserted wherever the first letter changes.
    /// </summary>
    private Index _picturesContent;

    //Other variables
    private float _halfWidth;
    /// <summary>
    /// Column widths made from half the panel width minus a gutter. For a 1200 px panel, _halfWidth
    /// is 600, _halfWidth4 is (600-24)/4 = 144, _halfWidth3 is (600-20)/3 ≈ 193.3 and _halfWidth2
    /// is (600-16)/2 = 292.
    /// </summary>
    private float _halfWidth4;
    private float _halfWidth3;
    private float _halfWidth2;
    private float _headerHeight;
    private float _halfWidth2ButtonPadding;
    private float _halfWidth3ButtonPadding;
    private float _suggestWidth;
    private float _buttonTopPadding;
    /// <summary>
    /// True only while a drag that began inside _lastDrawRect is in progress, so drags started
    /// elsewhere never scroll the panel.
    /// </summary>
    private bool  _dragStart;
    /// <summary>
    /// Panel visibility. It is kept in step with model.lightbox.isOpen by the section buttons,
    /// onUpdate, the frame-navigation helpers and the fullscreen callbacks.
    /// </summary>
    private bool  _isOpen;
    /// <summary>
    /// Set by the constructor and cleared once both precomputed layouts have run inside the first
    /// onUpdateView call.
    /// </summary>
    private bool  _firstGUI;
    private Display _display;
    /// <summary>
    /// Source of the drag offset. Each listing resets its max on repaint, and onUpdate clamps
    /// globalDrag into [0, max] before copying it to _scroll.y.
    /// </summary>
    private DragableList _drag;
    private List<float> _itemsPosition;
    private MyModel.ImageData.Image _lightboxImage;

    //Vectors
    private Vector2 _displayPosition;
    /// <summary>
    /// Width is one third-column (_halfWidth3). Height comes from the constructor's 0.4017758 ratio
    /// applied to three quarters of a quarter-column.
    /// </summary>
    private Vector2 _listButtonSize;

    //Rect
    private Rect _backButtonRect;
    private Rect _indexButtonRect;
    private Rect _searchButtonRect;
    private Rect _chapterPictureButtonRect;
    private Rect _allChapterPictureButtonRect;
    private Rect _allChapterTextButtonRect;
    private Rect _chapterTextButtonRect;

    //Scroll
    private Vector2 _scroll;

    //RectIdentifier
    private int LightboxRectIdentifier = IdGenerator.gen();

    //Size
    private Vector2 _screenDisplaySize;
    /// <summary>
    /// x is a third of the screen width; y is one row height, which is the panel height minus 52,
    /// divided by 13.
    /// </summary>
    private Vector2 _displaySize;

    //LastWindowDraw
    private Rect _lastDrawRect;

    //Views' list
    private List<IViewComponent> _components;


    //Events
    public event System.EventHandler<LogicEventArgs> RaiseLogicEvent;

    /// <summary>
    /// Lays out the bars from model.display. The bottom bar is cut into fifths: slot 0 holds
    /// chapter text and slot 1 holds chapter pictures. The top bar gets five buttons side by side
    /// from x 0, each 0.97 of a sixth of its width, sitting 3 px above its bottom edge.
    /// </summary>
    public ImageGalleryIndexerView (MyModel model) {
        _searchText = string.Empty;

        float x, y, w, h;

        w = (model.display.dataBottomRect.width / 5);
        h = model.display.dataBottomRect.height;
        x = 0;
        y = model.display.dataBottomRect.y;
        _chapterTextButtonRect = new Rect(x, y, w, h);
        x += w;
        _chapterPictureButtonRect = new Rect(x, y, w, h);

        w = (model.display.dataTopRect.width / 6) * 0.97f;
        // Button height follows from its width by a fixed ratio. A 194 px wide button is about
        // 36.2 px tall.
        h = w * 0.18674698f;
        x = 0;
        y = model.display.dataTopRect.height - (h + 3);
        _indexButtonRect = new Rect(0, y, w, h);
        x += w;
        _allChapterTextButtonRect = new Rect(x, y, w, h);
        x += w;
        _allChapterPictureButtonRect = new Rect(x, y, w, h);
        x += w;
        _searchButtonRect = new Rect(x, y, w, h);
        x += w;
        _backButtonRect = new Rect(x, y, w, h);

        float buttonPadding = 3; //Taille padding boutons back/suivant
        w = 2 * (model.display.navRect.height / 3); //Taille boutons multimédias
        buttonPadding = (model.display.navRect.height - w) / 2;
        x = model.display.navRect.x + (2 * model.display.switcherSize.x) + 3 * w + 4.2f * buttonPadding;
        y = model.display.navRect.y + buttonPadding;
        h = w * 0.93264246f;

        _display = Display.None;
        _isOpen = false;

        // The panel spans the full screen width and the height left between the top and bottom
        // bars. For an 1200x800 screen with a 100 px top bar and an 80 px bottom bar, that gives
        // 1200x620.
        x =  model.display.screen.x ;
        y =  model.display.screen.y - (model.display.dataTopRect.height + model.display.dataBottomRect.height);

        // Because x equals screen.x, the left edge works out to 0. The panel starts right under
        // the top bar, and this rect is both the draw area and the drag/input hit box.
        _lastDrawRect = new Rect(model.display.screen.x / 2 - x / 2, model.display.dataTopRect.height, x, y);
        // Row height divides the panel height less 52 px into 13 rows. For a 620 px panel that is
        // (620-52)/13 ≈ 43.7.
        _displaySize = new Vector2(model.display.screen.x / 3, (y - 52) / 13);

        _halfWidth = x / 2;
        _halfWidth4 = ((_halfWidth - 24) / 4);
        _halfWidth3 = ((_halfWidth - 20) / 3);
        _halfWidth2 = ((_halfWidth - 16) / 2);
        // Space between the two third-column side margins, split four ways to match the
        // four-per-row suggestion wrap in onSearchGUI. For a 1200 px panel: (1200-386.7)/4 ≈
        // 203.3.
        _suggestWidth = (2 * _halfWidth - 2 * _halfWidth3) / 4;
        // Two rows for the title and the letter bar or column header, which sit above the
        // scrolling part.
        _headerHeight = 2 * _displaySize.y;

        _screenDisplaySize = new Vector2(x, y - _headerHeight);

        // w is three quarters of a quarter-column, and it sets the list button height. For
        // _halfWidth4 = 144: w = 108 and h ≈ 43.4.
        w = _halfWidth4 * 0.75f;
        h = w * 0.4017758f;

        _listButtonSize = new Vector2(_halfWidth3, h);
        _halfWidth2ButtonPadding = (_halfWidth - (2 * (w * 0.75f))) / 3;
        _halfWidth3ButtonPadding = (_halfWidth3 - w) / 2;
        // Vertical gap that centres a list button inside a row. Equal heights give 0, and a button
        // taller than the row gives a negative value.
        _buttonTopPadding = (_displaySize.y - _listButtonSize.y) / 2;

        _components = new List<IViewComponent> ();
        _drag = new DragableList(false, false);
        // The drag list is sized to the panel; its max is replaced by the listing drawn on each
        // repaint.
        _drag.init(false, new Vector2(0, 0), new Vector2(x, y), 0, 0);
        _dragStart = false;

        // Passes this view to the display's fullscreen handling, with the full-screen rect as
        // target. The onGoToFullscreen, onGoToUnfullscreen and onFullscreenRequestComplete methods
        // below take their rect from the request.
        model.display.onToggleFullscreen(this, LightboxRectIdentifier, new Rect(0,0,0,0), model.display.fullscreenRect, 0.3f);

        //init Generals
        _index = new IndexContent();
        _generalContent = new Index();
        _picturesContent = new Index();
        // Runs before the first draw, so it only resolves frame ids and fills rows. Pixel layout
        // waits until _firstGUI triggers inside onUpdateView.
        buildIndex(model);

        _firstGUI = true;
	}

    /// <summary>
    /// Gives each index entry absolute rects inside the scroll content, stacked from y 0 downward.
    /// Section entries get the header style at the far left. Other entries get a label ending where
    /// the button column starts, at _halfWidth + _halfWidth3. The returned total height becomes
    /// viewRect, which onIndexGUI uses for the scroll view and _drag.max.
    /// </summary>
    private void initIndexItemsHeight(MyModel model) {
        float posY = model.display.dataTopRect.height + (3 * _displaySize.y);
        _itemsPosition = new List<float>();

        float height = 0;

        // value is the distance from the button column back to the label's left edge. The label x
        // is (_halfWidth + _halfWidth3) - value, so the start value puts labels at x 0, and each
        // subtracted increment (an eighth) indents by one step.
        float value = _halfWidth + _halfWidth3;
        float increment = value / 8;
        bool  startIncrement = false;
        bool  startCheck = false;

        // The scroll area begins three rows below the top bar, leaving room for the title, letter
        // bar and column header that onIndexGUI draws in _lastDrawRect. It ends at the bottom bar.
        _index.scrollRect = new Rect(0, posY, Screen.width, Screen.height - posY - model.display.dataBottomRect.height);

        foreach (IndexData data in _index.idx) {
            float tmpHeight = height;
            data.buttonRect = new Rect(_halfWidth + _halfWidth3, height, _halfWidth3, _listButtonSize.y);

            // Measured at _halfWidth so long names wrap to the label column width, and the row
            // grows to fit.
            float calcHeight = GUI.skin.GetStyle(SkinIndexLabel).CalcHeight(new GUIContent(data.publicName), _halfWidth);

            if (data.isSection) {
                data.style = GUI.skin.GetStyle(SkinIndexHeaderLabel);
                data.labelRect = new Rect(0, height, _halfWidth4 / 2, calcHeight);
            }
            else {
                data.style = GUI.skin.GetStyle(SkinIndexLabel);
                data.labelRect = new Rect(_halfWidth + _halfWidth3 - value, height, _halfWidth, calcHeight);
            }

            // A row advances by the taller of label and button, plus a fifth of a row as a gap.
            // With a 43.4 px button, a 30 px label and a 43.7 px row, the step is 43.4 + 8.74 ≈
            // 52.1.
            if (calcHeight < _listButtonSize.y)
                height += _listButtonSize.y + (_displaySize.y / 5);
            else
                height += calcHeight + (_displaySize.y / 5);

            // value changes only after this entry's rects are set, so any indent change takes
            // effect from the next entry on.
            if (startIncrement) {
                value = value - increment;
                startIncrement = false;
            }

            // A header entry resets the indent back to x 0 for the entries that follow.
            if (data.isHeader) {
                value = (_halfWidth + _halfWidth3);;
            }
            else if (data.isChild) {
                // Entering a run of child entries indents once by one increment. It stays indented
                // until a non-header, non-child entry ends the run and resets it.
                if (!startCheck) {
                    startCheck = true;
                    value = value - increment;
                }
                else if (data.isHeader)
                {
                    value = value - increment;
                    value = value - increment;
                }
            } else {
                if (startCheck) {
                    startCheck = false;
                    value = (_halfWidth + _halfWidth3);;
                }
            }
        }

        // The content rect is full screen width and as tall as the stacked rows.
        _index.viewRect = new Rect(0, 0, Screen.width, height);

        _firstGUI = false;
    }

    /// <summary>
    /// Builds the picture library rows from the main cover's content references, taken in their
    /// stored order. A new letter header is added each time a name's first letter moves past the
    /// previous one. The scroll area starts two rows below the top bar, under the title and letter
    /// bar. value never changes here, so every item label begins at x 0.
    /// </summary>
    private void initPicturesItemsHeight(MyModel model) {
        // Start value for the previous-letter comparison. Names whose first letter sorts below "z"
        // and whose text sorts at or after "a" open a header on the first item.
        string lastPos = "z";
        float posY = model.display.dataTopRect.height + (2 * _displaySize.y);
        _itemsPosition = new List<float>();

        float height, value, calcHeight, increment;
        bool  startIncrement, startCheck;

        height = 0;

        //Decor for Pictures menu

        value = _halfWidth + _halfWidth3;
        increment = value / 8;
        startIncrement = false;
        startCheck = false;

        _picturesContent.scrollRect = new Rect(0, posY, Screen.width, Screen.height - posY - model.display.dataBottomRect.height);

        IndexData data, header;
        // A blank section row at the top pushes the first item down by one header height.
        header = new IndexData();
        header.isSection = true;
        header.style = GUI.skin.GetStyle(SkinIndexHeaderLabel);
        calcHeight = header.style.CalcHeight(new GUIContent(" "), _halfWidth);

        header.labelRect = new Rect(0, height, _halfWidth4 / 2, calcHeight);
        _picturesContent.idx.Add(header);
        height = height + calcHeight + (_displaySize.y / 5);

        foreach (Frame.ContentReference reference in model.m3dp.m3dp.getMainCover().contentReferences) {
            data = new IndexData(reference.publicName);
            data.section = reference.designation;
            data.pageId = reference.framePageId;
            data.reference = reference;

            // A new letter group starts when the lower-cased first letter sorts before or after
            // lastPos and the name sorts at or past "a". Example: lastPos "b" and "Cable" gives
            // "c" > "b", so a header opens. "Bus" gives "b" equal to "b", so none opens. Names
            // that sort before "a", such as those starting with a digit, never open a header.
            // Every publicName must be non-empty, because Substring(0, 1) is taken.
            if((data.publicName.Substring(0, 1).ToLower().CompareTo(lastPos) < 0 && data.publicName.ToLower().CompareTo("a") >= 0) || (data.publicName.Substring(0, 1).ToLower().CompareTo(lastPos) > 0 && data.publicName.ToLower().CompareTo("a") > 0)) {

                // An unnamed entry in header style, not flagged isSection, that adds a gap before
                // each letter header.
                header = new IndexData();

                header.style = GUI.skin.GetStyle(SkinIndexHeaderLabel);
                calcHeight = header.style.CalcHeight(new GUIContent(header.publicName), _halfWidth);
                header.labelRect = new Rect(0, height, _halfWidth4 / 2, calcHeight);
                _picturesContent.idx.Add(header);
                height = height + calcHeight + (_displaySize.y / 5);

                lastPos = data.publicName.ToLower().Substring(0, 1);

                // The single upper-case letter name is what the letter bar in
                // onAllChapterPictureReferenceGUI matches when it jumps to a group.
                header = new IndexData(lastPos.ToUpper());
                header.isSection = true;

                header.style = GUI.skin.GetStyle(SkinIndexHeaderLabel);
                calcHeight = header.style.CalcHeight(new GUIContent(header.publicName), _halfWidth);
                header.labelRect = new Rect(0, height, _halfWidth4 / 2, calcHeight);
                _picturesContent.idx.Add(header);
                height = height + calcHeight + (_displaySize.y / 5);
            }

            data.buttonRect = new Rect(_halfWidth + _halfWidth3, height, _halfWidth3, _listButtonSize.y);
            calcHeight = GUI.skin.GetStyle(SkinIndexLabel).CalcHeight(new GUIContent(data.publicName), _halfWidth);

            data.style = GUI.skin.GetStyle(SkinIndexLabel);
            // The label is wider than in the index layout (_halfWidth + _halfWidth3) but starts at
            // x 0, because value keeps its start value.
            data.labelRect = new Rect(_halfWidth + _halfWidth3 - value, height, _halfWidth + _halfWidth3, calcHeight);

            if (calcHeight < _listButtonSize.y)
                height += _listButtonSize.y + (_displaySize.y / 5);
            else
                height += calcHeight + (_displaySize.y / 5);
            _picturesContent.idx.Add(data);
        }

        _picturesContent.viewRect = new Rect(0, 0, Screen.width, height);

        _firstGUI = false;

    }

    /// <summary>
    /// First resolves frame ids for index entries by chapter and section. Then it adds twenty
    /// general-content rows. Only rows with a non-negative pageId have their frameId looked up by
    /// chapter. Rows left at -1 get no navigation button in onAllChapterTextReferenceGUI.
    /// </summary>
    private void buildIndex(MyModel model){

        foreach (IndexData data in _index.idx) {
            data.frameId = model.m3dp.findFrameIdBySectionId(data.chapter, data.section);
        }

        _generalContent.add("Chapter 1", "1", "Fundamentals of Protection Practice",  4);
        _generalContent.add("Chapter 2", "2", "Fundamental Theory",  22);
        _generalContent.add("Chapter 3", "3", "Fault Calculations",  42);
        _generalContent.add("Chapter 4", "4", "Equivalent Circuits and Parameters of Power System Plant",  65);
        _generalContent.add("Chapter 5", "5", "Current and Voltage Transformers", 115);
        _generalContent.add("Chapter 6", "6", "Relay Technology",  145);
        _generalContent.add("Chapter 7", "7", "Protection: Signalling and Intertripping",  163);
        _generalContent.add("Chapter 8", "8", "Overcurrent Protection for Phase and Earth Faults",  181);
        _generalContent.add("Chapter 9", "9", "Unit Protection of Feeders", 239);
        _generalContent.add("Chapter 10", "10", "Distance Protection", 273);
        _generalContent.add("Chapter 11", "11", "Distance Protection Schemes", 313);
        _generalContent.add("Chapter 12", "12", "Protection of Complex Transmission Circuits", 331);
        _generalContent.add("Chapter 13", "13", "Auto-Reclosing", 361);
        _generalContent.add("Chapter 14", "14", "Busbar Protection", 389);
        _generalContent.add("Chapter 15", "15", "Transformer and Transformer-Feeder Protection", 427);
        _generalContent.add("Chapter 16", "16", "Generator and Generator Transformer Protection", 469);
        _generalContent.add("Chapter 17", "17", "Industrial and Commercial Power System Protection", 537);
        _generalContent.add("Chapter 18", "18", "A.C. Motor Protection", 573);
        _generalContent.add("Chapter 19", "19", "Protection of A.C. Electrified Railways", 603);
        _generalContent.add("Chapter 20", "20", "Relay Testing and Commissioning", 641);

        foreach (IndexData data in _generalContent.idx) {
            if (data.pageId >= 0) {
                data.frameId = model.m3dp.findFrameIdByChapter( data.section);
            }
        }

    }

    /// <summary>
    /// Input positions count y from the screen bottom, while GUI rects count from the top, so y is
    /// flipped before the hit test. On an 800 px screen, an input at y 700 becomes GUI y 100, the
    /// top edge of a panel that starts under a 100 px top bar.
    /// </summary>
    public void onDragBeginDetected (Vector2 position, Vector2 delta) {
        Vector2 mousePosition = new Vector2 (position.x, Screen.height - (position.y));
        if (_lastDrawRect.Contains(mousePosition)) {
            _drag.setIsDraging(true);
            _dragStart = true;
        }
    }

    public void onDragMoveDetected (Vector2 position, Vector2 delta) {
        if (_dragStart) {
            // The drag step is scaled to 70% on both the drag list and _scroll. onUpdate later
            // replaces _scroll.y with the clamped globalDrag once the list reports a change.
            _drag.setInstantDrag ((int)(delta.y * 0.7f));
            _scroll.y += delta.y * 0.7f;
        }
    }

    public void onDragEndDetected (Vector2 position) {
        if (_dragStart) {
            _dragStart = false;
            _drag.setIsDraging(false);
        }
    }

    /// <summary>
    /// Input over the panel is kept from views underneath only while the panel is open.
    /// </summary>
    public bool stopParentInput (InputEventArgs.Type inputType, Vector2 screenInputPosition) {
        return _isOpen && _lastDrawRect.Contains (screenInputPosition);
    }

    public Rect getDrawRect() {
        return _lastDrawRect;
    }

    /// <summary>
    /// Draws one section toggle and, if it is the active section, overlays the nav-active style.
    /// Clicks are ignored while a lightbox image is selected. A click on a closed panel or another
    /// section opens it on that section and resets scrolling. A click on the open section closes
    /// the panel. Example: Index open, press Search, and the view switches; press Index again and
    /// the panel closes.
    /// </summary>
    private void onUpdateViewSection (Display display, Rect displayRect, GUIStyle style, MyModel model) {
        bool clicked;

        if (style != null) clicked = GUI.Button(displayRect, string.Empty, style);
        else               clicked = GUI.Button(displayRect, string.Empty, GUI.skin.GetStyle("empty-style"));

        if (_display == display) {
            GUI.Label (displayRect, string.Empty, GUI.skin.GetStyle(SkinNavActive));
        }

        if (clicked && model.imageData.lightboxSelection == null) {

            if(!_isOpen || _display != display){

                _isOpen   = true;
                _display  = display;
                // The panel and model.lightbox.isOpen move together, because onUpdate closes the
                // panel as soon as the lightbox flag goes false.
                model.lightbox.isOpen = true;
                _scroll = Vector2.zero;
            } else if (_isOpen) {
                _display = Display.None;                   
                _isOpen = false; 
                model.lightbox.isOpen = false;
            }
        }

    }

    /// <summary>
    /// Draws a thin two-part scroll indicator along the right edge of the middle data area, below
    /// the header rows. The upper part's height is the scroll offset as a share of _drag.max,
    /// applied to the bar's height. Example: a 500 px bar, scroll 250 and max 1000 give an upper
    /// part of 125 px, and the lower part fills the remaining 375.
    /// </summary>
    private void updateScrollProgressGUI(MyModel model){


        float _scrollProgressMargin = 2;
        float _scrollProgressContentHeight;
        float _scrollMaxSize;

        // Width is a tenth of the bottom bar height less the two margins. An 80 px bar gives 8 - 4
        // = 4 px.
        float scrollProgressWidth = model.display.dataBottomRect.height * 0.1f - 2 * _scrollProgressMargin;
        _scrollProgressContentHeight = _lastDrawRect.height - _headerHeight - 2 * _scrollProgressMargin;
        _scrollMaxSize = _drag.max - _headerHeight;


        float x = model.display.dataMiddleRect.x + model.display.dataMiddleRect.width - (scrollProgressWidth + 2 * _scrollProgressMargin);
        float y = model.display.dataTopRect.height + _headerHeight + _scrollProgressMargin;

        float upPartY = _scroll.y * _scrollProgressContentHeight / _drag.max;
        // Clamped so overscroll or a max smaller than the offset cannot push the split outside the
        // bar.
        upPartY = Mathf.Clamp (upPartY, 0, _scrollProgressContentHeight);

        Rect upPart   = new Rect (x, y,  scrollProgressWidth, upPartY);
        Rect downPart = new Rect (x, y + upPartY, scrollProgressWidth, _scrollProgressContentHeight - upPartY); 

        GUI.Label(upPart, string.Empty, GUI.skin.GetStyle(MarketDataView.SkinNavProgressLeft));
        GUI.Label(downPart, string.Empty, GUI.skin.GetStyle(MarketDataView.SkinNavProgressRight));

    }

    /// <summary>
    /// Used on any frame that is not the main cover. The open listing is drawn before the bar
    /// toggles, so the toggles paint over it. Chapter text and chapter pictures use invisible
    /// empty-style hotspots over bottom-bar slots 0 and 1.
    /// </summary>
    public void onUpdateNormalView(MyModel model, MyView view){

        float w = model.display.dataBottomRect.width / 5;

        if (_isOpen && model.imageData.lightboxSelection == null) {
            switch (_display) {

            case Display.ChapterPicture:
                onChapterPictureReferenceGUI(model, view);
                updateScrollProgressGUI(model);
                break;

            case Display.AllChapterPicture:
                onAllChapterPictureReferenceGUI(model, view);
                updateScrollProgressGUI(model);
                break;

            case Display.ChapterText:
                onChapterTextReferenceGUI(model, view);
                updateScrollProgressGUI(model);
                break;

            case Display.AllChapterText:
                onAllChapterTextReferenceGUI(model, view);
                updateScrollProgressGUI(model);
                break;

            case Display.Index:
                onIndexGUI(model, view);
                updateScrollProgressGUI(model);
                break;

            case Display.Search:
                onSearchGUI(model, view);
                updateScrollProgressGUI(model);
                break;

            default:
                break;
            }
        }

        //Bouton Picture"
        onUpdateViewSection (Display.ChapterPicture, this._chapterPictureButtonRect, GUI.skin.GetStyle("empty-style"), model);
        // From left to right, the top bar holds general contents (_indexButtonRect, x 0), index
        // (_allChapterTextButtonRect), picture library, search, and back. The positions follow the
        // rects, not the field names.
        onUpdateViewSection (Display.AllChapterPicture, this._allChapterPictureButtonRect, GUI.skin.GetStyle(SkinMenuPictureLibrary), model);

        //Bouton Text
        onUpdateViewSection (Display.ChapterText, this._chapterTextButtonRect, GUI.skin.GetStyle("empty-style"), model);       
        onUpdateViewSection (Display.Index, this._allChapterTextButtonRect, GUI.skin.GetStyle(SkinMenuIndex), model);
        onUpdateViewSection (Display.AllChapterText, this._indexButtonRect, GUI.skin.GetStyle(SkinMenuGeneralContent), model);

        //Search
        onUpdateViewSection (Display.Search, this._searchButtonRect, GUI.skin.GetStyle(SkinMenuSearch), model);

        //Back
        onBackView(model, view);

    }

    /// <summary>
    /// Main-cover layout: the five top-bar-sized buttons form one row centred on the top bar and
    /// half a button height down. Example: a 1200 px bar and 194 px buttons start at 600 - 485 =
    /// 115. The back button shows only when frame history is non-empty. Here the buttons are drawn
    /// before the listing.
    /// </summary>
    public void onUpdateCoverView(MyModel model, MyView view){

        Rect buttonRect = new Rect(model.display.dataTopRect.width / 2 - 5 * this._indexButtonRect.width / 2, this._indexButtonRect.height * 0.5f, this._indexButtonRect.width, this._indexButtonRect.height);


        for( int i = 0; i < 5; i++){

            if(i == 0) this.onUpdateViewSection(Display.AllChapterText, buttonRect, GUI.skin.GetStyle(SkinMenuGeneralContent), model);
            else if(i == 1) this.onUpdateViewSection(Display.Index, buttonRect, GUI.skin.GetStyle(SkinMenuIndex), model);
            else if(i == 2) this.onUpdateViewSection(Display.AllChapterPicture, buttonRect, GUI.skin.GetStyle(SkinMenuPictureLibrary), model);
            else if(i == 3) this.onUpdateViewSection(Display.Search, buttonRect, GUI.skin.GetStyle(SkinMenuSearch), model);
            else if (i == 4) {

                if (model.m3dp.frameHistory.Count > 0 && GUI.Button(buttonRect, string.Empty, GUI.skin.GetStyle(SkinCoverBackButton)) && model.imageData.lightboxSelection == null) {
                    RaiseLogicEvent(this, new LogicEventArgs(LogicEventArgs.Type.goBackFrame));
                }
            }

            // Each pass moves the rect one button width right. The back slot still takes its place
            // when it is not drawn.
            buttonRect.x += buttonRect.width;

        }


        if (_isOpen && model.imageData.lightboxSelection == null) {
            switch (_display) {
                
            case Display.ChapterPicture:
                onChapterPictureReferenceGUI(model, view);
                updateScrollProgressGUI(model);
                break;
                
            case Display.AllChapterPicture:
                onAllChapterPictureReferenceGUI(model, view);
                updateScrollProgressGUI(model);
                break;
                
            case Display.ChapterText:
                onChapterTextReferenceGUI(model, view);
                updateScrollProgressGUI(model);
                break;
                
            case Display.AllChapterText:
                onAllChapterTextReferenceGUI(model, view);
                updateScrollProgressGUI(model);
                break;
                
            case Display.Index:
                onIndexGUI(model, view);
                updateScrollProgressGUI(model);
                break;
                
            case Display.Search:
                onSearchGUI(model, view);
                updateScrollProgressGUI(model);
                break;
                
            default:
                break;
            }
        }

    }

    /// <summary>
    /// Draw entry point. On the first call it builds both precomputed layouts, which need GUI.skin
    /// styles available during GUI drawing. It then chooses the cover or normal layout from the
    /// current frame's type.
    /// </summary>
    public void onUpdateView (MyModel model, MyView view) {

        if (_firstGUI) {
            initIndexItemsHeight(model);
            initPicturesItemsHeight(model);
        }

        if (model.m3dp.getCurrentFrame().type == Frame.Type.MainCover) {
            onUpdateCoverView (model, view);
        } else {
            onUpdateNormalView (model, view);
        }

    }

    /// <summary>
    /// Per-frame logic. It advances the drag list, clamps its offset to [0, max] and copies it into
    /// _scroll. It closes the panel when something else has cleared model.lightbox.isOpen, such as
    /// the lightbox itself or a navigation that shut it.
    /// </summary>
    public void onUpdate(MyModel model) {
        _drag.update (0.0f);
        if (_drag.changed) {
            _drag.globalDrag = Mathf.Clamp(_drag.globalDrag, 0, _drag.max);
            _scroll.y = _drag.globalDrag;
        }

        if (_isOpen && !model.lightbox.isOpen) {
            _isOpen = false;
            _display = Display.None;
        }

        updateColor(model);
    }

    private  void updateColor(MyModel model){
    }

    /// <summary>
    /// Back goes ahead only when history is non-empty, the button is clicked, no lightbox image is
    /// selected and a previous frame exists. It closes the lightbox and passes the nav index to the
    /// market data view before raising goBackFrame. Example: a previous frame on page 27 under a
    /// parent cover on page 22 sends index 5.
    /// </summary>
    private void onBackView (MyModel model, MyView view) {

        if (model.m3dp.frameHistory.Count > 0 && GUI.Button(_backButtonRect, string.Empty, GUI.skin.GetStyle(SkinBackButton)) && model.imageData.lightboxSelection == null) {
            if (model.m3dp.getPreviousFrame() != null) {
                if(model.lightbox.isOpen)
                    model.lightbox.isOpen = false;
                view.marketDataView.updateNavIndex((model.m3dp.getPreviousFrame().pageId - model.m3dp.m3dp.getParentCover(model.m3dp.getCurrentFrame()).pageId), false);
                RaiseLogicEvent(this, new LogicEventArgs(LogicEventArgs.Type.goBackFrame));
            }
        }

    }

    /// <summary>
    /// Search page. The text field and Search button sit between two third-column margins.
    /// Suggestions from model.search wrap four per row. Filter and sort toggles come next, then a
    /// state line, then up to the first 50 results in a scroll view. Edits made by typing start a
    /// new suggestion coroutine; picking a suggestion only fills the field.
    /// </summary>
    public void onSearchGUI(MyModel model, MyView view){
        CameraBackgroundColorSwitcher colorSwitcher = model.scene.mainCamera.GetComponent<CameraBackgroundColorSwitcher>();
        int i, j;
        bool suggestionchanged = false;
        string typedText;
        j = 0;
        GUILayout.BeginArea(_lastDrawRect, GUI.skin.GetStyle(SkinIndexBackground));

        GUILayout.BeginHorizontal();
        GUILayout.Space(_halfWidth3);
        typedText = GUILayout.TextField(_searchText);

        if (GUILayout.Button("Search", GUILayout.Width(150))){
            model.search.stopSuggestionSearch();
            model.search.clearSuggestion();
            // Pressing Search cancels any running suggestion lookup and empties the list first, so
            // stale suggestions do not stay beside the keyword results.
            model.controller.StartCoroutine(model.search.findbyKeyword(SearchEngine.textFieldToKeywords(_searchText)));
        }

        GUILayout.Space(_halfWidth3);
        GUILayout.EndHorizontal();

        if (model.search.SuggestResults.Count > 0){
            j = 0;
            GUILayout.BeginHorizontal();
            GUILayout.Space(_halfWidth3);


            foreach(string tmp in model.search.SuggestResults){
                // j counts the buttons in the current row; after four it closes the row and starts
                // a new one with the same side margins.
                if (j >= 4){
                    j = 0;
                    GUILayout.Space(_halfWidth3);
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    GUILayout.Space(_halfWidth3);
                }
                // A chosen suggestion becomes the field text at once. suggestionchanged stops the
                // check at the end of this method from firing a fresh suggestion search for that
                // text. break leaves the loop right after clearing the list it is iterating.
                if (GUILayout.Button(tmp, GUI.skin.GetStyle(SkinSuggestionLabel), GUILayout.Width(_suggestWidth))){
					suggestionchanged = true;
					typedText = tmp;
					_searchText = typedText;
                    model.search.clearSuggestion();
                    break;
                }
                j += 1;
            }

            GUILayout.Space(_halfWidth3);
            GUILayout.EndHorizontal();
        }

        GUILayout.Space(_halfWidth3ButtonPadding/4);
        GUILayout.BeginHorizontal();
        GUILayout.Space(_halfWidth3);

        GUILayout.Label("Filter :", GUI.skin.GetStyle(SkinSearchFilterLabel));
        // A toggle shows checked when the filter equals its value, and returns true while checked.
        // Pressing one sets the filter, which unchecks the others on the next draw, so the three
        // act as one radio group.
        if (GUILayout.Toggle(model.search.filter == SearchEngine.FilterType.None, "All", GUI.skin.GetStyle(SkinSearchFilterToggle), GUILayout.Height(_displaySize.y)))
        {
            model.search.filter = SearchEngine.FilterType.None;
        }

        if (GUILayout.Toggle(model.search.filter == SearchEngine.FilterType.Image, "image only", GUI.skin.GetStyle(SkinSearchFilterToggle), GUILayout.Height(_displaySize.y))){
            model.search.filter = SearchEngine.FilterType.Image;
        }

        if (GUILayout.Toggle(model.search.filter == SearchEngine.FilterType.Text, "text only", GUI.skin.GetStyle(SkinSearchFilterToggle), GUILayout.Height(_displaySize.y))){
            model.search.filter = SearchEngine.FilterType.Text;
        }

        GUILayout.Space(_halfWidth3);
        GUILayout.EndHorizontal();

        GUILayout.Space(_halfWidth3ButtonPadding/4);
        GUILayout.BeginHorizontal();
        GUILayout.Space(_halfWidth3);

        GUILayout.Label("Sort by :", GUI.skin.GetStyle(SkinSearchFilterLabel));
        if (GUILayout.Toggle(model.search.sorting == SearchEngine.SortType.Relevance, "Relevance", GUI.skin.GetStyle(SkinSearchFilterToggle), GUILayout.Height(_displaySize.y))){
            model.search.sorting = SearchEngine.SortType.Relevance;
            model.controller.StartCoroutine(model.search.sortResults(SearchEngine.SortType.Relevance));
        }

        if (GUILayout.Toggle(model.search.sorting == SearchEngine.SortType.Section, "Section", GUI.skin.GetStyle(SkinSearchFilterToggle), GUILayout.Height(_displaySize.y))){
            model.search.sorting = SearchEngine.SortType.Section;
            model.controller.StartCoroutine(model.search.sortResults(SearchEngine.SortType.Section));
        }

        GUILayout.Space(_halfWidth3);
        GUILayout.EndHorizontal();

        GUILayout.Space(_halfWidth3ButtonPadding/4);
        GUILayout.BeginHorizontal();
        GUILayout.Space(_halfWidth3);
        GUILayout.Label(model.search.getStateString(), GUI.skin.GetStyle(SkinSearchStateLabel));
        GUILayout.Space(_halfWidth3);
        GUILayout.EndHorizontal();


        GUILayout.Space(_halfWidth3ButtonPadding/4);
        // The scroll offset is shared with the drag list. onUpdate overwrites it from the clamped
        // drag offset whenever dragging changes it.
        _scroll = GUILayout.BeginScrollView (_scroll, GUI.skin.GetStyle("empty-style"), GUI.skin.GetStyle("empty-style"));

        if (model.search.state == SearchEngine.State.SearchFinished)
        {
            // i counts every result, filtered or not, and stops at 50, so a narrow filter can show
            // fewer than 50 rows. j decides whether a row gets a separator above it and
            // accumulates content height.
            i = 0;
            j = 0;
            foreach(SearchEngine.Result item in model.search.SearchResults)
            {
                if(model.search.filter == SearchEngine.FilterType.None || model.search.filter == item.filterType){
                    if(j>0){
                         GUILayout.BeginHorizontal();
                        GUILayout.Space(20);
                        GUILayout.Label(string.Empty, GUI.skin.GetStyle(SkinListSeparator), GUILayout.Height(2) , GUILayout.Width(_screenDisplaySize.x - 40));
                        GUILayout.EndHorizontal();
                    }
                    GUILayout.BeginHorizontal(); // Debut séparation Texte/Bouton

                    GUILayout.Label(item.text, GUI.skin.GetStyle(SkinIndexLabel), GUILayout.ExpandHeight(false), GUILayout.Width(_halfWidth));

                    GUILayout.BeginVertical();
                    GUILayout.Space(_buttonTopPadding);

                    // The button has an empty style. A chapter colour texture and the section
                    // label are then drawn over its rect to act as its face.
                    if(GUILayout.Button(string.Empty, GUI.skin.GetStyle("empty-style"), GUILayout.Width(_listButtonSize.x), GUILayout.Height(_listButtonSize.y))){
                        // Navigation happens only when naviguateTo accepts the result. Then the
                        // search tools are flagged, goNextFrame is raised with the result's frame
                        // and the lightbox closes.
                        if (model.search.naviguateTo(item)){
                            model.search.displayTools = true;
                            LogicEventArgs args = new LogicEventArgs(LogicEventArgs.Type.goNextFrame);
                            args.frameId = item.frameId;
                            RaiseLogicEvent(this, args);
                            model.lightbox.isOpen = false;
                        }
                    }

                    GUI.DrawTexture(GUILayoutUtility.GetLastRect() , colorSwitcher.getTexture(item.chapterId), ScaleMode.StretchToFill , false); 
                    GUI.Label(GUILayoutUtility.GetLastRect(), item.section, GUI.skin.GetStyle(SkinSectionColoredLabel));

                    GUILayout.EndVertical();
                    GUILayout.EndHorizontal(); // Fin séparation Texte/Bouton

                    // On repaint, j adds the measured row height plus 2 for the separator. In
                    // other passes rects are not final, so j only moves past 0 so the separator
                    // test still holds.
                    if(Event.current.type == EventType.Repaint){
                        j += (int)GUILayoutUtility.GetLastRect().height + 2;
                    } else j+=1;
                    
                }


                i++;
                if(i==50){
                    break;
                }

            }

        }

        GUILayout.EndScrollView ();

        GUILayout.EndArea();

        if(Event.current.type == EventType.Repaint)  {

            // The scroll limit is the summed row height less one row height, recomputed on each
            // repaint.
            _drag.max = Mathf.RoundToInt(j - _displaySize.y);
        }

        // Only text typed by hand that differs from the current suggestion triggers a new
        // suggestion lookup, after the old list is cleared.
        if(typedText != _searchText && typedText.CompareTo(model.search.Suggest) != 0 && !suggestionchanged){
            model.search.clearSuggestion();
            model.controller.StartCoroutine(model.search.findSuggests(typedText));
        }

        _searchText = typedText;

    }

    /// <summary>
    /// Alphabetical index. A title, a letter bar and a "Section" column header are drawn in
    /// _lastDrawRect. Then the precomputed entries are drawn in a separate GUI scroll view at
    /// _index.scrollRect. Entries with a resolved frame get a section button that raises
    /// goNextFrame and closes the lightbox. The drag limit is the precomputed content height, and
    /// _index.idx must hold at least one entry, because its first label positions the separators.
    /// </summary>
    public void onIndexGUI (MyModel model, MyView view) {

        int i;
        int j;

        float height, value, increment;
        bool  startIncrement, startCheck;

        float curPos; //Pour alphabet

        string lastPos = "z"; //Pour alphabet
        string[] posList = {"A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "Z"};
        M3DP.Frame cover = model.m3dp.m3dp.getMainCover();

        GUILayout.BeginArea(_lastDrawRect, GUI.skin.GetStyle(SkinIndexBackground));

        GUILayout.BeginHorizontal(GUILayout.Height(_displaySize.y));
        GUILayout.Label("Index", GUI.skin.GetStyle(SkinIndexHeaderLabel));

        GUILayout.EndHorizontal();

        //Index alphabétique
        GUILayout.BeginHorizontal();

        GUILayout.Space (_halfWidth4);
        for( i = 0; i < posList.Length; i++){
            if (GUILayout.Button(posList[i], GUI.skin.GetStyle(SkinNavPageButton), GUILayout.Height(_displaySize.y))) {
                // Jumps to the single-letter header entries named by the pressed letter. The drag
                // list is reset and set to that header's y, so dragging continues from there. If
                // several entries match, the last one wins.
                for(int k = 0; k < _index.idx.Count; k++){
                    if(_index.idx[k].publicName.Length == 1){
                        if(_index.idx[k].publicName.CompareTo(posList[i]) == 0){
                            _drag.update (0.0f);
                            _drag.reset();
                            _drag.globalDrag = (int)_index.idx[k].labelRect.y;
                            _scroll.y = _index.idx[k].labelRect.y;
                        }
                    }
                }
            }
        }

        GUILayout.Space (_halfWidth4);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal(GUILayout.Height(_displaySize.y));

        GUILayout.Space(_halfWidth + _halfWidth3 + 8);
        GUILayout.Label("Section", GUI.skin.GetStyle(SkinIndexColHeaderLabel), GUILayout.ExpandHeight(true), GUILayout.Width(_halfWidth3));
        GUILayout.EndHorizontal();
        GUILayout.EndArea();



        _scroll = GUI.BeginScrollView (_index.scrollRect, _scroll, _index.viewRect, GUI.skin.GetStyle("empty-style"), GUI.skin.GetStyle("empty-style"));

        height = 0;

        value = _halfWidth;
        increment = value / 8;
        startIncrement = false;
        startCheck = false;

        i=0;
        // The separator starts a tenth of a row above the first label and moves by the same step
        // the layout used. This keeps it in the gap just above the next entry.
        Rect separator = new Rect(0, _index.idx[0].labelRect.y - (_displaySize.y / 10) - 1, Screen.width, 2);
        foreach (IndexData indexData in _index.idx) {

            GUI.Label(indexData.labelRect, indexData.publicName, indexData.style);

            if(indexData.frameId != -1){
                if(GUI.Button(indexData.buttonRect, indexData.section, GUI.skin.GetStyle(SkinNavPageButton))){
                    LogicEventArgs args = new LogicEventArgs(LogicEventArgs.Type.goNextFrame);
                    args.frameId = indexData.frameId;
                    RaiseLogicEvent(this, args);
                    model.lightbox.isOpen = false;
                }
            }
            if(indexData.buttonRect.height > indexData.labelRect.height)
                separator.y += indexData.buttonRect.height  + (_displaySize.y / 5);
            else
                separator.y += indexData.labelRect.height  + (_displaySize.y / 5);

            // No separator is drawn above a section header, so lines only split entries inside a
            // section.
            if(i + 1 < _index.idx.Count){
                if(!_index.idx[i+1].isSection){
                    GUI.Label(separator, string.Empty, GUI.skin.GetStyle(SkinListSeparator));
                }
            }
            if(Event.current.type == EventType.Repaint)  {
                height += indexData.labelRect.height + _displaySize.y;
            } else height+=1;

            i++;
        }

        GUI.EndScrollView ();

        if(Event.current.type == EventType.Repaint)  {


            // Dragging is bounded by the whole precomputed content height, set once per repaint.
            _drag.max = (int)(_index.viewRect.height);
        }

        // End Content

    }

    /// <summary>
    /// General contents. It shows a title, then one row per fixed chapter entry with a separator
    /// between rows. A chapter button appears only when the frame id was resolved; it raises
    /// goNextFrame and closes the lightbox. Row heights are measured on repaint and summed into the
    /// drag limit.
    /// </summary>
    public void onAllChapterTextReferenceGUI (MyModel model, MyView view) {
        Frame cover  = model.m3dp.m3dp.getMainCover();
        Frame parent = model.m3dp.m3dp.getParentCover(model.m3dp.getCurrentFrame());

        GUILayout.BeginArea(_lastDrawRect, GUI.skin.GetStyle(SkinIndexBackground));

        GUILayout.BeginHorizontal(GUILayout.Height(_displaySize.y));
        GUILayout.Label("General Contents", GUI.skin.GetStyle(SkinIndexHeaderLabel), GUILayout.Height(_displaySize.y));
        GUILayout.EndHorizontal();
        _scroll = GUILayout.BeginScrollView (_scroll, GUI.skin.GetStyle("empty-style"), GUI.skin.GetStyle("empty-style"));
        int j = 0;

        // Start Content
        foreach (IndexData data in _generalContent.idx) {
            if(j > 0)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Space(20);
                    GUILayout.Label(string.Empty, GUI.skin.GetStyle(SkinListSeparator), GUILayout.Height(2) , GUILayout.Width(_screenDisplaySize.x - 40));
                    GUILayout.EndHorizontal();
                }
            GUILayout.BeginHorizontal(GUILayout.Height(_displaySize.y));

            GUILayout.Label(data.publicName, GUI.skin.GetStyle(SkinIndexLabel), GUILayout.ExpandHeight(true), GUILayout.Width(_halfWidth));
            GUILayout.BeginVertical();
            GUILayout.Space(_buttonTopPadding);

            if(data.frameId != -1){
                if(GUILayout.Button(data.chapter, GUI.skin.GetStyle(SkinNavPageButton), GUILayout.Width(_listButtonSize.x), GUILayout.Height(_listButtonSize.y))) {
                    LogicEventArgs args = new LogicEventArgs(LogicEventArgs.Type.goNextFrame);
                    args.frameId = data.frameId;
                    RaiseLogicEvent(this, args);
                    model.lightbox.isOpen = false;
                }
            }

            GUILayout.EndVertical();
            GUILayout.EndHorizontal();

            // Measured height of the row just closed, plus 2 for the separator drawn before the
            // next row.
            if(Event.current.type == EventType.Repaint)  {
                j += (int)GUILayoutUtility.GetLastRect().height + 2;
            } else j+=1;

        }

        // End Content

        GUILayout.EndScrollView ();

        if(Event.current.type == EventType.Repaint)  {
            // The limit is content height minus the visible list height. Example: 20 rows of about
            // 45.7 px give 914, and a 533 px visible area gives a max of 381. Content shorter than
            // the view gives a negative limit.
            _drag.max = j - (int)_screenDisplaySize.y;
        }


        GUILayout.EndArea();
    }

    /// <summary>
    /// Text references of the chapter that owns the current frame. The title is built from the
    /// parent cover's chapter id and localized title. Each row's section button opens its frame
    /// through tryOpenFrameFromTextReference, which also closes the panel.
    /// </summary>
    public void onChapterTextReferenceGUI (MyModel model, MyView view) {
        Frame parent = model.m3dp.m3dp.getParentCover(model.m3dp.getCurrentFrame());
        string chapterTitle   = "Chapter " + parent.chapterId.ToString() + ": " + parent.getTitle(model.param.lang);

        GUILayout.BeginArea(_lastDrawRect, GUI.skin.GetStyle(SkinIndexBackground));

        GUILayout.BeginHorizontal(GUILayout.Height(_displaySize.y));
        GUILayout.Label(chapterTitle, GUI.skin.GetStyle(SkinIndexHeaderLabel), GUILayout.Height(_displaySize.y));
        GUILayout.EndHorizontal();


        GUILayout.BeginHorizontal(GUILayout.Height(_displaySize.y));

        // Offsets the "Section" header by the label width plus 8, over the button column of the
        // rows below.
        GUILayout.Space(_halfWidth + 8);
        GUILayout.Label("Section", GUI.skin.GetStyle(SkinIndexColHeaderLabel), GUILayout.ExpandHeight(true), GUILayout.Width(_halfWidth3));
        GUILayout.EndHorizontal();
        _scroll = GUILayout.BeginScrollView (_scroll, GUI.skin.GetStyle("empty-style"), GUI.skin.GetStyle("empty-style"));
        int j = 0;

        // Start Content
        foreach (Frame.TextReference data in parent.textReferences) {
            if(j > 0){
                GUILayout.BeginHorizontal();
                GUILayout.Space(20);
                GUILayout.Label(string.Empty, GUI.skin.GetStyle(SkinListSeparator), GUILayout.Height(2) , GUILayout.Width(_screenDisplaySize.x - 40));
                GUILayout.EndHorizontal();
            }
            GUILayout.BeginHorizontal(GUILayout.Height(_displaySize.y));

            GUILayout.Label(data.publicName, GUI.skin.GetStyle(SkinIndexLabel), GUILayout.ExpandHeight(true), GUILayout.Width(_halfWidth));
            GUILayout.BeginVertical();
            GUILayout.Space(_buttonTopPadding);

            if(GUILayout.Button(data.sectionId, GUI.skin.GetStyle(SkinNavPageButton), GUILayout.Width(_listButtonSize.x), GUILayout.Height(_listButtonSize.y))) {
                tryOpenFrameFromTextReference( model, view, data);
            }

            GUILayout.EndVertical();
            GUILayout.EndHorizontal();

            if(Event.current.type == EventType.Repaint)  {
                j += (int)GUILayoutUtility.GetLastRect().height + 2;
            } else j+=1;

        }

        // End Content

        GUILayout.EndScrollView ();

        if(Event.current.type == EventType.Repaint)  {
            _drag.max = j - (int)_screenDisplaySize.y;
        }


        GUILayout.EndArea();
    }

    /// <summary>
    /// Picture library over every chapter. A title and letter bar are drawn in _lastDrawRect, then
    /// the precomputed _picturesContent entries in a GUI scroll view. Each entry's button opens its
    /// picture in the lightbox. Letter buttons jump to the matching letter header, and the drag
    /// limit is the precomputed content height.
    /// </summary>
    public void onAllChapterPictureReferenceGUI (MyModel model, MyView view) {
        int  i, j;
        Rect separator;
        string[] posList = {"A", "B", "C", "D", "E", "F", "G", "H", "I", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "Z"};
        Frame cover  = model.m3dp.m3dp.getMainCover();
        GUILayout.BeginArea(_lastDrawRect, GUI.skin.GetStyle(SkinIndexBackground));

        GUILayout.BeginHorizontal(GUILayout.Height(_displaySize.y));
        GUILayout.Label("Pictures Library", GUI.skin.GetStyle(SkinIndexHeaderLabel), GUILayout.Height(_displaySize.y));
        GUILayout.EndHorizontal();

        //Index alphabétique
        GUILayout.BeginHorizontal();

        GUILayout.Space (_halfWidth4);
        for( i = 0; i < posList.Length; i++){
            if (GUILayout.Button(posList[i], GUI.skin.GetStyle(SkinNavPageButton), GUILayout.Height(_displaySize.y))) {
                for(int k = 0; k < _picturesContent.idx.Count; k++){
                    if(_picturesContent.idx[k].publicName.Length == 1){
                        if(_picturesContent.idx[k].publicName.CompareTo(posList[i]) == 0){
                            _drag.update (0.0f);
                            _drag.reset();
                            _drag.globalDrag = (int)_picturesContent.idx[k].labelRect.y;
                            _scroll.y = _picturesContent.idx[k].labelRect.y;
                        }
                    }
                }
            }
        }

        GUILayout.Space (_halfWidth4);
        GUILayout.EndHorizontal();

        GUILayout.EndArea();

        _scroll = GUI.BeginScrollView (_picturesContent.scrollRect, _scroll, _picturesContent.viewRect, GUI.skin.GetStyle("empty-style"), GUI.skin.GetStyle("empty-style"));
        i = 0;
        j = 0;
        // _picturesContent.idx always holds at least the blank top row added during layout, so the
        // first entry is present.
        separator = new Rect(0, _picturesContent.idx[0].labelRect.y - (_displaySize.y / 10) - 1, Screen.width, 2);
        foreach (IndexData indexData in _picturesContent.idx) {

            GUI.Label(indexData.labelRect, indexData.publicName, indexData.style);


            if(GUI.Button(indexData.buttonRect, indexData.section, GUI.skin.GetStyle(SkinNavPageButton))){
                tryOpenImageFromReference( model, view, indexData.reference);
            }

            if(indexData.buttonRect.height > indexData.labelRect.height)
                separator.y += indexData.buttonRect.height  + (_displaySize.y / 5);
            else
                separator.y += indexData.labelRect.height  + (_displaySize.y / 5);
            if(i + 1 < _picturesContent.idx.Count){
                if(!_picturesContent.idx[i+1].isSection){
                    GUI.Label(separator, string.Empty, GUI.skin.GetStyle(SkinListSeparator));
                }
            }
            if(Event.current.type == EventType.Repaint)  {
                j +=  (int)indexData.labelRect.height + 2;
            } else j+=1;

            i++;
        }


        GUI.EndScrollView ();
        if(Event.current.type == EventType.Repaint)  {
            _drag.max = (int)(_picturesContent.viewRect.height);
        }

    }

    /// <summary>
    /// Pictures of the current chapter, taken from its parent cover's content references. Each row
    /// shows the name and a button labelled with the designation that opens the picture in the
    /// lightbox. The drag limit comes from measured row heights as in the text listings.
    /// </summary>
    public void onChapterPictureReferenceGUI (MyModel model, MyView view) {
        int j;
        Frame parent    = model.m3dp.m3dp.getParentCover(model.m3dp.getCurrentFrame());
        string chapterTitle   = "Chapter " + parent.chapterId.ToString() + " Pictures Library";

        GUILayout.BeginArea(_lastDrawRect, GUI.skin.GetStyle(SkinIndexBackground));

        GUILayout.BeginHorizontal(GUILayout.Height(_displaySize.y));
        GUILayout.Label(chapterTitle, GUI.skin.GetStyle(SkinIndexHeaderLabel), GUILayout.Height(_displaySize.y));
        GUILayout.EndHorizontal();

        _scroll = GUILayout.BeginScrollView (_scroll, GUI.skin.GetStyle("empty-style"), GUI.skin.GetStyle("empty-style"));
        j = 0;
        foreach (Frame.ContentReference data in parent.contentReferences) {
            if(j>0){
                GUILayout.BeginHorizontal();
                GUILayout.Space(20);
                GUILayout.Label(string.Empty, GUI.skin.GetStyle(SkinListSeparator), GUILayout.Height(2) , GUILayout.Width(_screenDisplaySize.x - 40));
                GUILayout.EndHorizontal();
            }
            GUILayout.BeginHorizontal(GUILayout.Height(_displaySize.y));
            GUILayout.Label(data.publicName, GUI.skin.GetStyle(SkinIndexLabel), GUILayout.ExpandHeight(true), GUILayout.Width(_halfWidth));
            GUILayout.Space(_halfWidth2ButtonPadding);
            GUILayout.BeginVertical();
            GUILayout.Space(_buttonTopPadding);
            if (GUILayout.Button(data.designation, GUI.skin.GetStyle(SkinNavPageButton), GUILayout.Width(_listButtonSize.x), GUILayout.Height(_listButtonSize.y))) {
                tryOpenImageFromReference(model, view, data);

            }

            GUILayout.EndVertical();
            GUILayout.EndHorizontal();

            if(Event.current.type == EventType.Repaint)  {
                j += (int)GUILayoutUtility.GetLastRect().height + 2;
            } else j+=1;

        }

        GUILayout.EndScrollView ();

        if(Event.current.type == EventType.Repaint)  {
            _drag.max = j - (int)_screenDisplaySize.y;
        }

        GUILayout.EndArea();


	}

    /// <summary>
    /// Opens a referenced picture only while the lightbox gallery view is a child of the cover view
    /// or the market data view. It fetches the referenced frame's content for the current language
    /// and adds the image. It gives that image a display rect the size of the fullscreen rect and
    /// an empty close rect, then selects it and lets computeLightboxRect place it. While it is
    /// selected, the panel hides its listings and ignores toggle clicks.
    /// </summary>
    public void tryOpenImageFromReference( MyModel model, MyView view, Frame.ContentReference reference){
        if(((CoverView)view.coverView).components.Contains(view.imageLightboxGalleryView) || view.marketDataView.components.Contains(view.imageLightboxGalleryView)){
            Frame frame = model.m3dp.m3dp.getFrame(reference.frameId);
            if(frame != null){
                Frame.Content content = frame.getContent(reference.contentType, reference.contentId, model.param.lang);
                MyModel.ImageData.Image tmpImage = model.imageData.addImage(content.resource, false);
                if(tmpImage != null){
                    model.imageData.displayRects.Add(tmpImage, new Rect(0, 0, model.display.fullscreenRect.width, model.display.fullscreenRect.height));
                    model.imageData.closeRects.Add(tmpImage, new Rect());
                    model.imageData.lightboxSelection = tmpImage;                                               
                    model.imageData.computeLightboxRect(model);
                }
            }
        }
    }


    /// <summary>
    /// Goes ahead only when RaiseLogicEvent has a subscriber. It sets the nav index to the
    /// reference's page relative to its frame's parent cover, closes lightbox and panel, then
    /// raises goNextFrame for the frame. Example: page 30 under a cover on page 22 sends 8.
    /// </summary>
    public void tryOpenFrameFromContentReference( MyModel model, MyView view, Frame.ContentReference reference){
        Frame frame = model.m3dp.m3dp.getFrame(reference.frameId);
        if (RaiseLogicEvent != null) { 
            view.marketDataView.updateNavIndex((reference.framePageId - model.m3dp.m3dp.getParentCover(frame).pageId), true);
            model.lightbox.isOpen = false;
            _isOpen = false;
            _display = Display.None;

            LogicEventArgs args = new LogicEventArgs(LogicEventArgs.Type.goNextFrame);
            args.frameId = reference.frameId;
            RaiseLogicEvent(this, args);              
        }
    }

    /// <summary>
    /// Same flow as the content-reference version, for a text reference. This is the path used by
    /// the chapter text listing's section buttons.
    /// </summary>
    public void tryOpenFrameFromTextReference(MyModel model, MyView view, Frame.TextReference reference){
        Frame frame = model.m3dp.m3dp.getFrame(reference.frameId);
        if (RaiseLogicEvent != null) {
            view.marketDataView.updateNavIndex((reference.framePageId - model.m3dp.m3dp.getParentCover(frame).pageId), true);
            model.lightbox.isOpen = false;
            _isOpen = false;
            _display = Display.None;

            LogicEventArgs args = new LogicEventArgs(LogicEventArgs.Type.goNextFrame);
            args.frameId = reference.frameId;
            RaiseLogicEvent(this, args);
        }
    }

    /// <summary>
    /// While a fullscreen transition runs, the panel opens if it was closed. It adopts the
    /// request's current rect, so drawing and the drag hit box follow the animation.
    /// </summary>
    public void onGoToFullscreen (MyModel model, MyModel.Display.FullscreenRequest request) {
        if (!_isOpen) {
            _isOpen = true;
            model.lightbox.isOpen = true;
        }
        _lastDrawRect = request.current;
    }

    public void onGoToUnfullscreen (MyModel model, MyModel.Display.FullscreenRequest request) {
        _lastDrawRect = request.current;
    }

    /// <summary>
    /// When an outward transition ends, both the panel and the lightbox flag close. Inward
    /// completion only keeps the final rect.
    /// </summary>
    public void onFullscreenRequestComplete (MyModel model, MyModel.Display.FullscreenRequest request) {
        _lastDrawRect = request.current;
        if (request.mode == MyModel.Display.FullscreenRequest.Mode.Out) {
            model.lightbox.isOpen = false;
            _isOpen = false;
        }
    }

    /// <summary>
    /// Draws this view first, then its child components in insertion order, so children paint over
    /// the panel.
    /// </summary>
    public void updateView(MyModel model, MyView view){
        onUpdateView (model, view);
        foreach (IViewComponent c in _components) {
            c.updateView(model, view);
        }
    }

    /// <summary>
    /// Runs this view's per-frame logic before the children's, so they see this frame's scroll and
    /// open state.
    /// </summary>
    public void update(MyModel model){
        onUpdate(model);
        foreach (IViewComponent c in _components) {
            c.update(model);
        }
    }

    public void add (IViewComponent component) {
        _components.Add (component);
    }

    public void remove (IViewComponent component) {
        _components.Remove (component);
    }

    public void removeAll () {
        _components.Clear();
    }

    /// <summary>
    /// Read-only view of which listing is active; it is None while the panel is closed.
    /// </summary>
    public Display display { get { return _display; } }
}
