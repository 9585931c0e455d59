/*
 * Declares named color slots as members of a nested enum, numbered in declaration order.
 */
using UnityEngine;


/// <summary>
/// カラー情報の列挙
/// </summary>
public static class ColorDefine
{
    /// <summary>
    /// 列挙子部分
    /// </summary>
    /// <remarks>
    /// このフォローは変更しないでください
    /// </remarks>
    public enum Define
    {
        /// <summary>
        /// Only test has an explicit value and each later member adds one, so fadeblack is 1,
        /// npc_00 is 3 and UI_Dialog_03 is 28. Inserting or reordering a member shifts every number
        /// after it.
        /// </summary>
        test = 0,
        fadeblack,
        fadewhite,
        npc_00,
        npc_01,
        npc_02,
        npc_03,
        npc_04,
        npc_05,
        npc_06,
        npc_07,
        npc_08,
        npc_09,
        npc_10,
        npc_11,
        npc_12,
        npc_13,
        npc_14,
        npc_15,
        UI_Dream_00,
        UI_Dream_01,
        UI_Dream_02,
        UI_Text_00,
        UI_Window_00,
        UI_Window_01,
        UI_Dialog_00,
        UI_Dialog_01,
        UI_Dialog_02,
        UI_Dialog_03,
    };
};
