/*
 * Attribute storing any number of values, passed as params, in its list field.
 */
using UnityEngine;

public class PopupAttribute : PropertyAttribute
{
    public System.Object[] list;

    public PopupAttribute( params object[] list )
    {
        this.list = list;
    }
}
