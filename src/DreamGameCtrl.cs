/*
 * Runs a timed touch minigame as a state machine that external code starts with Open, stops with
 * Close, and polls through IsGameEnd and IsPauseEnd. Start shows the start button and resets the
 * UI. Normal raycasts each tap: it spends the touch gauge, fills or drains the clear gauge and
 * charges the bonus gauge. Bonus opens when the bonus gauge fills; there any tap or long enough
 * drag on a collider scores until that gauge drains. Result grades the run, and Pause shows a
 * dialog that resumes the state it came from.
 */
using UnityEngine;
using System;

/// <summary>
/// ドリームモードゲームコントローラ
/// </summary>
public class DreamGameCtrl : UIMonoBehaviour
{
	/// <summary>制限時間</summary>
	private const int TIME_LIMIT = 60;


    /// <summary>プレイヤーコントローラ</summary>
	private DreamPLCtrl _playerCtrl = null;

	/// <summary>スタートボタンUI</summary>
	private UIDreamGameStartButton _startButton = null;
	/// <summary>抱擁ゲージUI</summary>
	private UIDreamTouchGauge _touchGauge = null;
	/// <summary>ヒットエフェクトUI</summary>
	private UIDreamGameTouchEffect _touchEffect = null;
	/// <summary>クリアゲージUI</summary>
	private UIDreamGameClearGauge _clearGauge = null;
	/// <summary>終了ボタンUI</summary>
	private UIDreamGameClearButton _clearButton = null;
	/// <summary>メッセージウィンドウUI</summary>
	private UIDreamGameTextWindow _textWindow = null;
	/// <summary>タイマーUI</summary>
	private UIDreamGameTimer _timer = null;
	/// <summary>ボーナスゲージUI</summary>
	private UIDreamGameBonusGauge _bonusGauge = null;

	/// <summary>エフェクト</summary>
	private UIDreamGameEffect _effect = null;
	/// <summary>ピンクパネル</summary>
	private UIDreamGamePinkPanel _pinkPanel = null;
	/// <summary>UIのアニメータ</summary>
	private Animator _UIAnimator = null;

    /// <summary>タップした回数</summary>
    private int _touchCount = default( int );

	/// <summary>スライドポジション</summary>
	private Vector3 _slidePos = Vector3.zero;
	/// <summary>スライドした距離</summary>
	private float _slideLendth = default( float );
	/// <summary>スライド処理可能</summary>
	private bool _isSlideOK = default( bool );

	/// <summary>ボイスインターバルのタイマー</summary>
	private float _timerVoiceInt = default( float );
	/// <summary>ボーナス中の処理</summary>
	private bool _isBonusUpdate = default( bool );


	/// <summary>ゲーム終了判定</summary>
	public bool IsGameEnd { get; private set; }
	/// <summary>ポーズ終了判定</summary>
	public bool IsPauseEnd { get; private set; }


	/// <summary>
	/// Pause is entered only while the current state is Start, Normal or Bonus, either from
	/// OnApplicationPause or from the corner button, because Result clears the corner button
	/// action.
	/// </summary>
	private enum State
	{
		None	= 0,
		Start	= 1,	// 開始
		Normal	= 2,	// 通常
		Bonus	= 3,	// ボーナス
		Result	= 4,	// 結果
		Pause	= 5,	// ポーズ
	}


    [Serializable]
    private class StateMachine : StateMachine<State> { }
    private StateMachine _stateMachine = new StateMachine();


