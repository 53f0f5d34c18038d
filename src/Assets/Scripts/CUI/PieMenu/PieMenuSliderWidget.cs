/*
 * Draws one row of a pie-menu panel: a label, a horizontal scrollbar and the rounded value. It
 * also records whether the user moved the scrollbar during the last draw. Callers set the label,
 * value and range through setLabel and setValue. A container then calls onGUI each GUI pass, polls
 * hasChanged, reads getFloatValue or getNameValue, and calls onClose to clear the change flag.
 */
using UnityEngine;

public class PieMenuSliderWidget : PieMenuWidget
{

	private bool _valueChanged;
	private string _label;
	private string _sValue;
	/// <summary>
	/// Current slider position, written back from the scrollbar at the end of every onGUI.
	/// </summary>
	private float _fValue;
	private float _rightValue;
	private float _scrollSize;

	public static string SkinToggleLabel				= "pie-menu-toggle-label";				//	pie menu toggle label.
	public static string SkinToggleValue				= "pie-menu-toggle-value";				//	pie menu toggle value.
	public static string SkinToggleScrollbar			= "pie-menu-toggle-scrollbar";			//	pie menu toggle scrollbar.
	
	public PieMenuSliderWidget() : base()
	{
		_sValue			= string.Empty;
		_fValue			= 0.0F;
		_scrollSize		= 5.0F;
		_rightValue		= 100.0F;
		_label			= string.Empty;

		_valueChanged	= false;
	}

	override public void onGUI (Rect displayRect, Vector2 widgetSize, bool useInternationalisation)
	{
		// The displayed value is rounded, so 42.6 shows as 43, while getFloatValue still returns
		// the unrounded position.
		int		intValue		= Mathf.RoundToInt(_fValue);
		string	tLabel;
		if (useInternationalisation)
		{
			tLabel				= Internationalisation.get (_label);
		}
		else
		{
			tLabel				= _label;
		}
		string	valueText		= string.Empty + intValue;
		
		// Splits the row into label (w2), value (w3) and scrollbar widths with 8-pixel gaps; for a
		// 300-wide rect, w2 = 100 + 30 - 8 = 122, w3 = 75 - 8 = 67 and wScroll = 300 - 122 - 67 -
		// 8 = 103.
		float	w2				= displayRect.width / 3.0F + displayRect.width / 10.0F - 8.0F;
		float	w3				= displayRect.width / 4.0F - 8.0F;
		float	wScroll			= displayRect.width - w2 - w3 - 8.0F;	// Scroll.
		
		// The scrollbar below runs from 0 to _rightValue + _scrollSize so that, with a thumb
		// _scrollSize wide, its position can reach _rightValue.
		GUILayout.BeginHorizontal(GUILayout.Height(widgetSize.y));
		
		//	Label.
		GUILayout.Label(tLabel, GUI.skin.GetStyle(SkinToggleLabel), GUILayout.Width(w2), GUILayout.ExpandHeight(true));
		
		//	Scrollbar.
		float	scrollValue	= GUILayout.HorizontalScrollbar (_fValue, _scrollSize, 0.0F, _rightValue+_scrollSize, GUI.skin.GetStyle(SkinToggleScrollbar), GUILayout.Width (wScroll), GUILayout.ExpandHeight(true));

		GUILayout.Label(valueText, GUI.skin.GetStyle(SkinToggleValue), GUILayout.Width(w3), GUILayout.ExpandHeight(true));
		
		GUILayout.EndHorizontal();
		
		// A change counts only when the magnitude moved by more than 0.01, so tiny float
		// differences are not reported; the flag reflects only the latest draw.
		_valueChanged	= (Mathf.Abs(scrollValue)-Mathf.Abs(_fValue))<-0.01F || (Mathf.Abs(scrollValue)-Mathf.Abs(_fValue))>0.01F;
		_fValue			= scrollValue;
	}

	override public bool hasChanged()
	{		
		return _valueChanged;
	}

	override public string getNameValue()
	{		
		return _sValue;
	}

	override public float getFloatValue()
	{		
		return _fValue;
	}

	override public void onClose()
	{		
		_valueChanged	= false;
	}

	//----------------------------------------------------- Set

	public void setLabel(string label, string value)
	{
		_label			= label;
		_sValue			= value;
	}

	public void setValue(float value)
	{

		_fValue			= value;

	}

	/// <summary>
	/// Also sets the upper bound the scrollbar uses in onGUI.
	/// </summary>
	public void setValue(float value, float rightValue)
	{
		
		_fValue			= value;
		_rightValue		= rightValue;
		
	}
}
