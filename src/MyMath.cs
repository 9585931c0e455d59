/// <summary>
/// 計算の補助
/// </summary>
public static class MyMath
{
    /// <summary>
    /// value を min 以上 max 未満に回す（max なら min に、min - 1 なら max - 1 に）
    /// </summary>
    public static int Wrap(int value, int min, int max)
    {
        int range = max - min;
        if (range <= 0)
        {
            return min;
        }
        return ((value - min) % range + range) % range + min;
    }
}