    private void Awake()
    {
        // Every path is looked up under the parent's "DreamModeUI 2" child, so the hierarchy must
        // hold these objects before Awake runs.
        _startButton		= transform.parent.FindChild( "DreamModeUI 2/EnterButton" ).GetComponent<UIDreamGameStartButton>();
        _touchGauge			= transform.parent.FindChild( "DreamModeUI 2/DreamTouchGauge" ).GetComponent<UIDreamTouchGauge>();
        _touchEffect		= transform.parent.FindChild( "DreamModeUI 2/DreamTouchEffect" ).GetComponent<UIDreamGameTouchEffect>();
        _clearGauge			= transform.parent.FindChild( "DreamModeUI 2/DreamGauge" ).GetComponent<UIDreamGameClearGauge>();
		_clearButton		= transform.parent.FindChild( "DreamModeUI 2/ClearButton" ).GetComponent<UIDreamGameClearButton>();
		_textWindow			= transform.parent.FindChild( "DreamModeUI 2/TextWindow" ).GetComponent<UIDreamGameTextWindow>();
		_timer				= transform.parent.FindChild( "DreamModeUI 2/DreamTimer" ).GetComponent<UIDreamGameTimer>();
		_bonusGauge			= transform.parent.FindChild( "DreamModeUI 2/DreamHyperGauge" ).GetComponent<UIDreamGameBonusGauge>();

		// Unlike the other UI parts, this effect is found by a global object search for "Canvas",
		// not under the parent.
		_effect			= GameObject.Find( "Canvas" ).GetComponent<UIDreamGameEffect>();
		_pinkPanel		= transform.parent.FindChild( "DreamModeUI 2/PanelPink" ).GetComponent<UIDreamGamePinkPanel>();
        _UIAnimator     = transform.parent.FindChild( "DreamModeUI 2" ).GetComponent<Animator>();

		_UIAnimator.Play( "DreamModeUINormal" );

		// ステートのセットアップ ここから【★順番厳守★】
		SetupStateNone();
		SetupStateStart();
		SetupStateNormal();
		SetupStateBonus();
		SetupStateResult();
		SetupStatePause();
		_stateMachine.SetStateMachineName( this );
        // ステートのセットアップ ここまで

        _startButton.gameObject.SetActive( false );
        // These stay hidden until InitGame shows them when the Start state begins.
        _touchGauge.gameObject.SetActive( false );
        _touchEffect.gameObject.SetActive( false );
        _clearGauge.gameObject.SetActive( false );
		_clearButton.gameObject.SetActive( false );
		_textWindow.gameObject.SetActive( false );
		_timer.gameObject.SetActive( false );
		_bonusGauge.gameObject.SetActive( false );
	}

    private void Start()
    {
        // The player controller is fetched in Start, so it must be assigned before Open, because
        // InitGame and every game update use it.
        _playerCtrl = transform.parent.FindChild( "PL" ).GetComponent<DreamPLCtrl>();
    }

	private void Update()
	{
		// ステート更新
		_stateMachine.UpdateState();
	}


	/// <summary>
	/// アプリケーションのポーズ
	/// </summary>
	/// <param name="pause">Pause.</param>
	private void OnApplicationPause( bool pause )
	{
		// Only the moment of pausing is handled; resuming is left to the pause dialog's buttons.
		if( pause ){
			if( _stateMachine.CurrentState == State.Start
			||  _stateMachine.CurrentState == State.Normal
			||	 _stateMachine.CurrentState == State.Bonus ) {
				_stateMachine.SetState( State.Pause );
			}
		}
	}


    /// <summary>
    /// ゲームの始動
    /// </summary>
    public void Open()
    {
        // The flags are cleared after SetState; IsGameEnd is set only in Result's update, so
        // entering Start cannot set it again.
        _stateMachine.SetState( State.Start );
		IsGameEnd = false;
		IsPauseEnd = false;
    }

	/// <summary>
	/// ゲームの終了
	/// </summary>
	public void Close()
	{
		// Leaving Result or Pause for None runs UninitGame through those states' end actions, but
		// leaving Start, Normal or Bonus this way runs no cleanup here.
		_stateMachine.SetState( State.None );
	}


