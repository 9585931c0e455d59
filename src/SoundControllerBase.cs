/*
 * Plays sound data on this object's AudioSource through a state machine that advances once per
 * frame: Idle, Start, Play, Stop, End, then back to Idle, with Controll as a volume ramp that
 * returns to Play. SetData is the entry point. It checks the request against the current state,
 * stores the data, turns its command into either a play request or a direct state change, and
 * stores the caller's callback according to the data's end condition. The shared timer, start
 * volume and fade flag are reset by the begin step of each fading state before use. Subclasses
 * load the clip in SetResource and can react after a stop in RequestNextVoice.
 */
using System;
using UnityEngine;

/// <summary>
/// サウンドコントロールの基底クラス
/// </summary>
[RequireComponent(typeof(AudioSource))]
public abstract class SoundControllerBase : MonoBehaviour, INonPause
{
    /// <summary>
    /// 状態管理の列挙
    /// </summary>
    public enum State
    {
        /// <summary>
        /// 待機
        /// </summary>
        Idle,
        /// <summary>
        /// 開始
        /// </summary>
        Start,
        /// <summary>
        /// 再生中
        /// </summary>
        Play,
        /// <summary>
        /// 音量コントロール
        /// </summary>
        Controll,
        /// <summary>
        /// 止める
        /// </summary>
        Stop,
        /// <summary>
        /// 完全終了
        /// </summary>
        End,
    }

    /// <summary>
    /// Closes the shared generic state machine over State and marks it serializable.
    /// </summary>
    [System.Serializable]
    private class StateMachine : global::StateMachine<State>
    {
    }

    /// <summary>
    /// 現在再生しているデータのタグ
    /// </summary>
    public string soundGroupTag { get; private set; }

    /// <summary>
    /// 現在のデータ
    /// </summary>
    [SerializeField]
    protected SoundMan.SoundData_BaseClass CurrentData;

    /// <summary>
    /// Replaced by a fresh machine in SetupState during Awake; the initializer means CurrentState
    /// has a machine to read even before that.
    /// </summary>
    private StateMachine _StateMachine = new StateMachine();

    /// <summary>
    /// One timer serves the Start, Controll and Stop fades; each of their begin steps sets
    /// LimitTime and resets it.
    /// </summary>
    private GameTimer _Timer = new GameTimer(0, false);

    private AudioSource _Source;

    /// <summary>
    /// Callbacks stored by SetFunction; each is set to null right after it is invoked, so a stored
    /// callback fires only once.
    /// </summary>
    private Action _PlayEndFunc;
    private Action _VolEndFunc;
    private float _StartVolume;
    private bool _IsFade;
    private bool _IsPaused;
    /// <summary>
    /// Set by ExecSoundCommand for a Play command, read by Idle's update and cleared when Idle
    /// ends.
    /// </summary>
    private bool _IsPlayRequest;

    protected bool _IsEnd;
    /// <summary>
    /// True when SetData assigned a caller-supplied clip; End then unloads that clip's audio data.
    /// </summary>
    protected bool _IsSetCustomClip;

    /// <summary>
    /// プレイリクエストが来ているか
    /// </summary>
    public bool IsPlayRequest
    {
        get { return _IsPlayRequest; }
    }

    /// <summary>
    /// タグの取得
    /// </summary>
    public string SoundDataTag
    {
        get
        {
            // Requires CurrentData to be assigned, whereas CurrentName returns an empty string
            // when it is null.
            return CurrentData.soundGroup;
        }
    }

    public int StopID
    {
        get
        {
            return CurrentData.StopID;
        }
    }
    /// <summary>
    /// AudioSourceの取得
    /// </summary>
    public AudioSource Source
    {
        get
        {
            // Caches the lookup; RequireComponent guarantees the component exists.
            _Source = _Source ?? GetComponent<AudioSource>();
            return _Source;
        }
    }
    /// <summary>
    /// 状態取得
    /// </summary>
    public State CurrentState
    {
        get { return _StateMachine.CurrentState; }
    }

    /// <summary>
    /// 現在のデータ名取得
    /// </summary>
    public string CurrentName
    {
        get
        {
            string curname = string.Empty;
            if (CurrentData != null)
            {
                curname = CurrentData.name;
            }
            return curname;
        }
    }

