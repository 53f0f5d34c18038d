using UnityEngine;

public class StringHelper {

    public StringHelper() { }

    /// <summary>
    /// Null or empty input gives an empty string. Only the first char changes, using the current
    /// culture.
    /// </summary>
    public static string UppercaseFirst(string s)
    {
        // Check for empty string.
        if (string.IsNullOrEmpty(s))
        {
            return string.Empty;
        }
        // Return the string with its first char uppercased.
        char[] a = s.ToCharArray();
        a[0] = char.ToUpper(a[0]);
        return new string(a);
    }
}
