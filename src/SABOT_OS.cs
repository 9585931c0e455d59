/*
 * Switches between the home screens found among its children, and the messenger found anywhere
 * under the scene root. Each switch closes the current state's screen with Activate(false) and
 * opens the next. Monitoring and Dream ask SceneMan for a scene change instead. Setting is a plain
 * object, shown with the corner button wired back to the main menu. Requests are held in a static
 * field so they survive scene loads: Start uses a pending one as the first screen, and after that
 * Update applies them on the next frame.
 */
using UnityEngine;

/// <summary>
/// ゲーム内の「OS」。メインメニュー・マップ・メッセンジャーなどの画面を切り替える
/// 画面（BaseSystem）は自分の子に置かれ、切り替えのたびに前の画面を閉じて次の画面を開く
/// 監視と夢は別シーンなので SceneMan に頼む
/// </summary>
public class SABOT_OS : Singleton<SABOT_OS>
{
    public enum State
    {
        MainMenu,
        AdvMap,
        Messenger,
        Monitoring,
        Dream,
        Gallery,
        Shop,
        Setting,
        Gift,
    }

    /// <summary>
    /// 次に OS が起動したとき（シーン切り替え後）に開く画面
    /// </summary>
    private static State? _RequestState;

    private bool _IsStarted;

    public State CurrentState { get; private set; }

    public MainMenuSystem MenuSys { get; private set; }
    public UIMapSystem MapSys { get; private set; }
    public MessageSystem MsgSys { get; private set; }
    public GallerySystem GallerySys { get; private set; }
    public ShopSystem ShopSys { get; private set; }
    public GiftSystem GiftSys { get; private set; }
    public SettingUI Setting { get; private set; }

    /// <summary>
    /// OS が起動したときに開く画面を頼む。起動中ならすぐ切り替える
    /// </summary>
    public static void RequestStateChange(State state)
    {
        // Before Start this only decides the first screen. After Start, Update picks it up on the
        // next frame.
        _RequestState = state;
    }

    void Awake()
    {
        DestroyIfHaveInstance();

        MenuSys = GetComponentInChildren<MainMenuSystem>(true);
        MapSys = GetComponentInChildren<UIMapSystem>(true);
        // メッセンジャーはシーンの直下（画面を閉じている間も会話を進めるため）
        MsgSys = transform.root.GetComponentInChildren<MessageSystem>(true);
        GallerySys = GetComponentInChildren<GallerySystem>(true);
        ShopSys = GetComponentInChildren<ShopSystem>(true);
        GiftSys = GetComponentInChildren<GiftSystem>(true);
        Setting = GetComponentInChildren<SettingUI>(true);
        Setting.gameObject.SetActive(false);
    }

    void Start()
    {
        // ギャラリーから再生した面会のあとはギャラリーの面会一覧へ戻る
        State first = _RequestState ?? (UIMan.IsGalleryVisit ? State.Gallery : State.MainMenu);
        _RequestState = null;
        CurrentState = first;
        ChangeWallPaper(Singleton<MainSystem>.Ins.TimeZoneNow);
        // 自室BGM（ほかのシーンは始まるときに全BGMを止める）
        SoundMan.RequestBGM((int)Singleton<MainSystem>.Ins.GetMyRoomBGM());
        // 最初の画面のほかは閉じておく
        foreach (State state in new[] { State.MainMenu, State.AdvMap, State.Messenger, State.Gallery, State.Shop, State.Gift })
        {
            if (state != first && ToSystem(state) != null)
            {
                ToSystem(state).SetActiveChildren(false);
            }
        }
        Open(first);
        _IsStarted = true;
    }

    void Update()
    {
        // 起動中に頼まれた画面
        if (_IsStarted && _RequestState.HasValue)
        {
            State next = _RequestState.Value;
            _RequestState = null;
            // The request is cleared before switching, so a request made during the switch is kept
            // for the next frame.
            ChangeState(next);
        }
    }

    /// <summary>
    /// 今の画面を閉じて、次の画面を開く
    /// </summary>
    public void ChangeState(State next)
    {
        // Closing Monitoring or Dream finds no system and does nothing.
        Close(CurrentState);
        CurrentState = next;
        Open(next);
    }

    public void ReturnMainMenu()
    {
        ChangeState(State.MainMenu);
    }

    /// <summary>
    /// マップからメッセンジャーへ（戻り先はマップ）
    /// </summary>
    public void changeAdvMapToMessage()
    {
        MessageSystem.RecentState = State.AdvMap;
        ChangeState(State.Messenger);
    }

    /// <summary>
    /// OS のシーンを前面に出す
    /// </summary>
    public void SetFront()
    {
        SceneController own = GetComponentInParent<SceneController>();
        // The scene change is requested only when this OS scene is not already in focus.
        if (own != null && !own.IsFocus)
        {
            SceneMan.Change(own.Scene);
        }
    }

    /// <summary>
    /// 時間帯の壁紙に替える（WallPaper の下の、時間帯と同じ名前の子だけを表示）
    /// </summary>
    public void ChangeWallPaper(MainSystem.TimeZone zone)
    {
        GameObject wallPaper = this.GetDeepChildObject("WallPaper");
        if (wallPaper == null)
        {
            return;
        }
        foreach (Transform paper in wallPaper.transform)
        {
            // Only the child whose name equals the zone's enum name stays visible. If no child
            // matches, all of them are hidden.
            paper.gameObject.SetActive(paper.name == zone.ToString());
        }
    }

    private BaseSystem ToSystem(State state)
    {
        switch (state)
        {
            case State.MainMenu: return MenuSys;
            case State.AdvMap: return MapSys;
            case State.Messenger: return MsgSys;
            case State.Gallery: return GallerySys;
            case State.Shop: return ShopSys;
            case State.Gift: return GiftSys;
            default: return null;
        }
    }

    private void Open(State state)
    {
        switch (state)
        {
            case State.Setting:
                Setting.gameObject.SetActive(true);
                Singleton<CornerButton>.Ins.SetAction(ReturnMainMenu, null, null, ReturnMainMenu);
                break;
            case State.Monitoring:
                SceneMan.Change(SceneMan.Scene.Monitoring);
                break;
            case State.Dream:
                SceneMan.Change(SceneMan.Scene.Dream);
                break;
            default:
                // Every state that reaches this branch maps to one of the six systems in ToSystem.
                ToSystem(state).Activate(true);
                break;
        }
    }

    private void Close(State state)
    {
        if (state == State.Setting)
        {
            Setting.gameObject.SetActive(false);
            return;
        }
        BaseSystem system = ToSystem(state);
        if (system != null)
        {
            system.Activate(false);
        }
    }
}
