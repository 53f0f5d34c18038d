/*
 * Circular menu of PieMenuItem objects laid out around model.display.pieMenuRect. Persistent items
 * are always displayed, while additional items are kept per state and swapped in by updateContent.
 * registerItem places items at fixed angles. update then either rotates them slowly or, once an
 * item is selected, leaves them where selectItem put them, and afterwards lets each item handle
 * its input. open and close attach or detach the shared pie menu view and its drag handlers, so
 * they must stay paired.
 */
using UnityEngine;
using System.Collections.Generic;

public class PieMenu {

    #region attributes
    private bool _clearDisplayList;
    /// <summary>
    /// Next index to hand out; it starts at 1 and is not reset by destroy.
    /// </summary>
    private int _autoIncrement;
    private bool _autoRotate;
    private bool _isOpen;
    /// <summary>
    /// Seconds for one full auto-rotation turn, 20 by default.
    /// </summary>
    private float _secondToRotate;
    /// <summary>
    /// Overwritten by computRect and computLargeRect with the distance from the menu center to item
    /// centers.
    /// </summary>
    private float _itemRange;
    private PieMenuItem _selection;

    /// <summary>
    /// Items actually drawn and updated: every persistent item plus the additional items of the
    /// current state.
    /// </summary>
    private List<PieMenuItem> _listDisplayItem;
    private List<PieMenuItem> _listPersistantItem;
    /// <summary>
    /// One additional item per state; Dictionary.Add throws if the same state is registered twice.
    /// </summary>
    private Dictionary<IState, PieMenuItem> _listAdditionnalItem;
    #endregion attributes

    #region accessors
    public bool isOpen {
        get { return _isOpen; }
    }

    public float secondToRotate {
        get { return _secondToRotate; }
        set { _secondToRotate = value; }
    }

    public float itemRange {
        get { return _itemRange; }
        set { _itemRange = value; }
    }

    public PieMenuItem selection {
        get { return _selection; }
    }

    public List<PieMenuItem> listItem {
        get { return _listDisplayItem; }
    }
    #endregion accessors

    #region constructor
    public PieMenu(bool autoRotate) {
        _clearDisplayList = false;
        _autoIncrement = 1;
        _autoRotate = autoRotate;
        _isOpen = false;
        _secondToRotate = 20;
        _itemRange = 0;

        _selection = null;

        _listPersistantItem = new List<PieMenuItem>();
        _listDisplayItem = new List<PieMenuItem>();
        _listAdditionnalItem = new Dictionary<IState, PieMenuItem>();
    }

    #endregion constructor

    #region methods
    public void registerItem(PieMenuItem item, ItemType type, IState displayState, MyModel model) {
        // An index of -1 means never registered, so each item gets its index and is built only
        // once, even if registered again after destroy.
        if (item.index < 0) {
            item.index = _autoIncrement++;
            item.onBuild(model);
        }

        if (type == ItemType.Persistant) {
            _listPersistantItem.Add(item);
            _listDisplayItem.Add(item);
        } else if (type == ItemType.Additionnal) {
            // Additional items are not displayed until updateContent is called with their state.
            _listAdditionnalItem.Add(displayState, item);
        }
        
        // Positions all displayed items with a start angle of 0.
        updatePosition(0, _listDisplayItem.Count, model);
    }

    public void updateContent(IState currentState) {

        List<PieMenuItem> listItemToAdd = new List<PieMenuItem>();
        List<PieMenuItem> listItemToRemove = new List<PieMenuItem>();
        
        foreach (PieMenuItem originItem in _listDisplayItem) {
            foreach (KeyValuePair<IState, PieMenuItem> pair in _listAdditionnalItem) {
                IState state = pair.Key;
                PieMenuItem item = pair.Value;
                // Marks displayed items that are bound to some other state for removal.
                if (item == originItem && state != currentState && ! listItemToRemove.Contains(originItem)) {
                    listItemToRemove.Add(originItem);
                }
            }
        }

        foreach (KeyValuePair<IState, PieMenuItem> pair in _listAdditionnalItem) {
            IState state = pair.Key;
            PieMenuItem item = pair.Value;
            // Items of the current state are appended without checking whether they are already
            // displayed.
            if (state == currentState && ! listItemToAdd.Contains(item)) {
                listItemToAdd.Add(item);
            }
        }

        foreach (PieMenuItem toRemove in listItemToRemove) {
            _listDisplayItem.Remove(toRemove);
        }

        foreach (PieMenuItem toAdd in listItemToAdd) {
            _listDisplayItem.Add(toAdd);
        }
    }

    public void destroy(MyModel model) {
        _listPersistantItem.Clear();
        _listAdditionnalItem.Clear();
        _listDisplayItem.Clear();
    }

    private void updateRotation(MyModel model) {
        int size = _listDisplayItem.Count;
        if (size == 0) {
            return;
        }
        // With a 20 second period and 25 seconds elapsed, diff is 5 and the start angle is 90
        // degrees. Without auto-rotation the start stays at 0.
        float diff = Time.realtimeSinceStartup % _secondToRotate;
        float startAngle;
        if (_autoRotate) {
            startAngle = diff*360/ _secondToRotate;
        } else {
            startAngle = 0;
        }
        updatePosition(startAngle, size, model);
    }