	/// <summary>
	/// ゲーム初期化処理
	/// </summary>
	private void InitGame()
	{
		// UpdateClearGauge reads this flag to pick between normal and bonus scoring, so it must
		// start false.
		Singleton<DreamMan>.Ins.IsBonus = false;

        _touchGauge.gameObject.SetActive( true );
        _touchEffect.gameObject.SetActive( true );
        _clearGauge.gameObject.SetActive( true );
		_clearButton.gameObject.SetActive( true );
		_timer.gameObject.SetActive( true );
		_bonusGauge.gameObject.SetActive( true );
		// The bonus particle effect stays off until the Bonus state plays its start effects.
		_effect.SetActive( false );

        _touchCount = 0;

        // ゲームループ用の開始アニメ終了時に実行する処理のセット;
        _playerCtrl.SetResetGameFunc( ResetGameLoop );

        // 通常モードに移行(開始アニメ再生を含む)
        _playerCtrl.ChangeStateNormal();

        // ヒット演出の初期化　よりも先に呼ばなければならない;
        _playerCtrl.SetHitRandomNowPosture();
		// リアクション後の自動的に開始するアニメを無効化
		_playerCtrl.SetNextPostureRandom( false );		// 無効化

		// カメラモーションの再生
		_playerCtrl.CameraCtrl.PlayCamera( "00" );

		// 表情を通常に
		_playerCtrl.StartFaceTexBlend( DreamTextMan.FaceType.Normal );

        // アクセサリ;
		_playerCtrl.AcceCtrl.SetActiveAcce( Singleton<DreamMan>.Ins.NowAcceData.ID );
		_playerCtrl.SetCostume( UIMan.CurrentUnderWearForOurDream );

        // ゲーム用のテキストデータを読込;
		Singleton<DreamTextMan>.Ins.SetTextData( Singleton<DreamMan>.Ins.NowAcceData.ID, false );

        // ゲージ初期化    ;
        _touchGauge.InitGauge( Singleton<DreamMan>.Ins.NowStageData.TouchNum, true );
        // クリアゲージ初期化        ;
        _clearGauge.InitValue( Singleton<DreamMan>.Ins.NowStageData.ClearAmount );
		// クリアボタン初期化    ;
		_clearButton.SetClearButton( UIDreamGameClearButton.Type.None );
		// タイマー初期化    ;
		_timer.SetTimer( TIME_LIMIT );
		// ボーナスゲージ初期化  ;
		_bonusGauge.InitGauge( Singleton<DreamMan>.Ins.NowStageData.BonusTouchNum );

		// The second corner button slot opens Pause. The guard stops it from entering Pause again
		// while paused, which would record Pause as the state to resume into.
		Singleton<CornerButton>.Ins.SetAction( null, () => {
			if( _stateMachine.CurrentState == State.Pause ) return;
			_stateMachine.SetState( State.Pause );
		}, null, null );
	}

	/// <summary>
	/// ゲーム更新処理
	/// </summary>
	private void UpdateGame()
	{
		// ゲーム終了判定
		if( _clearGauge.IsMaxValue() || _timer.IsTimeUp() ) {
			// The end check comes first and returns at once, so no tap is handled in the frame the
			// game finishes.
			_stateMachine.SetState( State.Result ); return;
		}

		// タイマー停止判定
		_timer.Pause( _clearGauge.IsMaxValue() || _playerCtrl.IsStateChange() );

		// アニメーション
		_clearGauge.SetGaugeAnim( _touchGauge.Value == 0 );

		// UI
		CheckUIAnimator();

		// タッチアクション
		if( !_playerCtrl.IsStateNormal() ) return;

		// 入力処理
		if( Input.GetMouseButtonDown( 0 ) )
		{
			// RaycastAll returns every collider along the ray, so one tap can report the range
			// collider and a hit collider together.
			var ray = _playerCtrl.CameraCtrl.GetRay( Input.mousePosition );
			var hits = Physics.RaycastAll( ray );

			bool isHitRange = false;
			bool isHitNear = false;
			bool isHitFar = false;
			for( int i = 0; i < hits.Length; i++ ) {
				if( hits[i].transform.name.Contains( "RangeCollider" ) ) {
					isHitRange = true;
				}
				// The flags gather over all hits, and Near is checked before Far, so a ray through
				// both colliders counts as a Near hit.
				if( hits[i].transform.name == "NearHitCollider" ) {
					isHitNear = true;
				}
				else if( hits[i].transform.name == "FarHitCollider" ) {
					isHitFar = true;
				}
			}
			// A tap that misses every collider whose name contains "RangeCollider" is ignored and
			// costs nothing.
			if( isHitRange ) {
				// 反応分岐
				if( isHitNear ) {
					// 入力演出
					_touchEffect.SetEffect( UIDreamGameTouchEffect.Type.Good, Input.mousePosition );
					// 会話処理
					HisReaction( DreamTextMan.SheetType.Good );
					// 効果音再生
					SoundMan.RequestSE( SoundDefine.SEList.UI_MINIGAME_TOUCHGOOD );	// 密着成功

					// Every tap in range spends one touch gauge step; only the Near case counts as
					// a hit for scoring and reactions.
					_touchGauge.SubGauge();
					UpdateClearGauge( true );
					ChangeReaction( true );
				}
				else if( isHitFar ) {
					// 入力演出
					_touchEffect.SetEffect( UIDreamGameTouchEffect.Type.Normal, Input.mousePosition );
					// 会話処理
					HisReaction( DreamTextMan.SheetType.Normal );
					// サウンド再生
					SoundMan.RequestSE( SoundDefine.SEList.UI_MINIGAME_TOUCHNORMAL );	// 密着失敗

					_touchGauge.SubGauge();
					UpdateClearGauge( false );
					ChangeReaction( false );
				}
				else {
					// 入力演出
					_touchEffect.SetEffect( UIDreamGameTouchEffect.Type.Bad, Input.mousePosition );
					// 会話処理
					HisReaction( DreamTextMan.SheetType.Bad );
					// サウンド再生
					SoundMan.RequestSE( SoundDefine.SEList.UI_MINIGAME_TOUCHBAD );	// タッチ音（胴体部分）

					_touchGauge.SubGauge();
					UpdateClearGauge( false );
					ChangeReaction( false );
				}
			}
		}
	}

