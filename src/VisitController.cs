using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class VisitController : Singleton<VisitController>
{
    /// <summary>
    /// The eye fade prefab is loaded through AssetBundleManager the first time an eye fade command
    /// runs and is parented to the camera-space effect canvas. The same instance is then reused
    /// until CreateEventImage destroys it.
    /// </summary>
    private const string EyeFadePath = "Prefabs/Effects/EyeFade";
    /// <summary>
    /// ExecUICommand treats any UIID that starts with this prefix as a dialog request rather than
    /// an effect prefab, and getDialogType maps the full string to a VisitDialogType value.
    /// </summary>
    private const string DialogPrefix = "dia_";   // 汎用ダイアログの先頭文字列
    /// <summary>
    /// GetExtEffectIndex searches backwards for the last row whose UIID equals this name, and
    /// InitAnimationWithoutExt loads motions only up to that row.
    /// </summary>
    private const string ExtendEffect = "TextEffVisitation02";   // 面会延長を1、として、表示されなくなるテキストエフェクト
    /// <summary>
    /// The EventImageID of a row is appended to this path. CreateEventImage names the instance with
    /// the bare ID so that SetEventImage can detect a repeated request.
    /// </summary>
    private const string EventImagePath = "Prefabs/Images/BG/";   // BG:BackGroundの略。
    /// <summary>
    /// This folder is shared by UI command effects (ExecUICommand) and INIT_ effects (SetEffect);
    /// the prefab name is appended directly, with no separator added.
    /// </summary>
    private const string EffectPath = "Prefabs/Effects/";   // エフェクトが入っているフォルダのパス
    /// <summary>
    /// When EffectLoopNum is -1, an EffectType with this prefix creates EffectObject from the rest
    /// of the name. For example, "INIT_Frosted00" loads Prefabs/Effects/Frosted00 and names the
    /// instance "Frosted00".
    /// </summary>
    private const string EffectINITprefix = "INIT_";   // 画面演出システムの初期化。
    /// <summary>
    /// When EffectLoopNum is -1, an EffectType with this prefix destroys the current EffectObject;
    /// the rest of the name is not read.
    /// </summary>
    private const string EffectENDprefix = "END_";   // 画面演出システムの終了。

    #region DirectAproachColliderName
    /// <summary>
    /// Each value is compared with the GameObject names of colliders found under the player model.
    /// InitDAColliders indexes them by name in DACindex, SetDACollider activates them, and
    /// IsTapCollider returns the matching constant when a ray hits that object.
    /// </summary>
    public const string DAC_Head = "DACollider001"; // こめかみ・右頬を撫でる
    public const string DAC_ForeHead = "DACollider002"; // 額
    public const string DAC_RightEye = "DACollider003"; // 目尻 右
    public const string DAC_LeftEye = "DACollider004"; // 目尻 左
    public const string DAC_Palm = "DACollider005"; // 側面
    public const string DAC_Thumb = "DACollider006"; // 親指
    public const string DAC_FlipHair = "DACollider007"; // 前髪
    public const string DAC_IndexFinger = "DACollider008"; // 人差し指
    public const string DAC_LittleFinger = "DACollider009"; // 小指
    public const string DAC_Body = "DACollider010"; // からだ
    public const string DAC_FrontHair0 = "DACollider011"; // 前髪左（ハルトから見て）
    public const string DAC_FrontHair1 = "DACollider012"; // 前髪右（ハルトから見て）
    public const string DAC_SideHairR = "DACollider013"; // アオイの髪右側
    public const string DAC_SideHairL = "DACollider014"; // アオイの髪左側
    public const string DAC_CheekR = "DACollider015"; // 右ほっぺ
    public const string DAC_CheekL = "DACollider016"; // 左ほっぺ
    public const string DAC_Neck = "DACollider017"; // 首
    #endregion

    /// <summary>
    /// タップ時のSE
    /// </summary>
    const SoundDefine.SEList TapSE = SoundDefine.SEList.SE_GLASS_CONCON;

    /// <summary>
    /// 成功時のSE
    /// </summary>
    const SoundDefine.SEList DASuccesSE = SoundDefine.SEList.UI_VISIT_COMP;

    /// <summary>
    /// タップとみなす保留状態の時間。
    /// </summary>
    const float HoldLimitTime = 2f;

    /// <summary>
    /// タップ時のエフェクトが出るまでの時間
    /// </summary>
    [Header("【DA】タップ時のエフェクトが出るまでの時間")]
    [SerializeField]
    private const float TapEffectDelay = 0.3f;

    #region Member
    /// <summary>
    /// State Machine
    /// </summary>
    private StateMachine _StateMachine;

    /// <summary>
    /// 状態
    /// </summary>
    private enum State
    {
        /// <summary>
        /// Init only forwards to Setup, and Setup runs VisitSetup on enter and forwards to
        /// ExecuteExcel. ExecuteExcel is requested again for every row and every jump. Finish
        /// chooses between Trailer and leaving, and None does nothing, so the scene stays idle
        /// there.
        /// </summary>
        Init,
        Setup,
        ExecuteExcel,
        Finish,
        Trailer,
        None,
    }

    /// <summary>
    /// 面会のステートマシン
    /// </summary>
    [Serializable]
    private class StateMachine : global::StateMachine<State>
    {
    }

    /// <summary>
    /// 現在の面会のID
    /// </summary>
    private string CurrentMenkaiID = string.Empty;
    /// <summary>
    /// Set in ModelSetUp from the visit table type. It selects the "1" variant of the character
    /// prefab path instead of "0".
    /// </summary>
    private bool isEnding = false;

    /// <summary>
    /// 面会イベントの開始・終了時に更新されるID。
    /// ID列にIDがある場合に、前フレームと変更があるかどうかチェックされる。
    /// もし変更があったら、改ページがされていることになるので、背景と立ち絵を切り替える。
    /// </summary>
    public string GroupID;

    /// <summary>
    /// Excel読み込みの進捗度
    /// </summary>
    public int ProgressIndex = 0;

    /// <summary>
    /// commandごとのコールバック
    /// </summary>
    private Func<bool> _CheckCommand;

    /// <summary>
    /// Late Updateで追加で実行したい処理
    /// </summary>
    private Action _LateUpdateCommand;

    /// <summary>
    /// BGのModel
    /// </summary>
    private GameObject BackGroundModel;

    /// <summary>
    /// PlayerのModel
    /// </summary>
    private GameObject PlayerModel;

    /// <summary>
    /// Playerのモーションコントローラー
    /// </summary>
    private PlayerController _PlayerController;

    /// <summary>
    /// リップシンクのコントローラー
    /// </summary>
    private LipController _LipController;

    /// <summary>
    /// 表情
    /// </summary>
    private TextureBlendController _FacialTexBlend;

    /// <summary>
    /// 服
    /// </summary>
    private TextureBlendController _BodyTexBlend;

    /// <summary>
    /// テキストコントローラー
    /// </summary>
    private VisitationMessageController Message;

    /// <summary>
    /// サブテキストコントローラー
    /// </summary>
    private VisitationSubMessageController SubMessage;

    /// <summary>
    /// イベント用のテキスト
    /// </summary>
    private VisitationEventController EventMessage;

    /// <summary>
    /// DA開始時のUI
    /// </summary>
    private GameObject DirectApproachUI;

    /// <summary>
    /// テキストのタップ時に処理したい内容
    /// </summary>
    private Action _EventTap;

    /// <summary>
    /// テキストがタップされたフラグ
    /// </summary>
    private bool _IsMessageTapped;

    /// <summary>
    /// モーションのスキップフラグ
    /// </summary>
    private bool _IsSkipMotion;

    /// <summary>
    /// モーションのスキップ禁止フラグ
    /// </summary>
    private bool _IsProhibitMotionSkip;

    /// <summary>
    /// テキストのスキップをできるかどうか
    /// </summary>
    private bool _IsEnableTextSkip;

    /// <summary>
    /// フェード秒数
    /// </summary>
    [NonSerialized] public float FadeSec = 2f;

    /// <summary>
    /// 待機用タイマー
    /// </summary>
    private float _WaitTimer;

    /// <summary>
    /// ダイレクトアプローチで入力がない時間
    /// </summary>
    private float _DirectApproachLeaveTimer = 0f;

    /// <summary>
    /// ダイレクトアプローチの種類のコマンド
    /// </summary>
    private DirectApproach _DirectApproachType = DirectApproach.None;

    /// <summary>
    /// ダイレクトアプローチの種類（ダイレクトアプローチの数のみ）
    /// </summary>
    public enum DirectApproach
    {
        /// <summary>
        /// None (-1) means no result yet. Select0 to Select4 are used as indexes into DA_BranchList
        /// and DA_Number, so Select2 picks the third BranchTarget row after the direct-approach
        /// row.
        /// </summary>
        None = -1,
        Select0,
        Select1,
        Select2,
        Select3,
        Select4,
        Max,
    }

    /// <summary>
    /// ダイレクトアプローチの分岐先
    /// </summary>
    private List<string> DA_BranchList = new List<string>();

    /// <summary>
    /// 複数選択の分岐先
    /// </summary>
    private int _ChoiceIndex = -1;

    /// <summary>
    /// スキップ禁止モーションの配列
    /// </summary>
    private List<PlayerController.MotionData> _NoSkipMotion = new List<PlayerController.MotionData>();

    /// <summary>
    /// スキップ禁止モーションの開始確認フラグ
    /// </summary>
    private List<bool> _NoSkipNotionFlag = new List<bool>();

    /// <summary>
    /// モーション更新フラグ
    /// </summary>
    private bool _IsUpdateMotion;


    #region 戻れないように
    /// <summary>
    /// 通ったイベントの管理
    /// </summary>
    private List<PassData> PassedID = new List<PassData>();

    /// <summary>
    /// イベント管理データ
    /// </summary>
    [Serializable]
    public struct PassData
    {
        /// <summary>
        /// List.Contains compares this struct field by field. A pair of group ID and row index is
        /// therefore recorded only once, however often the row is replayed.
        /// </summary>
        public string GroupID;
        public int ProgIdx;
    }

    #endregion
    #region Effect

    /// <summary>
    /// エフェクトのキャッシュ
    /// </summary>
    public GameObject _EffectObjectCache;

    /// <summary>
    /// アイフェードのアニメーター
    /// </summary>
    /// <remarks>画面全体に対して目を開いたり閉じたりする演出</remarks>
    private Animator Eyefade;
    /// <summary>
    /// This is the screen-overlay effect canvas. UI command effects and event images are parented
    /// here.
    /// </summary>
    private Transform EFFECTCANVAS_OV;
    /// <summary>
    /// This is the camera-space canvas that holds the eye fade and INIT_ effects; setCanvasDist
    /// changes its plane distance.
    /// </summary>
    private Transform EFFECTCANVAS_CAM;
    /// <summary>
    /// Plays the tap, swipe and success feedback during direct approaches. It is found by type
    /// anywhere in the scene, not by path.
    /// </summary>
    private TouchUI _TouchUI;

    /// <summary>
    /// テキスト部分を自動で読み進める時のカウンター用の変数
    /// </summary>
    private float _autoPlayCount = 0f;

    /// <summary>
    /// DA分岐の正解カウント用のリスト
    /// </summary>
    public List<int> DA_Number = new List<int>();

    #endregion

    #region 周回分岐

    /// <summary>
    /// 周回分岐リストデータ型
    /// </summary>
    [Serializable]
    public class BranchData
    {
        /// <summary>
        /// Row index of the BranchTarget in CommandList. Its Text becomes the choice label, and its
        /// stored info is added when the choice is picked.
        /// </summary>
        public int BranchIdx;
        /// <summary>
        /// Set once the player picks this target. IsLoopExit counts these flags, and
        /// CreateLoopBranchChoices passes each choice to SetChoiceText with the inverse of this
        /// flag.
        /// </summary>
        public bool isPassed;
        /// <summary>
        /// Group ID that is jumped to. If it equals the loop row's own TargetBranchID, choosing
        /// this target clears the loop list.
        /// </summary>
        public string JumpID;
    }

    /// <summary>
    /// 周回分岐データのリスト
    /// </summary>
    private List<BranchData> BranchLoopList = new List<BranchData>();

    #endregion
    #region Camera
    /// <summary>
    /// 面会カメラのアニメーター
    /// </summary>
    [Header("カメラのアニメーター")]
    public CameraAnimator _CameraAnimator;

    /// <summary>
    /// 面会カメラ
    /// </summary>
    private Camera _VisitCamera;

    /// <summary>
    /// サウンド終了フラグ
    /// </summary>
    private bool _IsSoundEnd;

    /// <summary>
    /// ボイス設定フラグ
    /// </summary>
    private bool _IsVoiceSet;

    /// <summary>
    /// 面会ウィンドウに戻った一回目の呼び出しかどうか
    /// </summary>
    private bool _IsEnterTrailer;

    /// <summary>
    /// 分岐用の蓄積データキャッシュ
    /// </summary>
    private AccumCache _AccumDataForBranch;

    /// <summary>
    /// 蓄積データキャッシュ
    /// </summary>
    [Serializable]
    public struct AccumCache
    {
        /// <summary>
        /// Each field holds the current top value read from MainSystem. CheckAntoBranch compares
        /// the branch conditions against these fields, and the action condition accepts either of
        /// the two action tops.
        /// </summary>
        public MainSystem.Persona3Kan Pers3KanTop;
        public MainSystem.PersonaAction PersActionTopDoubt;
        public MainSystem.PersonaAction PersActionTopProvoking;
        public MainSystem.Persona2Kou Pers2KouTop;
        public MainSystem.PersonaJung PersJungTop;
        public MainSystem.EndingPoint EndingPointTop;

        /// <summary>
        /// Refreshes every field from MainSystem. When MainSystem is missing it logs an error and
        /// keeps the previous values. ChooseBranchTargetAccumData calls it before each
        /// accumulated-data branch, so conditions see the current totals.
        /// </summary>
        public void GetAccumInfo()
        {
            var mainSys = Singleton<MainSystem>.Ins;
            if (mainSys == null)
            {
                Debug.LogError("MainSystem Instance is NULL");
                return;
            }

            Pers3KanTop = mainSys.IsTop3Kan();
            PersActionTopDoubt = mainSys.IsTopActionDoubt();
            PersActionTopProvoking = mainSys.IsTopActionProvoking();
            Pers2KouTop = mainSys.IsTop2Kou();
            PersJungTop = mainSys.IsTopJung();
            EndingPointTop = mainSys.IsTopEndingPoint();
        }
    }

    #region Fade

    /// <summary>
    /// テキストを表示する背景のフェード用
    /// </summary>
    private RawImage _FadePanelForMonologue;

    /// <summary>
    /// テキストの背景のフェードがアクティブかどうかを調べる
    /// </summary>
    private bool _IsActiveFadeText = false;

    /// <summary>
    /// テキストの背景のフェードにかかる時間
    /// </summary>
    private GameTimer _FadeTextTimer = new GameTimer(0f, false);

    /// <summary>
    /// テキストの背景のフェードがオフ(暗く)か
    /// </summary>
    private bool _IsFadeOutText = false;

    #endregion

    #endregion

    #region EventImageCache

    /// <summary>
    /// エフェクトのGO
    /// </summary>
    private GameObject EffectObject;

    /// <summary>
    /// 拡大付属のGO
    /// </summary>
    private GameObject EventImage;

    /// <summary>
    /// ライトアニメーター
    /// </summary>
    private Animator _lightaniamtor;
    /// <summary>
    /// Looks up the Animator on a sibling named "Directional light" on first use and caches it.
    /// Only the light terms in ExecSpecialBranchSPTerm use it.
    /// </summary>
    private Animator LightAnimator
    {
        get
        {
            // The ?? keeps the lookup to the first call that finds a component; later calls return
            // the cached Animator.
            return this._lightaniamtor = this._lightaniamtor ?? this.transform.parent.FindChild("Directional light").GetComponent<Animator>();
        }
    }

    #endregion

    #region About EX gyro

    /// <summary>
    /// 面会イベント中、途中で購入画面を出す箇所で使われているフラグ。
    /// </summary>
    private bool isEndShop = false;
    /// <summary>
    /// Set by button 0 of dia_1501. The check installed by ExecPaymentDialog then opens the shop on
    /// its next run and clears the flag.
    /// </summary>
    private bool isEndDialog = false;

    /// <summary>
    /// デバイスがジャイロを使用できるかどうか
    /// </summary>
    private bool isSupportGyro = false;

    /// <summary>
    /// 拡張のダイレクトアプローチを実装するかどうか
    /// </summary>
    bool IsDirectArroachEX = false;

    /// <summary>
    /// ダイレクトアプローチが開始しているかどうか
    /// </summary>
    private bool _IsDirectApproachStart = false;

    /// <summary>
    /// ジャイロがOKとみなす角度
    /// </summary>
    [Header("ジャイロがOKとみなす角度")] public float GyroOKDegree = 15f;

    #endregion

    #region 11/7 ダイレクトアプローチ追記
    /// <summary>
    /// ダイレクトアプローチ用の当たり判定
    /// </summary>
    List<GameObject> DA_Colliders;
    /// <summary>
    /// Maps each collider's GameObject name to its index in DA_Colliders. It is rebuilt by
    /// InitDAColliders during every VisitSetup.
    /// </summary>
    Dictionary<string, int> DACindex;
    #endregion

    /// <summary>
    /// タップしたときのタップ位置
    /// </summary>
    Vector3 _TapPosition = new Vector3();

    /// <summary>
    /// updateでレイキャスト処理を入れるようにするかどうか。
    /// </summary>
    bool _RequestRayCast = false;

    /// <summary>
    /// ショップで購入する商品
    /// </summary>
    private ShopItemMan.Data _ShopMenkaData;
    #endregion

    /// <summary>
    /// 表情のテクスチャブレンド
    /// </summary>
    public static TextureBlendController TexBlendFacial
    {
        get
        {
            // Reads the component cached on the singleton instance. It is null until
            // ComponentCache has run inside VisitSetup.
            return _Instance._FacialTexBlend;
        }
    }

    /// <summary>
    /// 服のテクスチャブレンド
    /// </summary>
    public static TextureBlendController TexBlendBody
    {
        get
        {
            // Same as TexBlendFacial: it is filled by ComponentCache from the player model's
            // "BodyTexBlend" child.
            return _Instance._BodyTexBlend;
        }
    }

    /// <summary>
    /// Only the singleton instance keeps this component; a duplicate destroys itself before
    /// building anything. Both state machines are built here, so they exist before Start can jump
    /// straight to the Trailer state.
    /// </summary>
    void Awake()
    {
        if (this != Ins)
        {
            Destroy(this);
            return;
        }

        SetupStateMachine();
        SetupFinFlow();
    }

    void Start()
    {
        InputManager.Clear();

        // Clears a single-tap handler left over from earlier input. Event, tap and direct-approach
        // setups assign their own handlers per row. When a trailer is still reserved,
        // ContinueRunTrailer skips the Init and Setup path, and because Start runs before the
        // first Update, that Update already runs the Trailer state.
        InputManager.EventSingleTap = null;
        //もし、面会イベントが終わった直後に戻ってきた場合、
        if (IsRunTrailer())
            ContinueRunTrailer();
    }

    /// <summary>
    /// Clears the static InputManager handlers, several of which are closures created by this
    /// controller.
    /// </summary>
    void OnDestroy()
    {
        InputManager.Clear();
    }

    void Update()
    {
        // Runs the current state's update. During ExecuteExcel this is ExecuteEndCheck, which
        // polls the current row's end condition once per frame.
        _StateMachine.UpdateState();

        // The monologue fade is advanced outside the state machine, so it continues across row
        // changes and into the trailer.
        UpdateTextFade();
    }

    /// <summary>
    /// Runs the polling that direct-approach setups store in _LateUpdateCommand, for example
    /// raycasting a tap position queued during Update input. InitExecuteExcel clears it when the
    /// next row starts.
    /// </summary>
    void LateUpdate()
    {
        //追加で実行したい処理
        _LateUpdateCommand.Call();
    }
    #region Update内で回しているステート
    #region StateMachine

    /// <summary>
    /// Setup State Machine
    /// </summary>
    private void SetupStateMachine()
    {
        // Every state is registered before SetState(State.Init), so the transitions requested from
        // the update actions find their targets.
        _StateMachine = new StateMachine();

        _StateMachine.SetStateMachineName(this);

        SetupStateInit();
        SetupStateSetup();
        SetupStateExecuteExcel();
        SetupStateFinish();
        SetupStateTrailer();
        SetupStateNone();

        _StateMachine.SetState(State.Init, true, true);
    }

    /// <summary>
    /// Init State Setup
    /// </summary>
    private void SetupStateInit()
    {
        var state = State.Init;

        Action onEnter = () =>
        {

        };

        Action onUpdate = () =>
        {
            // Init does nothing but move on; the real setup happens in Setup's enter action.
            _StateMachine.SetState(State.Setup, true, true);
        };

        Action onExit = () =>
        {

        };

        _StateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    /// <summary>
    /// Setup State Setup
    /// </summary>
    private void SetupStateSetup()
    {
        var state = State.Setup;

        Action onEnter = () =>
        {
            // VisitSetup loads the models and resets ProgressIndex to 0 before ExecuteExcel's
            // first enter reads row 0.
            VisitSetup();
        };

        Action onUpdate = () =>
        {
            _StateMachine.SetState(State.ExecuteExcel, true, true);
        };

        Action onExit = () =>
        {

        };

        _StateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    /// <summary>
    /// ExecuteExcel State Setup
    /// </summary>
    private void SetupStateExecuteExcel()
    {
        var state = State.ExecuteExcel;

        Action onEnter = () =>
        {
            // Applies the row at ProgressIndex. A jump made inside this call sets ProgressIndex
            // itself and requests ExecuteExcel again.
            ExecuteExcelLine();
        };

        Action onUpdate = () =>
        {
            // Polls the row's end condition and advances to the next row or to Finish.
            ExecuteEndCheck();
        };

        Action onExit = () =>
        {

        };

        _StateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    /// <summary>
    /// Finish State Setup
    /// </summary>
    private void SetupStateFinish()
    {
        var state = State.Finish;

        Action onEnter = () =>
        {
            // Visit end processing and the log reset run on each entry into Finish, which includes
            // the second entry made by the fin flow after a trailer.
            Singleton<VisitTableMan>.Ins.CheckVisitEndProc();

            //面会ログのリセット
            Singleton<BackLogManager>.Ins.VisitLogReset();

        };
        Action onUpdate = () =>
        {
            // PhaseFinished runs on update and always leaves Finish, either for Trailer or for
            // None. Its work is therefore done once per entry.
            PhaseFinished();
        };
        Action onExit = () =>
        {

        };
        _StateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    /// <summary>
    /// Trailer State Setup
    /// </summary>
    private void SetupStateTrailer()
    {
        var state = State.Trailer;

        Action onEnter = () =>
        {
            // Marks the trailer as entered, so IsRunTrailer answers false from now on. When a fin
            // state later requests Finish again, PhaseFinished takes the normal exit path instead
            // of restarting the trailer.
            _IsEnterTrailer = true;
        };
        Action onUpdate = () =>
        {
            // The trailer, bonus and purchase flow is the nested _FinStateMachine, and it is
            // advanced only from this update.
            PhaseTrailer();
        };
        Action onExit = () =>
        {

        };
        _StateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    /// <summary>
    /// None State Setup
    /// </summary>
    private void SetupStateNone()
    {
        var state = State.None;
        Action onEnter = () =>
        {

        };
        Action onUpdate = () =>
        {

        };
        Action onExit = () =>
        {

        };

        _StateMachine.Add(state, onEnter, onUpdate, onExit);
    }
    #endregion
    /// <summary>
    /// トレーラー再開処理
    /// </summary>
    private void ContinueRunTrailer()
    {
        // Rebuilds the models, caches and colliders, because TrailerInit needs _PlayerController
        // to hide the character.
        VisitSetup();

        // Clears the pause action that VisitSetup has just installed, so the corner button has no
        // handler from here during the resumed trailer.
        Singleton<CornerButton>.Ins.ClearAction();

        // フェードや、Aブロックのスキップ処理
        TrailerInit(true);
        // TrailerInit(true) has already set the fin flow to Start; this moves the main machine
        // into Trailer so that the fin flow gets updates.
        _StateMachine.SetState(State.Trailer, true, true);
    }
    /// <summary>
    /// Visit Setup
    /// </summary>
    private void VisitSetup()
    {
        // Stops every SE and the BGM before anything from the new visit plays.
        SoundMan.RequestSE(SoundDefine.SEList.SE_ALLSTOP);
        SoundMan.RequestStopBGM();

        Singleton<MainSystem>.Ins.AddSceneHistory("Visit");

        //ポーズメニューへのアクセス制限
        Singleton<CornerButton>.Ins.SetAction(null, Singleton<VisitationPauseControll>.Ins.Pause, null, null);

        //面会開始処理
        CurrentMenkaiID = Singleton<VisitTableMan>.Ins.NowRequestID;

        // NowRequestID from VisitTableMan identifies the visit. ModelSetUp reads the same ID for
        // its table row, and the payment flow, shop lookups and GetEpNo use CurrentMenkaiID.
        Debug.Log("面会[" + CurrentMenkaiID + "]を開始");

        //Model Setup
        ModelSetUp();

        //Cache
        ComponentCache();

        // Must follow ComponentCache, which finds the fade panel this call writes to.
        // InitDAColliders and SetUpMotion below also need the cached _PlayerController.
        SetupFadePanel();

        //NewDA_Setup
        InitDAColliders();

        //モーション初期化
        SetUpMotion();

        //player Init
        if (Singleton<VisitMan>.Ins.CommandList.Count > 0)
        {
            // GroupID is seeded with the first row's ID. ProcessChangedGroupID therefore sees no
            // change on row 0, and only a later row with a different ID starts a new page.
            GroupID = Singleton<VisitMan>.Ins.CommandList[0].ID;
        }

        //Index Init
        ProgressIndex = 0;

        // Gyro support is read on each setup. Direct-approach types 4100, 4200, 4300 and 6300 give
        // tap-only results when it is false, and PhaseFinished turns the gyro off again.
        isSupportGyro = SystemInfo.supportsGyroscope;

        if (isSupportGyro)
        {
            Input.gyro.enabled = true;
            Debug.Log("ジャイロ有効化");
        }

        // Cleared so that a later Finish can still start a reserved trailer.
        _IsEnterTrailer = false;

        //面会ログのリセット
        Singleton<BackLogManager>.Ins.VisitLogReset();
    }

    /// <summary>
    /// SetUP Motion
    /// </summary>
    private void SetUpMotion()
    {
        // Loads every motion the whole command list may need, from row 0 to the last row.
        InitAnimationALL();
    }

    /// <summary>
    /// Cache
    /// </summary>
    private void ComponentCache()
    {
        // Every lookup uses a fixed child path under this object's parent or under the player
        // model. FindChild returns null for a missing path, and the chained GetComponent call then
        // throws, so these hierarchy paths must exist.
        _PlayerController = PlayerModel.GetComponent<PlayerController>();
        _LipController = PlayerModel.GetComponent<LipController>();
        _FacialTexBlend = PlayerModel.GetComponent<Transform>().FindChild("FacialTexBlend").GetComponent<TextureBlendController>();
        _BodyTexBlend = PlayerModel.GetComponent<Transform>().FindChild("BodyTexBlend").GetComponent<TextureBlendController>();
        DirectApproachUI = transform.parent.FindChild("VisitTextArea/DirectApproachIcon").gameObject;

        _VisitCamera = transform.parent.FindChild("VisitationCamera").GetComponent<Camera>();
        // The serialized _CameraAnimator is overwritten with the component found on the visit
        // camera. ExecuteExcelLine queues camera tasks only when this is not null.
        _CameraAnimator = _VisitCamera.GetComponent<CameraAnimator>();
        Message = transform.parent.FindChild("VisitTextArea").GetComponent<VisitationMessageController>();
        SubMessage = transform.parent.FindChild("VisitTextArea").GetComponent<VisitationSubMessageController>();
        EventMessage = transform.parent.FindChild("EventMessage").GetComponent<VisitationEventController>();
        // The TouchUI is searched across the whole scene rather than by path.
        _TouchUI = FindObjectOfType<TouchUI>();
        EFFECTCANVAS_OV = transform.parent.FindChild("EFFECT_Overlay");
        EFFECTCANVAS_CAM = transform.parent.FindChild("EFFECT_Camera");

        _FadePanelForMonologue = transform.parent.FindChild("VisitTextArea/FadePanelForMonologue").GetComponent<RawImage>();
    }

    /// <summary>
    /// テキストの背景のフェード初期化
    /// </summary>
    private void SetupFadePanel()
    {
        // The monologue panel starts fully transparent and disabled. ExecFadeText enables it when
        // a text fade begins.
        var color = ColorMan.GetColor(ColorDefine.Define.fadeblack);
        color.a = 0f;
        _FadePanelForMonologue.color = color;
        _FadePanelForMonologue.enabled = false;
    }

    /// <summary>
    /// 立ち絵と背景の初期化
    /// </summary>
    private void ModelSetUp()
    {
        string filename = "Prefabs/Visit/";  // ファイルのパス
        //キャラ立ち絵のモデル作成
        var charaID = Singleton<MainSystem>.Ins.CharacterNoNow;   // 面会キャラ番号
        charaID++;  // ファイル名と合致しないためインクリメント

        VisitTableMan.VisitTableData data = Singleton<VisitTableMan>.Ins.GetTableData(Singleton<VisitTableMan>.Ins.NowRequestID);

        isEnding = (data.Type == VisitTableMan.Type.Ending);

        #region Model Setup
        // The prefab name is "V_hm0", then "1" for an ending visit or "0" otherwise, then
        // CharacterNoNow plus one. Character 0 gives "V_hm001" in a normal visit and "V_hm011" in
        // an ending.
        string charaPath = "V_hm0";

        charaPath += isEnding ? "1" : "0";

        charaPath += charaID.ToString();

        Debug.Log("CharaPrefab => [" + charaPath + "]");

        // Both models are parented to this object's parent with worldPositionStays false, so they
        // keep the local placement stored in the prefab.
        PlayerModel = Instantiate(AB.AssetBundleManager.LoadAsset(filename + charaPath)) as GameObject;
        PlayerModel.name = charaPath;
        PlayerModel.GetComponent<Transform>().SetParent(GetComponent<Transform>().parent, false);

        //背景のモデル作成
        //面会イベントのIDを元に背景を設定
        string eventIDStr = data.ModelID;  // モデル番号

        // A table row with no model ID falls back to the "r000" background prefab.
        if (!eventIDStr.HasValue())
        {
            eventIDStr = "r000";
        }

        Debug.Log("BGPrefab => [" + filename + eventIDStr + "]");

        BackGroundModel = Instantiate(AB.AssetBundleManager.LoadAsset(filename + eventIDStr)) as GameObject;
        BackGroundModel.name = eventIDStr;
        BackGroundModel.GetComponent<Transform>().SetParent(GetComponent<Transform>().parent, false);
        #endregion
    }

    /// <summary>
    /// Init Animation
    /// </summary>
    private void InitAnimationALL()
    {
        // An empty command list gives endIndex -1. The row loop in InitAnimation then does
        // nothing, and only the lip-sync motions are loaded.
        int endIndex = Singleton<VisitMan>.Ins.CommandList.Count - 1;
        InitAnimation(endIndex);
    }

    /// <summary>
    /// 演出の途中から開始しているため、演出の終了位置まででアニメーションを読み込む
    /// </summary>
    private void InitAnimationWithoutExt()
    {
        int endIndex = GetExtEffectIndex();
        InitAnimation(endIndex);
    }

    /// <summary>
    /// 指定した場所までのアニメーションを読み込む
    /// </summary>
    private void InitAnimation(int endIndex)
    {
        // Collects unique motion names from rows 0 to endIndex inclusive and passes them all to
        // the player's AnimGroup in a single SetAnimation call.
        List<string> BodyMotions = new List<string>();

        // "l00" is always included, so its lip-sync motions are loaded even when no row names a
        // lip set.
        List<string> lipSyncMots = new List<string> { "l00" };

        for (int i = 0; i <= endIndex; i++)
        {
            VisitMan.VisitCommandData data = Singleton<VisitMan>.Ins.CommandList[i];

            if (data.BodyMotID.HasValue())
            {
                BodyMotions.AddUnique(data.BodyMotID);
                // Each body motion also loads a variant whose suffix depends on the character:
                // "_h" for character 0 and "_h1" for any other. A body ID "X" for character 0 adds
                // "X" and "X_h".
                BodyMotions.AddUnique(data.BodyMotID + ((Singleton<MainSystem>.Ins.CharacterNoNow == 0) ? "_h" : "_h1"));
            }
            if (data.FaceMotID.HasValue())
            {
                BodyMotions.AddUnique(data.FaceMotID);
            }
            if (data.LipMotSetID.HasValue())
            {
                lipSyncMots.AddUnique(data.LipMotSetID);
            }
        }

        // Each lip set expands into five motion names numbered 1 to 5; "l00" yields "hm001_l001"
        // through "hm001_l005". These use Add rather than AddUnique.
        for (int i = 0; i < lipSyncMots.Count; i++)
        {
            for (int j = 1; j <= 5; j++)
            {
                var strMot = "hm001_" + lipSyncMots[i] + j;

                BodyMotions.Add(strMot);
            }
        }

        _PlayerController.AnimGroup.SetAnimation(BodyMotions.ToArray());
    }

    /// <summary>
    /// String of the ext effect
    /// </summary>
    /// <returns></returns>
    private int GetExtEffectIndex()
    {
        // Searches from the end, so the last matching row wins. With no match it returns the last
        // index, which covers the whole list.
        for (var i = Singleton<VisitMan>.Ins.CommandList.Count - 1; i >= 0; i--)
        {
            if (!Singleton<VisitMan>.Ins.CommandList[i].UIID.HasValue()) { continue; }

            if (Singleton<VisitMan>.Ins.CommandList[i].UIID != ExtendEffect) { continue; }

            return i;
        }

        return Singleton<VisitMan>.Ins.CommandList.Count - 1;
    }

    /// <summary>
    /// 面会UIから呼ばれる。
    /// </summary>
    public void ReinitAnimationFromSHOP()
    {
    }

    /// <summary>
    /// Execute Excel Line
    /// </summary>
    private void ExecuteExcelLine()
    {
        //初期化
        InitExecuteExcel();

        // With no rows, nothing is applied after the reset, and no row presentation or end
        // condition is installed.
        if (Singleton<VisitMan>.Ins.CommandList.Count <= 0)
        {
            return;
        }

        //Excel情報
        VisitMan.VisitCommandData data = Singleton<VisitMan>.Ins.CommandList[ProgressIndex];

        // 音声フラグ初期化
        _IsVoiceSet = false;

        // SE・BGM終了フラグ初期化
        _IsSoundEnd = false;

        // 分岐等のフラグ
        bool isfinished = false; // 面会がおわったかどうかのフラグ。
        // Set by UI rows that open a dialog. Like isfinished, it skips all remaining row effects,
        // so a dialog row shows no text and plays no sound of its own.
        bool isCommandReturn = false;

        // 面会IDが存在する場合
        // 面会IDが更新されている場合、改ページの処理をする
        ProcessChangedGroupID(data, ref _IsVoiceSet);

        // ジャンプジャンクション解除
        if (data.Command == VisitMan.EventCommand.JumpJunction)
        {
            // A JumpJunction row only moves ProgressIndex to the first row whose ID equals
            // TargetJunctionID. It plays no motion and sets no end condition, because the jump
            // requests ExecuteExcel again.
            ExecJumpJunction(data);
            return;
        }

        //モーション
        SetMotion(data);

        // メインコマンドの処理呼び出し
        ExecMainCommand(data, _IsSoundEnd, ref isfinished, ref isCommandReturn);

        // 終了条件の処理
        ExecEndCommand(data);

        // SetMotion runs before the main command, and ExecEndCommand runs after it, so any wait
        // installed by the main command takes precedence over the sheet's end term. Rows that end
        // the visit or open a dialog stop here, and the rest applies the presentation of ordinary
        // rows.
        if (isfinished || isCommandReturn) return;

        // 体パーツ変更
        // リアルタイム参照されているため、数値の代入だけで済ませる。
        if (data.PartsID.HasValue())
        {
            // SetPartsChange decides from PartsDispCommand whether PartsID is applied as a model
            // change or shown and hidden.
            SetPartsChange(data);
        }

        // 顔の目の位置変更
        if (data.FaceEyeAnimeNum.HasValue())
        {
            // The eye animation is set only for rows that give a value.
            _PlayerController.SetEyeAnimation(data.FaceEyeAnimeNum);
        }

        // SE
        if (data.SEID != -1)
        {
            // -1 means no SE. The SE and BGM completion callbacks both set _IsSoundEnd, which the
            // SoundStart end term waits for; on a row with both, whichever callback fires first
            // releases the wait.
            SoundMan.RequestSE(data.SEID, delegate () { _IsSoundEnd = true; });
        }

        // BGM
        // BGMの再生は、複数再生の可能性が無いため、
        // 最後にリクエストされたものが再生される
        if (data.BGMID != -1)
        {
            // -1 means no BGM.
            SoundMan.RequestBGM(data.BGMID, delegate () { _IsSoundEnd = true; });
        }

        // ボイス
        if (_IsVoiceSet && data.VoiceIDs[0].HasValue())
        {
            // Voice is requested only on a row whose ID differs from GroupID, which is the first
            // row of a new page, and only when the first voice ID is filled in. The whole VoiceIDs
            // array is then passed.
            SoundMan.RequestVoice(data.VoiceIDs);
        }

        // SetLipSync enables the mouth controller only for the two speaker names it checks and
        // disables it for anyone else.
        SetLipSync(data);

        SetText(data);

        // カメラアニメーションリクエスト
        if (data.CameraName.HasValue() && _CameraAnimator != null)
        {
            // Camera tasks are queued only when a CameraAnimator was found on the visit camera.
            _CameraAnimator.AddTask(data.CameraName);
        }

        // 着衣の差分変更
        if (data.BodyTexBaseID.Length > 0 && data.BodyTexSecondID.Length > 0)
        {
            // A body texture blend is requested only when both the base and the second texture IDs
            // are non-empty. The blend timing and the row's face and body motion IDs are passed
            // with them.
            _BodyTexBlend.Request(
                data.BodyTexBaseID,
                data.BodyTexSecondID,
                data.BodyTexBlendTiming,
                data.FaceMotID,
                data.BodyMotID);
        }

        // 表情の差分変更
        if (data.FaceTexBaseID.Length > 0 && data.FaceTexSecondID.Length > 0)
        {
            // Same rule for the face: both texture IDs must be present.
            _FacialTexBlend.Request(
                data.FaceTexBaseID,
                data.FaceTexSecondID,
                data.FaceTexBlendTiming,
                data.FaceMotID,
                data.BodyMotID);
        }

        // リムアウトラインのオフ
        _FacialTexBlend.DisableRim = !data.IsOnRimOutline;
        // Rim outlines are reset on every row, so a row without IsOnRimOutline turns them off on
        // both the face and the body.
        _BodyTexBlend.DisableRim = !data.IsOnRimOutline;

        // Called for every row: an empty image ID removes the current event image, the same ID
        // keeps it, and a new ID replaces it.
        SetEventImage(data.EventImageID);

        // エフェクトの表示
        if (data.EffectType.HasValue())
        {
            // Effects change only on rows that name one. SetEffect handles the INIT_, END_ and
            // trigger forms.
            SetEffect(data.EffectType, data.EffectLoopNum);
        }

        // 分岐ターム番号のいずれか（特殊演出で使う）
        ExecSpecialBranchSPTerm(data.BranchSPTerm);

        // 蓄積情報、追記変更
        AddStoredInfomation(ProgressIndex);
    }

    /// <summary>
    /// 終了条件の確認
    /// </summary>
    private void ExecuteEndCheck()
    {
        // Runs before the end condition, so a no-skip motion that finished this frame clears
        // _IsProhibitMotionSkip before the condition reads it.
        UpdateMotion();

        // Branch, choice and direct-approach callbacks return false here and move ProgressIndex
        // themselves through ResetCommand, so this increment happens only for rows that end
        // normally.
        if (!_CheckCommand.Call()) return;

        ProgressIndex++;

        // For example, with 10 rows, finishing row 9 makes ProgressIndex 10, and the visit moves
        // to Finish.
        if (ProgressIndex < Singleton<VisitMan>.Ins.CommandList.Count)
        {
            _StateMachine.SetState(State.ExecuteExcel, true, true);
        }
        else
        {
            _StateMachine.SetState(State.Finish, true, true);
        }
    }
    #endregion
    #region Excel文を実行する上での処理
    /// <summary>
    /// Init
    /// </summary>
    private void InitExecuteExcel()
    {
        // Resets input and per-row callbacks, so handlers from the previous row, such as
        // direct-approach taps or a loop choice check, cannot act during this row.
        InputManager.Clear();

        _CheckCommand = null;
        _LateUpdateCommand = null;
        _EventTap = null;
        _IsMessageTapped = false;
        // The direct-approach icon is hidden here and shown again by EventStartDirectApproach.
        DirectApproachUI.SetActive(false);
    }

    /// <summary>
    /// 面会IDが存在する場合
    /// 面会IDが更新されている場合、改ページの処理をする
    /// </summary>
    /// <param name="data">面会コマンドデータ</param>
    private void ProcessChangedGroupID(VisitMan.VisitCommandData data, ref bool voiceSet)
    {
        // A non-empty ID that differs from GroupID marks a new page: the motion skip flag is reset
        // and the caller's voice flag is raised. Rows with an empty ID stay in the current group.
        if (data.ID.HasValue() && GroupID != data.ID)
        {
            GroupID = data.ID;
            _IsSkipMotion = false;
            voiceSet = true;
        }
    }

    /// <summary>
    /// 復帰したい処理をするために、プログレスインデックスの値を操作する。
    /// </summary>
    /// <param name="data">ジャンプジャンクションの情報</param>
    private void ExecJumpJunction(VisitMan.VisitCommandData data)
    {
        // Finds the first row whose ID equals TargetJunctionID and restarts execution there
        // through ResetCommand. A negative index leaves ProgressIndex unchanged.
        var ret = from d in Singleton<VisitMan>.Ins.CommandList where d.ID == data.TargetJunctionID select d;

        if (ret == null) { return; }

        int index = Singleton<VisitMan>.Ins.CommandList.IndexOf(ret.FirstOrDefault());

        if (index < 0) { return; }

        ResetCommand(index);
    }

    #region モーション
    /// <summary>
    /// モーション
    /// </summary>
    /// <param name="data">面会コマンドデータ</param>
    private void SetMotion(VisitMan.VisitCommandData data)
    {
        // A row that names neither a body nor a face motion leaves the current animation running.
        if (data.BodyMotID.HasValue() || data.FaceMotID.HasValue())
        {
            //モーション
            var motData = new PlayerController.MotionData(data.BodyMotID, data.FaceMotID, data.MotSkipInterp);

            //モーションスキップ禁止
            if (data.IsCanMotSkip == false)
            {
                // ループするモーションはスキップ禁止にできないのでエラーを出す
                if (motData.IsLoopMotionData())
                {
                    // Looping data is reported as an error here, but the motion is still requested
                    // and tracked as no-skip.
                    Debug.LogError("モーションスキップ禁止でエラー Idx " + ProgressIndex + " GID" + data.ID + " " + data.BodyMotID + " " + data.FaceMotID);
                }

                // A no-skip motion replaces the current animation immediately instead of waiting
                // in the queue, and is then tracked until UpdateMotion sees it end.
                _PlayerController.RequestAnimation(motData);

                AddCheckedMotion(motData);
                _IsProhibitMotionSkip = true;
            }
            else
            {
                //スキップ禁止モーション実行中にモーション要求すると、実行中モーションと
                //同じものになることもあるので、終了するまでバッファする
                if (_IsProhibitMotionSkip)
                {
                    // While a no-skip motion is running, later motions are queued, so the request
                    // can neither cut the running motion short nor restart it.
                    _PlayerController.QueueAnimation(motData);
                }
                else
                {
                    _PlayerController.RequestAnimation(motData);
                }
            }
        }
    }

    /// <summary>
    /// モーションリストに追加
    /// </summary>
    /// <param name="motionData">モーションデータ</param>
    private void AddCheckedMotion(PlayerController.MotionData motionData)
    {
        // _NoSkipMotion and _NoSkipNotionFlag are parallel lists; each tracked motion gets a
        // started flag that begins as false.
        _NoSkipMotion.Add(motionData);
        _NoSkipNotionFlag.Add(false);
        // Turns on checking in UpdateMotion from the next ExecuteEndCheck.
        _IsUpdateMotion = true;
    }

    /// <summary>
    /// モーションリストを更新
    /// </summary>
    private void UpdateMotion()
    {
        // 更新チェックが必要かどうか
        if (!_IsUpdateMotion)
        {
            return;
        }

        // 各モーションの進行確認
        for (int i = 0; i < _NoSkipMotion.Count && i < _NoSkipNotionFlag.Count; i++)
        {
            PlayerController.MotionData target = _NoSkipMotion[i];

            // まだ開始していない
            if (!_NoSkipNotionFlag[i])
            {
                // モーション実行確認
                if (!_PlayerController._PlayingMotion.IsEqualData(target))
                {
                    continue;
                }

                // モーション開始したら、フラグを立てる
                _NoSkipNotionFlag[i] = true;
            }
            // 開始しているかつ別のモーションが流れている（流れ終わっている）
            else
            {
                // 違うモーションであるかどうか（流れ終わっている）
                if (_PlayerController._PlayingMotion.IsEqualData(target))
                {
                    // The earliest started motion that is still playing stops the scan, so later
                    // entries are not checked this frame.
                    break;
                }

                // 終わっているので配列から削除し、インデックスを後退しておく
                _NoSkipMotion.RemoveAt(i);
                _NoSkipNotionFlag.RemoveAt(i);
                // At most one finished motion is removed per call; any others are removed on later
                // frames.
                i--;

                // 更新終了
                break;
            }
        }

        // 全てスキップ禁止モーションが終わったかどうか
        if (_NoSkipMotion.Count == 0 || _NoSkipNotionFlag.Count == 0)
        {
            // When both lists are empty, skipping and direct motion requests are allowed again,
            // and checking stops until AddCheckedMotion adds another motion.
            Debug.Log("スキップ禁止モーション:完了");
            _NoSkipMotion.Clear();
            _NoSkipNotionFlag.Clear();
            _IsProhibitMotionSkip = false;
            _IsUpdateMotion = false;
        }
    }
    #endregion
    #region EndCommand
    /// <summary>
    /// メインコマンドの処理
    /// </summary>
    private void ExecMainCommand(VisitMan.VisitCommandData data, bool soundEnd, ref bool isfinished, ref bool isCommandReturn)
    {
        //メインコマンド
        switch (data.Command)
        {
        // Commands not listed in this switch, such as plain text rows or BranchTarget rows, do
        // nothing here and rely on ExecEndCommand for their end condition.
        case VisitMan.EventCommand.BranchAuto:
            ExecAutoBranch(data);
            break;

        // BranchSelect shows the targets in random order; BranchFixed, below, shows them in
        // reversed order.
        case VisitMan.EventCommand.BranchSelect:
            ExecSelectBranch(false);
            break;

        // BranchLoop exits once every loop target has been chosen; BranchLoop2 exits once any two
        // have been chosen.
        case VisitMan.EventCommand.BranchLoop:
            ExecLoopBranch();
            break;

        case VisitMan.EventCommand.BranchLoop2:
            ExecLoopBranch(2);
            break;

        case VisitMan.EventCommand.BranchFixed:
            ExecSelectBranch(true);
            break;

        case VisitMan.EventCommand.UI:
            ExecUICommand(data, ref isCommandReturn);
            break;

        // For all fade commands, a GenericTime of -1 means the default FadeSec.
        case VisitMan.EventCommand.FadeInB:
            ExecFadeNormal(data.GenericTime, FadeManager.setBlackIn);
            break;

        case VisitMan.EventCommand.FadeOutB:
            ExecFadeNormal(data.GenericTime, FadeManager.setBlackOut);
            break;

        // This only darkens the monologue panel behind the text; it does not use FadeManager.
        case VisitMan.EventCommand.FadeOutBText:
            ExecFadeText(data.GenericTime);
            break;

        case VisitMan.EventCommand.FadeInW:
            ExecFadeNormal(data.GenericTime, FadeManager.setWhiteIn);
            break;

        case VisitMan.EventCommand.FadeOutW:
            ExecFadeNormal(data.GenericTime, FadeManager.setWhiteOut);
            break;

        // Eye fades play an animation on a camera-canvas object instead of using FadeManager, and
        // the FadeEnd term waits for that animation.
        case VisitMan.EventCommand.FadeInEye:
            ExecEyeFadeIn();
            break;

        case VisitMan.EventCommand.FadeOutEye:
            ExecEyeFadeOut();
            break;

        case VisitMan.EventCommand.Wait:
            ExecWait(data);
            break;

        case VisitMan.EventCommand.Event:
            ExecEventCommand(data);
            break;

        case VisitMan.EventCommand.End:
            ExecVisitEnd(ref isfinished);
            break;
        }
    }

    /// <summary>
    /// auto branch
    /// </summary>
    /// <param name="data">VisitCommandData</param>
    private void ExecAutoBranch(VisitMan.VisitCommandData data)
    {
        // A row with BranchDirectID hands the following BranchTarget rows to a direct approach
        // instead of evaluating conditions.
        if (data.BranchDirectID.HasValue())
        {
            ExecDireactApproach(data);
            return;
        }

        //branch
        var branchTargetList = new List<KeyValuePair<int, VisitMan.VisitCommandData>>();

        // The targets are the consecutive BranchTarget rows right after this row, each paired with
        // its row index.
        CollectBranchTarget(ref branchTargetList);

        // The first target that has a condition decides how every target is judged. The chosen
        // target's group is then jumped to, and the target row's own stored info is added under
        // its row index.
        var branchType = GetBranchType(branchTargetList);

        //選択処理
        var data2 = ChooseBranchTarget(branchTargetList, branchType);

        //コマンドリセット
        ResetCommandFromGroupID(data2.Value.TargetBranchID);

        //蓄積情報の追加
        AddStoredInfomation(data2.Key);
    }

    /// <summary>
    /// Execute direat approach on branch.
    /// </summary>
    /// <param name="data">VisitCommandData</param>
    private void ExecDireactApproach(VisitMan.VisitCommandData data)
    {
        //branch
        DA_BranchList = new List<string>();
        // Both lists are rebuilt in step, so entry i of DA_Number tells whether the i-th target
        // counts as a success (1) or not (0).
        DA_Number = new List<int>(); //リスト初期化
        // Collection stops at the first row after this one that is not a BranchTarget.
        for (int i = ProgressIndex + 1; i < Singleton<VisitMan>.Ins.CommandList.Count; i++)
        {
            if (Singleton<VisitMan>.Ins.CommandList[i].Command != VisitMan.EventCommand.BranchTarget)
            {
                break;
            }

            //分岐リストのベースに分岐先を追加
            DA_BranchList.Add(Singleton<VisitMan>.Ins.CommandList[i].TargetBranchID);

            //DAでの成功リストのベースに成功失敗の値を追加
            if (Singleton<VisitMan>.Ins.CommandList[i].DASuccessUIType == VisitMan.DASuccessUIType.Success)
                DA_Number.Add(1);
            else
                DA_Number.Add(0);
        }

        //分岐処理
        if (data.BranchDirectID == "8300")
        {//日付をタップするdaは先にエフェクトを出しておく
            // For "8300", the frost trigger is set before the approach starts, which needs an
            // EffectObject created earlier by an INIT_ row. A later "Frosted00" row with number 3
            // resets this trigger.
            EffectObject.GetComponentInChildren<Animator>().SetTrigger("Frosted02");
        }

        // The type setups install their callbacks here, and the row then waits inside those
        // callbacks until CheckInput jumps.
        StartDirectApproach(data.BranchDirectID);
    }

    /// <summary>
    /// 選択する分岐実行
    /// </summary>
    /// <param name="isFixed">順番通りにするかどうか</param>
    private void ExecSelectBranch(bool isFixed)
    {
        // Choices are the BranchTarget rows that follow this row.
        Debug.Log("選択肢");
        //選択肢一覧
        var choices = new List<KeyValuePair<int, VisitMan.VisitCommandData>>();

        CollectBranchTarget(ref choices);

        if (isFixed)
        {
            // BranchFixed reverses the collected order and BranchSelect shuffles it. _ChoiceIndex
            // refers to this reordered list, so the callback reads the target from the same list.
            choices.Reverse();
        }
        else
        {
            choices.Shuffle();
        }

        // 選択肢一覧から、選択肢の内容だけを取り出し
        var choicesStr = (from d in choices select TextReplace.ReplaceStr(d.Value.Text)).ToArray();

        // 選択肢の初期化
        _ChoiceIndex = -1;

        // ウインドウ表示
        Message.SetChoiceText(choicesStr);

        // 選択肢のチェックのコールバック
        _CheckCommand = () =>
        {
            //選択時
            if (_IsMessageTapped)
            {
                //蓄積情報の追加
                AddStoredInfomation(choices[_ChoiceIndex].Key);

                //コマンドリセット
                ResetCommandFromGroupID(choices[_ChoiceIndex].Value.TargetBranchID);
            }

            // Always false: the jump in ResetCommandFromGroupID has already moved ProgressIndex
            // and requested ExecuteExcel, so ExecuteEndCheck must not add one as well.
            return false;
        };
    }

    /// <summary>
    /// ループ分岐
    /// </summary>
    /// <param name="num">終了に必要な選択数（0の場合は全て）</param>
    private void ExecLoopBranch(int num = 0)
    {
        // 周回分岐リスト取得
        if (Deque.isEmpty(BranchLoopList))
        {
            // The list is built only on the first arrival at the loop; later returns to this row
            // reuse it with the passed flags intact.
            Debug.Log("周回分岐開始");
            // リスト新規作成
            for (int i = ProgressIndex + 1; i < Singleton<VisitMan>.Ins.CommandList.Count; i++)
            {
                VisitMan.VisitCommandData tmpData = Singleton<VisitMan>.Ins.CommandList[i];

                if (tmpData.Command != VisitMan.EventCommand.BranchTarget)
                {
                    break;
                }

                // データ追加
                BranchData tmpBranch = new BranchData();
                // Only the row index, passed flag and jump target are stored; the label is read
                // from CommandList each time choices are built.
                tmpBranch.BranchIdx = i;
                tmpBranch.isPassed = false;
                tmpBranch.JumpID = tmpData.TargetBranchID;

                // リストに追加
                BranchLoopList.Add(tmpBranch);
            }
        }

        // 周回分岐終了処理
        bool isLoopExit = IsLoopExit(num);

        // For example, with three targets and BranchLoop2, IsLoopExit returns true after two have
        // been picked, and the loop leaves through the BranchLoopEnd row.
        if (isLoopExit)
        {
            Debug.Log("周回分岐終了");
            LoopBranchExit();
        }
        // 周回分岐選択肢作成
        else
        {
            Debug.Log("周回分岐選択肢作成");
            CreateLoopBranchChoices();
        }
    }
    /// <summary>
    /// A UIID that starts with the dialog prefix opens a dialog and marks the row as returning
    /// early. Any other UIID is loaded as an effect prefab and parented to the overlay canvas, and
    /// a DispEnd term then waits until that object is gone.
    /// </summary>
    private void ExecUICommand(VisitMan.VisitCommandData data, ref bool isCommandReturn)
    {
        if (!data.UIID.HasValue()) { return; }

        //新規ダイアログ表示
        if (data.UIID.StartsWith(DialogPrefix))
        {
            ExecGenericDialog(data.UIID);
            isCommandReturn = true;
            return;
        }

        //演出
        if (EFFECTCANVAS_OV == null) { return; }

        var effect = AB.AssetBundleManager.LoadAsset(EffectPath + data.UIID);
        // A failed load leaves the cache null, so a DispEnd wait on this row ends at the first
        // check.
        _EffectObjectCache = effect == null ? null : Instantiate(effect) as GameObject;

        if (_EffectObjectCache == null) { return; }

        _EffectObjectCache.transform.SetParent(EFFECTCANVAS_OV, false);
    }

    /// <summary>
    /// 汎用フェードの実行
    /// </summary>
    private void ExecFadeNormal(float time, Action<float, bool> fadeMethod)
    {
        // -1 is the value for no time given, and FadeSec (2 seconds unless changed) is used
        // instead. The second argument is false in both cases.
        if (time == -1f)
        {
            fadeMethod.Invoke(FadeSec, false);
        }
        else
        {
            fadeMethod.Invoke(time, false);
        }
    }

    /// <summary>
    /// アイフェードの実行
    /// </summary>
    private void ExecEyeFadeIn()
    {
        CreateEyeFade();

        // Both eye fade directions set the camera canvas plane distance to 0.3 before playing.
        setCanvasDist();

        // Plays the Open state; the FadeEnd term waits for "Wait_Open" to finish.
        Eyefade.Play(AnimState_EyeFade.Base_Layer_Open);
    }

    /// <summary>
    /// アイフェードの実行
    /// </summary>
    private void ExecEyeFadeOut()
    {
        CreateEyeFade();

        setCanvasDist();

        // Plays the Close state; the FadeEnd term waits for "Wait_Close" to finish.
        Eyefade.Play(AnimState_EyeFade.Base_Layer_Close);
    }

    /// <summary>
    /// 待機command
    /// </summary>
    /// <param name="data">ExecEventCommand data</param>
    private void ExecWait(VisitMan.VisitCommandData data)
    {
        // -1 means the sheet left the time empty. The row then ends at its first check instead of
        // waiting.
        if (data.GenericTime == -1f)
        {
            Debug.LogWarning("待機コマンド：待機秒数が入力されていません。");
            _CheckCommand = () => true;
            return;
        }

        // For example, a GenericTime of 1.5 is reduced by each frame's delta, so the row ends on
        // the first frame after at least 1.5 seconds have passed.
        _WaitTimer = data.GenericTime;

        _CheckCommand = () =>
        {
            _WaitTimer -= Time.deltaTime;

            if (_WaitTimer <= 0f)
            {
                return true;
            }

            return false;
        };
    }

    /// <summary>
    /// イベントコマンド
    /// </summary>
    /// <param name="data">ExecEventCommand data</param>
    private void ExecEventCommand(VisitMan.VisitCommandData data)
    {
        //UI表示
        _IsEnableTextSkip = true;
        // Event rows use the separate event text view, and the main and sub message windows are
        // hidden first. SetEndCommandTapOnEvent handles the tap for these rows when their end term
        // is Tap.
        Message.ReqViewOff(0.5f);
        SubMessage.ReqViewOff();
        EventMessage.SetText(data.Text);
    }

    /// <summary>
    /// 面会終了
    /// </summary>
    private void ExecVisitEnd(ref bool isfinished)
    {
        // Finish is requested at once, and isfinished stops the rest of the row from applying.
        _StateMachine.SetState(State.Finish, true, true);
        isfinished = true;
    }

    #region 分岐関連
    /// <summary>
    /// 分岐の種類
    /// </summary>
    public enum BranchType
    {
        /// <summary>
        /// Within the first target that has a condition, Payment takes priority over PLFlag, and
        /// PLFlag over AccumData. None means that no target has any condition.
        /// </summary>
        None,
        AccumData,
        PLFlag,
        Payment,
    }

    /// <summary>
    /// 現在の位置に続く分岐先を集める
    /// </summary>
    /// <param name="list">分岐先のリスト</param>
    private void CollectBranchTarget(ref List<KeyValuePair<int, VisitMan.VisitCommandData>> list)
    {
        // The list is cleared first, so it holds only the targets of the current row.
        list.Clear();

        for (int i = ProgressIndex + 1; i < Singleton<VisitMan>.Ins.CommandList.Count; i++)
        {
            if (Singleton<VisitMan>.Ins.CommandList[i].Command != VisitMan.EventCommand.BranchTarget)
            {
                // Returns at the first row that is not a BranchTarget. The list is empty when the
                // very next row is not a target.
                return;
            }

            var target = new KeyValuePair<int, VisitMan.VisitCommandData>(i, Singleton<VisitMan>.Ins.CommandList[i]);
            list.Add(target);
        }
    }

    /// <summary>
    /// 分岐の種類を決定
    /// </summary>
    /// <param name="list">分岐のリスト</param>
    /// <returns>BranchType</returns>
    public BranchType GetBranchType(List<KeyValuePair<int, VisitMan.VisitCommandData>> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            VisitMan.VisitCommandData data = list[i].Value;

            // Rows with no condition are skipped, so only the first conditional row sets the type.
            if (!data.IsExistBranchTerm())
            {
                continue;
            }

            if (data.BranchIsExtendChargeInput)
            {
                return BranchType.Payment;
            }

            if (data.BranchPlayerFlagID.HasValue())
            {
                return BranchType.PLFlag;
            }

            return BranchType.AccumData;
        }

        return BranchType.None;
    }

    /// <summary>
    /// 分岐先を選択するタイプで処理を分ける
    /// </summary>
    /// <param name="branchTargetList">分岐先のリスト</param>
    /// <param name="branchType">分岐の種類</param>
    /// <returns>選ばれた分岐</returns>
    private KeyValuePair<int, VisitMan.VisitCommandData> ChooseBranchTarget(List<KeyValuePair<int, VisitMan.VisitCommandData>> branchTargetList, BranchType branchType)
    {
        //蓄積情報
        if (branchType == BranchType.AccumData)
        {
            return ChooseBranchTargetAccumData(branchTargetList);
        }

        //プレイヤーフラグ
        if (branchType == BranchType.PLFlag)
        {
            return ChooseBranchTargetPLFlag(branchTargetList);
        }

        //延長支払い
        if (branchType == BranchType.Payment)
        {
            return ChooseBranchTargetPayment(branchTargetList);
        }

        Debug.LogError("分岐エラー：{0} 分岐の種類の判定に失敗。分岐先をランダムで選びます。".Formats(GroupID));
        // When no target has a condition, one target is picked at random.
        return branchTargetList.Random();
    }

    /// <summary>
    /// 蓄積情報の判定用選択方法
    /// </summary>
    /// <param name="branchTargetList">分岐先リスト</param>
    /// <returns>選ばれた分岐</returns>
    private KeyValuePair<int, VisitMan.VisitCommandData> ChooseBranchTargetAccumData(List<KeyValuePair<int, VisitMan.VisitCommandData>> branchTargetList)
    {
        //現在の蓄積情報
        _AccumDataForBranch.GetAccumInfo();

        // Holds the fallback: the last target without a condition seen so far, or index 0 if there
        // is none.
        int tmpEmptyIndex = 0; // エラー時は空部分を採用する

        for (int i = 0; i < branchTargetList.Count; i++)
        {
            // 空の場合
            if (!branchTargetList[i].Value.IsExistBranchTerm())
            {
                // For example, with targets [A with a 3Kan condition, B empty, C with an action
                // condition], B at index 1 is returned only when neither A nor C matches. An empty
                // target is never picked ahead of a matching one.
                tmpEmptyIndex = i; // 空部分を記憶しておく
                continue;
            }

            // 分岐条件を満たしていなかった場合
            if (!CheckAntoBranch(branchTargetList[i].Value))
            {
                continue;
            }

            // 分岐条件を満たしたらそれを選択肢として返す
            return branchTargetList[i];
        }

        Debug.LogError("分岐エラー：{0} 蓄積情報の分岐に失敗。空欄もしくは先頭を選びます。".Formats(GroupID));
        return branchTargetList[tmpEmptyIndex]; // どの選択肢も当てはまらなかった時は空欄もしくは先頭を選択する
    }

    /// <summary>
    /// プレイヤーフラグ判定用選択方法
    /// </summary>
    /// <param name="branchTargetList">分岐リスト</param>
    /// <returns>分岐先</returns>
    private KeyValuePair<int, VisitMan.VisitCommandData> ChooseBranchTargetPLFlag(List<KeyValuePair<int, VisitMan.VisitCommandData>> branchTargetList)
    {
        // Index of the fallback target. It stays 0 unless a target without a condition is seen,
        // and it is also used when PlayerMan is missing.
        var error = 0;

        if (Singleton<PlayerMan>.Ins == null)
        {
            Debug.LogError("PlayerMan Instance is NULL");
            return branchTargetList[error];
        }

        for (int i = 0; i < branchTargetList.Count; i++)
        {
            if (!branchTargetList[i].Value.IsExistBranchTerm())
            {
                error = i;
                continue;
            }
            //ターゲットフラグ
            if (!Singleton<PlayerMan>.Ins.PlayerFlags[branchTargetList[i].Value.BranchPlayerFlagID])
            {
                continue;
            }
            
            // The first target in list order whose flag is on in PlayerFlags wins.
            return branchTargetList[i];
        }

        Debug.Log("分岐エラー：{0} プレイヤーフラグの分岐に失敗。空欄もしくは先頭を選びます。".Formats(GroupID));
        return branchTargetList[error]; // どの選択肢も当てはまらなかった時は空欄もしくは先頭を選択する
    }

    /// <summary>
    /// 延長支払い判定用選択方法
    /// </summary>
    /// <param name="branchTargetList">分岐リスト</param>
    /// <returns>分岐先</returns>
    private KeyValuePair<int, VisitMan.VisitCommandData> ChooseBranchTargetPayment(List<KeyValuePair<int, VisitMan.VisitCommandData>> branchTargetList)
    {
        //課金情報獲得
        bool isCharge = Singleton<ShopItemMan>.Ins.IsBuyFromEtcID(CurrentMenkaiID);

        //課金情報取得可能状態かどうか
        if (branchTargetList[0].Value.BranchIsExtendCharge == isCharge)
        {
            // Needs at least two targets. The first is taken when its BranchIsExtendCharge equals
            // whether the extension for CurrentMenkaiID was bought, and otherwise the second.
            // Bought with the first flag true gives the first; bought with the first flag false
            // gives the second.
            return branchTargetList[0];
        }

        return branchTargetList[1];
    }

    /// <summary>
    /// 蓄積情報の分岐先を判定
    /// </summary>
    /// <param name="data">蓄積情報</param>
    /// <returns>分岐判定結果</returns>
    private bool CheckAntoBranch(VisitMan.VisitCommandData data)
    {
        // A condition left at None matches anything, and every condition that is set must match
        // the cached top. For example, Branch3Kan equal to Pers3KanTop with all other conditions
        // None passes.
        if (data.Branch3Kan != MainSystem.Persona3Kan.None && data.Branch3Kan != _AccumDataForBranch.Pers3KanTop)
        {
            return false;
        }

        // The action condition passes when it equals either the doubt top or the provoking top.
        if (data.BranchAction != MainSystem.PersonaAction.None && data.BranchAction != _AccumDataForBranch.PersActionTopDoubt && data.BranchAction != _AccumDataForBranch.PersActionTopProvoking)
        {
            return false;
        }

        if (data.Branch2Kou != MainSystem.Persona2Kou.None && data.Branch2Kou != _AccumDataForBranch.Pers2KouTop)
        {
            return false;
        }

        if (data.BranchJung != MainSystem.PersonaJung.None && data.BranchJung != _AccumDataForBranch.PersJungTop)
        {
            return false;
        }

        if (data.BranchEndingPoint != MainSystem.EndingPoint.None && data.BranchEndingPoint != _AccumDataForBranch.EndingPointTop)
        {
            return false;
        }

        return true;
    }
    #endregion

    /// <summary>
    /// 周回分岐の選択肢作成
    /// </summary>
    private void CreateLoopBranchChoices()
    {
        // The loop row's own TargetBranchID. Picking a target that jumps to this ID leaves the
        // loop early.
        string BreakID = Singleton<VisitMan>.Ins.CommandList[ProgressIndex].TargetBranchID;

        // 選択肢一覧から、選択肢の内容だけを取り出し
        var choicesStr = (from d in BranchLoopList select TextReplace.ReplaceStr(Singleton<VisitMan>.Ins.CommandList[d.BranchIdx].Text)).ToArray();

        // 分岐内で選択されているかどうかのフラグ（選択肢と対応）
        var choicesFlag = (from d in BranchLoopList select !d.isPassed).ToArray();

        // 選択肢の初期化
        _ChoiceIndex = -1;

        // ウインドウ表示
        Message.SetChoiceText(choicesStr, choicesFlag);

        // 周回分岐選択後の処理
        _CheckCommand = () =>
        {
            if (_IsMessageTapped)
            {
                Debug.Log("_ChoiceIndex " + _ChoiceIndex);
                // The jump comes first; then the choice is marked as passed and its stats are
                // recorded. The passed flag stays in BranchLoopList for the next return to the
                // loop row.
                ResetCommandFromGroupID(BranchLoopList[_ChoiceIndex].JumpID);

                // 選択肢を選んだのでフラグを立てておく
                BranchLoopList[_ChoiceIndex].isPassed = true;

                //蓄積情報の追加
                AddStoredInfomation(BranchLoopList[_ChoiceIndex].BranchIdx);

                // 周回分岐用データ削除
                // （次条件へ進むための分岐で分岐した場合LoopBranchExitが呼ばれない為ここで削除する）
                if (BreakID.HasValue() && BreakID == BranchLoopList[_ChoiceIndex].JumpID)
                {
                    BranchLoopList.Clear();
                }
            }

            // Returns false like the other branch callbacks, because the jump has already
            // restarted ExecuteExcel.
            return false;
        };
    }

    /// <summary>
    /// 周回分岐終了
    /// </summary>
    private void LoopBranchExit()
    {
        // 周回分岐出口見つける
        for (int i = ProgressIndex + 1; i < Singleton<VisitMan>.Ins.CommandList.Count; i++)
        {
            // Searches forward for the first BranchLoopEnd row, records its stored info and jumps
            // to its TargetBranchID. If no such row exists, no jump is made, but the list is still
            // cleared.
            VisitMan.VisitCommandData tmpData = Singleton<VisitMan>.Ins.CommandList[i];

            if (tmpData.Command != VisitMan.EventCommand.BranchLoopEnd)
            {
                continue;
            }

            //蓄積情報の追加
            AddStoredInfomation(i);

            ResetCommandFromGroupID(tmpData.TargetBranchID);
            break;
        }

        // 周回分岐用データ削除
        BranchLoopList.Clear();
    }
    /// <summary>
    /// ループ終了条件を満たしているか
    /// </summary>
    private bool IsLoopExit(int num)
    {
        // num 0 requires every target to be passed; any other num needs at least that many passed
        // targets. An empty list counts as an exit when num is 0.
        if (num == 0)
        {
            return !BranchLoopList.Exists(data => { return !data.isPassed; });
        }
        else
        {
            return (from data in BranchLoopList where data.isPassed select data).Count() >= num;
        }
    }
    #endregion
    #endregion
    #region EyeFade
    /// <summary>
    /// Create Eye Fade
    /// </summary>
    private void CreateEyeFade()
    {
        //既に場に存在する場合は、再利用する
        if (Eyefade != null)
        {
            // Reuses the existing eye fade. After CreateEventImage destroys it, Unity's null check
            // on the field is also true, so the next call builds a new one.
            return;
        }

        GameObject eyeobj = Instantiate(AB.AssetBundleManager.LoadAsset(EyeFadePath)) as GameObject;
        // Parented to the camera canvas without keeping world position, so it follows that
        // canvas's plane distance.
        eyeobj.GetComponent<Transform>().SetParent(EFFECTCANVAS_CAM, false);
        Eyefade = eyeobj.GetComponent<Animator>();
    }

    /// <summary>
    /// アイフェードのCanvasの距離調整
    /// </summary>
    private void setCanvasDist()
    {
        var canvas = EFFECTCANVAS_CAM.gameObject.GetComponent<Canvas>();
        // The eye fade needs the camera canvas close to the camera; the distance stays 0.3 after
        // the fade.
        canvas.planeDistance = 0.3f;
    }

    /// <summary>
    /// 終了条件の設定
    /// </summary>
    private void ExecEndCommand(VisitMan.VisitCommandData data)
    {
        // Main commands that installed their own wait, such as branches, waits, dialogs and direct
        // approaches, keep it, and the sheet's end term is ignored for those rows.
        if (_CheckCommand != null)
        {
            return;
        }

        if (data.EndTermCommand == VisitMan.CommandEndTerm.MotionEnd)
        {
            SetEndCommandMotionEnd(data);
        }

        else if (data.EndTermCommand == VisitMan.CommandEndTerm.Tap)
        {
            SetEndCommandTap(data);
        }
        else if (data.EndTermCommand == VisitMan.CommandEndTerm.DispEnd)
        {
            SetEndCommandDispEnd();
        }

        else if (data.EndTermCommand == VisitMan.CommandEndTerm.FadeEnd)
        {
            SetEndCommandFadeEnd(data);
        }

        else if (data.EndTermCommand == VisitMan.CommandEndTerm.SoundStart)
        {
            SetEndCommandSoundEnd();
        }

        else if (data.EndTermCommand == VisitMan.CommandEndTerm.NoSkipMotionEnd)
        {
            SetEndCommandNoSkipMotionEnd();
        }

        else if (_CheckCommand == null)
        {
            // Any other end term, including none, lets the row end at its first check.
            _CheckCommand = () => { return true; };
        }
    }

    /// <summary>
    /// モーションが終わったら即次に行く
    /// </summary>
    /// <param name="data">excelで読み込んでるデータ</param>
    private void SetEndCommandMotionEnd(VisitMan.VisitCommandData data)
    {
        // Message window taps go to EventMotionSkipTap, which sets _IsSkipMotion only once the
        // text has finished and no no-skip motion is running.
        _IsSkipMotion = false;
        _EventTap = EventMotionSkipTap;

        var currentData = data; //自動送りをONにしたとき、オートプレイが可能かどうかの判定に使用する。

        Func<bool> checkcommand = () =>
        {
            if (Message.IsTextEnd() && !_IsProhibitMotionSkip)
            {
                // The continue arrow appears only when the text is done and no no-skip motion
                // blocks skipping.
                Message.IsEnableArrow = true;
            }
            if (_PlayerController.IsMotionEnd)
            {
                // Once the motion has ended, the player controller is told that the current motion
                // may not be skipped.
                _PlayerController.IsNoSkipMotion = true;
            }

            //自動送りをONにしていた場合
            if (Singleton<MainSystem>.Ins.Option.IsAutoPlay && IsAutoPlayOK(currentData))
            {
                // Auto play adds frame time while IsAutoPlayOK holds. Once the total passes
                // ConfigAutoPlayWaitTime, it acts as a tap and resets the count to 0.
                _autoPlayCount += Time.deltaTime;
                if (_autoPlayCount > Singleton<MainSystem>.Ins.ConfigAutoPlayWaitTime)
                {
                    _autoPlayCount = 0;
                    EventMotionSkipTap();
                }
            }
            // The row ends when the motion finishes by itself or when the player has skipped it.
            return (_PlayerController.IsMotionEnd || _IsSkipMotion);
        };

        _CheckCommand = checkcommand;
    }

    /// <summary>
    /// タップまで待つ
    /// </summary>
    /// <param name="data">excelで読み込んでるデータ</param>
    private void SetEndCommandTap(VisitMan.VisitCommandData data)
    {
        //Eventコマンドの場合
        if (data.Command == VisitMan.EventCommand.Event)
        {
            // Event and EventStill rows use their own tap handling, and the message window tap is
            // left unset.
            SetEndCommandTapOnEvent();
            return;
        }
        if (data.Command == VisitMan.EventCommand.EventStill)
        {
            SetEndCommandTapOnEventStill();
            return;
        }

        //それ以外
        _EventTap += EventTextTap;

        // InitExecuteExcel set _EventTap to null, so after the += EventTextTap is the tap handler
        // for this row.
        var currentData = data; //自動送りをONにしたとき、オートプレイが可能かどうかの判定に使用する。

        _CheckCommand = () =>
        {
            //自動送りをONにしていた場合
            if (Singleton<MainSystem>.Ins.Option.IsAutoPlay)
            {
                //↑ボタンも出す
                Message.IsEnableArrow = true;

                // The auto-play count grows only while the text is done and no voice plays, and on
                // no-skip rows also only while no no-skip motion runs. EventTextTap then advances
                // the row just as a player tap would.
                if (IsAutoPlayOK(currentData))
                {
                    _autoPlayCount += Time.deltaTime;
                    if (_autoPlayCount > Singleton<MainSystem>.Ins.ConfigAutoPlayWaitTime)
                    {
                        _autoPlayCount = 0;
                        EventTextTap();
                    }
                }
            }
            //オートプレイが無効な場合
            else
            {
                //↑ボタンも出す
                Message.IsEnableArrow = true;

                //強制的に飛ばした場合は次へ進める
                if (_IsSkipMotion && Message.IsTextEnd())
                {
                    // A skip raised earlier ends the row as soon as the text has finished, with no
                    // tap needed; the window hides and the flag is cleared.
                    _IsSkipMotion = false;
                    Message.ReqViewOff(0.5f);
                    return true;
                }
            }

            // Otherwise the row ends when EventTextTap sets _IsMessageTapped.
            return _IsMessageTapped;
        };
    }

    /// <summary>
    /// Eventのみの場合のタップまで待機
    /// </summary>
    private void SetEndCommandTapOnEvent()
    {
        // A tap while the event text is still appearing finishes it; a tap after it has finished
        // hides the view and ends the row.
        InputManager.EventSingleTap = (pos) =>
        {
            if (EventMessage.IsFinished())
            {
                _IsMessageTapped = true;
                EventMessage.ReqViewOff();
            }
            //表示途中の場合は全文を表示する
            else
            {
                EventMessage.ForceFinished();
            }
        };

        _CheckCommand = () => { return _IsMessageTapped; };
    }

    /// <summary>
    /// EventStillのみの場合のタップまで待機
    /// </summary>
    private void SetEndCommandTapOnEventStill()
    {
        _CheckCommand = () =>
        {
            // EventStill rows end on the first frame the primary mouse button is released, read
            // straight from Input rather than from InputManager.
            if (Input.GetMouseButtonUp(0))
            {
                return true;
            }

            return false;
        };
    }

    /// <summary>
    /// フェード終了
    /// </summary>
    /// <param name="data">excelで読み込んでるデータ</param>
    private void SetEndCommandFadeEnd(VisitMan.VisitCommandData data)
    {
        // Default used for eye fades when no eye fade object exists; the row then ends at its
        // first check.
        _CheckCommand = () =>
        {
            return true;
        };

        // アイフェード以外の場合
        if (data.Command != VisitMan.EventCommand.FadeInEye && data.Command != VisitMan.EventCommand.FadeOutEye)
        {
            // Black and white fades end once FadeManager reports that no fade is in progress.
            _CheckCommand = () => { return !FadeManager.IsFade; };

            return;
        }

        if (Eyefade == null)
        {
            return;
        }

        // 開く演出終了
        if (data.Command == VisitMan.EventCommand.FadeInEye)
        {
            _CheckCommand = () =>
            {
                // Eye fades end when the animator has finished the Wait_Open or Wait_Close state
                // on layer 0.
                return Eyefade.IsEndAnimation("Wait_Open", 0);
            };
            return;
        }

        // 閉じる演出終了
        if (data.Command == VisitMan.EventCommand.FadeOutEye)
        {
            _CheckCommand = () =>
            {
                return Eyefade.IsEndAnimation("Wait_Close", 0);
            };
            return;
        }
    }

    /// <summary>
    /// ディスプレイ表示の場合、ディスプレイ表示終了まで待つ
    /// </summary>
    private void SetEndCommandDispEnd()
    {
        // Ends the row once the UI effect created by ExecUICommand no longer exists or was never
        // created; Unity's == treats a destroyed object as null.
        _CheckCommand = () =>
        {
            // オブジェクトがnull（＝画面演出コマンドが終わった）場合
            return _EffectObjectCache == null;
        };
    }

    /// <summary>
    /// SEやBGMが終了したら
    /// </summary>
    private void SetEndCommandSoundEnd()
    {
        // _IsSoundEnd was cleared at the start of the row and is set by the completion callback of
        // the SE or the BGM.
        _CheckCommand = () => { return _IsSoundEnd; };
    }

    /// <summary>
    /// スキップ禁止モーションが終了したら
    /// </summary>
    private void SetEndCommandNoSkipMotionEnd()
    {
        // Taps are switched off entirely, and the row waits until UpdateMotion has finished every
        // tracked no-skip motion.
        InputManager.EventSingleTap = null;
        _EventTap = null;
        _CheckCommand = () => { return _IsProhibitMotionSkip == false; };
    }

    /// <summary>
    /// Auto再生のチェック
    /// </summary>
    /// <param name="data">excelで読み込んでるデータ</param>
    /// <returns>auto再生可能かどうか</returns>
    private bool IsAutoPlayOK(VisitMan.VisitCommandData data)
    {
        //モーションがスキップ禁止の場合、かつ、
        //すでに再生されている禁止モーションが
        //再生終了(_IsProhibitMotionSkip = false) していない場合
        if (data.IsCanMotSkip == false)
        {
            //（1: もし、モーションスキップ禁止かどうかのフラグがfalse、かつ、2: 文章が終わっている、かつ、3: 音声が再生されていなかったら）
            if (_IsProhibitMotionSkip == false && Message.IsTextEnd() && Singleton<SoundMan>.Ins.IsPlayVoice == false)
            {
                return true;
            }

            return false;
        }

        //上記の条件以外
        //文章が終わっていて、かつ、音声が再生中ではない場合
        if (Message.IsTextEnd() && Singleton<SoundMan>.Ins.IsPlayVoice == false)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// テキストのタップ処理
    /// </summary>
    private void EventTextTap()
    {
        //文章が終わっている場合
        if (Message.IsTextEnd())
        {
            // A finished text is acknowledged: the row is marked as tapped and the window hides
            // over 0.5 seconds. A tap while the text is still running only calls ReqNextArrow, and
            // only when skipping is enabled for this text.
            SoundMan.RequestSE(206);
            _IsMessageTapped = true;//「次へ」
            Message.ReqViewOff(0.5f);
        }
        //文章の途中終了の場合
        else
        {
            if (_IsEnableTextSkip)
            {
                Message.ReqNextArrow();
            }
        }
    }

    /// <summary>
    /// モーションスキップ用
    /// </summary>
    private void EventMotionSkipTap()
    {
        //スキップ禁止のモーションじゃなく
        //文章終わってたら
        if (Message.IsTextEnd() && _IsProhibitMotionSkip == false)
        {
            // The skip is only recorded here. The MotionEnd check, or the Tap check on text rows,
            // acts on it at the next poll.
            _IsSkipMotion = true;
        }
        //文章終わってないか
        //スキップ禁止モーション中なら
        else
        {
            if (_IsEnableTextSkip)
            {
                Message.ReqNextArrow();
            }
        }
    }
    #endregion
    #region Setting Desk
    /// <summary>
    /// リップシンクの設定
    /// </summary>
    /// <param name="data">excelで読み込んでるデータ</param>
    private void SetLipSync(VisitMan.VisitCommandData data)
    {
        // Mouth movement is driven only for the two speaker names compared here; any other or
        // empty speaker disables it. LipSyncMotID is assigned even when empty, while the vowel
        // pattern is replaced only when one is given.
        if (data.SpeakerName.HasValue() && (data.SpeakerName == "ハルト" || data.SpeakerName == "アオイ"))
        {
            _LipController.LipEnable = true;

            // リップシンク口の種類が指定されている場合はそれをセットする
            if (data.LipMotVowel.HasValue())
            {
                _LipController.LipSyncPattern = data.LipMotVowel;
            }

            _LipController.LipSyncMotID = data.LipMotSetID;
        }
        else
        {
            _LipController.LipEnable = false;
        }
    }


    /// <summary>
    /// テキストセット
    /// </summary>
    /// <param name="data">excelで読み込んでるデータ</param>
    private void SetText(VisitMan.VisitCommandData data)
    {
        if (Message == null)
        {
            return;
        }

        // Rows with IsTextDisp false leave the previous text on screen and leave the sub window
        // and the skip flag unchanged.
        if (data.IsTextDisp == false)
        {
            return;
        }

        Message.SetText(data.SpeakerName, data.Text);

        // The sub message window is hidden whenever new main text is set.
        SubMessage.ReqViewOff();

        _IsEnableTextSkip = true;
    }

    /// <summary>
    /// parts change
    /// </summary>
    /// <param name="data">excelで読み込んでるデータ</param>
    private void SetPartsChange(VisitMan.VisitCommandData data)
    {
        CostumeChange costume = _PlayerController.Costume;

        // None applies PartsID as a model change, and On and Off switch the display of the named
        // parts; any other value does nothing.
        if (data.PartsDispCommand == VisitMan.ModelDispCommand.None)
        {
            costume.ApplyModel(data.PartsID);
            return;
        }
        if (data.PartsDispCommand == VisitMan.ModelDispCommand.On)
        {
            costume.PartsDispSwitch(data.PartsID, true);
            return;
        }
        if (data.PartsDispCommand == VisitMan.ModelDispCommand.Off)
        {
            costume.PartsDispSwitch(data.PartsID, false);
            return;
        }
    }
    #endregion
    #region 追加要素
    /// <summary>
    /// 蓄積情報の追加
    /// </summary>
    /// <param name="index">蓄積情報の追加をする項目の場所</param>
    private void AddStoredInfomation(int index)
    {
        //ギャラリー再生時には蓄積情報を追加しない
        if (Singleton<VisitTableMan>.Ins.IsPlayGallery)
        {
            return;
        }

        VisitMan.VisitCommandData data = Singleton<VisitMan>.Ins.CommandList[index];

        var passdata = new PassData();

        passdata.GroupID = data.ID;

        passdata.ProgIdx = index;

        // A row that was already recorded is ignored, so replaying it through a loop or a jump
        // never adds the same points twice while this controller exists.
        if (PassedID.Contains(passdata)) { return; }

        PassedID.Add(passdata);

        // プレイヤーフラグ
        if (data.AccumuPlayerFlagID.HasValue())
        {
            Debug.Log(data.AccumuPlayerFlagID);
            // Each filled field adds one step to MainSystem, and a single row can add several
            // kinds at once.
            Singleton<PlayerMan>.Ins.OnPlayerFlag(data.AccumuPlayerFlagID);
        }

        // 3幹
        if (data.Accumu3Kan != MainSystem.Persona3Kan.None)
        {
            Debug.Log(Translate.TranslatePersona(data.Accumu3Kan) + " +1 ");
            Singleton<MainSystem>.Ins.AddAccum3Kan(data.Accumu3Kan);
        }

        // 行動
        if (data.AccumuAction != MainSystem.PersonaAction.None)
        {
            Debug.Log(Translate.TranslatePersona(data.AccumuAction) + " +1 ");
            Singleton<MainSystem>.Ins.AddAccumAction(data.AccumuAction);
        }

        // エンディングポイント
        if (data.AccumuEndingPoint != MainSystem.EndingPoint.None)
        {
            Debug.Log(Translate.TranslatePersona(data.AccumuEndingPoint) + " +1 ");
            Singleton<MainSystem>.Ins.AddEndingPoint(data.AccumuEndingPoint);
        }

        // 2項対立
        if (data.Accumu2Type != MainSystem.Persona2Type.None)
        {
            Debug.Log(Translate.TranslatePersona(data.Accumu2Type) + " +1 ");
            Singleton<MainSystem>.Ins.AddAccum2Type(data.Accumu2Type);
        }

        // 2項
        if (data.Accumu2Kou != MainSystem.Persona2Kou.None)
        {
            Debug.Log(Translate.TranslatePersona(data.Accumu2Kou) + " +1 ");
            Singleton<MainSystem>.Ins.AddAccum2Kou(data.Accumu2Kou);
        }
    }

    /// <summary>
    /// 指定した番地に戻る
    /// </summary>
    /// <param name="index">指定した番地</param>
    private void ResetCommand(int index)
    {
        // Requests ExecuteExcel while already in it, so that ExecuteExcelLine runs for the new
        // index. The branch callbacks return false, so ExecuteEndCheck does not add one on top.
        ProgressIndex = index;
        _StateMachine.SetState(State.ExecuteExcel, true, true);
    }

    /// <summary>
    /// Jump Branch
    /// </summary>
    /// <param name="str">指定したグループID</param>
    private void ResetCommandFromGroupID(string str)
    {
        // Jumps to the first row whose ID equals str.
        var ret = from d in Singleton<VisitMan>.Ins.CommandList where d.ID == str select d;

        int index = Singleton<VisitMan>.Ins.CommandList.IndexOf(ret.FirstOrDefault());

        ResetCommand(index);
    }

    /// <summary>
    /// メッセージウインドウのタップ処理
    /// </summary>
    public void OnClickTextWindow()
    {
        // Taps reach the row's handler only while the message window accepts taps.
        if (_EventTap != null && Message.IsEnableTextTap)
        {
            _EventTap.Invoke();
        }
    }

    /// <summary>
    /// 複数選択のシステム
    /// </summary>
    /// <param name="index">ボタンのindex</param>
    public void OnClickChoice(int index)
    {
        SoundMan.RequestSE(214);
        // GetChoice maps the pressed button to an index into the current choice list. -1 is
        // ignored, and the choices stay open.
        _ChoiceIndex = Message.GetChoice(index);
        if (_ChoiceIndex != -1)
        {
            _IsMessageTapped = true;
            Message.EndChoice();
        }
    }

    /// <summary>
    /// ダイレクトアプローチ時ボタンを押下中の処理
    /// </summary>
    public void OnTapDown()
    {
        // Input is disabled while a direct-approach button is held and enabled again by OnTapUp
        // when it is released.
        InputManager.ReqState = InputManager.State.Disable;
    }

    /// <summary>
    /// ダイレクトアプローチ時ボタンを離す処理
    /// </summary>
    public void OnTapUp()
    {
        InputManager.ReqState = InputManager.State.Enable;
    }
    #endregion
    #region Finish state Operation
    /// <summary>
    /// 面会終了フラグを立てる
    /// </summary>
    private void PhaseFinished()
    {
        // All sound and the gyro are stopped each time this runs, including the pass before the
        // trailer.
        SoundMan.StopAll();

        if (isSupportGyro)
        {
            Input.gyro.enabled = false;
        }

        //エンディング1回目
        if (IsRunTrailer())
        {
            // On the first pass with a reserved trailer, the character is hidden and the fin flow
            // starts. The visit item is not used on this pass; it is used when a fin state sends
            // the machine back to Finish and IsRunTrailer then answers false.
            TrailerInit(false);
            _StateMachine.SetState(State.Trailer, true, true);
            return;
        }

        Singleton<ItemMan>.Ins.UseItem(CurrentMenkaiID);

        ReturnMainMenuMenu();
    }

    /// <summary>
    /// トレーラーを再生するべきかどうか
    /// </summary>
    /// <returns></returns>
    private bool IsRunTrailer()
    {
        //トレーラflagが立っているが、
        //ポーズ画面から帰ってきた時はもう一度行わない
        if (_IsEnterTrailer) { return false; }

        // The reservation is read from ScenarioMan, and CreateTrailerCorutine clears it once the
        // trailer is built.
        return Singleton<ScenarioMan>.Ins.IsReserveTrailer;
    }

    /// <summary>
    /// メインメニューに帰る
    /// </summary>
    private void ReturnMainMenuMenu()
    {
        // The scene changes only when CheckStartVisitAfter returns false. In both cases the state
        // machine moves to None, so PhaseFinished does not run again.
        if (!Singleton<VisitTableMan>.Ins.CheckStartVisitAfter())
        {
            SceneMan.Change(SceneMan.Scene.MainMenu);
        }
        _StateMachine.SetState(State.None, true, true);
    }

    /// <summary>
    /// メニューからの戻り処理
    /// </summary>
    public void ExitFromMenu()
    {
        Debug.Log("ExitFromMenu");
        // Ends the visit from the menu through the normal Finish processing.
        _StateMachine.SetState(State.Finish, true, true);
    }
    #endregion
    #region Trailer operation
    /// <summary>
    /// テキストの背景の状態を更新する。
    /// 処理のいらないときは無視されるようになってる。
    /// </summary>
    private void UpdateTextFade()
    {
        // Does nothing unless a text fade is active.
        if (!_IsActiveFadeText) return;

        // The time-up check comes before Update, so the frame that ends the fade still writes an
        // alpha. At that point a fade-in also disables the panel.
        if (_FadeTextTimer.IsTimeUp())
        {
            _IsActiveFadeText = false;

            if (!_IsFadeOutText)
            {
                _FadePanelForMonologue.enabled = false;
            }
        }

        _FadeTextTimer.Update();

        // A fade-out uses the timer rate as alpha, from 0 to 1, and a fade-in uses one minus the
        // rate. With a 2-second fade, half a second into a fade-out gives 0.25 and half a second
        // into a fade-in gives 0.75.
        float fadeColor = _FadeTextTimer.ClampTimeRate;

        if (!_IsFadeOutText)
        {
            fadeColor = 1f - fadeColor;
        }

        var setColor = _FadePanelForMonologue.color;
        setColor.a = fadeColor;
        _FadePanelForMonologue.color = setColor;
    }

    /// <summary>
    /// テキストの背景をフェードで暗くする
    /// </summary>
    /// <param name="time">フェードにかかる時間</param>
    private void ExecFadeText(float time)
    {
        //今暗くなってたら
        if (_FadePanelForMonologue.color.a == 1f)
        {
            // A panel that is already fully dark is left as it is.
            return;
        }

        float func = FadeSec;//フェードスピード

        //フェードスピードが指定されていたら
        if (time != -1f)
        {
            func = time;
        }

        //fadeさせる
        _IsActiveFadeText = true;
        _IsFadeOutText = true;
        _FadeTextTimer.ResetTime(func);
        var color = _FadePanelForMonologue.color;
        color.a = 0f;
        // A fade-out always starts from alpha 0, dropping any partial alpha, and enables the
        // panel.
        _FadePanelForMonologue.color = color;
        _FadePanelForMonologue.enabled = true;
    }

    /// <summary>
    ///  テキストの背景を明るくする
    /// </summary>
    /// <param name="time">フェードする時間</param>
    private void ClearFadeText(float time = -1f)
    {
        //今明るくなってたら
        if (_FadePanelForMonologue.color.a == 0f)
        {
            // A panel that is already fully clear is left as it is.
            return;
        }

        //フェードスピード計算
        float func = FadeSec;

        if (time != -1f)
        {
            func = time;
        }

        //フェードスタート
        _IsActiveFadeText = true;
        _IsFadeOutText = false;
        // The fade-in does not reset alpha first; UpdateTextFade writes one minus the rate from
        // the next frame.
        _FadeTextTimer.ResetTime(func);
    }
    #endregion

    /// <summary>
    /// 面会イベントで画像を拡大する機能
    /// </summary>
    /// <param name="name">プレハブの名前</param>
    private void SetEventImage(string name)
    {
        //削除処理
        if (!name.HasValue())
        {
            // An empty name removes the current event image.
            DeleteEventImage();
            return;
        }

        //名前が同じ場合は生成しない
        if (EventImage != null)
        {
            // The instance name was set to the requested ID when it was created, which makes this
            // comparison possible.
            if (EventImage.name == name)
            {
                return;
            }

            DeleteEventImage();
        }

        CreateEventImage(name);
    }

    /// <summary>
    /// 消去関数
    /// </summary>
    private void DeleteEventImage()
    {
        if (EventImage != null)
        {
            Destroy(EventImage);
            EventImage = null;
        }
    }

    /// <summary>
    /// 生成関数
    /// </summary>
    private void CreateEventImage(string name)
    {
        // Nothing is created when the overlay canvas was not found.
        if (EFFECTCANVAS_OV != null)
        {
            EventImage = (Instantiate(AB.AssetBundleManager.LoadAsset(EventImagePath + name)) as GameObject);
            EventImage.transform.SetParent(EFFECTCANVAS_OV, false);

            EventImage.name = name;
            //もし、アイフェードのオブジェクトが存在したら、削除する
            if (Eyefade != null)
            {
                // Creating an event image removes an existing eye fade. The field is not cleared,
                // but it compares equal to null after destruction, so the next eye fade command
                // builds a new one.
                Destroy(Eyefade.gameObject);
            }
        }
    }

    #region 特殊分岐と平行されている演出を中心としたもの
    /// <summary>
    /// 分岐タームナンバーによる個別演出の実装
    /// </summary>
    private void ExecSpecialBranchSPTerm(string Term)
    {
        // Rows without a term do nothing, and unknown terms fall through to default.
        if (!Term.HasValue()) { return; }

        Debug.Log(Term.Cyan());

        switch (Term)
        {
        case "light_off":
            //明かり消す
            Debug.Log("light_off");
            // Each light term sets the trigger of the same name on the directional light's
            // animator.
            LightAnimator.SetTrigger("light_off");
            break;

        case "light_on":
            //明かり付ける
            Debug.Log("light_on");
            LightAnimator.SetTrigger("light_on");
            break;
        case "light_tika":
            //明かりチカチカ
            Debug.Log("light_tika");
            LightAnimator.SetTrigger("light_tika");
            break;

        case "hm001_off":
            // Hides or shows the whole costume of the player model.
            _PlayerController.Costume.SetVisible(false);
            break;

        case "hm001_on":
            _PlayerController.Costume.SetVisible(true);
            break;

        //UIの制御
        case "canOpenMenu":
            // These terms only change the visibility of the corner menu button.
            Singleton<CornerButton>.Ins.setVisible(true);
            break;

        case "cantOpenMenu":
            Singleton<CornerButton>.Ins.setVisible(false);
            break;

        #region 個人の体験によるテキスト置き換え

        case "harutoN_1":
        case "harutoN_2":
        case "harutoN_3":
        case "harutoN_4":
        case "harutoN_5":
        case "harutoN_6":
            // The term itself is passed on, so TextReplace decides what each numbered term means.
            Singleton<TextReplace>.Ins.SetHarutoName(Term);
            break;

        case "aoiN_1":
        case "aoiN_2":
        case "aoiN_3":
        case "aoiN_4":
        case "aoiN_5":
            Singleton<TextReplace>.Ins.SetAoiName(Term);
            break;

        case "PL_H_1":
        case "PL_H_2":
        case "PL_H_3":
        case "PL_H_4":
        case "PL_A_1":
        case "PL_A_2":
        case "PL_A_3":
        case "PL_A_4":
            // Both groups of PL terms go to SetAndSavePlayerNameH.
            Singleton<TextReplace>.Ins.SetAndSavePlayerNameH(Term);
            break;
        #endregion

        default:
            break;
        }
    }
    #endregion

    #region エフェクトのシステム
    /// <summary>
    /// エフェクトを生成する実装
    /// </summary>
    /// <param name="effecttype">prefabの名前</param>
    /// <param name="effectnum">エフェクトの種類番号</param>
    private void SetEffect(string effecttype, int effectnum)
    {
        // INIT_ and END_ take effect only with effectnum -1. With any other number they fall into
        // the trigger branch, which also needs the name to match the current EffectObject.
        if (effecttype.StartsWith(EffectINITprefix) && effectnum == -1)
        {
            //前に生成してたエフェクトを破棄
            if (EffectObject != null)
            {
                Destroy(EffectObject);
            }

            // Any previous effect is destroyed first, so at most one EffectObject exists at a
            // time.
            EffectObject = (Instantiate(AB.AssetBundleManager.LoadAsset(EffectPath + effecttype.Substring(EffectINITprefix.Length))) as GameObject);
            EffectObject.name = effecttype.Substring(EffectINITprefix.Length);
            EffectObject.transform.SetParent(EFFECTCANVAS_CAM, false);
        }
        else if (effecttype.StartsWith(EffectENDprefix) && effectnum == -1)
        {
            if (EffectObject != null)
            {
                Destroy(EffectObject);
            }
        }
        else
        {
            //生成しているエフェクトがある場合のみ
            if (EffectObject != null)
            {
                // Triggers reach the existing effect only when its name equals effecttype, so a
                // trigger row names the effect created by its INIT_ row, for example "Frosted00".
                if (EffectObject.name == effecttype)
                {
                    //霜エフェクト
                    if (effecttype.StartsWith("Frosted"))
                    {
                        if (effecttype == "Frosted00" && effectnum == 3)
                        {
                            //先に出しておいたトリガーを除去してから再生
                            EffectObject.GetComponentInChildren<Animator>().ResetTrigger("Frosted02");
                        }
                        // The trigger name is built from a fixed prefix, "0" and the number: a
                        // "Frosted" effect with 3 fires "Frosted03", and a "GlassBreak" effect
                        // with 1 fires "GlassBreak01".
                        EffectObject.GetComponentInChildren<Animator>().SetTrigger("Frosted0" + effectnum);
                    }
                    else if (effecttype.StartsWith("GlassBreak"))
                    {
                        EffectObject.GetComponentInChildren<Animator>().SetTrigger("GlassBreak0" + effectnum);
                    }
                }
            }
        }
    }
    #endregion

    #region dialog

    /// <summary>
    /// The enum names equal the dialog IDs matched in getDialogType, and _invalid stands for any
    /// unmatched string.
    /// </summary>
    private enum VisitDialogType
    {
        _invalid,
        dia_1501,
        dia_1502,
        dia_1503,
        dia_1504,
        dia_1505,
    }

    /// <summary>
    /// Invalid names and dia_1502 let the row end at once, and dia_1501 starts the payment flow.
    /// Any other known dialog is shown, and the row waits until its first button closes it.
    /// </summary>
    private void ExecGenericDialog(string p)
    {
        VisitDialogType type = getDialogType(p);
        
        if (type == VisitDialogType._invalid)
        {
            _CheckCommand = () => { return true; };
            return;
        }

        if (type == VisitDialogType.dia_1502)
        {
            Debug.LogError("dia_1502は延長購入確認ダイアログから呼び出されます");
            _CheckCommand = () => { return true; };
            return;
        }

        if (type == VisitDialogType.dia_1501)
        {
            ExecPaymentDialog();
            return;
        }

        // Captured by both the button callback and the check, so each dialog row has a flag of its
        // own.
        bool isDialogClose = false;

        DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents(
            () => { isDialogClose = true; },
            null, null, null);

        Singleton<DialogSystem>.Ins.CreateDialog(p, events);

        _CheckCommand = () =>
        {
            if (isDialogClose) Debug.Log("isDialogClose = true");

            return isDialogClose;
        };
    }

    /// <summary>
    /// The check polls two flags. isEndDialog, set by the purchase button of dia_1501, opens the
    /// shop once. isEndShop, set by a completed purchase or by the button of dia_1502, ends the
    /// row.
    /// </summary>
    private void ExecPaymentDialog()
    {
        _CheckCommand = () =>
        {
            if(isEndDialog)
            {
                OpenShop();
                isEndDialog = false;
            }
            return isEndShop;
        };
        // The dialog opens after the check is installed; the check stays false until a flag is
        // set.
        OpenBuyDialog();
    }



    const string dialog1501 = "dia_1501";

    /// <summary>
    /// dia_1501 : 質問
    /// </summary>
    private void OpenBuyDialog()
    {
        // Button 0 asks for the shop at the next check, and button 1 opens dia_1502. The dialog
        // shows the name and description of the product linked to CurrentMenkaiID.
        string _name = dialog1501;

        var events = new DialogSystem.ButtonEvents();
        events.button0event = () =>
        {
            Debug.Log("課金処理");
            isEndDialog = true;
        };
        events.button1event = () =>
        {
            OpenInductionBuyDialog();
        };

        var data = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(CurrentMenkaiID);
        Singleton<DialogSystem>.Ins.CreateDialog(_name, events, string.Empty, data.ContentName, data.ContentInfo);
    }

    //商品ショップ開く
    private void OpenShop()
    {
        Debug.Log("isPayDialogEnd = true");

        ShopItemMan.Data data = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(CurrentMenkaiID);

        // A completed episode purchase ends the row. The two other callbacks reopen dia_1501 and
        // close the shop.
        Action okEpisode = () =>
        {
            isEndShop = true;
            CloseShop();
        };
        Action ngEpisode = () =>
        {
            OpenBuyDialog();
            CloseShop();
        };
        Action okTel = () =>
        {
            OpenBuyDialog();
            CloseShop();
        };
        // The flag stays set while the shop is open during the visit, and CloseShop clears it.
        UIMan.IsBuyExtentionInVisit = true;
        UIShopInfo.OpenShop(data, okEpisode, ngEpisode, okTel, false);
        UISabotStatusBar.OpenOnlyHeader("延長面会購入");
    }

    private void CloseShop()
    {
        UIShopInfo.Close();
        Singleton<CornerButton>.Ins.ClearAction();
        // After clearing, the same pause action that VisitSetup installs is set again.
        Singleton<CornerButton>.Ins.SetAction(null, Singleton<VisitationPauseControll>.Ins.Pause, null, null);
        UISabotStatusBar.Close();
        UIMan.IsBuyExtentionInVisit = false;
    }

    const string dialog1502 = "dia_1502";

    /// <summary>
    /// dia_1502 : 誘導
    /// </summary>
    private void OpenInductionBuyDialog()
    {
        string _name = dialog1502;

        // The dialog's only button ends the payment row without a purchase.
        var events = new DialogSystem.ButtonEvents(
            () => { isEndShop = true; },
            null, null, null);

        var data = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(CurrentMenkaiID);
        Singleton<DialogSystem>.Ins.CreateDialog(_name, events, string.Empty, data.ContentName);
    }

    private VisitDialogType getDialogType(string str)
    {
        // Exact string match. Anything else logs an error and returns _invalid.
        switch (str)
        {
        case dialog1501: return VisitDialogType.dia_1501;
        case dialog1502: return VisitDialogType.dia_1502;
        case "dia_1503": return VisitDialogType.dia_1503;
        case "dia_1504": return VisitDialogType.dia_1504;
        case "dia_1505": return VisitDialogType.dia_1505;
        }
        Debug.LogError("エラー getDialogTypeで処理できない文字列です " + str);
        return VisitDialogType._invalid;
    }

    #endregion

    #region 11/7 ダイレクトアプローチ追記

    /// <summary>
    /// CreatedColliderList
    /// </summary>
    void InitDAColliders()
    {
        // Collects every collider under the player model, inactive ones included, and indexes them
        // by GameObject name. Dictionary.Add throws if two colliders share a name. All of them are
        // then deactivated until a direct approach activates its own.
        DA_Colliders = new List<GameObject>();

        foreach (var col in _PlayerController.transform.GetComponentsInChildren<Collider>(true))
        {
            Debug.Log(col.gameObject.ToString().Orange());

            DA_Colliders.Add(col.gameObject);
        }

        DACindex = new Dictionary<string, int>();

        for (var i = 0; i < DA_Colliders.Count; i++)
        {
            DACindex.Add(DA_Colliders[i].name, i);
        }


        Debug.Log("InitDAColliders finish".Orange());
        DACleanUp();
    }

    /// <summary>
    /// DAの起動分岐
    /// </summary>
    /// <param name="BranchDirectID"></param>
    private void StartDirectApproach(string BranchDirectID)
    {
        // Resets the approach state and gives InputManager the start callback. The type setups
        // below install their callbacks at once, but most of their checks wait for
        // _IsDirectApproachStart, which that callback sets.
        InitDirectApproach();
        InputManager.StartDirectApproach(EventStartDirectApproach);

        Debug.Log(BranchDirectID);

        switch (BranchDirectID)
        {
        case "1101":
            SetDirectApproachType1101();
            break;
        case "1400":
            SetDirectApproachType1400();
            break;
        case "2100":
            SetDirectApproachType2100();
            break;
        case "2200":
            SetDirectApproachType2200();
            break;
        case "3200":
            SetDirectApproachType3200();
            break;
        case "3300":
            SetDirectApproachType3300();
            break;
        case "3400":
            SetDirectApproachType3400();
            break;
        case "4100":
            SetDirectApproachType4100();
            break;
        case "4200":
            SetDirectApproachType4200();
            break;
        case "4300":
            SetDirectApproachType4300();
            break;
        case "5100":
            SetDirectApproachType5100();
            break;
        case "5200":
            SetDirectApproachType5200();
            break;
        case "6300":
            SetDirectApproachType6300();
            break;
        case "7010":
            SetDirectApproachType7010();
            break;
        case "7020":
            SetDirectApproachType7020();
            break;
        case "8300":
            SetDirectApproachType8300();
            break;
        case "8501":
            SetDirectApproachType8501();
            break;
        case "9101":
            SetDirectApproachType9101();
            break;

        default:
            // An unknown ID only logs an error; the message windows are still hidden below.
            string ErrorText = string.Format("ダイレクト・アプローチ：{0}は存在しません。\n分岐先のセルに番号を入力してください。", BranchDirectID);
            Debug.LogError(ErrorText);
            break;
        }

        // Both message windows are hidden while the approach runs.
        Message.ReqViewOff(0.1f);
        SubMessage.ReqViewOff();
    }

    /// <summary>
    /// Init Direct Approach
    /// </summary>
    private void InitDirectApproach()
    {
        // Clears the result, the idle timer and any pending raycast, so a previous approach cannot
        // decide this one. All colliders are deactivated before the type setup activates its own.
        _IsDirectApproachStart = false;
        IsDirectArroachEX = false;
        _DirectApproachLeaveTimer = 0;
        _DirectApproachType = DirectApproach.None;
        DACleanUp();    //全ダイレクトアプローチ用の当たり判定を停止
        _RequestRayCast = false;
    }

    /// <summary>
    /// ダイレクトアプローチ開始時の実行内容
    /// </summary>
    private void EventStartDirectApproach()
    {
        // Runs through InputManager when the approach starts. It shows the icon, hides the corner
        // button and opens the gate that most type checks wait for.
        SoundMan.RequestSE(213);
        DirectApproachUI.SetActive(true);
        Singleton<CornerButton>.Ins.setVisible(false);
        _IsDirectApproachStart = true;
    }

    /// <summary>
    /// ダイレクトアプローチ内で使うキャラクターの当たり判定用処理
    /// </summary>
    /// <param name="name"></param>
    private GameObject SetDACollider(string name)
    {
        // Returns null and activates nothing when the name is not among the collected colliders.
        GameObject g = null;

        if (DACindex.ContainsKey(name))
        {
            g = DA_Colliders[DACindex[name]];
            g.SetActive(true);
        }

        return g;
    }

    /// <summary>
    /// Activates the extra names first and returns only the object for first.
    /// </summary>
    private GameObject SetDACollider(string first, params string[] names)
    {
        for (var i = 0; i < names.Length; i++)
        {
            SetDACollider(names[i]);
        }

        return SetDACollider(first);
    }

    /// <summary>
    /// setactiveでfalseする
    /// </summary>
    private void DACleanUp()
    {
        // Only colliders that are active themselves are switched off.
        foreach (var item in DA_Colliders)
        {
            if (item.activeSelf)
            {
                item.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 主に1回DAの処理
    /// </summary>
    /// <param name="pos"></param>
    private void DA_NormalTap(Vector3 pos)
    {
        // Only one pending tap position is kept. Taps before the start, or while an earlier tap
        // still waits for LateUpdate, are dropped.
        if (!_IsDirectApproachStart) return;

        //lateupdateでレイキャストで使う位置の確保
        if (_RequestRayCast) return;

        _TapPosition = pos;
        _RequestRayCast = true;
    }

    /// <summary>
    /// レイキャストを実行する状態かどうかを確認する
    /// trueの場合レイキャストをする状態。
    /// </summary>
    /// <returns>入力位置確認</returns>
    private bool IsReadyCollisionCheck()
    {
        //ダイレクトアプローチがスタートしていない場合
        if (!_IsDirectApproachStart)
        {
            return false;
        }

        //castの準備が出来ていない場合
        if (!_RequestRayCast)
        {
            return false;
        }

        // Consumes the request, so each stored tap is raycast at most once.
        _RequestRayCast = false;
        return true;
    }

    /// <summary>
    /// DAtype1101
    /// </summary>
    private void SetDirectApproachType1101(bool leave = true)
    {
        // Tap, hold and swipe end all feed DA_NormalTap, and LateUpdate raycasts once for each
        // stored tap. A hit on the flip-hair collider gives Select0, a miss gives Select1, and 5
        // seconds without a result give Select2.
        SetDACollider(DAC_FlipHair);

        _LateUpdateCommand = () =>
        {
            //更新部分調整
            if (!IsReadyCollisionCheck()) return;

            // Once a result is set, later taps are consumed without a raycast.
            if (_DirectApproachType != DirectApproach.None) return;

            string tappedcollider = IsTapCollider(_TapPosition, DAC_FlipHair);

            if (!tappedcollider.HasValue())
            {
                _DirectApproachType = DirectApproach.Select1;
                return;
            }

            if (tappedcollider == DAC_FlipHair)
            {
                _DirectApproachType = DirectApproach.Select0;
            }
        };

        InputManager._EventDelegate CheckHeadTouch = 
            (pos) =>
            {
                DA_NormalTap(pos);
            };

        InputManager.EventSingleTap = CheckHeadTouch;
        InputManager.EventHold = CheckHeadTouch;
        InputManager.EventSwipe = (start, end) =>
        {
            CheckHeadTouch(end);
        };

        // Unlike most types, this check does not wait for _IsDirectApproachStart, so the idle
        // timer counts from the moment the command is set.
        _CheckCommand = () =>
        {
            //leave alone
            if (CheckLeaveAlone(leave, 5f))
            {
                _DirectApproachType = DirectApproach.Select2;
            }

            //DirectApproach処理
            CheckInput();

            return false;
        };
    }

    /// <summary>
    /// DAtype1400
    /// </summary>
    private void SetDirectApproachType1400(bool leave = true)
    {
        // Marks an extended approach; on a result that is not a success, CheckInput then skips the
        // generic tap feedback.
        IsDirectArroachEX = true;

        SetDACollider(DAC_Palm,DAC_Thumb);

        // FirstTap is decided by a raycast on the first pressed frame, and held time counts only
        // the frames after that. A release before 2 seconds waits TapEffectDelay (0.3 s) before
        // committing, while a 2-second hold commits with no delay. For example, a palm press held
        // 0.8 s gives Select0 about 0.3 s after release.
        DirectApproach FirstTap = DirectApproach.None;
        var tapTimeCount = 0f; //タップを押したとき開始する、離したとき終了する。カウント法

        var countTime = 0f;
        var isTaped = false;
        var isDelay = false; //タップを離したとき、タイマーをはじめる。

        Action onUp = () =>
        {
            isDelay = true;
            if (tapTimeCount < HoldLimitTime) countTime = TapEffectDelay;
            else countTime = 0f;
        };

        Action<Vector2> onTap = (pos) =>
        {
            isTaped = true;

            if (FirstTap == DirectApproach.None)
            {
                _TouchUI.Tap();

                SoundMan.RequestSE(TapSE);

                //ダイレクトアプローチの種類を取得
                string ColliderName = IsTapCollider(pos, DAC_Palm, DAC_Thumb);

                // A press that misses both colliders gives Select1, and a hit on either gives
                // Select0.
                if (!ColliderName.HasValue())
                {
                    FirstTap = DirectApproach.Select1;
                    return;
                }

                FirstTap = DirectApproach.Select0;
                return;
            }

            //最初のタップが終わった後の処理
            tapTimeCount += Time.deltaTime;
            //2秒以上長押ししていたら
            if (tapTimeCount >= HoldLimitTime)
            {
                onUp();
            }
        };
        //ディレイの間待機させ、その後分岐を確定する。
        Action coundDown = () =>
        {
            countTime -= Time.deltaTime;

            if (countTime < 0)
            {
                _DirectApproachType = FirstTap;
                isDelay = false;
            }
        };

        //繰り返し箇所
        Action directApproachEvent = () =>
        {
            //タップを離したとき、ディレイの設定をしているかどうか。
            if (isDelay)
            {
                //ディレイ設定されていたときの待機処理
                coundDown();
                return;
            }

            if (Input.GetMouseButton(0))
            {
                onTap(Input.mousePosition);
                return;
            }

            // The second clause also calls onUp on any later frame that has the button up after a
            // press.
            if (Input.GetMouseButtonUp(0) || isTaped && !Input.GetMouseButton(0))
            {
                onUp();
            }
        };

        //繰り返す操作
        _LateUpdateCommand = () =>
        {
            if (!_IsDirectApproachStart) return;
            directApproachEvent();
        };

        //離した状態に対する処理。
        _CheckCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return false;
            }

            // Idle time counts only until the first press; 5 seconds without any press give
            // Select2.
            if (!isTaped && CheckLeaveAlone(leave, 5f))
            {
                _DirectApproachType = DirectApproach.Select2;
            }

            CheckInput();
            return false;
        };
    }

    /// <summary>
    /// SetDirectApproachType2100
    /// </summary>
    private void SetDirectApproachType2100(bool leave = true)
    {
        // Same press, hold and delay handling as 1400, but with three colliders: the head gives
        // Select0, the palm or thumb Select1, a miss Select2, and 5 seconds without any press
        // Select3.
        IsDirectArroachEX = true;

        SetDACollider(DAC_Head, DAC_Palm, DAC_Thumb);

        DirectApproach FirstTap = DirectApproach.None;
        var tapTimeCount = 0f; //タップを押したとき開始する、離したとき終了する。カウント法

        var countTime = 0f;
        var isTaped = false;
        var isDelay = false; //タップを離したとき、タイマーをはじめる。

        Action onUp = () =>
        {
            isDelay = true;
            if (tapTimeCount < HoldLimitTime) countTime = TapEffectDelay;
            else countTime = 0f;
        };

        Action<Vector2> onTap = (pos) =>
        {
            isTaped = true;

            if (FirstTap == DirectApproach.None)
            {
                _TouchUI.Tap();
                SoundMan.RequestSE(TapSE);

                //ダイレクトアプローチの種類を取得
                string ColliderName = IsTapCollider(pos, DAC_Head, DAC_Palm, DAC_Thumb);

                if (!ColliderName.HasValue())
                {
                    FirstTap = DirectApproach.Select2;
                    return;
                }

                if (ColliderName == DAC_Head)
                {
                    FirstTap = DirectApproach.Select0;
                    return;
                }

                FirstTap = DirectApproach.Select1;
                return;
            }

            //最初のタップが終わった後の処理
            tapTimeCount += Time.deltaTime;
            //2秒以上長押ししていたら
            if (tapTimeCount >= HoldLimitTime)
            {
                onUp();
            }
        };
        //ディレイの間待機させ、その後分岐を確定する。
        Action coundDown = () =>
        {
            countTime -= Time.deltaTime;

            if (countTime < 0)
            {
                _DirectApproachType = FirstTap;
                isDelay = false;
            }
        };

        //繰り返し箇所
        Action directApproachEvent = () =>
        {
            //タップを離したとき、ディレイの設定をしているかどうか。
            if (isDelay)
            {
                //ディレイ設定されていたときの待機処理
                coundDown();
                return;
            }

            if (Input.GetMouseButton(0))
            {
                onTap(Input.mousePosition);
                return;
            }

            if (Input.GetMouseButtonUp(0) || isTaped && !Input.GetMouseButton(0))
            {
                onUp();
            }
        };

        //繰り返す操作
        _LateUpdateCommand = () =>
        {
            if (!_IsDirectApproachStart) return;
            directApproachEvent();
        };

        //離した状態に対する処理。
        _CheckCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return false;
            }


            if (!isTaped && CheckLeaveAlone(leave, 5f))
            {
                _DirectApproachType = DirectApproach.Select3;
            }

            CheckInput();
            return false;
        };
    }

    /// <summary>
    /// Set DA Type 2200
    /// </summary>
    private void SetDirectApproachType2200()
    {
        // Rubbing test: OnTapTime adds frame time only while the press stays on the index-finger
        // collider over consecutive frames. At 7 seconds the collider and the swipe effect are
        // switched off, and after 8 seconds, 3.5 or more seconds of contact give Select0 and
        // anything less Select1. For example, 4 seconds of rubbing within the 8 give Select0.
        var FingerObj = SetDACollider(DAC_IndexFinger);

        var OnTapTime = 0f;
        var Timer = 0f; // DA消失用

        var oldTap = false;
        var isFirstTap = true;

        Func<Vector3, bool> isColliderTap = (pos) =>
        {
            var ColliderName = IsTapCollider(pos, DAC_IndexFinger);

            if (!ColliderName.HasValue()) { return false; }

            if (ColliderName == DAC_IndexFinger) { return true; }

            return false;
        };

        // now and old are this frame's and the previous frame's contact. A rising edge starts the
        // swipe effect and, on the very first contact only, the rub sound; steady contact adds
        // time; anything else stops the effect.
        Action<bool, bool> TouchCount = (now, old) =>
        {
            //開始した場合
            if (!old && now)
            {
                if (isFirstTap)
                {
                    isFirstTap = false;
                    SoundMan.RequestSE(SoundDefine.SEList.SE_GLASS_RUB);
                }

                _TouchUI.Swipe(true);
            }
            //継続していた場合
            else if (old && now)
            {
                OnTapTime += Time.deltaTime;
            }
            else
            {
                _TouchUI.Swipe(false);
            }
        };

        Action CheckTouch = () =>
        {
            var now = true;

            //タッチしていない場合
            if (!Input.GetMouseButton(0))
            {
                now = false;
            }
            //タッチしていた場合
            else
            {
                // A press outside the collider counts as no contact.
                now = isColliderTap(Input.mousePosition);
            }

            TouchCount(now, oldTap);
            oldTap = now;
        };

        _LateUpdateCommand = () =>
        {
            //ダイレクトアプローチがスタートしていない場合
            if (!_IsDirectApproachStart) { return; }

            CheckTouch();
        };

        _CheckCommand = () =>
        {
            //ダイレクトアプローチがスタートしていない場合
            if (!_IsDirectApproachStart) { return false; }

            //放置判定込み
            Timer += Time.deltaTime;

            // Timer counts only after the approach has started.
            if (Timer > 7f)
            {
                if (FingerObj != null)
                {
                    FingerObj.SetActive(false);
                }

                _TouchUI.Swipe(false);
            }

            // The result is decided on the first check after 8 seconds, and CheckInput below
            // branches on it in the same frame.
            if (Timer > 8f)
            {
                Debug.Log("タップ時間 : " + OnTapTime);
                //8秒たったら、カウントを見て終了
                if (OnTapTime >= 3.5f) _DirectApproachType = DirectApproach.Select0;
                else _DirectApproachType = DirectApproach.Select1;
            }

            CheckInput();

            return false;
        };
    }

    /// <summary>
    /// Type3200
    /// </summary>
    private void SetDirectApproachType3200(bool leave = true)
    {
        // A forehead hit gives Select0, a miss Select1, and 5 idle seconds Select2. The first
        // result set is kept, because CastRay returns early once a type exists.
        SetDACollider(DAC_ForeHead);

        //更新箇所
        Action<Vector3> CastRay = (pos) =>
        {
            //タイムアップしている場合
            if (_DirectApproachType != DirectApproach.None) return;
            string tappedcollider = IsTapCollider(pos, DAC_ForeHead);

            if (!tappedcollider.HasValue())
            {
                _DirectApproachType = DirectApproach.Select1;
                return;
            }

            if (tappedcollider == DAC_ForeHead)
            {
                _DirectApproachType = DirectApproach.Select0;
                return;
            }
        };

        _LateUpdateCommand = () =>
        {
            if (!IsReadyCollisionCheck()) return;

            CastRay(_TapPosition);
        };

        InputManager._EventDelegate CheckHeadTouch =
            (pos) =>
            {
                DA_NormalTap(pos);
            };

        InputManager.EventSingleTap = CheckHeadTouch;
        InputManager.EventHold = CheckHeadTouch;
        InputManager.EventSwipe = (start, end) =>
        {
            CheckHeadTouch(end);
        };

        _CheckCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return false;
            }
            //leave alone
            if (CheckLeaveAlone(leave, 5f))
            {
                _DirectApproachType = DirectApproach.Select2;
            }

            //DirectApproach処理
            CheckInput();

            return false;
        };
    }

    /// <summary>
    /// Type3300 
    /// </summary>
    private void SetDirectApproachType3300(bool leave = true)
    {
        // Either eye collider gives Select0, a miss Select1, and 5 idle seconds Select2.
        SetDACollider(DAC_RightEye, DAC_LeftEye);

        //更新箇所
        Action<Vector3> CastRay = (pos) =>
        {
            //タイムアップしている場合
            if (_DirectApproachType != DirectApproach.None) return;

            string tappedcollider = IsTapCollider(pos, DAC_RightEye, DAC_LeftEye);
            if (!tappedcollider.HasValue())
            {
                _DirectApproachType = DirectApproach.Select1;
                return;
            }

            //目をタップした場合
            _DirectApproachType = DirectApproach.Select0;
        };

        _LateUpdateCommand = () =>
        {
            if (!IsReadyCollisionCheck()) return;

            CastRay(_TapPosition);
        };

        InputManager._EventDelegate CheckTouch =
            (pos) =>
            {
                DA_NormalTap(pos);
            };

        InputManager.EventSingleTap = CheckTouch;
        InputManager.EventHold = CheckTouch;
        InputManager.EventSwipe = (start, end) =>
        {
            CheckTouch(end);
        };

        _CheckCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return false;
            }

            //離してたときの処理
            if (CheckLeaveAlone(leave, 5f))
            {
                _DirectApproachType = DirectApproach.Select2;
            }

            //DirectApproach時の処理
            CheckInput();

            return false;
        };
    }

    /// <summary>
    /// Type3400
    /// </summary>
    private void SetDirectApproachType3400(bool leave = true)
    {
        // Rhythm test with no collider: presses are scored against one-second windows measured
        // from when the command was set.
        var isTaped = false;
        var TimeLimit = 5.0f;
        var MotionTime = 0f;
        var LastTap = -1;
        var TapCount = 0;

        // Window i spans from 0.5+i to about 1.1667+i seconds. Time 2.7 falls in window 2 (2.5 to
        // 3.1667). Time 1.3 lies between windows 0 and 1, so the loop stops at i = 1 and returns
        // -1.
        Func<float, int> GetTapAndTiming = (time) =>
        {
            int index = -1;
            for (int i = 0; ; i++)
            {
                float tapChkStart = (0.5f + 1f * i);
                float tapChkEnd = (1.1666666f + 1f * i);

                if (
                    tapChkStart <= time
                    && time <= tapChkEnd
                    )
                {
                    index = i;
                    break;
                }

                if (time < tapChkStart)
                {
                    break;
                }
            }

            return index;
        };

        Func<float, bool> TapCheck = (time) =>
        {
            var index = GetTapAndTiming.Invoke(time);

            // A window scores only once; a second press in the same window is not counted.
            if (index != -1 && LastTap != index)
            {
                LastTap = index;
                return true;
            }

            return false;
        };

        //更新箇所
        _LateUpdateCommand = () =>
        {
            // MotionTime grows on every LateUpdate from the setup on, including before the
            // approach has started.
            MotionTime += Time.deltaTime;

            if (Input.GetMouseButtonDown(0))
            {
                if (!isTaped)
                {
                    isTaped = true;

                    // The first press adds 7 seconds to the time that remains; for example, 2
                    // seconds into the approach it leaves 10 seconds.
                    TimeLimit += 7f;
                }

                if (TapCheck.Invoke(MotionTime))
                {
                    TapCount++;
                    _TouchUI.Tap();

                    SoundMan.RequestSE(TapSE);
                }
            }
        };

        _CheckCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return false;
            }

            Debug.Log("DA3400 Time:" + TimeLimit.ToString("0.00") + " Count:" + TapCount);

            //一定時間何もしない場合に終了 
            TimeLimit -= Time.deltaTime;
            // When time runs out, a player who pressed and scored 5 or more presses gets Select0,
            // fewer gets Select1, and no press at all gives Select2.
            if (TimeLimit < 0)
            {
                if (isTaped)
                {
                    //5回以上タップしていたら
                    if (TapCount >= 5)
                    {
                        _DirectApproachType = DirectApproach.Select0;
                    }
                    //5回未満タップしている場合
                    else
                    {
                        _DirectApproachType = DirectApproach.Select1;
                    }
                }
                //タップしていない場合
                else
                {
                    _DirectApproachType = DirectApproach.Select2;
                }
            }

            //DAの処理
            CheckInput();

            return false;
        };
    }

    /// <summary>
    /// Type4100
    /// </summary>
    private void SetDirectApproachType4100(bool leave = true)
    {
        // The gyro's x angle at setup is the reference that GyroCheck measures tilt against.
        var xdegree = 0f;
        if (isSupportGyro)
        {
            xdegree = Input.gyro.attitude.eulerAngles.x;
        }

        InputManager._EventDelegate OnTap = 
            (pos) =>
            {
                DA_NormalTap(pos);
            };

        InputManager.EventSingleTap = OnTap;
        InputManager.EventHold = OnTap;
        InputManager.EventSwipe = (s, e) =>
        {
            OnTap(e);
        };

        _LateUpdateCommand = () =>
        {
            // On a tap with gyro support, a tilt of at least GyroOKDegree from the reference gives
            // Select0, and no tilt gives nothing. Without gyro support any tap gives Select0. 15
            // idle seconds give Select1.
            if (!IsReadyCollisionCheck()) return;

            //ジャイロがサポートされている場合
            if (isSupportGyro)
            {
                //もしも、ジャイロを一定角度動かしている場合
                if (GyroCheck(xdegree))
                {
                    _DirectApproachType = DirectApproach.Select0;
                }
            }
            //ジャイロがサポートされていない場合
            else
            {
                //ジャイロが使えない端末でも進められるようにする
                _DirectApproachType = DirectApproach.Select0;
            }
        };

        _CheckCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return false;
            }

            //離している場合
            if (CheckLeaveAlone(leave, 15f))
            {
                _DirectApproachType = DirectApproach.Select1;
            }

            CheckInput();

            return false;
        };
    }

    /// <summary>
    /// Type4200
    /// </summary>
    private void SetDirectApproachType4200(bool leave = true)
    {
        var xdegree = 0f;

        if (isSupportGyro)
        {
            xdegree = Input.gyro.attitude.eulerAngles.x;
        }

        SetDACollider(DAC_ForeHead);

        //更新箇所
        Action<Vector3> CastRay = (pos) =>
        {
            //タイムアップしている場合
            if (_DirectApproachType != DirectApproach.None) return;

            // A forehead hit with tilt, or without gyro support, gives Select0, and a hit without
            // tilt Select1. A miss with tilt, or without gyro support, gives Select2, and a miss
            // without tilt Select3. 15 idle seconds give Select4.
            bool gyrocheck = GyroCheck(xdegree);

            string tappedcollider = IsTapCollider(pos, DAC_ForeHead);

            if (!tappedcollider.HasValue())
            {
                if (isSupportGyro && !gyrocheck)
                {
                    _DirectApproachType = DirectApproach.Select3;
                }
                else
                {
                    _DirectApproachType = DirectApproach.Select2;
                }
                return;
            }


            if (isSupportGyro && !gyrocheck)
            {
                _DirectApproachType = DirectApproach.Select1;
                return;
            }

            _DirectApproachType = DirectApproach.Select0;
        };

        InputManager._EventDelegate CheckHeadTouch =
            (pos) =>
            {
                DA_NormalTap(pos);
            };

        InputManager.EventSingleTap = CheckHeadTouch;
        InputManager.EventHold = CheckHeadTouch;
        InputManager.EventSwipe = (start, end) =>
        {
            CheckHeadTouch(end);
        };

        _LateUpdateCommand = () =>
        {
            if (!IsReadyCollisionCheck()) return;

            CastRay(_TapPosition);
        };

        _CheckCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return false;
            }

            //離している場合
            if (CheckLeaveAlone(leave, 15f))
            {
                _DirectApproachType = DirectApproach.Select4;
            }

            CheckInput();

            return false;
        };
    }

    /// <summary>
    /// Type4300
    /// </summary>
    private void SetDirectApproachType4300(bool leave = true)
    {
        var xDegree = 0f;

        if (isSupportGyro)
        {
            xDegree = Input.gyro.attitude.eulerAngles.x;
        }

        SetDACollider(DAC_Head, DAC_Palm, DAC_Thumb);

        //更新箇所
        Action<Vector3> CastRay = (pos) =>
        {
            //タイムアップしている場合
            if (_DirectApproachType != DirectApproach.None) return;

            // Tilt is checked first on each tap, so a tilted device gives Select3 wherever the tap
            // lands. Otherwise the head gives Select0, the palm or thumb Select1, a miss Select2,
            // and 15 idle seconds Select4.
            if (GyroCheck(xDegree))
            {
                //ジャイロの判定ok
                _DirectApproachType = DirectApproach.Select3;
                return;
            }

            string tappedcollider = IsTapCollider(pos, DAC_Head, DAC_Palm, DAC_Thumb);

            if (!tappedcollider.HasValue())
            {
                _DirectApproachType = DirectApproach.Select2;
                return;
            }

            if (tappedcollider == DAC_Head)
            {
                _DirectApproachType = DirectApproach.Select0;
                return;
            }

            if (tappedcollider.IsAny(
                DAC_Palm,
                DAC_Thumb
                ))
            {
                _DirectApproachType = DirectApproach.Select1;
            }
        };

        InputManager._EventDelegate CheckHeadTouch =
            (pos) =>
            {
                DA_NormalTap(pos);
            };

        InputManager.EventSingleTap = CheckHeadTouch;
        InputManager.EventHold = CheckHeadTouch;
        InputManager.EventSwipe = (start, end) =>
        {
            CheckHeadTouch(end);
        };

        _LateUpdateCommand = () =>
        {
            if (!IsReadyCollisionCheck()) return;

            CastRay(_TapPosition);
        };

        _CheckCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return false;
            }

            //離している場合
            if (CheckLeaveAlone(leave, 15f))
            {
                _DirectApproachType = DirectApproach.Select4;
            }

            CheckInput();

            return false;
        };
    }

    /// <summary>
    /// Type5100
    /// </summary>
    private void SetDirectApproachType5100(bool leave = true)
    {
        // A little-finger hit gives Select0, a miss Select1, and 5 idle seconds Select2.
        SetDACollider(DAC_LittleFinger);

        //更新箇所
        Action<Vector3> CastRay = (pos) =>
        {
            //タイムアップしている場合
            if (_DirectApproachType != DirectApproach.None) return;

            string tappedcollider = IsTapCollider(pos, DAC_LittleFinger);

            if (!tappedcollider.HasValue())
            {
                _DirectApproachType = DirectApproach.Select1;
                return;
            }

            _DirectApproachType = DirectApproach.Select0;
            return;
        };

        InputManager._EventDelegate CheckHeadTouch =
            (pos) =>
            {
                DA_NormalTap(pos);
            };

        InputManager.EventSingleTap = CheckHeadTouch;
        InputManager.EventHold = CheckHeadTouch;
        InputManager.EventSwipe = (start, end) =>
        {
            CheckHeadTouch(end);
        };

        _LateUpdateCommand = () =>
        {
            if (!IsReadyCollisionCheck()) return;

            CastRay(_TapPosition);
        };

        _CheckCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return false;
            }

            //離していたら
            if (CheckLeaveAlone(leave, 5f))
            {
                _DirectApproachType = DirectApproach.Select2;
            }

            CheckInput();

            return false;
        };
    }

    /// <summary>
    /// Type5200
    /// </summary>
    private void SetDirectApproachType5200(bool leave = true)
    {
        // Either front hair collider gives Select0, either side hair Select1, a miss Select2, and
        // 5 idle seconds Select3.
        SetDACollider(DAC_FrontHair0, DAC_FrontHair1, DAC_SideHairL, DAC_SideHairR);

        //更新箇所
        Action<Vector3> CastRay = (pos) =>
        {
            //タイムアップしている場合
            if (_DirectApproachType != DirectApproach.None) return;
            string tappedcollider = IsTapCollider(pos, DAC_FrontHair0, DAC_FrontHair1, DAC_SideHairL, DAC_SideHairR);

            if (!tappedcollider.HasValue())
            {
                _DirectApproachType = DirectApproach.Select2;
                return;
            }

            if (tappedcollider.IsAny(DAC_FrontHair0, DAC_FrontHair1))
            {
                _DirectApproachType = DirectApproach.Select0;
                return;
            }

            if (tappedcollider.IsAny(DAC_SideHairL, DAC_SideHairR))
            {
                _DirectApproachType = DirectApproach.Select1;
                return;
            }
        };

        InputManager._EventDelegate CheckTouch =
            (pos) =>
            {
                DA_NormalTap(pos);
            };

        InputManager.EventSingleTap = CheckTouch;
        InputManager.EventHold = CheckTouch;
        InputManager.EventSwipe = (start, end) =>
        {
            CheckTouch(end);
        };

        _LateUpdateCommand = () =>
        {
            if (!IsReadyCollisionCheck()) return;

            CastRay(_TapPosition);
        };

        _CheckCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return false;
            }

            //離している場合
            if (CheckLeaveAlone(leave, 5f))
            {
                _DirectApproachType = DirectApproach.Select3;
            }

            CheckInput();

            return false;
        };
    }

    /// <summary>
    /// Type6300
    /// </summary>
    private void SetDirectApproachType6300(bool leave = true)
    {
        // No collider is used: the tap position is ignored and only the tilt since setup matters.
        // A tap with tilt gives Select1, a tap without tilt Select0, and 15 idle seconds Select2.
        var xDegree = 0f;

        if (isSupportGyro)
        {
            xDegree = Input.gyro.attitude.eulerAngles.x;
        }

        Action onTap = () =>
        {
            if (_DirectApproachType != DirectApproach.None) return;

            if (GyroCheck(xDegree))
            {
                _DirectApproachType = DirectApproach.Select1;

                return;
            }

            _DirectApproachType = DirectApproach.Select0;
        };

        InputManager._EventDelegate CheckTouch =
            (pos) =>
            {
                DA_NormalTap(pos);
            };

        InputManager.EventSingleTap = CheckTouch;
        InputManager.EventHold = CheckTouch;
        InputManager.EventSwipe = (start, end) =>
        {
            CheckTouch(end);
        };

        _LateUpdateCommand = () =>
        {
            if (!IsReadyCollisionCheck()) return;

            onTap();
        };

        _CheckCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return false;
            }

            //離している場合
            if (CheckLeaveAlone(leave, 15f))
            {
                _DirectApproachType = DirectApproach.Select2;
            }

            CheckInput();

            return false;
        };
    }

    /// <summary>
    /// Type7010
    /// </summary>
    private void SetDirectApproachType7010(bool leave = true)
    {
        // Any of the head, body or neck gives Select0, a miss Select1, and 5 idle seconds Select2.
        SetDACollider(DAC_Head, DAC_Body, DAC_Neck);

        //更新箇所
        Action<Vector3> CastRay = (pos) =>
        {
            //タイムアップしている場合
            if (_DirectApproachType != DirectApproach.None) return;

            string tappedcollider = IsTapCollider(pos, DAC_Head, DAC_Body, DAC_Neck);

            if (!tappedcollider.HasValue())
            {
                _DirectApproachType = DirectApproach.Select1;
                return;
            }

            _DirectApproachType = DirectApproach.Select0;
        };

        InputManager._EventDelegate CheckBodyTouch =
            (pos) =>
            {
                DA_NormalTap(pos);
            };

        InputManager.EventSingleTap = CheckBodyTouch;
        InputManager.EventHold = CheckBodyTouch;
        InputManager.EventSwipe = (start, end) =>
        {
            CheckBodyTouch(end);
        };

        _LateUpdateCommand = () =>
        {
            if (!IsReadyCollisionCheck()) return;

            CastRay(_TapPosition);
        };

        _CheckCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return false;
            }

            //離している場合
            if (CheckLeaveAlone(leave, 5f))
            {
                _DirectApproachType = DirectApproach.Select2;
            }

            CheckInput();

            return false;
        };
    }

    /// <summary>
    /// Type7020
    /// </summary>
    private void SetDirectApproachType7020(bool leave = true)
    {
        // Either cheek gives Select0, a miss Select1, and 5 idle seconds Select2.
        SetDACollider(DAC_CheekL, DAC_CheekR);

        //更新箇所
        Action<Vector3> CastRay = (pos) =>
        {
            //タイムアップしている場合
            if (_DirectApproachType != DirectApproach.None) return;

            string tappedcollider = IsTapCollider(pos, DAC_CheekL, DAC_CheekR);

            if (!tappedcollider.HasValue())
            {
                _DirectApproachType = DirectApproach.Select1;
                return;
            }

            if (tappedcollider.IsAny(DAC_CheekL, DAC_CheekR))
            {
                _DirectApproachType = DirectApproach.Select0;
                return;
            }
        };

        InputManager._EventDelegate CheckTouch =
            (pos) =>
            {
                DA_NormalTap(pos);
            };

        InputManager.EventSingleTap = CheckTouch;
        InputManager.EventHold = CheckTouch;
        InputManager.EventSwipe = (start, end) =>
        {
            CheckTouch(end);
        };

        _LateUpdateCommand = () =>
        {
            if (!IsReadyCollisionCheck()) return;

            CastRay(_TapPosition);
        };

        _CheckCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return false;
            }

            //離していた場合
            if (CheckLeaveAlone(leave, 5f))
            {
                _DirectApproachType = DirectApproach.Select2;
            }

            CheckInput();

            return false;
        };
    }

    /// <summary>
    /// Type8300
    /// </summary>
    /// <param name="leave"></param>
    private void SetDirectApproachType8300(bool leave = true)
    {
        // Hold test on the index finger: more than 1 second of held contact gives Select0. A press
        // outside the collider, or a release after some contact, gives Select1, and 5 idle seconds
        // give Select2.
        SetDACollider(DAC_IndexFinger);

        //初期化箇所

        var OnTapTime = 0f;
        var Timer = 0f; // DA消失用

        Func<Vector3, bool> isColliderTap = (pos) =>
        {
            var ColliderName = IsTapCollider(pos, DAC_IndexFinger);

            if (!ColliderName.HasValue()) { return false; }

            return true;
        };

        Action<Vector3> CheckTouch = (pos) =>
        {
            //触ってる場合
            if (isColliderTap(pos))
            {
                Debug.Log("Hold");
                OnTapTime += Time.deltaTime;

                //1秒後に反応させる
                if (_DirectApproachType == DirectApproach.None && OnTapTime > 1f)
                {
                    _DirectApproachType = DirectApproach.Select0;
                }
            }
            //タッチしていない場合
            else if (_DirectApproachType == DirectApproach.None)
            {
                _DirectApproachType = DirectApproach.Select1;
            }
        };

        _LateUpdateCommand = () =>
        {
            //ダイレクトアプローチがスタートしていない場合
            if (!_IsDirectApproachStart) { return; }

            //タッチしている場合
            if (Input.GetMouseButton(0))
            {
                Debug.Log("CheckTouch");
                CheckTouch(Input.mousePosition);
            }
            //タッチしていない場合
            else
            {
                //途中で離した場合
                if (_DirectApproachType == DirectApproach.None && OnTapTime > 0f)
                {
                    _DirectApproachType = DirectApproach.Select1;
                }
            }
        };

        _CheckCommand = () =>
        {
            //ダイレクトアプローチがスタートしていない場合
            if (!_IsDirectApproachStart) { return false; }

            //離している場合
            if (CheckLeaveAlone(leave, 5f))
            {
                _DirectApproachType = DirectApproach.Select2;
            }

            Timer += Time.deltaTime;
            
            // Select0 is held back until 3.467 seconds after the start, while other results branch
            // at once. An undecided result also passes this test, but CheckInput ignores it.
            if (_DirectApproachType != DirectApproach.Select0 || Timer >= 3.467f)
            {
                if (_DirectApproachType != DirectApproach.None)
                {
                    Debug.Log(" タップできた時間 : " + OnTapTime);
                }
                CheckInput();
            }

            return false;
        };
    }

    /// <summary>
    /// Type8501
    /// </summary>
    private void SetDirectApproachType8501(bool leave = true)
    {
        // A body hit gives Select0, a miss Select1, and 5 idle seconds Select2.
        _DirectApproachLeaveTimer = 0f;
        _DirectApproachType = DirectApproach.None;
        SetDACollider(DAC_Body);


        //更新箇所
        Action<Vector3> CastRay = (pos) =>
        {
            //タイムアップしている場合
            if (_DirectApproachType != DirectApproach.None) { return; }

            string tappedcollider = IsTapCollider(pos, DAC_Body);

            if (!tappedcollider.HasValue())
            {
                _DirectApproachType = DirectApproach.Select1;
                return;
            }

            _DirectApproachType = DirectApproach.Select0;
        };


        InputManager._EventDelegate CheckTouch =
            (pos) =>
            {
                DA_NormalTap(pos);
            };

        InputManager.EventSingleTap = CheckTouch;
        InputManager.EventHold = CheckTouch;
        InputManager.EventSwipe = (start, end) =>
        {
            CheckTouch(end);
        };

        _LateUpdateCommand = () =>
        {
            if (!IsReadyCollisionCheck()) return;

            CastRay(_TapPosition);
        };

        _CheckCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return false;
            }

            //離している場合
            if (CheckLeaveAlone(leave, 5f))
            {
                _DirectApproachType = DirectApproach.Select2;
            }

            CheckInput();

            return false;
        };
    }

    /// <summary>
    /// Type9101
    /// </summary>
    private void SetDirectApproachType9101(bool leave = true)
    {
        // Any press, wherever it lands, leads to Select0 after release with the 0.3 s delay, or
        // after 2 seconds of holding. 5 idle seconds before any press give Select1.
        IsDirectArroachEX = true;
        _DirectApproachLeaveTimer = 0f;
        _DirectApproachType = DirectApproach.None;

        var tapTimeCount = 0f; //タップを押したとき開始する、離したとき終了する。カウント法

        var countTime = 0f;
        var isTaped = false;
        var isDelay = false; //タップを離したとき、タイマーをはじめる。

        Action onUp = () =>
        {
            isDelay = true;
            if (tapTimeCount < HoldLimitTime) countTime = TapEffectDelay;
            else countTime = 0f;
        };

        Action onTap = () =>
        {
            if (!isTaped)
            {
                _TouchUI.Tap();
                SoundMan.RequestSE(TapSE);
                isTaped = true;
                return;
            }

            //最初のタップが終わった後の処理
            tapTimeCount += Time.deltaTime;
            //2秒以上長押ししていたら
            if (tapTimeCount >= HoldLimitTime)
            {
                onUp();
            }
        };
        //ディレイの間待機させ、その後分岐を確定する。
        Action coundDown = () =>
        {
            countTime -= Time.deltaTime;

            if (countTime < 0)
            {
                _DirectApproachType = DirectApproach.Select0;
                isDelay = false;
            }
        };

        //繰り返し箇所
        Action directApproachEvent = () =>
        {
            //タップを離したとき、ディレイの設定をしているかどうか。
            if (isDelay)
            {
                //ディレイ設定されていたときの待機処理
                coundDown();
                return;
            }

            if (Input.GetMouseButton(0))
            {
                onTap();
                return;
            }

            if (Input.GetMouseButtonUp(0) || isTaped && !Input.GetMouseButton(0))
            {
                onUp();
            }
        };

        //繰り返す操作
        _LateUpdateCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return;
            }

            directApproachEvent();
        };
        //離した状態に対する処理。
        _CheckCommand = () =>
        {
            if (!_IsDirectApproachStart)
            {
                return false;
            }


            if (!isTaped && CheckLeaveAlone(leave, 5f))
            {
                _DirectApproachType = DirectApproach.Select1;
            }

            CheckInput();
            return false;
        };
    }

    /// <summary>
    /// 放置判定。trueなら分岐できる状態
    /// </summary>
    /// <param name="leave"></param>
    /// <param name="sec"></param>
    /// <returns></returns>
    private bool CheckLeaveAlone(bool leave, float sec)
    {
        // The idle timer advances only while no result is set, and it returns true only when leave
        // is true. InitDirectApproach resets the timer. For example, with sec 5 the result turns
        // true once 5 seconds of undecided time have built up.
        var ret = false;
        if (_DirectApproachType == DirectApproach.None)
        {
            _DirectApproachLeaveTimer += Time.deltaTime;
            if (_DirectApproachLeaveTimer >= sec && leave)
            {
                ret = true;
            }
        }
        return ret;
    }

    /// <summary>
    /// タップ判定処理
    /// </summary>
    /// <param name="tapPosition">タップの反応座標</param>
    /// <param name="TargetColliderNames">判定を行うモデル</param>
    /// <returns></returns>
    private string IsTapCollider(Vector3 tapPosition, params string[] TargetColliderNames)
    {
        //引数チェック
        if (TargetColliderNames.Length == 0)
        {
            // At least one target name is needed.
            return string.Empty;
        }

        //生成ポイント
        var ray = _VisitCamera.ScreenPointToRay(tapPosition);

        var hit = new RaycastHit();

        // Physics.Raycast reports only the nearest hit, so any closer collider in the scene hides
        // the targets and gives an empty result.
        if (!Physics.Raycast(ray, out hit))
        {
            return string.Empty;
        }

        for (int i = 0; i < TargetColliderNames.Length; i++)
        {
            if (hit.collider.gameObject.name != TargetColliderNames[i])
            {
                continue;
            }

            return TargetColliderNames[i];
        }

        return string.Empty;
    }

    /// <summary>
    /// ダイレクトアプローチの結果で分岐する
    /// </summary>
    /// <returns>分岐したかどうか</returns>
    private bool CheckInput()
    {
        var ret = false;
        // Acts only when a result is set and a branch exists for it. With three targets, Select2
        // passes and Select3 does nothing.
        if (_DirectApproachType > DirectApproach.None && DA_BranchList.Count > (int)_DirectApproachType)
        {
            // All colliders are deactivated before the jump.
            DACleanUp();
            //実行
            if (DA_Number.Count == (int)_DirectApproachType + 1)
            {
                // When the result is the last collected target, only a log line is written and no
                // feedback plays. Other results play the success effect and sound for a success
                // target, or else the tap effect unless this is an extended approach.
                if (DA_Number[(int)_DirectApproachType] == 1)
                {
                    Debug.Log("放置だけど大成功");
                }
                else
                {
                    Debug.Log("放置");
                }
            }
            else
            {
                if (DA_Number[(int)_DirectApproachType] == 1)
                {
                    _TouchUI.Success();
                    SoundMan.RequestSE(DASuccesSE);
                }
                else
                {
                    if (!IsDirectArroachEX)
                    {
                        _TouchUI.Tap();
                        SoundMan.RequestSE(99);
                    }
                }
            }


            // Jumps to the target's group, closes the approach gate and shows the corner button
            // again. The caller's check still returns false, because the jump has already
            // re-entered ExecuteExcel.
            ResetCommandFromGroupID(DA_BranchList[(int)_DirectApproachType]);
            ret = true;
            _IsDirectApproachStart = false;
            Singleton<CornerButton>.Ins.setVisible(true);
        }
        return ret;
    }
    #endregion

    #region 各方式

    /// <summary>
    /// ジャイロの判定
    /// </summary>
    /// <param name="startdeg"></param>
    /// <returns></returns>
    private bool GyroCheck(float startdeg)
    {
        // Without gyro support the check is always false.
        if (!isSupportGyro)
        {
            return false;
        }


        // DeltaAngle gives the shortest signed difference, so wrapping past 0 is handled: a
        // reference of 350 and a current angle of 10 give 20, which passes the default 15-degree
        // threshold.
        float deg = Mathf.Abs(Mathf.DeltaAngle(startdeg, Input.gyro.attitude.eulerAngles.x));

        Debug.Log("角度 : " + deg);
        return deg >= GyroOKDegree;
    }

    void CreateDebugObject(Vector3 position)
    {
    }

    #endregion

    #region Trailer 2nd article( Phase Trailer )

    /// <summary>
    /// state machine for fin flow
    /// </summary>
    private FinStateMachine _FinStateMachine = new FinStateMachine();
    /// <summary>
    /// Start decides between returning, the all-clear dialog and the trailer. NextEpisode,
    /// EndlessMode and ReturnMainMenu hand control back to the main Finish state.
    /// </summary>
    private enum FinFlow
    {
        Init,
        Start,
        DialogAllClear,
        Trailer,
        DialogBonus,
        DialogBuy,
        CheckTier,
        ListEp2OrFullPack,
        ShopInfo,
        NextEpisode,
        EndlessMode,
        WaitingMode,
        ReturnMainMenu,
    }
    [Serializable]
    class FinStateMachine : global::StateMachine<FinFlow>
    {
    }

    #region phase trailer state machine

    /// <summary>
    /// 途中再開からのトレーラーかどうか
    /// </summary>
    bool _IsFromContinue = false;

    /// <summary>
    /// トレーラー作成のコルーチンが終了したかどうか
    /// </summary>
    bool _IsCreateCoroutineEnd = false;

    /// <summary>
    /// setup state machine
    /// </summary>
    void SetupFinFlow()
    {
        // All fin states are registered once, from Awake; TrailerInit selects Start later.
        _FinStateMachine.SetStateMachineName(this);
        SetupFinStateInit();
        SetupFinStateStart();
        SetupFinStateAllClearBonusDialog();
        SetupFinStateTrailer();
        SetupFinStateBonusDialog();
        SetupFinStateDialogBuy();
        SetupFinStateCheckTier();
        SetupFinStateListEp2OrFullpack();
        SetupFinStateShopInfo();
        SetupFinStateNextEpisode();
        SetupFinStateEndlessMode();
        SetupFinStateWaitingMode();
        SetupFinStateReturnMainMenu();
    }

    /// <summary>
    /// FinStateInit
    /// </summary>
    void SetupFinStateInit()
    {
        var state = FinFlow.Init;

        Action onEnter = () =>
        {
        };
        Action onUpdate = () =>
        {
        };
        Action onExit = () =>
        {
        };
        _FinStateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    void SetupFinStateStart()
    {
        var state = FinFlow.Start;

        Action onEnter = () =>
        {
        };
        Action onUpdate = () =>
        {
            // Without a reserved trailer the flow goes straight back. With one, episode EP6 shows
            // dia_1601, and any other episode goes to the trailer.
            if (!IsEpisodeLastVisit())
            {
                _FinStateMachine.SetState(FinFlow.ReturnMainMenu, true, true);
            }
            else
            {
                if (IsLastEpisode())
                {
                    _FinStateMachine.SetState(FinFlow.DialogAllClear, true, true);
                }
                else
                {
                    _FinStateMachine.SetState(FinFlow.Trailer, true, true);
                }
            }
        };
        Action onExit = () =>
        {
        };
        _FinStateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    /// <summary>
    /// 面会エンド最終話、全てクリアでボーナス表示
    /// </summary>
    void SetupFinStateAllClearBonusDialog()
    {
        var state = FinFlow.DialogAllClear;

        // Captured per state, and onEnter resets it, so a repeated entry waits for a new press.
        bool isEndDialog = false;

        Action onEnter = () =>
        {
            isEndDialog = false;

            string _name = "dia_1601";
            var events = new DialogSystem.ButtonEvents();
            events.button0event += () => { isEndDialog = true; };

            Singleton<DialogSystem>.Ins.CreateDialog(_name, events);
        };

        Action onUpdate = () =>
        {
            if (isEndDialog)
            {
                _FinStateMachine.SetState(FinFlow.EndlessMode, true, true);
            }
        };
        Action onExit = () =>
        {
        };
        _FinStateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    /// <summary>
    /// トレーラー作成処理と、そのCoroutine終了待ち
    /// </summary>
    void SetupFinStateTrailer()
    {
        var state = FinFlow.Trailer;

        Action onEnter = () =>
        {
            // The trailer object is built by a coroutine, and the update below waits for both the
            // coroutine and the trailer end flag.
            CreateTrailer();

            UIMan.IsNextEpisodeBuyMode = true;
        };
        Action onUpdate = () =>
        {
            //コルーチンの終了確認
            if (!_IsCreateCoroutineEnd) return;

            //トレーラー再生終了待ち
            if (!isTrailerEnd())
            {
                return;
            }

            SoundMan.RequestStopBGM();

            var currentEpisode = Singleton<MainSystem>.Ins.GetCurrentEpisode();

            //見れるテレフォンイベントの取得
            var telepone = from d in Singleton<ShopItemMan>.Ins.CharaDataList where d.Content == UIDef.ContentType.TelephoneEvent && d.ProductID == "none" select d;

            // A telephone event for the current episode counts only when its ProductID is "none"
            // in the shop data.
            bool existTelpon = telepone.Any(d => UIDef.ToEpisode(d.ScenarioID) == currentEpisode);

            // 次の話しを見れるかどうかの判定
            var nextEpisode = currentEpisode + 1;
            bool IsPayEpisode = Singleton<ShopItemMan>.Ins.IsBuyEpisode(nextEpisode);
            
            // The next-notice flag saved by TrailerInit is cleared once the trailer has ended.
            EndNextNoticeToSaveData();
            // The telephone bonus comes first, then the next episode if it is already bought, and
            // otherwise the tier check that leads to purchasing.
            FinFlow nextState = existTelpon ? FinFlow.DialogBonus : IsPayEpisode ? FinFlow.NextEpisode : FinFlow.CheckTier;

            // テレフォンを見れる状態にする
            if (existTelpon)
            {
                // SE：ボーナス表示
                SoundMan.RequestSE(174);

                //電話が見れるフラグを立てる
                var findata = telepone.FirstOrDefault(d => UIDef.ToEpisode(d.ScenarioID) == currentEpisode);

                var savedata = SaveDataManager.I.GetSaveData<Save.GalleryData>();

                var info = savedata.GetCharacterInfo();

                // The telephone flag of the matching item is set in the gallery data and saved at
                // once.
                info.TelephoneFlag.AddOrUpdate(findata.EtcID, true);

                SaveDataManager.I.SetSaveData(savedata);

                SaveDataManager.I.Save<Save.GalleryData>();
            }
            // テレフォンが無い場合
            else
            {
                // SE：次へ
                SoundMan.RequestSE(214);
            }

            _FinStateMachine.SetState(nextState, true, true);
        };

        Action onExit = () =>
        {
        };

        _FinStateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    /// <summary>
    /// 次回予告の再生フラグを下ろして保存する
    /// </summary>
    void EndNextNoticeToSaveData()
    {
        Save.Scenario scenario = SaveDataManager.I.GetSaveData<Save.Scenario>();
        scenario.IsNextNoticePlay = false;
        SaveDataManager.I.SetSaveData(scenario);
        SaveDataManager.I.SaveNextNotice();
    }

    void CreateTrailer()
    {
        StartCoroutine(CreateTrailerCorutine());
    }

    #region trailer gameobject opperation

    GameObject EpNext;

    /// <summary>
    /// 次予告生成
    /// </summary>
    /// <returns></returns>
    IEnumerator CreateTrailerCorutine()
    {
        // Clears the trailer reservation, so IsRunTrailer and IsEpisodeLastVisit answer false from
        // here on.
        _IsCreateCoroutineEnd = false;

        //トレーラー再生予約の解除
        Singleton<ScenarioMan>.Ins.SetReserveTrailer(false);

        //ノードのNextEpisode
        var obj = transform.parent.FindChild("SNSandNextEP/NextEpisodeUI");

        if (obj != null)
        {
            obj.gameObject.SetActive(true);
        }

        int number = GetEpNo();

        // -1 skips the trailer: both flags are set, so the Trailer state moves on at once.
        if (number == -1)
        {
            isTrailerPlayEnd = true;
            _IsCreateCoroutineEnd = true;
            yield break;
        }

        //トレーラー再生確認
        isTrailerPlayEnd = false;

        var charanum = Singleton<MainSystem>.Ins.CharacterNoNow;

        // For example, character 0 and episode number 3 load "Prefabs/UI/EpNext/EpNext03".
        var prefabname = "Prefabs/UI/EpNext/EpNext{0}{1}".Formats(charanum, number);

        Debug.Log("prefab " + prefabname);

        var prefab = AB.AssetBundleManager.LoadAsset(prefabname);

        if (prefab != null)
        {

            EpNext = Instantiate(prefab) as GameObject;
        }

        if (EpNext != null)
        {
            EpNext.transform.SetParent(obj, false);
        }

        // Button01 starts disabled, and pressing it ends the trailer. Button00 disables itself and
        // sets the Start trigger on the EpNext animator.
        var button1 = EpNext.transform.FindChild("Button01").GetComponent<Button>();

        if (button1 != null)
        {
            //DISABLED
            button1.interactable = false;

            UnityEngine.Events.UnityAction ev1 = () =>
            {
                button1.interactable = false;
                isTrailerPlayEnd = true;
            };

            button1.onClick.AddListener(ev1);
        }

        //WATCH
        var button0 = EpNext.transform.FindChild("Button00").GetComponent<Button>();
        if (button0 != null)
        {
            //ENABLED
            button0.interactable = true;

            UnityEngine.Events.UnityAction ev0 = () =>
            {
                button0.interactable = false;

                //SE：次へ
                SoundMan.RequestSE(214);

                EpNext.GetComponent<Animator>().SetTrigger("Start");
            };

            button0.onClick.AddListener(ev0);
        }

        TrailerFadeOff();

        while (true)
        {
            bool isEnd;

            // The wait ends when the fade started by TrailerFadeOff is over: the black fade for a
            // resumed trailer, and the monologue panel fade otherwise.
            isEnd = _IsFromContinue ? !FadeManager.IsFade : !_IsActiveFadeText;

            if (isEnd) break;

            yield return null;
        }

        //コルーチン終了
        _IsCreateCoroutineEnd = true;
    }
    #endregion
    /// <summary>
    /// テレフォンボーナスのダイアログ
    /// </summary>
    void SetupFinStateBonusDialog()
    {
        var state = FinFlow.DialogBonus;

        bool isDialogEnd = false;

        Action onEnter = () =>
        {
            //テレフォンを見れる　メッセージ表示
            string _name = "dia_1602";

            //見れるテレフォンイベントの取得
            var telepone = from d in Singleton<ShopItemMan>.Ins.CharaDataList where d.Content == UIDef.ContentType.TelephoneEvent && d.ProductID == "none" select d;

            var currentEpisode = Singleton<MainSystem>.Ins.GetCurrentEpisode();

            var FindItem = telepone.FirstOrDefault(d => UIDef.ToEpisode(d.ScenarioID) == currentEpisode);

            // The telephone item's name, with line breaks removed, is passed as the dialog text.
            var text = TextReplace.DelecteNewLine(FindItem.ContentName);

            isDialogEnd = false;

            var events = new DialogSystem.ButtonEvents();
            events.button0event += () => { isDialogEnd = true; };
            //特殊ダイアログ
            Singleton<DialogSystem>.Ins.CreateDialog(_name, events, string.Empty, text);
        };

        Action onUpdate = () =>
        {
            if (!isDialogEnd) return;

            var lastcheck = Singleton<MainSystem>.Ins.GetCurrentEpisode();

            // 次の話しを見れるかどうかの判定
            var nextEpisode = lastcheck + 1;
            bool IsPayEpisode = Singleton<ShopItemMan>.Ins.IsBuyEpisode(nextEpisode);

            //課金判定先を分岐させる。
            FinFlow nextState = IsPayEpisode ? FinFlow.NextEpisode : FinFlow.CheckTier;

            // After the bonus dialog, the flow goes to NextEpisode if the next episode is bought,
            // and to CheckTier otherwise.
            _FinStateMachine.SetState(nextState, true, true);
        };
        Action onExit = () =>
        {
        };

        _FinStateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    /// <summary>
    /// 購入:放置の応答
    /// </summary>
    void SetupFinStateDialogBuy()
    {
        var state = FinFlow.DialogBuy;

        Action onEnter = () =>
        {
            string _name = "dia_1604";

            var events = new DialogSystem.ButtonEvents();
            // Button 0 counts the shop products for this visit whose product ID the purchaser
            // knows. One product opens its shop page and two open the list to choose from; any
            // other count leaves the state unchanged.
            events.button0event += () =>
            {
                //自身のIDが含まれる商品の数を算出する
                var list = Singleton<ShopItemMan>.Ins.CharaDataList.Where(d => d.EtcID == CurrentMenkaiID && Singleton<Purchase.Purchaser>.Ins.IsExistProductID(d.ProductID)).ToList();

                //1つの場合購入シーンへ移動
                var listcount = list.Count;
                switch (listcount)
                {
                case 1:
                    _ShopMenkaData = list.FirstOrDefault();

                    if (_ShopMenkaData == null)
                    {
                        Debug.LogError("VisitController SetupFinStateDialogBuy(): SetupFinStateDialogBuy not found existList!");
                    }

                    _FinStateMachine.SetState(FinFlow.ShopInfo, true, true);
                    break;

                case 2:
                    _FinStateMachine.SetState(FinFlow.ListEp2OrFullPack, true, true);
                    break;
                }
            };
            //選択しない時に放置のダイアログを作成
            events.button1event = () =>
            {
                // Button 1 opens the purchase induction dialog instead of leaving.
                CreateBuyInductionDialog();
            };

            Singleton<DialogSystem>.Ins.CreateDialog(_name, events);
        };
        Action onUpdate = () =>
        {
        };
        Action onExit = () =>
        {
        };

        _FinStateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    /// <summary>
    /// 購入誘導のダイアログ
    /// </summary>
    void CreateBuyInductionDialog()
    {
        var events = new DialogSystem.ButtonEvents();

        // Cancelling the induction dialog returns to the main menu.
        events.buttonCancel += () =>
        {
            _FinStateMachine.SetState(FinFlow.ReturnMainMenu, true, true);
        };

        //購入可能なもの（フルパック以外）
        var fullpack = Singleton<ShopItemMan>.Ins.CharaDataList
            .Where(d => d.EtcID == CurrentMenkaiID && Singleton<Purchase.Purchaser>.Ins.IsExistProductID(d.ProductID))
            .Where(d => !d.IsFullpack)
            .FirstOrDefault();

        // Without a purchasable product that is not a full pack, no dialog is shown, and the flow
        // returns at once.
        if (fullpack == null)
        {
            _FinStateMachine.SetState(FinFlow.ReturnMainMenu, true, true);
            return;
        }

        Singleton<DialogSystem>.Ins.CreateDialog("dia_1600", events, string.Empty, fullpack.ContentName);
    }

    /// <summary>
    /// 課金情報を取得して、購入に誘導するか識別する
    /// </summary>
    void SetupFinStateCheckTier()
    {
        var state = FinFlow.CheckTier;

        // Both timers are created once when the state is registered and are reset on each entry.
        GameTimer timer = new GameTimer(1f);
        //3秒で強制戻り
        GameTimer failedTimer = new GameTimer(3);
        Action onEnter = () =>
        {
            // Tier data is requested for every product ID linked to this visit.
            var data = Singleton<ShopItemMan>.Ins.CharaDataList.Where(d => d.EtcID == CurrentMenkaiID).Select(d => d.ProductID).ToList();

            Singleton<Purchase.Purchaser>.Ins.StartTierDownload(data);

            string _name = "dia_3000";
            var events = new DialogSystem.ButtonEvents();

            //ローディング用のダイアログ
            Singleton<DialogSystem>.Ins.CreateDialog(_name, events);
            Singleton<DialogSystem>.Ins.OpenLoadingDialog();

            //timer reset
            timer.ResetTime();
            failedTimer.ResetTime();
        };
        Action onUpdate = () =>
        {
            // After the download, no known product shows dia_1603 and waits. One or two products
            // go to DialogBuy, and with one it is also stored for ShopInfo. Any other count falls
            // through to the failure check.
            if (Singleton<Purchase.Purchaser>.Ins.IsTierDownloadEnd())
            {
                //自身のIDが含まれる商品の数を算出する
                var list = (Singleton<ShopItemMan>.Ins.CharaDataList
                    .Where(d => d.EtcID == CurrentMenkaiID && Singleton<Purchase.Purchaser>.Ins.IsExistProductID(d.ProductID))).ToList();

                int listCount = list.Count;
                switch (listCount)
                {
                case 0:
                    #region 課金情報無い場合
                    {
                        string _name = "dia_1603";

                        var events = new DialogSystem.ButtonEvents();
                        events.button0event += () =>
                        {
                            _FinStateMachine.SetState(FinFlow.ReturnMainMenu, true, true);
                        };

                        Singleton<DialogSystem>.Ins.CreateDialog(_name, events);
                        _FinStateMachine.SetState(FinFlow.WaitingMode, true, true);
                    }

                    return;
                #endregion
                case 1:
                    #region 見つかった場合
                    _ShopMenkaData = list.FirstOrDefault();

                    if (_ShopMenkaData == null)
                    {
                        Debug.LogError("VisitController SetupFinStateDialogBuy(): SetupFinStateDialogBuy not found existList!");
                    }
                    _FinStateMachine.SetState(FinFlow.DialogBuy, true, true);
                    return;
                #endregion
                case 2:
                    #region 見つかったが2の場合
                    _FinStateMachine.SetState(FinFlow.DialogBuy, true, true);
                    return;
                    #endregion
                }
            }

            // The 3-second timer advances only while the download has not produced a usable count.
            failedTimer.Update();

            // On timeout or failure, dia_1605 names the next episode's product, and the flow waits
            // for its button to return.
            if (failedTimer.IsTimeUp() || Singleton<Purchase.Purchaser>.Ins.IsTireFailuer())
            {
                //次の話数入手
                var nextepisode = Singleton<MainSystem>.Ins.GetCurrentEpisode() + 1;
                ShopItemMan.Data nextdata = Singleton<ShopItemMan>.Ins.GetData(nextepisode);

                //課金情報が取得できない場合
                string _name = "dia_1605";
                var events = new DialogSystem.ButtonEvents();
                events.button0event += () =>
                {
                    _FinStateMachine.SetState(FinFlow.ReturnMainMenu, true, true);
                };

                Singleton<DialogSystem>.Ins.CreateDialog(_name, events, string.Empty, nextdata.ContentName);
                _FinStateMachine.SetState(FinFlow.WaitingMode, true, true);
            }
        };
        Action onExit = () =>
        {
            // The loading dialog is closed whichever way the state is left.
            Singleton<DialogSystem>.Ins.CloseLoadingDialog();
        };

        _FinStateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    void SetupFinStateListEp2OrFullpack()
    {
        var state = FinFlow.ListEp2OrFullPack;

        Action onEnter = () =>
        {
            // Ownership flags are refreshed before the list opens.
            Singleton<ShopItemMan>.Ins.CheckAndSetHave();
            UIShopItemList.Open();

            //エピソード購入に移動
            Action<ShopItemMan.Data> ok = (data) =>
            {
                _ShopMenkaData = data;

                _FinStateMachine.SetState(FinFlow.ShopInfo, true, true);

                //new情報を消去する
                Singleton<ShopItemMan>.Ins.ClearNew(data.ID);
            };

            // Each banner's ok callback stores the chosen product, opens ShopInfo and clears the
            // product's new mark.
            Func<ShopItemMan.Data, UIShopItemBanner.Data> conv = (d) =>
            {
                return UIShopItemBanner.Data.Convert(d, ok);
            };

            var bannerList = Singleton<ShopItemMan>.Ins.GetDataListFromEtcID(CurrentMenkaiID).Select(conv).ToList();

            UIShopItemList.UpdateItemList(bannerList, UIDef.ContentType.Episode);


            UISabotStatusBar.OpenOnlyHeader("エピソード購入");
            // While the list is open, the corner button goes back to DialogBuy; onExit clears it.
            UISabotStatusBar.Header.OpenCategoryNameAndOneTab("ショップ", "エピソード購入");

            //PauseMenu
            Singleton<CornerButton>.Ins.SetAction(() => { _FinStateMachine.SetState(FinFlow.DialogBuy, true, true); }, null, null, null);
        };
        Action onUpdate = () =>
        {
        };
        Action onExit = () =>
        {
            UIShopItemList.Close();
            UISabotStatusBar.Close();
            Singleton<CornerButton>.Ins.ClearAction();
        };

        _FinStateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    void SetupFinStateShopInfo()
    {
        var state = FinFlow.ShopInfo;

        // onEnter receives the previous state, so a cancelled purchase returns to where it came
        // from, either the list or DialogBuy.
        Action<FinFlow> onEnter = (pre) =>
        {
            Action okBuy = () =>
            {
                _FinStateMachine.SetState(FinFlow.NextEpisode, true, true);
            };
            Action ngBuy = () =>
            {
                FinFlow back = pre == FinFlow.ListEp2OrFullPack ? FinFlow.ListEp2OrFullPack : FinFlow.DialogBuy;
                _FinStateMachine.SetState(back, true, true);
            };
            UIShopInfo.OpenShopNoCheckTier(_ShopMenkaData, okBuy, ngBuy);
            UISabotStatusBar.OpenOnlyHeader("エピソード購入");
        };
        Action onUpdate = () =>
        {
        };
        Action<FinFlow> onExit = (next) =>
        {
            UIShopInfo.Close();
            UISabotStatusBar.Close();
            Singleton<CornerButton>.Ins.ClearAction();
        };

        _FinStateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    /// <summary>
    /// 次のエピソードへ
    /// </summary>
    void SetupFinStateNextEpisode()
    {
        var state = FinFlow.NextEpisode;

        Action onEnter = () =>
        {
            UIMan.IsNextEpisodeBuyMode = false;
        };
        Action onUpdate = () =>
        {
            // Re-enters the main Finish state. Since the trailer was entered, PhaseFinished uses
            // the visit item and returns to the main menu.
            _StateMachine.SetState(State.Finish, true, true);
        };
        Action onExit = () =>
        {
        };

        _FinStateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    /// <summary>
    /// 全話クリア後
    /// </summary>
    void SetupFinStateEndlessMode()
    {
        var state = FinFlow.EndlessMode;

        Action onEnter = () =>
        {
            UIMan.IsNextEpisodeBuyMode = false;
        };
        Action onUpdate = () =>
        {
            _StateMachine.SetState(State.Finish, true, true);
        };
        Action onExit = () =>
        {
        };

        _FinStateMachine.Add(state, onEnter, onUpdate, onExit);
    }


    /// <summary>
    /// ダイアログの応答待ち
    /// </summary>
    void SetupFinStateWaitingMode()
    {
        var state = FinFlow.WaitingMode;

        Action onEnter = () =>
        {
            // Nothing advances here; a dialog button installed by CheckTier moves the flow.
            UIMan.IsNextEpisodeBuyMode = false;
        };
        Action onUpdate = () =>
        {

        };
        Action onExit = () =>
        {
        };

        _FinStateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    /// <summary>
    /// return menu
    /// </summary>
    void SetupFinStateReturnMainMenu()
    {
        var state = FinFlow.ReturnMainMenu;

        Action onEnter = () =>
        {
            UIMan.IsNextEpisodeBuyMode = false;
        };
        Action onUpdate = () =>
        {
            _StateMachine.SetState(State.Finish, true, true);
        };
        Action onExit = () =>
        {
        };

        _FinStateMachine.Add(state, onEnter, onUpdate, onExit);
    }

    /// <summary>
    /// フェーズ：面会終了トレーラー
    /// </summary>
    private void PhaseTrailer()
    {
        // The main machine stays in Trailer while this nested machine runs, until a fin state
        // requests Finish.
        _FinStateMachine.UpdateState();
    }

    /// <summary>
    /// 終了
    /// </summary>
    /// <returns>トレーラーが再生し終えているフラグ</returns>
    private bool isTrailerEnd()
    {
        // Set by the trailer's end button, or set directly when no episode number was found.
        return isTrailerPlayEnd;
    }
    /// <summary>
    /// トレーラー再生終了フラグ
    /// </summary>
    private bool isTrailerPlayEnd = false;
    #endregion

    /// <summary>
    /// 最後のエピソード（6話目）かどうか
    /// </summary>
    bool IsLastEpisode()
    {
        UIDef.Episode current = Singleton<MainSystem>.Ins.GetCurrentEpisode();
        // Only EP6 counts as the last episode.
        return (current == UIDef.Episode.EP6);
    }

    /// <summary>
    /// トレーラー再生が予約されているかどうか
    /// </summary>
    bool IsEpisodeLastVisit()
    {
        return Singleton<ScenarioMan>.Ins.IsReserveTrailer;
    }

    /// <summary>
    /// トレーラー初期化
    /// </summary>
    /// <param name="isFromContinue">途中再開だったのか</param>
    void TrailerInit(bool isFromContinue = false)
    {
        //saveNotice
        Save.Scenario scenario = SaveDataManager.I.GetSaveData<Save.Scenario>();
        // The next-notice flag is saved as set first, and EndNextNoticeToSaveData clears it after
        // the trailer.
        scenario.IsNextNoticePlay = true;
        SaveDataManager.I.SetSaveData(scenario);
        SaveDataManager.I.SaveNextNotice();
        //キャラの非表示
        _PlayerController.Costume.SetVisible(false);

        // The fin flow starts at Start. _IsFromContinue selects which fade TrailerFadeOff starts
        // and which one the trailer coroutine waits for.
        _FinStateMachine.SetState(FinFlow.Start, true, true);

        _IsFromContinue = isFromContinue;
    }

    /// <summary>
    /// トレーラー：黒フェードを解除する
    /// </summary>
    void TrailerFadeOff()
    {
        if (_IsFromContinue)
        {
            // A resumed trailer fades in from black, while a trailer right after the visit clears
            // the monologue panel instead.
            FadeManager.setBlackIn(0.5f, true);
        }
        else
        {
            ClearFadeText(0.5f);
        }
    }

    /// <summary>
    /// 面会IDからトレーラー面会用のエピソード番号を獲得する処理
    /// </summary>
    /// <returns>エピソードナンバー</returns>
    private int GetEpNo()
    {
        // 面会IDが無い場合
        if (string.IsNullOrEmpty(CurrentMenkaiID))
        {
            // 現在エピソードナンバーを使用する
            return (int)Singleton<MainSystem>.Ins.GetCurrentEpisode();
        }

        // With a visit ID, a one-character slice taken by SubStringLast(3, 1) is converted with
        // ToInt. Without an ID, the enum value of the current episode is used.
        return CurrentMenkaiID.SubStringLast(3, 1).ToInt();
    }

    #endregion
}
