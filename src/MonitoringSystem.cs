/*
 * Drives a monitored character through a queue of motion set IDs read from table data, switching
 * between ordinary time-zone play and priority events (scenario event, gift acceptance, after-bath
 * play). When the player finishes a motion set, GetNextMotion clears that set's tweet and balloon
 * and dispatches on currentActionType. The general branch either starts the pending priority event
 * at the front of eventTaskList or refills generalMotionSetTask and pops its front as the current
 * set. Update calls TweetCheck once per set at the player's tweet timing, which shows tweets and
 * caches the topic IDs used by balloons and GetTopic. SceneStart, SceneEnd and TimeChange reload
 * tables, close pending events through ExitSPEvent and rebuild the queue.
 */
using AB;
using static MainSystem;
using static SoundDefine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;

public class MonitoringSystem : SingletonExcel<MonitoringSystem>, ISceneEventHandler, ITimeChangeHandler
{
    const string CharaPrefabFirst = "Prefabs/Monitoring/M_hm101";
    const string CharaPrefabSecond = "Prefabs/Monitoring/M_hm102";

    /// <summary>
    /// The general queue is refilled while its count is at most this value, so a refill leaves
    /// StackMotionSetNum + 1 IDs queued, five with the value 4.
    /// </summary>
    const int StackMotionSetNum = 4;
    // ステート
    public enum ActionType
    {
        ScenarioEvent = 0,
        ___GiftAccept,
        _PriorityBath,
        ______General
    }
    //□ プロパティ  ///////////////////////////////////////
    // リードされるべき行動の時間枠チェック
    public bool isGetTopicFlag { get; private set; }

    // シナリオイベント終了チェック
    public bool isScenarioEventEnd { get; private set; }

    // 現在のモーションセット
    public string CurrentMotionSetID { get; private set; }

    /// <summary>
    /// Table row of the current set, whose tweet and topic IDs TweetCheck reads outside scenario
    /// and gift play.
    /// </summary>
    [SerializeField]
    [Header("現在のモーションセットデータ（管理テーブル上）")]
    private MonitoringExcelData.MotionSetInTable CurrentMotionSetManageTable;

    /// <summary>
    /// For general, scenario and bath play this is the current set's row found by GetMotionIndex
    /// (-1 when absent); during gift acceptance it is a plain counter into the gift table. Bath and
    /// gift completion both compare it with the last row.
    /// </summary>
    [SerializeField]
    [Header("管理テーブル上での添え字")]
    int CurrentMotionSetProgressIndex;

    // モニタシーン管理
    public SceneController MonitoringSceneController { get; private set; }
    
    /// <summary>
    /// Set by every Initialize and CheckNextMotion method.
    /// </summary>
    public ActionType currentActionType { get; private set; }

    /// <summary>
    /// Pending priority events, front first; the front one is the event running or about to run,
    /// and it is popped when that event completes or when ExitSPEvent drains the list.
    /// </summary>
    [SerializeField]
    List<ActionType> eventTaskList = new List<ActionType>();

    /// <summary>
    /// Used as a deque: RequestMotionSet and InteruptMotionSet push to the front, refills push to
    /// the back, and ParseGEMotion pops the front into CurrentMotionSetID.
    /// </summary>
    [SerializeField]
    List<string> generalMotionSetTask = new List<string>();

    /// <summary>
    /// True from GetTopic until its dialog closes; while set, GetTopic and TweetCheck return at
    /// once.
    /// </summary>
    bool _IsBalloonEvent = false;
    public GameObject EffectObj { get; private set; }

    /// <summary>
    /// 現在のイベントテーブル
    /// </summary>
    public MonitoringExcelData.EPMotionTable CurrentEPTable; // 外から見て、イビヘイビアの読み込んでいるテーブル

    /// <summary>
    /// 時間帯イベントテーブル
    /// </summary>
    MonitoringExcelData.MotionManageTable CurrentTimeZoneTable;

    /// <summary>
    /// 風呂イベントテーブル
    /// </summary>
    MonitoringExcelData.MotionManageTable BathTable;

    /// <summary>
    /// Reset by TimeChange and set by FirstEnterAtTimezone, so that method's rebuild runs only on
    /// the first SceneStart after a time change.
    /// </summary>
    [SerializeField]
    bool isSceneEnter; // per Timezoneでのシーンへの移行初回なら true
    /// <summary>
    /// Set by Update before TweetCheck and cleared by FinalizeCurrentMotionSet, so the tweet check
    /// runs at most once per motion set.
    /// </summary>
    bool isChecked;
    /// <summary>
    /// Topic ID and reaction text ID cached from the row whose tweet was shown; the topic ID keys
    /// the balloon removed on finalize and time change, and both feed CreateTopicIconByTweet.
    /// </summary>
    string _TopicIDByHisMuttered = string.Empty;
    string _TextIDAtReactionForHisMuttered = string.Empty;

    /// <summary>
    /// 生成されて配置されたキャラアニメ
    /// </summary>
    public MonitorPlayerController MonitorPlayer { get; private set; }
    public MainSystem.Character PlayerCharacterType { get;  private set; }

    /// <summary>
    /// 想起エフェクト
    /// </summary>
    GameObject CreatedEffect;   // 生成されて配置された想起エフェクト

    public UIMntTextWindowController TextArea { get; private set; }

    public string DefalutCosNo { get; private set; }

    /// <summary>
    /// Set from outside through SetIsUserKnowNextAction; while true, FirstEnterAtTimezone keeps the
    /// current queue. SceneStart and TimeChange clear it.
    /// </summary>
    bool _IsUserKnowNextAction = false;   // ユーザが次に流れる行動を知っているか（タイムゾーン移行、起動した直後以外はそれは崩れ、最後に始原の巡りが入る）
    void Awake()
    {
        // A second instance destroys its whole GameObject and stops before looking up any
        // references.
        if (this != Singleton<MonitoringSystem>.Ins)
        {
            Destroy(this.gameObject);
            return;
        }
        // The scene controller, text window and Effect object are found relative to this object's
        // parent, so the component must sit under the scene root that holds them.
        MonitoringSceneController = GetComponentInParent<SceneController>();
        TextArea = transform.parent.GetComponentInChildren<UIMntTextWindowController>();
        EffectObj = transform.parent.FindChild("Effect").gameObject;
    }

    // Use this for initialization
    void Start()
    {
        // The tables must be loaded before the queue is built, because InitStockGeneralMotionSet
        // picks its start rows from CurrentTimeZoneTable.
        LoadMotionTable();
        CreateCharactor();
        InitStockGeneralMotionSet();
    }