	/// <summary>
	/// ボーナス更新処理
	/// </summary>
	private void UpdateBonus() {
		// ゲーム終了判定
		if( _timer.IsTimeUp() ) {
			// In bonus only the timer can end the game, because the clear gauge is not checked
			// here.
			_stateMachine.SetState( State.Result ); return;
		}

		// ゲージ完了判定
		if( _bonusGauge.IsEndSub() ) {
			// When the bonus gauge has drained, the game returns to Normal, whose begin action
			// runs StartTimer again because the previous state is Bonus, not Pause.
			_stateMachine.SetState( State.Normal ); return;
		}

		// タッチ入力
		if( Input.GetMouseButtonDown( 0 ) )
		{
			var ray = _playerCtrl.CameraCtrl.GetRay( Input.mousePosition );
			var hits = Physics.RaycastAll( ray );

			// In bonus any collider hit counts, with no range or near/far check.
			if( hits.Length > 0 ) {
				HitBonus();
			}
		}

		// スライド入力
		// インターバル計算
		if( !Singleton<SoundMan>.Ins.IsPlayVoice ) {
			// The voice interval only grows while no voice is playing, so the wait is counted from
			// the end of the last line.
			_timerVoiceInt += Time.deltaTime;
		}
		CalcSlide();
	}

	/// <summary>
	/// ゲーム終了処理
	/// </summary>
	private void UninitGame()
	{
		// タイマーリセット
		_timer.SetTimer( TIME_LIMIT );
		_clearButton.ActiveFalse();

		// UI殺すよ
		_startButton.gameObject.SetActive( false );
		_touchGauge.gameObject.SetActive( false );
		_touchEffect.gameObject.SetActive( false );
		_clearGauge.gameObject.SetActive( false );
		_clearButton.gameObject.SetActive( false );
		_timer.gameObject.SetActive( false );
		_bonusGauge.gameObject.SetActive( false );
		_UIAnimator.Play( "DreamModeUINormal" );
	}


	/// <summary>
	/// ヒット音声・規定の会話テキスト表示
	/// </summary>
	/// <param name="type">Type.</param>
	private void HisReaction( DreamTextMan.SheetType type )
	{
		DreamTextMan.GameTextData textData;
		// Sheet types below Special index LoadGameText by their numeric value. Special picks a
		// random bonus line and swaps the face texture. Any higher type returns before lip sync,
		// face motion or voice.
		if( type < DreamTextMan.SheetType.Special ) {
			// 通常
			textData = Singleton<DreamTextMan>.Ins.LoadGameText[(int)type];
			_textWindow.SetTextWindow( textData.Text );
		}
		else if( type == DreamTextMan.SheetType.Special ) {
			// ランダムボーナス
			textData = Singleton<DreamTextMan>.Ins.GetRandomGameBonusTextData();
			_textWindow.SetTextWindow( textData.Text );
			// 顔テクスチャ差分用
			_playerCtrl.StartFaceTexBlend( DreamTextMan.FaceType.Bonus );
		}
		else {
			return;
		}
		_playerCtrl.StartLipMotion( textData.RipMotSetID, textData.RipMotVowel );
		_playerCtrl.PlayFaceMotion( textData.FaceMotID );
		SoundMan.RequestVoice( textData.VoiceIDs ); // 音声
	}

