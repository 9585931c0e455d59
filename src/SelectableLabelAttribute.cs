/*
 * Attribute storing one text string for a property drawer to read.
 */
using UnityEngine;

public class SelectableLabelAttribute : PropertyAttribute
{
    public string text;

    public SelectableLabelAttribute( string text )
    {
        this.text = text;
    }
}
