/*
 * Parsers for table data that return fallbacks for bad input, plus thin enum-parsing wrappers.
 * Number parsing uses the invariant culture, so table values read the same on every device locale.
 */
using System;
using System.Globalization;

/// <summary>
/// 表データの変換など
/// </summary>
public static class Utility
{
    /// <summary>
    /// Inside Utility, the name Action means this parameterless delegate rather than System.Action.
    /// </summary>
    public delegate void Action();

    /// <summary>
    /// 整数に変換する。空欄や数値でなければ -1
    /// </summary>
    public static int ParseInt(string value)
    {
        int result;
        // Null, empty, non-numeric or out-of-range text gives -1, so a real -1 in the data cannot
        // be told apart from a failure.
        return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : -1;
    }

    /// <summary>
    /// 小数に変換する。空欄や数値でなければ 0
    /// </summary>
    public static float ParseFloat(string value)
    {
        float result;
        // The decimal point is always '.', and an exponent such as "1e3" is accepted.
        return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0f;
    }

    public static T ParseEnum<T>(string value) where T : struct
    {
        // Case-sensitive; throws on null or an unknown name.
        return (T)Enum.Parse(typeof(T), value);
    }

    public static bool EnumTryParse<T>(string value, out T result) where T : struct
    {
        // Case-sensitive; result is default(T) when this returns false.
        return Enum.TryParse(value, out result);
    }
}
