/*
 * Turns a "chapter" or "chapter.section" string into one int as chapter * 1000 + section; "2.15"
 * gives 2015, "3" gives 3000, and unparsable text gives 0.
 */
using System;
using UnityEngine;

public class FrameHelper
{
	public	FrameHelper()
	{
		
	}
	
	public static int sectionToInt(string section)
	{
		int index = 0;
		
		if (section.Contains(".")) // Chapter.Section
		{
			int chapter;
			int sec;
			string[] strtab = section.Split('.');

			if (strtab.Length >= 2)
			{			
				if (int.TryParse (strtab[0], out chapter) && int.TryParse (strtab[1], out sec))
				{
					index = chapter * 1000 + sec;
				}
				else
				if (int.TryParse (strtab[0], out chapter))
				{
					// A bad section keeps the chapter, e.g. "2.x" gives 2000.
					index = chapter * 1000;
				}
			}
			else
			if (int.TryParse(strtab[0], out index))
			{
				index = index * 1000;
			}
			
		}
		else // Chapter
		if (int.TryParse (section, out index))
		{
			index = index * 1000;
		}
		
		return index;
	}


}
