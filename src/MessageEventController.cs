/*
 * Plays one topic's scripted chat. It walks the rows of TopicTextMan.Ins.TextCommandList through a
 * state machine, queues sent and incoming lines in MsgTask, and releases them to the timeline on
 * timers. Branch rows are resolved against player flags, persona stats, episode numbers and send
 * counts. Run or Resume leave Wait for ExecData, where ExecNext sets the _EndCheck and _Func
 * handlers for a row and UpdateExecData polls them each frame before advancing ProgressIndex.
 * Result shows an end line and Finish saves the log and intimacy; if the topic carries a still or
 * visit reward, Finish moves into the Reward_ states instead. After the app resumes from pause,
 * real elapsed time can be spent to fast-forward pending incoming waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// メッセージ制御、演出含む
/// </summary>
public class MessageEventController : MonoBehaviour
{
    /// <summary>
    /// Closes the shared generic state machine over State as a nested serializable type; the single
    /// instance below is where every SetupState* method registers its begin, update and end
    /// actions.
    /// </summary>
    [Serializable]
    class StateMachine : global::StateMachine<State> { }
    StateMachine _StateMachine = new StateMachine();
    /// <summary>
    /// Polled every frame while a row runs in ExecData; a true result ends the row, and a null
    /// handler ends it on the next update.
    /// </summary>
    delegate bool EndCheck();
    /// <summary>
    /// Runs once after a row's EndCheck passes and after ProgressIndex has been incremented, so a
    /// handler that assigns ProgressIndex replaces the default step to the next row.
    /// </summary>
    delegate void MainFunc();
    /// <summary>
    /// After each release, ExecMessageTask resets its countdown to this, so queued messages (for
    /// example a text and its photo) appear 0.25 s apart.
    /// </summary>
    const float DisplayDelaySec = 0.25f;
    /// <summary>
    /// The three intimacy values, FirstIncomingTime and RecvTimeByLine are overwritten by
    /// SetPrameter from ScenarioParamMan in Awake and at each Run or Resume, so inspector values do
    /// not survive to play.
    /// </summary>
    [Header("話題完了時の親密度加算値(キー、個別)")]
    [SerializeField]
    float AddValueIntimatesOnUnique;
    [SerializeField, Header("話題完了時の親密度加算値(汎用)")]
    float AddValueIntimatesOnGeneric;
    [Header("話題完了時の親密度加算値(常設)")]
    [SerializeField]
    float AddValueIntimatesOnAlways;
    /// <summary>
    /// Wait in seconds before the partner's first incoming line of a run, used until IsHeNoticed
    /// becomes true.
    /// </summary>
    [SerializeField, Header("最初の返信速度(秒)")]
    float FirstIncomingTime = 180;
    /// <summary>
    /// Indexed by the incoming text's line count minus one, clamped to the array bounds in
    /// GetPartnerRecvTime; it must hold at least one element.
    /// </summary>
    [SerializeField, Header("2回目以降の返信速度 配列順に1行,2行…に該当")]
    float[] RecvTimeByLine;
    /// <summary>
    /// Starting countdown in InitResult before the end line and patting message are released
    /// together.
    /// </summary>
    [SerializeField, Header("終了が出るまでの時間")]
    float EndLineTime = 1;
    /// <summary>
    /// Starting countdown in InitStamp before the quest-clear stamp message is released.
    /// </summary>
    [SerializeField, Header("クリア演出が出るまでの時間")]
    float ClearTime = 1;
    [SerializeField]
    bool _IsOutPutLog;
    /// <summary>
    /// The row being executed; lambdas read it when they run, not when they are created, so a
    /// nested reload that replaces it changes what they see.
    /// </summary>
    TopicTextMan.TopicTextData CurrentData;
    /// <summary>
    /// Absolute index into TextCommandList; a value at or past Count makes CheckMessageEnd report
    /// the end.
    /// </summary>
    int ProgressIndex;
    /// <summary>
    /// Cleared by MesssageFinish, and an empty value there skips the end-of-topic saves, so a
    /// second finish does not save twice.
    /// </summary>
    string CurrentTopicID;
    /// <summary>
    /// ExecNext resets both events to null; AddFuncDeligateJump uses += so a jump can be stacked
    /// after a handler that SetIncoming already placed on _Func.
    /// </summary>
    event EndCheck _EndCheck;
    event MainFunc _Func;
    /// <summary>
    /// Set by Resume before SetPrameter so elapsed time since the saved topic time is measured;
    /// ExecNext clears it after the first row.
    /// </summary>
    bool IsResume;
    /// <summary>
    /// True from SetupMessageRunning until the first row is set up; while true an incoming wait is
    /// zero and IsMessageSkip never spends banked time.
    /// </summary>
    bool IsFirst;
    /// <summary>
    /// Becomes true once a partner line has been set up; before that GetPartnerRecvTime returns
    /// FirstIncomingTime.
    /// </summary>
    bool IsHeNoticed;
    public bool IsIntoBranchLoop { get; private set; }
    /// <summary>
    /// Keyed by each loop target's BranchTargetID; a value turns true once that ID is found in
    /// PassedID.
    /// </summary>
    public Dictionary<string, bool> BranchLoopFlags { get; private set; }
    /// <summary>
    /// IDs of released messages that had a sender, plus logged IDs restored on resume; saved with
    /// the topic log and checked by loop flags.
    /// </summary>
    List<string> PassedID = new List<string>();
    /// <summary>
    /// FIFO of messages waiting for display; AddTimeLine pops from the front.
    /// </summary>
    List<MessageData> MsgTask = new List<MessageData>();
    /// <summary>
    /// True from InitResult until the Result state ends.
    /// </summary>
    public bool IsEndWait { get; private set; }
    /// <summary>
    /// The consecutive BranchTarget rows following the current branch row, filled by
    /// CollectBranchTarget.
    /// </summary>
    public List<TopicTextMan.TopicTextData> BranchCacheList { get; private set; }
    MessageSystem _MessageSystem = null;
    /// <summary>
    /// Whether the previous message row was the partner's; SetIncoming hands it to
    /// MessageTimer.IsWriting as isSecondMessage, and SetSend resets it.
    /// </summary>
    bool _IsBeforeHisMessage;
    /// <summary>
    /// Seconds of real time banked to consume incoming waits, taken from the saved topic time on
    /// resume or from MessageTimer after a pause.
    /// </summary>
    float _ElapsedTimeOnContinue = 0;
    /// <summary>
    /// Raised by MessageSkipCorutine one second after the app resumes and consumed at the start of
    /// the next Update.
    /// </summary>
    bool _IsMessageSkipRequest = false;
    /// <summary>
    /// True for SelectBranch and false for BranchFixed and loop replies.
    /// </summary>
    public bool isShuffleReply { get; private set; }
    /// <summary>
    /// While true, Update steps the state machine repeatedly within one frame until CheckSkipMode
    /// turns it off.
    /// </summary>
    bool isMessageSkipMode = false;
    /// <summary>
    /// Non-null while a skip coroutine is pending, so repeated resumes do not start a second one;
    /// every exit path of the coroutine clears it.
    /// </summary>
    IEnumerator CorutineCache = null;

    /// <summary>
    /// Set the first time SetFlagWhatAreYouDoing runs, so its check happens at most once per run.
    /// </summary>
    bool _IsChecked_WJ0000;
    /// <summary>
    /// Filled on entering Finish or Reward_WaitReturnVisit; an empty value means there is no reward
    /// of that kind.
    /// </summary>
    string RewardStillID = string.Empty;
    string RewardVisitID = string.Empty;
    /// <summary>
    /// Init passes to Wait on its first update, and Wait idles until Run or Resume. ExecData runs
    /// one row per entry, then Result and Finish follow, with the Reward_ states chained after
    /// Finish.
    /// </summary>
    enum State
    {
        Init,
        Wait,
        ExecData,
        Result,
        Finish,

        Reward_Stamp,
        Reward_WaitOpenStill,
        Reward_WaitCloseStill,
        Reward_ConfirmBuy,
        Reward_ShopInfo,
        Reward_ConfirmVisit,
        Reward_GoToVisit,
        Reward_WaitReturnVisit,
        Reward_InductionBuy,
        Reward_GuideLocate,
        Reward_ReturnNormal,
    }
    /// <summary>
    /// Countdown for the stamp message only; SetSend, SetIncoming and InitResult use their own
    /// locals captured by their EndCheck lambdas.
    /// </summary>
    float CountTime = 0;
    /// <summary>
    /// Set by dialog button callbacks and polled by the reward states; each Init* dialog method
    /// clears the flags it uses before opening its dialog.
    /// </summary>
    bool IsDialogTap;
    bool IsDialogBought;
    bool IsDialogVisit;

    public struct BranchInfoData
    {
        public string text;
        public string moveid;
    }

    // Use this for initialization
    void Awake()
    {
        // Created here because SetBranchLoop and InitFallBackLoopBranch clear and fill it without
        // a null check.
        BranchLoopFlags = new Dictionary<string, bool>();
        // Expects a MessageSystem on the same GameObject; almost every state reads it.
        _MessageSystem = GetComponent<MessageSystem>();
        SetupState();
        // States must be registered by SetupState before this call; Init then moves to Wait on the
        // first UpdateState.
        _StateMachine.SetState(State.Init, true);
        // IsResume is still false here, so only the tuning values are loaded and no elapsed time
        // is banked.
        SetPrameter(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Handled before the state update so the banked time and skip mode are already in place
        // for this frame's ExecData poll.
        if (_IsMessageSkipRequest)
        {
            CheckRunningMessageSkip();
            _IsMessageSkipRequest = false;
        }
        if (isMessageSkipMode)
        {
            // Each pass runs one UpdateState; an incoming row in skip mode ends at once, so
            // several queued partner lines can be released in a single frame until a player reply
            // is needed or ExecData is left.
            while (isMessageSkipMode)
            {
                CheckSkipMode();
                Debug.Log(_StateMachine.CurrentState.ToString());
                _StateMachine.UpdateState();
            }
        }
        // The normal once-per-frame step, which also runs after a skip loop has finished.
        _StateMachine.UpdateState();
    }

    /// <summary>
    /// Skip mode stops when the machine leaves ExecData, for example at Result, or when
    /// MessageSystem reports that a reply can be sent.
    /// </summary>
    void CheckSkipMode()
    {
        if (_StateMachine.CurrentState != State.ExecData)
        {
            isMessageSkipMode = false;
        }
        if (_MessageSystem.CanSendReply)
        {
            isMessageSkipMode = false;
        }
    }

    /// <summary>
    /// Only the return from pause (isPause false) is handled, and only when no skip coroutine is
    /// already pending.
    /// </summary>
    void OnApplicationPause(bool isPause)
    {
        //戻ってきたら
        if (isPause) { return; }
        if (CorutineCache != null) { return; }
        CorutineCache = MessageSkipCorutine();
        StartCoroutine(CorutineCache);
    }

    IEnumerator MessageSkipCorutine()
    {
        // Each early exit clears CorutineCache so a later resume can start a new coroutine.
        if (!IsRunning()) { CorutineCache = null; yield break; }
        if (_StateMachine.CurrentState != State.ExecData) { CorutineCache = null; yield break; }
        if (!MessageTimer.Ins.IsActive) { CorutineCache = null; yield break; }
        // A one-second delay before requesting the skip.
        yield return new WaitForSeconds(1f);
        _IsMessageSkipRequest = true;
        CorutineCache = null;
    }

    /// <summary>
    /// Banks MessageTimer's relative time (replacing any earlier bank) and resets the timer. It
    /// cancels the monitored player's mobile motion, sets the reply type and hides the writing
    /// indicator, then turns on skip mode. A negative time means there is nothing to skip.
    /// </summary>
    void CheckRunningMessageSkip()
    {
        float time = MessageTimer.Ins.GetRelativeTime();
        if (time < 0) { return; }
        _ElapsedTimeOnContinue = time;
        MessageTimer.Ins.TimerReset();
        // 監視相手を止める
        MonitoringSystem.Ins.MonitorPlayer.CancelRequestMobileMotion();
        MessageTimer.Ins.SetReplyType();
        _MessageSystem.SetDispWriting(false);
        isMessageSkipMode = true;
    }

    //以下、メッセージ読み出し制御用

    public void Run()
    {
        if (!CanRunning()) { return; }
        SetPrameter(false);
        string topic = TopicTextMan.Ins.NowTopic.TableID;
        bool isScene = false;
        // For topic IDs starting with "bo", the scenario flag comes from the income table's
        // IncomeType. Other IDs use a Key topic type. Substring(0, 2) needs an ID of at least two
        // characters.
        if (topic.Substring(0, 2) == "bo")
        {
            isScene = TopicMan.Ins.GetIncomeTableData(topic).IncomeType == TopicMan.IncomeType.Scenario;
        }
        else
        {
            isScene = TopicMan.Ins.GetTopicData(topic).Type == TopicMan.Type.Key;
        }
        _MessageSystem.SetIsScenario(isScene);
        SetupMessageRunning();
        // ProgressIndex 0 is what ExecNext reads; CurrentData is set too so checks made before the
        // first row have a valid row.
        CurrentData = TopicTextMan.Ins.TextCommandList[0];
        CurrentTopicID = topic;
        ProgressIndex = 0;
        // Entering ExecData runs ExecNext from the state's begin action.
        _StateMachine.SetState(State.ExecData, true);
    }

    public void Resume()
    {
        // Set before the guard so SetPrameter below measures time since the topic's saved
        // DateTime.
        IsResume = true;
        if (!CanRunning()) { return; }
        SetPrameter(true);

        string topic = TopicTextMan.Ins.NowTopic.TableID;
        bool isScene = false;
        if (topic.Substring(0, 2) == "bo")
        {
            isScene = TopicMan.Ins.GetIncomeTableData(topic).IncomeType == TopicMan.IncomeType.Scenario;
        }
        else
        {
            isScene = TopicMan.Ins.GetTopicData(topic).Type == TopicMan.Type.Key;
        }
        _MessageSystem.SetIsScenario(isScene);
        SetupMessageRunning();
        CurrentTopicID = topic;
        // SetupMessageRunning has just cleared PassedID, so it is refilled from the log below
        // before SetupMessageResume, which reads it.
        SetResumeData();

        // Copies logged message IDs into PassedID so loop flags and the partner-noticed check see
        // the earlier session.
        foreach (var log in TopicTextMan.Ins.NowLogData.LogList)
        {
            if (log.ID.StartsWith(string.Empty))
            {
                PassedID.Add(log.ID);
            }
        }
        SetupMessageResume();

        // When a gallery visit started from Reward_GoToVisit has returned, the conversation goes
        // straight back to the reward flow.
        if (UIMan.IsSpVisitFromMessage)
        {
            UIMan.IsSpVisitFromMessage = false;
            UIMan.IsForceEndGalleryVisit = false;
            _StateMachine.SetState(State.Reward_WaitReturnVisit, true);
            return;
        }

        // A last log on an end row skips ExecData and goes straight to the end line.
        if (CurrentData.IsEnd)
        {
            // 終了エリアの処理をする
            _StateMachine.SetState(State.Result, true);
            return;
        }
        _StateMachine.SetState(State.ExecData, true);
    }

    public bool IsRunning()
    {
        return _StateMachine.CurrentState != State.Init && _StateMachine.CurrentState != State.Wait;
    }

    /// <summary>
    /// Treats data[0] as the branch row and the remaining elements as its candidates; the array
    /// needs at least one element.
    /// </summary>
    public TopicTextMan.TopicTextData GetFirstData(TopicTextMan.TopicTextData[] data)
    {
        var first = data[0];
        var rest = new List<TopicTextMan.TopicTextData>();
        for (int i = 1; i < data.Length; i++)
            rest.Add(data[i]);
        return GetBranch(first, rest, false);
    }

    /// <summary>
    /// Linear search by ID; on a miss it logs and returns Count, which as a ProgressIndex makes
    /// CheckMessageEnd report the end.
    /// </summary>
    public int IDToIndex(string ID)
    {
        for (int i = 0; i < TopicTextMan.Ins.TextCommandList.Count; i++)
            if (TopicTextMan.Ins.TextCommandList[i].ID == ID)
                return i;
        Debug.LogError(StringExtensions.Formats("IDToIndex {0} is not found. return {1}",ID,TopicTextMan.Ins.TextCommandList.Count));
        return TopicTextMan.Ins.TextCommandList.Count;
    }
    public TopicTextMan.TopicTextData GetData(string ID)
    {
        return TopicTextMan.Ins.TextCommandList[IDToIndex(ID)];
    }
    /// <summary>
    /// Matches by ID rather than by reference, so a copy of a row still finds its index.
    /// </summary>
    public int DataToIndex(TopicTextMan.TopicTextData data)
    {
        for (int i = 0; i < TopicTextMan.Ins.TextCommandList.Count; i++)
            if (TopicTextMan.Ins.TextCommandList[i].ID == data.ID)
                return i;
        Debug.LogError(StringExtensions.Formats("DataToIndex {0} is not found. return {1}",data.ID, TopicTextMan.Ins.TextCommandList.Count));
        return TopicTextMan.Ins.TextCommandList.Count;
    }

    /// <summary>
    /// Joins the first three characters of row 0's ID with a zero-padded number, for example prefix
    /// "xyz" and 7 give "xyz007".
    /// </summary>
    string ToMessageGroupID(int index3digit)
    {
        var prefix = TopicTextMan.Ins.TextCommandList[0].ID.Substring(0, 3);
        return prefix + index3digit.ToString("000");
    }

    /// <summary>
    /// Ignored outside ExecData. ReloadState re-runs the begin action, so ExecNext sets up the row
    /// at the new index and drops the current row's handlers.
    /// </summary>
    void Jump(int index)
    {
        if (_StateMachine.CurrentState != State.ExecData) { return; }
        ProgressIndex = index;
        _StateMachine.ReloadState(true);
    }
    void Jump(string ID)
    {
        Jump(IDToIndex(ID));
    }
    void Jump(TopicTextMan.TopicTextData data)
    {
        Jump(DataToIndex(data));
    }

    /// <summary>
    /// Flushes every queued message first so nothing pending is lost when the row changes.
    /// </summary>
    public void DebugJump(int index3digit)
    {
        if (_StateMachine.CurrentState != State.ExecData) { return; }
        AddTimeLine(true);
        Jump(ToMessageGroupID(index3digit));
    }

    /// <summary>
    /// Displays one row's text without moving ProgressIndex; rows lacking a sender or text are
    /// ignored.
    /// </summary>
    public void DebugDisp(int index3digit)
    {
        var data = GetData(ToMessageGroupID(index3digit));
        if (!data.SenderName.HasValue() || !data.Text.HasValue()) { return; }
        bool isPlayer = _MessageSystem.IsPlayer(data.SenderName);
        if (isPlayer)
        {
            AddMsgTask(new MessageData
            {
                MsgType = MessageData.MessageType.MyMessage,
                SenderName = data.SenderName,
                Text = data.Text,
                ID = data.ID
            });
        }
        else
        {
            AddMsgTask(new MessageData
            {
                MsgType = MessageData.MessageType.PartnerMessage,
                SenderName = data.SenderName,
                Text = data.Text,
                ID = data.ID
            });
        }
        AddTimeLine(true);
    }

    /// <summary>
    /// Jumps to the chosen reply row. ExecNext then handles that row as a BranchTarget and
    /// schedules its onward jump.
    /// </summary>
    public void RecvReply(TopicTextMan.TopicTextData source)
    {
        Jump(source);
    }

    /// <summary>
    /// Each Setup* call registers one State's begin, update and end actions with the machine.
    /// </summary>
    void SetupState()
    {
        _StateMachine.SetStateMachineName<MessageEventController>(this);

        SetupStateInit();
        SetupStateWait();
        SetupStateStateExecData();
        SetupStateResult();
        SetupStateFinish();

        SetupStateReward_Stamp();
        SetupStateReward_WaitOpenStill();
        SetupStateReward_WaitCloseStill();
        SetupStateReward_ConfirmBuy();
        SetupStateReward_ShopInfo();
        SetupStateReward_ConfirmVisit();
        SetupStateReward_WaitReturnVisit();
        SetupStateReward_GoToVisit();
        SetupStateReward_InductionBuy();
        SetupStateReward_GuideLocate();
        SetupStateReward_ReturnNormal();
    }

    void SetupStateInit()
    {
        State state = State.Init;
        Action begin = () => { };
        // Leaves Init on its first update, so Wait is the resting state that Run and Resume
        // require.
        Action update = () => { _StateMachine.SetState(State.Wait, true); };
        Action end = () => { };
        _StateMachine.Add(state, begin, update, end);
    }
    void SetupStateWait()
    {
        State state = State.Wait;
        Action begin = () => { };
        Action update = () => { };
        Action end = () => { };
        _StateMachine.Add(state, begin, update, end);
    }
    void SetupStateStateExecData()
    {
        State state = State.ExecData;
        Action begin = () => { ExecNext(); };
        Action update = () => { UpdateExecData(); };
        Action end = () => { };
        _StateMachine.Add(state, begin, update, end);
    }

    /// <summary>
    /// If _EndCheck is set and returns false, the row keeps running. Otherwise ProgressIndex steps
    /// forward and _Func may overwrite it. Example: a Junction at index 5 targeting index 12 goes
    /// to 6, then to 12, and the reload runs row 12. The end test reads CurrentData, the row just
    /// finished.
    /// </summary>
    void UpdateExecData()
    {
        if (_EndCheck != null)
            if (!_EndCheck())
                return;
        ProgressIndex++;
        if (_Func != null)
            _Func();

        if (CheckMessageEnd())
        {
            isMessageSkipMode = false;
            // 終了エリアの処理をする
            _StateMachine.SetState(State.Result, true);
            return;
        }
        // Re-enters ExecData so ExecNext sets up the row at the new ProgressIndex.
        _StateMachine.ReloadState(true);
    }

    void ExecNext()
    {
        // Clears the previous row's handlers so none of them fire for this row.
        _EndCheck = null;
        _Func = null;

        // Past the end nothing is set up; UpdateExecData then finds no EndCheck and
        // CheckMessageEnd sends the run to Result.
        if (ProgressIndex >= TopicTextMan.Ins.TextCommandList.Count)
            return;

        CurrentData = TopicTextMan.Ins.TextCommandList[ProgressIndex];
        var row = CurrentData;

        // Commands not listed here get no handlers, so their row passes on the next update.
        switch (CurrentData.Command)
        {
            case TopicTextMan.TextCommand.Send:
                SetSend();
                break;
            case TopicTextMan.TextCommand.Incoming:
                SetIncoming();
                break;
            case TopicTextMan.TextCommand.Branch:
                SetBranch(false);
                break;
            case TopicTextMan.TextCommand.SelectBranch:
                SetSelectBranch(true);
                break;
            case TopicTextMan.TextCommand.BranchFixed:
                SetSelectBranch(false);
                break;
            case TopicTextMan.TextCommand.BranchRandom:
                SetBranch(true);
                break;
            case TopicTextMan.TextCommand.BranchLoop:
                SetBranchLoop();
                break;
            case TopicTextMan.TextCommand.BranchLoopEnd:
                SetLoopEnd();
                break;
            case TopicTextMan.TextCommand.Junction:
                SetJunction();
                break;
            case TopicTextMan.TextCommand.BranchTarget:
                SetBranchTarget();
                break;
            case TopicTextMan.TextCommand.DispTerm:
                Debug.LogWarning(StringExtensions.Formats("{0}はExecNextでは処理しない。", CurrentData.Command.ToString()));
                break;
        }


        // The stat and flag gains of the line are applied after its command has been set up.
        // Branch commands reload inside their setup, and so also apply the gains of the line they
        // land on. Select branches and a loop being left apply their own gains in their setup.
        if (row.Command != TopicTextMan.TextCommand.SelectBranch && row.Command != TopicTextMan.TextCommand.BranchFixed
            && !(row.Command == TopicTextMan.TextCommand.BranchLoop && !IsIntoBranchLoop))
            AddStoredInfomation(row);
        // For Branch commands the nested reload runs ExecNext first, so these flags are already
        // cleared once the outer call returns.
        IsFirst = false;
        IsResume = false;
    }

    /// <summary>
    /// Sending restarts the reply cycle, so the timer and any banked skip time are reset.
    /// </summary>
    void SetSend()
    {
        MessageTimer.Ins.TimerReset();
        _MessageSystem.SetMsgArea(false);
        _ElapsedTimeOnContinue = 0;
        // 本を開いて送信し定期更新枠へ処理を移す
        AddMsgTask(new MessageData
        {
            MsgType = MessageData.MessageType.MyMessage,
            SenderName = CurrentData.SenderName,
            Text = CurrentData.Text,
            ID = CurrentData.ID
        });
        _IsBeforeHisMessage = false;
        // The photo is queued after the text so it is released 0.25 s later as a separate message.
        if (CurrentData.AttachedFileID.HasValue())
        {
            SetPhoto(CurrentData.AttachedFileID);
        }

        // Starts at 0, so the first queued message goes out on the next poll and the row ends once
        // the queue is empty.
        float CountTime = 0;
        _EndCheck = () =>
        {
            return ExecMessageTask(ref CountTime);
        };
        // A player send stops fast-forwarding.
        isMessageSkipMode = false;
    }

    /// <summary>
    /// Queues a partner line and waits out a reply delay on MessageTimer. That delay comes from the
    /// row's IncomingTime, from line-count tuning, or from time banked while away.
    /// </summary>
    public void SetIncoming()
    {
        _MessageSystem.SetMsgArea(false);
        AddMsgTask(new MessageData
        {
            MsgType = MessageData.MessageType.PartnerMessage,
            SenderName = CurrentData.SenderName,
            Text = CurrentData.Text,
            ID = CurrentData.ID
        });

        // Captured before the update below, so it reports whether the row before this one was also
        // the partner's.
        bool isSecondMessage = _IsBeforeHisMessage;
        _IsBeforeHisMessage = true;

        float recvTime = GetIncomingTime();
        // Set after the wait is computed, so a run's first partner line still uses
        // FirstIncomingTime.
        IsHeNoticed = true;
        var isskip = IsMessageSkip(ref recvTime);
        if (isskip)
        {
            Debug.Log(StringExtensions.Cyan("SetSkipIncoming"));
            SetSkipIncoming();
            return;
        }

        // The timer counts the remaining wait, which IsMessageSkip may already have shortened by
        // banked time.
        MessageTimer.Ins.SetCount(recvTime);
        
        // Records the current time on the topic; SetPrameter measures elapsed time from it on a
        // later resume.
        Singleton<TopicTextMan>.Ins.UpdateDateTime();

        float CountTime = 0;
        bool IsMobile = false;
        _EndCheck = () =>
        {
            // In skip mode the whole queue is released at once and the row ends without waiting.
            if (isMessageSkipMode)
            {
                AddTimeLine(true);
                return true;
            }
            // The writing indicator is turned on only once per row, the first time the timer
            // reports writing.
            if (MessageTimer.Ins.IsWriting(isSecondMessage) && !IsMobile)
            {
                IsMobile = true;
                _MessageSystem.SetDispWriting(true);
            }
            // When the wait is over, the indicator is hidden and messages are released through the
            // usual 0.25 s cadence.
            if (MessageTimer.Ins.IsSendOK)
            {
                _MessageSystem.SetDispWriting(false);
                return ExecMessageTask(ref CountTime);
            }
            return false;
        };
        // Runs after the incoming line finishes; SetFlagWhatAreYouDoing acts only once per run.
        _Func = () =>
        {
            SetFlagWhatAreYouDoing();
        };
    }

    /// <summary>
    /// Releases everything queued right away and ends the row on the next poll, because banked time
    /// covered the wait.
    /// </summary>
    void SetSkipIncoming()
    {
        AddTimeLine(true);
        _EndCheck = () =>
        {
            return true;
        };
    }

    /// <summary>
    /// Spends banked time against a wait. Example: with 300 banked and a wait of 180, 120 remains
    /// banked and the line is skipped. A following wait of 180 then becomes 60 with nothing banked.
    /// An exact match (180 against 180) is not a skip; the wait becomes 0.
    /// </summary>
    bool IsMessageSkip(ref float IncomingTime)
    {
        if(IsFirst) { return false; }
        if (_ElapsedTimeOnContinue <= 0) { return false; }
        float subtracted = _ElapsedTimeOnContinue - IncomingTime;
        if(subtracted > 0)
        {
            _ElapsedTimeOnContinue -= IncomingTime;
            return true;
        }
        IncomingTime = IncomingTime - _ElapsedTimeOnContinue;
        _ElapsedTimeOnContinue = 0;
        return false;
    }

    /// <summary>
    /// ExecNext skips the gains of this row kind, so they are applied here. The EndCheck never
    /// passes; the row is left only through RecvReply, which calls Jump.
    /// </summary>
    void SetSelectBranch(bool isRandom)
    {
        MessageTimer.Ins.TimerReset();
        isShuffleReply = isRandom;
        AddStoredInfomation(CurrentData);
        BranchCacheList = CollectBranchTarget();
        _EndCheck = () =>
        {
            return false;
        };
        _MessageSystem.SetReplyButton();
        _MessageSystem.SetMsgArea(true);
        isMessageSkipMode = false;
    }
    /// <summary>
    /// On first entry, flags are built from the BranchTarget rows after this row and filled from
    /// PassedID. While the loop continues, ExecNext also adds this row's gains on every visit.
    /// </summary>
    void SetBranchLoop()
    {
        MessageTimer.Ins.TimerReset();

        if (!IsIntoBranchLoop)
        {
            IsIntoBranchLoop = true;
            BranchCacheList = CollectBranchTarget();
            BranchLoopFlags.Clear();
            for (int i = 0; i < BranchCacheList.Count; i++)
            {
                BranchLoopFlags.Add(BranchCacheList[i].BranchTargetID, false);
            }
            CheckPassedFlag();
        }
        // Once every target of the loop has appeared in PassedID, the loop is left. ProgressIndex
        // is moved to the row after the next BranchLoopEnd at or after this row.
        if (IsAllPassed())
        {
            // ExecNext skips the gains once IsIntoBranchLoop is false, so the row's gains are
            // applied here when the loop is left.
            AddStoredInfomation(CurrentData);
            IsIntoBranchLoop = false;
            _EndCheck = () =>
            {
                return true;
            };
            _Func = () =>
            {
                ProgressIndex = GetNextLoopEnd(ProgressIndex) + 1;
            };
            return;
        }
        else
        {
            // Still in the loop: wait for a reply button, shown unshuffled.
            _EndCheck = () =>
            {
                return false;
            };
            _MessageSystem.SetReplyButton();
            _MessageSystem.SetMsgArea(true);
        }
        isShuffleReply = false;
        isMessageSkipMode = false;
    }
    /// <summary>
    /// Automatic branch. It collects the candidates, applies CheckJung, picks a target and may
    /// reset its send count. It then reloads straight into the target, so the target row is set up
    /// inside this ExecNext; the outer ExecNext then applies the branch row's gains.
    /// </summary>
    void SetBranch(bool isRandom)
    {
        BranchCacheList = CollectBranchTarget();
        CheckJung();
        var selected = GetBranch(CurrentData, BranchCacheList, isRandom);
        ResetTopicCount(selected);
        // Cleared before the reload so the target row's setup starts from empty handlers.
        _EndCheck = null;
        _Func = null;
        ProgressIndex = IDToIndex(selected.ID);
        _StateMachine.ReloadState(true);
    }
    /// <summary>
    /// Ends at once and jumps to the row named by BranchTargetID, where IsAllPassed decides again
    /// whether to loop.
    /// </summary>
    void SetLoopEnd()
    {
        _EndCheck = () =>
        {
            return true;
        };
        _Func = () =>
        {
            ProgressIndex = IDToIndex(CurrentData.BranchTargetID);
        };
    }

    /// <summary>
    /// Ends at once and moves to the JunctionID row; an end row does not jump, so UpdateExecData
    /// sends the run to Result.
    /// </summary>
    void SetJunction()
    {
        _EndCheck = () =>
        {
            return true;
        };
        _Func = () =>
        {
            if (CurrentData.IsEnd) { return; }
            ProgressIndex = IDToIndex(CurrentData.JunctionID);
        };
    }

    /// <summary>
    /// A BranchTarget's behaviour depends on the branch command above it, found by
    /// GetBranchTargetType.
    /// </summary>
    void SetBranchTarget()
    {
        var bt = GetBranchTargetType();
        ExecBranchTarget(bt);
    }

    void SetupStateResult()
    {
        State state = State.Result;
        Action begin = () => { InitResult(); };
        Action update = () => { UpdateResult(); };
        Action end = () => { IsEndWait = false; };// 話題へ戻す時の待ち用
        _StateMachine.Add(state, begin, update, end);
    }

    /// <summary>
    /// Queues the end line, titled by the topic, and a patting message. Nothing is released until
    /// MessageSystem reports IsEnterMessage. After EndLineTime, both go out together because isAll
    /// flushes the whole queue.
    /// </summary>
    void InitResult ()
    {
        MessageTimer.Ins.TimerReset();
        _MessageSystem.SetMsgArea(false);

        IsEndWait = true;
        string pname = _MessageSystem.GetTopicTitle(CurrentTopicID);
        var msg = MessageData.CreateEndLineData(pname);
        AddMsgTask(msg);
        var patting = MessageData.CreatePatting();
        AddMsgTask(patting);

        float countTime = EndLineTime;
        _EndCheck = () =>
        {
            if (!_MessageSystem.IsEnterMessage) { return false; }
            return ExecMessageTask(ref countTime, true);
        };
    }

    /// <summary>
    /// A missing EndCheck is logged and treated as finished so the machine does not stall in
    /// Result.
    /// </summary>
    void UpdateResult ()
    {
        if (_EndCheck == null)
        {
            Debug.LogError("メッセージResult _EndCheckがNULL");
            _StateMachine.SetState(State.Finish, true);
            return;
        }
        if (_EndCheck())
        {
            _StateMachine.SetState(State.Finish, true);
        }
    }

    /// <summary>
    /// Reward IDs are read on entry. The update waits for MessageSystem.IsTimeLine before ending
    /// the run, or before entering the reward flow when a reward exists.
    /// </summary>
    void SetupStateFinish()
    {
        State state = State.Finish;
        Action begin = () =>
        {
            RewardStillID = _MessageSystem.GetHasStillReward(CurrentTopicID);
            RewardVisitID = GetHasVisitReward();
        };
        Action update = () =>
        {
            if (!_MessageSystem.IsTimeLine) { return; }
            if (HasRewardPhase())
            {
                _StateMachine.SetState(State.Reward_Stamp, true);
                return;
            }
            MesssageFinish();
            _StateMachine.SetState(State.Wait, true);
        };
        Action end = () => { };
        _StateMachine.Add(state, begin, update, end);
    }

    /// <summary>
    /// Reads the topic table entry for the now-loaded topic; an empty SetSPVisitID means no visit
    /// reward.
    /// </summary>
    string GetHasVisitReward()
    {
        return TopicMan.Ins.GetTopicData(TopicTextMan.Ins.NowTopic.TableID).SetSPVisitID;
    }

    /// <summary>
    /// With a topic ID set, it notifies the topic end, adds intimacy, saves the topic log with
    /// PassedID and saves data. It then clears the ID and PassedID, so a repeated call saves
    /// nothing.
    /// </summary>
    void MesssageFinish ()
    {
        if (CurrentTopicID.HasValue())
        {
            TopicTextMan.Ins.NoticeEndTopic();
            AddIntiPoint();
            TopicLogMan.Ins.SaveTopicLog(CurrentTopicID, PassedID);
            SaveDataManager.I.SaveMessageEnd();
        }
        CurrentTopicID = string.Empty;
        PassedID.Clear();
        _MessageSystem.SetMsgArea(true);
    }

    /// <summary>
    /// Income topics get no intimacy; other topics get the amount for their type.
    /// </summary>
    void AddIntiPoint()
    {
        if (TopicMan.Ins.IsIncomeTopic(CurrentTopicID)) { return; }
        TopicMan.Type type = TopicMan.Ins.GetTopicData(CurrentTopicID).Type;
        ScenarioMan.Ins.AddShortIntimacy(GetAddIntimacyValue(type));
    }

    /// <summary>
    /// Key, Unique and Monitor share one value; unlisted types add 0.
    /// </summary>
    float GetAddIntimacyValue(TopicMan.Type type)
    {
        switch (type)
        {
            case TopicMan.Type.Key:
            case TopicMan.Type.Unique:
            case TopicMan.Type.Monitor:
                return AddValueIntimatesOnUnique;
            case TopicMan.Type.Generic:
                return AddValueIntimatesOnGeneric;
            case TopicMan.Type.Always:
                return AddValueIntimatesOnAlways;
            default:
                return 0;
        }
    }

    /// <summary>
    /// WJ0000だったらフラグを立てる
    /// </summary>
    void SetFlagWhatAreYouDoing()
    {
        // Marks the check done before testing the topic, so later incoming lines in the run skip
        // it even when the topic does not match.
        if (_IsChecked_WJ0000) { return; }
        _IsChecked_WJ0000 = true;
        if (!IsTopicWhatAreYouDoing()) { return; }
        MonitoringSystem.Ins.SetIsUserKnowNextAction();
    }

    /// <summary>
    /// Matches IDs shaped like "wjabc_0000"; "wjabc_0001" does not match.
    /// </summary>
    bool IsTopicWhatAreYouDoing()
    {
        return CurrentTopicID.StartsWith("wj") && CurrentTopicID.EndsWith("_0000");
    }

    /// <summary>
    /// Whether elapsed time is measured follows the IsResume field.
    /// </summary>
    void SetPrameter(bool isRusume)
    {
        var param = Singleton<ScenarioParamMan>.Ins.Current;
        // Without a current parameter ID, default parameter values are used.
        if(!param.ID.HasValue()) {
            param = ScenarioParamMan.ParamData.CreateDefalutValue();
        }
        AddValueIntimatesOnUnique = param.IntimacyAddValueOnUniqueMessage;
        AddValueIntimatesOnGeneric = param.IntimacyAddValueOnGenericMessage;
        AddValueIntimatesOnAlways = param.IntimacyAddValueOnAlwaysMessage;
        FirstIncomingTime = param.FirstIncomingTime;
        RecvTimeByLine = param.IncomingTimeByTextLine;
        // Any leftover bank is dropped; only a resume below refills it.
        _ElapsedTimeOnContinue = 0;

        if (!IsResume) { return; }
        string time = TopicTextMan.Ins.NowTopic.DateTime;
        DateTime dt;
        // Banks the seconds since the topic's saved time. Example: a time saved ten minutes ago
        // banks 600. The topic time is then stamped again.
        if (time.HasValue() && DateTime.TryParse(time, out dt))
        {
            DateTime now = DateTime.Now;
            TimeSpan ltime = now - dt;
            _ElapsedTimeOnContinue = (float)ltime.TotalSeconds;
        }
        TopicTextMan.Ins.UpdateDateTime();
    }

    void AddMsgTask (MessageData data)
    {
        MsgTask.push_back(data);
    }

    /// <summary>
    /// Counts down by frame time. At or below zero it releases one message, or all with isAll,
    /// resets the countdown to 0.25 s, and reports true only when the queue is then empty. Example:
    /// text and photo queued from 0 release the text on the first poll and the photo 0.25 s later,
    /// then return true.
    /// </summary>
    bool ExecMessageTask (ref float time,bool isAll = false)
    {
        time -= Time.deltaTime;
        if(time > 0) { return false; }
        // タイムライン処理
        AddTimeLine(isAll);
        time = DisplayDelaySec;
        return MsgTask.isEmpty();
    }

    /// <summary>
    /// Without isAll, one message leaves per call, so two queued lines are not shown in the same
    /// frame.
    /// </summary>
    void AddTimeLine(bool isAll)
    {
        // 一度に二つ進めない (Jumpは除く)
        while (!MsgTask.isEmpty())
        {
            var msg = MsgTask.pop_front();
            SABOT_OS.Ins.MsgSys.AddMessage(msg);
            // セーブイベントを作る
            if (msg.SenderName.HasValue()) //話題表示でない
            {
                TopicTextMan.Ins.AddNowLogData(msg.ID, msg.SenderName, msg.Text);
                PassedID.Add(msg.ID);
            }            
            if (!isAll) { break; }
        }
        // Saves even when the queue was empty.
        SaveDataManager.I.SaveMessageEnd();
    }

    float GetIncomingTime()
    {
        // An IncomingTime of -1 means the row gives no fixed wait, so the wait is derived from
        // tuning.
        if (CurrentData.IncomingTime != -1) { return CurrentData.IncomingTime; }
        return GetPartnerRecvTime(CurrentData.Text);
    }

    float GetPartnerRecvTime(string text)
    {
        // The run's very first row replies immediately.
        if (IsFirst) { return 0; }
        if (!IsHeNoticed)
        {
            return FirstIncomingTime;
        }
        else
        {
            // Uses StringExtensions.CountString of the "/n" marker, minus one, clamped into the
            // array. For example, a count of 3 reads element 2 and a count of 0 clamps to element
            // 0.
            int row = StringExtensions.CountString(text, "/n");
            row--; // 1行は配列0
            row = Mathf.Clamp(row, 0, RecvTimeByLine.Length - 1);
            return RecvTimeByLine[row];
        }
    }

    /// <summary>
    /// Refreshes flags from PassedID before testing; an empty flag set counts as all passed.
    /// </summary>
    bool IsAllPassed()
    {
        CheckPassedFlag();
        foreach(var p in BranchLoopFlags)
        {
            if (!p.Value) { return false; }
        }
        return true;
    }

    /// <summary>
    /// Returns Count when no BranchLoopEnd follows, so adding one puts ProgressIndex past the end
    /// and the run ends.
    /// </summary>
    int GetNextLoopEnd(int index)
    {
        for (int i = index; i < TopicTextMan.Ins.TextCommandList.Count; i++)
        {
            if (TopicTextMan.Ins.TextCommandList[i].Command == TopicTextMan.TextCommand.BranchLoopEnd)
            {
                return i;
            }
        }
        return TopicTextMan.Ins.TextCommandList.Count;
    }

    /// <summary>
    /// When the chosen target's send count has reached its threshold, the count is set to -1. That
    /// is below any threshold of 0 or more, so the target's send-count condition then fails.
    /// </summary>
    void ResetTopicCount(TopicTextMan.TopicTextData source)
    {
        if (!source.BranchSendCountID.HasValue()) { return; }
        if (TopicMan.Ins.SendCounts[source.BranchSendCountID] < source.BranchSendCount) { return; }
        TopicMan.Ins.SendCounts[source.BranchSendCountID] = -1;
    }

    // メッセージ系
    TopicTextMan.TextCommand GetBranchTargetType()
    {
        int current = DataToIndex(CurrentData);
        for (int i = current - 1; i >= 0; i--)
        {
            var data = TopicTextMan.Ins.TextCommandList[i];
            if (data.Command == TopicTextMan.TextCommand.BranchTarget) { continue; }
            return data.Command;
        }
        return TopicTextMan.TextCommand.Num;
    }

    /// <summary>
    /// Adds rather than replaces, so the jump runs after any handler SetIncoming placed on _Func.
    /// An end row does not jump, leaving UpdateExecData to end the run.
    /// </summary>
    void AddFuncDeligateJump()
    {
        _Func += () =>
        {
            if (CurrentData.IsEnd) { return; }
            ProgressIndex = IDToIndex(CurrentData.BranchTargetID);
        };
    }

    /// <summary>
    /// A photo should follow its text in the queue, so an empty queue here is logged.
    /// </summary>
    void SetPhoto(string fileID)
    {
        if(MsgTask.isEmpty()) { Debug.LogWarning("画像添付時に本文が表示待ちになっていない"); }
        MessageData msg = MessageData.CreateMyPhoto(fileID);
        AddMsgTask(msg);
    }

    /// <summary>
    /// Applies each gain the row carries: a player flag, and one point for each persona category
    /// that is not None.
    /// </summary>
    void AddStoredInfomation(TopicTextMan.TopicTextData source)
    {
        if (source.PLFlagID.HasValue())
        {
            Debug.Log(source.PLFlagID);
            PlayerMan.Ins.OnPlayerFlag(source.PLFlagID);
        }
        if (source.Accumulate3Kan != MainSystem.Persona3Kan.None)
        {
            Debug.Log(Translate.TranslatePersona(source.Accumulate3Kan) + " +1 ");
            MainSystem.Ins.AddAccum3Kan(source.Accumulate3Kan);
        }
        if (source.Accumulate2Kou != MainSystem.Persona2Kou.None )
        {
            Debug.Log(Translate.TranslatePersona(source.Accumulate2Kou) + " +1 ");

            MainSystem.Ins.AddAccum2Kou(source.Accumulate2Kou);
        }
        if (source.AccumulateJung != MainSystem.PersonaJung.None)
        {
            Debug.Log(Translate.TranslatePersona(source.AccumulateJung) + " +1 ");
            MainSystem.Ins.AddJungPoint(source.AccumulateJung);
        }
        if (source.Accumulate2Type != MainSystem.Persona2Type.None)
        {
            Debug.Log(Translate.TranslatePersona(source.Accumulate2Type) + " +1 ");
            MainSystem.Ins.AddAccum2Type(source.Accumulate2Type);
        }
        if (source.AccumulateAction != MainSystem.PersonaAction.None)
        {
            Debug.Log(Translate.TranslatePersona(source.AccumulateAction) + " +1 ");
            MainSystem.Ins.AddAccumAction(source.AccumulateAction);
        }
    }

    

    /// <summary>
    /// 分岐する。AdventureEventControllerから借りてきた
    /// </summary>
    /// <param name="branch">分岐元データ</param>
    /// <param name="branchTargetList">分岐先選択項目</param>
    /// <param name="isRandom">ランダムに選ぶか</param>
    TopicTextMan.TopicTextData GetBranch(TopicTextMan.TopicTextData branch, List<TopicTextMan.TopicTextData> branchTargetList, bool isRandom)
    {
        if (string.IsNullOrEmpty(branch.BranchSpecialConditions))
        {
            return CheckBranchNormal(branch, branchTargetList, isRandom);
        }
        else
        {
            return CheckBranchFilter(branch, branchTargetList, isRandom);
        }
    }


    /// <summary>
    /// Candidates passing every condition win, taken first or at random. Otherwise the row's
    /// BranchTargetID is looked up among the candidates, and without one the first candidate is
    /// used.
    /// </summary>
    TopicTextMan.TopicTextData CheckBranchNormal(TopicTextMan.TopicTextData branch, List<TopicTextMan.TopicTextData> branchTargetList, bool isRandom)
    {
        var result = BranchFilter(branchTargetList);
        if (result.Count > 0)
            return isRandom ? result.Random() : result.pop_front();
        if (!string.IsNullOrEmpty(branch.BranchTargetID))
            return GetTopicTextDataFromList(branch.BranchTargetID, branchTargetList);
        return branchTargetList.front();
    }

    /// <summary>
    /// On a miss it logs and returns a blank new row.
    /// </summary>
    TopicTextMan.TopicTextData GetTopicTextDataFromList(string ID, List<TopicTextMan.TopicTextData> topicTextDataList)
    {
        for (int i = 0; i < topicTextDataList.Count; i++)
            if (topicTextDataList[i].ID == ID)
                return topicTextDataList[i];

        Debug.LogError(StringExtensions.Formats("TopicTextData ID not found {0}",ID));
        TopicTextMan.TopicTextData dummy = new TopicTextMan.TopicTextData();
        return dummy;
    }

    /// <summary>
    /// Each "/n"-separated line holds space-separated condition names, and unknown names are
    /// dropped. Each line narrows the survivors of the previous one. A line that would leave
    /// nothing stops the narrowing and keeps the previous result. For example, if a flag line keeps
    /// two targets and the next line keeps none, those two remain.
    /// </summary>
    TopicTextMan.TopicTextData CheckBranchFilter(TopicTextMan.TopicTextData branch, List<TopicTextMan.TopicTextData> branchTargetList, bool isRandom)
    {
        string[] searchLineByLine = branch.BranchSpecialConditions.Split(new string[] { "/n" }, StringSplitOptions.RemoveEmptyEntries);

        List<TopicTextMan.TopicTextData> full = new List<TopicTextMan.TopicTextData>(branchTargetList);

        for (int i = 0; i < searchLineByLine.Length; i++)
        {
            var conditions = searchLineByLine[i].Split(' ').Select((str) => PerseBranchConditions(str)).Where((con) => con != BranchConditions._None).ToArray();
            var conditionedResult = new List<TopicTextMan.TopicTextData>(full);
            NarrowAtConditions(ref conditionedResult, conditions);
            if (conditionedResult.isEmpty()) { break; }
            
            full = conditionedResult;
        }
        return SelectBranchTargetAtNarrowResult(branch, full, branchTargetList, isRandom);
    }

    /// <summary>
    /// Uses the single-condition check, where an unset field fails, so a target must define every
    /// listed condition to survive.
    /// </summary>
    void NarrowAtConditions(ref List<TopicTextMan.TopicTextData> list, BranchConditions[] conditions)
    {
        for (int i = 0; i < conditions.Length; i++)
        {
            if (list.isEmpty()) { return; }
            list = list.Where((data) => CheckBranch(data, conditions[i])).ToList();
        }
    }

    /// <summary>
    /// Takes candidates first or at random and returns the first that also passes every condition,
    /// where unset ones pass. Otherwise it falls back as CheckBranchNormal does, using the full
    /// list.
    /// </summary>
    TopicTextMan.TopicTextData SelectBranchTargetAtNarrowResult(TopicTextMan.TopicTextData branch, List<TopicTextMan.TopicTextData> result, List<TopicTextMan.TopicTextData> allList, bool isRandom)
    {
        while (!result.isEmpty())
        {
            var selected = isRandom ? result.pop_random() : result.pop_front();
            if (CheckIntergity(selected))
                return selected;
        }
        if (!string.IsNullOrEmpty(branch.BranchTargetID))
            return GetTopicTextDataFromList(branch.BranchTargetID, allList);
        return allList.front();
    }

    /// <summary>
    /// 選択指示の直後のコマンドリストを切り出す
    /// </summary>
    List<TopicTextMan.TopicTextData> CollectBranchTarget(int baseIndex = -1)
    {
        var current = baseIndex != -1 ? baseIndex : ProgressIndex;
        var list = new List<TopicTextMan.TopicTextData>();
        for (int i = current + 1; i < TopicTextMan.Ins.TextCommandList.Count; i++)
        {
            var data = TopicTextMan.Ins.TextCommandList[i];
            if (data.Command != TopicTextMan.TextCommand.BranchTarget) { return list; }
            list.Add(data);
        }
        return list;
    }

    /// <summary>
    /// リストに含まれるオブジェクトから加算値を適用する
    /// </summary>
    void CheckJung()
    {
        var data = MainSystem.PersonaJung.None;
        for (int i = 0; i < BranchCacheList.Count; i++)
        {
            if (BranchCacheList[i].AccumulateJung != MainSystem.PersonaJung.None)
                data = BranchCacheList[i].AccumulateJung;
        }
        if (data != MainSystem.PersonaJung.None)
            MainSystem.Ins.AddAccumJung(data);
    }

    /// <summary>
    /// True only if the single row passes every condition.
    /// </summary>
    bool CheckIntergity(TopicTextMan.TopicTextData source)
    {
        var data = new List<TopicTextMan.TopicTextData>();
        data.Add(source);
        return BranchFilter(data).Count == 1;
    }

    /// <summary>
    /// 条件項目取得
    /// </summary>
    BranchConditions PerseBranchConditions(string value)
    {
        switch (value)
        {
            case "フラグ":
                return BranchConditions.PLflag;

            case "3感":
                return BranchConditions.Persona3Kan;

            case "外向内向":
                return BranchConditions.Persona2Kou;

            case "ユング":
                return BranchConditions.Jung;

            case "真相恋愛":
                return BranchConditions.TorR;

            case "送信済み話題ID":
                return BranchConditions.SendTopicID;

            case "監視":
                return BranchConditions.CompMntQuest;

            case "済イベント":
                return BranchConditions.CompEvent;

            case "開始EP":
                return BranchConditions.EpisodeStart;

            case "終了EP":
                return BranchConditions.EpisodeEnd;

            case "送信数":
                return BranchConditions.TopicCount;

            case "行動種別":
                return BranchConditions.ActionType;
            default:
                break;
        }
        return BranchConditions._None;
    }

    public enum BranchConditions
    {
        _None,
        PLflag,
        Persona3Kan,
        Persona2Kou,
        Jung,
        TorR,
        SendTopicID,
        CompMntQuest,
        CompEvent,
        EpisodeStart,
        EpisodeEnd,
        TopicCount,
        ActionType,
    }

    /// <summary>
    /// Keeps rows passing CheckBranch, in their original order.
    /// </summary>
    List<TopicTextMan.TopicTextData> BranchFilter(List<TopicTextMan.TopicTextData> source)
    {
        List<TopicTextMan.TopicTextData> result = new List<TopicTextMan.TopicTextData>();
        foreach (var data in source)
        {
            if (CheckBranch(data)) { result.Add(data); }
        }
        return result;
    }

    /// <summary>
    /// Each check gets true for an unset field, so a row passes when every condition it does set
    /// holds.
    /// </summary>
    bool CheckBranch(TopicTextMan.TopicTextData source)
    {
        if (!CheckBranchConditionPersona3Kan(source, true)) { return false; }
        if (!CheckBranchConditionPLflag(source, true)) { return false; }
        if (!CheckBranchConditionPersona2Kou(source, true)) { return false; }
        if (!CheckBranchConditionJung(source, true)) { return false; }
        if (!CheckBranchConditionTorR(source, true)) { return false; }
        if (!CheckBranchConditionSendTopicID(source, true)) { return false; }
        if (!CheckBranchConditionCompMntQuest(source, true)) { return false; }
        if (!CheckBranchConditionCompEvent(source, true)) { return false; }
        if (!CheckBranchConditionEpisodeStart(source, true)) { return false; }
        if (!CheckBranchConditionEpisodeEnd(source)) { return false; }
        if (!CheckBranchConditionTopicCount(source, true)) { return false; }
        if (!CheckBranchConditionActionType(source, true)) { return false; }
        return true;
    }

    /// <summary>
    /// _None fails; other conditions fail when their field is unset, except EpisodeEnd, which has
    /// no noneValue and passes when unset.
    /// </summary>
    bool CheckBranch(TopicTextMan.TopicTextData source, BranchConditions type)
    {
        switch (type)
        {
            case BranchConditions._None:
                return false;
            case BranchConditions.PLflag:
                return CheckBranchConditionPLflag(source, false);
            case BranchConditions.Persona3Kan:
                return CheckBranchConditionPersona3Kan(source, false);
            case BranchConditions.Persona2Kou:
                return CheckBranchConditionPersona2Kou(source, false);
            case BranchConditions.Jung:
                return CheckBranchConditionJung(source, false);
            case BranchConditions.TorR:
                return CheckBranchConditionTorR(source, false);
            case BranchConditions.SendTopicID:
                return CheckBranchConditionSendTopicID(source, false);
            case BranchConditions.CompMntQuest:
                return CheckBranchConditionCompMntQuest(source, false);
            case BranchConditions.CompEvent:
                return CheckBranchConditionCompEvent(source, false);
            case BranchConditions.EpisodeStart:
                return CheckBranchConditionEpisodeStart(source, false);
            case BranchConditions.EpisodeEnd:
                return CheckBranchConditionEpisodeEnd(source);
            case BranchConditions.TopicCount:
                return CheckBranchConditionTopicCount(source, false);
            case BranchConditions.ActionType:
                return CheckBranchConditionActionType(source, false);
            default:
                break;
        }
        return false;
    }

    /// <summary>
    /// PLフラグをどうチェックするか
    /// </summary>
    bool CheckBranchConditionPLflag(TopicTextMan.TopicTextData source, bool noneValue)
    {
        // Looks up the flag by ID in the player flag dictionary.
        if (!source.BranchPLFlagID.HasValue()) { return noneValue; }
        return PlayerMan.Ins.PlayerFlags[source.BranchPLFlagID];
    }

    /// <summary>
    /// 3感をどうチェックするか
    /// </summary>
    bool CheckBranchConditionPersona3Kan(TopicTextMan.TopicTextData source, bool noneValue)
    {
        if (source.Branch3Kan == MainSystem.Persona3Kan.None) { return noneValue; }
        return MainSystem.Ins.IsTop(source.Branch3Kan);
    }

    /// <summary>
    /// 外向内向をどうチェックするか
    /// </summary>
    bool CheckBranchConditionPersona2Kou(TopicTextMan.TopicTextData source, bool noneValue)
    {
        if (source.Branch2Kou == MainSystem.Persona2Kou.None) { return noneValue; }
        return MainSystem.Ins.IsTop(source.Branch2Kou);
    }

    /// <summary>
    /// ユングをどうチェックするか
    /// </summary>
    bool CheckBranchConditionJung(TopicTextMan.TopicTextData source, bool noneValue)
    {
        if (source.BranchJung == MainSystem.PersonaJung.None) { return noneValue; }
        return MainSystem.Ins.IsTop(source.BranchJung);
    }

    /// <summary>
    /// 真相恋愛をどうチェックするか
    /// </summary>
    bool CheckBranchConditionTorR(TopicTextMan.TopicTextData source, bool noneValue)
    {
        if (source.Branch2Type == MainSystem.Persona2Type.None) { return noneValue; }
        return MainSystem.Ins.IsTop(source.Branch2Type);
    }

    /// <summary>
    /// 影響のあった話題IDをどうチェックするか
    /// </summary>
    bool CheckBranchConditionSendTopicID(TopicTextMan.TopicTextData source, bool noneValue)
    {
        if (!source.BranchTopicID.HasValue()) { return noneValue; }
        return TopicMan.Ins.GetTopicState(source.BranchTopicID) == TopicMan.TopicState.Complete;
    }

    /// <summary>
    /// 関連監視クエストIDをどうチェックするか
    /// </summary>
    bool CheckBranchConditionCompMntQuest(TopicTextMan.TopicTextData source, bool noneValue)
    {
        if (!source.BranchMonitorID.HasValue()) { return noneValue; }
        return MonitorQuestMan.Ins.IsComplete(source.BranchMonitorID);
    }

    /// <summary>
    /// 関連EventIDをどうチェックするか
    /// </summary>
    bool CheckBranchConditionCompEvent(TopicTextMan.TopicTextData source, bool noneValue)
    {
        if (!source.BranchSubEventID.HasValue()) { return noneValue; }
        // IDs starting with "su" are checked in the sub-event flags; other IDs are mapped to a
        // scenario ID and its sheet first.
        if (source.BranchSubEventID.StartsWith("su"))
            return AdventureMan.Ins.SubEventFlags[source.BranchSubEventID] == ScenarioMan.FlagProgress.Completed;

        string id = ScenarioMan.Ins.GetIDFromAdvID(source.BranchSubEventID);
        var sheetname = ScenarioMan.Ins.GetSheetName(id);
        return ScenarioMan.Ins.ScenarioFlags[(int)sheetname][id] == ScenarioMan.FlagProgress.Completed;
    }

    /// <summary>
    /// 開始ＥＰをどうチェックするか
    /// </summary>
    bool CheckBranchConditionEpisodeStart(TopicTextMan.TopicTextData source, bool noneValue)
    {
        // Inclusive start and exclusive end: start 2 and end 4 pass episodes 2 and 3.
        if (source.BranchStartEP == -1) { return noneValue; }
        return MainSystem.Ins.EPNowNo >= source.BranchStartEP;
    }

    /// <summary>
    /// 終了ＥＰをどうチェックするか
    /// </summary>
    bool CheckBranchConditionEpisodeEnd(TopicTextMan.TopicTextData source)
    {
        if (source.BranchEndEP == -1) { return true; }
        return MainSystem.Ins.EPNowNo < source.BranchEndEP;
    }

    /// <summary>
    /// 送信数をどうチェックするか
    /// </summary>
    bool CheckBranchConditionTopicCount(TopicTextMan.TopicTextData source, bool noneValue)
    {
        if (!source.BranchSendCountID.HasValue()) { return noneValue; }
        // Passes once the send count for the ID has reached BranchSendCount.
        bool isOK = TopicMan.Ins.SendCounts[source.BranchSendCountID] >= source.BranchSendCount;
        return isOK;
    }

    //行動種別
    // Mfavo	趣味
    //Mfood	飲食
    //Mstu	学習
    //Mgame	ゲーム
    //Ms_jummp	移動
    //Mopen	公開
    //Mname	人名
    //Miori	用事待ち
    //Mny	肯定
    //Mnn	否定
    //Msyuk	習慣
    //Msyum	習慣待ち
    //Msannka	参加
    //Mthink	思索

    bool CheckBranchConditionActionType(TopicTextMan.TopicTextData source, bool noneValue)
    {
        if (!source.BranchAction.HasValue()) { return noneValue; }
        // If either the row's action or the timer's reply type is unset, the caller's noneValue
        // decides.
        if (!MessageTimer.Ins.ReplyType.HasValue()) { return noneValue; }
        return MessageTimer.Ins.ReplyType == source.BranchAction;
    }

    /// <summary>
    /// Dispatches on the parent command: selected replies just jump, automatic branches may display
    /// the target first, and loop targets also record progress.
    /// </summary>
    void ExecBranchTarget(TopicTextMan.TextCommand branch)
    {
        switch (branch)
        {
            case (TopicTextMan.TextCommand.SelectBranch):
            case (TopicTextMan.TextCommand.BranchFixed):
                JumpBranchTarget();
                break;
            case (TopicTextMan.TextCommand.Branch):
            case (TopicTextMan.TextCommand.BranchRandom):
                CreateAndJumpBranchTarget();
                break;
            case (TopicTextMan.TextCommand.BranchLoop):
                LoopBranchTarget();
                break;
            default:
                break;
        }
    }

    void JumpBranchTarget()
    {
        AddFuncDeligateJump();
    }

    /// <summary>
    /// A target row with a sender and text is shown as a send or an incoming line, chosen by its
    /// sender, then jumps; a row lacking either jumps on the next update.
    /// </summary>
    void CreateAndJumpBranchTarget()
    {
        if (!CurrentData.SenderName.HasValue() || !CurrentData.Text.HasValue())
        {
            AddFuncDeligateJump();
            return;
        }
        bool isPlayer = _MessageSystem.IsPlayer(CurrentData.SenderName);
        if (isPlayer)
        {
            SetSend();
            AddFuncDeligateJump();
            return;
        }
        else
        {
            SetIncoming();
            AddFuncDeligateJump();
        }
    }

    /// <summary>
    /// If loop state was lost, for example after a resume reset IsIntoBranchLoop, it is rebuilt
    /// before this target is marked visited.
    /// </summary>
    void LoopBranchTarget()
    {
        if (!IsIntoBranchLoop)
        {
            InitFallBackLoopBranch();
        }
        BranchLoopFlags[CurrentData.BranchTargetID] = true;
        AddFuncDeligateJump();
    }

    /// <summary>
    /// Finds the nearest BranchLoop row above, or row 0 if there is none, and rebuilds flags from
    /// the targets after it as SetBranchLoop does.
    /// </summary>
    void InitFallBackLoopBranch()
    {
        int loopStartIndex = 0;
        for (int i = ProgressIndex - 1; i >= 0; i--)
        {
            if (TopicTextMan.Ins.TextCommandList[i].Command != TopicTextMan.TextCommand.BranchLoop) { continue; }
            loopStartIndex = i; break;
        }
        IsIntoBranchLoop = true;
        BranchCacheList = CollectBranchTarget(loopStartIndex);
        BranchLoopFlags.Clear();
        for (int i = 0; i < BranchCacheList.Count; i++)
        {
            BranchLoopFlags.Add(BranchCacheList[i].BranchTargetID, false);
        }
        CheckPassedFlag();
    }

    /// <summary>
    /// Only Wait with a non-empty command list may start.
    /// </summary>
    bool CanRunning()
    {
        return _StateMachine.CurrentState == State.Wait && (!TopicTextMan.Ins.TextCommandList.isEmpty());
    }

    /// <summary>
    /// Per-run flags reset by both Run and Resume.
    /// </summary>
    void SetupMessageRunning()
    {
        IsFirst = true;
        IsHeNoticed = false;
        IsIntoBranchLoop = false;
        _IsBeforeHisMessage = false;
        _IsChecked_WJ0000 = false;
        PassedID.Clear();
    }

    void SetupMessageResume()
    {
        // A resume at row 0 behaves like a fresh start for reply timing.
        IsFirst = ProgressIndex == 0;
        var noticeIndex = CheckIsHeNoticed();
        CheckIsWJ0000Check(noticeIndex);
    }

    /// <summary>
    /// Scans the passed IDs newest first for a row with a sender other than "&lt;PL_N&gt;"; it
    /// returns that row's index, or -1 when none is found.
    /// </summary>
    int CheckIsHeNoticed()
    {
        for (int i = PassedID.Count - 1; i >= 0; i--)
        {
            var id = PassedID[i];
            var index = IDToIndex(id);
            var command = TopicTextMan.Ins.TextCommandList[index];
            if (!command.SenderName.HasValue()) { continue; }
            if (command.SenderName == "<PL_N>") { continue; }
            IsHeNoticed = true;
            return index;
        }
        IsHeNoticed = false;
        return -1;
    }

    /// <summary>
    /// The once-per-run check counts as done unless no such partner row was found, or the resume
    /// lands exactly on it.
    /// </summary>
    void CheckIsWJ0000Check(int noticeIndex)
    {
        if (noticeIndex == -1 || ProgressIndex == noticeIndex)
        {
            _IsChecked_WJ0000 = false;
        }
        else
        {
            _IsChecked_WJ0000 = true;
        }
    }

    void CheckPassedFlag()
    {
        // Keys are copied first because assigning values while enumerating the dictionary's own
        // key collection is not allowed.
        var keys = new List<string>(BranchLoopFlags.Keys);
        foreach (var key in keys)
        {
            BranchLoopFlags[key] = PassedID.Contains(key);
        }
    }

    /// <summary>
    /// Picks the resume point from the last log entry. An empty log restarts at row 0, and an end
    /// row stays where it is. Otherwise a BranchTargetID is followed first and a JunctionID next;
    /// failing both, the run continues at the following row.
    /// </summary>
    void SetResumeData()
    {
        // この処理の直前にScriptableObject:CurrentTopicをロードしている
        
        if (TopicTextMan.Ins.NowLogData.LogList.isEmpty())
        {
            CurrentData = TopicTextMan.Ins.TextCommandList[0];
            ProgressIndex = 0;
            return;
        }

        // リストの最後のログから再開する
        CurrentData = GetData(TopicTextMan.Ins.NowLogData.LogList.back().ID);
        
        // 終了行なら即終了
        if (CurrentData.IsEnd)
        {
            ProgressIndex = DataToIndex(CurrentData);
            return;
        }
        // ジャンプ先が存在するならそれを使う
        if (CurrentData.BranchTargetID.HasValue())
        {
            CurrentData = GetData(CurrentData.BranchTargetID);
            ProgressIndex = DataToIndex(CurrentData);
            return;
        }
        // ジャンクションがあるならそれを検索する
        if (CurrentData.JunctionID.HasValue())
        {
            CurrentData = GetData(CurrentData.JunctionID);
            ProgressIndex = DataToIndex(CurrentData);
            return;
        }

        ProgressIndex = DataToIndex(CurrentData) + 1;
    }
    /// <summary>
    /// メッセージ読み込みが終わったか
    /// </summary>
    bool CheckMessageEnd()
    {
        if (CurrentData.IsEnd) { return true; }
        if (ProgressIndex >= TopicTextMan.Ins.TextCommandList.Count) { return true; }
        return false;
    }

    bool HasRewardPhase()
    {
        return (RewardVisitID.HasValue() || RewardStillID.HasValue());
    }

    void SetupStateReward_Stamp()
    {
        // スタンプ演出
        State state = State.Reward_Stamp;
        // Queues the quest-clear stamp; the update moves on once it has been released.
        Action begin = () => { InitStamp(); };
        Action update = () =>
        {
            if (IsDispStamp()) {
                _StateMachine.SetState(State.Reward_WaitOpenStill, true); return;
            }
        };
        Action end = () => { _MessageSystem.SetButtonLock(false); };
        _StateMachine.Add(state, begin, update, end);
    }

    void SetupStateReward_WaitOpenStill()
    {
        State state = State.Reward_WaitOpenStill;
        Action begin = () => { _MessageSystem.SetButtonLock(true); };
        Action update = () =>
        {
            // Waits until the still viewer is showing.
            if (StillController.Ins.IsDispStill) {
                _StateMachine.SetState(State.Reward_WaitCloseStill, true);return;
            }
        };
        Action end = () => { _MessageSystem.SetButtonLock(false); };
        _StateMachine.Add(state, begin, update, end);
    }

    void SetupStateReward_WaitCloseStill()
    {
        State state = State.Reward_WaitCloseStill;
        Action begin = () => { _MessageSystem.SetButtonLock(true); };
        Action update = () =>
        {
            // After the still closes: with no visit reward the flow returns to normal. If the
            // visit is already bought, a visit is offered; otherwise a purchase is offered.
            if (StillController.Ins.IsDispStill) { return; }

            if (!RewardVisitID.HasValue())
            {
                _StateMachine.SetState(State.Reward_ReturnNormal, true);
                return;
            }

            if (IsBounghtVisit(RewardVisitID))
            {
                _StateMachine.SetState(State.Reward_ConfirmVisit, true);
                return;
            }

            _StateMachine.SetState(State.Reward_ConfirmBuy, true);
        };
        Action end = () => { _MessageSystem.SetButtonLock(false); };
        _StateMachine.Add(state, begin, update, end);
    }

    void SetupStateReward_ConfirmBuy()
    {
        State state = State.Reward_ConfirmBuy;
        Action begin = () => { _MessageSystem.SetButtonLock(true); InitConfirmBuy(); };
        Action update = () =>
        {
            // The first button leads to the shop and any other tap leads to the purchase-guidance
            // dialog.
            if (!IsDialogTap) { return; }
            if (IsDialogBought)
            {
                _StateMachine.SetState(State.Reward_ShopInfo, true);
                return;
            }
            _StateMachine.SetState(State.Reward_InductionBuy, true);
        };
        Action end = () => {  _MessageSystem.SetButtonLock(false); };

        _StateMachine.Add(state, begin, update, end);
    }

    void SetupStateReward_ShopInfo()
    {
        State state = State.Reward_ShopInfo;
        // The update is empty, so this state is left only through the shop callbacks: back moves
        // to the visit prompt, and either purchase callback returns to the purchase prompt.
        Action begin = () =>
        {
            UISabotStatusBar.OpenOnlyHeader("ショップ");
            System.Action _Back = () =>
            {
                _StateMachine.SetState(State.Reward_ConfirmVisit, true);
            };
            System.Action _BuyPremium = () =>
            {
                _StateMachine.SetState(State.Reward_ConfirmBuy, true);
            };
            System.Action _BuyDiamond = () =>
            {
                _StateMachine.SetState(State.Reward_ConfirmBuy, true);
            };
            var data = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(RewardVisitID);
            UIShopInfo.OpenShop(data, _Back, _BuyPremium, _BuyDiamond, false);
        };
        Action update = () => { };
        // Closes the shop and restores the corner button whichever callback left this state.
        Action end = () => {
            UIShopInfo.Close();
            _MessageSystem.SetCornerButton();
        };

        _StateMachine.Add(state, begin, update, end);
    }

    void SetupStateReward_ConfirmVisit()
    {
        State state = State.Reward_ConfirmVisit;
        Action begin = () => { _MessageSystem.SetButtonLock(true); InitConfirmVisit(); };
        Action update = () =>
        {
            // Accepting moves to the visit; declining shows the location guidance.
            if (!IsDialogTap) { return; }
            if (IsDialogVisit) {
                _StateMachine.SetState(State.Reward_GoToVisit, true);
                return;
            }
            _StateMachine.SetState(State.Reward_GuideLocate, true);
        };
        Action end = () => {  _MessageSystem.SetButtonLock(false); };

        _StateMachine.Add(state, begin, update, end);
    }

    void SetupStateReward_GoToVisit()
    {
        State state = State.Reward_GoToVisit;

        // With no transition out, the machine stays here; the flag set by InitGoVisit leads the
        // later Resume into Reward_WaitReturnVisit.
        Action begin = () => { InitGoVisit(); };
        Action update = () => { };
        Action end = () => { };
        
        _StateMachine.Add(state, begin, update, end);
    }

    void SetupStateReward_WaitReturnVisit()
    {
        State state = State.Reward_WaitReturnVisit;
        // After a visit the run is resumed on a fresh pass, so reward IDs are read again. The end
        // line and stamp are re-queued; IsEndWait and the Result EndCheck are cleared because this
        // state polls IsDispStamp itself.
        Action begin = () =>
        {
            _MessageSystem.SetButtonLock(true);
            RewardStillID = _MessageSystem.GetHasStillReward(CurrentTopicID);
            RewardVisitID = GetHasVisitReward();
            InitResult();
            IsEndWait = false;
            InitStamp();
            _EndCheck = null;
        };
        Action update = () => {
            // The end line and stamp go out together; the flow then moves to the location guidance
            // once messages can be entered.
            if (!IsDispStamp()) { return; }
            if (_MessageSystem.IsEnterMessage)
            {
                _StateMachine.SetState(State.Reward_GuideLocate, true); return;
            }
        };
        Action end = () => { _MessageSystem.SetButtonLock(false); };
        _StateMachine.Add(state, begin, update, end);
    }

    void SetupStateReward_InductionBuy()
    {
        // 誘導購入
        State state = State.Reward_InductionBuy;
        Action begin = () => { _MessageSystem.SetButtonLock(true); InitInductionBuy(); };
        Action update = () =>
        {
            if (!IsDialogTap) { return; }
            // Any closing tap returns to normal.
            _StateMachine.SetState(State.Reward_ReturnNormal, true); 
        };
        Action end = () => { _MessageSystem.SetButtonLock(false); };

        _StateMachine.Add(state, begin, update, end);
    }

    void SetupStateReward_GuideLocate()
    {
        // 誘導位置
        State state = State.Reward_GuideLocate;
        Action begin = () => { _MessageSystem.SetButtonLock(true); InitGuideLocate(); };
        Action update = () =>
        {
            if (!IsDialogTap) { return; }
            _StateMachine.SetState(State.Reward_ReturnNormal, true);
        };
        Action end = () => { _MessageSystem.SetButtonLock(false); };

        _StateMachine.Add(state, begin, update, end);
    }

    void SetupStateReward_ReturnNormal()
    {
        // 通常画面に戻る
        State state = State.Reward_ReturnNormal;
        Action begin = () => { _MessageSystem.SetButtonLock(true); };
        // Finishes the run and moves to Wait on its first update.
        Action update = () => { ReturnNormal(); };
        Action end = () => { _MessageSystem.SetButtonLock(false); };

        _StateMachine.Add(state, begin, update, end);
    }

    void InitStamp()
    {
        _MessageSystem.SetButtonLock(true);
        // The quest name comes from the quest linked to the current topic, and the stamp carries
        // the still reward ID.
        string questName = MonitorQuestMan.Ins.GetQuestDataList(_MessageSystem.GetQuestID(CurrentTopicID)).QuestName;
        var messageData = MessageData.CreateQuestClear(questName, RewardStillID);
        // かなり雑
        MsgTask.push_back(messageData);
        CountTime = ClearTime;
        SoundMan.RequestSE(SoundDefine.SEList.UI_SABOCHAN_VOICE);
    }

    /// <summary>
    /// Waits until messages can be entered, then runs the ClearTime countdown and flushes the whole
    /// queue.
    /// </summary>
    bool IsDispStamp()
    {
        if (!_MessageSystem.IsEnterMessage) { return false; }
        if (ExecMessageTask(ref CountTime, true)) { return true; }
        return false;
    }

    bool IsBounghtVisit(string RewardVisitID)
    {
        return Singleton<ShopItemMan>.Ins.IsBuyFromEtcID(RewardVisitID);
    }

    void InitConfirmBuy()
    {
        string id = "dia_1200";
        string questName = MonitorQuestMan.Ins.GetQuestDataList(_MessageSystem.GetQuestID(CurrentTopicID)).QuestName;
        DialogSystem.ButtonEvents buttons = new DialogSystem.ButtonEvents();
        // Flags are cleared before the dialog opens so a tap from an earlier dialog is not read as
        // an answer.
        IsDialogTap = false;
        IsDialogBought = false;
        buttons.button0event = () => {
            Debug.Log("課金処理");
            IsDialogTap = true;
            IsDialogBought = true;
        };
        buttons.button1event = () => {
            IsDialogTap = true;
            IsDialogBought = false;
        };
        Singleton<DialogSystem>.Ins.CreateDialog(id, buttons, string.Empty, questName);
    }

    void InitConfirmVisit()
    {
        string id = "dia_1201";
        string questName = MonitorQuestMan.Ins.GetQuestDataList(_MessageSystem.GetQuestID(CurrentTopicID)).QuestName;
        DialogSystem.ButtonEvents buttons = new DialogSystem.ButtonEvents();
        IsDialogTap = false;
        IsDialogVisit = false;
        buttons.button0event = () => {
            IsDialogTap = true; IsDialogVisit = true; };
        buttons.button1event = () => { IsDialogTap = true; };
        Singleton<DialogSystem>.Ins.CreateDialog(id, buttons, string.Empty, questName);
    }
    
    void InitGoVisit()
    {
        // Read by Resume when the run restarts after the visit.
        UIMan.IsSpVisitFromMessage = true;
        SABOT_OS.RequestStateChange(SABOT_OS.State.Messenger);
        VisitTableMan.Ins.StartGalleryVisit(RewardVisitID);
    }

    void InitInductionBuy()
    {
        string id = "dia_1202";
        DialogSystem.ButtonEvents buttons = new DialogSystem.ButtonEvents();
        IsDialogTap = false;
        buttons.buttonCancel = () => { IsDialogTap = true; };
        Singleton<DialogSystem>.Ins.CreateDialog(id, buttons, string.Empty, string.Empty);
    }

    void InitGuideLocate()
    {
        string id = "dia_1203";
        DialogSystem.ButtonEvents buttons = new DialogSystem.ButtonEvents();
        IsDialogTap = false;
        buttons.buttonCancel = () => { IsDialogTap = true; };
        Singleton<DialogSystem>.Ins.CreateDialog(id, buttons, string.Empty, string.Empty);
    }

    void ReturnNormal()
    {
        // Handlers are cleared so none run on a later entry to ExecData before ExecNext resets
        // them.
        _EndCheck = null;
        _Func = null;
        MesssageFinish();
        _StateMachine.SetState(State.Wait, true);
    }
}
