/*
 * Adds two helpers to any IDictionary: one finds a key's position in enumeration order, and one
 * stores a value whether or not the key already exists.
 */
using System.Collections.Generic;

public static class DictionaryExtensions
{
    /// <summary>
    /// 指定したKeyが何番目にあるかを取得する
    /// </summary>
    public static int KeyToIndex<TKey, TValue>(this IDictionary<TKey, TValue> self, TKey key)
    {
        var index = 0;
        foreach (var pair in self)
        {
            if (pair.Key.Equals(key))
            {
                return index;
            }
            index++;
        }
        // Returns -1 when the key is absent or the dictionary is empty.
        return -1;
    }

    public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> self, TKey key, TValue value)
    {
        if (self.ContainsKey(key))
        {
            self[key] = value;
        }
        else
        {
            self.Add(key, value);
        }
    }
}
