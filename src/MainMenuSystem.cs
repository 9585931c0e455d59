/*
 * Runs the home menu. It finds nine MainMenuButton children, gives each a tap action and badge
 * checks, and uses a private state machine to move between Init, Normal, Rest, TimeWarp,
 * Visitation and Tutorial. Activate(true) refreshes tutorial locks and enters Tutorial or Normal.
 * Activate(false) hides the children and returns to Init. Buttons are found by casting a Menu
 * value to a list index, so the order in SetupButtonList must match the Menu enum. Rest shows the
 * timer dialog. TimeWarp, entered through SetStateTimeWarp, waits for its effect to hide before
 * moving to Normal or Tutorial.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// ホーム画面
/// </summary>
public class MainMenuSystem : BaseSystem
{
    // -------------------------------------
    // SerializeField
    // -------------------------------------
    [SerializeField] private GameObject _RestDialogPrefab;


    // -------------------------------------
    // Class  member
    // -------------------------------------
    private List<MainMenuButton> _ButtonList = new List<MainMenuButton>();
    /// <summary>
    /// Opened when Rest is entered and closed when Rest is left.
    /// </summary>
    private TimerDialog _TimerDialog;
    /// <summary>
    /// Created in Awake with a null parent Transform, and its GameObject is destroyed in OnDestroy.
    /// </summary>
    private TimerEffect _TimerEffect;
    private StateMachine _StateMachine = new StateMachine();
    /// <summary>
    /// SetupButtonList runs from both Awake and ActivateActive. Without this flag, each activation
    /// would append nine more buttons to the list.
    /// </summary>
    private bool _IsEndSetupButtonList = false;
    private GenericSaboController _SaboCtrl;
    // -------------------------------------
    // Enum
    // -------------------------------------
    public enum Menu
    {
        /// <summary>
        /// Values from Setting onward are list indexes: Setting is 0 and TimeWarp is 8. Inserting
        /// or reordering values must be matched by the order in SetupButtonList.
        /// </summary>
        _Invalid = -1,

        //エイリアス
        Setting,
        Gallery,
        Shop,
        Messenger,
        AdventureMap,
        Monitoring,
        Dream,
        Visitation,
        TimeWarp,
    }

    private enum State
    {
        Init,
        Normal,
        Rest,
        TimeWarp,
        Visitation,
        Tutorial,
    }


    // -------------------------------------
    // MonoBehavior method
    // -------------------------------------
    private void Awake()
    {
        // The button list must exist before SetupButtonAction, because each Set...Action method
        // calls GetButton.
        _TimerDialog = this.CreateFromPrefab<TimerDialog>(_RestDialogPrefab, "Ins", false);
        _TimerEffect = this.CreateFromResources<TimerEffect>("Prefabs/Effects/TimerEffect", (Transform)null, false);
        _SaboCtrl = this.GetDeepChildComponent<GenericSaboController>("SABSystem");
        SetupButtonList();

        SetupButtonAction();

        SetupState();

        // The children stay hidden until Activate(true) shows them.
        SetActiveChildren(false);
    }

    private void Update()
    {
        // Runs the current state's per-frame callback, such as TimeWarp waiting on its effect or
        // Tutorial refreshing the buttons.
        _StateMachine.UpdateState();
    }

    private void OnDestroy()
    {
        if (_TimerEffect == null)
        {
            return;
        }
        Destroy(_TimerEffect.gameObject);
    }


    // -------------------------------------
    // public method
    // -------------------------------------

    /// <summary>
    /// StataMachineのセットアップ
    /// </summary>
    private void SetupState()
    {
        _StateMachine.SetStateMachineName<MainMenuSystem>(this, System.String.Empty, true);

        SetupStateInit();
        SetupStateNormal();
        SetupStateRest();
        SetupStateTimeWarp();
        SetupStateVisitation();
        SetupStateTutorial();

        // Init does nothing in any callback, so the menu stays idle here until it is activated.
        _StateMachine.SetState(State.Init, true, true);
    }

    void SetupStateInit()
    {
        State state = State.Init;

        // Init is the resting state while the menu is inactive. Moving into it runs the exit step
        // of whatever state was active before.
        _StateMachine.Add
        (
            state,
            () => { },
            () => { },
            () => { }
        );
    }

    private void SetupStateNormal()
    {
        State state = State.Normal;

        _StateMachine.Add
        (
            state,
            () =>
            {
                // Entering Normal installs the corner-button menu action and turns input on.
                // Leaving Normal removes both, so taps on the buttons are accepted only in Normal
                // and Tutorial.
                Singleton<CornerButton>.Ins.SetAction(null, OpenMenuDialog, null, null);
                SetEnableGraphicRaycaster(true);

                //ボタン表示更新
                UpdateButtonInfo();
            },
            () =>
            {
            },
            () =>
            {
                Singleton<CornerButton>.Ins.ClearAction();
                SetEnableGraphicRaycaster(false);
            }
        );
    }

    private void SetupStateRest()
    {
        State state = State.Rest;

        _StateMachine.Add
        (
            state,
            () =>
            {
                // The dialog stays open for as long as the state is Rest and is closed on leaving
                // it.
                _TimerDialog.Open();
            },
            () =>
            {
            },
            () =>
            {
                _TimerDialog.Close();
            }
        );
    }

    private void SetupStateTimeWarp()
    {
        State state = State.TimeWarp;

        _StateMachine.Add
        (
            state,
            () =>
            {
                // The effect starts on entry. The callback below checks it every frame.
                _TimerEffect.Display();
            },
            () =>
            {
                // Until the effect reports itself hidden, the callback returns at once. Only then
                // are the wallpaper and status bar switched to the new time zone.
                if (!_TimerEffect.IsHide())
                {
                    return;
                }

                Singleton<SABOT_OS>.Ins.ChangeWallPaper(Singleton<MainSystem>.Ins.TimeZoneNow);
                UISabotStatusBar.Header.TimeZone.ChangeAnim();

                // After the warp, a pending tutorial step takes precedence over returning to
                // Normal.
                if (Singleton<TutorialMan>.Ins.CheckInprogStartProc())
                {
                    TutorialController.Ins.TutorialStart();
                    _StateMachine.SetState(State.Tutorial, true, true);
                }
                else
                {
                    _StateMachine.SetState(State.Normal, true, true);
                }
            },
            () =>
            {
                // The save runs when TimeWarp is left, which happens right after the wallpaper
                // change, whichever state follows.
                SaveDataManager.I.SaveTimeZoneChange();
            }
        );
    }

    private void SetupStateVisitation()
    {
        State state = State.Visitation;

        _StateMachine.Add
        (
            state,
            (pre) =>
            {
                // pre is the state that was active before Visitation. It is passed on so the
                // dialog can send the menu back there.
                CreateVisitationDialog(pre);
            },
            () =>
            {
            },
            (next) =>
            {
            }
        );
    }

    void CreateVisitationDialog(State pre)
    {
        DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();

        // Confirming requests the visit, moves time to morning, starts the visit, and then returns
        // to Normal.
        events.button0event = () =>
        {
            Singleton<VisitTableMan>.Ins.RequestVisit();    //来訪確定
            Singleton<MainSystem>.Ins.ProgressTimeZoneToMorning();  //朝に進める
            Singleton<VisitTableMan>.Ins.StartRequestVisit(); //来訪開始

            _StateMachine.SetState(State.Normal, true, true);
        };

        // Declining and cancelling both restore the previous state rather than forcing Normal.
        events.button1event = () =>
        {
            _StateMachine.SetState(pre, true, true);
        };

        events.buttonCancel = () =>
        {
            _StateMachine.SetState(pre, true, true);
        };

        Singleton<DialogSystem>.Ins.CreateDialog("dia_1100", events, System.String.Empty, new string[] { System.String.Empty });
    }
    private void SetupStateTutorial()
    {
        State state = State.Tutorial;

        _StateMachine.Add
        (
            state,
            () =>
            {
                // Tutorial turns input on like Normal but leaves the corner-button action
                // untouched.
                SetEnableGraphicRaycaster(true);
                return;
            },
            () =>
            {
                // Repeated every frame until the tutorial description ends.
                UpdateButtonInfoTutorial();
                return;
            },
            () =>
            {
                SetEnableGraphicRaycaster(false);
                return;
            }
        );
    }

    /// <summary>
    /// The public way into the warp. Its entry step starts the timer effect.
    /// </summary>
    public void SetStateTimeWarp()
    {
        _StateMachine.SetState(State.TimeWarp, true, true);
    }

    public void SetStateNormal()
    {
        _StateMachine.SetState(State.Normal, true, true);
    }

    /// <summary>
    /// Lets callers tell whether the warp is still in progress.
    /// </summary>
    public bool IsTimeWarp()
    {
        return _StateMachine.CurrentState == State.TimeWarp;
    }

    /// <summary>
    /// 表示開始終了処理
    /// </summary>
    /// <param name="active">表示状態</param>
    public override void Activate(bool active)
    {
        if (active)
        {
            //アクティブ
            ActivateActive();
        }
        else
        {
            //非アクティブ
            ActivateNonActive();
        }
    }

    /// <summary>
    /// ボタンの更新情報
    /// </summary>
    public void UpdateButtonInfo()
    {
        // Called on entering Normal. Only AdventureMap, Dream and Visitation are recomputed here,
        // and the other buttons keep the state CheckButtonLock gave them.
        MainMenuButton buttonAdv = GetButton(Menu.AdventureMap);
        // A locked map button is left as it is. Otherwise it becomes UnUse at night or at
        // tutorial step 241, UnUse turns into Normal, and any other state is kept.
        if (buttonAdv._State != MainMenuButton.State.Lock)
        {
            //夜だったら離すする
            buttonAdv._State =
                (Singleton<MainSystem>.Ins.TimeZoneNow == MainSystem.TimeZone.Night) ? MainMenuButton.State.UnUse :
                CheckAdvButtonTutorial() ? MainMenuButton.State.UnUse :
                ( buttonAdv._State == MainMenuButton.State.UnUse )? MainMenuButton.State.Normal : buttonAdv._State;
        }

        MainMenuButton buttonDream = GetButton(Menu.Dream);
        // The dream button is always Normal unless it is locked.
        buttonDream._State = (buttonDream._State != MainMenuButton.State.Lock) ? MainMenuButton.State.Normal : buttonDream._State;

        MainMenuButton buttonVisit = GetButton(Menu.Visitation);
        if (buttonVisit._State != MainMenuButton.State.Lock)
        {
            // Visitation becomes Normal whenever VisitTableMan reports a non-null visit request,
            // and UnUse otherwise.
            buttonVisit._State =
                (Singleton<VisitTableMan>.Ins.IsCanReqestVisit() != null) ? MainMenuButton.State.Normal : MainMenuButton.State.UnUse;
        }
    }

    // チュートリアル用、ボタンの更新情報
    private void UpdateButtonInfoTutorial()
    {
        // While the description is showing, every unlocked button is made UnUse and every button's
        // badge is cleared. This repeats each frame.
        if (TutorialController.isDescription)
        {
            for(var i=0; i < _ButtonList.Count; ++i)
            {
                if (_ButtonList[i]._State != MainMenuButton.State.Lock)
                {
                    _ButtonList[i]._State = MainMenuButton.State.UnUse;
                }
                _ButtonList[i]._InfoIcon = MainMenuButton.BadgeType.None;
            }
        }
        else         
        {
            // Once the description ends, the locks are recomputed and the state moves to Normal,
            // whose entry refreshes the buttons.
            CheckButtonLock();
            _StateMachine.SetState(State.Normal, true, true);
        }
    }

    // 各ボタンがロックされているかどうか、およびチュートリアル中のボタンの解除
    public void CheckButtonLock()
    {
        if (!Singleton<TutorialMan>.Ins.IsTutorialEnd)
        {
            // The step number is taken from the last three characters of the in-progress ID. For
            // an ID ending in "041", inprogID is 41, which is at most 170, so every button is made
            // UnUse and then the switch resets only Messenger.
            var inprogID = StringExtensions.ToInt(Singleton<TutorialMan>.Ins.InprogressID.SubStringLast(3));
            // IDs of 170 and below, plus 181, 211 and 241, disable all buttons before the switch
            // re-enables one. Any other ID, such as 200, resets every button, and the switch has
            // no case for it.
            if (inprogID <= 170 || inprogID == 181 || inprogID == 211 || inprogID == 241)
            {
                _ButtonList.ForEach(i =>
                {
                    i.UnUse();
                });
            }
            else
            {
                _ButtonList.ForEach(i =>
                {
                    i.Reset();
                });
            }

            // Some buttons are released at more than one step: AdventureMap at 91 and 121,
            // TimeWarp at 111 and 151, and Monitoring at 161 and 181.
            switch (inprogID)
            {
                case 11: GetButton(Menu.Monitoring).Reset();
                    break;
                case 41: GetButton(Menu.Messenger).Reset();
                    break;
                case 91: GetButton(Menu.AdventureMap).Reset();
                    break;
                case 111: GetButton(Menu.TimeWarp).Reset();
                    break;

                //2日目
                case 121: GetButton(Menu.AdventureMap).Reset();
                    break;
                case 151: GetButton(Menu.TimeWarp).Reset();
                    break;
                case 161: GetButton(Menu.Monitoring).Reset();
                    break;
                case 181: GetButton(Menu.Monitoring).Reset();
                    break;
                case 211: GetButton(Menu.Visitation).Reset();
                    break;
                case 241: GetButton(Menu.Dream).Reset();
                    break;

                default: break;
            }
        }
        else
        {
            // With the tutorial finished, every button starts from Reset.
            _ButtonList.ForEach(i =>
            {
                i.Reset();
            });
        }
        // After the reset pass, six buttons run their own lock check. Setting, Gallery and Shop
        // are not checked here and keep whatever the earlier pass gave them.
        GetButton(Menu.Monitoring).CheckAndLock();
        GetButton(Menu.Messenger).CheckAndLock();
        GetButton(Menu.AdventureMap).CheckAndLock();
        GetButton(Menu.TimeWarp).CheckAndLock();
        GetButton(Menu.Visitation).CheckAndLock();
        GetButton(Menu.Dream).CheckAndLock();
    }

    //チュートリアル用、チュートリアル中のアドベンチャーボタンの非表示
    private bool CheckAdvButtonTutorial()
    {
        // Reads the step from TutorialController's data, not from TutorialMan's InprogressID.
        // Returns true only while the tutorial is running and that step ends in 241.
        if (Singleton<TutorialMan>.Ins.IsTutorialEnd) return false;
        if (TutorialController.Ins.TutorialData.ID == null) return false;

        int id = StringExtensions.ToInt(TutorialController.Ins.TutorialData.ID.SubStringLast(3));
        if (id == 241) return true;

        return false;
    }

    /// <summary>
    /// サボ表示を変更する
    /// </summary>
    /// <param name="value"></param>
    public void DispSabo(bool value)
    {
        // Outside the MainMenu OS state the character is hidden whatever value is passed.
        bool is_Ok = Singleton<SABOT_OS>.Ins.CurrentState == SABOT_OS.State.MainMenu;     //メインメニューは別扱い

        if (!is_Ok) _SaboCtrl.gameObject.SetActive(false);
        else _SaboCtrl.gameObject.SetActive(value);
    }

    public void SetTutorialSaboText()
    {
        _SaboCtrl.SetTutorialData();
    }

    public void DispTutorialSabo()
    {
        // Shows the character first, then switches its controller to the tutorial state.
        DispSabo(true);
        _SaboCtrl.SetTutorialState();
    }

    public void DispGenericSabo()
    {
        DispSabo(true);
        _SaboCtrl.SetNormalState();
    }

    /// <summary>
    /// メニューのダイアログ開く
    /// </summary>
    private void OpenMenuDialog()
    {
        // The first button leads to the return-to-title confirmation, and the second opens the
        // help URL.
        DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();

        events.button0event = () => { OpenReturnTileDialog(); };
        events.button1event = () => { Application.OpenURL(UIDef.HelpURL); };

        Singleton<DialogSystem>.Ins.CreateDialog("dia_1102", events, System.String.Empty, new string[0]);
    }

    /// <summary>
    /// タイトルに戻るダイアログ
    /// </summary>
    private void OpenReturnTileDialog()
    {
        DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();

        // Only confirming leaves for the title scene. The second button's handler is empty.
        events.button0event = () =>
        {
            SceneMan.Change(SceneMan.Scene.Title, false, SysDef.InGameStartState.NONE);
        };

        events.button1event = () =>
        {
        };

        Singleton<DialogSystem>.Ins.CreateDialog("dia_1101", events, System.String.Empty, new string[0]);
    }

    //-------------------------------------
    // private method 
    //-------------------------------------
    /// <summary>
    /// 各ボタンのアクションセットアップ
    /// </summary>
    void SetupButtonAction()
    {
        SetSettingAction();
        SetGalleryAction();
        SetShopAction();
        SetMessengerAction();
        SetAdventureAction();
        SetMonitoringAction();
        SetDreamAction();
        SetVisitationAction();
        SetTimeWarpAction();
    }

    /// <summary>
    /// Each Set...Action method pairs a Menu value with its tap action. Some also register badge
    /// functions for scenario and other notices.
    /// </summary>
    void SetSettingAction()
    {
        const Menu menu = Menu.Setting;
        System.Action action = () =>
        {
            Singleton<SABOT_OS>.Ins.ChangeState(SABOT_OS.State.Setting);
        };

        GetButton(menu).SetButtonAction(menu, action);
    }

    void SetGalleryAction()
    {
        const Menu menu = Menu.Gallery;
        MainMenuButton button = GetButton(menu);

        //未読メッセージ
        System.Func<bool> etcFlag = () =>
        {
            // The badge shows when either the gallery visits or the telephone entries have
            // something new.
            return Singleton<GalleryVisitMan>.Ins.IsNew() ||
                    Singleton<TelephoneTableMan>.Ins.IsNew();
        };
        button.SetEtcFlagFunc(etcFlag);

        System.Action action = () => { Singleton<SABOT_OS>.Ins.ChangeState(SABOT_OS.State.Gallery); };
        button.SetButtonAction(menu, action);
    }

    void SetShopAction()
    {
        const Menu menu = Menu.Shop;
        MainMenuButton button = GetButton(menu);

        //有料アイテム
        System.Func<bool> etcFlag = () =>
        {
            return Singleton<ShopItemMan>.Ins.IsNew();
        };
        button.SetEtcFlagFunc(etcFlag);

        System.Action action = () => { Singleton<SABOT_OS>.Ins.ChangeState(SABOT_OS.State.Shop); };
        button.SetButtonAction(menu, action);
    }

    void SetMessengerAction()
    {
        const Menu menu = Menu.Messenger;
        MainMenuButton button = GetButton(menu);

        //メッセンジャー
        System.Action action = () =>
        {
            MessageSystem.RecentState = SABOT_OS.State.MainMenu;
            Singleton<SABOT_OS>.Ins.ChangeState(SABOT_OS.State.Messenger);
        };
        bool useMessage = true;
        button.SetButtonAction(menu, action, useMessage);

        //シナリオ
        System.Func<bool> scenarioFlag = () =>
        {
            return UIMan.IsScenarioMessage();
        };
        button.SetScenarioFlagFunc(scenarioFlag);

        //その他
        System.Func<bool> etcFlag = () =>
        {
            return UIMan.IsEtcMessage();
        };
        button.SetEtcFlagFunc(etcFlag);
    }

    void SetAdventureAction()
    {
        const Menu menu = Menu.AdventureMap;

        MainMenuButton button = GetButton(menu);

        //移動ボタン
        System.Action action = () =>
        {
            Singleton<SABOT_OS>.Ins.MapSys.SetMapPosCenter();
            Singleton<SABOT_OS>.Ins.ChangeState(SABOT_OS.State.AdvMap);
        };
        bool useMessage = true;
        button.SetButtonAction(menu, action, useMessage);

        System.Func<bool> scenarioFlag = () =>
        {
            // Checks location indexes 0 to 11, cast to UIDef.Location. A main event at any of them
            // turns on the scenario badge, and a sub event turns on the other badge in the same
            // way.
            for (var i = 0; i < 12; i++)
            {
                if (UIMan.IsMainEvent((UIDef.Location)i)) return true;
            }
            return false;
        };

        System.Func<bool> etcFlag = () =>
        {
            for (var i = 0; i < 12; i++)
            {
                if (UIMan.IsSubEvent((UIDef.Location)i)) return true;
            }
            return false;
        };
        button.SetScenarioFlagFunc(scenarioFlag);
        button.SetEtcFlagFunc(etcFlag);
    }

    void SetMonitoringAction()
    {
        const Menu menu = Menu.Monitoring;
        MainMenuButton button = GetButton(menu);

        //モニタリングボタン
        System.Action action = () =>
        {
            Singleton<SABOT_OS>.Ins.ChangeState(SABOT_OS.State.Monitoring);
        };
        bool useMessage = true;
        button.SetButtonAction(menu, action, useMessage);

        //シナリオ通知
        System.Func<bool> scenarioFlag = () =>
        {
            return Singleton<ScenarioMan>.Ins.IsRunMonitorEvent;
        };
        System.Func<bool> etcFlag = () =>
        {
            // The badge shows when a room topic is about to be created, or when a gift event is
            // running outside the night time zone.
            if (Singleton<RoomObject>.Ins.WillCreateTopic())
            {
                return true;
            }
            if (Singleton<MonitoringGiftList>.Ins.IsRunningGiftEvent &&
                Singleton<MainSystem>.Ins.TimeZoneNow != MainSystem.TimeZone.Night)
            {
                return true;
            }
            return false;
        };
        button.SetScenarioFlagFunc(scenarioFlag);
        button.SetEtcFlagFunc(etcFlag);
    }

    void SetDreamAction()
    {
        const Menu menu = Menu.Dream;

        System.Action action = () => { Singleton<SABOT_OS>.Ins.ChangeState(SABOT_OS.State.Dream); };
        GetButton(menu).SetButtonAction(menu, action);
    }

    void SetVisitationAction()
    {
        const Menu menu = Menu.Visitation;
        MainMenuButton button = GetButton(menu);

        System.Action action = () =>
        {
            // A tap only changes state. Entering Visitation is what opens the confirmation dialog.
            _StateMachine.SetState(State.Visitation, true, true);
        };
        button.SetButtonAction(menu, action);

        //来客ボタン
        System.Func<bool> scenarioFlag = () =>
        {
            // Uses the captured button, so the scenario badge shows whenever this button is not
            // locked.
            return ( button._State != MainMenuButton.State.Lock );
        };

        button.SetScenarioFlagFunc(scenarioFlag);
    }

    void SetTimeWarpAction()
    {
        const Menu menu = Menu.TimeWarp;
        MainMenuButton button = GetButton(menu);

        System.Action action = () =>
        {
            // The time-warp button enters Rest, not TimeWarp.
            _StateMachine.SetState(State.Rest, true, true);
        };
        button.SetButtonAction(menu, action);
    }

    void SetupButtonList()
    {
        if (_IsEndSetupButtonList)
        {
            return;
        }

        _IsEndSetupButtonList = true;

        //ボタンリストに入れてる
        _ButtonList.Add(this.GetDeepChildComponent<MainMenuButton>("Menu/Button00"));   //Setting
        _ButtonList.Add(this.GetDeepChildComponent<MainMenuButton>("Menu/Button02"));   //Gallery
        _ButtonList.Add(this.GetDeepChildComponent<MainMenuButton>("Menu/Button03"));   //Shop
        _ButtonList.Add(this.GetDeepChildComponent<MainMenuButton>("Menu/Button04"));   //Messenger
        _ButtonList.Add(this.GetDeepChildComponent<MainMenuButton>("Menu/Button05"));   //AdventureMap
        _ButtonList.Add(this.GetDeepChildComponent<MainMenuButton>("Menu/Button06"));   //Monitoring
        _ButtonList.Add(this.GetDeepChildComponent<MainMenuButton>("Menu/Button07"));   //Dream
        _ButtonList.Add(this.GetDeepChildComponent<MainMenuButton>("Menu/Button08"));   //Visitation
        _ButtonList.Add(this.GetDeepChildComponent<MainMenuButton>("Menu/Button09"));   //Timewarp
    }

    /// <summary>
    /// アクティブ化
    /// </summary>
    private void ActivateActive()
    {
        Debug.Log("Active".Cyan());
        // Records the menu in the scene history each time it becomes active.
        Singleton<MainSystem>.Ins.AddSceneHistory("MainMenu");

        //SABOTステータスバーオープン
        UISabotStatusBar.Open();
        UISabotStatusBar.Header.OpenTimeZone();

        SetupButtonList();
        SetActiveChildren(true);

        // The tutorial check runs first: it is what notices that the last step is done, so the
        // locks below see the tutorial as ended. Locks are still set before the state is chosen,
        // because entering Normal refreshes the display from these states.
        bool isTutorialStart = Singleton<TutorialMan>.Ins.CheckInprogStartProc();
        CheckButtonLock();

        if (isTutorialStart)
        {
            TutorialController.Ins.TutorialStart();
            _StateMachine.SetState(State.Tutorial, true, true);
        }
        else
        {
            _StateMachine.SetState(State.Normal, true, true);
        }
    }

    /// <summary>
    /// 非アクティブ化
    /// </summary>
    private void ActivateNonActive()
    {
        Debug.Log("Deactive".Cyan());
        // Going to Init runs the exit step of the current state, for example clearing the
        // corner-button action and turning input off after Normal.
        SetActiveChildren(false);
        _StateMachine.SetState(State.Init, true, true);
    }

    /// <summary>
    /// GraphicRaycast(Canvas)有効無効設定
    /// ステートマシンの遷移間隔を無くすために使用
    /// </summary>
    /// <param name="active"></param>
    private void SetEnableGraphicRaycaster(bool active)
    {
        GraphicRaycaster graphicRaycast = GetComponent<GraphicRaycaster>();
        // Without a GraphicRaycaster on this object the call does nothing, so input is neither
        // blocked nor enabled.
        if (graphicRaycast == null)
        {
            return;
        }
        graphicRaycast.enabled = active;
    }

    /// <summary>
    /// ボタン取得
    /// </summary>
    /// <param name="menu">取得ボタンEnum</param>
    /// <returns>MainMenuButton</returns>
    private MainMenuButton GetButton(Menu menu)
    {
        // The index is (int)menu. For example, Menu.Shop is 2, which returns the third entry,
        // Button03.
        return _ButtonList[(int)menu];
    }

    // -------------------------------------
    // Class
    // -------------------------------------
    [System.Serializable]
    class StateMachine : StateMachine<State>
    {
    }
}
