/*
 * Times a span of code with Time.realtimeSinceStartup, which keeps counting while timeScale is
 * paused. Begin stores the start time, and End logs the elapsed seconds to five decimals, wrapped
 * by Coloring in the given color.
 */
using System.Diagnostics;
using UnityEngine;

public class CheckProcessTime 
{
    #region DEBUG PRIMITIVE    
    /// <summary>
    /// タイマー：計測開始時刻
    /// </summary>
    private float _Time;
    /// <summary>
    /// タイマー：計測開始を指示
    /// </summary>
    public void Begin()
    {
        this._Time = Time.realtimeSinceStartup;
    }
    /// <summary>
    /// タイマー：計測終了
    /// </summary>
    public void End(string str = "time", string color = "white")
    {
        // If Begin was never called, _Time is still 0, so this gives seconds since startup.
        // Calling End twice measures both results from the same Begin.
        var ts = Time.realtimeSinceStartup - this._Time;
        Debug.Log(str + ": " + (ts.ToString("0.00000")).Coloring(color));
    }
    #endregion
}
