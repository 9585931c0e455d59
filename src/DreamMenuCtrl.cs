using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the dream-mode menu with a four-state machine (None, Stage, Accessory, Shop). Open enters
/// Stage; choosing a stage moves to Accessory; choosing an accessory's shop entry moves to Shop;
/// every shop callback returns to Accessory. Update polls the machine each frame, so queued dialogs
/// advance only while this component is updating.
/// </summary>
public class DreamMenuCtrl : UIMonoBehaviour
{
    /// <summary>
    /// Set to true only by the accessory panel's start callback and reset to false by Open; nothing
    /// in this class closes the menu when it becomes true.
    /// </summary>
    public bool IsMenuEnd { get; private set; }
    /// <summary>
    /// Set by the tutorial button or by the button of the first-startup dialog, and reset by Open.
    /// While it is true, the stage buttons ignore presses.
    /// </summary>
    public bool IsTutorialStart { get; private set; }

    private UIDreamMenuStage _menuStage;
    private UIDreamMenuAcce _menuAccessory;
    /// <summary>
    /// Snapshot of the chosen stage's flag, taken when a stage button is pressed. CheckDialog
    /// compares it with the current flag to spot a stage that has become Cleared since then.
    /// Starting at Cleared means no clear dialogs are queued before any stage has been chosen.
    /// </summary>
    private DreamMan.StageState _tmpStageState = DreamMan.StageState.Cleared;
    /// <summary>
    /// Hands the accessory ID from the accessory panel's shop callback to the Shop state's onEnter,
    /// which reads it after the state change.
    /// </summary>
    private string _acceID = string.Empty;
    private StateMachine  _stateMachine = new StateMachine();
    private DialogList _dialogList = new DialogList();

    private void Awake()
    {
        // Requires a parent object; both panels are looked up by path beneath that parent.
        GameObject parent = this.transform.parent.gameObject;
        _menuStage = parent.GetDeepChildComponent<UIDreamMenuStage>("DreamModeUI 2/SelectStagePanel");
        _menuAccessory = parent.GetDeepChildComponent<UIDreamMenuAcce>("DreamModeUI 2/SelectItemPanel");

        // Every state is registered here, before Open or Close can call SetState on it.
        SetupStateNone();
        SetupStateStage();
        SetupStateAccessory();
        SetupStateShop();

        _stateMachine.SetStateMachineName(this);
        // Both panels start hidden, so nothing shows until Open enters the Stage state.
        _menuStage.Close();
        _menuAccessory.Close();
    }

    private void Update()
    {
        // Runs the current state's update callback; the Stage state uses this to feed its dialog
        // queue.
        _stateMachine.UpdateState();
    }

    public void Open()
    {
        _stateMachine.SetState(State.Stage);

        // BGMを流す
        SoundMan.SoundData_BGM data = Singleton<SoundMan>.Ins.GetBGMCommand((int)Singleton<MainSystem>.Ins.GetMyRoomBGM(false));
        // Requests the room BGM only when that track is not already playing, so reopening the menu
        // does not restart it.
        if (!Singleton<SoundMan>.Ins.PlayingBGMs.Contains(data.name))
        {
            SoundMan.RequestBGM(data.id);
        }

        IsMenuEnd = false;
        IsTutorialStart = false;
    }

    public void Close()
    {
        _stateMachine.SetState(State.None);
    }

    private void SetupStateNone()
    {
        Action onUpdate = () =>
        {
        };
        Action onEnter = () =>
        {
        };
        Action onExit = () =>
        {
        };


        _stateMachine.Add(State.None, onUpdate, onEnter, onExit);
    }

