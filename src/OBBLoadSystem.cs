/*
 * Runs the start-up flow as a state machine: a logo fade, an external-storage permission check
 * with request and retry dialogs, then a check of the OBB data. When the data is missing it asks
 * for confirmation, fetches it with a loading dialog, and shows a retryable error dialog on
 * failure. Every path ends in Uninit, which loads the next scene. Alongside this, a coroutine
 * downloads a small JSON message whose IsFlag is passed to UIMan when this object is destroyed.
 */
#define DEFINE_RELEASE

using Debug = System.Diagnostics.Debug;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// OBB読み込みシステム
/// </summary>
public class OBBLoadSystem : UIMonoBehaviour
{
    /// <summary>
    /// ステートマシン
    /// </summary>
    [System.Serializable]
    private class StateMachine : StateMachine<State> { }

    /// <summary>
    /// ステート
    /// </summary>
    private enum State
    {
        /// <summary>
        /// FENNEFEN is the entry state set in Start. It fades the logo in and out and then hands
        /// over to CheckPermission.
        /// </summary>
        FENNEFEN,
        /// <summary>
        /// Each transition below happens from an update or enter action, so most states last at
        /// least one frame before moving on.
        /// </summary>
        CheckPermission,
        DialogPermission,
        Permission,
        ReclaimPermission,
        CheckOBB,
        Dialog,
        Load,
        Error,
        Uninit,
    }

    /// <summary>
    /// Gives the logo's alpha over the fade, sampled with the timer's clamped rate.
    /// </summary>
    [SerializeField]
    private AnimationCurve _animCurve = new AnimationCurve();

    /// <summary>
    /// 最新の日頭メッセージ用データ		
    /// </summary>
    [System.Serializable]
    private class Data
    {
        /// <summary>
        /// These field names must match the JSON keys, because JsonUtility maps them by name.
        /// </summary>
        public int Ver;
        public string Text;
        public bool IsFlag;
    }

    /// <summary>
    /// aoiフラグ用のデータ
    /// </summary>
    private Data _Data = new Data();

    /// <summary>
    /// チェックダイアログ
    /// </summary>
    private Dialog_1_3 _checkDialog = new Dialog_1_3();

    /// <summary>
    /// エラーダイアログ
    /// </summary>
    private Dialog_1_3 _errorDialog = new Dialog_1_3();

    /// <summary>
    /// ローディングダイアログ
    /// </summary>
    private Dialog_Loading _loadingDialog = new Dialog_Loading();

    /// <summary>
    /// ステートマシン
    /// </summary>
    private StateMachine _stateMachine = new StateMachine();

    /// <summary>
    /// Every state is registered here in Awake, which runs before Start, so the FENNEFEN state that
    /// Start selects already exists.
    /// </summary>
    private void Awake()
    {
        // All states are registered before Start calls SetState, so the first transition finds its
        // state.
        SetupStateFENNEFEN();
        SetupStateCheckPermission();
        SetupStateDialogPermission();
        SetupStatePermission();
        SetupStateReclaimPermission();
        SetupStateCheckOBB();
        SetupStateDialog();
        SetupStateLoad();
        SetupStateError();
        SetupStateUninit();

        _stateMachine.SetStateMachineName(this);
        // The message download runs alongside the state machine and does not block any transition.
        StartCoroutine(LoadEpisode2Symbol());
    }

    private void Start()
    {
        _stateMachine.SetState(State.FENNEFEN);
    }

    private void Update()
    {
        _stateMachine.UpdateState();
    }

    private void OnDestroy()
    {
        // If the download has not finished or did not match, this passes the default false from
        // the new Data instance.
        UIMan.IsAoiFlag = _Data.IsFlag;
        StopCoroutine(LoadEpisode2Symbol());
    }

    private IEnumerator LoadEpisode2Symbol()
    {
        // The using block disposes the request once the response has been read.
        using (WWW www = new WWW(UIDef.StylishMotokuru))
        {
            www.threadPriority = ThreadPriority.Low;
            // Yielding the request suspends the coroutine until the download completes.
            yield return www;

            string text = www.text;
            // Parsing happens only when all three key names appear in the text; otherwise _Data
            // keeps its defaults. Only IsFlag and Text are copied.
            if (true == text.Contains("Ver") && true == text.Contains("Text") && true == text.Contains("IsFlag"))
            {
                var data = JsonUtility.FromJson<Data>(text);
                _Data.IsFlag = data.IsFlag;
                _Data.Text = data.Text;
            }
        }
    }

