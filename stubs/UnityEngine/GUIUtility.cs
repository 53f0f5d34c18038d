// Stand-in for Unity 4's GUIUtility and GUILayoutUtility: the pressed control, the focused text field, the last layout rect.
using System;

namespace UnityEngine
{
    public class GUIUtility
    {
        // The control pressed at the last MouseDown, and the focused text field known by its rect on screen.
        static bool s_hasHot, s_hasKeyboard;
        static Rect s_keyboardRect;

        // The GUI rotation is not kept: drawn controls keep their unrotated rects and hit tests ignore it.
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }

        // The pressed control is known by its id (its order in OnGUI), like Unity, so a control that moves between press and release stays pressed.
        static int s_controlId, s_hotId;
        internal static void NextControl() { s_controlId++; }
        internal static void ResetControls() { s_controlId = 0; }

        internal static void SetHot(Rect screen) { s_hasHot = true; s_hotId = s_controlId; }
        internal static bool IsHot(Rect screen) { return s_hasHot && s_hotId == s_controlId; }
        internal static void ClearHot() { s_hasHot = false; }

        internal static void SetKeyboard(Rect screen) { s_hasKeyboard = true; s_keyboardRect = screen; }
        internal static bool IsKeyboard(Rect screen) { return s_hasKeyboard && Same(s_keyboardRect, screen); }
        internal static void ClearKeyboard() { s_hasKeyboard = false; }

        static bool Same(Rect a, Rect b)
        {
            return Math.Abs(a.x - b.x) < 0.01f && Math.Abs(a.y - b.y) < 0.01f
                && Math.Abs(a.width - b.width) < 0.01f && Math.Abs(a.height - b.height) < 0.01f;
        }
    }

    public class GUILayoutUtility
    {
        // The rect of the last layout entry, in the coordinates of the current group / scroll view.
        public static Rect GetLastRect() { return GUILayout.LastRect; }
    }
}
