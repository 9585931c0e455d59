/*
 * Attribute holding lower and upper limits, minLimit and maxLimit, for a property drawer to read.
 */
using UnityEngine;

public class MinMaxRangeAttribute : PropertyAttribute
{
    public float minLimit;
    public float maxLimit;

    public MinMaxRangeAttribute( float minLimit, float maxLimit )
    {
        this.minLimit = minLimit;
        this.maxLimit = maxLimit;
    }
}