    private void SetupStateStage()
    {
        // Runs each time Stage is entered, including when returning from Accessory through the
        // corner button. The dialog queue is rebuilt on every entry.
        Action onEnter = () =>
        {
            _menuStage.Open();
            _menuStage.SetStageBtnAction(
                action: () =>
                {
                    if (IsTutorialStart)
                        return;

                    // Presses during a fade are dropped, so a stage cannot be chosen twice while
                    // the screen is changing.
                    if (!FadeManager.IsFade)
                    {
                        SoundMan.RequestSE(211);
                        _tmpStageState = Singleton<DreamMan>.Ins.StageFlags[Singleton<DreamMan>.Ins.NowStageData.ID];
                        _stateMachine.SetState(State.Accessory);
                    }
                });

            _menuStage.SetTutorialButton(
                action: () =>
                {
                    if (FadeManager.IsFade)
                        return;

                    // The tutorial cannot be started from the accessory screen, even though the
                    // stage panel's button stays wired.
                    if (_stateMachine.CurrentState == State.Accessory)
                        return;

                    SoundMan.RequestSE(SoundDefine.SEList.UI_MINIGAME_BEEP);
                    IsTutorialStart = true;
                });

            // The queue is cleared before CheckDialog fills it again, so dialogs from an earlier
            // visit are not shown twice. CheckFirst does not use the queue; it creates its dialog
            // directly.
            _dialogList.Init();
            CheckDialog();
            CheckFirst();

            // Cornerボタンセット
            Singleton<CornerButton>.Ins.SetButtonSE(
                SoundDefine.SEList.UI_MENUBEEP,
                SoundDefine.SEList.UI_MENUBEEP,
                SoundDefine.SEList.UI_MENUBEEP,
                SoundDefine.SEList.UI_MINIGAME_BEEP);
            Singleton<CornerButton>.Ins.SetButtonSE(
                SoundDefine.SEList.UI_MINIGAME_BEEP,
                SoundDefine.SEList.UI_MENUBEEP,
                SoundDefine.SEList.UI_MENUBEEP,
                SoundDefine.SEList.UI_MENUBEEP);

            // Shared exit used by the first and fourth corner slots. It resets all four button
            // sounds to the menu beep before changing scene, so the main menu does not inherit
            // this screen's sounds.
            Action action00 = () =>
            {
                Singleton<CornerButton>.Ins.SetButtonSE(
                                SoundDefine.SEList.UI_MENUBEEP,
                                SoundDefine.SEList.UI_MENUBEEP,
                                SoundDefine.SEList.UI_MENUBEEP,
                                SoundDefine.SEList.UI_MENUBEEP);

                SceneMan.Change(SceneMan.Scene.MainMenu, false, SysDef.InGameStartState.NONE);
            };

            Singleton<CornerButton>.Ins.SetAction(
                action00, null, null, action00);
        };

        Action onUpdate = () =>
        {
            // The queue does not advance while a fade runs, so a dialog never opens during a
            // transition.
            if (FadeManager.IsFade)
                return;

            _dialogList.Update();
        };

        Action onExit = () =>
        {
            _menuStage.Close();
        };

        _stateMachine.Add(State.Stage, onEnter, onUpdate, onExit);
    }

    private void SetupStateAccessory()
    {
        // Accessory's enter and exit take the neighbouring state. Going to Shop leaves this panel
        // open underneath the shop. Each return from Shop runs this enter again, which reopens the
        // panel and rewires its callbacks and the corner buttons.
        Action<State> onEnter = (pre) =>
        {
            _menuAccessory.Open();
            _menuAccessory.SetAcceAction(
                start: () =>
                {
                    if (FadeManager.IsFade)
                        return;

                    SoundMan.RequestSE(211);

                    // ドリームメニューのBGMに戻す
                    SoundMan.RequestBGM((int)Singleton<MainSystem>.Ins.GetMyRoomBGM(true));

                    // Switches the music back to the dream menu BGM and only raises the flag;
                    // leaving the menu is left to whatever reads IsMenuEnd.
                    IsMenuEnd = true;
                },
                shop: (string acceID) =>
                {
                    _acceID = acceID;
                    _stateMachine.SetState(State.Shop);
                });

            CheckAcceFirst();

            Singleton<CornerButton>.Ins.SetButtonSE(
                SoundDefine.SEList.UI_MINIGAME_BEEP,
                SoundDefine.SEList.UI_MENUBEEP,
                SoundDefine.SEList.UI_MENUBEEP,
                SoundDefine.SEList.UI_MINIGAME_BEEP);

            Action action00 = () =>
            {
                Singleton<CornerButton>.Ins.SetButtonSE(
                        SoundDefine.SEList.UI_MENUBEEP,
                        SoundDefine.SEList.UI_MENUBEEP,
                        SoundDefine.SEList.UI_MENUBEEP,
                        SoundDefine.SEList.UI_MENUBEEP);

                SceneMan.Change(SceneMan.Scene.MainMenu, false, SysDef.InGameStartState.NONE);
            };
            Singleton<CornerButton>.Ins.SetAction(
                () =>
                {
                    // The first corner slot goes back to the stage list instead of leaving, and
                    // re-entering Stage reruns the clear and first-visit checks.
                    _stateMachine.SetState(State.Stage);
                },
                null, null, action00);
        };

        Action onUpdate = () =>
        {
        };

        // Skipping Close when the next state is Shop keeps the accessory list visible behind the
        // shop.
        Action<State> onExit = (next) =>
        {
            if (next == State.Shop)
                return;

            _menuAccessory.Close();
        };

        _stateMachine.Add(State.Accessory, onEnter, onUpdate, onExit);
    }

