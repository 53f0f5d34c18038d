/*
 * Builds and opens the action pie menu. buildPieMenu clears model.pieMenu.action and regroups the
 * scene's actions by category, making one ActionPieMenuItem per category with one button per
 * action. onUpdateView draws a legend button that, while no pie menu is open, hands the action
 * menu to the pie menu view and opens it. Child components receive updateView and update after the
 * view's own step.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionPieMenuView : IViewComponent {

    #region attributes
    private Rect _lastDrawRect;
    /// <summary>
    /// Maps each category name to its menu item; it is cleared together with the pie menu so the
    /// two stay in step.
    /// </summary>
    private Dictionary<string, ActionPieMenuItem> _listActionItem;
    private List<IViewComponent> _components;
    #endregion attributes

    #region constructor
	public ActionPieMenuView(MyModel model) {
        _listActionItem = new Dictionary<string, ActionPieMenuItem>();
        _components = new List<IViewComponent>();
	}
    #endregion constructor

    public static string SkinPieMenuButton = "pie-menu-repair-button";

    /// <summary>
    /// Must run again whenever the scene's action list changes, since items are built only here.
    /// </summary>
    public void buildPieMenu(MyModel model) {
        model.pieMenu.action.destroy(model);
        _listActionItem.Clear();

        foreach (Action action in model.scene.action.listAction) {
            registerItem(action, model);
        }
    }

    private void registerItem(Action action, MyModel model) {
        // Actions with an empty category or title are left out of the menu.
        if ( action.category.Length == 0 || action.entitle.Length == 0 ) {
            return;
        }

        ActionPieMenuItem currentItem;
        // The first action of a category creates and registers its item, and later ones reuse it.
        // For actions (A, x), (A, y) and (B, z), this gives item A with two buttons and item B
        // with one.
        if ( ! _listActionItem.ContainsKey(action.category) ) {
            currentItem = new ActionPieMenuItem();
            currentItem.setName(action.category);
            _listActionItem.Add(action.category, currentItem);
            // Registered as persistent, so it is displayed at once; PieMenu.registerItem uses the
            // state argument only for additional items.
            model.pieMenu.action.registerItem(currentItem, PieMenu.ItemType.Persistant, StateManager.stateLegend, model);
        } else {
            currentItem = _listActionItem[action.category];
        }

        PieMenuButtonWidget widget = new PieMenuButtonWidget();
        // The button value is left empty; the click is matched to its action through
        // registerAction instead.
        widget.setLabel(action.entitle, string.Empty);
        currentItem.widgetContainer.addWidget(widget);
        currentItem.registerAction(widget, action);
    }
    
    public bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition) {
        return false;
    }
	
	public Rect getDrawRect() {
		return _lastDrawRect;
	}

	public void onUpdateView(MyModel model, MyView view) {
        // Nothing is drawn while the market data view is fullscreen.
        if (model.display.isComponentFullscreen(view.marketDataView)) {
            return;
        }
        if ( model.scene.action.count > 0 ) {
            // The button is drawn, and clicks read, only while no pie menu is open, because the
            // left operand short-circuits GUI.Button.
            if ( ! model.pieMenu.oneIsOpen && GUI.Button(model.display.legendButtonRect, string.Empty, GUI.skin.GetStyle(SkinPieMenuButton)) ) {
                if ( model.pieMenu.oneIsOpen && model.pieMenu.isOpen("action") ) {
                    model.pieMenu.close();
                } else if ( ! model.pieMenu.oneIsOpen ) {
                    view.pieMenuView.setPieMenu(model.pieMenu.action);
                    model.pieMenu.open("action", view);
                }
            }
        }
    }

	public void onUpdate(MyModel model) {

	}

	public void onGoToFullscreen (MyModel model, MyModel.Display.FullscreenRequest request) {}
	public void onGoToUnfullscreen (MyModel model, MyModel.Display.FullscreenRequest request) {}
	public void onFullscreenRequestComplete (MyModel model, MyModel.Display.FullscreenRequest request) {}

	public void updateView(MyModel model, MyView view) {
		onUpdateView(model, view);
		foreach (IViewComponent component in _components) {
			component.updateView(model, view);
		}
	}

	public void update(MyModel model) {
		onUpdate(model);
		foreach (IViewComponent component in _components) {
			component.update(model);
		}
	}

	public void add(IViewComponent component) {
		_components.Add(component);
	}
	public void remove(IViewComponent component) {
		_components.Remove(component);
	}
	public void removeAll() {
		_components.Clear();
	}

}
