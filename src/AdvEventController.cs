/*
 * Runs one loaded adventure event script row by row, as a MonoBehaviour driven by a small state
 * machine that moves Init → Start → Execution → Result → Finish → None. On entering Execution,
 * each row applies its command, sound, background, NPC and window settings, and installs a
 * `_CheckCommand` completion predicate and an optional `_ExecFinished` callback. Every frame the
 * predicate is polled; once it passes, the progress index is incremented, the callback may
 * overwrite it to jump for branches, loops and junctions, and the state is re-entered to run the
 * next row. Result gathers topic and item rewards from whichever table started the event and shows
 * them one dialog at a time. Finish fades out and picks the scene and OS state to return to. The
 * two delegates are shared, per-row state: each row's setup replaces them, so they must be cleared
 * before a row's command assigns new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 散策イベント進行用
/// </summary>
public partial class AdvEventController : MonoBehaviour
{
    #region 列挙
    /// <summary>
    /// States are normally visited in declaration order. Execution is re-entered once per row. None
    /// has empty handlers, so the controller idles there after a scene change has been requested.
    /// </summary>
    private enum State
    {
        Init,       //初期化
        Start,      //開始
        Execution,  //実行
        Result,     //結果発表
        Finish,     //終了
        None,       //使用しない
    }
    #endregion

    #region 定数

    /// <summary>
    /// Number of white out/in pairs that `SetFadeFlash` queues after its first white-in: 1 + 2 × 5
    /// = 11 fade calls in total.
    /// </summary>
    private const int FlashNum = 5;
    /// <summary>
    /// Seconds given to every fade call in the flash. It is also the base of the flash's fixed
    /// wait, 0.5 × 5 = 2.5 s.
    /// </summary>
    private const float FlashTime = 0.5f;
    /// <summary>
    /// Seconds used in two places: the idle wait in Result when there are no rewards, and the black
    /// fade-out in Finish.
    /// </summary>
    private const float ScenarioEndTime = 1.0f;

    #endregion

    #region クラス

    /// <summary>
    /// A closed, non-generic subclass of `StateMachine&lt;State&gt;`, so the field can carry the
    /// serializable attribute.
    /// </summary>
    [System.Serializable]
    private class StateMachine : StateMachine<State> { }

    #endregion

    #region 変数
    /// <summary>
    /// Looked up in `Start` under the parent's "UI/TextAreaPanel". Every row that hides or shows
    /// the text window goes through it, and the state machine is only built after this lookup.
    /// </summary>
    private UIAdventureTextArea _TextArea;

    //イベント制御用
    private int _ProgressIndex;
    /// <summary>
    /// Row currently executing, set in `ExecuteLine`. The `SetLoopEnd` and `SetJunction` closures
    /// read it when `_ExecFinished` runs, which happens before the next row replaces it.
    /// </summary>
    private AdventureEventMan.AdventureEventData _CurrentData;
    /// <summary>
    /// Shared countdown used by Wait, FadeFlash, FadeBGCross and the Result idle wait. Only one of
    /// them is active at a time, because each row replaces `_CheckCommand`.
    /// </summary>
    private float _WaitTimer;
    /// <summary>
    /// Set by the completion callback of the BGM requested in `SetBGM`. It is cleared per row in
    /// `InitMember`, so a BGM command row waits for the BGM of its own row.
    /// </summary>
    private bool _IsBGMEnd;
    /// <summary>
    /// Same per-row cycle as `_IsBGMEnd`, driven by the SE requested in `SetSE`.
    /// </summary>
    private bool _IsSEEnd;
    /// <summary>
    /// Raised when a row's `SpecialOrder` asks for name input. `ExecuteEndCheck` consumes it once
    /// the row's own predicate has passed, opening the name dialog instead of advancing.
    /// </summary>
    private bool _IsNameInputRequest;
    /// <summary>
    /// Set in `InitFinish` for one specific scenario ID. It sends `ExecFinish` down the first-boot
    /// path.
    /// </summary>
    private bool _IsRequestSABOTAnimation;
    /// <summary>
    /// True while a branch loop's options are still being visited. Coming back to the BranchLoop
    /// row then reuses the option list and flags instead of rebuilding them. It is cleared in
    /// `ExecuteStart` and when the loop completes.
    /// </summary>
    private bool _IsIntoBranchLoop;

    /// <summary>
    /// Replaced by a new instance in `SetupStates`.
    /// </summary>
    private StateMachine _StateMachine = new StateMachine();

    //デリゲート
    public delegate bool CheckCommand();
    /// <summary>
    /// Per-row completion predicate polled every frame by `ExecuteEndCheck`. A null value counts as
    /// complete, so such a row advances on the next update.
    /// </summary>
    public event CheckCommand _CheckCommand;
    public delegate void PhaseFunction();
    /// <summary>
    /// Runs once after `_ProgressIndex` has already been incremented. Assigning `_ProgressIndex`
    /// inside it therefore replaces the normal next row.
    /// </summary>
    public event PhaseFunction _ExecFinished;

    //分岐コマンド作成用
    private List<AdventureEventMan.AdventureEventData> _BranchList = new List<AdventureEventMan.AdventureEventData>();
    /// <summary>
    /// Keyed by each option's `BranchTargetID`; a value turns true once that option has been
    /// chosen. Filled with `Dictionary.Add`, so two options sharing a `BranchTargetID` throw an
    /// ArgumentException.
    /// </summary>
    private Dictionary<string, bool> _BranchLoopFlags = new Dictionary<string, bool>();

    //リザルトコマンド用
    private string _GetTopicIDOnResult = string.Empty;
    /// <summary>
    /// Filled in `GetRewardItem` and drained front-first by `CreateGetDialog`, one item per dialog.
    /// </summary>
    private List<string> _GetItemIDListOnResult = new List<string>();

    #endregion

    #region イベント

    // Use this for initialization
    public void Start()
    {
        // Registers this controller with the `AdventureSystem` singleton.
        Singleton<AdventureSystem>.Ins.AddController(this);

        // The path is resolved relative to the parent object, so the panel must be a sibling
        // hierarchy under "UI".
        _TextArea = transform.parent.FindChild("UI/TextAreaPanel").GetComponent<UIAdventureTextArea>();

        // Builds every state and enters Init. Until this runs, `Update` ticks the
        // field-initialised machine, which has no states added.
        SetupStates();
    }

    // Update is called once per frame
    public void Update()
    {
        // Runs the current state's update handler each frame; most progress happens from here.
        _StateMachine.UpdateState();
    }
    #endregion

    #region 公開関数

    /// <summary>
    /// Jumps straight to Result, skipping any remaining rows. Result's enter handler then runs
    /// `InitResult`.
    /// </summary>
    public void GotoLast()
    {
        _StateMachine.SetState(State.Result, true);
    }

    /// <summary>
    /// これまでにたまったコマンドのチェック関数
    /// </summary>
    /// <returns></returns>
    private bool IsCommandOK()
    {
        // No predicate registered means nothing to wait for.
        if (_CheckCommand == null)
        {
            return true;
        }

        return _CheckCommand();
    }
    #endregion

    #region ステート関連
    // セットアップ
    private void SetupStates()
    {
        // A fresh machine is created here, discarding the one from the field initialiser.
        _StateMachine = new StateMachine();
        _StateMachine.SetStateMachineName(this);

        // All six states are added before `SetState(State.Init)` below, so every later transition
        // finds its handlers.
        SetupStateInit();
        SetupStateStart();
        SetupStateExecution();
        SetupStateResult();
        SetupStateFinish();
        SetupStateNone();

        //ステートを初期化
        _StateMachine.SetState(State.Init, true);
    }

    // 初期化ステート
    private void SetupStateInit()
    {
        var stateType = State.Init;
        System.Action enter = () => { };
        // Init does nothing itself and hands over to Start on its first update.
        System.Action update = () => { _StateMachine.SetState(State.Start, true); };
        System.Action exit = () => { };
        _StateMachine.Add(stateType, enter, update, exit);
    }

    // スタートステート
    private void SetupStateStart()
    {
        var stateType = State.Start;
        System.Action enter = () =>
        {
            //基本的なフレームを初期状態に
            _TextArea.SetDisp(false);
            // Blanks the talker and the text so nothing from a previous event shows before the
            // first Talk row.
            _TextArea.SetTalker(string.Empty, string.Empty);
            _TextArea.SetText(string.Empty);
        };
        System.Action update = () =>
        {
            // `ExecuteStart` fails only on an empty command list. The event then skips Execution
            // and Result and goes straight to Finish, with no rewards.
            if (!ExecuteStart())
            {
                _StateMachine.SetState(State.Finish, true);
                return;
            }
            _StateMachine.SetState(State.Execution, true);
        };
        System.Action exit = () => { };
        _StateMachine.Add(stateType, enter, update, exit);
    }

    private void SetupStateExecution()
    {
        var stateType = State.Execution;
        // The enter handler runs once per row. `ExecuteEndCheck` calls `ReloadState` to re-enter
        // this state, which makes this the entry point for every row.
        System.Action enter = () =>
        {
            //イベント実行
            ExecuteLine();
        };
        // Polled every frame until the row's predicate passes.
        System.Action update = () =>
        {
            //条件をすべて満たしていたら終了の確認
            ExecuteEndCheck();
        };
        System.Action exit = () => { };
        _StateMachine.Add(stateType, enter, update, exit);
    }

    //リザルトステート
    private void SetupStateResult()
    {
        var stateType = State.Result;
        System.Action enter = () =>
        {
            // Collects the rewards and either starts the dialog chain or sets an idle wait.
            InitResult();
        };
        System.Action update = () =>
        {
            // Holds Result until the reward dialogs or the idle timer finish.
            if (!IsCommandOK())
            {
                return;
            }
            _StateMachine.SetState(State.Finish, true);
        };
        System.Action exit = () => { };
        _StateMachine.Add(stateType, enter, update, exit);
    }

    // 終了ステート
    private void SetupStateFinish()
    {
        var stateType = State.Finish;
        System.Action enter = () =>
        {
            InitFinish();
        };
        System.Action update = () =>
        {
            // `ExecFinish` waits on the fade predicate, then moves to None after requesting a
            // scene change.
            ExecFinish();
        };
        System.Action exit = () => { };
        _StateMachine.Add(stateType, enter, update, exit);
    }

    // 無効ステート
    private void SetupStateNone()
    {
        // Terminal state. All three handlers are empty, so nothing more happens after a scene
        // change has been requested.
        var stateType = State.None;
        System.Action enter = () => { };
        System.Action update = () => { };
        System.Action exit = () => { };
        _StateMachine.Add(stateType, enter, update, exit);
    }
    #endregion

    #region 内部関数

    /// <summary>
    /// スタート情報のキューから次のリストを取得
    /// </summary>
    private bool ExecuteStart()
    {
        // Logs the ID that failed to load and reports failure to the Start state.
        if (Deque.isEmpty(Singleton<AdventureEventMan>.Ins.EventCommandList))
        {
            Debug.LogError("読み込み失敗 " + Singleton<AdventureEventMan>.Ins.CurrentLoadID);
            return false;
        }
        // Every run starts at row 0, outside any branch loop.
        _ProgressIndex = 0;

        _IsIntoBranchLoop = false;

        return true;
    }

    /// <summary>
    /// 1行ぶんの実行
    /// </summary>
    private void ExecuteLine()
    {
        // Must run before `ExecuteCommand`. The command setters assign the delegates, and without
        // this reset the previous row's predicate or jump would carry over.
        InitMember();

        // `EventEndChecK` has already confirmed, before this state was re-entered, that the index
        // is below the list count.
        _CurrentData = Singleton<AdventureEventMan>.Ins.EventCommandList[_ProgressIndex];

        // The command is applied first, then the media fields. `SetBGImage` and `SetNPCImage` read
        // `Command` to skip FadeBGCross and Junction rows.
        ExecuteCommand();
        SetBGM();
        SetSE();
        SetVoice();
        SetBGImage();
        SetNPCImage();
        // The background direction is applied on every row, without an empty check.
        Singleton<AdventureSystem>.Ins.SetBGDirection(_CurrentData.BGDirection);
        SetWindow();

        // Only a flag is set here. The dialog opens in `ExecuteEndCheck` after this row's own
        // predicate passes.
        if (_CurrentData.SpecialOrder == "名前入力")
        {
            _IsNameInputRequest = true;
        }

        //進行データを考慮する
        AddStoredInfomation(_CurrentData);
    }

    /// <summary>
    /// 再読み込みに備えて作成したデリゲードやフラグのリセット
    /// </summary>
    private void InitMember()
    {
        // Clearing `_ExecFinished` here is what makes the `+=` in `SetNameInput` safe: it only
        // adds to the callback of the current row.
        _CheckCommand = null;
        _ExecFinished = null;

        _IsBGMEnd = false;
        _IsSEEnd = false;
    }

    /// <summary>
    /// 独自コマンドを使用している場合はこちらを実行
    /// </summary>
    private void ExecuteCommand()
    {
        // Rows whose command has no case here, including None, leave `_CheckCommand` null and
        // advance on the next update.
        switch (_CurrentData.Command)
        {
            case AdventureEventMan.EventCommand.Talk:
                SetTalk();
                break;

            case AdventureEventMan.EventCommand.BranchPoint:
                SetBranchPoint(true);
                break;

            case AdventureEventMan.EventCommand.BranchFixed:
                SetBranchPoint(false);
                break;

            case AdventureEventMan.EventCommand.BranchLoop:
                SetBranchLoop();
                break;

            case AdventureEventMan.EventCommand.BranchLoopEnd:
                SetLoopEnd();
                break;

            case AdventureEventMan.EventCommand.BranchTarget:
                SetBranchTarget();
                break;

            case AdventureEventMan.EventCommand.Junction:
                SetJunction();
                break;

            case AdventureEventMan.EventCommand.FadeInB:
                SetFade(FadeManager.setBlackIn);
                break;

            case AdventureEventMan.EventCommand.FadeInW:
                SetFade(FadeManager.setWhiteIn);
                break;

            case AdventureEventMan.EventCommand.FadeOutB:
                SetFade(FadeManager.setBlackOut);
                break;

            case AdventureEventMan.EventCommand.FadeOutW:
                SetFade(FadeManager.setWhiteOut);
                break;

            case AdventureEventMan.EventCommand.FadeFlash:
                SetFadeFlash();
                break;

            case AdventureEventMan.EventCommand.FadeBGCross:
                SetFadeBGCross();
                break;

            case AdventureEventMan.EventCommand.BGOnly:
                SetBGOnly();
                break;

            case AdventureEventMan.EventCommand.BGM:
                SetBGMEndCheck();
                break;

            case AdventureEventMan.EventCommand.SE:
                SetSEEndCheck();
                break;

            case AdventureEventMan.EventCommand.Wait:
                SetWait();
                break;

            case AdventureEventMan.EventCommand.None:
                Debug.LogWarning("AdvCtrl EventCommant None.");
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// 地の文というか通常のテキスト設定
    /// </summary>
    private void SetTalk()
    {
        // The text window may have been deactivated by a fade, FadeFlash or BGOnly row; Talk is
        // what turns it back on.
        _TextArea.gameObject.SetActive(true);
        _TextArea.SetDisp(true);

        // Placeholders in the name and the text are replaced. The raw `SpeakerName` is still
        // passed alongside to `SetTalker` and the back log.
        string name = TextReplace.ReplaceStr(_CurrentData.SpeakerName);
        string text = TextReplace.ReplaceStr(_CurrentData.Text);

        _TextArea.SetTalker(name, _CurrentData.SpeakerName);
        _TextArea.SetText(text);

        Singleton<BackLogManager>.Ins.AddLog(name, text, _CurrentData.SpeakerName);

        // The row ends when the text window reports a tap.
        _CheckCommand = () => _TextArea.IsWindowTap;
    }

    /// <summary>
    /// ランダム分岐
    /// 選択分岐
    /// </summary>
    private void SetBranchPoint(bool isRandom)
    {
        if (isRandom)
        {
            Debug.Log("ランダム分岐");
        }
        else
        {
            Debug.Log("選択分岐");
        }

        // The list is shared with `SetBranchLoop`, so it is cleared before it is rebuilt.
        _BranchList.Clear();

        MainSystem.PersonaJung accumJung = MainSystem.PersonaJung.None;
        // Collects the run of BranchTarget rows that directly follows this row. The first row with
        // another command stops the scan, so an empty run yields no choices.
        for (int i = _ProgressIndex + 1; i < Singleton<AdventureEventMan>.Ins.EventCommandList.Count; ++i)
        {
            if (Singleton<AdventureEventMan>.Ins.EventCommandList[i].Command
                != AdventureEventMan.EventCommand.BranchTarget)
            {
                break;
            }
            // Only the last non-None `AccumulateJung` among the options is kept. It is added once,
            // with amount 1, when the choices are shown, before anything is picked. For example,
            // options marked A, None, B give B +1.
            if (Singleton<AdventureEventMan>.Ins.EventCommandList[i].AccumulateJung != MainSystem.PersonaJung.None)
            {
                accumJung = Singleton<AdventureEventMan>.Ins.EventCommandList[i].AccumulateJung;
            }
            _BranchList.Add(Singleton<AdventureEventMan>.Ins.EventCommandList[i]);
        }
        if (accumJung != MainSystem.PersonaJung.None)
        {
            Singleton<MainSystem>.Ins.AddAccumJung(accumJung, 1);
        }


        if (isRandom)
        {
            // Only the random branch shuffles; a fixed branch keeps table order.
            _BranchList.Shuffle();
        }

        //作成したリストから選択肢を作成
        List<AdventureSystem.ChoicesPair> ChoicesList = new List<AdventureSystem.ChoicesPair>();
        foreach (var list in _BranchList)
        {
            AdventureSystem.ChoicesPair temp = new AdventureSystem.ChoicesPair();
            // `idx` holds the option row's ID. `LastChoice` is later looked up as a row ID through
            // `GetIndexFromGroupID`.
            temp.idx = list.ID;
            temp.text = TextReplace.ReplaceStr(list.Text);
            temp.enabled = true;

            ChoicesList.Add(temp);
        }

        Singleton<AdventureSystem>.Ins.CreateChoicesUI(string.Empty, ChoicesList.ToArray());

        _CheckCommand = () => Singleton<AdventureSystem>.Ins.IsChoiceComplete;
        // After a choice, the chosen row's flags and accumulations are applied through
        // `AddStoredInfomation`. This can add a Jung point again via `AddJungPoint`. Then it jumps
        // to the row whose ID equals the choice's `BranchTargetID`, overriding the `+1` from
        // `ExecuteEndCheck`.
        _ExecFinished = () =>
        {
            AdventureEventMan.AdventureEventData data
                = Singleton<AdventureEventMan>.Ins.EventCommandList[GetIndexFromGroupID(Singleton<AdventureSystem>.Ins.LastChoice)];

            AddStoredInfomation(data);

            _ProgressIndex = GetIndexFromGroupID(data.BranchTargetID);
            // Cleared so a later branch does not read this choice again.
            Singleton<AdventureSystem>.Ins.LastChoice = string.Empty;
        };

    }

    private void SetBranchLoop()
    {
        // On first arrival the options and their visited flags are built. Each later return to
        // this row reuses them, and already visited options stay recorded.
        if (_IsIntoBranchLoop == false)
        {
            _IsIntoBranchLoop = true;
            _BranchList.Clear();
            _BranchLoopFlags.Clear();
            for (int i = _ProgressIndex + 1; i < Singleton<AdventureEventMan>.Ins.EventCommandList.Count; ++i)
            {
                AdventureEventMan.AdventureEventData data = Singleton<AdventureEventMan>.Ins.EventCommandList[i];
                if (data.Command != AdventureEventMan.EventCommand.BranchTarget)
                {
                    break;
                }
                _BranchList.Add(data);
                _BranchLoopFlags.Add(data.BranchTargetID, false);
            }
        }

        // True only when every flag is true. With no options at all, the dictionary is empty and
        // the loop counts as complete immediately.
        bool complete = true;
        foreach (var list in _BranchLoopFlags)
        {
            complete = complete && list.Value;
        }
        if (complete)
        {
            // Reset so that the next BranchLoop row builds its own list.
            _IsIntoBranchLoop = false;

            _CheckCommand = () => true;
            _ExecFinished = () =>
            {
                // At this point _ProgressIndex was already incremented by ExecuteEndCheck. The
                // scan stops on the first BranchLoopEnd row, and the row after it executes next.
                // The loop has no bound, so a missing end row runs past the list.
                for (int i = _ProgressIndex; true; ++i)
                {
                    if (Singleton<AdventureEventMan>.Ins.EventCommandList[i].Command == AdventureEventMan.EventCommand.BranchLoopEnd)
                    {
                        _ProgressIndex = i + 1;
                        break;
                    }
                }
            };
        }
        else
        {
            //作成したリストから選択肢を作成
            List<AdventureSystem.ChoicesPair> ChoicesList = new List<AdventureSystem.ChoicesPair>();
            foreach (var list in _BranchList)
            {
                AdventureSystem.ChoicesPair temp = new AdventureSystem.ChoicesPair();
                temp.idx = list.ID;
                temp.text = TextReplace.ReplaceStr(list.Text);
                // Visited options are still listed but disabled.
                temp.enabled = !_BranchLoopFlags[list.BranchTargetID];

                ChoicesList.Add(temp);
            }

            Singleton<AdventureSystem>.Ins.CreateChoicesUI(string.Empty, ChoicesList.ToArray());

            _CheckCommand = () => Singleton<AdventureSystem>.Ins.IsChoiceComplete;
            _ExecFinished = () =>
            {
                AdventureEventMan.AdventureEventData data
                    = Singleton<AdventureEventMan>.Ins.EventCommandList[GetIndexFromGroupID(Singleton<AdventureSystem>.Ins.LastChoice)];
                AddStoredInfomation(data);

                // The option is marked visited only if its `BranchTargetID` is a key, then the
                // jump is made as in a plain branch.
                if (_BranchLoopFlags.ContainsKey(data.BranchTargetID))
                {
                    _BranchLoopFlags[data.BranchTargetID] = true;
                }

                _ProgressIndex = GetIndexFromGroupID(data.BranchTargetID);
                Singleton<AdventureSystem>.Ins.LastChoice = string.Empty;
            };
        }
    }

    /// <summary>
    /// Completes at once and jumps to the row whose ID equals this row's `BranchTargetID`. When a
    /// loop finishes, the scan in `SetBranchLoop` lands just past this row, so it is not executed
    /// then.
    /// </summary>
    private void SetLoopEnd()
    {
        _CheckCommand = () => true;
        _ExecFinished = () =>
        {
            _ProgressIndex = GetIndexFromGroupID(_CurrentData.BranchTargetID);
        };
    }

    /// <summary>
    /// 分岐先（選択肢の行）に順に行き着いたときは、そのまま次の行へ
    /// </summary>
    private void SetBranchTarget()
    {
        // Reaching an option row in sequence does nothing beyond its media fields, and the script
        // continues to the next row.
        _CheckCommand = () => true;
    }

    /// <summary>
    /// Always jumps to the row whose ID equals `JunctionID`. `SetNPCImage` skips these rows, so the
    /// NPC stays as it was.
    /// </summary>
    private void SetJunction()
    {
        _CheckCommand = () => true;
        _ExecFinished = () =>
        {
            _ProgressIndex = GetIndexFromGroupID(_CurrentData.JunctionID);
        };
    }

    /// <summary>
    /// Receives one of the `FadeManager` fade setters and calls it with the row's `GeneralTime` and
    /// `false`. The row ends when `FadeManager.IsFade` turns false. The text window is left hidden
    /// until a later row shows it.
    /// </summary>
    private void SetFade(Action<float, bool> fadeFunction)
    {
        _TextArea.gameObject.SetActive(false);

        fadeFunction(_CurrentData.GeneralTime, false);

        _CheckCommand = () => !FadeManager.IsFade;
    }

    private void SetFadeFlash()
    {
        _TextArea.gameObject.SetActive(false);

        // `TaskClear` runs before the flash sequence is queued.
        FadeManager.TaskClear();
        FadeManager.setWhiteIn(FlashTime, false);

        // Queues 5 out/in pairs after the first white-in, each 0.5 s.
        for (int flashCount = 0; flashCount < FlashNum; ++flashCount)
        {
            FadeManager.setWhiteOut(FlashTime, false);
            FadeManager.setWhiteIn(FlashTime, false);
        }

        //最後にタスクチェックしてしまって一つ目を消化しないうちにタスクが終了というのを防ぐため待機時間を追加
        _WaitTimer = FlashTime * 5;

        // Completion rests only on this 2.5 s countdown, not on `FadeManager.IsFade`.
        _CheckCommand = () =>
        {
            _WaitTimer -= Time.deltaTime;
            if (_WaitTimer <= 0.0f)
            {
                return true;
            }
            return false;
        };
    }

    private void SetFadeBGCross()
    {
        _TextArea.gameObject.SetActive(false);

        // `AdventureSystem` performs the crossfade. `SetBGImage` skips this row so the background
        // is not swapped at once, and the row waits `GeneralTime` seconds.
        Singleton<AdventureSystem>.Ins.SetBGCrossFade(_CurrentData.BGID, _CurrentData.GeneralTime);
        _WaitTimer = _CurrentData.GeneralTime;
        _CheckCommand = () =>
        {
            _WaitTimer -= Time.deltaTime;
            if (_WaitTimer <= 0.0f)
            {
                return true;
            }
            return false;
        };
    }

    private void SetBGOnly()
    {
        _TextArea.gameObject.SetActive(false);

        // `GetMouseButtonDown` is true only in the frame of the press, so the first left click
        // after this row starts ends it. `_ExecFinished` then re-shows the text window.
        _CheckCommand = () => Input.GetMouseButtonDown(0);
        _ExecFinished = () =>
        {
            _TextArea.gameObject.SetActive(true);
        };
    }

    private void SetBGMEndCheck()
    {
        // The flag is set only by the callback of the BGM requested on this same row in `SetBGM`.
        _CheckCommand = () => _IsBGMEnd;
    }

    private void SetSEEndCheck()
    {
        _CheckCommand = () => _IsSEEnd;
    }

    private void SetWait()
    {
        // Counts `GeneralTime` down by frame time. For example, 1.5 ends on the first frame where
        // the summed deltaTime reaches 1.5 s. Zero or less ends on the first poll.
        _WaitTimer = _CurrentData.GeneralTime;
        _CheckCommand = () =>
        {
            _WaitTimer -= Time.deltaTime;
            if (_WaitTimer <= 0.0f)
            {
                return true;
            }
            return false;
        };
    }

    private void SetBGM()
    {
        // -1 marks a row with no BGM, and the end flag is then never set.
        if (_CurrentData.SoundBGMID == -1)
        {
            return;
        }
        // The completion callback raises `_IsBGMEnd` for a BGM command row to wait on.
        SoundMan.RequestBGM(_CurrentData.SoundBGMID, () => { _IsBGMEnd = true; });
    }

    private void SetSE()
    {
        if (_CurrentData.SoundSEID == -1)
        {
            return;
        }
        // Same pattern as `SetBGM`: the completion callback raises `_IsSEEnd`.
        SoundMan.RequestSE(_CurrentData.SoundSEID, () => { _IsSEEnd = true; });
    }

    private void SetVoice()
    {
        // Only the first voice ID is checked; when it has a value, the whole array is passed on.
        if (!_CurrentData.SoundVoiceID[0].HasValue())
        {
            return;
        }
        SoundMan.RequestVoice(_CurrentData.SoundVoiceID);
    }

    private void SetNPCImage()
    {
        // Junction rows leave the current NPC in place.
        if (_CurrentData.Command == AdventureEventMan.EventCommand.Junction)
        {
            return;
        }
        Singleton<AdventureSystem>.Ins.SetNPCTexture(_CurrentData.NPCID, _CurrentData.NPCDirection);
    }

    /// <summary>
    /// 背景設定
    /// </summary>
    private void SetBGImage()
    {
        if (!_CurrentData.BGID.HasValue())
        {
            return;
        }

        // FadeBGCross rows set the background through the crossfade in `SetFadeBGCross` instead.
        if (_CurrentData.Command == AdventureEventMan.EventCommand.FadeBGCross)
        {
            return;
        }

        Singleton<AdventureSystem>.Ins.SetBGTexture(_CurrentData.BGID);
    }

    /// <summary>
    /// 背景前常駐画像設定
    /// </summary>
    private void SetWindow()
    {
        if (!_CurrentData.WindowID.HasValue())
        {
            return;
        }

        // Only rows with a `WindowID` change the mini window; other rows leave the previous one.
        Singleton<AdventureSystem>.Ins.Set2DMiniWindow(_CurrentData.WindowID, _CurrentData.WindowDirection);
    }

    /// <summary>
    /// 一行の終了条件確認用
    /// </summary>
    private void ExecuteEndCheck()
    {
        // Does nothing until the row's predicate passes, so this is polled every frame.
        if (!IsCommandOK())
        {
            return;
        }

        // Runs once per row. `SetNameInput` replaces the predicate and returns without advancing.
        // When the dialog closes, the next pass advances normally, and the flag is already
        // cleared.
        if (_IsNameInputRequest)
        {
            _IsNameInputRequest = false;
            SetNameInput();
            return;
        }

        // The index is incremented before `_ExecFinished`, so a jump inside the callback overrides
        // this step.
        ++_ProgressIndex;

        if (_ExecFinished != null)
        {
            _ExecFinished();
        }

        // Ends Execution when the finished row is marked `IsEnd`, or when the (possibly jumped)
        // index is past the last row.
        if (EventEndChecK())
        {
            _StateMachine.SetState(State.Result, true);
            return;
        }
        // Re-enters Execution, whose enter handler runs `ExecuteLine` for the new index.
        _StateMachine.ReloadState(true);
    }

    /// <summary>
    ///  データ終了チェック
    /// </summary>
    private bool EventEndChecK()
    {
        if (_CurrentData.IsEnd)
        {
            return true;
        }

        if (_ProgressIndex >= Singleton<AdventureEventMan>.Ins.EventCommandList.Count)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// 保存情報等を考慮しての処理
    /// </summary>
    private void AddStoredInfomation(AdventureEventMan.AdventureEventData source)
    {
        // Each field of the row is applied on its own. A flag ID turns that player flag on, and
        // each non-None persona category gains 1.
        if (source.PLFlagID.HasValue())
        {
            Debug.Log(source.PLFlagID);
            Singleton<PlayerMan>.Ins.OnPlayerFlag(source.PLFlagID, true);
        }

        if (source.Accumulate3Kan != MainSystem.Persona3Kan.None)
        {
            Debug.Log(Translate.TranslatePersona(source.Accumulate3Kan) + " +1 ");
            Singleton<MainSystem>.Ins.AddAccum3Kan(source.Accumulate3Kan, 1);
        }

        if (source.Accumulate2Kou != MainSystem.Persona2Kou.None)
        {
            Debug.Log(Translate.TranslatePersona(source.Accumulate2Kou) + " +1 ");
            Singleton<MainSystem>.Ins.AddAccum2Kou(source.Accumulate2Kou, 1);
        }

        if (source.AccumulateJung != MainSystem.PersonaJung.None)
        {
            Debug.Log(Translate.TranslatePersona(source.AccumulateJung) + " +1 ");
            // The Jung category goes through `AddJungPoint` rather than an accumulate method with
            // an explicit amount.
            Singleton<MainSystem>.Ins.AddJungPoint(source.AccumulateJung);
        }

        if (source.Accumulate2Type != MainSystem.Persona2Type.None)
        {
            Debug.Log(Translate.TranslatePersona(source.Accumulate2Type) + " +1 ");
            Singleton<MainSystem>.Ins.AddAccum2Type(source.Accumulate2Type, 1);
        }
    }

    /// <summary>
    /// グループIDだけ保管しているので、必要なときに保存データに書き込んでおく
    /// </summary>
    private void AddStoredInfomaiton(string GroupID)
    {
        // Resolves the row by its ID and applies the same stored-information handling.
        AddStoredInfomation(Singleton<AdventureEventMan>.Ins.EventCommandList[GetIndexFromGroupID(GroupID)]);
    }

    /// <summary>
    ///  AdventerureEventMan.Instance.EventCommandListから
    ///  指定されたgroupIDと紐づいたインデックスを取得する
    /// </summary>
    private int GetIndexFromGroupID(string str)
    {
        // Finds the first row whose ID equals the argument, then its position. With duplicate IDs,
        // the earliest row wins.
        IEnumerable<AdventureEventMan.AdventureEventData> query = Singleton<AdventureEventMan>.Ins.EventCommandList.Where(d => d.ID == str);
        int result = Singleton<AdventureEventMan>.Ins.EventCommandList.IndexOf(query.FirstOrDefault());

        return result;
    }

    /// <summary>
    /// 名前入力画面起動用
    /// </summary>
    private void SetNameInput()
    {
        // The text window is hidden while the name dialog is open, and reactivated by the appended
        // callback.
        _TextArea.gameObject.SetActive(false);
        Singleton<AdventureSystem>.Ins.SetNameDialog();

        _CheckCommand = null;
        // The row ends once `AdventureSystem.NameUIObject` becomes null.
        _CheckCommand = () => Singleton<AdventureSystem>.Ins.NameUIObject == null;
        // Appends to, rather than replaces, the row's own callback, so a jump set by that row
        // still runs.
        _ExecFinished += () =>
        {
            _TextArea.gameObject.SetActive(true);
        };
    }

    /// <summary>
    /// リザルトステートの初期化
    /// </summary>
    private void InitResult()
    {
        // Reward state is reset each time Result is entered.
        _TextArea.gameObject.SetActive(false);
        _CheckCommand = null;

        _GetTopicIDOnResult = string.Empty;
        _GetItemIDListOnResult.Clear();

        // Gallery visits and revisits from messages grant nothing. `_CheckCommand` stays null, so
        // Result moves to Finish on its next update.
        if (UIMan.IsGalleryVisit)
        {
            return;
        }

        if (UIMan.IsSpVisitFromMessage)
        {
            return;
        }

        GetRewardItem();

        // With nothing to show, Result waits `ScenarioEndTime` (1 s) before finishing.
        if (isGiftAndItemEmpty())
        {
            _WaitTimer = ScenarioEndTime;
            _CheckCommand = () =>
            {
                _WaitTimer -= Time.deltaTime;
                if (_WaitTimer <= 0.0f)
                {
                    return true;
                }
                return false;
            };
        }
        else
        {
            // Starts the dialog chain; each OK button calls `CreateGetDialog` again.
            CreateGetDialog();
        }
    }

    /// <summary>
    /// 報酬アイテムとギフトを確認する
    /// </summary>
    private void GetRewardItem()
    {
        // シナリオは予定したもの以外を再生し終了したなら対応
        if (Singleton<AdventureEventMan>.Ins.IsLoadingScenario)
        {
            // The scenario table row is looked up by `ScenarioMan`'s `ExecutionID`. `UseItem` is
            // then called with that row's ID.
            ScenarioMan.ScenarioTableData table = Singleton<ScenarioMan>.Ins.GetTableData(Singleton<ScenarioMan>.Ins.ExecutionID, ScenarioMan.SheetName.Num);
            _GetTopicIDOnResult = table.GetTopicID;

            if (table.GetItemID.HasValue())
            {
                _GetItemIDListOnResult.Add(table.GetItemID);
            }
            Singleton<ItemMan>.Ins.UseItem(table.ID);
            return;
        }

        // プレゼントはクリア後に起動しなくなったもの対応
        if (Singleton<AdventureEventMan>.Ins.IsLoadingPresent)
        {
            // Present rewards come from the current `MonitorPresentMan` table row.
            MonitorPresentMan.PresentTableData table = Singleton<MonitorPresentMan>.Ins.GetTableData();
            _GetTopicIDOnResult = table.GetTopicID;

            if (table.GetItemID.HasValue())
            {
                _GetItemIDListOnResult.Add(table.GetItemID);
            }
            return;
        }

        // 面会は他のものと連動しているので個別に対応
        if (Singleton<VisitTableMan>.Ins.NowRequestPreID != string.Empty)
        {
            // A pre-visit event yields no rewards at this point.
            return;
        }

        if (Singleton<VisitTableMan>.Ins.NowRequestAfterID != string.Empty)
        {
            var ItemID = string.Empty;
            // Both the topic field and the local item ID are filled through `ref` parameters.
            Singleton<VisitTableMan>.Ins.GetVisitTopicItem(ref _GetTopicIDOnResult, ref ItemID);

            if (ItemID.HasValue())
            {
                _GetItemIDListOnResult.Add(ItemID);
            }
            return;
        }


        // 完全に散策のやつ
        string tableID = Singleton<AdventureMan>.Ins.RoadAdvTableID;
        // Table IDs beginning with "sub" use the sub table. An ID shorter than 3 characters makes
        // `Substring` throw.
        if (tableID.Substring(0, 3) == "sub")
        {
            var data = Singleton<AdventureMan>.Ins.GetSubTableData();
            _GetTopicIDOnResult = data.GetTopicID;

            // Every non-empty entry of the sub table's item array is queued.
            for (int i = 0; i < data.GetItemID.Length; ++i)
            {
                if (data.GetItemID[i].HasValue())
                {
                    _GetItemIDListOnResult.Add(data.GetItemID[i]);
                }
            }
            // 使用したものは使用済みとしておく
            Singleton<ItemMan>.Ins.UseItem(tableID);
            // サブが終了したときに進めるべきものを進める
            Singleton<AdventureMan>.Ins.CheckNormalEndProc();
            return;
        }

        // The sheet/area enum is parsed from the converted ID, while the row index is looked up
        // with the unconverted ID in that area's map.
        int area = (int)Utility.ParseEnum<AdventureMan.SheetNameArea>(ConvertNewTabelID(tableID));
        int idx = Singleton<AdventureMan>.Ins.TableDataListIdx[area][tableID];
        var dataMain = Singleton<AdventureMan>.Ins.TableDataList[area][idx];

        _GetTopicIDOnResult = dataMain.GetTopicID;

        if (dataMain.GetItemID.HasValue())
        {
            _GetItemIDListOnResult.Add(dataMain.GetItemID);
        }
    }

    /// <summary>
    /// 54の次にきた場合テーブル名算出に影響がでるので低金の削除
    /// １と２の間は残す
    /// </summary>
    private string ConvertNewTabelID(string tableID)
    {
        // Drops the last three characters. An ID shorter than 3 makes `Substring` throw.
        tableID = tableID.Substring(0, tableID.Length - 3);

        // Because `\w` also matches digits and the first group is greedy, this removes the last
        // digit that has at least one word character after it. For example, "ab1cd2ef" becomes
        // "ab1cdef". If no such digit exists, the string is unchanged.
        tableID = Regex.Replace(tableID, @"(\w+)\d(\w+)", @"$1$2");

        return tableID;
    }

    /// <summary>
    /// リザルトステートで取得するアイテムを示すダイアログを作成 
    /// アイテムを個別に処理する都合上１つずつ増加
    /// </summary>
    private void CreateGetDialog()
    {
        // End of the chain: the predicate passes and Result moves to Finish.
        if (isGiftAndItemEmpty())
        {
            _CheckCommand = () => true;
            return;
        }

        // Holds Result while a dialog is open; the OK callback re-enters here for the next reward.
        _CheckCommand = () => false;

        // ギフトが最初
        if (_GetTopicIDOnResult.HasValue())
        {
            Singleton<TopicMan>.Ins.AddStockTopic(_GetTopicIDOnResult);
            var data = Singleton<TopicMan>.Ins.GetTopicData(_GetTopicIDOnResult);

            string name = data.Name;
            _GetTopicIDOnResult = string.Empty;
            string spriteID = ToSpriteName(data.Type);
            SetDialogGift(name, () => CreateGetDialog(), spriteID);
        }
        // のこりのアイテム
        else if (!Deque.isEmpty(_GetItemIDListOnResult))
        {
            // Removes the front item and grants one of it as its dialog is shown, before OK is
            // pressed.
            string itemID = Deque.pop_front(_GetItemIDListOnResult);
            Singleton<ItemMan>.Ins.GetItem(itemID, 1);
            var data = Singleton<ItemMan>.Ins.GetItemData(itemID);
            
            SetDialogItem(data.Name, () => CreateGetDialog(), data.IconID, data.IsKey);
        }
    }

    /// <summary>
    /// ギフトか否か でsetDialogを呼び出す
    /// </summary>
    private void SetDialogGift(string Name, UnityAction okEvent, string gift)
    {
        // Gift dialogs use this dialog ID, with the topic sprite and name.
        const string dialogID = "dia_0001";
        SetDialog(dialogID, Name, okEvent, gift);
    }
    /// <summary>
    /// Topic types without a case map to an empty sprite name.
    /// </summary>
    private string ToSpriteName(TopicMan.Type t)
    {
        switch (t)
        {
            case (TopicMan.Type.Key):
            {
                return "Topic_Key";
            }
            case (TopicMan.Type.Monitor):
            {
                return "Topic_Quest";
            }
            case (TopicMan.Type.Unique):
            {
                return "Topic_Kobetsu";
            }
            case (TopicMan.Type.Generic):
            {
                return "Topic_Hanyou";
            }
            case (TopicMan.Type.Always):
            {
                return "Topic_Jousetsu";
            }
        }

        return string.Empty;
    }

    private void SetDialogItem(string Name, UnityAction okEvent, string item, bool isKey)
    {
        // Item dialogs use their own dialog ID and pass on whether the item is a key item.
        const string dialogID = "dia_0002";
        SetDialog(dialogID, Name, okEvent, item, isKey);
    }


    private void SetDialog(string dialogID, string Name, UnityAction okEvent, string spriteID, bool isKeyItem = false)
    {
        // The get sound is played here, when the dialog is created.
        SoundMan.RequestSE(SoundDefine.SEList.UI_GET);

        // SEを再生しようとしているのでSABOT側で再生しないように
        DialogSystem.ButtonEvents be = new DialogSystem.ButtonEvents(
            // SE等も含んでいるのでSE無しで呼び出しする
            () => okEvent(),
            null,
            null,
            null
        );

        // アイテムの名前と個数を表示して終了
        Singleton<DialogSystem>.Ins.CreateDialog(dialogID, be, spriteID, Name);
        // `GetLatestDialogController` is called right after `CreateDialog`, so these button sounds
        // apply to the dialog just made.
        Singleton<DialogSystem>.Ins.GetLatestDialogController().SetButtonSE(
            SoundDefine.SEList.UI_OK,
            SoundDefine.SEList.UI_OK,
            SoundDefine.SEList.UI_OK,
            SoundDefine.SEList.UI_MENUBEEP);

        Singleton<DialogSystem>.Ins.GetLatestDialogController().SetKey(isKeyItem);
    }

    private bool isGiftAndItemEmpty()
    {
        // True when there is no topic and no queued item.
        return !_GetTopicIDOnResult.HasValue() && Deque.isEmpty(_GetItemIDListOnResult);
    }

    #region 終了ステート

    /// <summary>
    /// 終了ステートの初期化
    /// </summary>
    private void InitFinish()
    {
        // Left null on the early return below, so `ExecFinish` proceeds on the next frame.
        _CheckCommand = null;

        // `CharacterNoNow` is offset by one. For example, 0 gives the ID "so1_0001".
        int characterIdx = 1 + Singleton<MainSystem>.Ins.CharacterNoNow;

        if (Singleton<ScenarioMan>.Ins.LoadScenarioEventID == "so" + characterIdx.ToString() + "_0001")
        {
            _IsRequestSABOTAnimation = true;
            return;
        }

        FadeManager.TaskClear();
        // Every other ending waits for a 1 s black fade-out.
        FadeManager.setBlackOut(ScenarioEndTime, false);

        _CheckCommand = () => !FadeManager.IsFade;
    }

    /// <summary>
    /// 終了ステートの実行
    /// </summary>
    private void ExecFinish()
    {
        if (!IsCommandOK())
        {
            return;
        }

        // The checks run in a fixed order and the first match wins. Each branch ends in None, so
        // `ExecFinish` runs only once.
        if (_IsRequestSABOTAnimation)
        {
            Debug.Log("[Adv]".Yellow() + "SABOT_OS初回起動時の特別処理");
            Singleton<AdventureMan>.Ins.CheckEventEndProc();
            SABOT_OS.RequestStateChange(SABOT_OS.State.MainMenu);
            SceneMan.Change(SceneMan.Scene.MainMenu, true, SysDef.InGameStartState.NONE);
            _StateMachine.SetState(State.None, true);
            return;
        }

        if (UIMan.IsForceEndGalleryVisit)
        {
            Debug.Log("[Adv]".Yellow() + "ギャラリーのリプレイで中断した");
            ReturnMessageReplay();
            SceneMan.Change(SceneMan.Scene.MainMenu, false, SysDef.InGameStartState.NONE);
            _StateMachine.SetState(State.None, true);
            return;
        }

        // Taken when `CheckPreVisitEndProc` returns true. No scene change is requested on this
        // branch.
        if (Singleton<VisitTableMan>.Ins.CheckPreVisitEndProc())
        {
            Debug.Log("[Adv]".Yellow() + "面会前イベントの終了処理");
            _StateMachine.SetState(State.None, true);
            return;
        }

        if (Singleton<ScenarioMan>.Ins.IsEndingScenario())
        {
            Debug.Log("[Adv]".Yellow() + "エンディングの終了処理");

            FinishEndProc();
            // Its return value is not used here.
            Singleton<VisitTableMan>.Ins.CheckAfterVisitEndProc();

            // 終了したEDシナリオを終ループ用のシナリオにして再度読み込み
            Save.Scenario data = SaveDataManager.I.GetSaveData<Save.Scenario>();
            // The save data's `IsEndlessDialog` decides whether the ending returns to the title or
            // to the main menu.
            if (data.IsEndlessDialog)
            {
                SceneMan.Change(SceneMan.Scene.Title, false);
            }
            else
            {
                SceneMan.Change(SceneMan.Scene.MainMenu, false);
            }

            _StateMachine.SetState(State.None, true);
            return;
        }

        if (Singleton<VisitTableMan>.Ins.CheckAfterVisitEndProc())
        {
            Debug.Log("[Adv]".Yellow() + "面会後イベントの終了処理");
            ReturnMessageReplay();
            SceneMan.Change(SceneMan.Scene.MainMenu, false, SysDef.InGameStartState.NONE);
            _StateMachine.SetState(State.None, true);
            return;
        }

        // Default path: end-of-event handling, the OS state chosen from background and time zone,
        // then the main menu.
        FinishEndProc();
        SetMainMenuState();
        SceneMan.Change(SceneMan.Scene.MainMenu, false, SysDef.InGameStartState.NONE);
        _StateMachine.SetState(State.None, true);
        return;
    }

    /// <summary>
    /// メッセージが読み返しで再生した時のステートの復帰
    /// </summary>
    private void ReturnMessageReplay()
    {
        // Only a revisit started from a message returns the OS to the Messenger state.
        if (!UIMan.IsSpVisitFromMessage)
        {
            return;
        }
        SABOT_OS.RequestStateChange(SABOT_OS.State.Messenger);
    }

    /// <summary>
    /// 通常の終了処理時に終了したイベントの
    /// 背景cg等から再開するステートを設定
    /// </summary>
    private void SetMainMenuState()
    {
        // A background ID starting with "bg_00" returns to the main menu. Otherwise an afternoon
        // time zone opens the adventure map, and anything else returns to the main menu.
        if (Singleton<AdventureSystem>.Ins.BgId.StartsWith("bg_00"))
        {
            SABOT_OS.RequestStateChange(SABOT_OS.State.MainMenu);
            return;
        }

        if (Singleton<MainSystem>.Ins.TimeZoneNow == MainSystem.TimeZone.Afternoon)
        {
            SABOT_OS.RequestStateChange(SABOT_OS.State.AdvMap);
            return;
        }

        SABOT_OS.RequestStateChange(SABOT_OS.State.MainMenu);
    }

    /// <summary>
    /// イベント終了時の通常処理
    /// </summary>
    private void FinishEndProc()
    {
        // Only one handler runs. Scenario events, and after-visit events that are endings, go to
        // `AdventureMan`. Present events go to `MonitorPresentMan`. Everything else advances the
        // time zone.
        if (IsCallCheckEventProc())
        {
            Debug.Log("[Adv]".Yellow() + "シナリオイベント終了時処理");
            Singleton<AdventureMan>.Ins.CheckEventEndProc();
            return;
        }

        if (Singleton<AdventureEventMan>.Ins.CurrentLoadEventType == AdventureEventMan.EventType.Present)
        {
            Debug.Log("[Adv]".Yellow() + "プレゼントイベント終了時処理");
            Singleton<MonitorPresentMan>.Ins.CheckEventEndProc();
            return;
        }

        Debug.Log("[Adv]".Yellow() + "通常散策イベント終了時、時間を経過");
        Singleton<MainSystem>.Ins.ProgressTimeZone(true);
    }

    private bool IsCallCheckEventProc()
    {
        // Scenario events always count. After-visit events count only while `IsEndingScenario` is
        // true.
        if (Singleton<AdventureEventMan>.Ins.CurrentLoadEventType == AdventureEventMan.EventType.Scenario)
        {
            return true;
        }

        if (Singleton<AdventureEventMan>.Ins.CurrentLoadEventType == AdventureEventMan.EventType.AfterVisit
            && Singleton<ScenarioMan>.Ins.IsEndingScenario())
        {
            return true;
        }
        return false;
    }
    #endregion
    #endregion
}
