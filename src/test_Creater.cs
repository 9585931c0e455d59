/*
 * Test component whose button handlers instantiate a dialog prefab, either from the inspector
 * Prefab reference or by loading PrefabPath from the asset bundles. Some handlers also add
 * test_AddScript. Every created instance is tracked in CreateDialogs, and OnButtonDeleteDialog
 * destroys all tracked instances and empties the list.
 */
using UnityEngine;
using System.Collections.Generic;
using AB;

/// <summary>
/// コルーチンからじゃないと生成できないプレハブを生成するテストプログラム
/// </summary>
public class test_Creater : MonoBehaviour
{ 
#region ***** [変数宣言] *****
    /// <summary> [ここから] 生成先のキャンバス </summary>
    [Header("生成先のキャンバス")]
    public Canvas target;
    /// <summary> [ここから] プレハブのパス </summary>
    [Header("プレハブのパス")]
    public string PrefabPath;
    /// <summary> [ここから] プレハブの参照 </summary>
    [Header("プレハブの参照")]
    public GameObject Prefab;
    /// <summary>
    /// Every successful create appends here, and only OnButtonDeleteDialog removes entries.
    /// </summary>
    public List<GameObject> CreateDialogs = new List<GameObject>();
    #endregion

#region ***** [外部から変更することのできる関数メソッド・関数] *****
    public void OnButtonCreateNormal()
    {
        Debug.Log("単純生成");
        GameObject instance = null;
        instance = Instantiate(Prefab) as GameObject;
        if(instance == null)
        {
            Debug.Log("生成に失敗(単純生成):Null扱い");
            return;
        }
        CreateDialogs.Add(instance);
    }
    public void OnButtonCreateResource()
    {
        Debug.Log("リソース生成");
        GameObject instance = null;
        var prefab = AB.AssetBundleManager.LoadAsset(PrefabPath);
        // A failed load leaves instance null, which is logged and skips recording.
        instance = prefab == null ? null : Instantiate(prefab) as GameObject;
        if(instance == null)
        {
            Debug.Log("生成に失敗(リソース生成):Null扱い");
            return;
        }
        CreateDialogs.Add(instance);
    }
    public void OnButtonCreateNormal_AddScript()
    {
        Debug.Log("単純生成＋スクリプト");
        GameObject instance = null;
        instance = Instantiate(Prefab) as GameObject;
        if(instance == null)
        {
            Debug.Log("生成に失敗(単純生成＋スクリプト):Null扱い");
            return;
        }
        // test_AddScript looks for a child named "gds_0103_test" in its Start, so the prefab needs
        // that child. A failed attach is only logged, and the instance is still recorded.
        test_AddScript script = instance.AddComponent<test_AddScript>();
        if (script == null)
        {
            Debug.Log("スクリプトアタッチに失敗(単純生成＋スクリプト):Null扱い");
        }
        CreateDialogs.Add(instance);
    }
    public void OnButtonCreateResource_AddScript()
    {
        Debug.Log("リソース生成＋スクリプト");
        GameObject instance = null;
        // Uses the Prefab reference, not PrefabPath, as the plain add-script handler does.
        instance = Instantiate(Prefab) as GameObject;
        if(instance == null)
        {
            Debug.Log("生成に失敗(リソース生成＋スクリプト):Null扱い");
            return;
        }
        test_AddScript script = instance.AddComponent<test_AddScript>();
        if (script == null)
        {
            Debug.Log("スクリプトアタッチに失敗(リソース生成＋スクリプト):Null扱い");
        }

        // Fires OpenTrigger on the first Animator found on the instance or its children.
        instance.GetComponentInChildren<Animator>().SetTrigger("OpenTrigger");

        CreateDialogs.Add(instance);
    }
    /// <summary>
    /// 生成したものを削除してみる
    /// </summary>
    public void OnButtonDeleteDialog()
    {
        Debug.Log("生成したものを削除");

        // ダイアログの削除処理
        if (CreateDialogs != null)
        {
            // Drains the list from the front until isEmpty reports it empty. Entries already
            // destroyed compare equal to null in Unity and are just dropped.
            while (!CreateDialogs.isEmpty())
            {
                GameObject obj = CreateDialogs.pop_front<GameObject>();
                if (obj != null)
                {
                    Destroy(obj);
                }
            }
        }
    }

    #endregion
}