    private void updatePosition(float startAngle, int size, MyModel model) {
        float angleRange;
        // Spreads items evenly by index: four items with indices 1 to 4 get 90 degrees each and
        // sit at 90, 180, 270 and 360. A lone item gets 90 degrees, so index 1 lands at 90.
        // Indices keep growing across destroy, so rebuilt items may pass 360 degrees, which cosine
        // and sine treat the same as the angle modulo 360.
        if (size > 1) {
            angleRange = 360f/size;
        } else if (size == 1) {
            angleRange = 90;
        } else {
            angleRange = 0;
        }

        foreach (PieMenuItem item in _listDisplayItem) {
            item.angle = startAngle + item.index*angleRange;
            item.itemRect = computRect(item.angle, model);
        }
    }

    public void update(MyModel model) {
        // A lone item is selected automatically, and rotation runs only while nothing is selected.
        if (_selection == null && _listDisplayItem.Count == 1) {
            _selection = _listDisplayItem[0];
        }
        if (_selection == null) {
            updateRotation(model);
        }

        foreach (PieMenuItem item in _listDisplayItem) {
            // An item returning false, such as AnswerPieMenuItem after submitting an answer, stops
            // the items after it from updating this frame.
            if (!item.onUpdate(model)) {
                break;
            }
        }
    }
    
    public void open(MyView view) {
        // The guard keeps the drag handlers from being subscribed twice.
        if (_isOpen) {
            return;
        }
        view.dynamicPannel.add(view.pieMenuView);

        FingerGestures.OnDragBegin += view.pieMenuView.onDragBeginDetected;
        FingerGestures.OnDragMove += view.pieMenuView.onDragMoveDetected;
        FingerGestures.OnDragEnd += view.pieMenuView.onDragEndDetected;

        _isOpen = true;
    }

    public void close(MyView view) {
        if (!_isOpen) {
            return;
        }
        // Clearing the selection lets the next update rotate the menu again.
        deselectItem();
        view.dynamicPannel.remove(view.pieMenuView);

        FingerGestures.OnDragBegin -= view.pieMenuView.onDragBeginDetected;
        FingerGestures.OnDragMove -= view.pieMenuView.onDragMoveDetected;
        FingerGestures.OnDragEnd -= view.pieMenuView.onDragEndDetected;

        _isOpen = false;

        // Resets each widget, such as a button's click flag, so no click carries over to the next
        // opening.
        foreach (PieMenuItem item in _listDisplayItem) {
            item.widgetContainer.onClose();
        }
    }

    public void setLanguage(string language) {
        // Covers additional items that are not displayed as well as those that are.
        foreach (PieMenuItem item in _listPersistantItem) {
            item.widgetContainer.setLanguage(language);
        }
        foreach (KeyValuePair<IState, PieMenuItem> pair in _listAdditionnalItem) {
            pair.Value.widgetContainer.setLanguage(language);
        }
    }

    private Rect computRect(float angle, MyModel model) {
        Rect pieMenuRect = model.display.pieMenuRect;
        Vector2 parentCenter = new Vector2(pieMenuRect.x+(pieMenuRect.width/2), pieMenuRect.y+(pieMenuRect.height/2));
        Vector2 itemSize = model.display.pieMenuItemSize;

        // Item centers sit half the menu width plus half the item width from the menu center. For
        // a menu at (0, 0, 200, 200) with 40 by 40 items, the range is 120 and angle 0 gives a
        // rect at (200, 80). GUI y grows downward, so 90 degrees lies below the center.
        _itemRange = (pieMenuRect.width/2)+(itemSize.x/2);

        float posX = parentCenter.x-(itemSize.x / 2) + _itemRange * Mathf.Cos(angle*Mathf.Deg2Rad);
        float posY = parentCenter.y-(itemSize.y / 2) + _itemRange * Mathf.Sin(angle*Mathf.Deg2Rad);
        return new Rect(posX, posY, itemSize.x, itemSize.y);    
    }

    private Rect computLargeRect(float angle, MyModel model) {
        Rect pieMenuRect = model.display.pieMenuRect;
        Vector2 parentCenter = new Vector2(pieMenuRect.x+(pieMenuRect.width/2), pieMenuRect.y+(pieMenuRect.height/2));
        // Uses the same circle as computRect, but the rect takes the width of pieMenuItemRect
        // while keeping the small item height.
        Vector2 itemSize = new Vector2(model.display.pieMenuItemRect.width, model.display.pieMenuItemSize.y);

        _itemRange = (pieMenuRect.width/2)+(model.display.pieMenuItemSize.x/2);

        float posX = parentCenter.x-(itemSize.x / 2) + _itemRange * Mathf.Cos(angle*Mathf.Deg2Rad);
        float posY = parentCenter.y-(itemSize.y / 2) + _itemRange * Mathf.Sin(angle*Mathf.Deg2Rad);
        return new Rect(posX, posY, itemSize.x, itemSize.y);    
    }

    public void selectItem(MyModel model, PieMenuItem selection) {
        int indexDiff;
        float angle;
        // The selected item goes to 90 degrees and the others keep their index spacing around it,
        // wrapped into (0.001, 360]. With indices 1 to 4 and item 3 selected, items 1, 2, 3 and 4
        // land at 270, 360, 90 and 180.
        float selectAngle = 90;
        float currentItemRange = 360f/_listDisplayItem.Count;
        foreach (PieMenuItem item in _listDisplayItem) {
            indexDiff = item.index - selection.index;
            angle = selectAngle + indexDiff*currentItemRange;
            if (angle < 0.001f) {
                angle += 360;
            } else if (angle > 360) {
                angle -= 360;
            }
            item.angle = angle;
            item.itemRect = computRect(item.angle, model);
            item.itemLargeRect = computLargeRect(item.angle, model);
        }

        _selection = selection;
    }

    public void deselectItem() {
        _selection = null;
    }
    #endregion methods

    public enum ItemType {
        Persistant,
        Additionnal
    }

}
