/*
 * The four-argument DrawLabel has an empty body, so both overloads draw nothing. The
 * three-argument overload only fills in white as the color.
 */
using UnityEditor;
using UnityEngine;


public class GizmoUtility
{
	public GizmoUtility()
	{

	}

	public static void DrawLabel(Vector3 pos, string label, float fontsize, Color color)
	{
	}

	public static void DrawLabel(Vector3 pos, string label, float fontsize)
	{
		Color color = new Color();
		color = Color.white;

		DrawLabel(pos, label, fontsize, color);
	}
}
