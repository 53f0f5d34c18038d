/*
 * Holds IndexData, a plain record for one index entry, and Internationalisation, a static string
 * table read from an XML TextAsset in Resources. load deserializes the table, setLanguage selects
 * one of its languages by key, and get looks a key up in that language; until both calls succeed,
 * get returns an empty string.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

using static M3DP.Frame;

/// <summary>
/// Every constructor sets pageId and frameId to -1 and both rects to empty; none of them sets style
/// or reference.
/// </summary>
public class IndexData
{
	public IndexData()
	{
		isHeader = false;
		publicName = string.Empty;
		chapter = string.Empty;
		section = string.Empty;
        isChild = false;
		pageId = -1;
		frameId = -1;
		labelRect = new Rect();
		buttonRect = new Rect();
	}

	/// <summary>
	/// Header entry with only a name; isSection is not assigned here, so it keeps its default
	/// false.
	/// </summary>
	public IndexData( string name )
	{
		isHeader = true;
		publicName = name;
		chapter = string.Empty;
		section = string.Empty;
        isChild = false;
		pageId = -1;
		frameId = -1;
		labelRect = new Rect();
		buttonRect = new Rect();
	}

	public IndexData( string name, bool is_child )
	{
		// isSection is true only for a one-character name, e.g. "A" gives true and "AB" false; a
		// null name throws here.
		isSection = name.Length == 1;
		isHeader = true;
		publicName = name;
		chapter = string.Empty;
		section = string.Empty;
        isChild = is_child;
		pageId = -1;
		frameId = -1;
		labelRect = new Rect();
		buttonRect = new Rect();
	}

	public IndexData( string arg_chapter, string arg_section, string name )
	{
		isSection = name.Length == 1;
		isHeader = false;
		publicName = name;
		chapter = arg_chapter;
		section = arg_section;
        isChild = false;
		pageId = -1;
		frameId = -1;
		labelRect = new Rect();
		buttonRect = new Rect();
	}

	public IndexData( string arg_chapter, string arg_section, string name, bool is_child )
	{
		isSection = name.Length == 1;
		isHeader = false;
		publicName = name;
		chapter = arg_chapter;
		section = arg_section;
        isChild = is_child;
		pageId = -1;
		frameId = -1;
		labelRect = new Rect();
		buttonRect = new Rect();
	}

	public IndexData( string arg_chapter, string arg_section, string name, int arg_pageId )
	{
		isSection = name.Length == 1;
		isHeader = false;
		publicName = name;
		chapter = arg_chapter;
		section = arg_section;
        isChild = false;
		pageId = arg_pageId;
		frameId = -1;
		labelRect = new Rect();
		buttonRect = new Rect();
	}

	public IndexData( string arg_chapter, string arg_section, string name, int arg_pageId, bool is_child )
	{
		isSection = name.Length == 1;
		isHeader = false;
		publicName = name;
		chapter = arg_chapter;
		section = arg_section;
        isChild = is_child;
		pageId = arg_pageId;
		frameId = -1;
		labelRect = new Rect();
		buttonRect = new Rect();
	}

	public bool isSection { get; set; }
	public bool isHeader { get; set; }
	
	public int pageId { get; set; }
	public string publicName { get; set; }
	
	public int frameId { get; set; }
    public string chapter { get; set; }
    public string section { get; set; }
    public bool isChild { get; set; }
	public Rect labelRect { get; set; }
	public Rect buttonRect { get; set; }

	public GUIStyle style { get; set; }

	public ContentReference reference { get; set; }
}

/// <summary>
/// XML shape read by load: an Internationalisation root holding a Languages list of Language
/// elements, each with a key attribute and an Elements list of Element entries whose key attribute
/// maps to their text content.
/// </summary>
[XmlRoot("Internationalisation")]
public class Internationalisation
{
	public class Element
	{
		[XmlAttribute("key")]
		public string key;
		
		[XmlText]
		public string text;
	}
	
	public class Language
	{
		[XmlAttribute("key")]
		public string key;
		
		[XmlArray("Elements"),XmlArrayItem("Element")]
		public List<Element> _listElement;
		
		public Language()
		{
			_listElement = new List<Element>();
		}
	}
	
	[XmlIgnore]
	static Internationalisation _instance;
	
	[XmlIgnore]
	public static List<Language> _st_listLanguage;
	[XmlIgnore]
	static Language _currentLanguage;
	
	[XmlArray("Languages"),XmlArrayItem("Language")]
	public List<Language> _listLanguage;
	
	public Internationalisation()
	{
		_listLanguage = new List<Language>();
	}
	
	public static void load( string path )
	{
		// Both are cleared first, so a missing or unreadable resource leaves no current language
		// and get returns empty strings.
		_instance = null;
		_currentLanguage = null;
		TextAsset myDataAsset = (TextAsset)Resources.Load(path);
		if( myDataAsset )
		{
			XmlSerializer serializer = new XmlSerializer( typeof(Internationalisation) );
			StringReader txt_reader = new StringReader(myDataAsset.text);
			// A null XmlResolver stops the reader from resolving external resources referenced by
			// the document.
			XmlReader reader = new XmlTextReader(txt_reader) { XmlResolver = null };
			
			// CanDeserialize checks that the root element matches the Internationalisation root
			// name before reading.
			if( serializer.CanDeserialize(reader) )
			{
				_instance = serializer.Deserialize(reader) as Internationalisation;
				
				if( _instance != null )
				{
					_st_listLanguage = _instance.listLanguage;
				}
			}
		}
	}
	
	public static void setLanguage( string key )
	{
		if( _instance == null )
		{
			return;
		}
		
		// The loop does not break, so if two languages share a key the last one wins; an unknown
		// key leaves the current language unchanged.
		foreach( Language l in Internationalisation._st_listLanguage )
		{
			if( l.key == key )
			{
				_currentLanguage = l;
			}
		}
	}
	
	public static string get( string key )
	{
		string to_return = string.Empty;
		if( _currentLanguage != null )
		{
			// Returns the first element with a matching key, or an empty string if none matches or
			// no language is set.
			foreach( Element e in _currentLanguage._listElement )
			{
				if( e.key == key )
				{
					to_return = e.text;
					break;
				}
			}
		}
		
		return to_return;
	}
	
	[XmlIgnore]
	public Language currentLanguage
	{
		get { return _currentLanguage; }
	}
	
	[XmlIgnore]
	public List<Language> listLanguage
	{
		get { return _listLanguage; }
	}
};
