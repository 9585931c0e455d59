/*
 * Looks up colours from a lazily loaded ColorDataBase and serves them through static wrappers on
 * the singleton instance, as Color, Color32 or an eight-digit RGBA hex string.
 */
using UnityEngine;

public class ColorMan : Singleton<ColorMan>
{
    private ColorDataBase _DB;

    /// <summary>
    /// The first access creates and loads the database, so it is never returned null; Start touches
    /// it through DBCheck to load it early.
    /// </summary>
    private ColorDataBase DB
    {
        get
        {
            if(_DB == null)
            {
                _DB = new ColorDataBase();
                _DB.Load();
            }
            return _DB;
        }
    }

    private bool DBCheck()
    {
        if( DB == null)
        {
            return false;
        }
        return true;
    }

    public void Awake ()
    {
	
	}

    void Start ()
    {
        DBCheck();
    }
	
    // Update is called once per frame
    void Update ()
    {
	
	}

    //ColorそのものでRGBAを扱う
    private Color32 _GetColor(ColorDefine.Define define)
    {
        // The enum's integer value is the index into the database list.
        var data = DB.DataBase[(int)define];
        return data.color;
    }

    public static Color GetColor(ColorDefine.Define define)
    {
        return Ins._GetColor(define);
    }

    public static Color32 GetColor32(ColorDefine.Define define)
    {
        return Ins._GetColor(define);
    }



    public string _GetStringHEX(ColorDefine.Define define)
    {
        var col = Ins._GetColor(define);

        //r,g,b,aのColor32の各型の値を「0～255」で整数値でとりだして、
        //それをToString("X2")をして、１６進数の“文字列”に変換。
        //その16進数の”文字列”をそのまま扱う。

        string text = string.Empty;

        // Each channel becomes two uppercase hex digits in RGBA order, so (255,128,0,255) gives
        // "FF8000FF".
        text += col.r.ToString("X2");
        text += col.g.ToString("X2");
        text += col.b.ToString("X2");
        text += col.a.ToString("X2");

        return text;
    }

    public static string GetStringHEX(ColorDefine.Define define)
    {
        return Ins._GetStringHEX(define);
    }
}