    void Update()
    {
        // While the tutorial description is up, isChecked stays false, so the check fires on a
        // later frame once the description closes, provided the tweet timing still holds.
        if(MonitorPlayer.IsTweetTiming() && isChecked == false)
        {
            if (TutorialController.isDescription == false)
            {
                isChecked = true;
                TweetCheck();
            }
        }
    }

    void OnDestroy()
    {
        // Leaving the scene completes any pending priority events, so their end calls reach
        // ScenarioMan and MonitoringGiftList.
        ExitSPEvent();
    }

    #region モーションセットテーブル操作
    /// <summary>
    /// 現在のモーションセットの終了
    /// </summary>
    public void GetNextMotion()
    {
        // The finished set's balloon and tweet are removed and the once-per-set tweet check is
        // re-armed before the next set is chosen.
        FinalizeCurrentMotionSet();

        switch(currentActionType)
        {
            case ActionType.ScenarioEvent:
                CheckNextMotionScenarioEvent();
                return;
            case ActionType.___GiftAccept:
                CheckNextMotionGiftAccept();
                return;
            case ActionType._PriorityBath:
                CheckNextMotionPriorityBath();
                return;
            case ActionType.______General:
                CheckNextMotionGeneral();
                return;
            default:
                Debug.Log("currentActionTypeエラー " + currentActionType.ToString());
                return;
        }
    }

    /// <summary>
    /// 次のモーションを指定する
    /// </summary>
    /// <param name="kmsid">モーションセットID</param>
    public void RequestMotionSet(string kmsid)
    {
        // Unknown IDs, and IDs equal to the current set or the queue front, are ignored.
        if(false == Singleton<MonitoringExcelData>.Ins.ContainMotionSet(kmsid))
        {
            return;
        }

        if(hasSameMotionCurrentAndNext(kmsid))
        {
            return;
        }

        Debug.Log(Deque.front(generalMotionSetTask) + " => " + kmsid);
        // Pushed to the front, the request is the next ID ParseGEMotion pops, ahead of the
        // refilled sets.
        Deque.push_front(generalMotionSetTask, kmsid);
    }

    /// <summary>
    /// 強制的にモーションを途中で変更する
    /// </summary>
    /// <param name="kmsid">モーションセットID</param>
    public void InteruptMotionSet(string kmsid, bool isCurrentMotionAddNext = true)
    {
        if (false == Singleton<MonitoringExcelData>.Ins.ContainMotionSet(kmsid))
        {
            return;
        }

        if (hasSameMotionCurrentAndNext(kmsid))
        {
            return;
        }

        // With the default true, the interrupted set goes back to the queue front and plays again
        // after the interrupting one; with false it is dropped.
        if(isCurrentMotionAddNext)
        {
            Deque.push_front(generalMotionSetTask, CurrentMotionSetID);
        }
        CurrentMotionSetID = kmsid;
        // The new set's own row (tweets and topics) is taken. The progress index stays on the
        // interrupted set's row, from which the table walk goes on.
        SetCurrentMotionManageTable(GetMotionIndex(kmsid, currentActionType), currentActionType);
    }
    #endregion モーションセットテーブル操作

    #region 監視UIボタン反映
    /// <summary>
    /// UIから戻るボタン
    /// </summary>
    public void OnReturn()
    {
        Singleton<CornerButton>.Ins.setButtonsLock(true);
        SceneMan.Change(SceneMan.Scene.MainMenu);

        Singleton<MainSystem>.Ins.AddSceneHistory("MainMenu");
        Singleton<SABOT_OS>.Ins.ReturnMainMenu();
    }

    /// <summary>
    /// 現在の返信の種類をテーブルから引っ張ってくる
    /// </summary>
    /// <returns></returns>
    public string GetCurrentReplyType()
    {
        // An eating motion answers with its own reply type; any other set answers with the queued
        // next set's type, e.g. queue [B, C] gives B's reply type.
        if(Singleton<MonitoringExcelData>.Ins.GetMotionSet(CurrentMotionSetID).isEatingMotion)
        { 
            return Singleton<MonitoringExcelData>.Ins.GetMotionSet(CurrentMotionSetID).ReplyType;
        }

        if(false == Deque.isEmpty(generalMotionSetTask))
        {
            return Singleton<MonitoringExcelData>.Ins.GetMotionSet(Deque.front(generalMotionSetTask)).ReplyType;
        }

        // With no eating motion and an empty queue, an error is logged and an empty type is
        // returned.
        Debug.LogError("返信タイプ取得エラー");
        return string.Empty;
    }

    /// <summary>
    /// 想起エフェクトの生成
    /// </summary>
    /// <param name="pos"></param>
    public void SetEffect(string id)
    {
        if(EffectObj == null)
        {
            return;
        }

        // One effect exists at a time, named after its ID: the same ID keeps the existing one, a
        // different ID destroys it first.
        if(CreatedEffect != null)
        {
            if(id != CreatedEffect.name)
            {
                RemoveEffect();
            }
            else
            {
                // 既に生成されている
                return;
            }
        }

        string path = "Prefabs/Effects/" + id;
        Debug.Log("Create " + path);
        var obj = UnityEngine.Object.Instantiate(AssetBundleManager.LoadAsset(path)) as GameObject;
        CreatedEffect = obj;
        CreatedEffect.name = id;
        // Parenting with false keeps the prefab's local transform under the Effect object.
        CreatedEffect.transform.SetParent(EffectObj.transform, false);
    }

    /// <summary>
    /// たまに残るエフェクトの概念を排除する
    /// </summary>
    public void RemoveEffect()
    {
        if(CreatedEffect != null)
        {
            UnityEngine.GameObject.Destroy(CreatedEffect);
        }
    }

    public MonitoringExcelData.MotionSet GetCurrentMotionSet()
    {
        return Singleton<MonitoringExcelData>.Ins.GetMotionSet(CurrentMotionSetID);
    }

    public void SetIsUserKnowNextAction()
    {
        _IsUserKnowNextAction = true;
    }

    public bool IsScenarioEvent()
    {
        return currentActionType == ActionType.ScenarioEvent;
    }

    public bool IsBalloonEvent()
    {
        return _IsBalloonEvent;
    }

