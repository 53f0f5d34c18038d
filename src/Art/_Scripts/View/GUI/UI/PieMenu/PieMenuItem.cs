/*
 * Base class for one entry of a PieMenu: it owns a widget container and holds the index, angle and
 * rectangles that PieMenu computes for it. Subclasses give its name, build their widgets in
 * onBuild, draw them in onExpandGUI and react to changes in onUpdate. A false result from onUpdate
 * stops PieMenu.update from updating later items.
 */
using UnityEngine;

public abstract class PieMenuItem {

  #region attributes
  private int _index;
  private float _angle;
  private Rect _itemRect;
  private Rect _itemLargeRect;
  private Vector2 _relativePos;
  private PieMenuWidgetContainer _widgetContainer;
  #endregion attributes

  #region accessors
  public int index {
    get {return _index;}
    set {_index = value;}
  }
  
  public float angle {
    get {return _angle;}
    set {_angle = value;}
  }
  
  public Rect itemRect {
    get {return _itemRect;}
    set {_itemRect = value;}
  }
  
  public Rect itemLargeRect {
    get {return _itemLargeRect;}
    set {_itemLargeRect = value;}
  }
  
  public Vector2 relativePos {
    get {return _relativePos;}
    set {_relativePos = value;}
  }
  
  public PieMenuWidgetContainer widgetContainer {
    get {return _widgetContainer;}
  }

  #endregion accessors

  #region constructor
  public PieMenuItem() {
    // -1 marks an item not yet registered; PieMenu.registerItem then assigns an index and calls
    // onBuild.
    _index = -1;
    _angle = 0;
    _itemRect = new Rect();
    _itemLargeRect = new Rect();
    _relativePos = new Vector2();
    _widgetContainer = new PieMenuWidgetContainer();
  }
  #endregion constructor

  #region methods
  abstract public bool useInternatinalisation();

  abstract public string getName();

  abstract public void onBuild(MyModel model);

  abstract public void onExpandGUI(Rect displayRect, Vector2 widgetSize, MyModel model);

  abstract public bool onUpdate(MyModel model);

  #endregion methods

}
