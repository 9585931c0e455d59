/*
 * Serializable float range: randomValue returns Random.Range(min, max), inclusive at both ends for
 * floats, and Clamp limits a value to that range.
 */
using UnityEngine;

[System.Serializable]
public struct MinMax
{
    public float min;
    public float max;

    public MinMax(float min, float max)
    {
        this.min = min;
        this.max = max;
    }

    public float randomValue
    {
        get { return Random.Range(min, max); }
    }

    public float Clamp(float value)
    {
        return Mathf.Clamp(value, min, max);
    }
}