	/// <summary>
	/// 密着時の反応を変更
	/// </summary>
	/// <param name="isHit">If set to <c>true</c> is hit.</param>
	private void ChangeReaction( bool isHit )
	{
		// A miss sends false for both flags. On a hit the throat flag is always true, and the
		// touch flag turns true once every TOUCH_COUNT_MAX hits. With a maximum of 3, the third
		// hit sets it and resets the count to 0.
		bool isChangeTouch = false;
		bool isChangeThroat = false;
		if( isHit ) {
			// 一定回数たったら表情変化と処理を通常モードに戻す
			_touchCount++;
			if( _touchCount >= Singleton<DreamMan>.Ins.TOUCH_COUNT_MAX ) {
				isChangeTouch = true;
				_touchCount = 0;
			}
			// 喉なぞり処理はヒット判定次第
			isChangeThroat = true;
		}
		_playerCtrl.ChangeStateReaction( isChangeTouch, isChangeThroat );
	}

	/// <summary>
	/// クリアゲージを更新
	/// </summary>
	private void UpdateClearGauge( bool isHit )
	{
		// クリアゲージ更新
		if( isHit ) {
			// Outside bonus a hit adds AddClearAmount and adds the touch gauge value, already
			// lowered by SubGauge, to the bonus gauge. The touch gauge effect is shown only while
			// the bonus gauge is not full.
			if( !Singleton<DreamMan>.Ins.IsBonus ) {
				// 通常時
				_clearGauge.AddValue( Singleton<DreamMan>.Ins.NowStageData.AddClearAmount );	// クリアゲージ回復
				_bonusGauge.AddGauge( _touchGauge.Value );						// ボーナスゲージ回復
				_touchGauge.SetAddBonusGaugeEffect( !_bonusGauge.IsMaxValue() );	// 抱擁ゲージ演出
				// ボーナスゲージがMAXになったら
				if( _bonusGauge.IsMaxValue() && !_clearGauge.IsMaxValue() ) {
					// Bonus starts only if the clear gauge is not full as well; with a full clear
					// gauge, the next UpdateGame goes to Result instead.
					_stateMachine.SetState( State.Bonus ); return;
				}
			}
			else {
				// ボーナス中
				_clearGauge.AddValue( Singleton<DreamMan>.Ins.NowStageData.BonusClearAmount );	// クリアゲージ回復
			}
		}
		else {
			// Misses lower the clear gauge, and flash the pink panel, only once the touch gauge
			// has reached zero or below.
			if( _touchGauge.Value <= 0 ) { // 0の時のみ減少
				_clearGauge.SubValue( Singleton<DreamMan>.Ins.NowStageData.SubClearAmount );	// クリアゲージ減少
				_pinkPanel.SetEffect();
			}
		}
	}


	/// <summary>
	/// ゲームをループさせて初めから
	/// </summary>
	private void ResetGameLoop()
	{
        // 吸盤アニメ中のデータの有無によって処理が飛ぶため初期化;
        _playerCtrl.SetHitRandomNowPosture();
		// The touch gauge is refilled with the stage's TouchNum and false as the second argument,
		// where InitGame passes true.
		_touchGauge.InitGauge( Singleton<DreamMan>.Ins.NowStageData.TouchNum, false );
	}

