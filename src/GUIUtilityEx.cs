/*
 * Immediate-mode GUILayout helpers that draw a thin horizontal separator and a button aligned to
 * the right edge of the current layout.
 */
using UnityEngine;

public static class GUIUtilityEx
{
    public static void SeparatorLine()
    {
        GUILayout.Space(10);
        // A full-width Box 1 pixel tall draws the line, with 10 pixels of space above and below
        // it.
        GUILayout.Box(string.Empty, GUILayout.ExpandWidth(true), GUILayout.Height(1));
        GUILayout.Space(10);
    }

    public static bool RightButton(string name, GUIStyle style = null)
    {
        if (style == null)
        {
            GUILayout.BeginHorizontal();
            // FlexibleSpace fills the row before the button, pushing it to the right; Button
            // returns true on the frame it is clicked.
            GUILayout.FlexibleSpace();
            var result = GUILayout.Button(name);
            GUILayout.EndHorizontal();
            return result;
        }
        else
        {
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            var result = GUILayout.Button(name, style);
            GUILayout.EndHorizontal();
            return result;
        }
    }
}