    public void ClearTweetAtMobile()
    {
        FinalizeCurrentMotionSet();
    }
    #endregion 監視UIボタン反映
    #region 内部処理
    /// <summary>
    /// モーションテーブル再展開
    /// </summary>
    void LoadMotionTable()
    {
        // テーブル展開
        CurrentEPTable = Singleton<MonitoringExcelData>.Ins.GetCurrentEPTable();
        // Fills both CurrentTimeZoneTable and BathTable from the ID that the just-read
        // CurrentEPTable gives for the current time zone; reading the EP table first is what makes
        // that ID and the costume number current.
        Singleton<MonitoringExcelData>.Ins.GetCurrentMotionManageTable(ref CurrentTimeZoneTable, ref BathTable, GetCurrentTimeZoneMotionTableID());
        DefalutCosNo = GetCurrentTimeZoneCostumeNo();
    }

    /// <summary>
    /// キャラ生成
    /// </summary>
    void CreateCharactor()
    {
        var loadstart = Time.realtimeSinceStartup;
        // The player is not spawned from the prefab paths; the MonitorPlayerController already in
        // the scene is taken and moved under this object's parent. With none found the method
        // returns and MonitorPlayer stays null.
        MonitorPlayer = FindObjectOfType<MonitorPlayerController>();
        if(MonitorPlayer == null)
        {
            return;
        }
        var loadtime = Time.realtimeSinceStartup - loadstart;

        MonitorPlayer.SetDefaultCostume();

        MonitorPlayer.transform.SetParent(this.transform.parent, false);

        SetMotion();
    }

    /// <summary>
    /// モーション設定
    /// </summary>
    void SetMotion()
    {

    }

    /// <summary>
    /// 現在の主人公均しの確認
    /// </summary>
    /// <returns></returns>
    string GetCharactorPrefab()
    {
        // CharacterNoNow 0 and 1 map to the two prefab paths and set PlayerCharacterType; any
        // other value returns an empty path and leaves PlayerCharacterType as it was.
        switch (Singleton<MainSystem>.Ins.CharacterNoNow)
        {
            case 0:
                PlayerCharacterType = Character.First;
                return CharaPrefabFirst;
            case 1:
                PlayerCharacterType = Character.Second;
                return CharaPrefabSecond;
            default:
                return string.Empty;
        }
    }


    string GetCurrentTimeZoneMotionTableID()
    {
        // Morning, Afternoon and Night take their IDs from CurrentEPTable; Num and Both log an
        // error and give an empty ID.
        switch (Singleton<MainSystem>.Ins.TimeZoneNow)
        {
            case MainSystem.TimeZone.Morning:
                return CurrentEPTable.MorningTableID;
            case MainSystem.TimeZone.Afternoon:
                return CurrentEPTable.AfternoonTableID;
            case MainSystem.TimeZone.Night:
                return CurrentEPTable.NightTableID;
            case MainSystem.TimeZone.Num:
            case MainSystem.TimeZone.Both:
            default:
                Debug.LogError("GetCurrentTimeZoneMotionTableID MainSystem.Ins.TimeZoneNowが不正です " + Singleton<MainSystem>.Ins.TimeZoneNow.ToString());
                return string.Empty;
        }
    }

    string GetCurrentTimeZoneCostumeNo()
    {
        // Same mapping as the table ID, for the default costume number stored in DefalutCosNo.
        switch (Singleton<MainSystem>.Ins.TimeZoneNow)
        {
            case MainSystem.TimeZone.Morning:
                return CurrentEPTable.MorningCostume;
            case MainSystem.TimeZone.Afternoon:
                return CurrentEPTable.AfternoonCostume;
            case MainSystem.TimeZone.Night:
                return CurrentEPTable.NightCostume;
            case MainSystem.TimeZone.Num:
            case MainSystem.TimeZone.Both:
            default:
                Debug.LogError("GetCurrentTimeZoneCostumeNo MainSystem.Ins.TimeZoneNowが不正です " + Singleton<MainSystem>.Ins.TimeZoneNow.ToString());
                return string.Empty;
        }
    }

    void FinalizeCurrentMotionSet()
    {
        // The balloon is removed by the cached topic ID, so this has to run before the ID is
        // cleared.
        Singleton<UITalkBalloonController>.Ins.RemoveBalloon(_TopicIDByHisMuttered);
        TextArea.TextCancel(UIMntTextWindowController.WindowType.HisTweet);
        _TopicIDByHisMuttered = string.Empty;
        isChecked = false;
        isGetTopicFlag = false;
    }

    void InitStockGeneralMotionSet()
    {
        // Starting from an empty queue, the loop draws random start rows until one gives a
        // playable ID; that ID becomes the first set to play.
        generalMotionSetTask.Clear();
        currentActionType = ActionType.______General;

        do
        {
            string mtbmsid = GetFirstMotionSet(CurrentTimeZoneTable);
            if(mtbmsid != string.Empty)
            {
                Deque.push_back(generalMotionSetTask, mtbmsid);
            }
        } while(Deque.isEmpty(generalMotionSetTask));

        // SetGeneralMotion then resumes from the table row of that start ID, so the rest of the
        // queue follows table order after it.
        SetGeneralMotion(MonitoringSystem.ActionType.______General);
    }

    string GetFirstMotionSet(MonitoringExcelData.MotionManageTable table)
    {
        // Only rows flagged isStart are candidates; ToList does not return null, so a table
        // without start rows reaches the return below with an empty result.
        List<MonitoringExcelData.MotionSetInTable> lst = table.MotionSetTable.Where(ms => ms.isStart).ToList();
        if (lst == null)
        {
            Debug.LogWarning("GetFirstGeneralMotion : 始点が見つかりませんでした。");
            return string.Empty;
        }

        while (false == Deque.isEmpty(lst))
        {
            // Each pass draws a start row with pop_random; a row that gives no playable set leads
            // to the next draw, and an exhausted list returns empty.
            var mstData = lst.pop_random();
            if (false == mstData.GroupID.HasValue())
            {
                // GroupID 設定なし
                if(IsCanMotion(mstData.MotionSetID))
                {
                    return mstData.MotionSetID;
                }
                continue;
            }
            else
            {
                // GroupID 設定あり
                string randomMotionID = GetMotionFromGroupID(table.MotionSetTable, mstData);
                // For a grouped start row, any playable member of its group may be returned, not
                // necessarily the start row itself.
                if(false == randomMotionID.HasValue())
                {
                    continue;
                }
                return randomMotionID;
            }


        }
        return string.Empty;
    }