	private void HitBonus()
	{
		// HitBonus runs only while IsBonus is true, so this adds BonusClearAmount and never
		// charges the bonus gauge.
		UpdateClearGauge( true );
		// 入力演出
		_touchEffect.SetEffect( UIDreamGameTouchEffect.Type.Good, Input.mousePosition );
		_effect.AddParticle();
		// 効果音再生
		SoundMan.RequestSE( SoundDefine.SEList.UI_MINIGAME_BONUSTOUCH );	// ボーナス音声音
		// 会話処理
		if( !Singleton<SoundMan>.Ins.IsPlayVoice
		&&	  _playerCtrl.IsStateNormal()
		&& _timerVoiceInt > Singleton<DreamMan>.Ins.BONUS_INTERVAL ) { // インターバル
			HisReaction( DreamTextMan.SheetType.Special );
			// 反応変化
			_playerCtrl.ChangeStateReaction( false, false );
			_timerVoiceInt = 0f; // インターバルをリセット
		}
	}

	/// <summary>
	/// スライド入力を受け取る処理
	/// </summary>
	private void CalcSlide()
	{
		var ray = _playerCtrl.CameraCtrl.GetRay( Input.mousePosition );
		var hits = Physics.RaycastAll( ray );

		// A drag only starts when the press lands on a collider; presses elsewhere leave
		// _isSlideOK unchanged.
		if( Input.GetMouseButtonDown( 0 ) 
		&&	hits.Length > 0 ) {
			_slidePos = Input.mousePosition;
			_slideLendth = 0f;
			_isSlideOK = true;
		}

		// タッチ入力
		if( Input.GetMouseButton( 0 ) && _isSlideOK ) 
		{
			// _slidePos moves each frame, so _slideLendth sums the path drawn, not the straight
			// distance from the start.
			var vec = Input.mousePosition - _slidePos;
			_slideLendth += vec.magnitude;
			// The threshold scales with screen width against 500 pixels; a BONUS_SLIDE_LENGTH of
			// 100 on a 1000-pixel-wide screen gives 200. Each time it is passed, one bonus hit
			// scores and the length restarts at zero.
			var length = (int)(Singleton<DreamMan>.Ins.BONUS_SLIDE_LENGTH * (Screen.width / 500f));
			if( _slideLendth > length ) {
				HitBonus(); // 入力処理
				_slideLendth = 0f;
			}
			_slidePos = Input.mousePosition;
		}
	
		// ドラッグ終了
		if( Input.GetMouseButtonUp( 0 ) ){
			// Releasing the button ends the drag, so the next press must hit a collider again
			// before sliding can score.
			_isSlideOK = false;
		}
	}

	/// <summary>
	/// UIアニメーションの管理
	/// </summary>
	private void CheckUIAnimator()
	{
		// Each animation is played only when the animator is not already in it, so it is not
		// restarted every frame.
		if( _playerCtrl.IsStateChange() ) {
			if( !_UIAnimator.IsName( "DreamModeUIDisable" ) ) {
				_UIAnimator.Play( "DreamModeUIDisable" );
			}
		}
		else {
			if( !_UIAnimator.IsName( "DreamModeUINormal" ) ) {
				_UIAnimator.Play( "DreamModeUINormal" );
			}
		}
	}



	/// <summary>
	/// 無
	/// </summary>
	private void SetupStateNone()
	{
		// None has no behaviour; it is the idle state that Close enters.
		Action begin = () => {
		};
		Action update = () => {
		};
		Action end = () => {
		};
		_stateMachine.Add( State.None, begin, update, end );
	}

	/// <summary>
	/// 開始
	/// </summary>
	private void SetupStateStart()
	{
		Action<State> begin = (State pre) => {
			// When returning from Pause, setup is skipped so the button and the gauges keep their
			// state.
			if( pre == State.Pause ) return;
            _startButton.gameObject.SetActive( true );
            // Two paths lead to Normal: the button action and the update check on the button
            // animation.
            _startButton.SetAction(
                            () =>
                            {
                                SoundMan.RequestSE( SoundDefine.SEList.UI_MINIGAME_START );
                                SoundMan.RequestBGM( SoundDefine.BGMList.BGM_MINIGAME_PLAY );
                                _stateMachine.SetState( State.Normal );
                            } );
			// InitGame runs after the start button is prepared and before the player can press it.
			InitGame();
		};
		Action update = () => {
			// ボタン演出終了判定
			if( _startButton.IsEndAnimation() ) {
				_stateMachine.SetState( State.Normal );
			}
		};
		Action<State> end = ( State next ) => {
			// ポーズ時はボタンを残す
			if( next != State.Pause ) {
				// Leaving for Pause keeps the start button active so it is still there on resume.
				_startButton.gameObject.SetActive( false );
			}
		};
		_stateMachine.Add( State.Start, begin, update, end );
	}

