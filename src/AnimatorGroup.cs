/*
 * Drives a body Animator and a face Animator, found as child objects, with one controller and the
 * same play calls, so that body, hair, face and lip layers stay in step. Every Play, CrossFade and
 * CrossFadeInSec overload sends the state to both animators. On layer 0 it also starts the state
 * named with an "_h" suffix on layer 1. Each call first goes through CheckCurrentMotionSet, which
 * records the last state name per layer and, when IsReplayOnSameMotion is set, forces a repeated
 * name to restart from time 0. SetAnimation swaps in an override controller and replays what was
 * playing at the saved times.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// 本体と表情を同じアニメーターで制御できるようにするクラス
/// </summary>
public class AnimatorGroup : MonoBehaviour
{
	//アニメーションリソースパス
	private const string ResourcePath = "Animations/" ;

	/// <summary>
	/// The values double as animator layer indices: the int layer passed to Play is cast to this
	/// enum, so 0 is Body, 1 Hair, 2 Face and 3 Lip, and _Num (4) bounds the per-layer loops and
	/// arrays.
	/// </summary>
	public enum Layer
	{
		Body = 0,
		Hair,
		Face,
		Lip,
		_Num,
	}

	/// <summary>
	/// When true, Update pins both "null" children to the body one's starting local position every
	/// frame.
	/// </summary>
	public bool IsFixNullPosition = true ;

	public Animator BodyAnimator { get; private set ; }
	public Animator FaceAnimator { get; private set ; }

	public Transform BodyTransform { get; private set; }
	public Transform FaceTransform { get; private set; }
	public Transform BodyNullTransform { get; private set; }
	public Transform FaceNullTransform { get; private set; }

	/// <summary>
	/// These hold the last state name recorded per layer by CheckCurrentMotionSet, and they are
	/// serialized so they show in the Inspector.
	/// </summary>
	[DisableAttribute()]
	[SerializeField]
	private string _CurrentBodyMotionName ;
	public string CurrentBodyMotionName
	{	
		get { return _CurrentBodyMotionName ; }
		private set { _CurrentBodyMotionName = value ; }
	}

	[SerializeField]
	[DisableAttribute()]
	private string _CurrentHairMotionName ;
	public string CurrentHairMotionName
	{	
		get { return _CurrentHairMotionName ; }
		private set { _CurrentHairMotionName = value ; }
	}

	[DisableAttribute()]
	[SerializeField]
	private string _CurrentFaceMotionName ;
	public string CurrentFaceMotionName
	{	
		get { return _CurrentFaceMotionName ; }
		private set { _CurrentFaceMotionName = value ; }
	}

	[SerializeField]
	[DisableAttribute()]
	private string _CurrentLipMotionName ;
	public string CurrentLipMotionName
	{	
		get { return _CurrentLipMotionName ; }
		private set { _CurrentLipMotionName = value ; }
	}

	/// <summary>
	/// Awake gives this controller to both animators through GetAnimator, and it is the base of
	/// OverrideController.
	/// </summary>
	[SerializeField]
	private RuntimeAnimatorController AnimatorController ;
	/// <summary>
	/// It is created on the first SetAnimation call and reused afterwards, with its clips replaced
	/// by name.
	/// </summary>
	private AnimatorOverrideController OverrideController ;
	/// <summary>
	/// Holds the motion names accepted by the last SetAnimation call, after filtering against the
	/// controller's clips.
	/// </summary>
	private List<string> _SetMotionNameList = new List<string>();
	/// <summary>
	/// Holds the starting local position of the body's "null" child, captured in Awake and
	/// reapplied by Update.
	/// </summary>
	private Vector3 DefaultNULLPostion = new Vector3() ;

	/// <summary>
	/// Read by CheckCurrentMotionSet; when false, a repeated name still plays with the caller's
	/// normalizedTime.
	/// </summary>
	[HeaderAttribute("同一モーション再生時に最初から再生するか")]
	[SerializeField]
	private bool IsReplayOnSameMotion ;

	[SerializeField]
	AnimationClip _AnimClip = null;

	/// <summary>
	/// Looks up the body and face children, their "null" children and their animators, then clears
	/// every recorded motion name so no earlier name counts as a repeat.
	/// </summary>
	private void Awake()
	{
		BodyTransform = GetBodyTransform();
		FaceTransform = GetFaceTransform();
		BodyNullTransform 	= BodyTransform.FindChild( "null" ) ;
		FaceNullTransform 	= FaceTransform.FindChild( "null" ) ;

		BodyAnimator = GetAnimator( BodyTransform ) ;
		FaceAnimator = GetAnimator( FaceTransform ) ;

		DefaultNULLPostion = BodyNullTransform.localPosition ;

		CurrentBodyMotionName = string.Empty ;
		CurrentFaceMotionName = string.Empty ;
		CurrentHairMotionName = string.Empty ;
		CurrentLipMotionName = string.Empty ;
	}

	private void Update()
	{
		// Both children get the body's starting position, not each its own.
		if ( IsFixNullPosition ){
			BodyNullTransform.localPosition = DefaultNULLPostion ;
			FaceNullTransform.localPosition = DefaultNULLPostion ;
		}
	}

	/// <summary>
	/// Tries the children "hm101" then "hm102" (the loop appends 1 and 2) and returns the first one
	/// found; if neither exists it logs an error and returns null.
	/// </summary>
	private Transform GetFaceTransform()
	{
		for ( int i = 1; i <= 2; ++i )
		{
			var oRet = GetComponent<Transform>().FindChild( "hm10"+ i );
			if ( oRet )
			{
				return oRet ;
			}
		}

		Debug.LogError( "GetFaceTransform Transformが見つかりませんでした" );
		return null ;
	}

	/// <summary>
	/// Uses the same search as GetFaceTransform, with "hm001" and "hm002".
	/// </summary>
	private Transform GetBodyTransform()
	{
		for ( int i = 1; i <= 2; ++i )
		{
			var oRet = GetComponent<Transform>().FindChild( "hm00"+ i );
			if ( oRet )
			{
				return oRet ;
			}
		}

		Debug.LogError( "GetBodyTransform Transformが見つかりませんでした" );
		return null ;
	}

	/// <summary>
	/// Returns the transform's Animator after giving it AnimatorController and AlwaysAnimate
	/// culling, so it keeps animating off screen. A null transform logs an error and yields null,
	/// which the play methods check for.
	/// </summary>
	private Animator GetAnimator( Transform transform )
	{
		if ( transform == null )
		{
			Debug.LogError( "GetAnimator tranformがnullでした" );
			return null ;
		}
		
		var oAnimator = transform.GetComponent<Animator>() ;
		oAnimator.runtimeAnimatorController = AnimatorController ;
		oAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate ;
		return oAnimator ;
	}

	/// <summary>
	/// setup済みのアニメーションリストを使って再生する
	/// </summary>
	public void Play( string stateName, int layer, float normalizedTime)
	{
		// If the replay flag is set and this layer already recorded stateName, the given time is
		// dropped and playback restarts at 0; otherwise the name is recorded and the caller's time
		// stands.
		if ( CheckCurrentMotionSet( stateName , ( Layer )layer) )
		{
			normalizedTime = 0f ;
		}
		
		if ( BodyAnimator != null )
		{
			BodyAnimator.Play( stateName , layer , normalizedTime ) ;
		}
		if ( FaceAnimator != null )
		{
			FaceAnimator.Play( stateName , layer , normalizedTime ) ;
		}

		// Layer 0 drives the hair layer too: Play("walk", 0, t) also plays "walk_h" on layer 1 at
		// the same t, and that inner call uses layer 1, so it does not recurse further.
		if ( layer == 0 )
		{
			var oHstateName = stateName + "_h";
			Play( oHstateName , 1, normalizedTime );
			CheckCurrentMotionSet( oHstateName , Layer.Hair );
		}
	}
	
	/// <summary>
	/// setup済みのアニメーションリストを使って再生する
	/// </summary>
	public void Play( string stateName, int layer)
	{
		// A repeated name under the replay flag is routed to the overload with time 0. For
		// example, with the flag on and "walk" recorded for Body, Play("walk", 0) calls
		// Play("walk", 0, 0f), so both animators restart "walk" and "walk_h" from the start.
		if ( CheckCurrentMotionSet( stateName , ( Layer )layer) )
		{
			Play( stateName, layer, 0f );
			return;
		}
		
		if ( BodyAnimator != null )
		{
			BodyAnimator.Play( stateName , layer ) ;
		}
		if ( FaceAnimator != null )
		{
			FaceAnimator.Play( stateName , layer ) ;
		}

		if ( layer == 0 )
		{
			var oHstateName = stateName + "_h";
			Play( oHstateName, 1 );
			CheckCurrentMotionSet( oHstateName , Layer.Hair );
		}
	}

	/// <summary>
	/// setup済みのアニメーションリストを使って再生する
	/// </summary>
	public void CrossFade( string stateName, float transitionDuration, int layer, float normalizedTime)
	{
		// Follows the same replay rule as Play: a repeated name under the flag fades in from time
		// 0.
		if ( CheckCurrentMotionSet( stateName , ( Layer )layer) )
		{
			normalizedTime = 0f ;
		}
		
		if ( BodyAnimator != null )
		{
			BodyAnimator.CrossFade( stateName , transitionDuration , layer , normalizedTime ) ;
		}
		if ( FaceAnimator != null )
		{
			FaceAnimator.CrossFade( stateName , transitionDuration , layer , normalizedTime ) ;
		}
		
		// As with Play, layer 0 also cross-fades the "_h" state on layer 1 with the same duration
		// and time.
		if ( layer == 0 )
		{
			var oHstateName = stateName + "_h";
			CrossFade( oHstateName , transitionDuration , 1, normalizedTime);
			CheckCurrentMotionSet( oHstateName , Layer.Hair );
		}
	}
	
	/// <summary>
	/// setup済みのアニメーションリストを使って再生する
	/// </summary>
	public void CrossFade( string stateName, float transitionDuration, int layer)
	{
		// A repeat is sent to the overload with time 0 rather than faded without a time.
		if ( CheckCurrentMotionSet( stateName , ( Layer )layer) )
		{
			CrossFade( stateName, transitionDuration , layer, 0f);
			return;
		}
		
		if ( BodyAnimator != null )
		{
			BodyAnimator.CrossFade( stateName , transitionDuration , layer ) ;
		}
		if ( FaceAnimator != null )
		{
			FaceAnimator.CrossFade( stateName , transitionDuration , layer ) ;
		}
		
		if ( layer == 0 )
		{
			var oHstateName = stateName + "_h";
			CrossFade( oHstateName , transitionDuration , 1);
			CheckCurrentMotionSet( oHstateName , Layer.Hair );
		}
	}

	/// <summary>
	/// setup済みのアニメーションリストを使って再生する
	/// </summary>
	public void CrossFadeInSec( string stateName, float transitionSec, int layer, float normalizedTime)
	{
		// Mirrors CrossFade, but passes transitionSec to each animator's CrossFadeInSec.
		if ( CheckCurrentMotionSet( stateName , ( Layer )layer) )
		{
			normalizedTime = 0f ;
		}
		
		if ( BodyAnimator != null )
		{
			BodyAnimator.CrossFadeInSec( stateName , transitionSec , layer , normalizedTime ) ;
		}
		if ( FaceAnimator != null )
		{
			FaceAnimator.CrossFadeInSec( stateName , transitionSec , layer , normalizedTime ) ;
		}
		
		if ( layer == 0 )
		{
			var oHstateName = stateName + "_h";
			CrossFadeInSec( oHstateName , transitionSec , 1, normalizedTime);
			CheckCurrentMotionSet( oHstateName , Layer.Hair );
		}
	}
	
	/// <summary>
	/// setup済みのアニメーションリストを使って再生する
	/// </summary>
	public void CrossFadeInSec( string stateName, float transitionSec, int layer)
	{
		if ( CheckCurrentMotionSet( stateName , ( Layer )layer) )
		{
			CrossFadeInSec( stateName, transitionSec , layer, 0f);
			return;
		}
		
		if ( BodyAnimator != null )
		{
			BodyAnimator.CrossFadeInSec( stateName , transitionSec , layer ) ;
		}
		if ( FaceAnimator != null )
		{
			FaceAnimator.CrossFadeInSec( stateName , transitionSec , layer ) ;
		}
		
		if ( layer == 0 )
		{
			var oHstateName = stateName + "_h";
			CrossFadeInSec( oHstateName , transitionSec , 1);
			CheckCurrentMotionSet( oHstateName , Layer.Hair );
		}
	}

	/// <summary>
	/// Turns the Lip layer (index 3) fully on or off on the face animator only; the body animator's
	/// weight is left as it is.
	/// </summary>
	public void SetLipLayer( bool value )
	{
		if ( FaceAnimator == null )
		{
			return ;
		}

		FaceAnimator.SetLayerWeight( (int)Layer.Lip, value ? 1f : 0f ) ;
	}

	/// <summary>
	/// Order matters here: GetPlayData must run before the controller swap and Rebind, which drop
	/// what was playing, and SetPlayData afterwards restores each layer's state and time.
	/// </summary>
	public void SetAnimation( params string[] motions )
	{
		var cPlayData = GetPlayData();

		if ( OverrideController == null )
		{
			OverrideController = new AnimatorOverrideController();
			OverrideController.runtimeAnimatorController = AnimatorController;					
		}

		// Keeps only names that exist as clips in the controller, without duplicates; for example,
		// motions {"a","x","a"} with controller clips {"a","b"} leaves {"a"}.
		var motionArray = OverrideController.animationClips.Select( c => c.name ).Intersect( motions ).ToArray();
		

		_SetMotionNameList.Clear();
		_SetMotionNameList.AddRange( motionArray );

		//StateMachineと同じ名前でAnimationClipを登録しておく
		var animations = LoadAnimationClip( motionArray );	
		foreach( var anim in animations )
		{
			// Each loaded clip replaces the controller clip of the same name, and a name whose
			// clip failed to load keeps the controller's own clip.
			OverrideController[anim.name] = anim;
		}
		Debug.Log( BodyAnimator.hasTransformHierarchy );
		Debug.Log( BodyAnimator.hasTransformHierarchy );
		// Both animators share one override controller, so body and face see the same clip set.
		BodyAnimator.runtimeAnimatorController = OverrideController;	
		FaceAnimator.runtimeAnimatorController = OverrideController;	
		FaceAnimator.Rebind();
		BodyAnimator.Rebind();

		SetPlayData( cPlayData );
	}

	/// <summary>
	/// 全モーションを登録
	/// </summary>
	public void SetAnimationAll()
	{
		// Requests every clip name of the base controller, so the intersection in SetAnimation
		// keeps them all.
		var motions = AnimatorController.animationClips.Select( c => c.name ).ToArray();
		SetAnimation( motions );
	}

	private string GetStateName( AnimationClip anim )
	{
		// A name ending in "h1" loses its last character, so "walk_h1" becomes "walk_h"; any other
		// name is returned unchanged.
		if ( anim.name.EndsWith( "h1" ) )
		{
			return anim.name.Substring( 0 , anim.name.Length - 1 ) ;
		}

		return anim.name ;
	}


	//登録しているモーションの名前
	//再生時にモーションが同じか確認して、同じだったら最初から再生する
	private bool CheckCurrentMotionSet( string motionname , Layer layer )
	{
		//フラグが立っていれば同一モーションを最初から再生する
		if ( IsReplayOnSameMotion )
		{
			// On a match the stored name already equals motionname, so skipping the recording
			// below changes nothing.
			if ( GetMotionNameByLayer( layer ) == motionname )
			{
				return true ;
			}
		}

		// Any call that is not a repeat records the name, so the next call with the same name on
		// this layer will match.
		SetCurrentMotionName( motionname , layer) ;
		return false;
	}

	private void SetCurrentMotionName( string motionname , Layer layer )
	{
		switch ( layer )
		{
			case Layer.Body: CurrentBodyMotionName = motionname ; break ;
			case Layer.Hair: CurrentHairMotionName = motionname ; break ;
			case Layer.Face: CurrentFaceMotionName = motionname ; break ;
			case Layer.Lip: CurrentLipMotionName = motionname ; break ;
			// A layer outside Body to Lip, including _Num, only logs an error, and nothing is
			// recorded.
			default: Debug.LogError( "未定義のlayerです " + layer.ToString() ); break ;
		}
	}

	private string GetMotionNameByLayer( Layer layer )
	{
		switch ( layer )
		{
			case Layer.Body: return CurrentBodyMotionName ;
			case Layer.Hair: return CurrentHairMotionName ;
			case Layer.Face: return CurrentFaceMotionName ;
			case Layer.Lip: return CurrentLipMotionName ;
			default: Debug.LogError( "未定義のlayerです " + layer.ToString() ); break ;
		}

		return string.Empty ;
	}

	/// <summary>
	/// モーション名から読み込みを行う
	/// </summary>
	private AnimationClip[] LoadAnimationClip( string[] motions )
	{
		var animationClips = new List<AnimationClip>();

		foreach( var motion in motions )
		{
			// Clips that AnimationLoader.Load returns null for are skipped, so the result can be
			// shorter than motions and its indices need not line up with them.
			var clip = AnimationLoader.Load( motion );
			if( clip == null )
			{
				continue;
			}

			animationClips.Add( clip );
		}

		return animationClips.ToArray() ;
	}

	/// <summary>
	/// モーションリプレイ
	/// </summary>/
	private void Replay()
	{
		//全レイヤーをリプレイ
		for ( int i = 0; i < (int)Layer._Num; ++i )
		{
			// Replays every layer that has a recorded name through the two-argument Play; with
			// IsReplayOnSameMotion set, the names match and each layer restarts at 0.
			string oMotionName = GetMotionNameByLayer( (Layer)i );

			//モーションが登録されてなかったら何もしない
			if ( !StringExtensions.HasValue( oMotionName ) )
			{
				continue;
			}

			Play( oMotionName, i );
		}

	}

	/// <summary>
	/// Snapshots each layer's recorded name and the body animator's NormalizeTime for that layer
	/// index, then clears the name so the replay in SetPlayData is not caught by the same-motion
	/// rule, which would reset the time to 0. Face times are not read; the body's times serve both
	/// animators.
	/// </summary>
	private KeyValuePair<string, float>[] GetPlayData()
	{
		var playdata = new KeyValuePair<string, float>[(int) Layer._Num];

		for ( int i = 0; i < (int)Layer._Num; ++i )
		{
			var oMotionName = GetMotionNameByLayer( (Layer)i );
			var oNormalizedTime = BodyAnimator.NormalizeTime( i );
			playdata[i] = new KeyValuePair<string, float>( oMotionName, oNormalizedTime );
			SetCurrentMotionName( string.Empty, (Layer)i);
		}

		return playdata;
	}

	private void SetPlayData( KeyValuePair<string, float>[] playdata )
	{
		for ( int i = 0; i < playdata.Length; ++i )
		{
			// A layer with no saved name is left idle.
			if ( !StringExtensions.HasValue( playdata[i].Key ) )
			{
				continue;
			}

			// Clearing again keeps the saved time when the replay flag is set. For example, entry
			// 0 "walk" at 0.4 also plays "walk_h" on layer 1 and records it, so without this step
			// entry 1 "walk_h" would match and restart at 0 instead of its own saved time.
			SetCurrentMotionName( string.Empty, (Layer)i );
			Play( playdata[i].Key, i, playdata[i].Value );
		}
	}
}
