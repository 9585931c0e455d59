/*
 * Tracks a horizontal drag on this UI element. Pointer down switches the state machine to
 * Touching, whose begin records the start X and whose step updates the current X each frame;
 * pointer up returns to Normal, which does nothing. DragDistance is the difference of the two as a
 * fraction of screen width, and Velocity is the last per-frame change in raw pixels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class SwipeEvent : UIMonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private float	_TouchStartPosX		= 0.0f;
	private float	_TouchingPosX		= 0.0f;
	/// <summary>
	/// In pixels per frame, not scaled by screen width, and it keeps its last value after release.
	/// </summary>
	private float	_Velocity			= 0.0f;
	private bool	_IsDrag				= false;
	private float	_DragTime			= 0.0f;


	/// <summary>
	/// タッチ中フラグ
	/// </summary>
	public bool IsTouch
	{
		get { return _StateMachine.CurrentState == State.Touching; }
	}
	public float DragDistance
	{
		// Example on a 1920-pixel-wide screen: start at 480 (0.25) and now at 960 (0.5) gives
		// 0.25; negative values mean leftward.
		get{ return _TouchingPosX - _TouchStartPosX; }
	}
	public float Velocity
	{
		get{ return _Velocity;}
	}
	

	void Awake()
	{
		SetupState();
	}


	void Update()
	{
		_StateMachine.UpdateState();
		if( _IsDrag )
		{
			_DragTime += Time.deltaTime;
		}
	}

	public void OnPointerDown( PointerEventData eventData )
	{
		// The pointer events only switch states; the positions themselves are read from Input each
		// frame.
		_StateMachine.SetState( State.Touching, true, true );
	}
	public void OnPointerUp( PointerEventData eventData )
	{
		_StateMachine.SetState( State.Normal, true, true );
	}


	/// <summary>
	/// ステートのセットアップ
	/// </summary>
	private void SetupState()
	{
		_StateMachine.SetStateMachineName<SwipeEvent>( this );

		SetupStateInit();
		SetupStateNormal();
		SetupStateTouching();

		_StateMachine.SetState( State.Normal, true, true );
	}
	private enum State
	{
		Init,
		Normal,
		Touching
	}
	private class StateMachine : StateMachine<State> {}
	StateMachine _StateMachine = new StateMachine();
	
	private void SetupStateInit()
	{
		State		state	= State.Init;
		Action		begin	= ()=>
		{
		};
		Action		step	= ()=>
		{
		};
		Action		end		= ()=>
		{
		};

		_StateMachine.Add( state, begin, step, end );
	}
	private void SetupStateNormal()
	{
		State		state	= State.Normal;
		Action		begin	= ()=>
		{
		};
		Action		step	= ()=>
		{
		};
		Action		end		= ()=>
		{
		};
		
		_StateMachine.Add( state, begin, step, end );
	}
	private void SetupStateTouching()
	{
		State		state	= State.Touching;
		// Captured by the step lambda and not reset in begin, so a touch's first step measures
		// from the previous touch's last X, or from 0 before any touch.
		float		tmpTouchingPosX = 0.0f;
		Action		begin	= ()=>
		{

			// Dividing by Screen.width maps X to 0..1, so distances do not depend on resolution.
			_TouchStartPosX	= Input.mousePosition.x / Screen.width;
			_TouchingPosX	= Input.mousePosition.x / Screen.width;
		};
		Action		step	= ()=>
		{
			_TouchingPosX	= Input.mousePosition.x / Screen.width;

			_Velocity		= Input.mousePosition.x - tmpTouchingPosX;
			tmpTouchingPosX	= Input.mousePosition.x;
		};
		Action		end		= ()=>
		{
		};

		_StateMachine.Add( state, begin, step, end );
	}
}
