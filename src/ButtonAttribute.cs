/*
 * Attribute that pairs a field with a method name, a display label and optional arguments; an
 * empty label falls back to the method name, and several may be stacked on one field.
 */
using UnityEngine;

[System.AttributeUsage( System.AttributeTargets.Field, Inherited = true, AllowMultiple = true )]
public class ButtonAttribute : PropertyAttribute
{
    public string Func { get; private set; }
    public string Name { get; private set; }
    public object[] Param { get; private set; }

    public ButtonAttribute( string func, string name = "", params object[] param )
    {
        Func = func;
        //未入力なら処理名を表示
        if ( name == string.Empty ) Name = func;
        else Name = name;
        Param = param;
    }
}
