/*
 * Plays a gallery phone call as a script of events loaded by id: Open loads the event list, and a
 * state machine then walks it one event at a time. Each pass goes through Alloc, which finds the
 * event whose ID equals _nextEventID and switches to the state for that event's command. That
 * state does its work (text, ringing, sound, wait or a jump), sets _nextEventID and returns to
 * Alloc. The machine advances from Update only while no fade is running and the settings panel is
 * closed. The sequence finishes by setting CallEndFlag, which the end-call dialog can also set,
 * and Close restores the status bar and stops any voice.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Purchase;
using AB;

/// <summary>
/// ギャラリーの電話演出プレハブにアタッチするスクリプト
/// </summary>
public class UIGalleryTelephone : UIMonoBehaviour
{
    /// <summary>
    /// One state per event command, plus Alloc, which only resolves the next event; None has no
    /// actions, so entering it halts the sequence.
    /// </summary>
    private enum State
    {
        None,
        Alloc,
        Talk,
        BranchPoint,
        BranchTarget,
        Junction,
        IncomingUI,
        CallingUI,
        BGM,
        SE,
        Wait,
        End,
    }
    [Serializable]
    private class StateMachine : StateMachine<State> { }
    /// <summary>
    /// Event currently being played; NextEventID looks up its position in the loaded list to step
    /// forward.
    /// </summary>
    private TelephoneEventMan.TelephoneEventData _event;
    /// <summary>
    /// ID that Alloc resolves on its next entry; Awake and Open reset it so each call starts from
    /// "0000".
    /// </summary>
    private string _nextEventID = "0000";
    private StateMachine _stateMachine = new StateMachine();
    /// <summary>
    /// Set by the end callback passed to RequestSE; shared by the IncomingUI, CallingUI and SE
    /// states, each of which clears it before requesting its sound.
    /// </summary>
    private bool _isEndSe = false;
    /// <summary>
    /// Set and cleared only by the settings panel; while it is true, Update does not advance the
    /// state machine.
    /// </summary>
    private bool _isPause = false;
    private UIGalleryTelephoneCallingIcon _callingIcon = null;
    private UIGalleryTelephoneTextArea _textArea = null;
    /// <summary>
    /// Loaded once in Awake; OpenSetting instantiates it on first use and reuses that instance
    /// afterwards.
    /// </summary>
    private GameObject _settingPrefab = null;
    private GameObject _settingInstance = null;


    /// <summary>
    /// Raised when the End state runs or when the first callback of the end-call dialog fires; Open
    /// resets it.
    /// </summary>
    public bool CallEndFlag { get; private set; }


    /// <summary>
    /// Finds child components by path and wires the end-call and sound-setting buttons, removing
    /// earlier listeners so each click fires once. It then registers every state before selecting
    /// None, so nothing plays until Open is called.
    /// </summary>
    void Awake()
    {
        this._callingIcon = this.GetDeepChildComponent<UIGalleryTelephoneCallingIcon>("Calling");
        this._textArea = this.GetDeepChildComponent<UIGalleryTelephoneTextArea>("TextWindow_0");

        Button button = this.GetDeepChildComponent<Button>("CallEnd_Button/DialogButton00");
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(this.CreateEndDialog);

        Button setting = this.GetDeepChildComponent<Button>("SoundSetting");
        setting.onClick.RemoveAllListeners();
        setting.onClick.AddListener(this.OpenSetting);

        this._settingPrefab = AssetBundleManager.LoadAsset("Prefabs/UI/SettingsUI_Multi") as GameObject;

        this._nextEventID = "0000";

        this.SetupStateNone();
        this.SetupStateAlloc();
        this.SetupStateTalk();
        this.SetupStateBranchPoint();
        this.SetupStateBranchTarget();
        this.SetupStateJunction();
        this.SetupStateIncomingUI();
        this.SetupStateCallingUI();
        this.SetupStateBGM();
        this.SetupStateSE();
        this.SetupStateWait();
        this.SetupStateEnd();
        this._stateMachine.SetStateMachineName(this, string.Empty, true);
        this._stateMachine.SetState(State.None);
    }
    void Update()
    {
        // A running fade or an open settings panel keeps the current state from updating until
        // both clear.
        if (FadeManager.IsFade == false && this._isPause == false)
        {
            this._stateMachine.UpdateState();
        }
    }


    /// <summary>
    /// Starts the call with the given id. The event list is loaded before the state is set to
    /// Alloc, because Alloc's entry searches that list for "0000". The text window stays hidden
    /// until the first Talk event shows it, and the id's new mark is cleared.
    /// </summary>
    public void Open(string id)
    {
        this.gameObject.SetActive(true);
        Singleton<TelephoneEventMan>.Ins.LoadTelephoneEvent(id);
        this._nextEventID = "0000";

        UISabotStatusBar.Close();
        this._textArea.gameObject.SetActive(false);

        this.CallEndFlag = false;
        Singleton<TelephoneTableMan>.Ins.ClearNew(id);

        this._stateMachine.SetState(State.Alloc);
    }
    /// <summary>
    /// Counterpart of Open: reopens the status bar that Open closed and stops any voice still
    /// playing before hiding the object.
    /// </summary>
    public void Close()
    {
        UISabotStatusBar.Open();
        if (Singleton<SoundMan>.Ins.IsPlayVoice) SoundMan.StopVoice();
        this.gameObject.SetActive(false);
    }


    /// <summary>
    /// None does nothing in any phase; it is the resting state before Open and after End.
    /// </summary>
    private void SetupStateNone()
    {
        Action onEnter  = () =>
        {
            return;
        };
        Action onUpdate = () =>
        {
            return;
        };
        Action onExit   = () =>
        {
            return;
        };
        this._stateMachine.Add(State.None, onEnter, onUpdate, onExit);
    }
    private void SetupStateAlloc()
    {
        Action onEnter  = () =>
        {
            // Looks the event up by ID rather than by position, so jump targets from BranchTarget
            // and Junction can point anywhere in the list; the command of the found event picks
            // the next state.
            this._event = Singleton<TelephoneEventMan>.Ins.EventDataList.Find(n => { return n.ID == this._nextEventID; });
            this._stateMachine.SetState(this.EventCommad_from_State(this._event.Command));
        };
        Action onUpdate = () =>
        {
            return;
        };
        Action onExit   = () =>
        {
            return;
        };
        this._stateMachine.Add(State.Alloc, onEnter, onUpdate, onExit);
    }
    private void SetupStateTalk()
    {
        Action onEnter  = () =>
        {
            // Open hides the window and the first Talk shows it; later Talk events reuse it as it
            // is.
            if (this._textArea.gameObject.activeSelf == false)
            {
                this._textArea.gameObject.SetActive(true);
            }
            this._textArea.Setup(this._event.SpeakerName, this._event.Text);
            // An empty voice ID means a silent line, so no voice is requested.
            if (this._event.SoundVoiceID.Length != 0)
            {
                SoundMan.RequestVoice(this._event.SoundVoiceID);
            }
        };
        Action onUpdate = () =>
        {
            // IsTapWindow becomes true only after the whole text is shown and the window is tapped
            // or auto-play fires; Setup on the next Talk clears it again.
            if (this._textArea.IsTapWindow)
            {
                this._nextEventID = this.NextEventID(1);
                this._stateMachine.SetState(State.Alloc);
            }
        };
        Action onExit   = () =>
        {
            return;
        };
        this._stateMachine.Add(State.Talk, onEnter, onUpdate, onExit);
    }
    private void SetupStateBranchPoint()
    {
        Action onEnter  = () =>
        {
            return;
        };
        Action onUpdate = () =>
        {
            // The decision reads the entry right after this branch point, not the branch point
            // itself; that entry's accumulate fields say which ranking to use.
            TelephoneEventMan.TelephoneEventData data =
            Singleton<TelephoneEventMan>.Ins.EventDataList.Find(e => { return e.ID == NextEventID(1); });

            if (data.Accumulate3Kan != MainSystem.Persona3Kan.None)
            {
                MainSystem.Persona3Kan kan = Singleton<MainSystem>.Ins.IsTop3Kan();
                // The ranking's enum value sets the offset from the current event: if it casts to
                // 2, the ID three entries after the branch point is chosen.
                _nextEventID = NextEventID(1 + (int)kan);
            }
            else if (data.Accumulate2Kou != MainSystem.Persona2Kou.None)
            {
                MainSystem.Persona2Kou kan = Singleton<MainSystem>.Ins.IsTop2Kou();
                _nextEventID = NextEventID(1 + (int)kan);
            }

            this._stateMachine.SetState(State.Alloc);
        };
        Action onExit   = () =>
        {
            return;
        };
        this._stateMachine.Add(State.BranchPoint, onEnter, onUpdate, onExit);
    }
    private void SetupStateBranchTarget()
    {
        Action onEnter  = () =>
        {
            return;
        };
        Action onUpdate = () =>
        {
            // Jumps to an ID stored on the event instead of stepping to the next entry;
            // BranchTarget and Junction differ only in which field they read.
            this._nextEventID = this._event.BranchTargetID;
            this._stateMachine.SetState(State.Alloc);
        };
        Action onExit   = () =>
        {
            return;
        };
        this._stateMachine.Add(State.BranchTarget, onEnter, onUpdate, onExit);
    }
    private void SetupStateJunction()
    {
        Action onEnter  = () =>
        {
            return;
        };
        Action onUpdate = () =>
        {
            this._nextEventID = this._event.JunctionID;
            this._stateMachine.SetState(State.Alloc);
        };
        Action onExit   = () =>
        {
            return;
        };
        this._stateMachine.Add(State.Junction, onEnter, onUpdate, onExit);
    }
    private void SetupStateIncomingUI()
    {
        Action onEnter  = () =>
        {
            // Switches the icon to its incoming look, then plays the event's SE; the callback
            // marks when that sound ends.
            this._callingIcon.Incoming();
            this._isEndSe = false;
            SoundMan.RequestSE(this._event.SoundSEID, () => { this._isEndSe = true; });
        };
        Action onUpdate = () =>
        {
            // Once the SE has finished, the icon switches to talking, the stop SE is requested and
            // playback moves on to the next entry.
            if (this._isEndSe)
            {
                this._callingIcon.Talking();
                this._nextEventID = this.NextEventID(1);
                //着信音停止
                SoundMan.RequestSE(SoundDefine.SEList.SE_CALLPHONE_STOP);
                this._stateMachine.SetState(State.Alloc);
            }
        };
        Action onExit   = () =>
        {
            return;
        };
        this._stateMachine.Add(State.IncomingUI, onEnter, onUpdate, onExit);
    }
    private void SetupStateCallingUI()
    {
        Action onEnter  = () =>
        {
            // Same flow as IncomingUI, but it uses the icon's Calling look.
            this._callingIcon.Calling();
            this._isEndSe = false;
            SoundMan.RequestSE(this._event.SoundSEID, () => { this._isEndSe = true; });
        };
        Action onUpdate = () =>
        {
            if (this._isEndSe)
            {
                this._callingIcon.Talking();
                this._nextEventID = this.NextEventID(1);
                SoundMan.RequestSE(SoundDefine.SEList.SE_CALLPHONE_STOP);
                this._stateMachine.SetState(State.Alloc);
            }
        };
        Action onExit   = () =>
        {
            return;
        };
        this._stateMachine.Add(State.CallingUI, onEnter, onUpdate, onExit);
    }
    private void SetupStateBGM()
    {
        Action onEnter  = () =>
        {
            return;
        };
        Action onUpdate = () =>
        {
            // BGM does not wait for anything.
            SoundMan.RequestBGM(this._event.SoundBGMID);
            this._nextEventID = this.NextEventID(1);
            this._stateMachine.SetState(State.Alloc);
        };
        Action onExit   = () =>
        {
            return;
        };
        this._stateMachine.Add(State.BGM, onEnter, onUpdate, onExit);
    }
    private void SetupStateSE()
    {
        Action onEnter  = () =>
        {
            this._isEndSe = false;
            // Plain sound event: the sequence waits for the SE's end callback but changes no UI.
            SoundMan.RequestSE(this._event.SoundSEID, () => { this._isEndSe = true; });
        };
        Action onUpdate = () =>
        {
            if (this._isEndSe)
            {
                this._nextEventID = this.NextEventID(1);
                this._stateMachine.SetState(State.Alloc);
            }
        };
        Action onExit   = () =>
        {
            return;
        };
        this._stateMachine.Add(State.SE, onEnter, onUpdate, onExit);
    }
    private void SetupStateWait()
    {
        // One timer, created once when the states are registered, is shared by the closures below
        // and restarted on each Wait entry with the event's GeneralTime.
        GameTimer timer = new GameTimer(0f);
        Action onEnter  = () =>
        {
            timer.ResetTime(this._event.GeneralTime);
        };
        Action onUpdate = () =>
        {
            // 待機時間が過ぎたら次のイベントへ
            if (!timer.Update())
            {
                return;
            }
            this._nextEventID = this.NextEventID(1);
            this._stateMachine.SetState(State.Alloc);
        };
        Action onExit   = () =>
        {
            return;
        };
        this._stateMachine.Add(State.Wait, onEnter, onUpdate, onExit);
    }
    private void SetupStateEnd()
    {
        Action onEnter  = () =>
        {
            return;
        };
        Action onUpdate = () =>
        {
            // End sets the flag in its update and then parks the machine in None; CallEndFlag
            // stays true until the next Open.
            this.CallEndFlag = true;
            this._stateMachine.SetState(State.None);
        };
        Action onExit   = () =>
        {
            return;
        };
        this._stateMachine.Add(State.End, onEnter, onUpdate, onExit);
    }


    /// <summary>
    /// Maps an event command to the state that plays it; None and any unlisted command both give
    /// State.None, which stops the sequence.
    /// </summary>
    private State EventCommad_from_State(TelephoneEventMan.EventCommand command)
    {
        switch (command)
        {
            case TelephoneEventMan.EventCommand.Talk:        { return State.Talk; }
            case TelephoneEventMan.EventCommand.BranchPoint: { return State.BranchPoint; }
            case TelephoneEventMan.EventCommand.BranchTarget:{ return State.BranchTarget; }
            case TelephoneEventMan.EventCommand.Junction:    { return State.Junction; }
            case TelephoneEventMan.EventCommand.IncomingUI:  { return State.IncomingUI; }
            case TelephoneEventMan.EventCommand.CallingUI:   { return State.CallingUI; }
            case TelephoneEventMan.EventCommand.BGM:         { return State.BGM; }
            case TelephoneEventMan.EventCommand.SE:          { return State.SE; }
            case TelephoneEventMan.EventCommand.Wait:        { return State.Wait; }
            case TelephoneEventMan.EventCommand.None:        { return State.None; }
            case TelephoneEventMan.EventCommand.End:         { return State.End; }
            default: { return State.None; } // いずれにも当てはまらない場合は無視する
        }
    }


    /// <summary>
    /// Ignored while a fade is active. Otherwise it pauses, plays the menu beep and opens dialog
    /// dia_2000. Both given callbacks resume, and only the first also ends the call by setting
    /// CallEndFlag.
    /// </summary>
    void CreateEndDialog()
    {
        if (Singleton<FadeManager>.Ins.IsFadeActive) return;

        PauseManager.Pause();
        SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
        DialogSystem.ButtonEvents buttonEvents =
        new DialogSystem.ButtonEvents
        (
        delegate()
        {
            PauseManager.Resume();
            this.CallEndFlag = true;
        },
        delegate() { PauseManager.Resume(); },
        null, null
        );
        Singleton<DialogSystem>.Ins.CreateDialog("dia_2000", buttonEvents);
    }

    /// <summary>
    /// Ignored while a fade is active. Otherwise it shows the settings panel and pauses both the
    /// game and this sequence. The corner button gets a one-time action that hides the panel,
    /// removes itself, resumes and clears _isPause.
    /// </summary>
    void OpenSetting()
    {
        if (Singleton<FadeManager>.Ins.IsFadeActive) return;

        SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
        if(this._settingInstance == null)
        {
            this._settingInstance = Instantiate(this._settingPrefab);
        }
        this._settingInstance.SetActive(true);

        PauseManager.Pause();
        this._isPause = true;

        Singleton<CornerButton>.Ins.SetAction
        (
            delegate()
            {
                this._settingInstance.SetActive(false);

                Singleton<CornerButton>.Ins.ClearAction();
                PauseManager.Resume();
                this._isPause = false;
            }
        );
    }


    /// <summary>
    /// Returns the ID of the entry num places after the current event in the loaded list, so
    /// stepping follows list order, not ID arithmetic; with the current event at index 4 and num 1,
    /// it returns the ID at index 5.
    /// </summary>
    private string NextEventID(int num = 1)
    {
        int index = Singleton<TelephoneEventMan>.Ins.EventDataList.IndexOf(this._event);
        return(Singleton<TelephoneEventMan>.Ins.EventDataList[index+num].ID);
    }
}
