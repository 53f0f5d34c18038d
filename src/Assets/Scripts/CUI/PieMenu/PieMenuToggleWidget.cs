/*
 * Draws a single full-width button that flips between two states, each with its own label and
 * returned value, and reports a click through hasChanged. setNormalLabel and setToggledLabel
 * configure the two states. After onGUI records a click, getNameValue already returns the value of
 * the newly entered state, and onClose clears the click flag.
 */
using UnityEngine;

public class PieMenuToggleWidget : PieMenuWidget
{

	private bool _clicked;

	private State _state;

	private string _label;
	private string _value;
	private string _toggleLabel;
	private string _toggleValue;

	public enum	State
	{
		Active	= 0,
		Toggled	= 1
	};

	public PieMenuToggleWidget() : base()
	{
		_value		= string.Empty;
		_label		= string.Empty;
		_toggleValue= string.Empty;
		_toggleLabel= string.Empty;
		_clicked	= false;
		_state		= State.Active;
	}

	override public void onGUI (Rect displayRect, Vector2 widgetSize, bool useInternationalisation)
	{
		string	tLabel;

		float	total	= 2.0f * (displayRect.width / 3.0F);
		
		float	w3		= ((displayRect.width - total) / 2.0F) - 4.0F;;
		
		
		GUILayout.BeginHorizontal(GUILayout.Height(widgetSize.y));

		//	Displaying widget.
		switch (_state)
		{
			case State.Active :

					if (useInternationalisation)
					{
						tLabel = Internationalisation.get (_label);
					}
					else
					{
						tLabel = _label;
					}

					// The assignment stores the button result on every draw, so _clicked is true
					// only for the pass in which the button was pressed.
					if (_clicked = (GUILayout.Button(tLabel, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true))))
					{
						_state = State.Toggled;
					}
				break;
			case State.Toggled	:
					if (useInternationalisation)
					{
						tLabel = Internationalisation.get (_toggleLabel);
					}
					else
					{
						tLabel = _toggleLabel;
					}

					if (_clicked = (GUILayout.Button(tLabel, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true))))
					{
						_state = State.Active;
					}
				break;
			default :
				break;
		}

		GUILayout.EndHorizontal();
	}

	override public bool hasChanged()
	{		
		return _clicked;
	}

	override public string getNameValue()
	{
		// The default branch returns null, which only a value outside the two declared states can
		// reach.
		switch (_state)
		{
			case State.Active		:	return _value;
			case State.Toggled		:	return _toggleValue;
			default					:	return null;
		}
	}

	override public float getFloatValue()
	{
		// This widget carries no numeric value, so it always reports zero.
		return 0.0F;
	}

	override public void onClose()
	{
		_clicked = false;
	}

	//----------------------------------------------------- Set

	public void setNormalLabel(string label, string value)
	{
		_label		= label;
		_value		= value;
	}

	public void setToggledLabel(string label, string value)
	{
		_toggleLabel	= label;
		_toggleValue	= value;
	}
}