	/// <summary>
	/// 通常モード
	/// </summary>
	private void SetupStateNormal()
	{
		Action<State> begin = (State pre) => {
			if( pre == State.Pause ) return;
			// The timer starts on each entry into Normal except a return from Pause; Pause's end
			// action unpauses it instead.
			_timer.StartTimer();
		};
		Action update = () => {
			UpdateGame();
		};
		Action end = () => {
		};
		_stateMachine.Add( State.Normal, begin, update, end );
	}

	/// <summary>
	/// ボーナスモード
	/// </summary>
	private void SetupStateBonus()
	{
		Action<State> begin = (State pre) => {
			if( pre == State.Pause ) return; // ポーズからは遷移しない
			Singleton<DreamMan>.Ins.IsBonus = true;
			// Setting the count to TOUCH_COUNT_MAX means the first Near hit after bonus lifts it
			// past the maximum, so that hit triggers the touch change and resets the count.
			_touchCount = Singleton<DreamMan>.Ins.TOUCH_COUNT_MAX;
			// The interval starts at a random point between 0 and BONUS_INTERVAL, so the first
			// bonus voice comes after a varying delay.
			_timerVoiceInt = UnityEngine.Random.Range( 0f, Singleton<DreamMan>.Ins.BONUS_INTERVAL ); // ボイスのインターバル設定
			_isBonusUpdate = false;
		};
		Action update = () => {
			CheckUIAnimator();
			// As in Normal, the timer is held while the player's state is changing or the clear
			// gauge is full.
			_timer.Pause( _clearGauge.IsMaxValue() || _playerCtrl.IsStateChange() );
			// アニメ再生完了判定
			if( _playerCtrl.IsStateNormal() && !_isBonusUpdate ) {
				_isBonusUpdate = true;
				_bonusGauge.SetSubValue();	// ゲージUI演出
				_effect.SetActive( true );	// エフェクト有効化
				// サウンド再生
				SoundMan.RequestSE( SoundDefine.SEList.UI_MINIGAME_STARTBONUS );
				SoundMan.RequestBGM( SoundDefine.BGMList.BGM_MINIGAME_STOP );
				SoundMan.RequestBGM( SoundDefine.BGMList.BGM_MINIGAME_FEVER_PLAY );
			}
			// ボーナスゲージ減少開始判定
			if( _isBonusUpdate ) {
				UpdateBonus();
			}
		};
		// Leaving for Pause skips cleanup so the bonus resumes intact; any other exit resets the
		// bonus gauge, face, effect and music.
		Action<State> end = (State next) => {
			// ポーズへ移行ならクリアしない
			if( next == State.Pause ) return;
			Singleton<DreamMan>.Ins.IsBonus = false;
			_bonusGauge.InitGauge( Singleton<DreamMan>.Ins.NowStageData.BonusTouchNum ); // ボーナスゲージ初期化
			_playerCtrl.StartFaceTexBlend( DreamTextMan.FaceType.Normal );	// 快楽顔の差分を戻す
			// ボーナスアニメ終了の演出と処理
			_playerCtrl.EndBonusModeProc();
			_effect.SetActive( false );
			SoundMan.RequestBGM( SoundDefine.BGMList.BGM_MINIGAME_FEVER_STOP );
			SoundMan.RequestBGM( SoundDefine.BGMList.BGM_MINIGAME_PLAY );
		};
		_stateMachine.Add( State.Bonus, begin, update, end );
	}