    private void SetupStateShop()
    {
        Action onEnter = () =>
        {
            // Looks up the shop entry for the accessory chosen in the Accessory state.
            ShopItemMan.Data shopData = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(_acceID);

            // Buying, switching tab and closing all return to Accessory, and Shop's onExit then
            // closes the shop and the status bar.
            Action buyAction = () =>
            {
                _stateMachine.SetState(State.Accessory);
            };
            Action tabAction = () =>
            {
                _stateMachine.SetState(State.Accessory);
            };
            Action closeAction = () =>
            {
                _stateMachine.SetState(State.Accessory);
            };
            UIShopInfo.OpenShop(shopData, buyAction, tabAction, closeAction);

            UISabotStatusBar.OpenOnlyHeader("アクセサリー");
        };

        Action onUpdate = () =>
        {
        };

        Action onExit = () =>
        {
            UIShopInfo.Close();
            UISabotStatusBar.Close();
        };

        _stateMachine.Add(State.Shop, onEnter, onUpdate, onExit);
    }

    private void CheckDialog()
    {
        // Queues dialogs only when the current stage has moved from any other state to Cleared
        // since its snapshot. Example: a stage is picked while its flag is New, so the snapshot is
        // New. When its flag later reads Cleared, the dialogs are queued and the snapshot is set
        // to Cleared, so the same clear is reported once.
        string stageID = Singleton<DreamMan>.Ins.NowStageData.ID;
        if (stageID == null)
            return;

        if (Singleton<DreamMan>.Ins.StageFlags.ContainsKey(stageID))
        {
            if (_tmpStageState != DreamMan.StageState.Cleared &&
                Singleton<DreamMan>.Ins.StageFlags[stageID] == DreamMan.StageState.Cleared)
            {
                _tmpStageState = DreamMan.StageState.Cleared;

                // A non-empty ClearStageID queues one dia_1700 dialog.
                if (Singleton<DreamMan>.Ins.NowStageData.ClearStageID != string.Empty)
                    _dialogList.AddDialog("dia_1700", null, string.Empty, string.Empty, string.Empty);

                // A stage with a first clear item also queues its item dialogs through CheckPants.
                if (Singleton<DreamMan>.Ins.NowStageData.ClearItemID[0] != string.Empty)
                    CheckPants();

                // A second dia_1700 is queued when the last stage in the table is still New, so
                // one clear can queue it twice.
                string lastStageID = Singleton<DreamMan>.Ins.TableDataList[Singleton<DreamMan>.Ins.TableDataList.Count - 1].ID;
                if (Singleton<DreamMan>.Ins.StageFlags[lastStageID] == DreamMan.StageState.New)
                    _dialogList.AddDialog("dia_1700", null, string.Empty, string.Empty, string.Empty);
            }
        }
        else
            Debug.LogError("IDがありません");
    }

