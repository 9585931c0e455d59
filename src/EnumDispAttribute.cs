/*
 * Attribute carrying one display label string, allowed on classes, fields and enums.
 */
using UnityEngine;

[System.AttributeUsage( System.AttributeTargets.Class | System.AttributeTargets.Field | System.AttributeTargets.Enum )]
public class EnumDispAttribute : PropertyAttribute
{
    public string label;

    public EnumDispAttribute( string label )
    {
        this.label = label;
    }
}