    /// <summary>
    /// サウンドファイルリソースのロード
    /// </summary>
    protected abstract bool SetResource();

    private void Awake()
    {
        SetupState();
    }

    private void Update()
    {
        // Freezing the machine while paused also stops CheckPlayEnd from reading the paused
        // source's isPlaying == false as the clip having finished.
        if (_IsPaused)
        {
            return;
        }

        _StateMachine.UpdateState();
    }

    /// <summary>
    /// ポーズ
    /// </summary>
    public void Pause()
    {
        if (_IsPaused)
        {
            return;
        }
        _IsPaused = true;
        Source.Pause();
    }

    /// <summary>
    /// ポーズ解除
    /// </summary>
    public void Resume()
    {
        if (!_IsPaused)
        {
            return;
        }
        _IsPaused = false;
        Source.UnPause();
    }

    /// <summary>
    /// データのセットから再生開始まで
    /// </summary>
    public void SetData(SoundMan.SoundData_BaseClass data, Action func = null, AudioClip customclip = null)
    {
        // A rejected call still invokes the callback at once, so the caller is not left waiting.
        if (CheckCallError(data))
        {
            if (func != null)
            {
                func();
            }
            return;
        }
        // Only a new Play clears the custom-clip flag, so a Stop or Control call keeps the flag
        // from the earlier Play and End still unloads that clip.
        if (data.command == SoundMan.Command.Play)
        {
            _IsSetCustomClip = false;
        }
        if (customclip != null)
        {
            Source.clip = customclip;
            _IsSetCustomClip = true;
        }

        CurrentData = data;
        // Must run before SetFunction; with EndCondition.None the callback runs immediately, even
        // though a Play only starts sounding on a later Update.
        ExecSoundCommand();
        SetFunction(func);
    }

