/*
 * Plays the timer animation that marks the passing of a time zone, driven by a three-state machine
 * that starts in Hide, which deactivates the object. Display plays a sound, switches to the
 * Display state and reactivates the object, then picks an animation from the current time zone.
 * Each frame it polls the animator until it reaches "TimerDisabled". At that point it advances
 * MainSystem's time zone, runs at most one pending event check, and returns to Hide, which callers
 * can poll through IsHide.
 */
using System;
using UnityEngine;

/// <summary>
/// タイマー演出
/// </summary>
public class TimerEffect :  UIMonoBehaviour
{
	public const string Path = "Prefabs/Effects/TimerEffect";

	private Animator _Anim;
	private UIAnimatorFlag _AnimFlag;

	private enum State
	{
		Init,
		Display,
		Hide,
	}

	[Serializable]
	private class StateMachine : global::StateMachine< State > { }
	private StateMachine _StateMachine = new StateMachine();

	private void Awake()
	{
		_Anim = this.GetDeepChildComponent< Animator >( "TimerMain" ) ;
		_AnimFlag = this.GetDeepChildComponent< UIAnimatorFlag >( "TimerMain" );

		SetupState() ;
	}

	private void Update()
	{
		_StateMachine.UpdateState() ;
	}

	public void Display()
	{
		SoundMan.RequestSE( SoundDefine.SEList.UI_TIMEPASS_PLAY ) ;

		_StateMachine.SetState( State.Display ) ;
	}

	public bool IsHide()
	{
		return ( _StateMachine.CurrentState == State.Hide ) ;
	}

  private void SetupState()
	{
		_StateMachine.SetStateMachineName<TimerEffect>( this, string.Empty );

		SetupStateInit() ;
		SetupStateDisplay() ;
		SetupStateHide() ;

		_StateMachine.SetState( State.Hide ) ;
	}

	private void SetupStateInit()
	{
		var s = State.Init ;
		Action begin = () =>
		{
		} ;
		Action update = () =>
		{
		} ;
		Action end = () =>
		{
		} ;

		_StateMachine.Add( s, begin, update, end ) ;
	}

	private void SetupStateDisplay()
	{
		var s = State.Display ;
		Action begin = () =>
		{
			gameObject.SetActive( true ) ;

			// animationスロット
			var rot = string.Empty ;
			// 時間経過前
			if( Singleton<MainSystem>.Ins.TimeZoneNow == default( MainSystem.TimeZone ) ) 
			{
				rot = "TimerRotNoon" ;
			}
			// 夜経過時
			else if( Singleton<MainSystem>.Ins.TimeZoneNow == MainSystem.TimeZone.Afternoon )
			{
				rot = "TimerRotNight" ;
			}
			// 朝経過時
			else if( Singleton<MainSystem>.Ins.TimeZoneNow == MainSystem.TimeZone.Night ) 
			{
				rot = "TimerRotMorning" ;
			}

			_Anim.Play(
				rot,
				0, 0.0f
			) ;
		} ;
		Action update = () =>
		{
			// UIAnimatorFlag is raised from the animation; clearing it right away makes the stop
			// sound play once per raise.
			if( _AnimFlag.Flag ) 
			{
				SoundMan.RequestSE( SoundDefine.SEList.UI_TIMEPASS_STOP ) ;
				_AnimFlag.FlagOff() ;
			}

	    // 必要に応じてアニメー終了を合図としてメッセージ処理
			if( _Anim.IsName( "TimerDisabled" ) == true ) 
			{
				// The time zone advances before the event check, so the check sees the new zone.
				// The state then changes to Hide, which deactivates the object and stops its
				// Update calls until Display is called again.
				Singleton<MainSystem>.Ins.ProgressTimeZone( false );

				// 時間帯変化後の検査処理
				ExecuteEventIfExist();

				_StateMachine.SetState( State.Hide ) ;
			}

		} ;
		Action end = () =>
		{
		} ;

		_StateMachine.Add( s, begin, update, end ) ;
	}

  private void SetupStateHide()
	{
		var s = State.Hide ;
		Action begin = () =>
		{
			gameObject.SetActive( false ) ;
		} ;
		Action update = () =>
		{
		} ;
		Action end = () =>
		{
		} ;

		_StateMachine.Add( s, begin, update, end ) ;
	}

	/// <summary>
	/// Checked in priority order: a pending visit request suppresses every event, and a scenario
	/// auto event is tried before a present event. Only the first check that reports true stops the
	/// chain.
	/// </summary>
	private void ExecuteEventIfExist()
	{
		// 訪問リクエスト中はイベントを発生させない
		if( Singleton<VisitTableMan>.Ins.IsNowRequestVisit() == true ) 
		{
			return ;
		}

		// シナリオ自動反応
		if( Singleton<ScenarioMan>.Ins.CheckReserveAutoEvent() ) 
		{
			Debug.Log( "シナリオ自動イベント発生" ) ;
      return ;
		}
		
		// プレゼント
		if( Singleton<MonitorPresentMan>.Ins.CheckReserveEvent()) 
		{
			Debug.Log( "プレゼントイベント発生" ) ;
			return ;
		}
	}

	private int ToNextTimeZoneInt()
	{
		switch( Singleton<MainSystem>.Ins.TimeZoneNow ) 
		{
		case MainSystem.TimeZone.Morning:
			return 2;
		case MainSystem.TimeZone.Night:
			return 0;
		default:
			return 0;
		}
	}
}
