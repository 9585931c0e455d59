/*
 * Manages the first scene. After a half-second black wait it shows the user policy screen, unless
 * save data says the policy was already accepted, and then changes to the Title scene. States are
 * registered with enter, update and exit (upper) actions on a StateMachine, so SetupState must run
 * before the first SetState. The acceptance flag is loaded from SystemData and saved back when the
 * footer button is clicked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ロゴマネージャー.
/// ゲーム起動時最初に呼ばれるシーン用のマネージャー
/// ロゴ表示と利用規定の表示を管理します。
/// </summary>
public class LogoManager : InitSingleton<LogoManager>
{
    /// <summary> ステートEnum </summary>
    enum State
    {
		Init,
        BlackWait,
        UserPolicy,
    }

    [Serializable]
    private class StateMachine : StateMachine<State>
    {
    }

    private StateMachine _StateMachine = new StateMachine();

    /// <summary>
    /// The wait is reset to 0.5 each time BlackWait is entered.
    /// </summary>
    private GameTimer _Timer = new GameTimer(0.5f, false);
    private bool _IsEndUserPolicy;


    /// /////////////////////////////////////////
    // unity function
    /// /////////////////////////////////////////

    protected override void Start()
    {
        SetupState();
		_StateMachine.SetState(State.BlackWait, IsForceInit:true);
        // Loading after SetState is enough, because _IsEndUserPolicy is first read in BlackWait's
        // update once the timer runs out.
        LoadPolicy();
    }

    /// <summary>
    /// update
    /// </summary>
    private void Update()
    {
        _StateMachine.UpdateState();
    }

    /// /////////////////////////////////////////
    ///  セーブデータ
    /// /////////////////////////////////////////
    
    private void LoadPolicy()
    {
        // When the save manager is missing, an error is logged and _IsEndUserPolicy stays false,
        // so the policy screen is shown.
        if (SaveDataManager.Ins == null)
        {
            Debug.LogError("LogoManager.cs:SaveDataManager not found!!");
            return;
        }

        Save.SystemData saveData = SaveDataManager.I.GetSaveData<Save.SystemData>();
        _IsEndUserPolicy = saveData.IsEndUserPolicy;
    }

    private void SavePolicy()
    {
        if (SaveDataManager.Ins == null)
        {
            Debug.LogError("LogoManager.cs:SaveDataManager not found!!");
            return;
        }

        Save.SystemData saveData = SaveDataManager.I.GetSaveData<Save.SystemData>();
        saveData.IsEndUserPolicy = _IsEndUserPolicy;
        SaveDataManager.I.SetSaveData(saveData);
        SaveDataManager.I.Save<Save.SystemData>();
    }


    /// /////////////////////////////////////////
    ///  スッテート管理系
    /// /////////////////////////////////////////

    private void SetupState()
    {
        _StateMachine.SetStateMachineName(this);
        SetupStateInit();
        SetupStateBlackWait();
        SetupStateUserPolicy();
    }

    private void SetupStateInit()
    {
        State state = State.Init;

        Action enter = () =>
            {
            };

        Action update = () =>
            {
            };

        Action upper = () =>
            {
            };

        // Init has empty actions and serves as an idle end state; switching to it stops the other
        // states' updates from requesting the scene change again on later frames.
        _StateMachine.Add(state, enter, update, upper);
    }

    /// <summary>
    /// 黒背景ロゴ表示開始、終了ステート
    /// </summary>
    private void SetupStateBlackWait()
    {
        State state = State.BlackWait;

        Action enter = () =>
            {
                // 一定時間待つ
                _Timer.ResetTime(0.5f);
            };

        Action update = () =>
            {
                _Timer.Update(1.0f);
                if (_Timer.IsTimeUp())
                {
                    if (_IsEndUserPolicy == false)
                    {
                        // Entering UserPolicy runs its enter action, which shows the policy
                        // canvas.
                        _StateMachine.SetState(State.UserPolicy, IsForceInit:true);
                    }
                    else
                    {
                        SceneMan.Change(SceneMan.Scene.Title, isAnimation: false, inGameStartState: SysDef.InGameStartState.NONE);
                        _StateMachine.SetState(State.Init, IsForceInit:true);
                    }
                }
            };

        Action upper = () =>
            {
            };

        _StateMachine.Add(state, enter, update, upper);
    }

    private void SetupStateUserPolicy()
    {
        // 利用規定処理
        Transform canvas = this.transform.FindChild("Canvas/UserPolicy");
        UnityEngine.UI.Button button = canvas.gameObject.GetDeepChildComponent<UnityEngine.UI.Button>("Footer/Button");
        // Old listeners are removed first so the click handler is never attached twice. A click
        // only sets the flag and saves; UserPolicy's update sees the flag on its next run and
        // leaves the scene.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            // 利用規定を表示してもらった証明
              _IsEndUserPolicy = true;
            SavePolicy();
        });

        {
            Func<List<string>, string> func = (List<string> values) =>
            {
                // Only the first value of each data row is kept, and only the first resulting
                // entry is shown.
                return values[0];   // 実質中身は１つ
            };

            List<string> fileData = this.CreateDataListFromDat("Data/40Policy/Policy_UserPolicy", func);

            // 利用規定
            UnityEngine.UI.Text text = canvas.gameObject.GetDeepChildComponent<UnityEngine.UI.Text>("TextContent/Text");
            UnityEngine.UI.Scrollbar scrollBar = canvas.gameObject.GetDeepChildComponent<UnityEngine.UI.Scrollbar>("TextContent/Scrollbar");
            text.text = TextReplace.ReplaceStr("/n" + fileData[0] + "/n");
            scrollBar.value = 1.0f;
            scrollBar.value = 0.99999f;
        }

        // The canvas stays hidden until UserPolicy's enter shows it, and upper hides it again when
        // that state is left.
        canvas.gameObject.SetActive(false);

        // ステート管理
        State state = State.UserPolicy;

        Action enter = () =>
        {
            canvas.gameObject.SetActive(true);
        };

        Action update = () =>
        {
            if (_IsEndUserPolicy == true)
            {
                SceneMan.Change(SceneMan.Scene.Title, isAnimation: false, inGameStartState: SysDef.InGameStartState.NONE);
                _StateMachine.SetState(State.Init, IsForceInit: true);
            }
        };

        Action upper = () =>
        {
            canvas.gameObject.SetActive(false);
        };

        _StateMachine.Add(state, enter, update, upper);
    }
}