    string GetMotionFromGroupID(List<MonitoringExcelData.MotionSetInTable> table, MonitoringExcelData.MotionSetInTable mstData)
    {
        // Members are matched by GroupID across the whole table, not only among start rows, and
        // only playable ones are drawn; with none playable the caller gets an empty string.
        var selected = table.Where(ms => ms.GroupID == mstData.GroupID);
        // ひとつは再生可能でなければならない
        var checkCanPlay = selected.Where(ms => IsCanMotion(ms.MotionSetID)).ToList();
        if(Deque.isEmpty(checkCanPlay))
        {
            return string.Empty;
        }

        return checkCanPlay.Random().MotionSetID;
    }

    void SetGeneralMotion(MonitoringSystem.ActionType type = MonitoringSystem.ActionType.______General)
    {
        // Gift and bath play fill from their own tables (SetCurrentMotionSetGift, SetBathMotion),
        // so this filler does nothing for them.
        if (type == ActionType._PriorityBath || type == ActionType.___GiftAccept)
        {
            return;
        }

        // The walk resumes after the row of the newest queued ID found in the table. With none
        // found it starts from the last row, and because GetGeneralMotion advances before reading,
        // row 0 is read first.
        int startindex = GetIndexLastStack(generalMotionSetTask, type);
        if (startindex < 0)
        {
            // 何も積まれていなければ
            startindex = CurrentTimeZoneTable.MotionSetTable.Count - 1;
        }

        // An empty result has already advanced the index, so continue tries the next row; the loop
        // ends once the queue holds StackMotionSetNum + 1 IDs.
        while (generalMotionSetTask.Count <= StackMotionSetNum)
        {
            var pushMotionID = GetGeneralMotion(ref startindex, type);
            if(pushMotionID == string.Empty)
            {
                continue;
            }

            Deque.push_back(generalMotionSetTask, pushMotionID);
        }
    }

    int GetIndexLastStack(List<string> kmsList, MonitoringSystem.ActionType type)
    {
        if (Deque.isEmpty(kmsList))
        {
            return -1;
        }

        // 一番後ろからループ
        for (int i = kmsList.Count - 1; i >= 0; i--)
        {
            // 識別idに合致するものから添え字を取ってくる
            int index = GetMotionIndex(kmsList[i], type);
            if (index == -1)
            {
                continue;
            }

            return index;
        }

        return -1;
    }

    int GetMotionIndex(string id, MonitoringSystem.ActionType type)
    {
        // Only _PriorityBath searches BathTable; every other type, ScenarioEvent and ___GiftAccept
        // included, searches the time-zone table. The first matching row wins, so a set listed
        // twice maps to its first row.
        var List = type == ActionType._PriorityBath ? BathTable.MotionSetTable : CurrentTimeZoneTable.MotionSetTable;

        for(int i=0; i<List.Count;i++)
        {
            if (id == List[i].MotionSetID)
            {
                return i;
            }
        }

        return -1;
    }

    string GetGeneralMotion(ref int index, MonitoringSystem.ActionType type)
    {
        var List = type == ActionType._PriorityBath ? BathTable.MotionSetTable : CurrentTimeZoneTable.MotionSetTable;

        // The index advances with wraparound before the read, so the walk is cyclic: with 4 rows,
        // index 3 moves to 0 and row 0 is read.
        var prevMTBMstData = List[index];        // 選ばれる前に値を作っておく
        index = (index + 1) % List.Count;
        var nextMTBMstData = List[index];

        // 次に選ぶべき値
        // groupIDが設定されていない
        if(false == nextMTBMstData.GroupID.HasValue())
        {
            // Unplayable ungrouped rows are skipped by recursing; the shared ref index carries
            // each advance back to the caller.
            if(IsCanMotion(nextMTBMstData.MotionSetID) == false)
            {
                return GetGeneralMotion(ref index, type);
            }
            return nextMTBMstData.MotionSetID;
        }
        else
        {
            // groupIDが両方設定されていて、かつ同じなら
            if(prevMTBMstData.GroupID.HasValue() && prevMTBMstData.GroupID == nextMTBMstData.GroupID)
            {
                return GetGeneralMotion(ref index, type);
            }

            // May return an empty string when no member of the group is playable; callers treat
            // that as a skipped slot.
            return GetMotionFromGroupID(List, nextMTBMstData);
        }
    }

    bool PriorityMotionSetCheck()
    {
        bool isEvent = false;

        Debug.Log("優先イベント行動発生チェック");
        // eventTaskList is rebuilt from current state: a running monitor scenario event goes
        // first, and a gift request or after-bath flag adds one entry after it.
        eventTaskList.Clear();

        if (Singleton<ScenarioMan>.Ins.IsRunMonitorEvent)
        {
            Debug.Log("シナリオイベント行動");
            Deque.push_back(eventTaskList, ActionType.ScenarioEvent);
            isEvent = true;
        }

        // Returning here means the bath flag is not checked in the same call, so a gift request
        // takes precedence and the list holds at most two entries.
        if (hasGiftAndTimeOK())
        {
            Debug.Log("差し入れ受け取り行動");
            Deque.push_back(eventTaskList, ActionType.___GiftAccept);
            return true;
        }

        if(Singleton<MonitoringGiftList>.Ins.IsBathPriority)
        {
            Debug.Log("風呂上り優先行動");
            Deque.push_back(eventTaskList, ActionType._PriorityBath);
            return true;
        }

        return isEvent;
    }

    bool CanRunningPriorityMotion()
    {
        // A pending event starts only while the monitor scene has focus; otherwise general play
        // continues and the event stays queued for a later GetNextMotion.
        if(MonitoringSceneController.IsFocus == false)
        {
            return false;
        }

        if(Deque.isEmpty(eventTaskList))
        {
            return false;
        }

        return true;
    }

    void SetCurrentMotionSet(string name, ActionType type)
    {
        CurrentMotionSetID = name;
        // The progress index becomes the set's row in its table, -1 when absent; an out-of-range
        // index leaves the previous manage-table row in place.
        CurrentMotionSetProgressIndex = GetMotionIndex(name, type);
        SetCurrentMotionManageTable(CurrentMotionSetProgressIndex, type);
    }

    void SetCurrentMotionManageTable(int index, ActionType type)
    {
        var List = type == ActionType._PriorityBath ? BathTable : CurrentTimeZoneTable;
        if (index < 0 || index >= List.MotionSetTable.Count)
        {
            return;
        }

        CurrentMotionSetManageTable = List.MotionSetTable[index];
    }
    void ParseGEMotion(MonitoringSystem.ActionType type)
    {
        // Every caller fills the queue just before this pop, so the front exists here.
        string mtbid = Deque.pop_front(generalMotionSetTask);
        SetCurrentMotionSet(mtbid, type);
    }

