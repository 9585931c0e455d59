using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// SelectableをManagerで管理する
///   インストールして使います
/// 
///   SelectableManager.Add(selectable)
///   SelectableManager.Rem(selectable)
/// ののタイミングにうまく合わせられると、現在シーンに存在するオブジェクトだけをリストに登録できる
/// </summary>
public class SelectableManager : Singleton<SelectableManager>
{
    /// <summary>
    /// すべてのSelectable
    /// </summary>
    public List<Selectable> _List;

    public void Awake()
    {
        // Needs a SelectableManager instance present in the scene before any ResisterSelectable is
        // enabled.
        this.CheckInstance();
        _List = new List<Selectable>();
    }

    void Update()
    {
    }

    /// <summary>
    /// リストに登録されていなければ追加
    /// </summary>
    /// <param name="obj"></param>
    public static void Add(Selectable obj)
    {
        // Contains makes adding idempotent, so repeated OnEnable calls never duplicate an entry.
        if (!Ins._List.Contains(obj))
        {
            Ins._List.Add(obj);
        }
    }

    /// <summary>
    /// リストに登録されていれば削除
    /// </summary>
    /// <param name="obj"></param>
    public static void Rem(Selectable obj)
    {
        if (Ins._List.Contains(obj))
        {
            Ins._List.Remove(obj);
        }
    }
}
