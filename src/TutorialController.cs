/*
 * Drives a tutorial overlay that lives across scenes and handles three kinds of tutorial row. A
 * Text row shows a sequence of lines with an animated character panel. An Operation row locks
 * every UI Selectable except the named targets until one is used. Any other row falls back to the
 * menu's generic character. TutorialStart reads the current row from TutorialMan and picks a
 * state, LateUpdate ticks the state machine and two delayed effects, and ButtonControll and
 * ClearOperateFase apply and undo the input lock. Every finishing path clears the static isActive
 * flag, tells TutorialMan, and then either chains straight into the next tutorial or parks the
 * machine in an idle state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using System.Collections.Generic;

using AB;

public class TutorialController : UIMonoBehaviour
{
    /// <summary>
    /// Resource path that the Ins getter loads through AssetBundleManager when no controller exists
    /// in the scene yet.
    /// </summary>
    private static string MyPrefabPath = "Prefabs/UI/TutorialUI";

    /// <summary>
    /// Last panel position that was triggered, compared by AnimSaboIfChangeSaboPos so that the
    /// Animator trigger fires only when consecutive lines change position.
    /// </summary>
    private TutorialMan.SaboPosition _CurrentSaboPos;

    /// <summary>
    /// Enabled and disabled together with _Canvas in SetActiveCanvasAndRaycaster, so that a hidden
    /// overlay also stops catching clicks.
    /// </summary>
    private CustomGraphicRaycaster  _Raycaster;

    private Canvas                  _Canvas;

    private Animator                _PanelAnim;

    private Text                    _TextArea;

    /// <summary>
    /// Set in TutorialStart; nearly every handler and state below reads it through TutorialData.
    /// </summary>
    private TutorialMan.TutorialTableData   _TutorialData;

    public TutorialMan.TutorialTableData TutorialData
    {
        get { return _TutorialData; }
    }

    /// <summary>
    /// Line currently shown, set by SetText; its IsEnd decides whether a background tap finishes
    /// the tutorial, and its SaboPosition drives the panel animation.
    /// </summary>
    private TutorialMan.TutorialTextData   _TextData;

    /// <summary>
    /// Static, so isDescription can be read without an instance; it is set true on entering talk
    /// and false on entering an operation step or ending the talk.
    /// </summary>
    private static bool _IsDescription = false;

    /// <summary>
    /// Lets the SaboTalk update schedule voice and animation exactly once per entry into the state.
    /// </summary>
    private bool _isInitSabo = false;

    /// <summary>
    /// Guards TutorialStart against re-entry, and every input handler returns early while it is
    /// false.
    /// </summary>
    public static bool isActive { get; private set; }

    public static bool isDescription { get { return isActive && _IsDescription; } }

    /// <summary>
    /// Names of the selectables that stay usable during an operation step, matched against each
    /// Selectable's GameObject name.
    /// </summary>
    List<string> _TargetButton = new List<string>();

    /// <summary>
    /// Interactable state each Selectable had before it was first touched, kept so ClearOperateFase
    /// can put it back.
    /// </summary>
    List<SavedSelectable> _SavePairs = new List<SavedSelectable>();

    /// <summary>
    /// Triggers, buttons and toggles changed for the current step, each recorded so
    /// ClearOperateFase can undo exactly what was changed.
    /// </summary>
    List<ButtonTutorialTrigger> _ActiveHighlightTriggers = new List<ButtonTutorialTrigger>();

    List<Button> _ActiveAddEventButtons = new List<Button>();

    List<Toggle> _ActiveAddEventToggles = new List<Toggle>();

    //========================================
    // ステートマシン
    //========================================

    // ステート一覧
    public enum State
    {
        Init,                       // 初期化
        None,                       // なにもしない
        SaboTalk,                   // 説明
        SelectOnlyTargetButton,     // 第2引数にあるボタン以外押せなくして、クリア条件を満たすまで見続ける
        EndCheck,                   // 特殊クリア判定
        DispGenericSabo,            // SABOTにセリフを表示する
        EndAnim,                    // 終了アニメーション
    }

    [Serializable]
    class StateMachine : StateMachine<State> { }
    StateMachine _StateMachine = new StateMachine();
    public State CurrentState { get { return _StateMachine.CurrentState; } }

    // 遅延再生用フラグ
    bool _IsPlaySaboVoice;
    /// <summary>
    /// Pending flags set by the *Delay methods; LateUpdate advances the matching timer only while a
    /// flag is set.
    /// </summary>
    bool _IsPlaySaboAnim;

    /// <summary>
    /// Each timer is advanced with Update(1F) once per LateUpdate and reset as soon as it reports
    /// true, so every new request waits the full delay again.
    /// </summary>
    GameTimer _PlaySaboVoiceTimer = new GameTimer( 0.5F, false );
    GameTimer _PlaySaboAnimTimer  = new GameTimer( 1F, false );

    void Awake()
    {
        // Components are cached before SetActiveCanvasAndRaycaster runs, because that method
        // dereferences both.
        _Raycaster = GetComponent<CustomGraphicRaycaster>();
        _Canvas    = GetComponent<Canvas>();

        SetupButton();

        SetActiveCanvasAndRaycaster( false );

        Debug.Log( "false".Olive() );

        // States must be registered before anything calls SetState; Awake also runs when Ins
        // instantiates the prefab, so this happens before the getter returns.
        SetupState();

        // Keeps one overlay across scene loads, which is why the static Ins can keep returning the
        // same instance.
        DontDestroyOnLoad( gameObject );
    }

    void LateUpdate()
    {
        // While a scene change is in progress, state updates and pending delays all pause and
        // resume afterwards.
        if( Singleton<SceneMan>.Ins.IsSceneChange ) return;

        _StateMachine.UpdateState();

        if( _IsPlaySaboVoice && _PlaySaboVoiceTimer.Update( 1F ) )
        {
            _PlaySaboVoiceTimer.ResetTime();
            _IsPlaySaboVoice = false;
            PlaySaboVoice();
        }

        if( _IsPlaySaboAnim && _PlaySaboAnimTimer.Update( 1F ) )
        {
            _PlaySaboAnimTimer.ResetTime();
            _IsPlaySaboAnim = false;
            SetSaboAnimation();
        }
    }

    //========================================
    // ステート
    //========================================

    void SetupState()
    {
        // Registers every State value with its enter, update and exit actions; Init and None are
        // deliberately empty idle states.
        _StateMachine.SetStateMachineName<TutorialController>( this );
        SetupStateInit();
        SetupStateNone();
        SetupStateSaboTalk();
        SetupStateSelectButton();
        SetupStateEndCheck();
        SetupStateDispGenericSabo();
        SetupStateEndAnim();
    }

    void SetupStateInit()
    {
        // Idle state that OnOperateOK parks in when an operation tutorial ends with nothing to
        // follow.
        var state       = State.Init;
        Action enter    = () => {};
        Action update   = () => {};
        Action exit     = () => {};

        _StateMachine.Add( state, enter, update, exit );
    }

    void SetupStateNone()
    {
        // Idle state that UnlockClear parks in when a conditional tutorial ends with nothing to
        // follow.
        var state       = State.None;
        Action enter    = () => {};
        Action update   = () => {};
        Action exit     = () => {};

        _StateMachine.Add( state, enter, update, exit );
    }

    void SetupStateSaboTalk()
    {
        var state       = State.SaboTalk;
        Action enter    = () =>
        {
            _IsDescription = true;

            // Hides the menu's own character while the tutorial panel talks, and shows the canvas
            // with the first line (index 0).
            DispGenericSabo( false );

            SetActiveCanvasAndRaycaster( true );

            SetTextFirst();

            _isInitSabo = false;
        };
        // Voice and animation are scheduled on the first update rather than in enter, so they
        // start only once the state is actually running.
        Action update   = () =>
        {
            if( _isInitSabo == false )
            {
                PlaySaboVoiceDelay();

                SetSaboAnimationDelay();

                _isInitSabo = true;
            }
        };
        Action exit     = () => { };

        _StateMachine.Add( state, enter, update, exit );
    }

    void SetupStateSelectButton()
    {
        var state       = State.SelectOnlyTargetButton;
        Action enter    = () =>
        {
            // Entered only from TutorialStart, which has already run ClearOperateFase, so clearing
            // these lists drops references without leaving any Selectable disabled.
            _IsDescription = false;

            if( Singleton<SABOT_OS>.Ins != null )
            {
                Singleton<SABOT_OS>.Ins.MenuSys.DispTutorialSabo();
            }

            _SavePairs.Clear();
            _ActiveHighlightTriggers.Clear();
            _ActiveAddEventButtons.Clear();
            _ActiveAddEventToggles.Clear();
            _TargetButton.Clear();

            // Blank entries in ButtonName are ignored. With no target left, the step finishes at
            // once and ButtonControll is not run in this enter call.
            _TargetButton = TutorialData.ButtonName.Where( name => name.HasValue() ).ToList();

            if( _TargetButton.isEmpty() )
            {
                OnOperateOK();
                return;
            }

            ButtonControll();
        };
        // Runs every frame so that selectables appearing after entry, such as newly opened menus,
        // are locked or hooked as well.
        Action update   = () =>
        {
            ButtonControll();
        };
        Action exit     = () => {};

        _StateMachine.Add( state, enter, update, exit );
    }

    void SetupStateEndCheck()
    {
        var state       = State.EndCheck;
        Action enter    = () => {};
        Action update   = () =>
        {
            // Keeps the lock applied to new selectables while the step waits for its extra
            // condition; once it holds, the lock is undone before UnlockClear.
            ButtonControll();

            if( UnlockCheck(TutorialData.ID) )
            {
                Debug.Log( "チュートリアル終了(操作、特殊)".Lime() );

                ClearOperateFase();

                UnlockClear();
            }
        };
        Action exit     = () => {};

        _StateMachine.Add( state, enter, update, exit );
    }

    void SetupStateDispGenericSabo()
    {
        var state       = State.DispGenericSabo;
        Action enter    = () =>
        {
            // Quietly does nothing when the OS singleton or its menu is missing.
            if( Singleton<SABOT_OS>.Ins == null ) return;
            if( Singleton<SABOT_OS>.Ins.MenuSys == null ) return;

            Singleton<SABOT_OS>.Ins.MenuSys.DispGenericSabo();
        };
        Action update   = () => {};
        Action exit     = () => {};

        _StateMachine.Add( state, enter, update, exit );
    }

    void SetupStateEndAnim()
	{
        var state       = State.EndAnim;
        Action enter    = () => {};
        Action update   = () =>
        {
            // Waits for any running fade to finish before hiding the overlay.
            if( FadeManager.IsFade == true )
            {
                return;
            }

            // Builds the opening tutorial ID for the current character; for example CharacterNoNow
            // 0 gives "tuto1_0000". SetTextTutorialEnd fires End for every other ID, so this state
            // covers the opening one after the fade.
            var no = Singleton<MainSystem>.Ins.CharacterNoNow + 1;

            if( TutorialData.ID == "tuto" + no + "_0000" )
            {
                _PanelAnim.SetTrigger("End");
            }

            SetActiveCanvasAndRaycaster( false );

        	_StateMachine.SetState( State.DispGenericSabo, stopCurrent:true, force:true );
        };
        Action exit     = () => {};

        _StateMachine.Add( state, enter, update, exit );
    }

    //========================================
    // コントローラー
    //========================================

    public void TutorialStart()
    {
        // A second call while a tutorial runs is ignored; each finishing path clears isActive
        // before chaining here.
        if( isActive == true ) return;

        isActive = true;

        // UI側にチュートリアル中だよ～ん
        UIMan.IsTutorial = true;

        // Restores anything left locked by a previous operation step before the next row is
        // loaded.
        ClearOperateFase();

        _TutorialData = Singleton<TutorialMan>.Ins.GetTableData( Singleton<TutorialMan>.Ins.ExecTutorialID );
        Debug.Log( ( "ExecTutorial => ID " + TutorialData.ID ).Lime() );

        // Text goes to the talk state, Operation to the input lock, and any other type straight to
        // showing the generic character.
        if( TutorialData.Type == TutorialMan.Type.Text )
        {
            _StateMachine.SetState( State.SaboTalk, stopCurrent:true, force:true );
        }
        else
        if( TutorialData.Type == TutorialMan.Type.Operation )
        {
            _StateMachine.SetState( State.SelectOnlyTargetButton, stopCurrent:true, force:true );
        }
        else
        {
            _StateMachine.SetState( State.DispGenericSabo, stopCurrent:true, force:true );
        }
    }

    private void SetActiveCanvasAndRaycaster( bool active )
    {
        _Raycaster.enabled = active;
        _Canvas.enabled    = active;
    }

    // ステート開始時
    private void SetTextTutorial()
    {
        // 会話ステート中は選択ボタンを動かさない
        _IsDescription = true;

        // 会話ステート中は、MenuSys.cs の DispGenericSabo() 不可
        DispGenericSabo( false );

        SetActiveCanvasAndRaycaster( true );

        Debug.Log("true".Olive());

        if( _TextArea == null ) return;

        SetTextFirst();

        PlaySaboVoiceDelay();
        SetSaboAnimationDelay();
    }

    // ステート終了時
    private void SetTextTutorialEnd()
    {
        _IsDescription = false;

        Debug.Log("チュートリアル終了(説明)".Lime());

        var no = Singleton<MainSystem>.Ins.CharacterNoNow + 1;

        // The opening ID is left out here because EndAnim fires End for it once the fade is over.
        if( TutorialData.ID != "tuto" + no + "_0000" )
        {
            _PanelAnim.SetTrigger("End");
        }

        Debug.Log("false".Olive());

        if( Singleton<SABOT_OS>.Ins != null )
        {
            Singleton<SABOT_OS>.Ins.MenuSys.SetTutorialSaboText();
        }

        // Cleared before CheckInprogStartProc and TutorialStart, since TutorialStart returns at
        // once while isActive is still true.
        isActive = false;

        Singleton<TutorialMan>.Ins.CheckTutoEndProc();

        UIMan.IsTutorial = false;

        // 次のチュートリアルを開始できるならば開始し、そうでなければイベント終了を無効にしたままにする
        if( Singleton<TutorialMan>.Ins.CheckInprogStartProc() == true )
        {
           // Hides the overlay for a moment; the chained TutorialStart may show it again through
           // its new state.
           SetActiveCanvasAndRaycaster( false );
           TutorialStart();
        }
        else
        {
           var tutoId = TutorialData.ID;

           TutorialEndCheck( tutoId );

           Debug.Log("引き続き発生なし".Red());

           // With no follow-up, EndAnim hides the overlay after any fade and then hands over to
           // the generic character.
           _StateMachine.SetState( State.EndAnim, stopCurrent:true, force:true );
        }
    }

    //========================================
    // ボタン扱い
    //========================================

    private void SetupButton()
    {
        // Child paths are fixed here; the bottom panel's Animator and the text component both come
        // from the TutorialUI child.
        var childTransform = transform.FindChild( "TutorialUI" );
        _TextArea = this.GetDeepChildComponent<Text>( "TutorialUI/T_Area/Text" );
        _TextArea.supportRichText = true;
        _PanelAnim = childTransform.GetComponent< Animator >();

        SetupBgAction();
        SetupSkipAction();
    }

    private void SetupBgAction()
    {
        // The background tap advances text tutorials only; it is ignored while the panel animator
        // is not in one of its two settled states, so taps during the slide-in do nothing.
        var bgAction = new Action( () =>
        {
            if( isActive == false ) return;
            if( TutorialData.Type == TutorialMan.Type.Operation ) return;

            if( IsDispSaboAnimation() == false ) return;

            // On the line marked IsEnd, the tap ends the tutorial instead of advancing, which
            // keeps SetTextNext inside TextDataList.
            if( _TextData.IsEnd == true )
            {
                SetTextTutorialEnd();
                return;
            }

            SoundMan.RequestSE( (int)SoundDefine.SEList.UI_MENUBEEP, null );

            SetTextNext();

            // Moves the panel only when the new line asks for a different position than the
            // current one.
            AnimSaboIfChangeSaboPos( _TextData.SaboPosition );

        });

        var button = this.AddDeepChildComponent<UIButton>( "TutorialUI/BG" );
        button.SetupAction( bgAction );
    }

    private void SetupSkipAction()
    {
        // Skip ends a text tutorial from any line, under the same guards as the background tap.
        var skipButtonAction = new Action( () =>
        {
            if( isActive == false ) return;
            if( TutorialData.Type == TutorialMan.Type.Operation ) return;

            // 送信文字アニメーション中は無視する
            if( IsDispSaboAnimation() == false ) return;

            SetTextTutorialEnd();
        });

        var button = this.AddDeepChildComponent<UIButton>( "TutorialUI/Button" );
        button.SetupAction( skipButtonAction );
    }

    private void ButtonControll()
    {
        // Drops entries whose Selectable has been destroyed; Unity's null check is true for
        // destroyed objects.
        _SavePairs.RemoveAll( p => p.obj == null );

        // 不要になったものを掃除
        _SavePairs.Where( p => StringExtensions.IsAny( p.obj.name, _TargetButton.ToArray() ) == false ).ToList().ForEach( p => p.obj.interactable = false );

        // 新しいものを追加
        var notExistItems = UnityEngine.UI.Selectable.allSelectables.Where( item => _SavePairs.Exists( p => p.obj == item ) == false );

        foreach( var selectable in notExistItems )
        {
            // The snapshot is taken before interactable is overwritten, so the original value
            // survives.
            _SavePairs.Add( new SavedSelectable( selectable ) );

            // targetButtonのみならば操作可能

            var targetFlag = selectable.name.IsAny( _TargetButton.ToArray() );

            selectable.interactable = targetFlag;

            var highlightTrigger = selectable.GetComponent<ButtonTutorialTrigger>();

            if( highlightTrigger != null )
            {
                highlightTrigger.SetTutorial( targetFlag );

                if( targetFlag == true )
                {
                    _ActiveHighlightTriggers.Add( highlightTrigger );
                }
            }

            if( targetFlag == true )
            {
                var button = selectable as Button;
                if( button != null )
                {
                    button.onClick.AddListener( OnOperateOK );
                    _ActiveAddEventButtons.Add( button );
                }

                var toggle = selectable as Toggle;
                if( toggle != null )
                {
                    toggle.onValueChanged.AddListener( OnToggleOperateOK );
                    _ActiveAddEventToggles.Add( toggle );
                }
            }
        }
    }

    // テキスト設定。最初の内容を取得
    private void SetTextFirst()
    {
        // Index into TutorialMan.TextDataList; it stays -1 until the first line is shown.
        _TextProgress = 0;
        SetText( _TextProgress );
    }

    // テキスト設定。次の内容を取得
    private void SetTextNext()
    {
        _TextProgress++;
        SetText( _TextProgress );
    }

    private Int32 _TextProgress = -1;
    private void SetText( Int32 progress )
    {
        if( _TextArea == null )
        {
            return;
        }

        // The line object is kept so that its IsEnd and SaboPosition can be read on the next tap.
        _TextData = Singleton<TutorialMan>.Ins.TextDataList[ progress ];

        _TextArea.text = TextReplace.ReplaceStr( _TextData.Text );
    }

    private void AnimSaboIfChangeSaboPos( TutorialMan.SaboPosition saboPos )
    {
        if( _CurrentSaboPos == saboPos ) return;

        _CurrentSaboPos = saboPos;

        SetSaboAnimation( saboPos );
    }

    /// <summary>
    /// Adapter with the bool signature onValueChanged needs; any toggle change counts as the
    /// operation, whatever its value.
    /// </summary>
    private void OnToggleOperateOK( bool on )
    {
        OnOperateOK();
    }

    /// <summary>
    /// 操作が正しく行われた時？
    /// </summary>
    private void OnOperateOK()
    {
        if( isActive == false ) return;
        // Only operation rows react; Text rows end through the tap and skip handlers instead.
        if( TutorialData.Type == TutorialMan.Type.Text ) return;

        Debug.Log("OnOperateOK".Cyan());

        // IsUnlockTermがFalseならば操作検知の時点で終了
        if( TutorialData.IsUnlockTerm == false )
        {
            Debug.Log("チュートリアル終了(操作、通常)".Lime());

            ClearOperateFase();

            isActive = false;

            Singleton<TutorialMan>.Ins.CheckTutoEndProc();

            DispGenericSabo( true );

            UIMan.IsTutorial = false;

            // 次のチュートリアルを開始できるならば開始し、そうでなければチュートリアル終了を無効にしたままにする
            if( Singleton<TutorialMan>.Ins.CheckInprogStartProc() == true )
            {
                TutorialStart();
            }
            else
            {
                TutorialEndCheck( TutorialData.ID );

                Debug.Log("引き続き発生なし".Red());
                _StateMachine.SetState( State.Init, stopCurrent:true, force:true );
            }
        }
        else
        {
            _StateMachine.SetState( State.EndCheck, stopCurrent:true, force:true );
        }
    }

    /// <summary>
    /// Extra finishing condition per tutorial ID; IDs without a case return true, so EndCheck
    /// finishes on its first update.
    /// </summary>
    private bool UnlockCheck( string id )
    {
        switch( id )
        {
            case "tuto1_0022":
                return Singleton<MonitoringSystem>.Ins.isGetTopicFlag;
            
            // 返信受付中
            case "tuto1_0062":
            case "tuto1_0073":
            case "tuto1_0076":
            case "tuto1_0078":
                return !Singleton<SABOT_OS>.Ins.MsgSys.CanSendReply;

            // 返信可能中
            case "tuto1_0063":
            case "tuto1_0074":
                return Singleton<SABOT_OS>.Ins.MsgSys.CanSendReply;
            
            case "tuto1_0079":
                return !Singleton<SABOT_OS>.Ins.MsgSys._MessageEventController.IsRunning();

            // イベントから戻ってきたら
            case "tuto1_0132":
                // Passes when the front entry of the scene history is "Event".
                return Deque.front( Singleton<MainSystem>.Ins.SceneHistory ) == "Event";
            
            // 常にクリア
            case "tuto1_0161": 
                return true;
            
            // 時間短縮
            case "tuto1_0113":
            case "tuto1_0155":
                return Singleton<SABOT_OS>.Ins.MenuSys.IsTimeWarp() == false;

            default:
                return true;
        }
    }

    /// <summary>
    /// Finishing path for conditional steps; its caller has already run ClearOperateFase, and with
    /// no follow-up it parks in None.
    /// </summary>
    private void UnlockClear()
    {
        isActive = false;
        
        Singleton<TutorialMan>.Ins.CheckTutoEndProc();

        DispGenericSabo( true );

        UIMan.IsTutorial = false;

        // 次のチュートリアルを開始できるならば開始し、そうでなければチュートリアル終了を無効にしたままにする
        if( Singleton<TutorialMan>.Ins.CheckInprogStartProc() == true )
        {
            TutorialStart();
        }
        else
        {
            TutorialEndCheck( TutorialData.ID );

            Debug.Log("引き続き発生なし".Red());
            _StateMachine.SetState( State.None, stopCurrent:true, force:true );
        }
    }

    /// <summary>
    /// Restores the saved interactable flags, turns highlights off and removes the listeners added
    /// by ButtonControll; destroyed objects are skipped, and on empty lists it does nothing.
    /// </summary>
    private void ClearOperateFase()
    {
        _SavePairs.Where( item => item.obj != null ).ToList().ForEach( item => item.obj.interactable = item.flag );
        _SavePairs.Clear();

        _ActiveHighlightTriggers.Where( item => item != null ).ToList().ForEach( item => item.SetTutorial( false ) );
        _ActiveHighlightTriggers.Clear();

        _ActiveAddEventButtons.Where( item => item != null ).ToList().ForEach( item => item.onClick.RemoveListener( OnOperateOK ) );
        _ActiveAddEventButtons.Clear();

        _ActiveAddEventToggles.Where( item => item != null ).ToList().ForEach( item => item.onValueChanged.RemoveListener( OnToggleOperateOK ) );
        _ActiveAddEventToggles.Clear();
    }

    /// <summary>
    /// Captures interactable at construction, before ButtonControll changes it.
    /// </summary>
    [Serializable]
    class SavedSelectable
    {
        public Selectable obj;
        public bool flag;

        public SavedSelectable( Selectable _obj )
        {
            obj = _obj;
            flag = _obj.interactable;
        }
    }

    /// <summary>
    /// Runs only when no follow-up tutorial starts; of the IDs, only "tuto1_0000" triggers a
    /// ScenarioMan check.
    /// </summary>
    private void TutorialEndCheck( string tutoID )
    {
        switch( tutoID )
        {
        case "tuto1_0000":
            Singleton<ScenarioMan>.Ins.CheckCommandProc( true );
        break;
        }
    }

    void PlaySaboVoiceDelay()
    {
        Debug.Log( "[TutorialController][PlaySaboVoiceDelay]" );

        _IsPlaySaboVoice = true;
    }

    void PlaySaboVoice()
    {
        Debug.Log( "[TutorialController][PlaySaboVoice]" );

        SoundMan.RequestSE( (int)SoundDefine.SEList.UI_SABOCHAN_VOICE, null );
    }

    void SetSaboAnimationDelay()
    {
        // Takes the position from the current line at scheduling time; a later tap that moves the
        // panel updates _CurrentSaboPos before the delayed trigger reads it.
        _CurrentSaboPos = _TextData.SaboPosition;

        Debug.Log( "[TutorialController][SaboAnimDelay]" + _CurrentSaboPos );

        _IsPlaySaboAnim = true;
    }

    void SetSaboAnimation()
    {
        Debug.Log( "[TutorialController][SetSaboAnimation]" + _CurrentSaboPos );

        SetSaboAnimation( _CurrentSaboPos );
    }

    /// <summary>
    /// Positions other than Upper and Lower fire no trigger.
    /// </summary>
    void SetSaboAnimation( TutorialMan.SaboPosition saboPos )
    {
        switch( saboPos )
        {
            case TutorialMan.SaboPosition.Upper:
                _PanelAnim.SetTrigger("Upper");
                break;
            case TutorialMan.SaboPosition.Lower:
                _PanelAnim.SetTrigger("Bottom");
                break;
        }
    }

    private bool IsDispSaboAnimation()
    {
        // 送信文字アニメーション中は無視する
        return _PanelAnim.IsName( "TutorialSabotBottom01", 0 ) || 
               _PanelAnim.IsName( "TutorialSabotUpper01", 0 );
    }

    /// <summary>
    /// Shows or hides the menu's own character, and does nothing while the OS singleton is missing.
    /// </summary>
    private void DispGenericSabo( bool  active )
    {
        if( Singleton<SABOT_OS>.Ins == null ) return;

        Singleton<SABOT_OS>.Ins.MenuSys.DispSabo( active );
    }

	//========================================
	// インスタンス
	//========================================

	protected static TutorialController _Instance;
	/// <summary>
	/// First tries an existing controller in the loaded scenes, then instantiates the prefab; the
	/// controller may sit on a child, so it is looked up with GetComponentInChildren.
	/// </summary>
	public static TutorialController Ins
    {
        get
        {
            if( _Instance == null ) _Instance  = (TutorialController)FindObjectOfType( typeof(TutorialController) );

            if( _Instance == null )
            {
                var canvas = Instantiate( AssetBundleManager.LoadAsset( MyPrefabPath ) ) as GameObject;
                canvas.name = "TutorialCanvas";
            	_Instance = canvas.GetComponentInChildren<TutorialController>();
            }
            return _Instance;
        }
    }
}