    void ParseSPMotion()
    {
        // Only the front entry is started; scenario, gift and bath entries stay in eventTaskList
        // until their CheckNextMotion branch pops them on completion.
        ActionType type = Deque.front(eventTaskList);
        switch (type)
        {
            case ActionType.ScenarioEvent:
                InitializeScenarioEvent();
                break;

            case ActionType.___GiftAccept:
                InitializeGiftAccept();
                break;

            case ActionType._PriorityBath:
                InitializePriorityBath();
                break;

            case ActionType.______General:
                InitializeGeneral();
                break;
            default:
                Debug.LogError("優先イベント解釈で処理できない値が入力されました。 [" + type + "]");
                break;
        }
    }
    #endregion 内部処理
    #region モーションセットチェック
    bool IsCanMotion(string motid)
    {
        return Singleton<MonitoringExcelData>.Ins.GetMotionSet(motid).IsPlayableMotion();
    }

    bool hasSameMotionCurrentAndNext(string MotionSetID)
    {
        // Only the queue front and the current set are compared; a match deeper in the queue does
        // not count.
        return Deque.front(generalMotionSetTask) == MotionSetID || CurrentMotionSetID == MotionSetID;
    }

    #endregion モーションセットチェック
    #region 優先イベント制御
    #region シナリオイベント
    void InitializeScenarioEvent()
    {
        // Corner buttons and the camera stay locked for the whole scenario event;
        // CheckNextMotionScenarioEvent releases them once isScenarioEventEnd is set.
        Singleton<CornerButton>.Ins.setButtonsLock(true);
        Singleton<CornerButton>.Ins.setVisible(false);
        currentActionType = ActionType.ScenarioEvent;
        isScenarioEventEnd = false;

        // The queue is rebuilt from the time-zone table, dropping any sets queued for general
        // play.
        generalMotionSetTask.Clear();
        SetGeneralMotion(MonitoringSystem.ActionType.ScenarioEvent);
        ParseGEMotion(MonitoringSystem.ActionType.ScenarioEvent);

        Singleton<CameraChanger>.Ins.SetCameraLock(true);
    }

    void CheckNextMotionScenarioEvent()
    {
        // isScenarioEventEnd is set by the tap action from CreateScenarioEventFunction; until then
        // the event keeps cycling through its queued sets.
        if (isScenarioEventEnd)
        {
            Singleton<ScenarioMan>.Ins.CheckEventEndProc(true);
            Singleton<UITalkBalloonController>.Ins.BalloonDrawUpdate();
            Singleton<CornerButton>.Ins.setButtonsLock(false);
            Singleton<CornerButton>.Ins.setVisible(true);

            // Tables are reread after the event, and the finished entry is popped before
            // CheckNextMotionGeneral, which may then start the next pending priority event.
            LoadMotionTable();
            Deque.pop_front(eventTaskList);

            generalMotionSetTask.Clear();
            CheckNextMotionGeneral();
            Singleton<UITalkBalloonController>.Ins.BalloonDrawUpdate();

            Singleton<CameraChanger>.Ins.SetCameraLock(false);
            SaveDataManager.I.SaveMainMenu();

            return;
        }
        SetGeneralMotion(MonitoringSystem.ActionType.ScenarioEvent);
        ParseGEMotion(MonitoringSystem.ActionType.ScenarioEvent);

        currentActionType = ActionType.ScenarioEvent;
    }

    Action CreateScenarioEventFunction(ScenarioMan.ScenarioTableData data)
    {
        // The action is built when the message is shown; if the event had already ended by then,
        // tapping does nothing.
        if (isScenarioEventEnd)
        {
            return () => { return; };
        }

        // With a topic to hand out, the event ends only when the topic dialog's button is pressed;
        // without one, the tap ends it directly.
        if (data.GetTopicID.HasValue())
        {
            return () => CreateTopicGetDialog(data.GetTopicID, () =>{ isScenarioEventEnd = true; });
        }
        return () => { isScenarioEventEnd = true; };
    }
    #endregion シナリオイベント

    #region 差し入れ
    bool hasGiftAndTimeOK()
    {
        if(false == Singleton<MonitoringGiftList>.Ins.RequestGiftID.HasValue())
        {
            return false;
        }

        // In the Night time zone no gift event is queued, even with a request present.
        if(Singleton<MainSystem>.Ins.TimeZoneNow == MainSystem.TimeZone.Night)
        {
            return false;
        }

        return true;
    }

    void CheckNextMotionGiftAccept()
    {
        MonitoringExcelData.AcceptTable currentGiftAccept = Singleton<MonitoringGiftList>.Ins.GetCurrentTable();
        // Example with a three-row gift table: InitializeGiftAccept starts at row 0, finished sets
        // move the index to 1 and then 2, and finishing row 2 (Count - 1) completes the gift.
        if (CurrentMotionSetProgressIndex == Singleton<MonitoringGiftList>.Ins.GetCurrentTable().motionTable.MotionSetTable.Count - 1)
        {
            // 完了
            Deque.pop_front(eventTaskList);
            Debug.Log(("差し入れ完了").Cyan());
            Singleton<MonitoringGiftList>.Ins.SendOK();
            Singleton<RoomObject>.Ins.SetObjectUpdate();
            CheckNextMotionGeneral();
            return;
        }
        else
        {
            // 次のモーションへ
            CurrentMotionSetProgressIndex++;

            SetCurrentMotionSetGift(CurrentMotionSetProgressIndex);

            currentActionType = ActionType.___GiftAccept;
        }
    }

    void SetCurrentMotionSetGift(int currentindex)
    {
        // Gift rows are taken from the gift table by position; the general queue is neither used
        // nor changed during gift acceptance.
        CurrentMotionSetManageTable = Singleton<MonitoringGiftList>.Ins.GetCurrentTable().motionTable.MotionSetTable[currentindex];

        CurrentMotionSetID = CurrentMotionSetManageTable.MotionSetID;
    }

    void InitializeGiftAccept()
    {
        Debug.Log("InitializeGiftAccept");

        CurrentMotionSetProgressIndex = 0;
        SetCurrentMotionSetGift(CurrentMotionSetProgressIndex);
        currentActionType = ActionType.___GiftAccept;
    }
    #endregion 差し入れ

