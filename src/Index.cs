/*
 * Collects index entries in one list, in the order they are added, and exposes that list through
 * idx alongside two Rect properties. The add, appendHeader and appendChild methods differ only in
 * which IndexData constructor they call and the arguments they pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class Index
{
	private	List<IndexData>	_indexData;
	
	public Index()
	{
		_indexData = new List<IndexData>();
		scrollRect = new Rect();
		viewRect = new Rect();
	}

	public void addHeader(string name)
	{
		_indexData.Add(new IndexData(name));
	}
	
	public void appendHeader(string name)
	{
		_indexData.Add(new IndexData(name, true));
	}
	
	public void appendHeader(string chapter, string section, string name)
	{
		IndexData data = new IndexData(name, true);
		data.chapter = chapter;
		data.section = section;
		_indexData.Add(data);
	}
	
	public void add(string chapter, string section, string name)
	{
		_indexData.Add(new IndexData(chapter, section, name));
	}
	
	public void add(string chapter, string section, string name, int pageId)
	{
		_indexData.Add(new IndexData(chapter, section, name, pageId));
	}
	
	public void appendChild(string chapter, string section, string name, int pageId)
	{
		_indexData.Add(new IndexData(chapter, section, name, pageId, true));
	}
	
	public void appendChild(string chapter, string section, string name)
	{
		_indexData.Add(new IndexData(chapter, section, name, true));
	}
	
	public void appendChild(string name)
	{
		// Calls the same constructor as appendHeader(name) but passes false instead of true.
		_indexData.Add(new IndexData(name, false));
	}

	/// <summary>
	/// Returns the live list, not a copy.
	/// </summary>
	public List<IndexData> idx
	{
		get
		{
			return _indexData;
		}
	}
	
	
	/// <summary>
	/// Both start as empty rects until a caller sets them.
	/// </summary>
	public	Rect scrollRect { get; set; }
	public	Rect viewRect { get; set; }
}
