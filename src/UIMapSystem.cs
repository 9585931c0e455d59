/*
 * Runs the adventure map screen through its own state machine, built in Awake and updated each
 * frame. When the screen is activated, it either plays the newly-opened-area sequence or restores
 * the map scroll and enters Adventure. The new-area sequence runs dialog, then Move (scroll to the
 * area), then Open (play the icon animation), repeating Move and Open for each entry of
 * NewAreaList. Tapping an area icon in Adventure opens a shop, dining or general panel and parks
 * the machine in the inert AdventureDialog state. A panel's jump action records the location and
 * changes to the Adventure scene, while cancel returns to Adventure.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class UIMapSystem : BaseSystem
{
    private UIMapContent _Content;
    private UIMapDirectionKey _DirectionKey;
    private UIMapPanel _Panel;
    private UIMapShopPanel _ShopPanel;
    private UIMapDyningPanel _DyningPanel;

    // 何個目のエリアがオープンし開始OutAnimをしているか
    private int _newAreaCnt;

    //-----------------------------
    // ステートマシン
    [Serializable]
    private class StateMachine : StateMachine<State> { }
    private StateMachine _stateMachine = new StateMachine();

    private enum State
    {
        NewOpenDialog,
        Move,           // 移動中 開始OutAnimと移動が終わるまで
        Open,           // OpenAnimが再生しOpenAnimが再生おわると一つ前に遷移する
        Adventure,      // 通常
        AdventureDialog,// エリア詳細が開いている
    }

    private bool _IsDescription;

    /// <summary>
    /// The direction key is fetched before SetupContentAction, because the icon handler reads its
    /// MapScroll. The state machine gets no initial state here; Activate chooses it.
    /// </summary>
    private void Awake()
    {
        SetupComponentAndAction();
        SetupStateDialog();
        SetupStateMove();
        SetupStateOpen();
        SetupStateAdventure();
        SetupStateAdventureDialog();
        _stateMachine.SetStateMachineName(this);
    }

    private void Update()
    {
        _stateMachine.UpdateState();
    }

    public override void Activate(bool active)
    {
        if (active)
        {
            Singleton<MainSystem>.Ins.AddSceneHistory("AdvMap");

            CornerButton cb = Singleton<CornerButton>.Ins;
            cb.SetAction(Singleton<SABOT_OS>.Ins.ReturnMainMenu, null, ToMessage, Singleton<SABOT_OS>.Ins.ReturnMainMenu);

            SetActiveChildren(true);

            // When the tutorial is in progress, all icons are masked and the new-area sequence is
            // skipped, even if areas are pending.
            bool inProg = Singleton<TutorialMan>.Ins.CheckInprogStartProc();
            if (inProg)
            {
                TutorialController.Ins.TutorialStart();
                CheckAdvEvent();
                _Content.AllIconMask();
            }
            else
            {
                CheckAdvEvent();
                _Content.CheckNoticeAndExist();
            }

            // Input stays blocked and the corner button stays hidden for the whole sequence. Only
            // Adventure's awake undoes both.
            if (Singleton<AdventureMan>.Ins.NewAreaList.Count > 0 && !inProg)
            {
                // 新しく解放されたエリアが存在する
                _newAreaCnt = 0;

                // GraphicRayCasterを止めボタンを押せないようにする
                // OpenAnimが終わったらまた戻す
                SetActiveGraphicRayCaster(false);

                //エリア解放の説明中はコーナーボタン非表示
                Singleton<CornerButton>.Ins.setVisible(false);

                // 解放されたエリアへの移動
                _stateMachine.SetState(State.NewOpenDialog, true, true);
            }
            else
            {
                // 新しく解放されたエリアが存在しない
                _DirectionKey.MapScroll.SetPosFromLastLocation();

                // Entering Adventure runs its awake, which clears the new-area list, re-enables
                // input, shows the corner button and saves.
                _stateMachine.SetState(State.Adventure, true, true);
            }
        }
        else
        {
            // Disabling the raycaster as well as the children blocks input while the screen is
            // inactive.
            SetActiveGraphicRayCaster(false);
            SetActiveChildren(false);
        }
    }

    public void SetMapPosCenter()
    {
        // Setting None makes SetPosFromLastLocation center the map, provided that location maps to
        // LocationPos.None.
        UIMan.LastLocation = UIDef.Location.None______;
    }

    //----------------------------
    // Unityコンポーネントとボタンアクションの設定
    private void SetupComponentAndAction()
    {
        _DirectionKey = GetDeepChildComponent<UIMapDirectionKey>("DirectionKey");

        SetupContentAction();
        SetupPanelAction();
        SetupShopPanelAction();
        SetupDyningPanelAction();
    }

    private void SetupContentAction()
    {
        _Content = AddDeepChildComponent<UIMapContent>("Content");

        Action<UIDef.Location> action = location =>
            {
                UIDef.LocationPos pos = UIDef.ToPos(location);

                // Taps are ignored unless the icon's side matches the side currently shown. While
                // the scroll is moving, LocationPos is None, so icons on a side are ignored.
                if (_DirectionKey.MapScroll.LocationPos != pos)
                {
                    return;
                }

                // アドベンチャーパネル以外だったら反応できないように
                if (_stateMachine.CurrentState != State.Adventure)
                {
                    return;
                }

                SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
                // AdventureDialog does nothing, and its only effect is that the state check above
                // rejects further icon taps until a cancel returns to Adventure.
                _stateMachine.SetState(State.AdventureDialog, true, true);

                if (location == UIDef.Location.Shop______)
                {
                    OpenShopPanel();
                }
                else if (location == UIDef.Location.Cafeteria_)
                {
                    OpenDyningPanel();
                }
                else
                {

                    _Panel.Open(location);
                }
            };
        _Content.Setup(action);
    }
    
    private void OpenShopPanel()
    {
        UIDef.Location loc = UIDef.Location.Shop______;

        // When the location has an event, the general panel opens instead of the shop panel, and
        // its jump action handles the transition.
        if (UIMan.IsEvent(loc))
        {
            _Panel.Open(loc);
        }
        else
        {
            _ShopPanel.Open();
        }
    }

    private void OpenDyningPanel()
    {
        UIDef.Location loc = UIDef.Location.Cafeteria_;

        if (UIMan.IsEvent(loc))
        {
            _Panel.Open(loc);
        }
        else
        {
            _DyningPanel.Open();
        }
    }

    private void SetupPanelAction()
    {
        _Panel = AddDeepChildComponent<UIMapPanel>("MapDialog");
        Action<UIDef.Location> jump = location =>
            {
                // Input is ignored during a fade, so a second press cannot start another jump or
                // cancel.
                if (Singleton<FadeManager>.Ins.IsFadeActive)
                {
                    return;
                }

                SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
                _Panel.Close();
                // A None location from the panel leaves for the main menu instead of an adventure.
                if (location == UIDef.Location.None______)
                {
                    Singleton<SABOT_OS>.Ins.ReturnMainMenu();
                }
                else
                {
                    Singleton<BackLogManager>.Ins.AddLog(" ","- "+UIDef.ToName(location) + " -",string.Empty, false);
                    JumpAdventure(location);
                }
            };

        Action cancel = () =>
            {
                if (Singleton<FadeManager>.Ins.IsFadeActive)
                {
                    return;
                }

                SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
                // Re-entering Adventure runs its awake again, so every cancel clears the new-area
                // list, re-enables input and saves.
                _stateMachine.SetState(State.Adventure, true, true);
                _Panel.Close();
            };

        _Panel.SetAction(jump, cancel);
    }

    private void SetupShopPanelAction()
    {
        _ShopPanel = AddDeepChildComponent<UIMapShopPanel>("MapShopDialog");
        Action jump = () =>
            {
                if (Singleton<FadeManager>.Ins.IsFadeActive)
                {
                    return;
                }

                SoundMan.RequestSE(SoundDefine.SEList.UI_OK);

                // The shop panel is not closed here, because the jump ends with a scene change.
                JumpAdventure(UIDef.Location.Shop______);
            };

        Action cancel = () =>
            {
                if (Singleton<FadeManager>.Ins.IsFadeActive)
                {
                    return;
                }

                SoundMan.RequestSE(SoundDefine.SEList.UI_OK);

                _stateMachine.SetState(State.Adventure, true, true);
                _ShopPanel.Close();
            };

        _ShopPanel.SetupAction(jump, cancel);
    }

    private void SetupDyningPanelAction()
    {
        _DyningPanel = AddDeepChildComponent<UIMapDyningPanel>("MapDyningDialog");
        Action jump = () =>
        {
            SoundMan.RequestSE(SoundDefine.SEList.UI_OK);

            JumpAdventure(UIDef.Location.Cafeteria_);
        };

        Action cancel = () =>
        {

            SoundMan.RequestSE(SoundDefine.SEList.UI_OK);

            _stateMachine.SetState(State.Adventure, true, true);
            _DyningPanel.Close();
        };

        _DyningPanel.SetupAction(jump, cancel);
    }

    //---------------------------------
    private void SetActiveGraphicRayCaster(bool active)
    {
        // Used to freeze all button input during the new-area sequence.
        GraphicRaycaster raycaster = GetComponent<GraphicRaycaster>();

        // GrapicRaycasterが付いていなかったらなにもしない
        if (raycaster == null)
        {
            return;
        }

        raycaster.enabled = active;
    }

    private void CheckAdvEvent()
    {
        Singleton<AdventureMan>.Ins.CheckSubEvent();
        Singleton<AdventureMan>.Ins.SelectShopItem();
        Singleton<AdventureMan>.Ins.CheckCafeSoldOut();
    }

    private void JumpAdventure(UIDef.Location location)
    {
        // Storing the location first lets the next Activate restore the scroll to this area's side
        // through SetPosFromLastLocation. The event selection and visit count are updated before
        // the scene changes.
        UIMan.LastLocation = location;

        // 時間帯
        UISabotStatusBar.Header.TimeZone.ChangeAnim();

        AdventureMan.Area setArea = UIDef.ToArea(location);
        Singleton<AdventureMan>.Ins.SelectEvent(setArea);

        // エリア訪問回数を算出
        Singleton<AdventureMan>.Ins.AddAreaVisitNum(setArea);

        SceneMan.Change(SceneMan.Scene.Adventure);
    }

    private void SetupStateDialog()
    {
        // The Move transition is triggered only by the dialog button's callback, so the sequence
        // waits for the player here.
        Action awake = () =>
            {
                DialogSystem.ButtonEvents eDialogButtonEvents = new DialogSystem.ButtonEvents(
                    delegate
                    {
                        SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
                        _stateMachine.SetState(State.Move, true, true);
                    });
                Singleton<DialogSystem>.Ins.CreateDialog("dia_1302", eDialogButtonEvents);

                SoundMan.RequestSE(SoundDefine.SEList.UI_CLEARJINGLE);
            };

        Action update = () =>
            {
            };
        Action end = () =>
            {
            };
        _stateMachine.Add(State.NewOpenDialog, awake, update, end);
    }

    private void SetupStateMove()
    {
        Action awake = () =>
            {
                // _newAreaCnt indexes NewAreaList. Activate resets it to 0, and Open increments it
                // before each re-entry to Move.
                UIDef.Location location = UIDef.ToLocation(Singleton<AdventureMan>.Ins.NewAreaList[_newAreaCnt]);
                _DirectionKey.MapScroll.SetPosMoveLocation(location);
            };

        Action update = () =>
            {
                // 移動が完了したらOpen
                if (!_DirectionKey.MapScroll.IsMove())
                {
                    // If the scroll needed no move, for example with a Middle target while already
                    // at Center, this switches to Open on the first update.
                    _stateMachine.SetState(State.Open, true, true);
                }
            };
        Action end = () =>
            {
            };
        _stateMachine.Add(State.Move, awake, update, end);
    }

    private void SetupStateOpen()
    {

        GameTimer timer = new GameTimer(1f);

        Action awake = () =>
            {
                UIDef.Location location = UIDef.ToLocation(Singleton<AdventureMan>.Ins.NewAreaList[_newAreaCnt]);

                _Content.OpenAreaIcon(location);

                timer.ResetTime();
            };

        Action update = () =>
            {
                UIDef.Location location = UIDef.ToLocation(Singleton<AdventureMan>.Ins.NewAreaList[_newAreaCnt]);
                // The gap timer advances only after the open animation ends and more areas remain.
                // With two new areas, index 0 plays, waits out the timer and moves to index 1.
                // Index 1 then plays, and because 2 is not greater than 2, the machine goes to
                // Adventure.
                if (_Content.IsEndOpenAnim(location))
                {
                    if (Singleton<AdventureMan>.Ins.NewAreaList.Count > _newAreaCnt + 1)
                    {
                        // 少しだけ次のエリアを開くまで少し時間をあける
                        timer.Update(1f);
                    }
                    else
                    {
                        _stateMachine.SetState(State.Adventure, true, true);
                    }
                }

                // The timer is reset on each Open entry, so every area gets its own full pause
                // before the next Move.
                if (timer.IsTimeUp())
                {
                    _newAreaCnt++;
                    _stateMachine.SetState(State.Move, true, true);
                }
            };

        Action end = () =>
            {
            };
        _stateMachine.Add(State.Open, awake, update, end);
    }

    private void SetupStateAdventure()
    {
        // This awake runs on every entry to Adventure, including the end of the new-area sequence,
        // the plain activation path and every panel cancel.
        Action awake = () =>
            {
                // 新着地域リストの情報を初期化
                Singleton<AdventureMan>.Ins.ResetNewAreaList();

                SetActiveGraphicRayCaster(true);

                //エリア解放の説明が終了したらコーナーボタン表示
                Singleton<CornerButton>.Ins.setVisible(true);

                SaveDataManager.I.SaveMainMenu();
            };

        Action update = () =>
            {
                // _IsDescription holds the previous frame's flag, so this branch runs once, on the
                // frame a tutorial description closes. The last three characters of the tutorial
                // ID are read as a number. For example, an ID ending in "220" gives 220, which
                // selects CheckNoticeAndExist instead of CheckIconTutorial.
                if (_IsDescription && !TutorialController.isDescription)
                {
                    int idNum = TutorialController.Ins.TutorialData.ID.SubStringLast(3).ToInt();
                    if (idNum == 200 || idNum == 220)
                    {
                        _Content.CheckNoticeAndExist();
                    }
                    else
                    {
                        _Content.CheckIconTutorial();
                    }
                }

                // While a description is shown, the icons are re-masked every frame.
                if (TutorialController.isDescription)
                {
                    _Content.AllIconMask();
                }
                _IsDescription = TutorialController.isDescription;
            };

        Action end = () =>
            {
            };

        _stateMachine.Add(State.Adventure, awake, update, end);
    }

    private void SetupStateAdventureDialog()
    {
        Action awake = () =>
        {
        };
        Action update = () =>
        {
        };
        Action end = () =>
        {
        };
        _stateMachine.Add(State.AdventureDialog, awake, update, end);
    }

    private void ToMessage()
    {
        UIDef.Location loc = UIDef.Location.None______;
        // The currently shown side picks the location stored before switching to the message
        // screen. While the scroll is moving, LocationPos falls to the default branch and None is
        // stored.
        switch (_DirectionKey.MapScroll.LocationPos)
        {
            case UIDef.LocationPos.Left: loc = UIDef.Location.Library___; break;
            case UIDef.LocationPos.Middle: loc = UIDef.Location.Cafe______; break;
            case UIDef.LocationPos.Right: loc = UIDef.Location.Landfills_; break;
            default: break;
        }

        UIMan.LastLocation = loc;
    
        Singleton<SABOT_OS>.Ins.changeAdvMapToMessage();
    }

}
