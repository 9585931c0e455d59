/*
 * Tracks and drives an Animator for a cheer object on layer 0. Update polls AnimState_Cheer each
 * frame and maps its state to the State enum. SetState and CancelAnimation go the other way
 * through GetHash, cross-fading to a fixed state value, and CancelAnimation jumps at once to the
 * resting state reached from the current one.
 */
using UnityEngine;


public class CheerController : MonoBehaviour
{
	public State CurrentState;
	private Animator _animator;
	/// <summary>
	/// Fetched from this GameObject on first use and then cached.
	/// </summary>
	public Animator animator { get { return _animator ?? ( _animator = GetComponent<Animator>() ); } }
	public float transitionDuration = 0.25f;

	public enum State
	{
		_invaild ,
		
		[EnumDisp("収納状態")]Store,
		[EnumDisp("使用中")]Use,
		[EnumDisp("その場で立つ")]Stand,

		[EnumDisp("座る(死角側)")]SitDownDead,
		[EnumDisp("立つ(死角側)")]StandUpDead,
		[EnumDisp("座る(窓側)")]SitDownWindow,
		[EnumDisp("立つ(窓側)")]StandUpWindow,

		[EnumDisp("座る(その場)")]SitDownStay,
		[EnumDisp("立つ(その場)")]StandUpStay,

		[EnumDisp("パズル1")]Pazzle1,
		[EnumDisp("パズル2")]Pazzle2,
		[EnumDisp("パズル3")]Pazzle3,
	}

	void Start()
	{
	}

	void Update()
	{
		CurrentState = GetCurrentMotion();
	}

	State GetCurrentMotion()
	{
		var oState = AnimState_Cheer.GetCurrentState( animator );
		return ParseStateFromAnimState( oState ) ;
	}

	public static State ParseStateFromAnimState( AnimState_Cheer.State state )
	{
		switch ( state )
		{
			// AnimState_Cheer._Invalid and any state not listed here map to Store.
			case AnimState_Cheer.State._Invalid: 			return State.Store ;
			case AnimState_Cheer.State.Base_Layer_Store: 	return State.Store;
			case AnimState_Cheer.State.Base_Layer_Use: 		return State.Use;
			case AnimState_Cheer.State.Base_Layer_hm001_km1010: return State.SitDownDead;
			case AnimState_Cheer.State.Base_Layer_hm001_km1020: return State.StandUpDead;
			case AnimState_Cheer.State.Base_Layer_hm001_km1030: return State.SitDownWindow;
			case AnimState_Cheer.State.Base_Layer_hm001_km1040: return State.StandUpWindow;

			case AnimState_Cheer.State.Base_Layer_hm001_km1221_r001_01: return State.StandUpStay;
			
			case AnimState_Cheer.State.Base_Layer_Stand: return State.Stand;
			case AnimState_Cheer.State.Base_Layer_hm001_km1223_r001_01: return State.SitDownStay;

			case AnimState_Cheer.State.Base_Layer_hm001_km1501_r001_01: return State.Pazzle1;
			case AnimState_Cheer.State.Base_Layer_hm001_km1502_s_r001_01: return State.Pazzle2;
			case AnimState_Cheer.State.Base_Layer_hm001_km1503_r001_01: return State.Pazzle3;
		}

		return State.Store ;
	}

	/// <summary>
	/// Maps each State to a fixed int that is passed to Animator.CrossFade as the state hash;
	/// _invaild, Store and any unlisted value share the same int, so all of them fade to the same
	/// state.
	/// </summary>
	public int GetHash( State state )
	{
		switch ( state )
		{
			case State._invaild: 
				return -1143326479;
				
			case State.Store: 
				return -1143326479;
				
			case State.Use: 
				return 175063250;
				
			case State.Stand: 
				return 540309552;
				
			case State.SitDownDead: 
				return 1025064701;
				
			case State.StandUpDead: 
				return 372534590;
				
			case State.SitDownWindow: 
				return 254762111;
				
			case State.StandUpWindow: 
				return 1081002680;
				
			case State.SitDownStay: 
				return -34910627;
				
			case State.StandUpStay: 
				return -753047845;
				
			case State.Pazzle1: 
				return -19684507;
				
			case State.Pazzle2: 
				return -434527962;
				
			case State.Pazzle3: 
				return -802845725;
		}

		return -1143326479;
	}


	public void SetState( State state )
	{
		// Fades over transitionDuration (0.25 by default) on layer 0, from wherever the animator
		// is.
		animator.CrossFade( GetHash( state ), transitionDuration, 0 );
	}

	//仕組み的にやる以外無かった
	public void CancelAnimation()
	{
		var oCurrentState = GetCurrentMotion();
		var oNextState = GetNextState( oCurrentState );
		// Zero duration makes the switch immediate; for example, during StandUpDead the animator
		// jumps straight to Store.
		animator.CrossFade( GetHash( oNextState ), 0.0f, 0 );
	}

	/// <summary>
	/// StandUpDead and StandUpWindow end in Store, as do _invaild and Store, and every other state
	/// ends in Use.
	/// </summary>
	private State GetNextState( State state )
	{
		switch ( state )
		{
			case State._invaild: 
				return State.Store;
				
			case State.Store: 
				return State.Store;
				
			case State.Use:
				return State.Use;
				
			case State.Stand:
				return State.Use;
				
			case State.SitDownDead:
				return State.Use;
				
			case State.StandUpDead:
				return State.Store;
				
			case State.SitDownWindow:
				return State.Use;
				
			case State.StandUpWindow:
				return State.Store;
				
			case State.SitDownStay:
				return State.Use;
				
			case State.StandUpStay:
				return State.Use;
				
			case State.Pazzle1:
				return State.Use;
				
			case State.Pazzle2:
				return State.Use;
				
			case State.Pazzle3:
				return State.Use;
		}

		return State.Store ;
	}

}