    #region 風呂上り
    void SetBathMotion()
    {
        // With an empty queue the walk starts from the last row so that row 0 is read first;
        // otherwise it resumes after the newest queued bath row, or from row 0 (reading row 1
        // first) when none is found.
        int index = BathTable.MotionSetTable.Count - 1;

        if (false == Deque.isEmpty(generalMotionSetTask))
        {
            index = GetIndexLastStack(generalMotionSetTask, ActionType._PriorityBath);
            if (index < 0)
            {
                // 何も積まれていなければ
                index = 0;
            }
        }

        // Same refill as SetGeneralMotion but over BathTable, wrapping cyclically; unplayable
        // slots are logged and skipped.
        while (generalMotionSetTask.Count <= StackMotionSetNum)
        {
            var pushMotionID = GetGeneralMotion(ref index, ActionType._PriorityBath);
            if (pushMotionID == string.Empty)
            {
                Debug.Log("再生不可 " + index);
                continue;
            }

            Debug.Log("再生可 " + index + " " + pushMotionID);
            Deque.push_back(generalMotionSetTask, pushMotionID);
        }
    }

    void CheckNextMotionPriorityBath()
    {
        // Bath play ends when the set that just finished is BathTable's last row, as found by
        // GetMotionIndex in ParseGEMotion.
        if (CurrentMotionSetProgressIndex == BathTable.MotionSetTable.Count - 1)
        {
            // 完了
            Deque.pop_front(eventTaskList);

            // The queue still holds bath sets, so it is cleared before general play refills it
            // from the time-zone table.
            generalMotionSetTask.Clear();

            Singleton<MonitoringGiftList>.Ins.BathOK();
            CheckNextMotionGeneral();
        }
        else
        {
            // 次のモーションへ
            SetBathMotion();
            ParseGEMotion(MonitoringSystem.ActionType._PriorityBath);
            currentActionType = MonitoringSystem.ActionType._PriorityBath;
        }
    }

    void InitializePriorityBath()
    {
        Singleton<MonitoringGiftList>.Ins.RunBathEvent();
        // ParseGEMotion below overwrites this index with the row of the first popped bath set.
        CurrentMotionSetProgressIndex = 0;

        generalMotionSetTask.Clear();
        SetBathMotion();
        ParseGEMotion(MonitoringSystem.ActionType._PriorityBath);

        currentActionType = MonitoringSystem.ActionType._PriorityBath;
    }
    #endregion 風呂上り
    #endregion 優先イベント制御
    #region 汎用イベント制御
    void CheckNextMotionGeneral()
    {
        // A pending priority event takes over before the general queue is touched, so the refill
        // only happens when no event starts.
        if (CanRunningPriorityMotion())
        {
            ParseSPMotion();
            return;
        }

        SetGeneralMotion();
        ParseGEMotion(MonitoringSystem.ActionType.______General);
        currentActionType = MonitoringSystem.ActionType.______General;
    }

    void InitializeGeneral()
    {
        // Reached when a General entry is at the front of eventTaskList; the queue is rebuilt from
        // a random start row instead of continued.
        InitStockGeneralMotionSet();

        ParseGEMotion(MonitoringSystem.ActionType.______General);
        currentActionType = MonitoringSystem.ActionType.______General;
    }
    #endregion 汎用イベント制御
    /// <summary>
    /// シーンを出るときは優先イベントの終了処理を挟む
    /// </summary>
    void ExitSPEvent()
    {
        // Drains every pending entry in order, making its end call (CheckEventEndProc, SendOK or
        // BathOK); an entry whose singleton is null is skipped, and a bath entry is skipped unless
        // bath priority is set and no bath event is running.
        if(Deque.isEmpty(eventTaskList))
        {
            return;
        }

        while(!Deque.isEmpty(eventTaskList))
        {
            var type = Deque.pop_front(eventTaskList);
            switch(type)
            {
                case ActionType.ScenarioEvent:
                    if(Singleton<ScenarioMan>.Ins == null)
                    {
                        continue;
                    }

                    Singleton<ScenarioMan>.Ins.CheckEventEndProc(true);
                    isScenarioEventEnd = true;
                    break;

                case ActionType.___GiftAccept:
                    if(Singleton<MonitoringGiftList>.Ins == null)
                    {
                        continue;
                    }

                    Debug.LogWarning("監視シーン消去によるイベント完了処理（差し入れ処理）".Orange());
                    Singleton<MonitoringGiftList>.Ins.SendOK();
                    break;

                case ActionType._PriorityBath:
                    if (Singleton<MonitoringGiftList>.Ins == null)
                    {
                        continue;
                    }

                    if(Singleton<MonitoringGiftList>.Ins.IsBathPriority == false)
                    {
                        continue;
                    }

                    if(Singleton<MonitoringGiftList>.Ins.IsRunningBathEvent)
                    {
                        continue;
                    }
                    Singleton<MonitoringGiftList>.Ins.BathOK();
                    break;

                case ActionType.______General:
                default:
                    break;
            }
        }
    }


    /// <summary>
    /// 指定時間より前に想起を生成
    /// </summary>
    public void TweetCheck()
    {
        // While a GetTopic dialog is open no tweet is shown; isChecked stays set, so this set's
        // tweet is skipped entirely.
        if(_IsBalloonEvent)
        {
            return;
        }

        InitTweet();
        // Gift play reads its row from the gift table at the progress index, scenario play shows
        // the scenario message instead of a tweet, and all other play reads
        // CurrentMotionSetManageTable.
        if (currentActionType == ActionType.___GiftAccept)
        {
            TweetandTopicCheck(Singleton<MonitoringGiftList>.Ins.GetCurrentTable().motionTable.MotionSetTable[CurrentMotionSetProgressIndex]);
        }
        else if(currentActionType == ActionType.ScenarioEvent)
        {
            StartSenarioEventMessage();
        }
        else
        {
            TweetandTopicCheck(CurrentMotionSetManageTable);
        }
    }

    /// <summary>
    /// シナリオイベント
    /// </summary>
    void StartSenarioEventMessage()
    {
		// The row is looked up by ScenarioMan's ExecutionID in the Must sheet; its EventID is the
		// text shown and its GetTopicID decides the tap action.
		ScenarioMan.ScenarioTableData scenarioData = Singleton<ScenarioMan>.Ins.GetTableData(Singleton<ScenarioMan>.Ins.ExecutionID, ScenarioMan.SheetName.Must);

        string eventID = scenarioData.EventID;
        Debug.Log(eventID);

        Action onTap = CreateScenarioEventFunction(scenarioData);
        TextArea.SetTextArea(UIMntTextWindowController.WindowType.Event, MonitoringExcelData.TextType.Scenario_EV1, eventID, onTap);
    }

