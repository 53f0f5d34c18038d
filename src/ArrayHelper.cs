/*
 * Converts a list of ints to a colon-separated string and back, e.g. [3, 10] becomes "3:10";
 * parsing skips any piece that is not an int.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrayHelper
{
	public ArrayHelper()
	{
		
	}
	
	public static string buildString(List<int> list)
	{
		string str = string.Empty;
		
		foreach (int i in list)
		{
			if (str.Length > 0)
			{
				str = str + ":";
			}
			str = str + i;
		}
		
		return str;
	}
	
	public static	List<int> buildArray(string str)
	{
		List<int> list = new List<int>();

		string[] tab = str.Split(':');
		int value;
		
		foreach (string s in tab)
		{
			if (int.TryParse(s, out value))
			{
				list.Add(value);
			}
		}
		
		return list;
	}
	
}
