/*
 * Drives one text box that reveals each line of a loaded text group character by character, then
 * waits before moving on to the next line. SetText loads the group and moves the state machine
 * from Hide to TextDisplaying. Update ticks the machine every frame, and it alternates
 * TextDisplaying and TextDispWait through NextText until the list runs out; it then calls the end
 * callback and returns to Hide. The tap handlers set a shared _IsTap flag, which both display
 * states read and clear on entry. WindowInit must run before SetText, because the window type
 * decides the speaker label, the back panel, the wait rule and the backlog entry.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIMntTextWindow : UIMonoBehaviour,IPointerDownHandler
{

    // ステートマシン ----------
    private enum State
    {
        Init,

        Hide,               // 非表示(ボックス)
        TextDisplaying,     // テキスト表示中
        TextDispWait,       // 次のテキストへの切り替わり待ち
    }
    [Serializable]
    private class StateMachine : StateMachine<State> { }
    /// <summary>
    /// All four states are registered by SetupState in Awake, before the first SetState call.
    /// </summary>
    private StateMachine _StateMachine = new StateMachine();
    // ステートマシン ----------
    
    private UIMntTextWindowController.WindowType _MyWindowType;

    private Text _MainText;       // テキスト関係。
    private Text _SpeakerText;
    private Image _BackPanel;
    /// <summary>
    /// Holds the line after tag replacement. The reveal shows growing prefixes of it, and
    /// TextDispWait shows it whole.
    /// </summary>
    private string _RequestText;  // 改行などを反映する前のテキスト

    private Action _EndFunction;           // テキスト終了時に呼ぶ処理
    /// <summary>
    /// Cleared by NextText for each new line and set by TextDispUpdate once the reveal reaches the
    /// end.
    /// </summary>
    private bool _IsTextEnd;      // 表示文字列が末尾に達したらTrue
    /// <summary>
    /// Cleared on entry to both display states, so a tap that skips the reveal does not also skip
    /// the wait that follows.
    /// </summary>
    private bool _IsTap;          // ボタンを押したらTrue

    // テキスト表示系にまつわる変数。
    [SerializeField]
    private float _TextSpeed = 10.0f;   // テキスト表示速度

    /// <summary>
    /// Fractional count of revealed characters, grown by _TextSpeed * deltaTime. For example, at
    /// speed 10 with 0.1 s frames it gains 1 character per frame.
    /// </summary>
    private float _TextCount;
    private int _DisplayedTextCount;    // 表示済みの文字数

    // 表示を次のテキストに移す為の時間計測に使う。
    private float _DelayTimeToNext;
    private MonitoringExcelData.MonitoringTextDataList _TextData;   //* テキストをデータ化したもの。
    /// <summary>
    /// SetText starts it at -1 so that the first NextText call lands on index 0.
    /// </summary>
    private int _TextProgress;                  //* _TextDataの何個目を読んでいるか
    
    private Animator _textCursor;

    /// <summary>
    /// Set true at once by SetVoice when no voice plays, otherwise by the voice callback; HisTweet
    /// windows wait for it before advancing.
    /// </summary>
    private bool _IsPlayEndVoice;
    
    
    // ------------------
    
    private void Awake()
    {
        // Only the main text and the optional cursor animator are fetched here. The speaker text
        // and back panel depend on the window type, so WindowInit fetches them.
        _MainText = this.GetDeepChildComponent<Text>( "Text00" );
        _textCursor = this.GetSafeDeepChildComponent<Animator>("Button");

        SetupState();
        // The step of Init switches straight to Hide on the first Update, and Hide's begin then
        // clears the box.
        _StateMachine.SetState( State.Init );
    }

    void Update()
    {
        _StateMachine.UpdateState();
    }



    // ------------------------------------------------------------
    // メソッド -----------------

    // テキストウィンドウの初期化
    public void WindowInit(UIMntTextWindowController.WindowType windowType)
    {
       _MyWindowType = windowType;
        
        // HisTweet windows leave _SpeakerText and _BackPanel null; SetSpeakerName and
        // SetBackPanelVisible return early on null.
        if (_MyWindowType != UIMntTextWindowController.WindowType.HisTweet)
        {
            _SpeakerText = this.GetDeepChildComponent<Text>("Text01");
            _BackPanel = this.GetComponent<Image>();
        }

        _StateMachine.SetStateMachineName<UIMntTextWindow>( this, _MyWindowType.ToString() );
    }

    // 表示したいテキストをセットする。
    public void SetText( MonitoringExcelData.TextType type, string tubuyakiid, Action end )
    {

        _EndFunction = end;

        _TextData = MonitoringExcelData.LoatText( type, tubuyakiid );

        // When the group fails to load, the window hides without calling the end callback.
        if ( !_TextData.TextGroupID.HasValue() )
        {
            Debug.LogError( "MntTextArea [" + tubuyakiid + "]の読み込みに失敗" );
            _StateMachine.SetState( State.Hide );
            return;
        }

        _TextProgress = -1;

        // テキストidに合わせて次のテキストに移る
        if( NextText() )
        {
            _StateMachine.SetState( State.TextDisplaying );
        }
        else { if( _EndFunction != null ) _EndFunction(); _StateMachine.SetState( State.Hide ); }
    }

    public void TextCansel( bool invokeMethod )
    {
        // The end callback runs only when asked for; the window hides in every case.
        if( invokeMethod == true && _EndFunction != null ) {
            _EndFunction();
        }
        _StateMachine.SetState( State.Hide );
    }

    public bool IsDiplaying()
    {
        // Init also counts as displaying, because only Hide returns false.
        if( _StateMachine.CurrentState != State.Hide )
        {
            return true;
        }
        return false;
    }


    // ボタンで呼び出し
    public void OnClick()
    {
        // OnClick and OnPointerDown share this guard, so the sound and the flag fire once per
        // state even when both handlers are called.
        if( _IsTap )
        {
            return;
        }

        SoundMan.RequestSE(206);

        _IsTap = true;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if( _IsTap )
        {
            return;
        }
        
        SoundMan.RequestSE(206);

        _IsTap = true;

    }


    
    // ----------------------------------------


    // ----------
    // ステート設定
    // ----------
    private void SetupState()
    {
        SetupStateInit();
        SetupStateHide();           // ボックス非表示中
        SetupStateTextDisplaying();
        SetupStateTextDispWait();
    }

    private void SetupStateInit()
    {
        State state = State.Init;

        Action begin =
            delegate {

            };

        Action step =
            delegate
            {
                // Leaves Init on its first step so that Hide's begin can reset the visuals.
                _StateMachine.SetState( State.Hide );
            };

        Action end =
            delegate
            {

            };

        _StateMachine.Add( state, begin, step, end );
    }

    private void SetupStateHide()
    {
        State state = State.Hide;

        Action begin =
            delegate
            {
                // ------------
                // テキストボックス制御タイプ
                // 非表示
                SetActiveChildren( false );
                // Only the back panel's enabled flag changes; the window's own GameObject stays
                // active.
                SetBackPanelVisible( false );


                // -----------

                // テキスト
                _MainText.text = string.Empty;

                SetSpeakerName( string.Empty, string.Empty );
            };

        Action step =
            delegate
            {

            };

        Action end =
            delegate
            {

            };

        _StateMachine.Add( state, begin, step, end );
    }

    // テキスト表示中
    private void SetupStateTextDisplaying()
    {
        State state = State.TextDisplaying;

        Action begin =
            delegate
            {
                // ------------
                // テキストボックス制御タイプ
                // 表示
                SetActiveChildren(true);
                // The line at _TextProgress is set before the text is emptied, so _RequestText is
                // ready for the reveal.
                SetBackPanelVisible( true );

                // ----

                // 次のテキストをセット
                SetNextText( _TextData.TextList[_TextProgress] );

                // ------------
                // テキスト
                _MainText.text = string.Empty;

                // 声
                SetVoice();


                // ------------
                // テキスト更新用

                _TextCount = 0;

                // Starting at 0 makes the first compare in TextDispUpdate pass immediately and
                // write an empty prefix.
                _DisplayedTextCount = 0;

                // ------------
                // ボタン更新用

                _IsTap = false;
            };

        Action step =
            delegate
            {
                // A tap during the reveal also leaves this state, and TextDispWait's begin then
                // shows the full line.
                if( TextDispUpdate() == true ||
                    _IsTap == true )
                {
                    _StateMachine.SetState( State.TextDispWait );
                }
            };

        Action end =
            delegate
            {

            };

        _StateMachine.Add( state, begin, step, end );
    }

    // 次のテキスト(文字列ではない)への切り替わり待ち
    private void SetupStateTextDispWait()
    {
        State state = State.TextDispWait;

        Action begin =
            delegate
            {
                // ------------
                // テキストボックス制御タイプ
                // 表示
                SetActiveChildren( true );
                // The full text is assigned here, which covers lines whose reveal was skipped by a
                // tap.
                SetBackPanelVisible( true );
                
                // ------------
                // テキスト
                _MainText.text = _RequestText;

                // ------------
                // テキスト更新用
                _DelayTimeToNext = 0;
                // ------------
                // ボタン更新用

                _IsTap = false;
            };

        Action step =
            delegate
            {
                // 次のテキストに切り替わる待ち時間を計り終えていない場合、ステートは更新しない
                if ( !TextWaitUpdate() )
                {
                    return;
                }
                
                // 次のテキストへ
                if( NextText() )
                {
                    _StateMachine.SetState( State.TextDisplaying );
                }
                else { if( _EndFunction != null ) _EndFunction(); _StateMachine.SetState( State.Hide ); }
            };

        Action end =
            delegate
            {

            };

        _StateMachine.Add( state, begin, step, end );
    }

    // ------------------------------
    // ステート関係まとめ４ -------

    // テキストが出きったらTrue
    private bool TextDispUpdate()
    {
        // Returns true once the whole line is shown. Example: at speed 10, after 0.25 s the count
        // is 2.5, and the prefix up to 2 is shown. Because the compare is >=, the text is
        // rewritten on every frame while the count does not fall. The end test uses the length
        // without tags, and the cursor plays "Pressed" at that point.
        if ( !_IsTextEnd )
        {
            _TextCount += _TextSpeed * Time.deltaTime;

            if ( ( int )_TextCount >= _DisplayedTextCount )
            {
                _DisplayedTextCount = ( int )_TextCount;

                _MainText.text = _RequestText.GetTextUpToMiddle( _DisplayedTextCount );

                if ( _DisplayedTextCount >= _RequestText.GetLengthWithoutTag() )
                {
                    if( _textCursor != null ) _textCursor.Play( "Pressed", 0 );
                    _IsTextEnd = true;
                }
            }
        }
        return _IsTextEnd;
    }

    // ステート関係まとめ５ -------
    
    private bool TextWaitUpdate()
    {
        // HisTweet windows advance on their own once the line's delay has passed and the voice has
        // ended. The other types advance only on a tap.
        if ( _MyWindowType == UIMntTextWindowController.WindowType.HisTweet )
        {
            _DelayTimeToNext += Time.deltaTime;
            return IsWaitTimeOK() && _IsPlayEndVoice; 
        }
        else
        {
            return _IsTap;
        }
    }


    // ------------------------------

    private bool IsWaitTimeOK()
    {
        // Reports the wait as done for a null list or an out-of-range index. Otherwise it needs
        // the elapsed time to be strictly greater than the line's NextTextDelay.
        if ( _TextData.TextList == null )
        {
            return true;
        }
        if ( _TextData.TextList.Count <= _TextProgress )
        {
            return true; 
        }
        if ( _TextProgress < 0 )
        {
            return true; 
        }
        return _DelayTimeToNext > _TextData.TextList[ _TextProgress ].NextTextDelay;
    }

    // テキストをセットし、イベント時はバックログに追加する
    private void SetNextText(MonitoringExcelData.MonitoringTextData data)
    {
        // 文字列が「タブ入れ替え文字列」、「キャラクター名」、「プレイヤー名」の場合は変換
        _RequestText = TextReplace.ReplaceStr( data.Text );
        // The talker is replaced for display, and the raw value is kept so FixColor can check for
        // the player tag.
        string name = TextReplace.ReplaceStr( data.Talker );

        SetSpeakerName( name, data.Talker );

        // Only Event windows add lines to the backlog.
        if( _MyWindowType == UIMntTextWindowController.WindowType.Event )
        {
            Singleton<BackLogManager>.Ins.AddLog( name, _RequestText, data.Talker);
        }
    }

    private bool NextText()
    {
        _TextProgress++;

        // Clamping keeps the index between 0 and Count. Example: with Count 3, index 2 becomes 3
        // and the call returns false; later calls stay at 3.
        _TextProgress = Mathf.Clamp( _TextProgress, 0, _TextData.TextList.Count );

        if( _TextProgress == _TextData.TextList.Count )
        {
            return false;
        }

        // Resets the cursor animation that TextDispUpdate switched to "Pressed".
        if ( _textCursor != null ) _textCursor.Play("Normal", 0);
        
        _IsTextEnd = false;
        return true;
    }
    
    private void SetSpeakerName(string name, string rawname)
    {
        if (_SpeakerText == null)
        {
            return;
        }

        _SpeakerText.text = FixColor(name, rawname);
    }

    private string FixColor(string convName, string rawName)
    {
        // The player tag gets UI_Window_01, two fixed names get UI_Window_00, and every other name
        // gets npc_00.
        if (TextReplace.IsPlayerTag(rawName))
        {
            convName = convName.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_01));
        }
        else if (convName == "ハルト" || convName == "アオイ")
        {
            convName = convName.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_00));
        }
        else
        {
            convName = convName.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.npc_00));
        }

        return convName;
    }

    private void SetVoice()
    {
        // No voice plays while the monitoring scene lacks focus, for PLTweet windows, or when the
        // voice list is null, empty or starts with an empty entry. In those cases the flag is set
        // true at once.
        if (!Singleton<MonitoringSystem>.Ins.MonitoringSceneController.IsFocus)
        { 
            _IsPlayEndVoice = true; return; 
        }
        if( _MyWindowType == UIMntTextWindowController.WindowType.PLTweet )
        {
            _IsPlayEndVoice = true; return; 
        }

        string[] vc = _TextData.TextList[ _TextProgress ].Voice;
        if ( vc == null || 0 >= vc.Length || vc[0] == string.Empty )
        { 
            _IsPlayEndVoice = true; return; 
        }

        SoundMan.RequestVoice(() => { _IsPlayEndVoice = true; }, vc);
        // Until the callback fires, a HisTweet window cannot leave TextDispWait.
        _IsPlayEndVoice = false;
    }

    private void SetBackPanelVisible(bool isVisible)
    {
        if (_BackPanel == null)
        {
            return;
        }

        _BackPanel.enabled = isVisible;
    }
}