    /// <summary>
    /// シナリオイベントの終了処理（発言終了後、ポップアップ表示）
    /// </summary>
    void CreateTopicGetDialog(string topicID, Action OnTap)
    {

        string ResourceNameForCommonBG = "dia_0001"; // 下端
        string TopicName = Singleton<TopicMan>.Ins.GetTopicData(topicID).Name;
        string spriteName = Singleton<TopicMan>.Ins.GetSpriteName(topicID);
        SoundMan.RequestSE(SEList.UI_GET);

        // Only the first button callback is set; it runs OnTap, which ends the scenario event or,
        // from GetTopic, restores camera and UI.
        var ButtonEvent = new DialogSystem.ButtonEvents(
            () =>
            {
                if (OnTap != null)
                {
                    OnTap();
                }
            }, null, null, null);
        Singleton<DialogSystem>.Ins.CreateDialog(ResourceNameForCommonBG, ButtonEvent, spriteName, TopicName);
        // タップ
        Singleton<DialogSystem>.Ins.GetLatestDialogController().SetButtonSE(SEList.UI_OK, SEList.UI_OK, SEList.UI_OK, SEList.UI_MENUBEEP);
    }

    /// <summary>
    /// 送信済みであるかの確認
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    void TweetandTopicCheck(MonitoringExcelData.MotionSetInTable motionSetInTable)
    {
        // The branch uses hasTopic(): a false result goes to CreateTopicTweet, which shows nothing
        // unless canGetTopic() holds; a true result shows the plain tweet only when NormalTweetID
        // has a value. A shown tweet caches the row's topic and reaction IDs.
        if (motionSetInTable.hasTopic() == false)
        {
            CreateTopicTweet(motionSetInTable);
        }
        else
        {
            if(motionSetInTable.NormalTweetID.HasValue())
            {
                CreateNormalTweet(motionSetInTable);
            }
        }
    }

    void InitTweet()
    { 
        if(false == _TopicIDByHisMuttered.HasValue())
        {
            Singleton<UITalkBalloonController>.Ins.RemoveBalloon(_TopicIDByHisMuttered);
        }

        // Clears the topic flag and both cached IDs so a new tweet starts without a topic until
        // CacheTweetData fills them.
        isGetTopicFlag = false;
        _TopicIDByHisMuttered = string.Empty;
        _TextIDAtReactionForHisMuttered = string.Empty;
    }

    void CreateTopicTweet(MonitoringExcelData.MotionSetInTable motionSetInTable)
    {
        if (motionSetInTable.canGetTopic() == false)
        {
            return;
        }

        // The tap callback reads the cached fields when it runs, not when it is created, so
        // caching after SetTextArea still supplies the IDs.
        TextArea.SetTextArea(UIMntTextWindowController.WindowType.HisTweet,
            MonitoringExcelData.TextType._____Tweet_U, motionSetInTable.TopicHisTweetID,
            () =>
            {
                CreateTopicIconByTweet();
            }
        );
        CacheTweetData(motionSetInTable);
    }

    void CreateTopicIconByTweet()
    {
        // Both the topic ID and the reaction text ID are needed; with either one empty, for
        // example after a time change cleared them, no balloon is created.
        if(false == _TopicIDByHisMuttered.HasValue() || false == _TextIDAtReactionForHisMuttered.HasValue())
        {
            return;
        }
        Singleton<UITalkBalloonController>.Ins.CreateTalkBalloonByHisMuttered(_TopicIDByHisMuttered, _TextIDAtReactionForHisMuttered);
    }

    void CreateNormalTweet(MonitoringExcelData.MotionSetInTable motionSetInTable)
    {
        // Plain tweets have no tap action but still cache the row's IDs, so
        // FinalizeCurrentMotionSet removes the balloon keyed by this row's topic.
        TextArea.SetTextArea(UIMntTextWindowController.WindowType.HisTweet, MonitoringExcelData.TextType._____Tweet_H, motionSetInTable.NormalTweetID);
        CacheTweetData(motionSetInTable);
    }

    void CacheTweetData(MonitoringExcelData.MotionSetInTable motionSetInTable)
    {
        _TopicIDByHisMuttered = motionSetInTable.TopicID;
        _TextIDAtReactionForHisMuttered = motionSetInTable.TopicMyTweetID;
    }

    /// <summary>
    /// トピック取得パーティクル実行中
    /// </summary>
    /// <returns></returns>
    public void GetTopic(string objectName, string topicID, string PLReactionTextID)
    {
        // A second GetTopic while the dialog flow is open is ignored.
        if (_IsBalloonEvent)
        {
            return;
        }
        _IsBalloonEvent = true;

        Singleton<UITalkBalloonController>.Ins.BalloonDrawUpdate();

        Singleton<CornerButton>.Ins.setButtonsLock(true);
        Singleton<CornerButton>.Ins.setVisible(false);

        SoundMan.RequestSE(SEList.UI_MONITOR_CAMERA);
        // For the name "HisMuttered" the normal camera stays; any other name is passed to the
        // event camera, which is then locked, and the player is hidden from it.
        if (objectName != "HisMuttered")
        {
            Singleton<CameraChanger>.Ins.EventCameraInstance.SetCamera(objectName);
            Singleton<CameraChanger>.Ins.SetCameraLock(true);

            MonitorPlayer.SetVisibleAtEventCamera(false);
        }

        // Runs when the topic dialog's button is pressed: stores the topic, restores camera,
        // player and UI, sets isGetTopicFlag, clears the guard and saves.
        Action dialogEnd = () =>
        {
            Singleton<TopicMan>.Ins.AddStockTopic(topicID);
            RoomObject.RequestIconRefresh();
            Singleton<CameraChanger>.Ins.SetCameraLock(false);
            Singleton<CameraChanger>.Ins.ChangeNormalCamera();

            MonitorPlayer.SetVisibleAtEventCamera(true);

            isGetTopicFlag = true;
            _IsBalloonEvent = false;
            Singleton<UITalkBalloonController>.Ins.BalloonDrawUpdate();
            Singleton<CornerButton>.Ins.setButtonsLock(false);
            Singleton<CornerButton>.Ins.setVisible(true);
            SaveDataManager.I.SaveMainMenu();
        };

        // The player's reaction text appears first; tapping it opens the topic dialog, and
        // pressing its button runs dialogEnd.
        Action onTap = () => CreateTopicGetDialog(topicID, dialogEnd);
        TextArea.SetTextArea(UIMntTextWindowController.WindowType.PLTweet, MonitoringExcelData.TextType._____Tweet_P, PLReactionTextID, onTap);
    }

