/*
 * List helpers built on UnityEngine.Random. AddUnique uses Contains and so relies on the element
 * type's equality. Random and pop_random throw on an empty list, because Range(0, 0) returns 0 and
 * index 0 does not exist.
 */
using System.Collections.Generic;

/// <summary>
/// List の拡張メソッド
/// </summary>
public static class ListEx
{
    /// <summary>
    /// 無ければ追加する
    /// </summary>
    public static void AddUnique<T>(this List<T> self, T item)
    {
        if (!self.Contains(item))
        {
            self.Add(item);
        }
    }

    /// <summary>
    /// 並びをランダムに入れ替える
    /// </summary>
    public static void Shuffle<T>(this List<T> self)
    {
        for (int i = self.Count - 1; i > 0; i--)
        {
            // The integer Range excludes its upper bound, so j falls in 0..i. For i = 3, it draws
            // from 0 to 3, giving an unbiased Fisher–Yates shuffle.
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = self[i];
            self[i] = self[j];
            self[j] = tmp;
        }
    }

    /// <summary>
    /// ランダムに一つ返す（取り除かない）
    /// </summary>
    public static T Random<T>(this List<T> self)
    {
        return self[UnityEngine.Random.Range(0, self.Count)];
    }

    /// <summary>
    /// ランダムに一つ取り除いて返す
    /// </summary>
    public static T pop_random<T>(this List<T> self)
    {
        int index = UnityEngine.Random.Range(0, self.Count);
        T item = self[index];
        self.RemoveAt(index);
        return item;
    }
}
