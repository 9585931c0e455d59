/*
 * Drives the monitored player character through motion sets with a state machine. Init preloads
 * the animations named by the episode's motion pairs. ThinkNext then fetches the next set from
 * MonitoringSystem and either plays it in place (MainMotion) or first walks there along a
 * MoveTable route (WalkMotion). A pending phone message in SavedMobileMotionSetID can divert play
 * into one of three mobile states, which play their own set and then hand back. Each set line
 * passes through SetMotionLine, which moves CurrentPoint, plays the pair and applies props, sound,
 * effect and costume; end checks compare body normalized time with Cycle or ShortCycle, gated by
 * LastCheckLoopNum.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;

/// <summary>
/// 監視カメラ上でのプレイヤーの状態処理
/// </summary>
public class MonitorPlayerController : MonoBehaviour, ISceneDisableCansel
{
    // モーション
    [System.Serializable]
    private class StateMachine : global::StateMachine<State> { }
    /// <summary>
    /// Every state is registered by SetupState inside Awake before SetState(State.Init) runs, so
    /// nothing may switch state earlier than that.
    /// </summary>
    [SerializeField]
    private StateMachine _StateMachine = new StateMachine();
    /// <summary>
    /// The three mobile states differ in where they hand back: MobileMotionAtWalking finishes into
    /// MainMotion, while MobileMotion and MobileMotionAtEating finish into ThinkNext.
    /// </summary>
    private enum State
    {
        Init,
        ThinkNext,
        MainMotion,
        WalkMotion,
        MobileMotion,
        MobileMotionAtEating,
        MobileMotionAtWalking,
    }

    /// <summary>
    /// Body motion names matched by CheckDoorMotion; starting either one sets the room door's
    /// animation state.
    /// </summary>
    private const string DoorEnterMotname = "hm001_km5000";
    private const string DoorExitMotname = "hm001_km5010";

    #region 表情補間
    //[05830] MotionPair -> MotionPairListData

    [Header("補間秒数")]
    [SerializeField]
    [Range(0f, 10f)]
    private float _HokanSec;

    /// <summary>
    /// モーションデータのパック(kmp)
    /// </summary>
    [System.Serializable]
    public struct MotionPair
    {
        public MonitorPlayerController Parent;

        // モーションパック名
        public string ID;
        // 体モーション名
        public string Body;
        // 表情モーション名
        public string Facial;

        // モーションフレーム
        public float Cycle;
        /// <summary>
        /// Normalized-time threshold used instead of Cycle while a message is queued; an empty
        /// sheet cell copies Cycle.
        /// </summary>
        public float ShortCycle;

        // モバイルループの設定が入っているか
        public bool IsMobileLoop { get; private set; }

        // チアの移行状態
        public CheerController.State CheerState;

        // モバイルループの設定を確認
        public void CheckIsMoblieLoop()
        {
            // Computed once per row in ExcelLoad, because IsMobileLoop has a private setter and
            // the struct is copied on every read afterwards.
            IsMobileLoop = ID.IsAny(MobileLoopMotions);
        }

        /// <summary>
        /// A Cycle of exactly -99 in the sheet marks the pair this way; IsMainMotionEndNormal then
        /// waits for the scenario event end or a queued message instead of counting loops.
        /// </summary>
        public bool IsScenarioLoop()
        {
            return Cycle == -99f;
        }
    }

    /// <summary>
    /// Pair IDs checked by CheckIsMoblieLoop; while one plays, the mobile states call MessageSendOK
    /// every frame and advance only once MessageTimer is inactive.
    /// </summary>
    public static readonly string[] MobileLoopMotions = new[] { 
        "kmp1_1900","kmp1_1901","kmp1_1902","kmp1_1903","kmp1_1904","kmp1_1905","kmp1_1906",
        "kmp1_1907","kmp1_1908","kmp1_1909","kmp1_1910","kmp1_1911","kmp1_1912"
    };

    /// <summary>
    /// モーションペアデータのリスト
    /// </summary>
    [System.Serializable]
    public class MotionPairListData
    {
        private MonitorPlayerController parent;

        /// <summary>
        /// Loads the sheet at once, so construction reads MainSystem's current character number;
        /// Awake builds this table a single time for the controller.
        /// </summary>
        public MotionPairListData(MonitorPlayerController _parent)
        {
            parent = _parent;
            ExcelLoad();
        }

        private List<MonitorPlayerController.MotionPair> _DataList;

        private void ExcelLoad()
        {
            // Both collections are rebuilt from scratch, so a reload drops every earlier row.
            _DataList = new List<MonitorPlayerController.MotionPair>();
            DataIndex = new Dictionary<string, int>();

            // Character numbers are zero-based in MainSystem but one-based in the path, e.g.
            // CharacterNoNow 0 reads MonitoringMotionSet1_Kansi_MotPair.
            int character_no = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
            var path = "Data/04Monitoring/MonitoringMotionSet{0}_Kansi_MotPair".Formats(character_no.ToString());

            using (var sr = new System.IO.StreamReader(TextAssetUtility.OpenStream(path)))
            {
                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine();
                    // Plain comma split with no quoting; every kept row needs at least eight
                    // fields, or the index reads below throw.
                    string[] values = line.Split(',');

                    var data = new MonitorPlayerController.MotionPair();
                    data.Parent = parent;
                    // Rows whose first column is empty are skipped before any other field is read.
                    if (!values[0].HasValue())
                        continue;

                    // Column map: 0 ID, 2 body, 3 cycle, 4 short cycle, 6 facial, 7 cheer state;
                    // columns 1 and 5 are not read.
                    data.ID = values[0];
                    data.Body = values[2];
                    data.Cycle = GetNormalMotionCycle(values[3]);
                    data.ShortCycle = GetShortMotionCycle(values[4], data.Cycle);
                    data.Facial = values[6];
                    data.CheerState = PerseCheerState(values[7]);

                    data.CheckIsMoblieLoop();

                    _DataList.Add(data);
                }

                // The index is built after all rows load; a repeated ID makes Dictionary.Add
                // throw, so IDs must be unique within the sheet.
                for (int i = 0; i < _DataList.Count; i++)
                {
                    DataIndex.Add(_DataList[i].ID, i);
                }
            }
        }

        /// <summary>
        /// Maps the sheet's Japanese labels to cheer states; any other text, including an empty
        /// cell, gives _invaild, which SetMotionPair still passes on to CheerCtrl.
        /// </summary>
        private CheerController.State PerseCheerState(string excelvalue)
        {
            switch (excelvalue)
            {
                case "収納":
                    return CheerController.State.Store;
                case "使用1":
                    return CheerController.State.Use;
                case "立つ1":
                    return CheerController.State.StandUpDead;
                case "座る1":
                    return CheerController.State.SitDownDead;
                case "立つ2":
                    return CheerController.State.StandUpWindow;
                case "座る2":
                    return CheerController.State.SitDownWindow;
                case "立つ3":
                    return CheerController.State.StandUpStay;
                case "座る3":
                    return CheerController.State.SitDownStay;
                case "使用2":
                    return CheerController.State.Stand;
                case "パズル1":
                    return CheerController.State.Pazzle1;
                case "パズル2":
                    return CheerController.State.Pazzle2;
                case "パズル3":
                    return CheerController.State.Pazzle3;
                default:
                    return CheerController.State._invaild;
            }
        }

        /// <summary>
        /// An empty cell defaults to one full play-through (normalized time 1), so end checks can
        /// pass after the first loop.
        /// </summary>
        private float GetNormalMotionCycle(string excelvalue)
        {
            if (!excelvalue.HasValue())
                return 1f;

            return excelvalue.ToFloat();
        }

        /// <summary>
        /// Falls back to the normal cycle, e.g. Cycle 3 with an empty short cell gives ShortCycle
        /// 3, so a queued message does not shorten the motion.
        /// </summary>
        private float GetShortMotionCycle(string excelvalue, float normalcycle)
        {
            if (!excelvalue.HasValue())
                return normalcycle;

            return excelvalue.ToFloat();
        }

        /// <summary>
        /// Rebuilds only when the list is null; the constructor already loads, so this normally
        /// returns the cached list.
        /// </summary>
        public List<MotionPair> DataList
        {
            get
            {
                if (this._DataList == null)
                    ExcelLoad();

                return this._DataList;
            }
        }

        /// <summary>
        /// モーションペアの情報取得
        /// </summary>
        public MonitorPlayerController.MotionPair GetMotionPair(string id)
        {
            // Unknown IDs are logged and replaced by the pair with the fixed ID kmp1_9999 so
            // playback continues; found IDs map through DataIndex to their row in DataList.
            if (!DataIndex.ContainsKey(id))
            {
                Debug.LogError("kmpのIDが見つかりませんでした : " + id);
                return GetMotionPair("kmp1_9999");
            }
            return DataList[DataIndex[id]];
        }
        private Dictionary<string, int> DataIndex;
    }
    #endregion

    /// <summary>
    /// コスチューム変更
    /// </summary>
    public CostumeChange Costume { get; private set; }

    /// <summary>
    /// 食事中モバイルへ移行する前のモーションペアID
    /// </summary>
    private string _BeforeEatingMotion = string.Empty;

    /// <summary>
    /// 監視カメラ上で見えるかどうか
    /// </summary>
    public bool IsVisible { get; private set; }
    /// <summary>
    /// Stores the flag and forwards it to the costume so both change together.
    /// </summary>
    public void SetVisibleAtEventCamera(bool isVisible)
    {
        IsVisible = isVisible;
        Costume.SetVisible(isVisible);
    }

    /// <summary>
    /// 現在地情報 : 0(入り口)～4(トイレ)
    /// </summary>
    public int CurrentPoint { get; private set; }
    /// <summary>
    /// 現在再生中のモーション状態
    /// </summary>
    private MonitoringExcelData.MotionSet CurrentPlayingMotionSet;
    /// <summary>
    /// リクエストしているモーション状態
    /// </summary>
    private string RequestMotionSetID;
    /// <summary>
    /// モーションペアリスト
    /// </summary>
    private MotionPairListData MotionPairList;
    /// <summary>
    /// アニメーター
    /// </summary>
    private AnimatorGroup CharaAnimator;
    /// <summary>
    /// 待機中のモバイルモーションセットID
    /// </summary>
    private string SavedMobileMotionSetID;
    /// <summary>
    /// ボディモーション時間
    /// </summary>
    private float BodyMotionTime { get { return this.CharaAnimator.BodyAnimator.NormalizeTime(0); } }
    /// <summary>
    /// アニメーションの終了を検知
    /// </summary>
    private bool isSingleMotionEnd { get { return CharaAnimator.BodyAnimator.IsEndState(0); } }
    /// <summary>
    /// 顔モーション時間
    /// </summary>
    private float FaceMotionTime { get { return this.CharaAnimator.FaceAnimator.NormalizeTime(2); } }
    /// <summary>
    /// 現在のモーションペアデータ
    /// </summary>
    private MotionPair CurrentMotionPair;
    /// <summary>
    /// モーションループ回数チェック
    /// </summary>
    private int LastCheckLoopNum;
    /// <summary>
    /// 直前のモーションセットが食事モーションかどうか
    /// </summary>
    private bool IsBeforeMotionEat;
    /// <summary>
    /// 初回しか設定しない小道具項目情報
    /// </summary>
    private RoomObject.ObjData[] ConstItemList;
    
    /// <summary>
    /// Index of the current line in CurrentPlayingMotionSet.MotionList; advanced by the update
    /// methods and clamped by GetCurrentMotionSetLine.
    /// </summary>
    private int MotionSetProgressIndex;
    private EquipmentMan Equipment;
    /// <summary>
    /// Remaining route nodes from MoveTable; WalkMotion pops one node per walk segment.
    /// </summary>
    private List<int> Root;
    /// <summary>
    /// Set once a mobile loop pair has played in the current phone set; cleared on each mobile
    /// state's entry and exit.
    /// </summary>
    private bool IsPassedMoblieLoop;
    /// <summary>
    /// Loop count reached in MainMotion just before switching to MobileMotionAtEating;
    /// GetEatingSaveTime subtracts it from the matching pair's Cycle.
    /// </summary>
    private int _BeforeEatingLoopNum;
    /// <summary>
    /// Set by Skip so the next NextMotion goes straight to MainMotion without walking.
    /// </summary>
    private bool _IsMotionSkip;

    #region Mono
    private void Awake()
    {
        // The controller outlives scene loads, so its pair table, state and CurrentPoint carry
        // across scenes.
        DontDestroyOnLoad(this.gameObject);

        // [05830] MotionPair -> MotionPairListData
        this.MotionPairList = new MotionPairListData(this);

        // AnimatorGroup, CostumeChange and EquipmentMan are fetched from this GameObject; later
        // calls dereference them without null checks.
        this.CharaAnimator = GetComponent<AnimatorGroup>();
        this.CharaAnimator.IsFixNullPosition = false;

        Costume = GetComponent<CostumeChange>();
        Equipment = GetComponent<EquipmentMan>();
        CurrentPoint = 0;
        // States must be registered before the first SetState; Init's Judgment then loads the
        // animations on a later update.
        SetupState();
        _StateMachine.SetState(State.Init, true, true);
    }

    private void Start()
    {
    }

    /// <summary>
    /// 常時監視
    /// </summary>
    private void Update()
    {
        // All behaviour is driven from here: one UpdateState per frame runs the current state's
        // Judgment.
        _StateMachine.UpdateState();
    }
    #endregion

    /// <summary>
    /// 主人公のコスチュームの設定
    /// </summary>
    public void SetDefaultCostume()
    {
        // Applies the default costume and mirrors it into UIMan's underwear setting through a
        // CostumeNo enum parse; SetCostume repeats this for its return case.
        Costume.ApplyModel(Singleton<MonitoringSystem>.Ins.DefalutCosNo);
        UIMan.CurrentUnderWearForOurDream = UIDef.ToUnderWear(Singleton<MonitoringSystem>.Ins.DefalutCosNo.ToEnum<CostumeChange.CostumeNo>());
    }

    /// <summary>
    /// ループモーション再生中かどうか
    /// </summary>
    public bool IsLoop()
    {
        // Loop clips are recognized by an "_s" suffix on the body motion name; the eating
        // interrupt and the tutorial check rely on this.
        return CharaAnimator.CurrentBodyMotionName.EndsWith("_s");
    }

    /// <summary>
    /// モバイルの状態かどうか
    /// </summary>
    public bool IsMobileState()
    {
        if (_StateMachine.CurrentState == State.MobileMotion||
            _StateMachine.CurrentState == State.MobileMotionAtEating ||
            _StateMachine.CurrentState == State.MobileMotionAtWalking)
            return true;

        return false;
    }
    
    /// <summary>
    /// Tweets are only possible in MainMotion with a loaded set; the clamped current line's
    /// CanTweet flag decides.
    /// </summary>
    public bool IsTweetTiming()
    {
        if (this._StateMachine.CurrentState != State.MainMotion)
            return false;

        if (CurrentPlayingMotionSet.MotionList == null)
            return false;

        return this.GetCurrentMotionSetLine().CanTweet;
    }

    /// <summary>
    /// The flag must be set before switching to ThinkNext, whose NextMotion consumes it to play in
    /// place; door, cheer and effect are reset first so no leftover animation stays.
    /// </summary>
    public void Skip()
    {
        this._IsMotionSkip = true;
        Singleton<MonitoringRoom>.Ins.DoorCtrl.ResetState();
        Singleton<MonitoringRoom>.Ins.CheerCtrl.CancelAnimation();
        Singleton<MonitoringSystem>.Ins.RemoveEffect();
        _StateMachine.SetState(State.ThinkNext, true, true);
    }

    /// <summary>
    /// シーン移動によってモバイルモーションがキャンセルされた時
    /// 31369
    /// </summary>
    public void CancelRequestMobileMotion()
    {
        // Clears a queued phone message so no mobile state starts from it; an ID already moved
        // into RequestMotionSetID is not affected.
        SavedMobileMotionSetID = string.Empty;
    }

    #region Setup
    private void SetupState()
    {
        // Registers all seven states; each Setup method adds the entry, per-update and exit
        // callbacks for one state.
        _StateMachine.SetStateMachineName<MonitorPlayerController>(this);
        SetupStateInit();
        SetupStateThickNext();
        SetupStateMainMotion();
        SetupStateWalkMotion();
        SetupStateMobileMotion();
        SetupStateMobileMotionAtEating();
        SetupStateMobileMotionAtWalking();
    }

    private void SetupStateInit()
    {
        State state = State.Init;
        
        // Init has no entry or exit work; since InitMotion always returns true, Judgment moves to
        // ThinkNext on its first run.
        System.Action RuleUpdate = () =>
        {
        };
        
        System.Action Judgment = () =>
        {
            if (!InitMotion())
                return;

            _StateMachine.SetState(State.ThinkNext, true, true);
        };
        
        System.Action LeaveRule = () =>
        {

        };

        _StateMachine.Add(state, RuleUpdate, Judgment, LeaveRule);
    }

    private bool InitMotion()
    {
        // Passes every animation the episode can need to the animator in one SetAnimation call,
        // before any pair is played.
        var kmplist = Singleton<MonitoringExcelData>.Ins.GetMotionPairListAtEpisode();
        var motionlist = GetMotion(kmplist);

        CharaAnimator.SetAnimation(motionlist.ToArray());

        return true;
    }

    /// <summary>
    /// 対象となるモーションペアの取得
    /// </summary>
    private List<string> GetMotion(List<string> kmplist)
    {
        List<string> data = new List<string>();

        foreach (var kmp_id in kmplist)
        {
            // [05840]MotionPairListData.GetMotionPair を使用して取得したモーションペアから、アニメーターへ渡すモーション名を取得
            var kmp = MotionPairList.GetMotionPair(kmp_id);
            // AddUnique keeps each name once even when pairs share motions.
            data.AddUnique(kmp.Body);
            data.AddUnique(kmp.Facial);
            // Also preloads a body variant per character: character 0 adds "_h", others "_h1",
            // e.g. hm001_km5000 also adds hm001_km5000_h for character 0.
            data.AddUnique(kmp.Body + (Singleton<MainSystem>.Ins.CharacterNoNow == 0 ? "_h" : "_h1"));
        }

        return data;
    }

    /// <summary>
    /// 小道具項目情報をもとに、小道具オブジェクトを初期化しておく
    /// </summary>
    private void InitConstModel()
    {
        var consts = new List<KeyValuePair<string, string>>();
        Debug.Log(StringExtensions.Orange("InitConstModel"));
        // Gathers deduplicated (prefab, joint) pairs across every line of the set and hands them
        // to EquipmentMan in one StartEquipment call.
        for (int i = 0; i < CurrentPlayingMotionSet.MotionList.Count; i++)
        {
            var motionData = CurrentPlayingMotionSet.MotionList[i];
            for (int j = 0; j < motionData.ConstData.Count; j++)
            {
                var const_model = motionData.ConstData[j];
                if (const_model.PrefabID == "r001_00_k" || const_model.PrefabID == "r001_01_k")
                {
                    return;
                }
                // A row is kept when either the prefab ID or the joint is set; only rows missing
                // both are skipped.
                if (!const_model.PrefabID.HasValue() && !const_model.ConstJointNo.HasValue())
                    continue;

                var model_data = new KeyValuePair<string, string>(const_model.PrefabID, const_model.ConstJointNo);
                consts.AddUnique(model_data);
            }
        }

        Equipment.StartEquipment(consts.ToArray());
    }

    private void SetupStateThickNext()
    {
        State state = State.ThinkNext;

        // LastCheckLoopNum is reset on entry and exit so the next state's loop counting starts
        // from zero.
        System.Action RuleUpdate = () =>
        {
            LastCheckLoopNum = 0;
        };

        System.Action Judgment = () =>
        {
            // Every path through NextMotion switches state, so ThinkNext lasts a single Judgment
            // call.
            NextMotion();
        };

        System.Action LeaveRule = () =>
        {
            LastCheckLoopNum = 0;
        };

        _StateMachine.Add(state, RuleUpdate, Judgment, LeaveRule);
    }

    private void NextMotion()
    {
        // GetNextMotion advances MonitoringSystem first; the set ID and set are then read back
        // from it.
        Singleton<MonitoringSystem>.Ins.GetNextMotion();
        RequestMotionSetID = Singleton<MonitoringSystem>.Ins.CurrentMotionSetID;
        CurrentPlayingMotionSet = Singleton<MonitoringSystem>.Ins.GetCurrentMotionSet();

        // A skip plays the new set where the character stands, bypassing the walk.
        if (this._IsMotionSkip)
        {
            this._IsMotionSkip = false;
            _StateMachine.SetState(State.MainMotion, true, true);
            return;
        }

        // A negative Locate on the first line is logged and the set is played in place, since no
        // route is built to it.
        if (CurrentPlayingMotionSet.MotionList.front().Locate < 0)
        {
            Debug.LogError("監視：Locate Error");
            _StateMachine.SetState(State.MainMotion, true, true);
            return;
        }

        if (IsNextStateMainMotion())
        {
            _StateMachine.SetState(State.MainMotion, true, true);
            return;
        }

        // Each node in the copied route becomes the next walk target in turn, starting from
        // CurrentPoint.
        Root = new List<int>(Singleton<MoveTable>.Ins.GetRoot(CurrentPoint, CurrentPlayingMotionSet.MotionList.front().Locate, false));
        _StateMachine.SetState(State.WalkMotion, true, true);
    }

    /// <summary>
    /// Plays in place when already at the first line's Locate, or whenever a monitor scenario event
    /// is running.
    /// </summary>
    private bool IsNextStateMainMotion()
    {
        if (CurrentPlayingMotionSet.MotionList.front().Locate == CurrentPoint)
        {
            return true;
        }

        //シナリオ再生中の場合は待機位置が一致して無くても再生させる
        if (Singleton<ScenarioMan>.Ins.IsRunMonitorEvent)
        {
            return true;
        }

        return false;
    }
    


    private void SetupStateWalkMotion()
    {
        State state = State.WalkMotion;

        // Entry pops one route node and starts its walk pair; UpdateWalking re-enters this state
        // through ReloadState, so entry runs once per segment.
        System.Action RuleUpdate = () =>
        {
            LastCheckLoopNum = 0;
            SetNextWalkMotion();
        };

        System.Action Judgment = () =>
        {
            UpdateWalking();
        };

        System.Action LeaveRule = () =>
        {
            LastCheckLoopNum = 0;
        };

        _StateMachine.Add(state, RuleUpdate, Judgment, LeaveRule);
    }

    private void SetNextWalkMotion()
    {
        // Expects a non-empty Root; UpdateWalking reloads only while nodes remain.
        int node = Root.pop_front();
        // The pair name is built before CurrentPoint moves, e.g. walking from 1 to 3 plays
        // kmp1_2013.
        string motion_pair = GetMoveMotionPairName(CurrentPoint, node);
        CurrentPoint = node;
        SetMotionPair(motion_pair);
    }


    /// <summary>
    /// @:移動中にモバイルモーション開始の通知が来たら切り替えること
    /// </summary>
    private void UpdateWalking()
    {
        // A message can be queued mid-walk but is acted on only once the route is finished.
        CheckMobileIncomingOnWalk();

        if (!IsWalkMotionEnd())
            return;


        // Route done: divert to the phone only if a message is queued and the point is not 0;
        // otherwise play the fetched set.
        if (Root.isEmpty())
        {
            if (IsGetMessageAtWalking())
            {
                InteruptMobileOnWalk();
                _StateMachine.SetState(State.MobileMotionAtWalking, true, true);
                return;
            }

            _StateMachine.SetState(State.MainMotion, true, true);
        }
        else
        {
            // More nodes remain: re-entering WalkMotion pops the next node and starts that
            // segment.
            _StateMachine.ReloadState(true);
        }
    }

    /// <summary>
    /// Walking has no per-line mobile set, so "InComing@Walking" only marks a pending message;
    /// InteruptMobileOnWalk picks a position-based set and MainMotion's entry clears the marker.
    /// </summary>
    private void CheckMobileIncomingOnWalk()
    {
        if (Singleton<ScenarioMan>.Ins.IsRunMonitorEvent)
            return;

        if (SavedMobileMotionSetID.HasValue())
            return;

        if (!Singleton<MessageTimer>.Ins.IsCountOK)
            return;

        SavedMobileMotionSetID = "InComing@Walking";
    }

    private bool IsGetMessageAtWalking()
    {
        // At point 0 the call is not taken; the queued marker is then cleared when MainMotion
        // starts.
        if (CurrentPoint == 0)
            return false;

        if (!SavedMobileMotionSetID.HasValue())
            return false;

        return true;
    }

    private void InteruptMobileOnWalk()
    {
        // The set ID depends on character and position, e.g. point 2 for the first character gives
        // kms1_9102.
        string motion_set_id = GetSmartMotionByPosition(CurrentPoint);
        Debug.Log("移動時スマホ => " + motion_set_id + "Pos => " + CurrentPoint);
        RequestMotionSetID = motion_set_id;
        SavedMobileMotionSetID = string.Empty;
    }

    /// <summary>
    /// 移動モーションの終了を検知
    /// </summary>
    private bool IsWalkMotionEnd()
    {
        // Walk pairs end on normalized time alone, without the once-per-loop gate; Cycle 1 ends
        // just after the first play-through.
        return BodyMotionTime > CurrentMotionPair.Cycle;
    }

    private void SetupStateMobileMotionAtWalking()
    {
        State state = State.MobileMotionAtWalking;

        System.Action RuleUpdate = () =>
        {
            Singleton<MonitoringSystem>.Ins.ClearTweetAtMobile();
            CurrentPlayingMotionSet = Singleton<MonitoringExcelData>.Ins.GetMotionSet(RequestMotionSetID);
            LastCheckLoopNum = 0;
            SetFirstMotionSet();
            Singleton<MessageTimer>.Ins.IsMobileMotion = true;
            IsPassedMoblieLoop = false;
        };

        System.Action Judgment = () =>
        {
            UpdateMobileAtWalk();
        };

        // Exit restores the fetched main set from MonitoringSystem, so the MainMotion that follows
        // plays the set the walk was heading to.
        System.Action LeaveRule = () =>
        {
            LastCheckLoopNum = 0;
            ExitMainMotionSet();
            RequestMotionSetID = Singleton<MonitoringSystem>.Ins.CurrentMotionSetID;
            CurrentPlayingMotionSet = Singleton<MonitoringSystem>.Ins.GetCurrentMotionSet();
            Singleton<MessageTimer>.Ins.IsMobileMotion = false;
            IsPassedMoblieLoop = false;
        };

        _StateMachine.Add(state, RuleUpdate, Judgment, LeaveRule);
    }

    private void UpdateMobileAtWalk()
    {
        // Loop pairs mark the loop as passed; once a later non-loop pair plays, MessageTimer's
        // mobile flag is dropped before the set ends.
        if (CurrentMotionPair.IsMobileLoop)
        {
            IsPassedMoblieLoop = true;
            UpdateMobileAtWalkLoop();
        }
        else
        {
            if (IsPassedMoblieLoop)
            {
                if (Singleton<MessageTimer>.Ins.IsMobileMotion)
                    Singleton<MessageTimer>.Ins.IsMobileMotion = false;
            }

            UpdateMobileAtWalkSingle();
        }
    }

    private void UpdateMobileAtWalkLoop()
    {
        // Messages are allowed while the phone loop plays; the loop ends only at a whole-loop
        // boundary with MessageTimer inactive.
        Singleton<MessageTimer>.Ins.MessageSendOK();

        if (!IsMotionEndAtMobileWalkLoop())
            return;

        // No IsMotionSetEnd check here: a loop on the last line is clamped back to that line by
        // GetCurrentMotionSetLine.
        MotionSetProgressIndex++;
        SetMotionLine();
    }

    private bool IsMotionEndAtMobileWalkLoop()
    {
        // The integer part of normalized time must exceed the last checked loop, e.g. after a
        // check at 2, time 2.4 fails and 3.1 passes and records 3.
        if ((int)BodyMotionTime <= LastCheckLoopNum)
            return false;
        LastCheckLoopNum = (int)BodyMotionTime;

        if (Singleton<MessageTimer>.Ins.IsActive)
            return false;

        return true;
    }

    private void UpdateMobileAtWalkSingle()
    {
        if (!IsMotionEndAtMobileWalkSingle())
            return;

        MotionSetProgressIndex++;

        // Finishing the phone set during a walk returns to MainMotion, so the set fetched before
        // the walk still plays.
        if (IsMotionSetEnd())
        {
            _StateMachine.SetState(State.MainMotion, true, true);
            return;
        }

        SetMotionLine();
    }

    private bool IsMotionEndAtMobileWalkSingle()
    {
        // Ends on normalized time alone, unlike the loop-gated single checks of the other two
        // mobile states.
        return BodyMotionTime > CurrentMotionPair.Cycle;
    }

    private void SetupStateMainMotion()
    {
        State state = State.MainMotion;

        System.Action<State> RuleUpdate = (prev) =>
        {
            SavedMobileMotionSetID = string.Empty;
            LastCheckLoopNum = 0;
            CheckGiftMotion();
            SetFirstMotionSet();
        };

        System.Action Judgment = () =>
        {
            UpdateMainMotionSet();
        };

        System.Action<State> LeaveRule = (next) =>
        {
            // Going to the eating phone state keeps the pair ID and loop count for
            // GetEatingSaveTime and skips ExitMainMotionSet, so equipment stays; any other exit
            // ends the set's equipment.
            if (next == State.MobileMotionAtEating)
            {
                _BeforeEatingLoopNum = LastCheckLoopNum;
                _BeforeEatingMotion = SaveEationMotion();
                LastCheckLoopNum = 0;
            }
            else
            {
                LastCheckLoopNum = 0;
                ExitMainMotionSet();
            }
        };

        _StateMachine.Add(state, RuleUpdate, Judgment, LeaveRule);
    }

    private string SaveEationMotion()
    {
        return CurrentMotionPair.ID;
    }

    /// <summary>
    /// モーションセットのプレイ開始時に、
    /// ギフト再生中かどうかをチェックしておく
    /// </summary>
    private void CheckGiftMotion()
    {
        // Read once at entry; when false, the eating interrupt stays off for the whole set.
        IsBeforeMotionEat = CurrentPlayingMotionSet.isEatingMotion;
    }

    private void UpdateMainMotionSet()
    {
        // Each frame first queues the line's mobile set if allowed, then checks the eating
        // interrupt before the normal end handling.
        CheckMobileIncoming();


        // The eating interrupt can cut a loop mid-set; other messages are taken only after the
        // last line.
        if (IsGetMessageAtEating())
        {
            InteruptMobile();
            _StateMachine.SetState(State.MobileMotionAtEating, true, true);
            return;
        }


        if (!IsMainMotionEnd())
            return;


        // Advance past the finished line; at the end, divert to a queued phone set or fetch the
        // next set.
        MotionSetProgressIndex++;

        if (IsMotionSetEnd())
        {
            if (IsGetMessage())
            {
                InteruptMobile();
                _StateMachine.SetState(State.MobileMotion, true, true);
                return;
            }

            _StateMachine.SetState(State.ThinkNext, true, true);
            return;
        }

        SetMotionLine();
    }

    private bool IsGetMessage()
    {
        if (!SavedMobileMotionSetID.HasValue())
        {
            return false;
        }
        return true;
    }
    
	private bool IsGetMessageAtEating() {
		// Needs, in order: a loop clip, an eating set, a queued message, a new whole loop
		// (recorded), no active tweet per IsHisTweetActive, and time past ShortCycle. With
		// ShortCycle 2, time 1.5 passes the gate at 1 but fails the threshold; 2.2 fires.
		if(!IsLoop() ) {
			return false;
		}

		if (!IsBeforeMotionEat) {
			return false;
		}
		
		if (!SavedMobileMotionSetID.HasValue()) { 
			return false;
		}
		
		if((int)BodyMotionTime <= LastCheckLoopNum) {
			return false;
		}
		LastCheckLoopNum = (int)BodyMotionTime;
		
		if(Singleton<MonitoringSystem>.Ins.TextArea.IsHisTweetActive ()) {
			return false;
		}
		
		return (BodyMotionTime > CurrentMotionPair.ShortCycle);
	}

    /// <summary>
    /// メインモーションの終了をチェック
    /// </summary>
    private bool IsMainMotionEnd()
    {
        // Tutorial mode goes through ExecTutorial, which falls back to the normal check for
        // non-tutorial motions.
        if (TutorialController.isActive)
            return ExecTutorial();

        return IsMainMotionEndNormal();
    }

    /// <summary>
    /// 通常の終了チェック
    /// </summary>
    private bool IsMainMotionEndNormal()
    {
        // Gate shared with the other checks: the rest runs at most once per whole loop, on the
        // first frame a new integer is reached.
        if ((int)BodyMotionTime <= LastCheckLoopNum)
            return false;

        LastCheckLoopNum = (int)BodyMotionTime;

        //ループするシナリオ再生中は、再生終了かイベントが終了したらメインが切れる
        if (CurrentMotionPair.IsScenarioLoop())
        {
            // A scenario loop ends once MonitoringSystem reports the event over, otherwise only
            // when a message is queued.
            return Singleton<MonitoringSystem>.Ins.isScenarioEventEnd ? true : IsGetMessage();
        }

        // With a queued message and no active tweet, the line ends at ShortCycle, e.g. ShortCycle
        // 1 and Cycle 4 end just past time 1 instead of just past 4.
        if (IsGetMessage() && !Singleton<MonitoringSystem>.Ins.TextArea.IsHisTweetActive())
        {
            Debug.Log(StringExtensions.Formats("BodyMotionTime {0} > CurrentMotionPair.ShortCycle {1}", BodyMotionTime, CurrentMotionPair.ShortCycle));
            return BodyMotionTime > CurrentMotionPair.ShortCycle;
        }

        return BodyMotionTime > CurrentMotionPair.Cycle;
    }

    /// <summary>
    /// チュートリアルの終了チェック
    /// </summary>
    private bool ExecTutorial()
    {
        // FOR:q001戦闘監視前チュートリアル対応
        // チュートリアル用モーションの時は戦闘が開始されていないと終わらないようにする。

        bool isTutorialMotion = false;

        // Only these five tutorial IDs hold the motion; any other tutorial data uses the normal
        // check.
        isTutorialMotion = TutorialController.Ins.TutorialData.ID.IsAny("tuto1_0020", "tuto1_0021", "tuto1_0022", "tuto1_0030", "tuto1_0031");

        if (!isTutorialMotion)
        {
            return IsMainMotionEndNormal();
        }

        // While the tutorial description shows, or a loop clip plays under an active tutorial, the
        // line never ends.
        if (TutorialController.isDescription)
            return false;

        if (TutorialController.isActive)
        {
            if (IsLoop())
                return false;
        }

        // Otherwise the line ends on the first check, without waiting for its cycle.
        return true;
    }

    /// <summary>
    /// モバイルの通知に移行
    /// </summary>
    private void InteruptMobile()
    {
        // Moves the queued ID into RequestMotionSetID for the mobile state's entry to load;
        // clearing it makes each message fire once.
        if (!SavedMobileMotionSetID.HasValue())
            return;
        
        RequestMotionSetID = SavedMobileMotionSetID;
        SavedMobileMotionSetID = string.Empty;
    }

    private void ExitMainMotionSet()
    {
        // Tells EquipmentMan the set is over; called on every state exit except MainMotion into
        // the eating phone state.
        Equipment.MotionSetEnd();
    }

    private void SetFirstMotionSet()
    {
        // Props for the whole set come first; the index must be reset before SetMotionLine, which
        // reads it.
        InitConstModel();
        MotionSetProgressIndex = 0;
        SetMotionLine();
    }


    /// <summary>
    /// @:モバイルモーション待受開始
    /// </summary>
    private void CheckMobileIncoming()
    {
        // A message is queued only when no scenario event runs, none is already waiting, the
        // current line names a mobile set and MessageTimer's count allows it.
        if (Singleton<ScenarioMan>.Ins.IsRunMonitorEvent)
            return;

        if (SavedMobileMotionSetID.HasValue())
            return;

        if (!GetCurrentMotionSetLine().MobileKmsID.HasValue())
            return;

        if (!Singleton<MessageTimer>.Ins.IsCountOK)
            return;

        SavedMobileMotionSetID = GetCurrentMotionSetLine().MobileKmsID;
    }

    /// <summary>
    /// True once the index passes the last line, e.g. a three-line set ends when the index reaches
    /// 3.
    /// </summary>
    private bool IsMotionSetEnd()
    {
        return MotionSetProgressIndex >= CurrentPlayingMotionSet.MotionList.Count;
    }



    private void SetupStateMobileMotion()
    {
        State state = State.MobileMotion;

        System.Action RuleUpdate = () =>
        {
            Singleton<MonitoringSystem>.Ins.ClearTweetAtMobile();
            CurrentPlayingMotionSet = Singleton<MonitoringExcelData>.Ins.GetMotionSet(RequestMotionSetID);
            LastCheckLoopNum = 0;
            SetFirstMotionSet();
            Singleton<MessageTimer>.Ins.IsMobileMotion = true;
            IsPassedMoblieLoop = false;
            Debug.Log("【スマホ会話】=>" + RequestMotionSetID);
        };

        System.Action Judgment = () =>
        {
            UpdateMobile();
        };

        // Exit hands back the main set from MonitoringSystem and clears the flags raised on entry.
        System.Action LeaveRule = () =>
        {
            LastCheckLoopNum = 0;
            ExitMainMotionSet();
            RequestMotionSetID = Singleton<MonitoringSystem>.Ins.CurrentMotionSetID;
            CurrentPlayingMotionSet = Singleton<MonitoringSystem>.Ins.GetCurrentMotionSet();
            Singleton<MessageTimer>.Ins.IsMobileMotion = false;
            IsPassedMoblieLoop = false;
        };

        _StateMachine.Add(state, RuleUpdate, Judgment, LeaveRule);
    }

    private void UpdateMobile()
    {
        // Same split as UpdateMobileAtWalk; here the single-pair path returns to ThinkNext when
        // the set ends.
        if (CurrentMotionPair.IsMobileLoop)
        {
            IsPassedMoblieLoop = true;
            UpdateMobileLoop();
        }
        else
        {
            if (IsPassedMoblieLoop)
            {
                if (Singleton<MessageTimer>.Ins.IsMobileMotion)
                    Singleton<MessageTimer>.Ins.IsMobileMotion = false;
            }

            UpdateMobileSingle();
        }
    }

    private void UpdateMobileLoop()
    {
        Singleton<MessageTimer>.Ins.MessageSendOK();

        if (!IsMotionEndAtMobileLoop())
            return;

        MotionSetProgressIndex++;
        SetMotionLine();
    }

    private bool IsMotionEndAtMobileLoop()
    {
        if ((int)BodyMotionTime <= LastCheckLoopNum)
            return false;
        LastCheckLoopNum = (int)BodyMotionTime;

        if (Singleton<MessageTimer>.Ins.IsActive)
            return false;

        return true;
    }

    private void UpdateMobileSingle()
    {
        if (!IsMotionEndAtMobileSingle())
            return;

        MotionSetProgressIndex++;

        if (IsMotionSetEnd())
        {
            _StateMachine.SetState(State.ThinkNext, true, true);
            return;
        }

        SetMotionLine();
    }

    private bool IsMotionEndAtMobileSingle()
    {
        // Unlike the walking variant, this end check runs at most once per whole loop.
        if ((int)BodyMotionTime <= LastCheckLoopNum)
            return false;
        LastCheckLoopNum = (int)BodyMotionTime;

        return BodyMotionTime > CurrentMotionPair.Cycle;
    }

    private void SetupStateMobileMotionAtEating()
    {
        State state = State.MobileMotionAtEating;

        // Loads the requested phone set over the interrupted eating set, whose pair ID and loop
        // count were saved by MainMotion's exit.
        System.Action RuleUpdate = () =>
        {
            Singleton<MonitoringSystem>.Ins.ClearTweetAtMobile();
            CurrentPlayingMotionSet = Singleton<MonitoringExcelData>.Ins.GetMotionSet(RequestMotionSetID);
            LastCheckLoopNum = 0;
            SetFirstMotionSet();
            Singleton<MessageTimer>.Ins.IsMobileMotion = true;
            IsPassedMoblieLoop = false;
        };

        System.Action Judgment = () =>
        {
            UpdateMobileAtEating();
        };

        // Exit also drops the saved eating pair, loop count and eating flag, so the next
        // MainMotion starts clean.
        System.Action LeaveRule = () =>
        {
            _BeforeEatingLoopNum = 0;
            _BeforeEatingMotion = string.Empty;
            LastCheckLoopNum = 0;
            IsBeforeMotionEat = false;
            ExitMainMotionSet();
            RequestMotionSetID = Singleton<MonitoringSystem>.Ins.CurrentMotionSetID;
            CurrentPlayingMotionSet = Singleton<MonitoringSystem>.Ins.GetCurrentMotionSet();
            Singleton<MessageTimer>.Ins.IsMobileMotion = false;
            IsPassedMoblieLoop = false;
        };

        _StateMachine.Add(state, RuleUpdate, Judgment, LeaveRule);
    }

    private void UpdateMobileAtEating()
    {
        if (CurrentMotionPair.IsMobileLoop)
        {
            IsPassedMoblieLoop = false;
            UpdateMobileAtEatingLoop();
        }
        else
        {
            if (IsPassedMoblieLoop)
            {
                if (Singleton<MessageTimer>.Ins.IsMobileMotion)
                    Singleton<MessageTimer>.Ins.IsMobileMotion = false;
            }

            UpdateMobileAtEatingSingle();
        }
    }

    private void UpdateMobileAtEatingLoop()
    {
        Singleton<MessageTimer>.Ins.MessageSendOK();

        if (!IsMotionEndMobileAtEatingLoop())
            return;

        MotionSetProgressIndex++;
        SetMotionLine();
    }

    private bool IsMotionEndMobileAtEatingLoop()
    {
        if ((int)BodyMotionTime <= LastCheckLoopNum)
            return false;
        LastCheckLoopNum = (int)BodyMotionTime;
        if (Singleton<MessageTimer>.Ins.IsActive)
            return false;
        return true;
    }

    private void UpdateMobileAtEatingSingle()
    {
        if (!IsMotionEndMobileAtEatingSingle())
            return;

        MotionSetProgressIndex++;

        if (IsMotionSetEnd())
        {
            _StateMachine.SetState(State.ThinkNext, true, true);
            return;
        }

        SetMotionLine();
    }

    private bool IsMotionEndMobileAtEatingSingle()
    {
        if ((int)BodyMotionTime <= LastCheckLoopNum)
            return false;
        LastCheckLoopNum = (int)BodyMotionTime;

        // Cycle is shortened by the loops already played before the interrupt, e.g. Cycle 5 with 2
        // saved loops ends past time 3.
        return BodyMotionTime > CurrentMotionPair.Cycle - GetEatingSaveTime();
    }

    /// <summary>
    /// Nonzero only inside MobileMotionAtEating while the current pair is the one saved when eating
    /// was interrupted.
    /// </summary>
    private float GetEatingSaveTime()
    {
        if (this._StateMachine.CurrentState != State.MobileMotionAtEating)
            return 0f;

        if (!this._BeforeEatingMotion.HasValue())
            return 0f;

        if (this.CurrentMotionPair.ID != this._BeforeEatingMotion)
            return 0f;

        return this._BeforeEatingLoopNum;
    }

    #endregion

    #region Motion Set
    //[05830]MotionPairから、MotionSetPairロジックの分離

    /// <summary>
    /// 対象のモーションセットの項目をセット
    /// 2013/09/21 モーションセット切り替わり毎
    /// </summary>
    private void SetMotionLine()
    {
        // 座標
        var motion = GetCurrentMotionSetLine();
        // Resets the loop gate so the new pair's loops count from zero; every line change passes
        // through here.
        LastCheckLoopNum = 0;
        SetCurrentPoint(motion.Locate);
        // The pair is set before props so SetConstItemDispChange reads the new
        // CurrentMotionPair.Body.
        SetMotionPair(motion.KmpID);
        SetConstItems(motion);
        SetSEBySheet(motion.SE_ID);
        SetVoiceBySheet(motion.GeneVoice);
        SetEffect(motion.EFFECT);
        SetCostume(motion.IsCostumeReturn, motion.CostumeNo);
    }

    /// <summary>
    /// Negative points leave CurrentPoint unchanged, e.g. Locate -1 keeps the current position.
    /// </summary>
    private void SetCurrentPoint(int point)
    {
        if (point < 0)
            return;

        CurrentPoint = point;
    }

    private void SetConstItems(MonitoringExcelData.MotionData motionData)
    {
        // Only the first prop row drives display switching; every row gets its prop motion.
        for (int i = 0; i < motionData.ConstData.Count; i++)
        {
            var const_model = motionData.ConstData[i];
            if (i == 0)
            {
                SetConstItemDispChange(const_model);
            }
            SetConstItem(const_model);
        }
    }

    private void SetConstItemDispChange(MonitoringExcelData.ConstModel table)
    {
        // DispChangeCycle -1 turns display switching off for this line.
        if (table.DispChangeCycle == -1)
        {
            return;
        }
        Equipment.SetModelChange(table.PrefabID, table.ConstJointNo, CurrentMotionPair.Body, table.DispChangeCycle, table.DispOnParts, table.DispOffParts);
    }

    /// <summary>
    /// 小道具のモーションを再生
    /// </summary>
    private void SetConstItem(MonitoringExcelData.ConstModel constdata)
    {
        if (!constdata.PrefabID.HasValue())
        {
            return;
        }
        // These two prefab IDs are excluded here, as in InitConstModel and the animation-event
        // handlers.
        if (constdata.PrefabID == "r001_00_k" || constdata.PrefabID == "r001_01_k")
        {
            return;
        }
        Debug.Log(StringExtensions.Orange("SetConstItem"));
        Equipment.PlayEquipMotion(constdata.PrefabID, constdata.ConstJointNo, constdata.MotionName);
    }

    private void SetSEBySheet(int SEID)
    {
        if (SEID < 0)
            return;
        // Sheet sound and voice play only while the monitoring scene has focus; a line reached
        // without focus stays silent and is not replayed later.
        if (!Singleton<MonitoringSystem>.Ins.MonitoringSceneController.IsFocus)
            return;
        SoundMan.RequestSE(SEID);
    }

    private void SetVoiceBySheet(string voice)
    {
        if (!voice.HasValue())
            return;
        if (!Singleton<MonitoringSystem>.Ins.MonitoringSceneController.IsFocus)
            return;
        SoundMan.RequestVoice(voice);
    }

    private void SetEffect(string EffectName)
    {
        // An empty cell removes the current effect, so effects last only for lines that name one.
        if (!EffectName.HasValue())
        {
            Singleton<MonitoringSystem>.Ins.RemoveEffect();
            return;
        }
        Singleton<MonitoringSystem>.Ins.SetEffect(EffectName);
    }

    private void SetCostume(bool isreturn, string kigaeno)
    {
        // The return flag wins over a costume number; an empty number without return keeps the
        // current costume.
        if (isreturn)
        {
            Costume.ApplyModel(Singleton<MonitoringSystem>.Ins.DefalutCosNo);
            UIMan.CurrentUnderWearForOurDream = UIDef.ToUnderWear(Singleton<MonitoringSystem>.Ins.DefalutCosNo.ToEnum<CostumeChange.CostumeNo>());
        }
        else
        {
            if (!kigaeno.HasValue())
                return;
            Costume.ApplyModel(kigaeno);
            UIMan.CurrentUnderWearForOurDream = UIDef.ToUnderWear(kigaeno.ToEnum<CostumeChange.CostumeNo>());
        }
    }

    private void SetMotionPair(string motionPairID)
    {
        // Stores a struct copy of the pair; every end check reads Cycle, ShortCycle and
        // IsMobileLoop from this copy.
        var m = MotionPairList.GetMotionPair(motionPairID);
        CurrentMotionPair = m;

        SetMotion(m.Body, m.Facial);

        // The cheer state is set on every pair change, including _invaild for unmatched sheet
        // text.
        Singleton<MonitoringRoom>.Ins.CheerCtrl.SetState(m.CheerState);

        CheckDoorMotion(m.Body);
    }

    private void SetMotion(string Body, string Facial)
    {
        // Body plays on layer 0 and face on layer 2, matching the layers read by BodyMotionTime
        // and FaceMotionTime; an empty name leaves that layer's clip as is.
        if (Body.HasValue())
            CharaAnimator.Play(Body, 0);
        if (Facial.HasValue())
            CharaAnimator.Play(Facial, 2);
    }

    private void CheckDoorMotion(string p)
    {
        if (!p.HasValue())
            return;

        // Only the body name is matched; door states change here only for these two motions, and
        // Skip resets the door.
        if(p == DoorEnterMotname)
        {
            Singleton<MonitoringRoom>.Ins.DoorCtrl.SetState(DoorController.State.Active_Ont_To_In);
            return;
        }
        if(p == DoorExitMotname)
        {
            Singleton<MonitoringRoom>.Ins.DoorCtrl.SetState(DoorController.State.Active_In_To_Out);
            return;
        }

    }

    private MonitoringExcelData.MotionData GetCurrentMotionSetLine()
    {
        MotionSetProgressIndex = Mathf.Clamp(MotionSetProgressIndex, 0, CurrentPlayingMotionSet.MotionList.Count - 1);
        return CurrentPlayingMotionSet.MotionList[MotionSetProgressIndex];
    }

    /// <summary>
    /// 経路のモーションを取得
    /// </summary>
    private string GetMoveMotionPairName(int start, int goal)
    {
        var name = Singleton<MonitoringSystem>.Ins.PlayerCharacterType == MainSystem.Character.First ? "kmp1_20" : "kmp1_20";
        // Start and goal digits are appended, e.g. 1 to 3 gives kmp1_2013 and 10 to 2 gives
        // kmp1_20102.
        name += start.ToString() + goal.ToString();
        return name;
    }

    private string GetSmartMotionByPosition (int pos)
    {
        // Position 3 gives kms1_9103 for the first character and kms2_9103 otherwise.
        var name = Singleton<MonitoringSystem>.Ins.PlayerCharacterType == MainSystem.Character.First ? "kms1_910" : "kms2_910";
        name += pos;
        return name;
    }
    #endregion

    #region 一時的にここで管理

    /// <summary>
    /// constNo indexes the current line's ConstData, and an index past its rows throws; only props
    /// whose ItemMotionInfo type is AnimEvent or WorldEvent are started.
    /// </summary>
    internal void SetOnConstItemByAnimation(int constNo)
    {
        MonitoringExcelData.ConstModel const_model = this.GetCurrentMotionSetLine().ConstData[constNo];
        if (const_model.PrefabID == "r001_00_k" || const_model.PrefabID == "r001_01_k")
        {
            return;
        }

        ItemMotionInfo.MotionType motion_type = Singleton<ItemMotionInfo>.Ins.GetMotionType(const_model.PrefabID, const_model.ConstJointNo);
        if (motion_type == ItemMotionInfo.MotionType.AnimEvent || motion_type == ItemMotionInfo.MotionType.WorldEvent)
        {
            this.Equipment.StartEquipOnEvent(const_model.PrefabID, const_model.ConstJointNo, const_model.MotionName);
        }
    }

    /// <summary>
    /// Counterpart of SetOnConstItemByAnimation, with the same lookup and filter, ending the prop's
    /// event equipment.
    /// </summary>
    internal void SetOffConstItemByAnimation(int constNo)
    {
        MonitoringExcelData.ConstModel const_model = this.GetCurrentMotionSetLine().ConstData[constNo];
        if (const_model.PrefabID == "r001_00_k" || const_model.PrefabID == "r001_01_k")
        {
            return;
        }

        ItemMotionInfo.MotionType motion_type = Singleton<ItemMotionInfo>.Ins.GetMotionType(const_model.PrefabID, const_model.ConstJointNo);
        if (motion_type == ItemMotionInfo.MotionType.AnimEvent || motion_type == ItemMotionInfo.MotionType.WorldEvent)
        {
            this.Equipment.EndEquipOnEvent(const_model.PrefabID, const_model.ConstJointNo);
        }
    }

    #endregion
}
