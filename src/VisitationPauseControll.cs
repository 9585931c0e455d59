/*
 * Runs the visit-scene pause menu. Pause hides the corner button, pauses the game through
 * PauseManager and opens a dialog whose buttons lead to the back log, the settings or, in gallery
 * play only, leaving the visit. Opening the back log or the settings gives the corner button the
 * matching close action. Closing either one ends in Resume, which unpauses and gives Pause back to
 * the corner button. ExitVisit unpauses, fades to black and leaves the visit once the fade time
 * has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static DialogSystem;


/// <summary>
/// ポーズ画面で利用するボタンオブジェクトのユニットプレハブを参照して置いた時に、
/// イベントリスナーが効かなくなることがあるために「OnTapPauseButton」内の処理は直で記載する
/// </summary>
public class VisitationPauseControll : Singleton<VisitationPauseControll>, INonPause
{
    private const float ExitFadeTime = 0.5f;//退室演出

    [Header("【必須】設定画面のプレハブ(SettingUI_Multi)")]
    public GameObject SettingPrefab;

    private GameObject Ins_SettingPrefab = null;


    public void Pause()
    {
        Singleton<CornerButton>.Ins.setVisible(false);
        PauseManager.Pause();
        CreatePauseMenu();
    }

    /// <summary>
    /// メニューの起動
    /// </summary>
    private void CreatePauseMenu()
    {
        string DialogID = string.Empty;
        DialogSystem.ButtonEvents bt = new ButtonEvents();

        // Gallery play uses a different dialog with a third button for leaving; the other dialog
        // has no such button.
        if (Singleton<VisitTableMan>.Ins.IsPlayGallery)
        {
            DialogID = "dia_1401";
            bt.button0event = () => OpenBackLog();
            bt.button1event = () => OpenSetting();
            bt.button2event = () => ExitVisit();
            bt.buttonCancel = () => Resume();
        }
        else
        {
            DialogID = "dia_1500";
            bt.button0event = () => OpenBackLog();
            bt.button1event = () => OpenSetting();
            bt.buttonCancel = () => Resume();
        }
        Singleton<DialogSystem>.Ins.CreateDialog(DialogID, bt, string.Empty);
    }

    //最初に戻る
    public void Resume()
    {
        PauseManager.Resume();

        // Pause is given back to the corner button as its second action, so the next press pauses
        // again.
        Singleton<CornerButton>.Ins.SetAction(null, Pause);
    }

    public void OpenBackLog()
    {
        Singleton<BackLogManager>.Ins.SetDisp(true,true);

        Singleton<CornerButton>.Ins.SetAction(CloseBackLog, null);
    }
    public void CloseBackLog()
    {
        Singleton<BackLogManager>.Ins.SetDisp(false, false);

        //タップ入力を有効にする
        Resume();
    }

    public void OpenSetting()
    {
        SettingActive(true);

        Singleton<CornerButton>.Ins.SetAction(CloseSetting, null);
    }

    public void CloseSetting()
    {
        //タップ入力を有効にする
        SettingActive(false);

        Resume();
    }

    public void ExitVisit()
    {
        UIMan.IsForceEndGalleryVisit = true;

        Debug.Log("面会終了");

        PauseManager.Resume();

        // Fades to black over ExitFadeTime.
        FadeManager.setBlackOut(ExitFadeTime, true);

        // Exit runs after the same delay as the fade, once the screen is black. Invoke finds the
        // method by its name string, so the string must stay in step with the name of Exit.
        Invoke("Exit", ExitFadeTime);
    }

    void Exit()
    {
        Singleton<VisitController>.Ins.ExitFromMenu();
    }

    /// <summary>
    /// 設定画面を起動
    /// </summary>
    public void SettingActive(bool value)
    {
        if(value == true)
        {
            //生成
            if(Ins_SettingPrefab == null)
            {
                Ins_SettingPrefab = GameObject.Instantiate(SettingPrefab) as GameObject;
            }
            Ins_SettingPrefab.SetActive(value);
        }
        else
        {
            Ins_SettingPrefab.SetActive(value);
        }
    }
}