    private bool CheckCallError(SoundMan.SoundData_BaseClass data)
    {
        // Play is accepted only when Idle with no pending request, and Stop is refused once Stop
        // or End is reached; Control is never refused here.
        if (data.command == SoundMan.Command.Play)
        {
            if (!IsIdle())
            {
                return true;
            }
        }
        if (data.command == SoundMan.Command.Stop)
        {
            if (IsEndState())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// サウンドのタイプ
    /// </summary>
    public SoundMan.DefineType SoundType { get; private set; }
    public void SetSoundType(SoundMan.DefineType soundType)
    {
        SoundType = soundType;
    }

    /// <summary>
    /// 待機状態かどうか
    /// </summary>
    public bool IsIdle()
    {
        if (_StateMachine.CurrentState != State.Idle)
        {
            return false;
        }
        if (_IsPlayRequest)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 完全に終了しているかどうか
    /// </summary>
    public bool IsEndState()
    {
        if (_StateMachine.CurrentState == State.Stop)
        {
            return true;
        }
        if (_StateMachine.CurrentState == State.End)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ステートマシンをセットアップ
    /// </summary>
    private void SetupState()
    {
        _StateMachine = new StateMachine();
        _StateMachine.SetStateMachineName<SoundControllerBase>(this);

        SetupStateIdle();
        SetupStateStart();
        SetupStatePlay();
        SetupStateControll();
        SetupStateStop();
        SetupStateEnd();

        // Entered only after every state has been registered.
        _StateMachine.SetState(State.Idle);
    }

    /// <summary>
    /// 待機
    /// </summary>
    private void SetupStateIdle()
    {
        var state = State.Idle;
        Action begin = () =>
        {
        };

        Action update = () =>
        {
            // The request is cleared by this state's end step, so IsIdle stays false from SetData
            // until the sound is back in Idle.
            if (_IsPlayRequest)
            {
                _StateMachine.SetState(State.Start);
            }
        };

        Action end = () =>
        {
            _IsPlayRequest = false;
        };

        _StateMachine.Add(state, begin, update, end);
    }

    /// <summary>
    /// 開始状態
    /// </summary>
    private void SetupStateStart()
    {
        var state = State.Start;

        Action begin = () =>
        {
            // Play sets the first volume (0 for Fade), so the captured start volume makes the fade
            // run from 0 up to volValue; for example, volValue 0.8 with TimeRate 0.5 gives 0.4.
            Play();
            _IsFade = CurrentData.volType == SoundMan.VolumeControlType.Fade;
            _StartVolume = Source.volume;

            _Timer.LimitTime = _IsFade ? CurrentData.volTime : 0f;
            _Timer.ResetTime();
        };

        Action update = () =>
        {
            _Timer.Update();

            if (_IsFade)
            {
                Source.volume = Mathf.Lerp(_StartVolume, CurrentData.volValue, _Timer.TimeRate);
            }

            // Checked before the move to Play, so a short clip that ends during its fade-in goes
            // straight to Stop.
            if (CheckPlayEnd())
            {
                return;
            }

            // Without a fade the limit is 0, so the move to Play happens on the first update.
            if (_IsFade == false || _Timer.IsTimeUp())
            {
                _StateMachine.SetState(State.Play);
            }
        };

        Action end = () =>
        {
            // The VolEnd callback fires whenever Start is left, whether the fade completed or the
            // state changed early to Stop or Controll.
            if (CurrentData.end == SoundMan.EndCondition.VolEnd)
            {
                if (_VolEndFunc != null)
                {
                    _VolEndFunc();
                    _VolEndFunc = null;
                }
            }

            _IsFade = false;
        };

        _StateMachine.Add(state, begin, update, end);
    }

    /// <summary>
    /// 再生状態
    /// </summary>
    private void SetupStatePlay()
    {
        var state = State.Play;

        Action begin = () =>
        {
        };

        Action update = () =>
        {
            // Looping clips stay here until a Stop or Control command arrives.
            CheckPlayEnd();
        };

        Action end = () =>
        {
        };

        _StateMachine.Add(state, begin, update, end);
    }

    /// <summary>
    /// ボリュームコントロール状態
    /// </summary>
    private void SetupStateControll()
    {
        var state = State.Controll;

        Action begin = () =>
        {
            // Ramps from the current volume to volValue over volTime, always as a fade whatever
            // volType says.
            _StartVolume = Source.volume;

            _Timer.LimitTime = CurrentData.volTime;
            _Timer.ResetTime();
            _IsFade = true;
        };

        Action update = () =>
        {
            _Timer.Update();

            if (_IsFade)
            {
                Source.volume = Mathf.Lerp(_StartVolume, CurrentData.volValue, _Timer.TimeRate);
            }

            if (_IsFade == false || _Timer.IsTimeUp())
            {
                _StateMachine.SetState(State.Play);
            }
        };

        Action end = () =>
        {
            if (CurrentData.end == SoundMan.EndCondition.VolEnd)
            {
                if (_VolEndFunc != null)
                {
                    _VolEndFunc();
                    _VolEndFunc = null;
                }
            }

            _IsFade = false;
        };

        _StateMachine.Add(state, begin, update, end);
    }

    /// <summary>
    /// ストップ状態
    /// </summary>
    private void SetupStateStop()
    {
        var state = State.Stop;

        Action begin = () =>
        {
            // A fading stop moves the volume toward volValue rather than 0; without a fade,
            // SetVolumeAtStop silences the source at once and End follows on the next update.
            _IsFade = CurrentData.volType == SoundMan.VolumeControlType.Fade;
            _StartVolume = Source.volume;

            _Timer.LimitTime = _IsFade ? CurrentData.volTime : 0f;
            _Timer.ResetTime();
        };


        Action update = () =>
        {
            _Timer.Update();

            SetVolumeAtStop();

            if (_IsFade == false || _Timer.IsTimeUp())
            {
                _StateMachine.SetState(State.End);
            }
        };

        Action end = () =>
        {
            // Any callback still stored fires here, so a PlayEnd callback also runs when playback
            // was cut short by a Stop command.
            if (CurrentData.end == SoundMan.EndCondition.VolEnd)
            {
                if (_VolEndFunc != null)
                {
                    _VolEndFunc();
                    _VolEndFunc = null;
                }
            }
            if (_PlayEndFunc != null)
            {
                _PlayEndFunc();
                _PlayEndFunc = null;
            }
            // The subclass hook runs after the callbacks, while the clip is still assigned,
            // because End's cleanup comes a frame later.
            RequestNextVoice();
        };

        _StateMachine.Add(state, begin, update, end);
    }

    /// <summary>
    /// 全て終わって待機状態
    /// </summary>
    private void SetupStateEnd()
    {
        var state = State.End;

        Action begin = () =>
        {
        };

        // All cleanup is done one update after End is entered, and the step ends by switching back
        // to Idle.
        Action update = () =>
        {
            Source.Stop();
            if (_IsSetCustomClip)
            {
                // Only caller-supplied clips are unloaded here; clips loaded through SetResource
                // are left as they are.
                Source.clip.UnloadAudioData();
            }
            _IsSetCustomClip = false;
            
            Source.clip = null;
            _PlayEndFunc = null;
            _VolEndFunc = null;
            _StartVolume = 0;
            _IsFade = false;
            _IsPaused = false;
            _IsPlayRequest = false;
            _StateMachine.SetState(State.Idle);
            _IsEnd = false;
        };

        Action end = () =>
        {
        };

        _StateMachine.Add(state, begin, update, end);
    }

    private bool CheckPlayEnd()
    {
        // isPlaying is false once a non-looping clip finishes or the source is stopped elsewhere;
        // a paused source never gets here, because Update returns early.
        if (Source.isPlaying == false)
        {
            if (CurrentData.end == SoundMan.EndCondition.PlayEnd)
            {
                if (_PlayEndFunc != null)
                {
                    _PlayEndFunc();
                    _PlayEndFunc = null;
                }
            }
            _StateMachine.SetState(State.Stop);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 止めた時の音量変更
    /// </summary>
    private void SetVolumeAtStop()
    {
        if (_IsFade)
        {
            Source.volume = Mathf.Lerp(_StartVolume, CurrentData.volValue, _Timer.TimeRate);
        }
        else
        {
            Source.volume = 0;
        }
    }

    /// <summary>
    /// サウンドのコマンド実行
    /// </summary>
    private void ExecSoundCommand()
    {
        // Cleared first so that a Stop or Control command cannot leave an earlier play request
        // pending.
        _IsPlayRequest = false;
        switch (CurrentData.command)
        {
            case SoundMan.Command.Play:
                _IsPlayRequest = true;
                break;
            case SoundMan.Command.Stop:
                _StateMachine.SetState(State.Stop);
                break;
            case SoundMan.Command.Control:
                _StateMachine.SetState(State.Controll);
                break;
        }
    }

    private void SetFunction(Action func)
    {
        // None runs the callback now; PlayEnd and VolEnd store it for the state that ends the
        // sound or the volume change.
        switch (CurrentData.end)
        {
            case SoundMan.EndCondition.None:
                if (func != null)
                {
                    func();
                }
                break;
            case SoundMan.EndCondition.PlayEnd:
                _PlayEndFunc = func;
                break;
            case SoundMan.EndCondition.VolEnd:
                _VolEndFunc = func;
                break;
        }
    }

    private void Play()
    {
        SetResource();
        Source.loop = CurrentData.loop;
        // For example, "bgm_battle" gives "battle" and "a_b_c" gives "b"; a group with no
        // underscore is used whole.
        soundGroupTag = GetTag();
        Source.volume = GetFirstVolume();
        Source.Play();
    }

    private string GetTag()
    {
        // Returns an empty tag when HasValue reports false.
        if (CurrentData.soundGroup.HasValue() == false)
        {
            return string.Empty;
        }

        if (CurrentData.soundGroup.IndexOf('_') == -1)
        {
            return CurrentData.soundGroup;
        }

        return CurrentData.soundGroup.Split('_')[1];
    }

    private float GetFirstVolume()
    {
        if (CurrentData.volType == SoundMan.VolumeControlType.Fade)
        {
            return 0f;
        }
        // A volValue of 0 counts as unset and gives full volume; for example, 0.5 gives 0.5 and 0
        // gives 1.
        if (CurrentData.volValue != 0f)
        {
            return CurrentData.volValue;
        }
        return 1f;
    }

    /// <summary>
    /// Called at the end of Stop after the callbacks; the base version does nothing.
    /// </summary>
    protected virtual void RequestNextVoice()
    {
    }
}
