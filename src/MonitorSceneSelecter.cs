/*
 * Makes sure the shared "Common" object exists on wake and draws one button that sets the
 * character index to 0. The button runs an initialization coroutine: it loads in-game save data,
 * sets InitRate to 1, starts the initializer and waits until its Rate reaches 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AB;

public class MonitorSceneSelecter : MonoBehaviour
{
    private int chara = 0;
    private bool IsCorutineActive = false;
    private void Awake()
    {
        GameObject common = GameObject.FindGameObjectWithTag("Common");
        if (common == null)
        {
            GameObject g = (GameObject)Instantiate(AssetBundleManager.LoadAsset("Prefabs/Common"));
            g.name = "Common";
        }
    }
    void OnGUI()
    {
        // 「ハルト編起動」ボタンを表示
        GUILayout.BeginArea(new Rect(50f, 50f, 240f, 580f));
        if (GUILayout.Button("ハルト編起動", GUILayout.Width(150.0f), GUILayout.Height(40.0f)))
        {
            chara = 0;
            LoadCharacterData();
        }
        GUILayout.EndArea();
    }

    private void LoadCharacterData()
    {
        this.StartCoroutine(LoadSceneCorutine());
    }
    IEnumerator LoadSceneCorutine()
    {
        // A press while an earlier run is still waiting exits at once, so only one initialization
        // runs at a time. The flag is cleared only after Rate reaches 1.
        if(IsCorutineActive)
        {
            yield break;
        }
        IsCorutineActive = true;

        SaveDataManager.I.LoadInGameData();
        SaveDataManager.I.InitRate = 1f;
        Singleton<InGameInitializer>.Ins.Initialize();

        while (Singleton<InGameInitializer>.Ins.Rate != 1f)
        {
            yield return null;
        }

        IsCorutineActive = false;
    }
}
