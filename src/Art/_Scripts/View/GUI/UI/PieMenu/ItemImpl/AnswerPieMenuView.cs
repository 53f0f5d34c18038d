/*
 * Builds and opens the answer pie menu for the current question. buildPieMenu empties
 * model.pieMenu.answer, fills one AnswerPieMenuItem with a button per answer, then registers and
 * selects it. onUpdateView draws the button that opens this menu when questions exist and no pie
 * menu is open. In updateView and update, children follow the view's own step.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnswerPieMenuView : IViewComponent {

    #region attributes
    private Rect _lastDrawRect;
    private List<IViewComponent> _components;
    #endregion attributes

    #region constructor
	public AnswerPieMenuView(MyModel model) {
        _components = new List<IViewComponent>();
	}
    #endregion constructor

    public static string SkinPieMenuButton = "pie-menu-qcm-button";

    /// <summary>
    /// Call again for each new current question; the menu is destroyed first so only the latest
    /// answers remain.
    /// </summary>
    public void buildPieMenu(MyModel model) {
        AnswerPieMenuItem currentItem = new AnswerPieMenuItem();
        model.pieMenu.answer.destroy(model);

        foreach (M3DP.Frame.Question.Answer answer in model.qcm.currentQuestion.answers) {
            PieMenuButtonWidget widget = new PieMenuButtonWidget();

            Action action = null;
            // An answer linked to a scene action (action_id other than -1 and the action found)
            // shows that action's title; otherwise it shows its own text in the current language.
            // Either way the value is the answer id, which AnswerPieMenuItem parses back.
            if (answer.action_id != -1 && (action = model.scene.action.findById(answer.action_id)) != null) {
                widget.setLabel(action.entitle, answer.id.ToString());
            }
            else {
                widget.setLabel(answer.getAnswer(model.param.lang), answer.id.ToString());
            }
            currentItem.widgetContainer.addWidget(widget);
        }
        model.pieMenu.answer.registerItem(currentItem, PieMenu.ItemType.Persistant, null, model);
        // Selecting the single item right away sets its angle and keeps PieMenu.update from
        // auto-rotating the menu.
        model.pieMenu.answer.selectItem(model, currentItem);
    }
	
	public bool stopParentInput(InputEventArgs.Type inputType, Vector2 screenInputPosition) {
		return false;
	}
	
	public Rect getDrawRect() {
		return _lastDrawRect;
	}

	public void onUpdateView(MyModel model, MyView view) {
        // Hidden while the market data view is fullscreen.
        if (model.display.isComponentFullscreen(view.marketDataView)) {
            return;
        }
        if ( model.qcm.questionCount > 0 ) {
            // GUI.Button is reached only when no pie menu is open, so the button disappears once
            // any menu opens.
            if ( ! model.pieMenu.oneIsOpen && GUI.Button(model.display.legendButtonRect, string.Empty, GUI.skin.GetStyle(SkinPieMenuButton)) ) {
                if ( model.pieMenu.oneIsOpen && model.pieMenu.isOpen("answer") ) {
                    model.pieMenu.close();
                } else if ( ! model.pieMenu.oneIsOpen ) {
                    view.pieMenuView.setPieMenu(model.pieMenu.answer);
                    model.pieMenu.open("answer", view);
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