    // ドリームを開始時、最初のみ出る会話
    private void CheckFirst()
    {
        // Shown only until EndFirstStartup is called, and that call is made right after the dialog
        // is created, not when it is pressed. Pressing its button sets IsTutorialStart.
        if (Singleton<DreamMan>.Ins.IsEndFirstStartup == false)
        {
            var buttonEvent = new DialogSystem.ButtonEvents(
                () =>
                {
                    IsTutorialStart = true;
                },
                null, null, null);
            Singleton<DialogSystem>.Ins.CreateDialog("dia_1703", buttonEvent, string.Empty, new string[0]);

            Singleton<DreamMan>.Ins.EndFirstStartup();
        }
    }

    // ドリームアクセサリー画面を開いた際、最初のみ出る会話
    private void CheckAcceFirst()
    {
        if (Singleton<DreamMan>.Ins.IsEndFirstAcce == false)
        {
            SoundMan.RequestSE(SoundDefine.SEList.UI_CLEARJINGLE);

            // Introduces the first accessory in the list, using its image and the name and info of
            // its matching shop entry.
            var acceData = Singleton<DreamMan>.Ins.AcceDataList[0];
            var shopData = Singleton<ShopItemMan>.Ins.AllDataList.Find((i) => i.EtcID == acceData.ID);
            var buttonEvent = new DialogSystem.ButtonEvents(
                () =>
                {
                },
                null, null, null);
            Singleton<DialogSystem>.Ins.CreateDialog(
                "dia_1706", buttonEvent, acceData.ImageID,
                shopData.ContentName, shopData.ContentInfo);

            Singleton<DreamMan>.Ins.EndFirstAcce();
        }
    }

    private void CheckPants()
    {
        string itemID00 = string.Empty;
        string itemID01 = string.Empty;
        // Reads the row seven entries from the end of the adventure table. Example: with 10 rows,
        // it reads index 3.
        int listNum = Singleton<AdventureMan>.Ins.TableDataList.Count - 7;
        foreach (AdventureMan.AdventureTableData item in Singleton<AdventureMan>.Ins.TableDataList[listNum])
        {
            // Each item whose player flag matches one of the stage's clear item IDs gives that
            // item's ID. When nothing matches, the ID stays empty.
            if (item.GetTermPlayerFlag == Singleton<DreamMan>.Ins.NowStageData.ClearItemID[0])
                itemID00 = item.GetItemID;

            if (Singleton<DreamMan>.Ins.NowStageData.ClearItemID[1] != string.Empty)
                if (item.GetTermPlayerFlag == Singleton<DreamMan>.Ins.NowStageData.ClearItemID[1])
                    itemID01 = item.GetItemID;
        }

        // クリアしたパンツの数を確認する
        DreamMan.StageTableData[] tmpList = Singleton<DreamMan>.Ins.TableDataList.Where(item => item.ClearItemID[0] != string.Empty).ToArray();
        // Counts the stages with a first clear item that are now Cleared. When that count equals
        // the number of such stages, every item-bearing stage is done.
        int clearedNum = 0;
        for (int i = 0; i < tmpList.Length; ++i)
            if (Singleton<DreamMan>.Ins.StageFlags[tmpList[i].ID] == DreamMan.StageState.Cleared)
                ++clearedNum;

        // 全クリ以外はパターンが違うため、分ける
        if (clearedNum == tmpList.Length)
        {
            // With all item stages cleared, two dialogs are queued: the second item first, then
            // the first item. The built key fills the image slot, the stage name fills the first
            // text, and the item's name fills the second text.
            string str_01 = "item_ID_" + itemID01.SubStringLast(4);
            string str_02 = Singleton<ItemMan>.Ins.GetItemData(itemID01).Name;
            _dialogList.AddDialog("dia_1701", null, str_01, StageID_to_StageName(Singleton<DreamMan>.Ins.NowStageData.ID), str_02);

            str_01 = "item_ID_" + itemID00.SubStringLast(4);
            str_02 = Singleton<ItemMan>.Ins.GetItemData(itemID00).Name;
            _dialogList.AddDialog("dia_1701", null, str_01, StageID_to_StageName(Singleton<DreamMan>.Ins.NowStageData.ID), str_02);
        }
        else
        {
            // In every other case only the first item's dialog is queued.
            string str_01 = "item_ID_" + itemID00.SubStringLast(4);
            string str_02 = Singleton<ItemMan>.Ins.GetItemData(itemID00).Name;
            _dialogList.AddDialog("dia_1701", null, str_01, StageID_to_StageName(Singleton<DreamMan>.Ins.NowStageData.ID), str_02);
        }
    }

