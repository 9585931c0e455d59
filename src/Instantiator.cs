/*
 * Builds a new GameObject named after the given component type, adds that component to it, and
 * parents it under the given Transform. Nothing is returned.
 */
using System;
using UnityEngine;

public class Instantiator : MonoBehaviour
{

    #region static function

    /// <summary>
    /// コンポーネントの生成
    /// </summary>
    /// <param name="type">コンポーネントの型</param>
    /// <param name="parent">親</param>
    public static void CreateInstance(Type type, Transform parent)
    {
        var gobj = new GameObject(type.Name);
        gobj.AddComponent(type);
        // SetParent with the default worldPositionStays keeps the new object at the world origin.
        gobj.transform.SetParent(parent);
    }
    #endregion
}
