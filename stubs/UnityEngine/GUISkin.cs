// Stand-in for Unity 4's GUISkin: a named set of styles, each made (and named) on its first request.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUISkin : Object
    {
        readonly Dictionary<string, GUIStyle> _styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

        public GUISkin() { }

        public GUIStyle GetStyle(string styleName)
        {
            string key = styleName ?? string.Empty;
            GUIStyle s;
            if (!_styles.TryGetValue(key, out s))
            {
                s = new GUIStyle { name = key };
                _styles[key] = s;
            }
            return s;
        }
    }
}
