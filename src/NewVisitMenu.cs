/*
 * Makes sure the shared "Common" object exists, caps the frame rate at 60, and Start loads two
 * lists of visit IDs from text assets. Change passes the ID picked by SelectCharaNo and SelectIdx
 * to the visit table as a debug visit. It then records this scene in the history and loads build
 * scene 5 behind a blackout fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;
using AB;

public class NewVisitMenu : MonoBehaviour
{
    private List<string>[] VisitIDList;
    private int SelectIdx = 0;
    private int SelectCharaNo = 0;
    private bool isChange = false;
    private Vector2 ScrollViewVector = Vector2.zero;
    public void Awake()
    {
        GameObject common = GameObject.FindGameObjectWithTag("Common");
        if (common == null)
        {
            GameObject g = (GameObject)Instantiate(AssetBundleManager.LoadAsset("Prefabs/Common"));
            g.name = "Common";
        }

        Application.targetFrameRate = 60;
    }
    void Start()
    {
        VisitIDList = new List<string>[2];
        for (int i = 0; i < 2; ++i)
        {
            VisitIDList[i] = new List<string>();
            // The suffix i + 1 reads VisitList_menkai1 into slot 0 and VisitList_menkai2 into slot
            // 1, and every line, blank ones included, becomes one entry.
            var stream = TextAssetUtility.OpenStream("Data/99Test/VisitList_menkai" + (i + 1));
            using (var sr = new StreamReader(stream))
            {
                while (!sr.EndOfStream)
                {
                    var str = sr.ReadLine();
                    VisitIDList[i].Add(str);
                }
            }
        }
    }

    IEnumerator Change()
    {
        Singleton<VisitTableMan>.Ins.SetVisitDebug(VisitIDList[SelectCharaNo][SelectIdx]);
        yield return null;

		Singleton<MainSystem>.Ins.AddSceneHistory ("NewVisitMenu");
        
        AsyncOperation async = SceneManager.LoadSceneAsync(5);
        async.allowSceneActivation = false;
        // With activation held back, Unity stops reported progress at 0.9 once loading is done.
        // This loop waits for that point, then for the fade, before the scene is allowed to
        // switch.
        while (async.progress < 0.9f)
        {
            yield return null;
        }
        FadeManager.setBlackOut(0.5f, true);
        while (FadeManager.IsFade)
        {
            yield return null;
        }
        async.allowSceneActivation = true;
    }
}
