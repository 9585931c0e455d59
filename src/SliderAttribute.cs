/*
 * Attribute storing integer min and max bounds for a property drawer.
 */
using UnityEngine;

public class SliderAttribute : PropertyAttribute
{
    public int min;
    public int max;

    public SliderAttribute( int min, int max )
    {
        this.min = min;
        this.max = max;
    }
}
