/*
 * Keeps string, Vector3 and float settings as keyed lists and serializes the whole object with
 * XmlSerializer to settings.xml under Application.persistentDataPath. persist changes only memory,
 * and save or flush writes the file. load or create must succeed before the find methods return
 * stored values. Both read into a separate instance and then take over its lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[XmlRoot("Settings")]
public class MySettings
{
	[XmlIgnore] private bool _isLoaded;
	/// <summary>
	/// Non-null after a successful load or create; flush saves only then.
	/// </summary>
	[XmlIgnore] private MySettings _instance = null;
	
	[XmlArray("String"), XmlArrayItem("str")]
	public List<StrSetting> _listStringSetting;
	
	[XmlArray("Vector3"), XmlArrayItem("v3")]
	public List<VSetting> _listVectorSetting;
	
	[XmlArray("Float"), XmlArrayItem("f")]
	public List<FSetting> _listFloatSetting;
	
	
	public MySettings()
	{
		_instance = null;
		_isLoaded = false;
		_listStringSetting = new List<StrSetting>();
		_listVectorSetting = new List<VSetting>();
		_listFloatSetting = new List<FSetting>();
	}
	
	public static string XmlFile = Application.persistentDataPath + @"/settings.xml";
		
	/// <summary>
	/// Upsert by exact key match: the first entry with the key is updated in place, otherwise a new
	/// entry is appended. The Vector3 and float overloads follow the same rule on their own lists.
	/// </summary>
	public void persist(string key, string value)
	{
		bool found = false;
		StrSetting setting = null;
		foreach (StrSetting s in _listStringSetting)
		{
			if (s.key == key)
			{
				found = true;
				setting = s;
				break;
			}
		}
		
		if (setting == null)
		{
			setting = new StrSetting();
		}
		
		setting.key = key;
		setting.value = value;
		
		if (!found)
		{
			_listStringSetting.Add(setting);
		}
	}
	
	public void persist(string key, Vector3 value)
	{
		bool found = false;
		VSetting setting = null;
		foreach (VSetting s in _listVectorSetting)
		{
			if (s.key == key)
			{
				found = true;
				setting = s;
				break;
			}
		}
		
		if (setting == null)
		{
			setting = new VSetting();
		}
		
		setting.key = key;
		setting.value = value;
		
		if (!found)
		{
			_listVectorSetting.Add(setting);
		}
	}
	
	public void persist(string key, float value)
	{
		bool found = false;
		FSetting setting = null;
		foreach (FSetting s in _listFloatSetting)
		{
			if (s.key == key)
			{
				found = true;
				setting = s;
				break;
			}
		}
		
		if (setting == null)
		{
			setting = new FSetting();
		}
		
		setting.key = key;
		setting.value = value;
		
		if (!found)
		{
			_listFloatSetting.Add(setting);
		}
	}
	
	
	public string findStr(string key)
	{
		if (!_isLoaded) return null;
		// Returns null before loading or for an empty key; a null key throws on Length.
		if (key.Length == 0) return null;
		
		foreach (StrSetting set in _listStringSetting)
		{
			if (key == set.key) return set.value;
		}
		
		return null;
	}
	
	public Vector3 findVector3(string key)
	{
		if (!_isLoaded) return new Vector3();
		if (key.Length == 0) return new Vector3();
		
		foreach (VSetting set in _listVectorSetting)
		{
			if (key == set.key) return set.value;
		}
		return new Vector3();
	}
	
	public float findFloat(string key)
	{
		// -1 is the not-found value, so a stored -1 cannot be told apart from a missing key.
		if (!_isLoaded) return -1.0f;
		if (key.Length == 0) return -1.0f;
		
		foreach (FSetting set in _listFloatSetting)
		{
			if (key == set.key) return set.value;
		}
		return -1.0f;
	}
	
	public void flush()
	{
		if (_instance != null) save();
	}
	
	public bool exists()
	{
		return System.IO.File.Exists(XmlFile);
	}
	
	public int save()
	{
		// Creates an empty file first if missing, then overwrites it whole as UTF-16 XML of this
		// object.
		if (!System.IO.File.Exists(XmlFile))
		{
			Stream stream = System.IO.File.Create(XmlFile);
			stream.Close();
		}
		
		StreamWriter sw;
		XmlSerializer serializer = new XmlSerializer(typeof(MySettings));
		
		sw = new StreamWriter(XmlFile, false, Encoding.Unicode);
		if (sw != null)
		{
			try
			{
				serializer.Serialize(sw, this);
			}
			finally
			{
				sw.Close();
			}
		}
		else
		{
			return -1;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Returns -1 if the file exists. save writes this object's current lists. Then the lists are
	/// replaced by the new instance's empty ones, so values persisted before create are in the file
	/// but no longer in memory.
	/// </summary>
	public int create()
	{
		if (System.IO.File.Exists(XmlFile))
		{
			return -1;
		}
		
		_instance = new MySettings();
		save();
		
		_isLoaded = true;
		
		_listStringSetting =	_instance._listStringSetting;
		_listVectorSetting =	_instance._listVectorSetting;
		_listFloatSetting =		_instance._listFloatSetting;
		
		return 0;
	}
	
	public int load()
	{
		Debug.Log("Loading settings at '"+XmlFile+"'");
		if (!System.IO.File.Exists(XmlFile))
		{
			Debug.LogWarning("Settings file does not exists.");
			return -1;
		}
		
		_instance = null;
		_isLoaded = false;
		Stream fs;
		XmlReader reader;
		XmlSerializer serializer = new XmlSerializer(typeof(MySettings));

		fs = new FileStream(XmlFile, FileMode.Open);
		try
		{
			if (fs.CanRead)
			{
				_isLoaded = true;
				// A null XmlResolver keeps the reader from resolving external resources named in
				// the file.
				reader = new XmlTextReader(fs) { XmlResolver = null };
				if (reader != null && serializer.CanDeserialize(reader))
				{
					_instance = serializer.Deserialize(reader) as MySettings;
					if (_instance == null)
					{
						Debug.LogWarning("Instance of MySettings is null after loading.");
			        }
				}
				else 
				{
					Debug.LogWarning("The reader seems not able to deserialize.");
					_instance = null;
				}
			}
			else
			{
				Debug.LogWarning("Not allowed to read settings file.");
			}
		}
		finally
		{
			fs.Close();
		}
		// Returns -1 when deserialization fails, leaving the current lists in place.
		if (_instance == null) return -1;
		
		_isLoaded = true;
		
		_listStringSetting =	_instance._listStringSetting;
		_listVectorSetting =	_instance._listVectorSetting;
		_listFloatSetting =		_instance._listFloatSetting;
		
		return 0;
	}
	
	/// <summary>
	/// The key is written as an XML attribute and the value as a child element; VSetting and
	/// FSetting use the same layout.
	/// </summary>
	public class StrSetting
	{
		[XmlAttribute("key")]
		public string key;
		public string value;
		public StrSetting()
		{
			key = string.Empty;
			value = string.Empty;
		}
	}
	
	public class VSetting
	{
		[XmlAttribute("key")]
		public string key;
		public Vector3 value;
		public VSetting()
		{
			key = string.Empty;
			value = new Vector3();
		}
	}
	
	public class FSetting
	{
		[XmlAttribute("key")]
		public string key;
		public float value;
		public FSetting()
		{
			key = string.Empty;
			value = 0.0f;
		}
	}
}
