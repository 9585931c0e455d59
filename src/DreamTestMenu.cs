/*
 * Shows two buttons that each set a character index and start a coroutine. The coroutine loads
 * save data, waits for the initializer to finish, marks every dream stage Cleared and loads the
 * "Dream" scene.
 */
using UnityEngine;
using System.Collections;

public class DreamTestMenu : MonoBehaviour {
    int _chara;  // ハルト用かアオイ用か

    void OnGUI()
    {
        // ハルト
        System.Action pressEvent3 = () =>
        {
            _chara = 0;
            StartCoroutine(Corutine());
        };
        GUIPalm.Button("ハルト", 500, 40, 20, pressEvent3);

        System.Action pressEvent4 = () =>
        {
            _chara = 1;
            StartCoroutine(Corutine());
        };
        GUIPalm.Button("アオイ", 500, 40, 20, pressEvent4);
    }

    IEnumerator Corutine()
    {
        SaveDataManager.I.LoadInGameData();
        SaveDataManager.I.InitRate = 1f;
        Singleton<InGameInitializer>.Ins.Initialize();

        // Polls once per frame, and the loop ends only when Rate equals exactly 1f.
        while( Singleton<InGameInitializer>.Ins.Rate != 1f)
        {
            yield return null;
        }

        foreach( var table in Singleton<DreamMan>.Ins.TableDataList)
        {
            Singleton<DreamMan>.Ins.ChangeStageState(table.ID, DreamMan.StageState.Cleared);
        }

        UnityEngine.SceneManagement.SceneManager.LoadScene("Dream");
    }
}