    /// <summary>
    /// ステートマシンセットアップ
    /// FENNEFEN
    /// </summary>
    private void SetupStateFENNEFEN()
    {
        // The logo and timer are captured once at setup, so the fade runs only the first time this
        // state is entered.
        var fennefenLogo = this.GetDeepChildComponent<SpriteRenderer>("title_fennefen_0");

        var timer = new GameTimer(4f);

        System.Action enterAction = () =>
        {
        };
        System.Action updateAction = () =>
        {
            var col = Color.white;
            // Alpha comes from the curve at the elapsed fraction; for example, halfway through,
            // the curve's value at 0.5 becomes the logo's alpha.
            col.a = _animCurve.Evaluate(timer.ClampTimeRate);
            fennefenLogo.color = col;

            // The time-up check comes before the timer update, so the switch happens on the frame
            // after the timer first reports time up.
            if (true == timer.IsTimeUp())
            {
                this._stateMachine.SetState(State.CheckPermission);
            }

            timer.Update();
        };
        System.Action leaveAction = () =>
        {
        };
        _stateMachine.Add(State.FENNEFEN, enterAction, updateAction, leaveAction);
    }

    /// <summary>
    /// ステートマシンセットアップ
    /// CheckPermission
    /// </summary>
    private void SetupStateCheckPermission()
    {
        System.Action enterAction = () =>
        {
        };
        System.Action updateAction = () =>
        {
            var isMarshmallow = NativePlugin.AndroidPermissionBridge.IsMarshmallow();
            var writeExternalStorage = NativePlugin.AndroidPermissionBridge.Permission.WRITE_EXTERNAL_STORAGE;
            var hasPermission = NativePlugin.AndroidPermissionBridge.HasPermission(writeExternalStorage);

            // The permission dialog is shown only when IsMarshmallow is true and write access is
            // missing; every other case goes straight to the OBB check.
            if (true == isMarshmallow && false == hasPermission)
            {
                // 取ってない
                _stateMachine.SetState(State.DialogPermission);
            }
            else
            {
                // 取ってる
                _stateMachine.SetState(State.CheckOBB);
            }
        };
        System.Action leaveAction = () =>
        {
        };
        _stateMachine.Add(State.CheckPermission, enterAction, updateAction, leaveAction);
    }

    /// <summary>
    /// ステートマシンセットアップ
    /// DialogPermission
    /// </summary>
    private void SetupStateDialogPermission()
    {
        // This enter action takes the previous state, so the dialog can tell a first request from
        // a retry.
        System.Action<State> enterAction = (pre) =>
        {
            System.Action action = () =>
            {
                this._stateMachine.SetState(State.Permission);
            };
            Dialog_1_3.Type type = Dialog_1_3.Type.Permission;
            // Coming back from ReclaimPermission shows the Reclaim text; every other entry shows
            // the Permission text.
            if (pre == State.ReclaimPermission)
            {
                type = Dialog_1_3.Type.Reclaim;
            }

            // _checkDialog is shared with the Dialog state, and Init rebinds its OK button, so
            // only this state's action runs.
            this._checkDialog.Init(this.gameObject, action, type);
            this._checkDialog.Open();
        };
        System.Action updateAction = () =>
        {
        };
        System.Action leaveAction = () =>
        {
        };
        _stateMachine.Add(State.DialogPermission, enterAction, updateAction, leaveAction);
    }

    /// <summary>
    /// ステートマシンセットアップ
    /// Permission
    /// </summary>
    private void SetupStatePermission()
    {
        System.Action enterAction = () =>
        {
            var writeExternalStorage = NativePlugin.AndroidPermissionBridge.Permission.WRITE_EXTERNAL_STORAGE;
            var onSucceed = new System.Action(() =>
            {
                this._stateMachine.SetState(State.CheckOBB);
            });
            var onFailed = new System.Action(() =>
            {
                this._stateMachine.SetState(State.ReclaimPermission);
            });

            // The native callbacks decide the next state: a grant goes to CheckOBB and a refusal
            // goes to ReclaimPermission.
            NativePlugin.AndroidPermissionBridge.RequestPermission(writeExternalStorage, onSucceed, onFailed);
        };
        System.Action updateAction = () =>
        {
        };
        System.Action leaveAction = () =>
        {
        };
        _stateMachine.Add(State.Permission, enterAction, updateAction, leaveAction);
    }

