/*
 * Runs the gallery screen as a state machine. Awake builds six UI panels from resources under this
 * transform and closes them. It then wires the top panel's four buttons to state changes and
 * registers init, enter and exit actions for each State. Update drives the machine each frame, and
 * Activate picks the starting state or drops back to Init. The telephone states share
 * TelephoneEventMan's SelectID and pass from menu to info to call and back through 0.5 black
 * fades. GalleryInfo is the serializable save record for gallery flags.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GallerySystem : BaseSystem
{
    /// <summary>
    /// Init is the idle state used while the system is inactive; Top is the gallery menu, and the
    /// others are its sub-screens, with TelephoneMenu, TelephoneInfo and Telephone forming one
    /// chain.
    /// </summary>
    enum State
    {
        Init,
        Top,
        Visit,
        Still,
        Item,
        TelephoneMenu,
        TelephoneInfo,
        Telephone,
    }
    /// <summary>
    /// Closes the generic StateMachine over State as a named, serializable type.
    /// </summary>
    [System.Serializable]
    class StateMachine : StateMachine<State> { }
    StateMachine _StateMachine = new StateMachine();

    UIGalleryTop _Top = null;
    UIGalleryVisit _Visit = null;
    UIGalleryStill _Still = null;
    UIItemList _Item = null;
    UIGalleryTelephoneMenu _telephoneMenu = null;
    UIGalleryTelephone _telephone = null;

    void Awake()
    {
        // Each panel is instantiated as a child of this object; all six must exist before
        // SetupAction wires the top panel's buttons.
        _Top = CreateFromResources<UIGalleryTop>("Prefabs/UI/SelectContentsUI", transform);
        _Visit = CreateFromResources<UIGalleryVisit>("Prefabs/UI/Gallery/GalleryList_01", transform);
        _Still = CreateFromResources<UIGalleryStill>("Prefabs/UI/StillPanelUI", transform);
        _Item = CreateFromResources<UIItemList>("Prefabs/UI/Item/ItemPanelUI", transform);
        _telephoneMenu = CreateFromResources<UIGalleryTelephoneMenu>("Prefabs/UI/Gallery/GalleryList_02", transform);
        _telephone = CreateFromResources<UIGalleryTelephone>("Prefabs/UI/Gallery/TelephoneEvent", transform);

        // Every panel starts closed; only a state's init action opens one, and that state's exit
        // closes it again.
        _Top.Close();
        _Visit.Close();
        _Still.Close();
        _Item.Close();
        _telephoneMenu.Close();
        _telephone.Close();

        //ギャラリー遷移のアクションを解決
        SetupAction();
        //ステート遷移のセットアップ
        SetupState();
    }

    void Update()
    {
        // Advances the current state each frame; the telephone states rely on these repeated runs
        // to notice when a fade has finished.
        _StateMachine.UpdateState();
    }

    /// <summary>
    /// On activation, UIMan.IsGalleryVisit sends the player straight to the Visit list, skipping
    /// the header tab and the tutorial check. Otherwise Top opens with the header tab, and the
    /// tutorial starts if TutorialMan says it is due. Deactivation closes the tab and moves to
    /// Init, whose actions do nothing, so no panel is reopened.
    /// </summary>
    public override void Activate(bool active)
    {
        if (active)
        {
            if (UIMan.IsGalleryVisit)
            {
                _StateMachine.SetState(State.Visit);
            }
            else
            {
                _StateMachine.SetState(State.Top);
                UIMan.SaboHeaderTab.Open();
                
                if (Singleton<TutorialMan>.Ins.CheckGalleryTutorial())
                {
                    TutorialController.Ins.TutorialStart();
                }
            }
        }
        else
        {
            UIMan.SaboHeaderTab.Close();
            _StateMachine.SetState(State.Init);
        }
    }

    /// <summary>
    /// Public way back to the gallery menu; SABOT_OS.SetFront is called before the state change.
    /// </summary>
    public void SetStateGalleryTop()
    {
        Singleton<SABOT_OS>.Ins.SetFront();
        _StateMachine.SetState(State.Top);
    }

    #region ステートの遷移
    /// <summary>
    /// Names the machine after this component, then registers one action set for each of the eight
    /// State values.
    /// </summary>
    void SetupState()
    {
        _StateMachine.SetStateMachineName<GallerySystem>(this);

        SetupStateInit();
        SetupStateTop();
        SetupStateVisit();
        SetupStateStill();
        SetupStateItem();
        SetupStateTelephoneMenu();
        SetupStateTelephoneInfo();
        SetupStateTelephone();
    }
    void SetupStateInit()
    {
        State state = State.Init;

        Action initAct = () =>
        {
        };
        Action enterAct = () =>
        {
        };
        Action exitAct = () =>
        {
        };

        _StateMachine.Add(state, initAct, enterAct, exitAct);
    }
    void SetupStateTop()
    {
        State state = State.Top;

        // From Top, both the first and the fourth corner-button slots return to the main menu and
        // the two middle slots are null. The sub-screens differ: their first slot goes back to
        // Top.
        Action init = () =>
        {
            //戻ったら保管しておく
            SaveDataManager.I.SaveMainMenu();

            //セットアップ
            Singleton<CornerButton>.Ins.SetAction(
                Singleton<SABOT_OS>.Ins.ReturnMainMenu,
                null, null,
                Singleton<SABOT_OS>.Ins.ReturnMainMenu);

            UISabotStatusBar.Header.OpenTimeZoneAndOneTab("ギャラリー");

            //独自演出
            _Top.Open();
        };
        Action enter = () =>
        {
        };
        Action exit = () =>
        {
            _Top.Close();
        };

        _StateMachine.Add(state, init, enter, exit);
    }
    void SetupStateVisit()
    {
        State state = State.Visit;

        Action init = () =>
        {
            // In every sub-screen the first slot returns to Top, while the fourth slot still
            // leaves for the main menu.
            Singleton<CornerButton>.Ins.SetAction(
                ()=>{
                    _StateMachine.SetState(State.Top);
                },
                null, null,
                Singleton<SABOT_OS>.Ins.ReturnMainMenu);

            // Activate checks the same UIMan flag to choose this state, and the flag is passed on
            // to the panel.
            _Visit.Open(UIMan.IsGalleryVisit);
        };
        Action enter = () =>
        {
        };
        Action exit = () =>
        {
            _Visit.Close();
        };

        _StateMachine.Add(state, init, enter, exit);
    }
    void SetupStateStill()
    {
        State state = State.Still;

        Action init = () =>
        {
            Singleton<CornerButton>.Ins.SetAction(
                ()=>{
                    _StateMachine.SetState(State.Top);
                },
                null, null,
                Singleton<SABOT_OS>.Ins.ReturnMainMenu);

            UISabotStatusBar.Header.OpenCategoryNameAndOneTab("ギャラリー", "スチル");

            _Still.Open();
        };
        Action enter = () =>
        {
        };
        Action exit = () =>
        {
            _Still.Close();
        };

        _StateMachine.Add(state, init, enter, exit);
    }
    void SetupStateItem()
    {
        State state = State.Item;

        Action init = () =>
        {
            Singleton<CornerButton>.Ins.SetAction(
                () =>
                {
                    _StateMachine.SetState(State.Top);
                },
                null, null,
                Singleton<SABOT_OS>.Ins.ReturnMainMenu);

            UISabotStatusBar.Header.OpenCategoryNameAndOneTab("ギャラリー", "アイテム");

            // The panel opens before CreateItemList fills it, so the list is rebuilt on every
            // entry to Item.
            _Item.Open(false);
            CreateItemList();
        };
        Action enter = () =>
        {
        };
        Action exit = () =>
        {
            // Runs while the panel is still open, just before Close.
            _Item.SetScrollTemporarily();
            _Item.Close();
        };

        _StateMachine.Add(state, init, enter, exit);
    }

    //アイテム説明ダイアログを出す時はtrue
    bool _IsItemDialog = false;
    /// <summary>
    /// Builds the Item list. It keeps only gallery entries whose ItemMan record has HadFlag set and
    /// maps each to its ItemData. If two or more Wine items remain, only the last one in list order
    /// is kept. Every row gets the same push callback. That callback marks the item not-new in
    /// memory and in the save data, plays a beep, and opens the plain dialog or, for a gallery type
    /// other than None, the loupe dialog.
    /// </summary>
    void CreateItemList()
    {
        // Cleared on each rebuild so that a flag left from an earlier visit cannot block taps.
        _IsItemDialog = false;
        Action<ItemMan.ItemData> push = (data) =>
        {
            //何かダイアログを表示していたら何もしない
            if (_IsItemDialog)
            {
                // Taps are ignored while an item dialog is open; either dialog button clears the
                // flag again.
                return;
            }
            //スチルを表示していたら何もしない
            if (StillController.Ins.IsDispStill)
            {
                // Taps are also ignored while a still image is on screen.
                return;
            }

            data.IsNotNew = true;
            _Item.ClearNew(data.ID);

            Save.ItemData save = SaveDataManager.I.GetSaveData<Save.ItemData>();
            // The save bit flag is indexed by position in ItemMan.DataList, not in the displayed
            // list, so the index is looked up again by ID.
            int index = ItemMan.Ins.DataList.FindIndex(d => d.ID == data.ID);
            save.NotNewFlag.SetFlag(index, data.IsNotNew);
            // The updated record is stored back only after its bit has been set.
            SaveDataManager.I.SetSaveData(save);
            SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);

            //ダイアログ
            const string dialogResourcesPath = "dia_1402";
            DialogSystem.ButtonEvents buttonEvents = new DialogSystem.ButtonEvents();
            buttonEvents.button0event = () =>
            {
                _IsItemDialog = false;
            };
            buttonEvents.buttonCancel = () =>
            {
                _IsItemDialog = false;
            };

            //切り替え
            ItemMan.ItemGalleryData galleryData = ToGalleryData(data.ID);
            // Entries with gallery type None use the dia_1402 dialog resource; any other type
            // opens the loupe dialog with the same icon, name and description.
            if(galleryData.GalleryType == ItemMan.ItemGalleryType.None)
            {
                DialogSystem.Ins.CreateDialog(dialogResourcesPath, buttonEvents, data.IconID, new string[] { data.Name, data.Description });
                // Set after the dialog is created; the button0 and cancel events both reset it.
                _IsItemDialog = true;
            }
            else
            {
                DialogSystem.Ins.CreateDialogLoupe(buttonEvents, data.IconID, new string[] { data.Name, data.Description });
                _IsItemDialog = true;
            }
        };

        //表示用リスト作成
        var list = ItemMan.Ins.GalleryDataList
            .Where(data => IsHadFlag(data.ID))
            .Select(d => ToData(d.ID))
            .ToList();

        //ワイン複数所持していればいちばん後のものだけ表示リストに入れる
        if (list.Count(d => d.ItemType == ItemMan.PossesNum.Wine) >= 2)
        {
            // Example: the visible items A (Wine), B and C (Wine) give wineList [A, C], so
            // lastWineItem is C. The filter compares references, so it keeps B and C and drops A;
            // non-Wine entries always pass.
            var wineList = list.Where(d => d.ItemType == ItemMan.PossesNum.Wine).ToList();
            var lastWineItem = wineList[wineList.Count - 1];
            list = list.Where(d => d.ItemType != ItemMan.PossesNum.Wine || d == lastWineItem).ToList();
        }

        // Each row is converted with the same push callback.
        var createList = list.Select(data => UIItemParam.Convert(data, push)).ToList();
        _Item.CreateItemList(createList);
    }


    /// <summary>
    /// Finds the item by ID in ItemMan.DataList and returns its HadFlag; a lookup miss is logged
    /// with the ID.
    /// </summary>
    bool IsHadFlag(string ID)
    {
        ItemMan.ItemData itemData = ItemMan.Ins.DataList.FirstOrDefault(d => d.ID == ID);
        if (itemData == null)
        {
            Debug.LogError("GallerySystem IsHadFlag(): ItemMan.Ins.DataList not found id:" + ID);
        }
        return itemData.HadFlag;
    }

    /// <summary>
    /// Same lookup as IsHadFlag, but it returns the record itself; on a miss it logs and returns
    /// null.
    /// </summary>
    ItemMan.ItemData ToData(string ID)
    {
        ItemMan.ItemData itemData = ItemMan.Ins.DataList.FirstOrDefault(d => d.ID == ID);
        if (itemData == null)
        {
            Debug.LogError("GallerySystem ToData(): ItemMan.Ins.DataList not found id:" + ID);
        }
        return itemData;
    }

    /// <summary>
    /// Looks up the gallery entry by ID in GalleryDataList, logging and returning null when none
    /// matches.
    /// </summary>
    ItemMan.ItemGalleryData ToGalleryData(string ID)
    {
        ItemMan.ItemGalleryData itemGalleryData = ItemMan.Ins.GalleryDataList.FirstOrDefault(d => d.ID == ID);
        if (itemGalleryData == null)
        {
            Debug.LogError("GallerySystem ToGalleryData(): ItemMan.Ins.GalleryDataList not found id:" + ID);
        }
        return itemGalleryData;
    }
    #endregion

    #region テレフォンイベント
    void SetupStateTelephoneMenu()
    {
        State state = State.TelephoneMenu;

        // This init receives pre and compares it against two states. When pre is Top, the list
        // scroll is set with value 1. When pre is Telephone, a 0.5 black fade-in starts, undoing
        // the fade-out that the Telephone state runs before switching here.
        Action<State> init = (pre) =>
        {
            Singleton<CornerButton>.Ins.SetAction(
                ()=>{
                    _StateMachine.SetState(State.Top);
                },
                null, null,
                Singleton<SABOT_OS>.Ins.ReturnMainMenu);

            // Reopened here because the Telephone state closes the status bar.
            UISabotStatusBar.Open();
            UISabotStatusBar.Header.OpenCategoryNameAndOneTab("ギャラリー", "テレフォンイベント");

            _telephoneMenu.Open();

            if(pre == State.Top)
            {
                _telephoneMenu.SetScrollVertical(1);
            }
            else if(pre == State.Telephone)
            {
                FadeManager.setBlackIn(0.5f, false);
            }
        };
        Action enter = () =>
        {
            // If an event is already selected, the menu moves straight on to TelephoneInfo; while
            // SelectID is empty it stays on the list.
            if (Singleton<TelephoneEventMan>.Ins.SelectID != string.Empty)
            {
                _StateMachine.SetState(State.TelephoneInfo);
            }
        };
        Action exit = () =>
        {
            _telephoneMenu.Close();
        };

        _StateMachine.Add(state, init, enter, exit);
    }
    void SetupStateTelephoneInfo()
    {
        // Captured by the closures below and shared by this state's init and enter; init clears
        // both flags on every start of the state.
        bool isFade = false;
        bool isPush = false;
        State state = State.TelephoneInfo;

        Action<State> init = (pre) =>
        {
            UISabotStatusBar.OpenOnlyHeader("テレフォンイベント");

            // The start callback only raises isPush; the fade and the switch to Telephone are
            // carried out later by enter.
            Action startReleaceAction = () =>
            {
                isPush = true;
            };
            Action releaceAction = () =>
            {
                _StateMachine.ReloadState();
            };
            Action backAction = () =>
            {
                _StateMachine.SetState(State.TelephoneMenu);
            };
            // Builds the info panel for the selected event, and the next step clears that event's
            // NEW mark in TelephoneTableMan.
            UIShopInfo.Ins.SetupTelephone(Singleton<TelephoneEventMan>.Ins.SelectID, startReleaceAction, releaceAction, backAction);
            //NEW表示消し
            Singleton<TelephoneTableMan>.Ins.ClearNew(Singleton<TelephoneEventMan>.Ins.SelectID);

            isFade = false;
            isPush = false;
        };
        // Two steps. Once isPush is set, the first run starts a 0.5 black fade-out and sets
        // isFade. Later runs switch to Telephone once FadeManager.IsFade turns false. The switch
        // check comes first, so it cannot fire on the same run that starts the fade.
        Action enter = () =>
        {
            if (isFade && !FadeManager.IsFade)
            {
                _StateMachine.SetState(State.Telephone);
            }
            //フェードに入った時にやる
            if (isPush && !isFade)
            {
                isFade = true;
                FadeManager.setBlackOut(0.5f, false);
            }
        };
        Action exit = () =>
        {
            // Close is called on the UIShopInfo type, not on the Ins instance used in init.
            UIShopInfo.Close();
        };

        _StateMachine.Add(state, init, enter, exit);
    }
    void SetupStateTelephone()
    {
        // Shared by this state's init and enter; init resets it on every start of a call.
        bool isFade = false;
        State state = State.Telephone;
        Action init = () =>
        {
            // Clearing the corner buttons leaves the call screen with no back or menu action.
            Singleton<CornerButton>.Ins.ClearAction();

            UISabotStatusBar.Close();
            _telephone.Open(Singleton<TelephoneEventMan>.Ins.SelectID);
            isFade = false;
            FadeManager.setBlackIn(0.5f, false);
            // During the call the BGM switches to one of two quick-stop tracks; exit restores the
            // room BGM from MainSystem.
            SoundMan.RequestBGM(GetQuickSTOPBGM());
        };
        // Same pattern as TelephoneInfo. When the telephone panel sets CallEndFlag, a 0.5 black
        // fade-out starts. Once the fade ends the state goes to TelephoneMenu, whose init fades
        // back in because pre is Telephone.
        Action enter = () =>
        {
            if (isFade && !FadeManager.IsFade)
            {
                _StateMachine.SetState(State.TelephoneMenu);
            }
            //フェードに入った時にやる
            if (_telephone.CallEndFlag && !isFade)
            {
                isFade = true;
                FadeManager.setBlackOut(0.5f, false);
            }
        };
        Action exit = () =>
        {
            _telephone.Close();
            SoundMan.RequestBGM((int)(Singleton<MainSystem>.Ins.GetMyRoomBGM()));
        };

        _StateMachine.Add(state, init, enter, exit);
    }
    /// <summary>
    /// Picks the call BGM from the scenario progress of the current character. One is added to
    /// CharacterNoNow, so character 0 checks the ID "ev1_0561". If IsMoreProgressID reports true,
    /// the home-menu quick-stop track is used; otherwise the my-room one.
    /// </summary>
    SoundDefine.BGMList GetQuickSTOPBGM()
    {
        int characterNo = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
        if(Singleton<ScenarioMan>.Ins.IsMoreProgressID("ev" + characterNo + "_0561"))
        {
            return SoundDefine.BGMList.BGM_HOMEMENU_STOP_QUICK;
        }
        return SoundDefine.BGMList.BGM_MYROOM_STOP_QUICK;
    }
    #endregion

    /// <summary>
    /// Gives the top panel one action per button, and each action switches state and plays the menu
    /// beep. It needs _Top, so it must run after the panels are created in Awake.
    /// </summary>
    void SetupAction()
    {
        Action visitAct = () =>
        {
            _StateMachine.SetState(State.Visit);
            SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
        };

        Action stillAct = () =>
        {
            _StateMachine.SetState(State.Still);
            SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
        };
        Action itemAct = () =>
        {
            _StateMachine.SetState(State.Item);
            SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
        };

        //テレフォンイベント
        Action telephoneAct = () =>
        {
            _StateMachine.SetState(State.TelephoneMenu);
            SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
        };

        _Top.SetupButtonAction(visitAct, stillAct, itemAct, telephoneAct);
    }

    /// <summary>
    /// Calls StillMan.GetStill for every entry in the still table.
    /// </summary>
    public void StillAllUnclok()
    {
        foreach(var data in StillMan.Ins.TableDataList)
        {
            StillMan.Ins.GetStill(data.ID);
        }
    }

    /// <summary>
    /// Sets every visit table entry to Completed in VisitTableMan.VisitFlags.
    /// </summary>
    public void GalleryAllUnlock()
    {
        foreach (var data in VisitTableMan.Ins.TableDataList)
        {
            VisitTableMan.Ins.VisitFlags[data.ID] = VisitTableMan.VisitState.Completed;
        }
    }

    /// <summary>
    /// Save record for gallery flags. Each dictionary is mirrored in a private JSON string field:
    /// OnBeforeSerialize writes both strings, and OnAfterDeserialize parses them back into the
    /// dictionaries.
    /// </summary>
    [Serializable]
    public class GalleryInfo : ISerializationCallbackReceiver
    {
        public SaveUtil.SaveBitFlag StillFlag = new SaveUtil.SaveBitFlag();
        public SaveUtil.SaveBitFlag StillNewFlag = new SaveUtil.SaveBitFlag();

        public JsonDictionary<string, bool> VisitFlag = new JsonDictionary<string, bool>();
        [SerializeField]
        string _VisitJson = string.Empty;

        public JsonDictionary<string, bool> TelephoneFlag = new JsonDictionary<string, bool>();
        [SerializeField]
        string _TelephoneJson = string.Empty;

        public void OnBeforeSerialize()
        {
            _TelephoneJson = JsonUtility.ToJson(TelephoneFlag);
            _VisitJson = JsonUtility.ToJson(VisitFlag);
        }

        public void OnAfterDeserialize()
        {
            // A null parse result leaves the dictionary created by the field initializer in place.
            var json = JsonUtility.FromJson<JsonDictionary<string, bool>>(_TelephoneJson);
            if (json != null)
            {
                TelephoneFlag = json;
            }

            var visit = JsonUtility.FromJson<JsonDictionary<string, bool>>(_VisitJson);
            if (visit != null)
            {
                VisitFlag = visit;
            }
        }
    }
}