	/// <summary>
	/// 結果画面
	/// </summary>
	private void SetupStateResult()
	{
		Action begin = () => {
			// A full clear gauge with GetTime below 10 gives Good, and 10 or more gives Best; both
			// save. For example, 7 gives Good and 25 gives Best. Any other result is Bad and does
			// not save.
			if( _clearGauge.IsMaxValue() ) {
				if( _timer.GetTime() < 10 ) {
					// クリア報酬を計算
					Singleton<DreamMan>.Ins.GetClearReword( Singleton<DreamMan>.Ins.NowStageData.ID );
					_clearButton.SetClearButton( UIDreamGameClearButton.Type.Good );
					Singleton<DreamMan>.Ins.NowResultType = DreamMan.ResultType.GoodClear; // リザルト用
				}
				else {
					Singleton<DreamMan>.Ins.GetClearReword( Singleton<DreamMan>.Ins.NowStageData.ID );
					_clearButton.SetClearButton( UIDreamGameClearButton.Type.Best );
					Singleton<DreamMan>.Ins.NowResultType = DreamMan.ResultType.BestClear; // リザルト用
				}
				// セーブ
				SaveDataManager.I.SaveDream();
			}
			else {
				_clearButton.SetClearButton( UIDreamGameClearButton.Type.Bad );
				Singleton<DreamMan>.Ins.NowResultType = DreamMan.ResultType.BadClear; // リザルト用
			}
			// Clearing the corner actions means Pause can no longer be opened from the result
			// screen.
			Singleton<CornerButton>.Ins.SetAction( null, null, null, null );
			// 終了音
			SoundMan.RequestSE( SoundDefine.SEList.UI_MINIGAME_TIMEUP_STOP );
			SoundMan.RequestBGM( SoundDefine.BGMList.BGM_MINIGAME_STOP );

			_timer.Pause( true );
			// Any still-active dialog, such as the pause dialog, is closed so it cannot act on the
			// finished game.
			if( Singleton<DialogSystem>.Ins.GetLatestDialogController() != null ) {
				if( Singleton<DialogSystem>.Ins.GetLatestDialogController().isActive ) {
					Singleton<DialogSystem>.Ins.GetLatestDialogController().Close();
				}
			}
		};
		Action update = () => {
			// 終了ボタンの演出が終わったら
			if( _clearButton.IsEndAnimation() ) {
				// External code polls IsGameEnd once the result button animation ends; this state
				// never leaves by itself.
				IsGameEnd = true;
			}
		};
		Action end = () => {
			UninitGame();
		};
		_stateMachine.Add( State.Result, begin, update, end );
	}

	/// <summary>
	/// ポーズ
	/// </summary>
	private void SetupStatePause()
	{
		// The first button and the dialog's close event return to the recorded state, whose begin
		// action sees Pause and skips setup. The second button only sets IsPauseEnd and stops the
		// music for that state; the state stays Pause until another call such as Close changes it.
		Action<State> begin = (State pre) => {
			DialogSystem.ButtonEvents buttonEvents;
			UnityEngine.Events.UnityAction endButtonEvent = () => {
				_stateMachine.SetState( pre );
			};
			buttonEvents = new DialogSystem.ButtonEvents(
				() => {
					_stateMachine.SetState( pre );
				},
				() => {
					IsPauseEnd = true;
					if( pre == State.Normal ) {
						SoundMan.RequestBGM( SoundDefine.BGMList.BGM_MINIGAME_STOP );
					}
					else if( pre == State.Bonus ) {
						SoundMan.RequestBGM( SoundDefine.BGMList.BGM_MINIGAME_FEVER_STOP );
					}
				},
				null,
				endButtonEvent
			);
			Singleton<DialogSystem>.Ins.CreateDialog( "dia_1702", buttonEvents );
			// The timer and the bonus gauge are frozen so neither drains while the dialog is open.
			_timer.Pause( true ); // 制限時間的に必要
			_bonusGauge.Pause( true ); // ボーナスゲージ的に必要
		};
		Action update = () => {
		};
		Action<State> end = ( State next ) => {
			// Every exit unfreezes both and restores the corner button's pause action. Leaving for
			// None also plays the stop sound and runs UninitGame, because None itself does no
			// cleanup.
			_timer.Pause( false );
			_bonusGauge.Pause( false );
			Singleton<CornerButton>.Ins.SetAction( null, () => {
				if( _stateMachine.CurrentState == State.Pause ) return;
				_stateMachine.SetState( State.Pause );
			}, null, null );
			if( next == State.None ) {
				SoundMan.RequestSE( SoundDefine.SEList.UI_MINIGAME_TIMEUP_STOP );
				UninitGame();
			}
		};
		_stateMachine.Add( State.Pause, begin, update, end );
	}

}
