/*
 * Runs the dream mini-game tutorial as a per-frame state machine. Open seeds data and enters Init,
 * which shows and resets the game UI; FadeWait then starts an alternation between TutorialInfo,
 * which shows one explanation text, and TutorialAction, which waits for one touch step. Each entry
 * into those two states, other than a return from Pause, advances _curState by one Action value,
 * and that counter picks the text key and the special steps: Action016 is a tap-and-slide bonus
 * phase, and Action017 ends with IsTutorialEnd. Touch targets come from DreamTutorialManager's
 * collision rows, and a new row is loaded as each action step ends.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class DreamTutorialCtrl : UIMonoBehaviour
{
	/// <summary>
	/// AddState increments _curState through this enum's order, so the members double as a step
	/// counter. FadeWait sets it to TutorialAction, which makes the first increment yield
	/// Action001; inserting or reordering members shifts every step.
	/// </summary>
	private enum State
	{
		None,
		Init,
		FadeWait,
		TutorialInfo,
		TutorialAction,
		Action001,
		Action002,
		Action003,
		Action004,
		Action005,
		Action006,
		Action007,
		Action008,
		Action009,
		Action010,
		Action011,
		Action012,
		Action013,
		Action014,
		Action015,
		Action016,
		Action017,
		Action018,
		Action019,
		Action020,
		Pause,
	}

	[Serializable]
	private class StateMachine : StateMachine<State>
	{
	} // class StateMachine

	private DreamPLCtrl _playerCtrl;
	private UIDreamTouchGauge _touchGauge;
	private UIDreamGameTouchEffect _touchEffect;

	private UIDreamGameClearGauge _clearGauge;
	private UIDreamGameClearButton _clearButton;

    private UIDreamGameTextWindow _textWindow;
    private UIDreamGameTimer _timer;
    private UIDreamGameBonusGauge _bonusGauge;
    private UIDreamGameEffect _effect;
    private UIDreamGamePinkPanel _pinkPanel;
	private DreamTutorialUI _tutorialUI;

    private bool _isTouch;
    private bool _isClear;

	/// <summary>
	/// Seconds of bonus phase elapsed while no voice is playing. A bonus reaction voice triggers
	/// only once this exceeds BONUS_INTERVAL, and BonusReaction resets it to zero.
	/// </summary>
	private float _timerVoiceInt;

	/// <summary>
	/// Slide tracking for the bonus phase: the last pointer position, the drag length in pixels
	/// accumulated since the last scored hit, and whether the current press started over a
	/// collider.
	/// </summary>
	private Vector3 _slidePos = Vector3.zero;
	private float _slideLendth;
    private bool _isSlideOK;

    /// <summary>
    /// Holds the current collision row (joint, hit type, posture) for the active touch step, and
    /// the index of the row UpdateCollData reads next.
    /// </summary>
    private DreamTutorialManager.CollData _collData;
    private int _collDataIdx;

	/// <summary>
	/// _nextState is where the running Info or Action state goes when it finishes, and each switch
	/// flips it to the other state so the two alternate. _curState is the step counter, not the
	/// state machine's own state.
	/// </summary>
	private State _nextState;
	private State _curState;

	/// <summary>
	/// Index of the next explanation text; TutorialInfo turns it into a text key and increments it
	/// when it exits other than into Pause.
	/// </summary>
	private int _textIdx;


    /// <summary>
    /// IsTutorialEnd turns true after the clear button animation finishes, IsPauseEnd after
    /// quitting from the pause dialog; Open resets both.
    /// </summary>
    public bool IsTutorialEnd { get; private set; }

    public bool IsPauseEnd { get; private set; }


	private StateMachine _stateMachine = new StateMachine();


	#region UIMonoBehaviour override methods

	/// <summary>
	/// Looks up UI components by path under the parent object (the effect comes from the object
	/// named Canvas), registers the states before naming the state machine, and hides the game UI
	/// until Init shows it again.
	/// </summary>
	private void Awake()
	{
		_tutorialUI = transform.parent.FindChild("TutorialUI_Dream").GetComponent<DreamTutorialUI>();

		_touchGauge = transform.parent.FindChild("DreamModeUI 2/DreamTouchGauge").GetComponent<UIDreamTouchGauge>();
		_touchEffect = transform.parent.FindChild("DreamModeUI 2/DreamTouchEffect").GetComponent<UIDreamGameTouchEffect>();

        _clearGauge = transform.parent.FindChild("DreamModeUI 2/DreamGauge").GetComponent<UIDreamGameClearGauge>();
        _clearButton = transform.parent.FindChild("DreamModeUI 2/ClearButton").GetComponent<UIDreamGameClearButton>();

        _textWindow = transform.parent.FindChild("DreamModeUI 2/TextWindow").GetComponent<UIDreamGameTextWindow>();
		_timer = transform.parent.FindChild("DreamModeUI 2/DreamTimer").GetComponent<UIDreamGameTimer>();
        _bonusGauge = transform.parent.FindChild("DreamModeUI 2/DreamHyperGauge").GetComponent<UIDreamGameBonusGauge>();
		_effect = GameObject.Find("Canvas").GetComponent<UIDreamGameEffect>();
		_pinkPanel = transform.parent.FindChild("DreamModeUI 2/PanelPink").GetComponent<UIDreamGamePinkPanel>();

		// Only these six states get handlers; Action001 to Action020 are never registered and
		// serve only as _curState values.
		SetupStateNone();
		SetupStateInit();
		SetupStateFadeWait();
		SetupStateActionTutorialInfo();
		SetupStateTutorialAction();
		SetupStatePause();

		_stateMachine.SetStateMachineName(this);

		_tutorialUI.gameObject.SetActive(false);
		_touchGauge.gameObject.SetActive(false);
		_touchEffect.gameObject.SetActive(false);
		_clearGauge.gameObject.SetActive(false);
		_clearButton.gameObject.SetActive(false);
		_textWindow.gameObject.SetActive(false);
		_timer.gameObject.SetActive(false);
		_bonusGauge.gameObject.SetActive(false);
	}


	/// <summary>
	/// The player controller is found here rather than in Awake; Open and the Init state use it, so
	/// they rely on Start having run.
	/// </summary>
	private void Start()
	{
		this._playerCtrl = transform.parent.FindChild("PL").GetComponent<DreamPLCtrl>();
	}


	private void Update()
	{
		this._stateMachine.UpdateState();
	}

	#endregion UIMonoBehaviour override methods

	/// <summary>
	/// Starts a run: clears the end flags, loads collision row 0 (which may already change the
	/// posture), switches music, flags DreamMan as in tutorial and enters Init.
	/// </summary>
	public void Open()
	{
		this.IsTutorialEnd = false;
		this.IsPauseEnd = false;

        // Restarting at 0 replays the table from the first row, and UpdateCollData compares
        // against whatever row the previous run left in _collData.
        _collDataIdx = 0;
        UpdateCollData();


        SoundMan.RequestBGM((int)MainSystem.Ins.GetMyRoomBGM(true));

        SoundMan.RequestBGM((int)SoundDefine.BGMList.BGM_MINIGAME_PLAY);
        // Uses the last entry of AcceDataList; Init then activates that accessory and loads its
        // texts by its ID.
        DreamMan.Ins.NowAcceData = DreamMan.Ins.AcceDataList[DreamMan.Ins.AcceDataList.Count - 1];
        DreamMan.Ins.IsTutorial = true;
		_stateMachine.SetState(State.Init);
	}


	/// <summary>
	/// Parks the machine in None and stops the mini-game music. It requests the room BGM only when
	/// its name is not already among the playing BGMs, so a track still playing is not requested
	/// again.
	/// </summary>
	public void Close()
	{
		this._stateMachine.SetState(State.None);

        SoundMan.RequestBGM((int)SoundDefine.BGMList.BGM_MINIGAME_STOP);
        SoundMan.SoundData_BGM backData = SoundMan.Ins.GetBGMCommand((int)MainSystem.Ins.GetMyRoomBGM(false));
        if (!SoundMan.Ins.PlayingBGMs.Contains(backData.name))
        {
            SoundMan.RequestBGM(backData.id);
        }

        DreamMan.Ins.IsTutorial = false;
    }


    /// <summary>
    /// Shared response to a scored tap: shows the line's text, starts its lip and face motion,
    /// requests its voices and lowers the touch gauge once. Anything that reads _touchGauge.Value
    /// afterwards sees the lowered value.
    /// </summary>
    private void TouchAction(DreamTextMan.GameTextData data)
    {
        _textWindow.SetTextWindow(data.Text);
        _playerCtrl.StartLipMotion(data.RipMotSetID, data.RipMotVowel);
        _playerCtrl.PlayFaceMotion(data.FaceMotID);
        SoundMan.RequestVoice(data.VoiceIDs);
        _touchGauge.SubGauge();
    }


    #region TouchMarker

    /// <summary>
    /// With flag true, places the tutorial touch button at the player's dummy touch position and
    /// binds a handler that scores the tap as the given hit type. With false, it moves the button
    /// to the origin. The handler also parks the marker and sets _isTouch, which the default action
    /// step waits for before advancing.
    /// </summary>
    private void SetTouchMarker(bool flag, DreamMan.HitType type = DreamMan.HitType.Good)
    {
        Vector2 pos = (flag) ? _playerCtrl.GetDummyTouchPos() : Vector2.zero;
        _tutorialUI.SetTouchBtnPos(pos);
        _tutorialUI.SetTouchBtnAction(
            () =>　{
                switch(type)
                {
                    case DreamMan.HitType.Bad:
                        TouchBad();
                        break;
                    case DreamMan.HitType.Normal:
                        TouchNormal();
                        break;
                    case DreamMan.HitType.Good:
                        TouchGood();
                        break;
                }
                SetTouchMarker(false);
                _isTouch = true;
            }
        );
    }


    /// <summary>
    /// Good tap: shows the effect and plays the sound at the pointer, adds 10 to the clear gauge
    /// and shows text entry 0. It then adds the touch gauge value to the bonus gauge, and a full
    /// bonus gauge starts the bonus phase.
    /// </summary>
    private void TouchGood()
    {
        _touchEffect.SetEffect(UIDreamGameTouchEffect.Type.Good, Input.mousePosition);
        SoundMan.RequestSE((int) SoundDefine.SEList.UI_MINIGAME_TOUCHGOOD);
        _clearGauge.AddValue(10f);

        TouchAction(DreamTextMan.Ins.LoadGameText[0]);
        _playerCtrl.ChangeStateReaction(false, false);

        // Read after TouchAction has already lowered the touch gauge, so the bonus gain is the
        // value left after this tap.
        _bonusGauge.AddGauge(_touchGauge.Value);
        _touchGauge.SetAddBonusGaugeEffect(false);

        // Checked right after the add, so the tap that fills the gauge is the one that starts the
        // bonus.
        if (_bonusGauge.IsMaxValue())
        {
            InitBonus();
        }
    }


    /// <summary>
    /// Normal tap: shows the effect, plays the sound and shows text entry 1; the only gauge change
    /// is TouchAction's touch-gauge decrease.
    /// </summary>
    private void TouchNormal()
    {
        _touchEffect.SetEffect(UIDreamGameTouchEffect.Type.Normal, Input.mousePosition);
        SoundMan.RequestSE((int) SoundDefine.SEList.UI_MINIGAME_TOUCHNORMAL);
        TouchAction(DreamTextMan.Ins.LoadGameText[1]);
        _playerCtrl.ChangeStateReaction(false, false);
    }


    private void TouchBad()
    {
        _touchEffect.SetEffect(UIDreamGameTouchEffect.Type.Bad, Input.mousePosition);
        SoundMan.RequestSE((int) SoundDefine.SEList.UI_MINIGAME_TOUCHBAD);
        _playerCtrl.ChangeStateReaction(false, false);

        // Checked before TouchAction lowers the gauge. Only a gauge already at zero or below costs
        // the first table row's SubClearAmount and flashes the pink panel; text entry 2 is shown
        // either way.
        if (_touchGauge.Value <= 0)
        {
            _clearGauge.SubValue(DreamMan.Ins.TableDataList[0].SubClearAmount);
            _pinkPanel.SetEffect();
        }
        TouchAction(DreamTextMan.Ins.LoadGameText[2]);
    }

    #endregion TouchMarker


    #region Bonus

    /// <summary>
    /// Copies the row at _collDataIdx into _collData and advances the index; past the table's end
    /// GetCollData returns a default row. If the posture differs from the previous row, the player
    /// switches posture with true as the second argument, whereas Init applies row 0's posture with
    /// false.
    /// </summary>
    private void UpdateCollData()
    {
        // Only an index greater than the row count returns early; an index equal to the count
        // still reads, and gets the default row.
        if (_collDataIdx > DreamTutorialManager.Ins.GetCollDataNum()) { return; }

        DreamTutorialManager.CollData prev = _collData;

        _collData = DreamTutorialManager.Ins.GetCollData(_collDataIdx);
        _collDataIdx++;

        if (_collData.sleepPose != prev.sleepPose)
        {
            _playerCtrl.SetNextPosture(_collData.sleepPose, true);
        }
    }


    private void InitBonus()
    {
        DreamMan.Ins.IsBonus = true;
        // Random.Range on floats can return either end, so the first reaction comes after a
        // varying wait of up to BONUS_INTERVAL seconds.
        _timerVoiceInt = UnityEngine.Random.Range(0f, DreamMan.Ins.BONUS_INTERVAL);
        _effect.SetActive(true);
    }


    /// <summary>
    /// Per-frame bonus input: a press whose ray hits any collider scores a HitBonus, the voice
    /// timer advances only while no voice is playing, and CalcSlide scores extra hits from
    /// dragging.
    /// </summary>
    private void UpdateBonus()
    {
        if (Input.GetMouseButtonDown(0))
        {
            var ray = _playerCtrl.CameraCtrl.GetRay(Input.mousePosition);
            RaycastHit[] hits = Physics.RaycastAll(ray);
            if (hits.Length != 0)
            {
                HitBonus();
            }
        }
        
        if (!SoundMan.Ins.IsPlayVoice)
        { 
            _timerVoiceInt += Time.deltaTime;
        }

        CalcSlide();
    }


    /// <summary>
    /// Leaves the bonus phase: clears the flag, restores the normal face, ends the player's bonus
    /// mode, hides the effect, then requests BGM 64 followed by the normal play BGM.
    /// </summary>
    private void UninitBonus()
    {
        DreamMan.Ins.IsBonus = false;
        _playerCtrl.StartFaceTexBlend(DreamTextMan.FaceType.Normal);
        _playerCtrl.EndBonusModeProc();
        _effect.SetActive(false);
        SoundMan.RequestBGM(64);
        SoundMan.RequestBGM((int) SoundDefine.BGMList.BGM_MINIGAME_PLAY);
    }


    /// <summary>
    /// Each hit adds the first table row's BonusClearAmount to the clear gauge. A reaction voice
    /// follows only when no voice is playing, the player is in its normal state and the timer has
    /// passed BONUS_INTERVAL.
    /// </summary>
    private void HitBonus()
    {
        _clearGauge.AddValue(DreamMan.Ins.TableDataList[0].BonusClearAmount);
        _touchEffect.SetEffect(UIDreamGameTouchEffect.Type.Good, Input.mousePosition);
        _effect.AddParticle();
        SoundMan.RequestSE((int) SoundDefine.SEList.UI_MINIGAME_BONUSTOUCH);

        if (!SoundMan.Ins.IsPlayVoice && _playerCtrl.IsStateNormal() && _timerVoiceInt > DreamMan.Ins.BONUS_INTERVAL)
        {
            BonusReaction();
        }
    }


    /// <summary>
    /// Turns dragging into repeated hits. A press over a collider arms the slide, and while the
    /// button is held the pointer movement is summed. Each time the sum passes the threshold it
    /// scores a HitBonus and restarts at zero; releasing the button disarms it.
    /// </summary>
    private void CalcSlide()
    {
        var ray = _playerCtrl.CameraCtrl.GetRay(Input.mousePosition);
        RaycastHit[] hits = Physics.RaycastAll(ray);

        // The same press also scores through UpdateBonus, so the slide adds hits only beyond that
        // first tap.
        if (Input.GetMouseButtonDown(0) && hits.Length != 0)
        {
		    _slidePos = Input.mousePosition;
		    _slideLendth = 0f;
		    _isSlideOK = true;
	    }

	    if (Input.GetMouseButton(0) && _isSlideOK)
	    {
		    Vector3 subPos = Input.mousePosition - _slidePos;
		    _slideLendth += subPos.magnitude;

		    // The threshold scales with screen width relative to 500 pixels and is truncated to
		    // int. For example, a BONUS_SLIDE_LENGTH of 100 on a 1000-pixel-wide screen gives 200
		    // pixels of drag per hit.
		    int maxLength = (int) (DreamMan.Ins.BONUS_SLIDE_LENGTH * (Screen.width / 500f));

		    if (_slideLendth > maxLength)
		    {
		    	HitBonus();
		    	this._slideLendth = 0f;
		    }

		    // Moving the anchor every frame makes the sum a path length, so back-and-forth rubbing
		    // counts, not just distance from the press.
		    _slidePos = Input.mousePosition;
	    }

	    if (Input.GetMouseButtonUp(0))
	    {
		    _isSlideOK = false;
	    }
    }


    /// <summary>
    /// Plays a random bonus line (text, bonus face, lip and face motion, voice), puts the player
    /// into its reaction state and resets the voice timer.
    /// </summary>
    private void BonusReaction()
    {
        DreamTextMan.GameTextData data = DreamTextMan.Ins.GetRandomGameBonusTextData();
        _textWindow.SetTextWindow(data.Text);
        _playerCtrl.StartFaceTexBlend(DreamTextMan.FaceType.Bonus);
        _playerCtrl.StartLipMotion(data.RipMotSetID, data.RipMotVowel);
        _playerCtrl.PlayFaceMotion(data.FaceMotID);
        SoundMan.RequestVoice(data.VoiceIDs);
        _playerCtrl.ChangeStateReaction(false, false);
        _timerVoiceInt = 0;
    }

    #endregion Bonus


    #region State

	/// <summary>
	/// 非稼働
	/// </summary>
	private void SetupStateNone()
	{
#pragma warning disable 0414
		// Every handler of None is empty; Close parks the machine here so Update does nothing.
		Action initializer = ()　=> {};
		Action executer = () => {};
		Action terminater = () => {};
#pragma warning restore 0414
        _stateMachine.Add(State.None, initializer, executer, terminater);
	}


	/// <summary>
	/// 初期化
	/// </summary>
	private void SetupStateInit()
	{
		// Shows the game UI and resets the player: empty reset callback, normal state, row 0's
		// posture, camera "00", normal face and the current accessory. It loads that accessory's
		// texts, seeds touch gauge 3, clear gauge 60, timer 60 and bonus gauge 10, hides the
		// marker, binds the corner button to Pause and restarts the text index.
		Action initializer = ()　=> {
			this._tutorialUI.gameObject.SetActive(true);

			this._touchGauge.gameObject.SetActive(true);
			this._touchEffect.gameObject.SetActive(true);
			this._clearGauge.gameObject.SetActive(true);
            this._clearButton.gameObject.SetActive(true);
			this._timer.gameObject.SetActive(true);
            this._bonusGauge.gameObject.SetActive(true);
			this._effect.SetActive(false);

			this._playerCtrl.SetResetGameFunc(() => {});
			this._playerCtrl.ChangeStateNormal();
            _playerCtrl.SetNextPosture(_collData.sleepPose, false);
            _playerCtrl.CameraCtrl.PlayCamera("00");
            this._playerCtrl.StartFaceTexBlend(DreamTextMan.FaceType.Normal);
			this._playerCtrl.AcceCtrl.SetActiveAcce(DreamMan.Ins.NowAcceData.ID);
			
            DreamTextMan.Ins.SetTextData(DreamMan.Ins.NowAcceData.ID);
			this._touchGauge.InitGauge(3);
			this._clearGauge.InitValue(60);
			this._clearButton.SetClearButton(UIDreamGameClearButton.Type.None);
			this._timer.SetTimer(60);
			this._bonusGauge.InitGauge(10);

            SetTouchMarker(false);
            CornerButton.Ins.SetAction(null, () => { this._stateMachine.SetState(State.Pause); });

			_textIdx = 0;
		};

		// Init lasts a single update, which moves on to FadeWait.
		Action executer = () => {
			this._stateMachine.SetState(State.FadeWait);
		};

        Action terminater = () => {
		};

        _stateMachine.Add(State.Init, initializer, executer, terminater);
	}


	/// <summary>
	/// フェード待ち
	/// </summary>
	private void SetupStateFadeWait()
	{
#pragma warning disable 0414
		Action initializer = ()　=> {};
#pragma warning restore 0414
        Action executer = () => {
			// Waits for any screen fade to finish. _curState starts at TutorialAction so
			// TutorialInfo's first increment yields Action001, and _nextState makes that first
			// explanation hand over to TutorialAction.
			if (!FadeManager.IsFade)
			{
                _nextState = State.TutorialAction;
				this._curState = State.TutorialAction;
				this._stateMachine.SetState(State.TutorialInfo);
            }
		};
#pragma warning disable 0414
        Action terminater = () => {};
#pragma warning restore 0414

		_stateMachine.Add(State.FadeWait, initializer, executer, terminater);
	}


	/// <summary>
	/// 吹き出し(チュートリアルの説明)表示
	/// </summary>
	private void SetupStateActionTutorialInfo()
	{
		// A return from Pause skips the increment and text reload, so the same explanation
		// continues. Otherwise the key is "mini_00" plus the two-digit index (index 3 gives
		// "mini_0003"), and the corner buttons stay locked while the text shows.
		Action<State> initializer = (State prev) => {

            if (prev == State.Pause) { return; }

			AddState();

			this._tutorialUI.SetText("mini_00" + this._textIdx.ToString("D2"));
			CornerButton.Ins.setButtonsLock(true);
		};
		Action executer = () => {

			if (this._tutorialUI.IsEnd())
			{
				// _nextState flips back to TutorialInfo right after, so the following action step
				// returns here.
				this._stateMachine.SetState(this._nextState);
				this._nextState = State.TutorialInfo;
			}
		};
        // Leaving for Pause keeps the text index and the button lock; any other exit advances the
        // index and unlocks.
        Action<State> terminater = (State next) =>
        {
            if (next == State.Pause) { return; }

            _textIdx++;
            CornerButton.Ins.setButtonsLock(false);
        };
		_stateMachine.Add(State.TutorialInfo, initializer, executer, terminater);
	}


	private void SetupStateTutorialAction()
	{
		// As in TutorialInfo, returning from Pause keeps the current step instead of starting a
		// new one.
		Action<State> initializer = (State prev) => {
            if (prev == State.Pause) { return; }

            InitActionState();
		};
		Action executer = () => {

			UpdateActionState();
		};
		// On exits other than into Pause, the touch gauge is reseeded after two steps (to 1 after
		// Action006, to 11 after Action012) and the next collision row is loaded.
		Action<State> terminater = (State next) => {
            if (next == State.Pause) { return; }
			
			if (_curState == State.Action006)
			{
				_touchGauge.InitGauge(1, false);
			}

			if (_curState == State.Action012)
			{
				_touchGauge.InitGauge(11, false);
			}

            UpdateCollData();
		};
		_stateMachine.Add(State.TutorialAction, initializer, executer, terminater);
	}


	private void SetupStatePause()
	{
		// pre is the interrupted state, and every resume path sets it again, which Info and Action
		// treat as a resume. The quit button ends the bonus if paused during Action016, sets
		// IsPauseEnd, hides the game UI and stops the music, leaving the machine in Pause.
		Action<State> initializer = (State pre) => {

			DialogSystem.ButtonEvents btnEvents = new DialogSystem.ButtonEvents(
				() => {
					this._stateMachine.SetState(pre);
				},
				() => {
                    if (_curState == State.Action016)
                    {
                        UninitBonus();
                    }
					this.IsPauseEnd = true;
					this._tutorialUI.gameObject.SetActive(false);

					this._touchGauge.gameObject.SetActive(false);
					this._touchEffect.gameObject.SetActive(false);
					this._clearGauge.gameObject.SetActive(false);
					this._clearButton.gameObject.SetActive(false);
					this._timer.gameObject.SetActive(false);
					this._bonusGauge.gameObject.SetActive(false);
					this._effect.SetActive(false);

					SoundMan.RequestBGM((int) SoundDefine.BGMList.BGM_MINIGAME_STOP);
				},
				null,
				() => {
					this._stateMachine.SetState(pre);
				}
			);

			Singleton<DialogSystem>.Ins.CreateDialog("dia_1702", btnEvents);

			CornerButton.Ins.SetAction(null, () => {
				this._stateMachine.SetState(pre);
			});

			// Hides the touch button while the dialog is up.
			this._tutorialUI.SetTouchBtnActive(false);
		};
#pragma warning disable 0414
		Action executer = () => {};
#pragma warning restore 0414
        // On any exit, rebinds the corner button to Pause and shows the touch button again unless
        // this step's tap was already made.
        Action<State> terminater = (State next) => {

			CornerButton.Ins.SetAction(null, () => { this._stateMachine.SetState(State.Pause); });
			if (!this._isTouch) { this._tutorialUI.SetTouchBtnActive(true); }
		};
		_stateMachine.Add(State.Pause, initializer, executer, terminater);
	}




	/// <summary>
	/// Advances _curState, then Action016 starts the fever music with its start sound, and
	/// Action017 hides the marker, ends the bonus and clears _isClear. Every other step places the
	/// marker on the current row's joint with its hit type and waits for a tap.
	/// </summary>
	private void InitActionState()
	{
        AddState();

		switch (_curState)
		{
			case State.Action016:
				SoundMan.RequestSE((int) SoundDefine.SEList.UI_MINIGAME_STARTBONUS);
				SoundMan.RequestBGM((int) SoundDefine.BGMList.BGM_MINIGAME_STOP);
				SoundMan.RequestBGM((int) SoundDefine.BGMList.BGM_MINIGAME_FEVER_PLAY);
				break;
			case State.Action017:
				SetTouchMarker(false);
				UninitBonus();
                _isClear = false;
				break;
			default:
                _playerCtrl.SetHitNowPosture(_collData.joint);
                SetTouchMarker(true, _collData.hitType);
                _isTouch = false;
				break;
		}
	}


    private void UpdateActionState()
    {
        switch (_curState)
        {
        // Once the clear gauge is full, switches to TutorialAction rather than TutorialInfo and
        // keeps _nextState on TutorialAction; UpdateBonus still runs in that frame.
        case State.Action016:
            if (_clearGauge.IsMaxValue())
            {
                this._stateMachine.SetState(State.TutorialAction);
                _nextState = State.TutorialAction;
            }
            UpdateBonus();
            break;
        // Shows the Good clear button once the player is back in its normal state, with _isClear
        // making that happen only once. When its animation ends, it records the first table row
        // and a GoodClear result, hides the UI and sets IsTutorialEnd.
        case State.Action017:
            if (_playerCtrl.IsStateNormal() && !_isClear)
            {
                _clearButton.SetClearButton(UIDreamGameClearButton.Type.Good);
                _isClear = true;
            }
            
            if (_clearButton.IsEndAnimation())
            {
                DreamMan.Ins.NowStageData = DreamMan.Ins.TableDataList[0];
                DreamMan.Ins.NowResultType = DreamMan.ResultType.GoodClear;

                this._touchGauge.gameObject.SetActive(false);
                this._touchEffect.gameObject.SetActive(false);
                this._clearGauge.gameObject.SetActive(false);
                this._clearButton.gameObject.SetActive(false);
                this._timer.gameObject.SetActive(false);
                this._bonusGauge.gameObject.SetActive(false);
                this._effect.SetActive(false);
                this.IsTutorialEnd = true;
            }
            break;
        // Advances only after the tap was made, the player is back in its normal state and no
        // voice is playing, so the reaction finishes before the next text.
        default:
            if (_isTouch && _playerCtrl.IsStateNormal() && !SoundMan.Ins.IsPlayVoice)
            {
                this._stateMachine.SetState(_nextState);
                this._nextState = State.TutorialAction;
            }
            break;
        }
    }


	private void AddState()
	{
		_curState++;
	}

    #endregion State
}
