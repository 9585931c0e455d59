/*
 * Provides static IMGUI helpers: an outlined label drawn by layering offset copies of the text,
 * and sizes scaled to the screen width against a 640-pixel reference.
 */
using UnityEngine;
namespace UnityEngine
{
	public class CustomGUI
	{
        const float EstimateWidth = 640;

		public static void DrawOutlinedLabel(Rect  rect,string text,GUIStyle style,Color outlineColor,Color textColor) 
		{
            if(style == null)
            {
                style = GUI.skin.label;
            }
            Color tempColor = style.normal.textColor;
            //それぞれの方向に1pixelずつずらして文字を表示し、縁取りを作る
            Vector2[] edgeOffsets = {
            	Vector2.up, Vector2.left, Vector2.right, Vector2.down
            };
			
            //縁取り用テキストを先に表示する
			style.normal.textColor = outlineColor;
            // Four copies drawn one pixel up, left, right and down form the outline before the
            // main text covers the centre.
            foreach(Vector2 edgeOffset in edgeOffsets) {
                Rect areaCopy = rect;
                areaCopy.position += edgeOffset;
                GUI.Label(areaCopy, text, style);
            }
			
            //本文テキストを表示する
            style.normal.textColor = textColor;
            GUI.Label(rect, text, style);
            // Restores the style's original color, since the style, possibly the shared
            // GUI.skin.label, was changed in place.
            style.normal.textColor = tempColor;
		}
        /// <summary>
        /// 解像度によるFontsizeの調整
        /// </summary>
        /// <param name="fontSize"></param>
        /// <returns></returns>
        public static int ConvertSuitableFontSize(int fontSize)
        {
            // A width of 1280 doubles sizes, so 10 becomes 20; a width of 1000 gives 15.625, which
            // the cast truncates to 15.
            var converted = fontSize * (Screen.width / EstimateWidth);
            return (int)converted;
        }

        /// <summary>
        /// 解像度を補正する
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static float ConvertResolutionBasedSize(float size)
        {
            return size * (Screen.width / EstimateWidth);
        }
    }
}
