/*
 * Menu item for the answers of the current question. Each button carries an answer id as its
 * value, and a click submits that answer to model.qcm. Its name is a translation key.
 */
using UnityEngine;

public class AnswerPieMenuItem : PieMenuItem {

    #region methods
    override public bool useInternatinalisation() {
        return true;
    }

    override public string getName() {
        return "qcm.answer.label";
    }

    override public void onBuild(MyModel model) {
    }

    override public void onExpandGUI(Rect displayRect, Vector2 widgetSize, MyModel model) {

        GUILayout.BeginArea(displayRect);
        GUILayout.BeginVertical(GUI.skin.GetStyle("Box"));
        widgetContainer.onGUI(displayRect, widgetSize,false);
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Button values must be integer strings, since int.Parse throws otherwise. The first clicked
    /// button whose answer is found is processed and false is returned, which stops PieMenu.update
    /// from updating later items in that frame. An unknown id is logged and the loop goes on.
    /// </summary>
    override public bool onUpdate(MyModel model) {
        foreach (PieMenuWidget widget in widgetContainer.listWidget) {
            PieMenuButtonWidget buttonWidget = (PieMenuButtonWidget) widget;
            if (buttonWidget.hasChanged()) {
                int answerId = int.Parse(buttonWidget.getNameValue());
                M3DP.Frame.Question.Answer answer = model.qcm.currentQuestion.getAnswerObjectById(answerId, model.param.lang);
                if (answer != null) {
                    model.qcm.processAnswer(answer);
                    return false;
                }
                else {
                    Debug.LogWarning("Failed to retrieve answer with id: " + answerId);
                }
            }
        }
        return true;
    }
    #endregion methods
}//end PieMenuItem
