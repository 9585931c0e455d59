/*
 * Wraps GUILayout calls for use inside OnGUI, scaling every size through Rate so layouts sized for
 * a 500-pixel-wide screen stretch with Screen.width. Helpers copy a style from the current skin,
 * set a scaled font size and draw one control; stateful controls take ref parameters and write the
 * new value back each frame. CheckBoxV and CheckBoxH draw toggle lists and report which one
 * changed, while Scroll, Vertical and Horizontal run a caller's drawing action between matching
 * Begin and End calls.
 */
using System;

using UnityEngine;


using Random = UnityEngine.Random;

/// <summary>
/// OnGUIを使う専用　コードの簡略化のための手段
/// </summary>
public class GUIPalm : MonoBehaviour
{

    /// <summary>
    /// 基準が500pxなので一応
    /// </summary>
    /// <param name="text"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public static void Button(string text,float width=500f,float height =40f,float fontsize = 20f, Action action=null)
    {
        // Copying the skin style keeps the font size change from affecting every other button
        // drawn with GUI.skin.button.
        GUIStyle gs = new GUIStyle( GUI.skin.button);
        // Scaled then truncated: on an 800-pixel-wide screen, 20 becomes 32.
        gs.fontSize = (int)Rate( fontsize );

        // The click is reported in the same OnGUI pass, so action runs then; a null action is
        // skipped.
        if ( GUILayout.Button( text , gs , GUILayout.Width( Rate( width ) ) , GUILayout.Height( Rate( height ) ) ) )
        {
            if ( action != null )
                action.Invoke();
        }
    }
    /// <summary>
    /// 基準が500pxなので一応
    /// </summary>
    /// <param name="text"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public static void Label( string text , float width = 500f , float height = 25f,float fontsize = 20f )
    {
        GUIStyle gs = new GUIStyle( GUI.skin.label );
        gs.fontSize = (int)Rate( fontsize );

        GUILayout.Label( text , gs ,GUILayout.Width( Rate( width ) ) , GUILayout.Height( Rate( height ) ) );
    }

    public static void Box( string text , float width = 500f , float height = 25f , float fontsize = 20f )
    {
        GUIStyle gs = new GUIStyle( GUI.skin.box );
        gs.fontSize = (int)Rate(fontsize);
        GUILayout.Box( text  , gs , GUILayout.Width( Rate( width ) ) , GUILayout.Height( Rate( height ) ) );
    }

    /// <summary>
    /// The value box takes 20% of width and the slider 80%; casting the slider's float truncates
    /// toward zero, so 3.9 becomes 3.
    /// </summary>
    public static void Slider( ref int value, int min,int max, float width = 500f, float height = 25f, float fontsize = 20f )
    {
        GUILayout.BeginHorizontal( GUI.skin.box );
        GUIPalm.Box( value.ToString() , width * 0.2f , height , 20f );

        value = (int)GUILayout.HorizontalSlider( value , min , max, GUILayout.Width( GUIPalm.Rate( width * 0.8f ) ) , GUILayout.Height( GUIPalm.Rate( height ) ) );

        GUILayout.EndHorizontal();

    }
    public static void Slider( ref float value , float min,float max ,float width=500f ,float height=25f,float fontsize=20f )
    {

        GUILayout.BeginHorizontal(GUI.skin.box);

        GUIPalm.Box( value.ToString() , width * 0.2f , height , 20f );
        // The slider here takes half the width, beside the 20% value box.
        value = GUILayout.HorizontalSlider( value, min, max,  GUILayout.Width(GUIPalm.Rate(width*0.5f)) , GUILayout.Height( GUIPalm.Rate(height )));

        GUILayout.EndHorizontal();
    }

    public static void Toggle( ref bool value , string text , float width = 500f , float height = 25f,float fontsize=20f )
    {
        GUIStyle gs = new GUIStyle( GUI.skin.toggle );
        gs.fontSize = (int)Rate( fontsize );

        // The colour follows the state from before this frame's click, since value is read before
        // Toggle returns the new one.
        if ( value )
            text = text.Yellow();
        value = GUILayout.Toggle( value , text , gs ,GUILayout.Width( Rate( width ) ) , GUILayout.Height( Rate( height ) ) );
    }

