/*
 * Lays out a scrollable column of text and image blocks under this object. addText and addImage
 * record content and its order; render instantiates one renderer per entry, parents it here, moves
 * this object to its start position, captures reference scales and sets up the background.
 * updatePosition stacks the blocks top to bottom and stores the column height in _blockDiffSize,
 * which processDrag uses to clamp scrolling. resize and updateCalibration rewrap and rescale text
 * when the text size or the parent camera's viewport width changes against the rect saved by
 * calibrate. clearAll resets the lists, and destroyAll also destroys the blocks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TextDisplayer : MonoBehaviour {
    #region EnumDefinition
    public enum ContentType {
        Text,
        Image
    }

    #endregion EnumDefinition

    #region member
    float _totalUp;
    float _totalDown;
    float _minY;
    float _maxY;
    private float _dragDiff;

    private float _parentRefPosY;
    private float _sizeDiff;
    private float _lastDiff;
    private float _textSize;
    private float _textRefSize;
    private float _blockDiffSize;
    private Rect _cameraRefRect;
    private Vector3 _ccTextRefScale;
    private Vector3 _imageRefScale;

    private Vector3 _backgroundScaleRef;
    public float _textSpaceDiffMargin;
    public float _textSizeSpaceDiffMargin;

    private Material _material;
    private GameObject _ccText;
    private Camera _camera;
    public GameObject _textRenderer;
    public UnityEngine.Object _imageRenderer;
    private GameObject _background;
    private bool _stateSmall;

    private Material _smallBackground;
    private Material _fullBackground;

    /// <summary>
    /// Each entry pairs a content type with an index into _listText or _listTexture; render appends
    /// objects in the same order, so _listGameObject[i] is the block for entry i.
    /// </summary>
    private List<KeyValuePair<ContentType, int>> _listContentOrder;
    private List<GameObject> _listGameObject;
    /// <summary>
    /// Reference scales captured by captureRef; resize only touches children listed here.
    /// </summary>
    private Dictionary<GameObject, Vector3> _listGameObjectScaleRef;
    private Dictionary<GameObject, float> _listGameObjectCurrentSize;

    private List<string> _listText;
    private List<Texture> _listTexture;
    #endregion member

    #region accessor
    public Camera displayCamera {
        get {
            return _camera;
        }
    }

    public List<GameObject> listGameObjects {
        get {
            return _listGameObject;
        }
    }
    #endregion accessor

    #region monoBehaviour
    // Use this for initialization
    void Awake () {
        if (_textRenderer) {
            _ccText = _textRenderer;
        } else {
            _ccText = null;
        }

        _sizeDiff = 0;
        _lastDiff = 0;
        // Lower bound of this object's Y while scrolling; render sets it again per template type.
        _minY = 0.357f;
        _maxY = 0.77f;

        _listContentOrder = new List<KeyValuePair<ContentType, int>>();
        _listGameObject = new List<GameObject>();
        _listGameObjectScaleRef = new Dictionary<GameObject, Vector3>();
        _listGameObjectCurrentSize = new Dictionary<GameObject, float>();
        _listText = new List<string>();
        _listTexture = new List<Texture>();
        _stateSmall = true;
        _totalDown = 0;
        _totalUp = 0;
        _textSpaceDiffMargin = 50;
        _textSizeSpaceDiffMargin = 15;

        _background = GameObject.FindGameObjectWithTag("BackgroundDisplayer");
        if(_background) {
            // Hidden until render; its initial scale is the base that updateCalibration stretches
            // horizontally.
            _background.active = false;
            _backgroundScaleRef = _background.transform.localScale;
        }

        calibrate();
    }

    // Update is called once per frame
    void Update () {
    }
    #endregion monoBehaviour

    #region method
    void captureRef() {
        _dragDiff = 0;
        _ccTextRefScale = new Vector3(_textRenderer.transform.localScale.x, _textRenderer.transform.localScale.y, _textRenderer.transform.localScale.z);
        // _imageRenderer must be a GameObject for this cast to succeed.
        _imageRefScale = new Vector3(((GameObject)_imageRenderer).transform.localScale.x, ((GameObject)_imageRenderer).transform.localScale.y, ((GameObject)_imageRenderer).transform.localScale.z);

        CCText text = _textRenderer.GetComponent<CCText>();
        // Reference sizes are stored only when the text prefab has a CCText; Add throws on a key
        // already present, so the dictionaries must be cleared by clearAll before the next render.
        if (text) {
            _textRefSize = text.Width;

            _parentRefPosY = gameObject.transform.position.y;
            _lastDiff = 1;

            foreach (GameObject child in _listGameObject) {
                _listGameObjectScaleRef.Add(child, new Vector3(child.transform.localScale.x, child.transform.localScale.y, child.transform.localScale.z));
                _listGameObjectCurrentSize.Add(child, 0);
            }
        }
    }

    public void calibrate() {
        // Awake calls this, so the parent must carry a Camera; the rect copy is the reference for
        // later width comparisons.
        _camera = gameObject.transform.parent.camera;

        _cameraRefRect = new Rect(_camera.camera.rect);

        _textSize = 0.75f;
    }

    public void processDrag(float delta) {
        // Scales the drag into world units: a delta of 62.5 moves 0.1.
        float diff = delta / 625;

        if(_listGameObject.Count > 0) {
            float currentPosY = gameObject.transform.position.y;

            // Keeps Y within _minY to _minY + _blockDiffSize; with _minY 0.357, a height of 0.5, Y
            // at 0.8 and diff 0.1, diff is cut to 0.057.
            if(currentPosY + diff < _minY) {
                diff = _minY - currentPosY;
            }
            else if(currentPosY + diff > (_minY + _blockDiffSize)) {
                diff = _minY + _blockDiffSize - currentPosY;
            }

            gameObject.transform.Translate(0, diff, 0);

            _dragDiff += diff;
        }
        else {
            HtmlBehaviour html;

            if(html = _textRenderer.GetComponent<HtmlBehaviour>()) {
                _dragDiff = -delta;

                // With no laid-out blocks the drag scrolls the HTML view instead, keeping its y
                // between minY - height and minY; moves within 0.01 of zero skip the clamp.
                if(_dragDiff < -0.01f && html.y + _dragDiff < (html.minY - html.height)) {
                    _dragDiff =  html.minY - html.height - html.y;
                }
                else if(_dragDiff > 0.01f && html.y + _dragDiff > html.minY) {
                    _dragDiff = html.minY - html.y;
                }

                // The cast truncates the offset toward zero.
                html.setViewRect(html.x, html.y + (int)(_dragDiff), html.width);
            }
        }
    }

    public void resize(float size, bool resizeText) {
        if(size - _textSize > 0.00001f && size - _textSize < 0.00001f) {
            return;
        }

        float diff;
        float futurSizeDiff = _sizeDiff + (size - _textSize);

        if(resizeText) {
            // A change that would push the accumulated size change outside 0 to 1.5 is ignored:
            // with _sizeDiff 1.4 and _textSize 0.75, asking for 1.0 gives 1.65 and returns.
            if((futurSizeDiff < 0) || (futurSizeDiff > 1.5f)) {
                return;
            }
        }

        float setupXDiff;

        setupXDiff = _camera.camera.rect.width - _cameraRefRect.width;

        // Maps viewport width 0.4..1.0 onto 0..1; at full width with _textSize 0.75 the extra
        // space is 1 * 15 * (0.95 / 0.75 - 1) / 0.5 = 8. It uses _textSize before the update
        // below.
        float margin = (_camera.camera.rect.width - 0.4f) / 0.6f;

        float space;
        if(margin > 0.01f)
            space = margin * (_textSizeSpaceDiffMargin * (0.95f / _textSize - 1) / 0.5f);
        else
            space = 0;

        diff = size - _textSize;

        // With resizeText false the size argument does not replace _textSize, so the loop only
        // rewraps and rescales for the current viewport at the current size.
        if(resizeText) {
            _sizeDiff += diff;
            _textSize = size;
        }

        CCText ccText;
        foreach(Transform child in gameObject.transform) {
            if(_listGameObjectScaleRef.ContainsKey(child.gameObject)) {
                if(ccText = child.gameObject.GetComponent<CCText>()) {
                    // Width grows as the size shrinks below 0.95 and as the viewport widens beyond
                    // the rect saved by calibrate, and scale follows the captured reference times
                    // _textSize.
                    ccText.Width = _textRefSize + 1 * (0.95f / _textSize - 1) / 0.5f + (setupXDiff) * _textSpaceDiffMargin + space;
                    child.gameObject.transform.localScale = _listGameObjectScaleRef[child.gameObject] * _textSize;
                }
            }
        }

        diff = _blockDiffSize;

        updatePosition();

        diff -= _blockDiffSize;
    }

    public float getTextSize() {
        return _textSize;
    }

    public void updateCalibration(bool openning, bool closing) {

        // Ratio of current to reference viewport width, e.g. 1.0 / 0.5 = 2, applied to the
        // reference Y plus the scroll offset.
        float diffFromOriginal = _camera.camera.rect.width / _cameraRefRect.width;
        diffFromOriginal = (_parentRefPosY * diffFromOriginal) + (_dragDiff * diffFromOriginal);

        float diffFromLast = gameObject.transform.position.y;
        diffFromLast = diffFromOriginal - diffFromLast;



        // Requires a background object when opening or closing; only its X scale follows the
        // ratio.
        if(openning || closing) {
            _background.transform.localScale = new Vector3(_backgroundScaleRef.x * diffFromOriginal, _backgroundScaleRef.y, _backgroundScaleRef.z);
        }
		
        _totalDown += diffFromOriginal + _lastDiff;
		
        // Passes false, so _textSize and _sizeDiff stay unchanged.
        resize(diffFromOriginal + _sizeDiff, false);

        updatePosition();
        _lastDiff = diffFromOriginal;
    }

    void updatePosition() {
        // Requires at least as many objects in _listGameObject as entries in _listContentOrder.
        int index = 0;
        float sumDiff = 0;
        _blockDiffSize = 0;
        foreach(KeyValuePair<ContentType, int> element in _listContentOrder) {
            GameObject child = _listGameObject[index];

            if(index == 0) {
                // The first block's current Y is the column top; _blockDiffSize holds its negation
                // until the bottom is known.
                sumDiff = child.transform.position.y;
                _blockDiffSize = -sumDiff;
            }

            if(element.Key == ContentType.Text) {
                CCText ccText = child.GetComponent<CCText>();
                if(ccText) {

                    child.transform.Translate(0, sumDiff - child.transform.position.y, 0);
                    // Next top is this block's top minus lines times line height times Y scale.
                    sumDiff = child.transform.position.y - (ccText.LineCount * ccText.LineHeight * child.transform.localScale.y);
                }
            }
            else {
                // An image is treated as 11 times its Z scale tall and centered half that below
                // the running top.
                float diff = child.transform.localScale.z * 11;

                child.transform.Translate(0, sumDiff - (diff / 2) - child.transform.position.y, 0, Space.World);
                sumDiff = child.transform.position.y - (diff / 2);
            }

            index++;
        }

        // Column height: top 0.4, a 3-line text of line height 0.05 at scale 1 ends at 0.25, an
        // image of Z scale 0.02 (height 0.22) ends at 0.03, giving 0.37.
        _blockDiffSize = Mathf.Abs(sumDiff + _blockDiffSize);
    }

    public void render(MyModel model, MyView view, bool resizeBackground) {
        if(_background) {
            _background.active = true;
        }

        // The start Y depends on the template type; the same check below sets the Z placement.
        if(model.m3dp.m3dp.type == M3DP.Type.ZallanexTemplate01) {
            _minY = 0.260f;
            _maxY = 0.77f;
        }
        else {
            _minY = 0.357f;
            _maxY = 0.77f;
        }

        CCText ccText = null;
        Material componentMaterial;

        foreach(KeyValuePair<ContentType, int> element in _listContentOrder) {
            GameObject text;
            if(element.Key == ContentType.Text) {
                text = model.scene.instantiate(_textRenderer);
                if(ccText = text.GetComponent<CCText>())
                ccText.Text = _listText[element.Value];
            }
            else {
                text = model.scene.instantiate(_imageRenderer);

                // Each image gets its own material copy so textures are not shared between blocks.
                componentMaterial = new Material(model.loadMaterial("ImageRendererMaterial"));

                if(!(text.renderer == null) && !(componentMaterial == null)) {
                    componentMaterial.mainTexture = _listTexture[element.Value];
                    text.renderer.material = componentMaterial;


                    // Images are enlarged 7.8 times in fullscreen and 1.95 times otherwise,
                    // against the prefab's scale.
                    if(model.display.isComponentFullscreen(view.marketDataView)) {
                        text.transform.localScale = text.transform.localScale * 7.8f;
                    }
                    else {
                        text.transform.localScale = text.transform.localScale * 1.95f;
                    }
                }
            }

            // Offset by this object's world position before parenting.
            text.transform.Translate(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z, Space.World);
            text.transform.parent = gameObject.transform;
            _listGameObject.Add(text);
        }

        if(model.m3dp.m3dp.type == M3DP.Type.ZallanexTemplate01) {
            // Moves to local X 0 and Y _minY, with a Z that depends on the template.
            gameObject.transform.Translate(-gameObject.transform.localPosition.x, _minY - gameObject.transform.localPosition.y, 0.51f - gameObject.transform.localPosition.z, Space.Self);
        }
        else {
            gameObject.transform.Translate(-gameObject.transform.localPosition.x, _minY - gameObject.transform.localPosition.y, 0.825f - gameObject.transform.localPosition.z, Space.Self);
        }

        if(_ccText) {
            captureRef();
        }

        updatePosition();

        renderBackground(model);

        if(resizeBackground) {
            if(!_stateSmall) {
                updateCalibration(false, true);
            }
            else {
                updateCalibration(true, false);
            }
        }

        // ccText holds the CCText of the last text block, if any; resizing with the unchanged size
        // applies width and scale to all text blocks.
        if(ccText != null) {
            resize(_textSize, true);
        }
    }

    /// <summary>
    /// Needs both a background object and a GUI skin; otherwise the current materials stay.
    /// </summary>
    void renderBackground(MyModel model) {
        if(!_background || !model.display.mainGUISkin)
            return;

        Material material;

        GUIStyle smallContentBackground = model.display.mainGUISkin.GetStyle(MarketDataView.SkinContentBackground);
        GUIStyle fullContentBackground = model.display.mainGUISkin.GetStyle(MarketDataView.SkinContentBackgroundFullscreen);

        material = new Material(model.loadMaterial("ImageRendererMaterial"));
        if(smallContentBackground != null && material != null) {
            material.mainTexture = smallContentBackground.normal.background;
            // The previous material is destroyed before replacement so repeated renders do not
            // accumulate material instances.
            if(_smallBackground) Destroy(_smallBackground);
            _smallBackground = material;
        }

        material = new Material(model.loadMaterial("ImageRendererMaterial"));
        if(fullContentBackground != null && material != null) {
            material.mainTexture = fullContentBackground.normal.background;
            if(_fullBackground) Destroy(_fullBackground);
            _fullBackground = material;
        }

        if(_stateSmall) {
            _background.renderer.material = _smallBackground;
        }
        else {
            _background.renderer.material = _fullBackground;
        }
    }

    public void setIsFullscreenMode(bool value) {
        CCText ccText;
        foreach(Transform child in gameObject.transform) {
            // Non-text children are halved for true and doubled for false on every call, so two
            // calls with true leave a quarter of the scale.
            if(!(ccText = child.gameObject.GetComponent<CCText>())) {
                if(value) {
                    child.gameObject.transform.localScale = child.gameObject.transform.localScale * 0.5f;
                }
                else {
                    child.gameObject.transform.localScale = child.gameObject.transform.localScale * 2f;
                }
            }
        }
        _stateSmall = value;

        updatePosition();

        if(_stateSmall) {
            _background.renderer.material = _smallBackground;
        }
        else {
            _background.renderer.material = _fullBackground;
        }
    }

    public void setTextRenderer(GameObject renderer) {
        if(renderer == null) {
            return;
        }
        _textRenderer = renderer;

        _ccText = _textRenderer;
    }

    public void setMaterial(Material material) {
        if(_textRenderer == null || material == null)
            return;


        _material = material;
    }

    void clearText() {
        _listText.Clear();
    }

    void clearImage() {
        foreach(Texture image in _listTexture) {
            // Each texture given to addImage is unloaded through Resources.UnloadAsset before the
            // list is emptied.
            Resources.UnloadAsset(image);
        }
        _listTexture.Clear();
    }

    public void clearAll() {
        clearText();
        clearImage();
        _listContentOrder.Clear();
        // Drops references without destroying the objects; destroyAll destroys them first.
        _listGameObject.Clear();
        _listGameObjectScaleRef.Clear();
        _listGameObjectCurrentSize.Clear();

        if(_background) {
            _background.active = true;
        }
    }

    public void destroyAll(MyModel model) {
        foreach(GameObject obj in _listGameObject) {
            model.scene.destroy(obj);
        }

        clearAll();

        if(_background) {
            _background.active = true;
        }
    }

    public void addText(String text) {
        // The stored index is the text's position in _listText, taken before it is added.
        _listContentOrder.Add(new KeyValuePair<ContentType, int>(ContentType.Text, _listText.Count));
        _listText.Add(text);
    }

    public void addImage(Texture image) {
        _listContentOrder.Add(new KeyValuePair<ContentType, int>(ContentType.Image, _listTexture.Count));
        _listTexture.Add(image);
    }

    public int getTextPositionByWorldPosition(Vector3 worldPosition) {
        int position = 0;

        foreach(GameObject obj in _listGameObject) {
            float height;
            CCText text = null;

            // Only objects with a CCText are counted, so the result indexes text blocks and skips
            // images; a point matches when strictly between a block's top and its bottom.
            if(text = obj.GetComponent<CCText>()) {
                height = text.LineCount * text.LineHeight;
                height = height * obj.transform.localScale.y;

                if(worldPosition.y < obj.transform.position.y && worldPosition.y > obj.transform.position.y - height) {
                    return position;
                }
                position++;
            }
        }

        return -1;
    }
    #endregion method
}