    /// <summary>
    /// ステートマシンセットアップ
    /// ReclaimPermission
    /// </summary>
    private void SetupStateReclaimPermission()
    {
        System.Action<State> enterAction = (pre) =>
        {
        };
        System.Action updateAction = () =>
        {
            var writeExternalStorage = NativePlugin.AndroidPermissionBridge.Permission.WRITE_EXTERNAL_STORAGE;
            var hasPermission = NativePlugin.AndroidPermissionBridge.HasPermission(writeExternalStorage);
            // A refusal loops back through DialogPermission, and then Permission again, until
            // access is granted, for example: deny, ReclaimPermission, Reclaim dialog, OK, request
            // again.
            if (false == hasPermission)
            {
                // ステートを元に戻す
                _stateMachine.SetState(State.DialogPermission);
            }
            else
            {
                _stateMachine.SetState(State.CheckOBB);
            }
        };
        System.Action leaveAction = () =>
        {
        };
        _stateMachine.Add(State.ReclaimPermission, enterAction, updateAction, leaveAction);
    }

    /// <summary>
    /// ステートマシンセットアップ
    /// CheckOBB
    /// </summary>
    private void SetupStateCheckOBB()
    {
        System.Action enterAction = () =>
        {
        };
        System.Action updateAction = () =>
        {
            // A missing OBB leads to the download confirmation, while one that is already present
            // skips straight to loading the scene.
            if (false == AndroidOBBManage.OBBLoader.IsDone)
            {
                this._stateMachine.SetState(State.Dialog);
            }
            else
            {
                this._stateMachine.SetState(State.Uninit);
            }
        };
        System.Action leaveAction = () =>
        {
        };
        _stateMachine.Add(State.CheckOBB, enterAction, updateAction, leaveAction);
    }

    /// <summary>
    /// ステートマシンセットアップ
    /// Dialog
    /// </summary>
    private void SetupStateDialog()
    {
        System.Action enterAction = () =>
        {
            System.Action action = () =>
            {
                this._stateMachine.SetState(State.Load);
            };
            // The OK action moves to Load, and leaving this state closes the dialog.
            this._checkDialog.Init(this.gameObject, action, Dialog_1_3.Type.Confirmation);
            this._checkDialog.Open();
        };
        System.Action updateAction = () =>
        {
        };
        System.Action leaveAction = () =>
        {
            this._checkDialog.Close();
        };
        _stateMachine.Add(State.Dialog, enterAction, updateAction, leaveAction);
    }

    /// <summary>
    /// ステートマシンセットアップ
    /// Load
    /// </summary>
    private void SetupStateLoad()
    {
        System.Action enterAction = () =>
        {
            // OBBファイルのダウンロード開始
            var onSucceed = new System.Action(() =>
            {
                this._stateMachine.SetState(State.Uninit);
            });
            var onError = new System.Action(() =>
            {
                this._stateMachine.SetState(State.Error);
            });
            // The fetch is started before the loading dialog opens; success leads to Uninit and an
            // error leads to Error.
            AndroidOBBManage.OBBLoader.Fetch(onSucceed, onError);

            this._loadingDialog.Init(this.gameObject);
            this._loadingDialog.Open();
        };
        System.Action updateAction = () =>
        {
            // Polling IsDone gives a second route to Uninit alongside the success callback.
            if (true == AndroidOBBManage.OBBLoader.IsDone)
            {
                this._stateMachine.SetState(State.Uninit);
            }
        };
        System.Action leaveAction = () =>
        {
            // The loading dialog closes on every exit, whether to Uninit or to Error.
            this._loadingDialog.Close();
        };
        _stateMachine.Add(State.Load, enterAction, updateAction, leaveAction);
    }

    /// <summary>
    /// ステートマシンセットアップ
    /// Error
    /// </summary>
    private void SetupStateError()
    {
        System.Action enterAction = () =>
        {
            System.Action action = () =>
            {
                // OK retries by re-entering Load, which calls Fetch again and reopens the loading
                // dialog.
                this._stateMachine.SetState(State.Load);
            };
            this._errorDialog.Init(this.gameObject, action, Dialog_1_3.Type.Error);
            this._errorDialog.Open();
        };
        System.Action updateAction = () =>
        {
        };
        System.Action leaveAction = () =>
        {
            this._errorDialog.Close();
        };
        _stateMachine.Add(State.Error, enterAction, updateAction, leaveAction);
    }

    /// <summary>
    /// ステートマシンセットアップ
    /// Uninit
    /// </summary>
    private void SetupStateUninit()
    {
        System.Action enterAction = () =>
        {
            // Loads the scene at build index 1, replacing the current scene and this object with
            // it.
            SceneManager.LoadScene(1);
        };
        System.Action updateAction = () =>
        {
        };
        System.Action leaveAction = () =>
        {
        };
        _stateMachine.Add(State.Uninit, enterAction, updateAction, leaveAction);
    }
}