    #region シーン管理
    public void SceneStart()
    {
        Singleton<MainSystem>.Ins.AddSceneHistory("Monitor");
        PlayENVSE();

        MonitorPlayer.SetVisibleAtEventCamera(true);

        // The first and fourth corner-button slots both return to the main menu.
        Singleton<CornerButton>.Ins.SetAction(OnReturn, null, null, OnReturn);
        {
            UISabotStatusBar.Open();

            UISabotStatusBar.Header.OpenTimeZone();
            UISabotStatusBar.Footer.SetActiveMonitoring(true);
        }

        // チュートリアルが進行中なら、今シーンではチュートリアル起動
        if (Singleton<TutorialMan>.Ins.CheckInprogStartProc())
        {
            TutorialController.Ins.TutorialStart();
        }

        // While a monitor scenario event runs, the tables and CurrentEPTable are reread before the
        // camera setting and FirstEnterAtTimezone use them.
        if (Singleton<ScenarioMan>.Ins.IsRunMonitorEvent)
        {
            LoadMotionTable();
        }

        // A camera type other than None both switches and locks the camera; SceneEnd releases the
        // lock.
        if (CurrentEPTable.CameraSetting != CameraChanger.MonitoringCameraType.None)
        {
            Debug.Log("カメラ指定　=> " + CurrentEPTable.CameraSetting.ToString());
            Singleton<CameraChanger>.Ins.Change(CurrentEPTable.CameraSetting);
            Singleton<CameraChanger>.Ins.SetCameraLock(true);
        }
        Debug.Log("MonSub Sce Start");

        FirstEnterAtTimezone();
        // Cleared after FirstEnterAtTimezone has read it, so the flag guards the queue for one
        // scene entry only.
        _IsUserKnowNextAction = false;

        // Pending events left from an earlier visit are kept and nothing is rechecked; only with
        // an empty list are new events detected and MonitoringGiftList's send event run.
        if(Deque.isEmpty(eventTaskList) == false)
        {
            return;
        }
        
        PriorityMotionSetCheck();
        Singleton<MonitoringGiftList>.Ins.RunSendEvent();
    }

    void FirstEnterAtTimezone()
    {
        // Runs once per time zone: TimeChange clears isSceneEnter, so only the first SceneStart
        // after it gets past here.
        if (isSceneEnter)
        {
            return;
        }

        Debug.Log("初回シーンロード");

        isSceneEnter = true;

        // Pending priority events are completed, not carried into the new time zone, even when the
        // queue itself is kept below.
        ExitSPEvent();

        if(_IsUserKnowNextAction)
        // 流れを知っている場合は
        {
            return;
        }

        InitStockGeneralMotionSet();
        MonitorPlayer.SetDefaultCostume();

        if(CanMotionSkip())
        {
            MonitorPlayer.Skip();
        }
    }

    /// <summary>
    /// True during a monitor scenario event or when the player is not in its mobile state; only a
    /// mobile player with no scenario event keeps its running motion after a rebuild.
    /// </summary>
    bool CanMotionSkip()
    {
        if(Singleton<ScenarioMan>.Ins.IsRunMonitorEvent)
        {
            return true;
        }

        if(false == MonitorPlayer.IsMobileState())
        {
            return true;
        }

        return false;
    }

    public void SceneEnd()
    {
        // No table or queue state is touched here, so the next SceneStart finds the same queue.
        StopENVSE();
        
        SoundMan.StopVoice();
        SoundMan.RequestSE(SEList.SE_ALLSTOP);

        Singleton<CornerButton>.Ins.setButtonsLock(false);

        UISabotStatusBar.Footer.SetActiveMonitoring(false);

        MonitorPlayer.SetVisibleAtEventCamera(false);
        Singleton<CameraChanger>.Ins.SetCameraLock(false);

    }
    #endregion シーン管理

    #region ロード関数
    /// <summary>
    /// 次のシーンに行ったときのイベント切り替え [hm999]
    /// </summary>
    /// <param name="zone"></param>
    public void TimeChange(MainSystem.TimeZone zone)
    {
        // Pending events are completed first, then the new zone's tables load so that the queue
        // rebuild below reads them.
        ExitSPEvent();

        LoadMotionTable();

        // Same clean-up as FinalizeCurrentMotionSet plus the reaction text ID, done here because
        // no set finishes at a time change.
        Singleton<UITalkBalloonController>.Ins.RemoveBalloon(_TopicIDByHisMuttered);
        isGetTopicFlag = false;
        _TopicIDByHisMuttered = string.Empty;
        _TextIDAtReactionForHisMuttered = string.Empty;

        TextArea.TextCancel(UIMntTextWindowController.WindowType.HisTweet);

        isSceneEnter = false;   // initializeを行うためにfalseにしておく
        InitStockGeneralMotionSet();
        MonitorPlayer.SetDefaultCostume();

        if (CanMotionSkip())
        {
            MonitorPlayer.Skip();
        }

        _IsUserKnowNextAction = false;
    }

    void PlayENVSE()
    {
        // Only Morning and Night start an environment sound; Afternoon and the other values start
        // none.
        switch(Singleton<MainSystem>.Ins.TimeZoneNow)
        {

            case MainSystem.TimeZone.Morning:
                SoundMan.RequestSE(SEList.ENV_MONITOR_MORNING_PLAY);
                break;

            case MainSystem.TimeZone.Night:
                SoundMan.RequestSE(SEList.ENV_MONITOR_NIGHT_PLAY);
                break;
        }
    }

    void StopENVSE()
    {
        // Every zone other than Morning, Afternoon included, sends the night stop request.
        if (Singleton<MainSystem>.Ins.TimeZoneNow == MainSystem.TimeZone.Morning)
        {
            SoundMan.RequestSE(SEList.ENV_MONITOR_MORNING_STOP);
        }
        else
        {
            SoundMan.RequestSE(SEList.ENV_MONITOR_NIGHT_STOP);
        }
    }
    /// <summary>
    /// [hm999]
    /// </summary>
    /// <param name="tkmid"></param>
    internal void LoadTableDebug(string tkmid)
    {
        // Loads the tables for the given ID directly; CurrentEPTable, DefalutCosNo and the queue
        // are left unchanged.
        Singleton<MonitoringExcelData>.Ins.GetCurrentMotionManageTable(ref CurrentTimeZoneTable, ref BathTable, tkmid);
    }
    #endregion ロード関数
}