    /// <summary>
    /// もし押されたら -1以外を返す
    /// </summary>
    /// <param name="value"></param>
    /// <param name="text"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static int CheckBoxV(bool[] value,string[] text, float width = 500f,float height = 25f,float fontsize=20f)
    {
        // A mismatch is only logged; the loop still indexes text by value's length, so a shorter
        // text array throws.
        if ( value.Length != text.Length )
        {
            Debug.LogError( "bool[]とstring[]の数が違います！" );
        }

        GUIStyle gs = new GUIStyle(GUI.skin.toggle);
        gs.fontSize = (int)Rate(fontsize);


        // New states go into a separate array so value stays as it was for the comparison below;
        // the caller's array is never changed.
        bool[] temp = new bool[value.Length];

        for ( int i = 0 ; i < value.Length ; i++ )
        {
            // The checked entry is drawn yellow; the caller's labels are left as they are.
            string label = value[i] ? text[i].Yellow() : text[i];
            temp[i] = GUILayout.Toggle( value[i] , label,gs, GUILayout.Width( Rate( width ) ) , GUILayout.Height( Rate( height ) ) );
        }

        //それぞれのSelect判定
        int temp_B = -1;
        // temp_A keeps the last box switched on this frame and temp_B the last switched off, and a
        // switch-on wins. For example value {true, false} with the second box clicked gives temp
        // {true, true}, so 1 is returned and the caller must update its own array.
        int temp_A = -1;

        for (int i = 0; i < value.Length;i++ )
        {
            if ( value[i] && !temp[i] )
                temp_B = i;
           
            if ( !value[i] && temp[i] )
                temp_A = i;
        }

        //同じだったらB
        if (temp_A != -1)
            return temp_A;
        else
            return temp_B;
    }

    /// <summary>
    /// もし押されたら -1以外を返す
    /// </summary>
    /// <param name="value"></param>
    /// <param name="text"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static int CheckBoxH( bool[] value , string[] text , float width = 150f , float height = 25f ,float fontsize=20f)
    {
        if ( value.Length != text.Length )
        {
            Debug.LogError( "bool[]とstring[]の数が違います！" );
        }

        GUIStyle gs = new GUIStyle( GUI.skin.toggle );
        gs.fontSize = (int)Rate( fontsize );

        // Same as CheckBoxV but laid out in one row, with a narrower default width of 150.
        GUILayout.BeginHorizontal();

        bool[] temp = new bool[value.Length];

        for ( int i = 0 ; i < value.Length ; i++ )
        {
            string label = value[i] ? text[i].Yellow() : text[i];
            temp[i] = GUILayout.Toggle( value[i] , label , gs, GUILayout.Width( Rate( width ) ) , GUILayout.Height( Rate( height ) ) );
        }

        GUILayout.EndHorizontal();

        //それぞれのSelect判定
        int temp_B = -1;
        int temp_A = -1;

        for ( int i = 0 ; i < value.Length ; i++ )
        {
            if ( value[i] && !temp[i] )
                temp_B = i;

            if ( !value[i] && temp[i] )
                temp_A = i;
        }

        //同じだったらB
        if ( temp_A != -1 )
            return temp_A;
        else
            return temp_B;
    }

    /// <summary>
    /// The caller must keep pos between frames, because BeginScrollView returns the updated scroll
    /// offset.
    /// </summary>
    public static void Scroll(ref Vector2 pos, float width, float height ,Action action)
    {
        pos = GUILayout.BeginScrollView( pos,GUI.skin.box  ,
            GUILayout.Width( GUIPalm.Rate( width ) ) ,
            GUILayout.Height( GUIPalm.Rate( height ) ) );

        action.Invoke();

        GUILayout.EndScrollView();
    }

    public static void Vertical(Action action,string str="box")
    {
        GUILayout.BeginVertical( GUI.skin.GetStyle(str) );
        action.Invoke();
        GUILayout.EndVertical();
    }
    public static void Horizontal(Action action , string str = "box" )
    {
        GUILayout.BeginHorizontal( GUI.skin.GetStyle( str ) );
        action.Invoke();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// 空白　20がデフォだよ
    /// </summary>
    /// <param name="value"></param>
    public static void Space(float value = 20f)
    {
        // Scaled like other sizes: the default 20 becomes 40 on a 1000-pixel-wide screen.
        GUILayout.Space( Rate( value ) );

    }
    /// <summary>
    /// Screen.width を基準にする 500 安定
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    public static float Rate( float size )
    {
        // For example, a 1080-pixel-wide screen gives 2.16, so a size of 25 becomes 54.
        return ( Screen.width / 500f ) * size;
    }
}