    /// <summary>
    /// Maps the six known stage IDs to full-width display names; any other ID gets a fixed fallback
    /// text.
    /// </summary>
    private string StageID_to_StageName(string id)
    {
        switch (id)
        {
            case "dream_st1_0103": return "Ｓｔａｇｅ　１";
            case "dream_st1_0203": return "Ｓｔａｇｅ　２";
            case "dream_st1_0303": return "Ｓｔａｇｅ　３";
            case "dream_st1_0403": return "Ｓｔａｇｅ　４";
            case "dream_st1_0503": return "Ｓｔａｇｅ　５";
            case "dream_st1_0603": return "Ｓｔａｇｅ　６";
            default: return "ステージが違います";
        }
    }

    /// <summary>
    /// Closes the generic state machine over the local State enum.
    /// </summary>
    [Serializable]
    class StateMachine : StateMachine<State> { }
    enum State
    {
        None,
        Stage,
        Accessory,
        Shop,
    }
}

/// <summary>
/// Queue of dialogs shown one after another. Update opens the next entry only when no DialogSystem
/// dialog is active, so each waits for the previous one to close.
/// </summary>
internal class DialogList
{
    struct DialogInfo
    {
        public string id;
        public Action action;
        public string image;
        public string text00;
        public string text01;
    }

    /// <summary>
    /// Index of the next entry to open. Example: with 2 entries, the first idle frame opens entry 0
    /// and sets the index to 1; after that dialog closes, entry 1 opens and the index becomes 2,
    /// which ends the list.
    /// </summary>
    int _dialogIdx = 0;
    List<DialogInfo> _dialogList = new List<DialogInfo>();

    public void Init()
    {
        _dialogIdx = 0;
        _dialogList.Clear();
    }

    public void Update()
    {
        if (_dialogList.Count == 0)
            return;

        DialogController latestDialog = Singleton<DialogSystem>.Ins.GetLatestDialogController();
        if (latestDialog == null ||
            !latestDialog.isActive)
        {
            // Once the list is exhausted, every idle frame still raises the index, so
            // isEndDialogList stays true until Init resets it.
            if (isEndDialogList())
            {
                ++_dialogIdx;
                return;
            }
            CreateDialog(_dialogIdx);
            ++_dialogIdx;
        }
    }

    public void AddDialog(string id, Action action, string image, string text00, string text01)
    {
        DialogInfo info = new DialogInfo();
        info.id = id;
        info.action = action;
        info.image = image;
        info.text00 = text00;
        info.text01 = text01;
        _dialogList.Add(info);
    }

    public bool isEndDialogList()
    {
        return _dialogList.Count <= _dialogIdx;
    }

    private void CreateDialog(int idx)
    {
        // The entry's two texts are passed to the dialog as its string arguments.
        string[] strings = new string[2];
        strings[0] = _dialogList[idx].text00;
        strings[1] = _dialogList[idx].text01;

        Action action = () =>
        {
            if (this.isEndDialogList())
                return;

            if (_dialogList[idx].action != null)
                _dialogList[idx].action();
        };

        DialogSystem.ButtonEvents buttonEvent = new DialogSystem.ButtonEvents(() => action(), null, null, null);
        Singleton<DialogSystem>.Ins.CreateDialog(_dialogList[idx].id, buttonEvent, _dialogList[idx].image, strings);
        // Every queued dialog opens with the clear jingle.
        SoundMan.RequestSE(SoundDefine.SEList.UI_CLEARJINGLE);
    }
}
