/*
 * Defines what every pie-menu widget provides: it draws itself, reports a change, exposes a string
 * and a float value, and resets on close; lang holds a language the container assigns.
 */
using UnityEngine;

public abstract class PieMenuWidget
{
	private string _lang;
	
	public PieMenuWidget()
	{
		_lang					= string.Empty;
	}

	abstract public void onGUI(Rect displayRect, Vector2 widgetSize, bool useInternationalisation);

	abstract public bool hasChanged();

	abstract public string getNameValue();
	
	abstract public float getFloatValue();

	abstract public void onClose();

	//-------------------------------------------------------------------- Set/Get

	public string lang
	{
		get{ return _lang;}
		set{ _lang = value;}
	}
}
