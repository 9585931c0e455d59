/*
 * Start collects scenario keys from the first index table that belong to chapter 2 or later and
 * are the first entry of their chapter.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 二章以降に達していることを保証するシナリオの一覧を出す
/// </summary>
public class ScenarioMenu : MonoBehaviour 
{
    private List<string> ScenarioIDList;
    private int SelectIdx = 0;
    private Vector2 ScrollViewVector = Vector2.zero;
    // Use this for initialization
    void Start ()
    {
        ScenarioIDList = new List<string>();
        foreach(var loc in Singleton<ScenarioMan>.Ins.TableDataListIdx[0])
        {
            // The last four characters are a two-digit chapter and a two-digit number. A key
            // ending "0301" has chapter 3, so it is kept and added, while a key ending "0101" is
            // skipped as chapter 1.
            string key = loc.Key.Substring(loc.Key.Length - 4, 2);
            int Idx = Utility.ParseInt(key);
            // 1章だったらはじく
            if(Idx <= 1)
            {
                continue;
            }

            string ban = loc.Key.Substring(loc.Key.Length - 2, 2);
            // 01だったら追加
            if( ban == "01")
            {
                ScenarioIDList.Add(loc.Key);
            }
        }
	}
}
