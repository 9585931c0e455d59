/*
 * Tracks whether each menu function is locked or unlocked, in a dictionary keyed by the enum's
 * integer value. Awake builds it with every value Locked. ChangeMenuFuncState updates single
 * entries, and InitMenuFuncState relocks all of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuFuncMan : InitSingleton<MenuFuncMan>
{
    /// <summary>
    /// メニューの機能要素
    /// </summary>
    public enum MenuFunction
    {
        Monitor, //モニタリング
        Message, //メッセージ
        Adventure, //行き先

        TimeNoGift, //昼夜観察・送付無
        TimeWithGift, //昼夜観察・送付有
        Visit, //ご訪問
        Dream, //夢

        Num, // 数
    }

    /// <summary>
    /// 個別の機能の解放状態
    /// </summary>
    public enum FuncState
    {
        Locked,
        UnLock
    }

    public Dictionary<int, FuncState> MenuFuncFlags { get; private set; }

    // ====================================

    /// <summary>
    /// 起動時設定
    /// </summary>
    public void Awake()
    {
        if (this != Singleton<MenuFuncMan>.Ins)
        {
            Destroy(gameObject);
            return;
        }

        MenuFuncFlags = new Dictionary<int, FuncState>();

        this.Init();
    }

    private void Init()
    {
        var enumValues = Enum.GetValues(typeof(MenuFunction));

        // Enum.GetValues includes Num, so keys 0 to 7 are all set to Locked; rerunning this resets
        // any unlocked entries.
        foreach (int x in enumValues)
        {
            MenuFuncFlags.AddOrUpdate(x, FuncState.Locked);
        }
    }

    /// <summary>
    /// 開放フラグのセット
    /// </summary>
    public void ChangeMenuFuncState(MenuFunction func, FuncState state)
    {
        // Only keys created by Init can change; an int cast outside them is ignored.
        if (this.MenuFuncFlags.ContainsKey((int)func) == false)
        {
            return;
        }

        this.MenuFuncFlags[(int)func] = state;
    }

    public void InitMenuFuncState()
    {
        Init();
    }
}
