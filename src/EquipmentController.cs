/*
 * Controls one equipment item placed under a character joint: its Animator, its renderers and
 * whether it is shown. Awake takes the object's name and its parent joint's name as its identity
 * and uses both to look up the item's ItemMotionInfo entry. It then builds a state machine that
 * moves from Init to NonActive. Activate picks Active_DispChange or Active_AnimEvent by motion
 * type, and that state decides how PlayAnimatoin and StartAnimation behave. Each frame, Update
 * steps the states and reapplies renderer visibility; while a display change is pending, it also
 * watches the body motion's normalized time to swap named sub-parts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class EquipmentController : MonoBehaviour, ISceneEventHandler
{

	/// <summary>状態クラス</summary>
	[Serializable]
	private class StateMachine : StateMachine<State>
	{
	}

	/// <summary>状態</summary>
	private enum State
	{
		Init,

		NonActive,

		Active_DispChange,
		Active_AnimEvent,
	}

	private StateMachine _StateMachine;

	/// <summary>状態管理クラス</summary>
	private StateMachine stateMachine
	{
		get { return _StateMachine ?? (_StateMachine = new StateMachine()); }
	}


	private const string DefaultAnimation = "DefalutState";

	public string EquipName { get; private set; }			// 装備名「Shirt01」など
	public string JointName { get; private set; }			// 関節名「j_clavicle_l」など

	private string _DispOnObject = string.Empty;				// 表示オン対象、なしはString.Empty
	private string _DispOffObject = string.Empty;				// 表示オフ対象、なしは	String.Empty

	private string _TargetMotionName = string.Empty;

	/// <summary>Animatonエディターのイベントに表示オフの表示を持たせる</summary>
	public bool IsVisibleAtAnimation { get; private set; }

	/// <summary>最終的に表示しているかしていないか。表示しているならtrue</summary>
	public bool IsVisible { get; private set; }		

	private Animator _Animator;
	private AnimatorGroup CharactorAnimator;
	private MonitorPlayerController _Player;
	private ItemMotionInfo.ItemInfo CurrentItemInfo;		// このコントローラーを使用しているアイテムの情報

	private Renderer[] ModelRenderers;

	private float _DispChangeTiming;
	public bool IsRunDispChange { get; private set; }
	/// <summary>
	/// _IsRequestDispChange stays true after the change fires while IsRunDispChange drops to false;
	/// IsDispChanged tests that pair.
	/// </summary>
	private bool _IsRequestDispChange;

	private string motionname = string.Empty;

	private void Awake()
	{
		motionname = DefaultAnimation;

		// Name and joint must be read before GetItemInfo, and SetupState runs last because Init
		// calls SetDisp, which needs ModelRenderers.
		EquipName = gameObject.name;
		JointName = gameObject.transform.parent.name;

		_Animator = gameObject.GetComponent<Animator>();
		if (_Animator != null)
		{
			_Animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			_Animator.Rebind();
		}
		CharactorAnimator = GetComponentInParent<AnimatorGroup>();

		ModelRenderers = GetComponentsInChildren<Renderer>(true);

		IsRunDispChange = false;

		IsVisibleAtAnimation = true;
		IsVisible = true;

		GetItemInfo();

		SetupState();
	}

	private void Update()
	{
		stateMachine.UpdateState();

		// Visibility is reapplied every frame before DispCheckUpdate, so changes to scene focus or
		// player visibility take effect without any event.
		CheckVisible();

		if (!IsRunDispChange)
			return;

		DispCheckUpdate();
	}

	public void SetDispChangeData(string motion, float Timing, string Onparts, string Offparts)
	{
		IsRunDispChange = true;
		_IsRequestDispChange = true;
		_DispChangeTiming = Timing;
		_DispOnObject = Onparts;
		_DispOffObject = Offparts;
		_TargetMotionName = motion;
	}

	public void ResetDispChangeData()
	{
		// Clearing both flags and both part names makes every renderer follow IsVisible again;
		// _TargetMotionName is kept and is only read again after the next SetDispChangeData.
		IsRunDispChange = false;
		_IsRequestDispChange = false;
		_DispChangeTiming = 0;
		_DispOnObject = string.Empty;
		_DispOffObject = string.Empty;

		// 状態を見て表示非表示
		CheckVisible();
	}

	// アクティベート
	public void Activate()
	{
		// Calls are ignored once the item is already active, and an _InVaild item stays in its
		// current state.
		if (stateMachine.CurrentState == State.Active_AnimEvent)
			return;
		if (stateMachine.CurrentState == State.Active_DispChange)
			return;

		switch (CurrentItemInfo._MotionType)
		{
			case ItemMotionInfo.MotionType._InVaild:
				break;
			case ItemMotionInfo.MotionType.DispChange:
				stateMachine.SetState(State.Active_DispChange, true, true);
				break;
			case ItemMotionInfo.MotionType.AnimEvent:
				stateMachine.SetState(State.Active_AnimEvent, true, true);
				break;
		}
	}

	// 非アクティベート
	public void Deactivate()
	{

		// モーションからイベントを受け取る機能も止める。
		stateMachine.SetState(State.NonActive, true, true);
	}

	// モーションから呼び出されたMonoBehavior.SendMessageによるアニメーション開始
	public void StartAnimation(string motion)
	{
		if (stateMachine.CurrentState != State.Active_AnimEvent)              // monoBehavior.SendMeesageを受け付けるのはイベントのみにする。
			return;

		// A zero-length crossfade switches the motion at once, and the coroutine shows the item on
		// the next frame rather than in this call.
		_Animator.CrossFade(motion, 0);
		motionname = motion;
		StartCoroutine(ChangeVisibleAfter1Frame());
	}

	private IEnumerator ChangeVisibleAfter1Frame()
	{
		yield return null;
		SetDisp(true);
	}

	// モーションから呼び出されたMonoBehavior.SendMessageによるアニメーション終了
	public void EndAnimation()
	{
		// PlayAnimationしてAnimatorの設定を出ているので、Animationを外されている場合元の状態のMeshを表示する
		stateMachine.ReloadState(true);
	}

	// 神から呼び出された再生
	public void PlayAnimatoin(string motion)
	{
		if (_Animator == null)
			return;
		if (!CanPlayMotion())                                      // 再生可能条件が立っていなければ何もしない
			return;

		// 状態を見て表示非表示
		if (stateMachine.CurrentState == State.Active_DispChange)
			SetDisp(true);

		// モーション開始
		_Animator.CrossFade(motion, 0);
		motionname = motion;
	}

	/// <summary>
	/// このコントローラーで再生できるかどうか
	/// </summary>
	/// <returns></returns>
	private bool CanPlayMotion()
	{
		// Init never plays; Active_AnimEvent plays only once StartAnimation has made the item
		// visible; NonActive and Active_DispChange always play.
		if(stateMachine.CurrentState == State.Init) 
			return false;
		if (stateMachine.CurrentState == State.Active_AnimEvent)
			return IsVisibleAtAnimation;		// 再生できない時もあるのです
		return true;
	}

	private void ResetAnimation()
	{
		if (_Animator == null)
			return;
		_Animator.CrossFade(DefaultAnimation, 0);
		motionname = DefaultAnimation;
	}

	// このGameObjectをDestroykして削除
	public void Delete()
	{
		DestroyImmediate(gameObject);
	}

	// ステートの初期化
	private void SetupState()
	{
		_StateMachine = new StateMachine();
		stateMachine.SetStateMachineName<EquipmentController>(this, string.Empty, true);

		SetupStateInit();
		SetupStateNonActive();
		SetupStateActive_DispChange();
		SetupStateActive_AnimEvent();

		stateMachine.SetState(State.Init, true, true);
	}

	// 初期化状態の設定
	private void SetupStateInit()
	{
		// Init's first delegate ends with IsVisibleAtAnimation false, since SetDisp(false)
		// overwrites the true set just before it; its second delegate moves on to NonActive.
		stateMachine.Add(
			State.Init,
			() =>
			{
				IsVisibleAtAnimation = true;
				SetDisp(false);
			},
			() =>
			{
				stateMachine.SetState(State.NonActive, true, true);
			},
			() => { }
			);
	}

	// 非アクティブ状態の設定
	private void SetupStateNonActive()
	{
		stateMachine.Add(
			State.NonActive,
			() =>
			{
				ResetAnimation();
				SetDisp(false);
			},
			() => { },
			() => { }
			);
	}

	// 表示替え状態の設定
	private void SetupStateActive_DispChange()
	{
		// Both active states begin hidden and hide again in their third delegate; only
		// PlayAnimatoin or StartAnimation shows them.
		stateMachine.Add(
			State.Active_DispChange,
			() =>
			{
				SetDisp(false);
			},
			() => { },
			() =>
			{
				SetDisp(false);
			}
			);
	}

	// アニメーションイベント状態の設定
	private void SetupStateActive_AnimEvent()
	{
		stateMachine.Add(
			State.Active_AnimEvent,
			() =>
			{
				SetDisp(false);
			},
			() => { },
			() =>
			{
				SetDisp(false);
			}
			);
	}


	private void GetItemInfo()
	{
		CurrentItemInfo = Singleton<ItemMotionInfo>.Ins.GetItemInfo(EquipName, JointName);
	}

	/// <summary>
	/// 表示非表示の切り替え
	/// </summary>
	/// <param name="value"></param>
	private void SetDisp(bool value)
	{
		if (IsVisibleAtAnimation != value)
		{
			IsVisibleAtAnimation = value;
		}

		CheckVisible();

		// RoomObject gets the opposite flag for the same EquipName, so showing this item passes
		// false for the room's located object.
		Singleton<RoomObject>.Ins.SetDispLocateObject(EquipName, !value);
	}

	/// <summary>
	/// 最終的なレンダラー単位での表示非表示切り替えを行う
	/// </summary>
	private void CheckVisible()
	{
		IsVisible = GetVisibleFlag();

		// Example: with a pending change from on part A to off part B, before the timing A is off
		// and B follows IsVisible; after it fires, A follows IsVisible and B is off; every other
		// renderer follows IsVisible.
		foreach (Renderer rendere in ModelRenderers)
		{
			if (IsDispOnObjectRenderer(rendere))
			{
				rendere.enabled = IsDispChanged() ? IsVisible : false;
			}
			else if (IsDispOffObjectRenderer(rendere))
			{
				rendere.enabled = IsDispChanged() ? false : IsVisible;
			}
			else
			{
				rendere.enabled = IsVisible;
			}
		}
	}

	/// <summary>
	/// 見えるか見えないかを判定
	/// </summary>
	/// <returns></returns>
	private bool GetVisibleFlag()
	{
		// The item is hidden whenever the monitoring scene lacks focus or the monitor player is
		// hidden, whatever the animation flag says.
		if (Singleton<MonitoringSystem>.Ins.MonitoringSceneController.IsFocus == false)
		{
			return false;
		}
		if (Singleton<MonitoringSystem>.Ins.MonitorPlayer.IsVisible == false)
		{
			return false;
		}
		return IsVisibleAtAnimation;
	}

	/// <summary>
	/// 表示が変わったところを更新するか
	/// </summary>
	/// <returns></returns>
	private bool IsDispChanged()
	{
		return _IsRequestDispChange && !IsRunDispChange;
	}

	private bool IsDispOnObjectRenderer(Renderer renderer)
	{
		return IsDispRenderer(renderer, _DispOnObject);
	}

	private bool IsDispOffObjectRenderer(Renderer renderer)
	{
		return IsDispRenderer(renderer, _DispOffObject);
	}

	private bool IsDispRenderer(Renderer renderer, string targetName)
	{
		if (!targetName.HasValue())
		{
			return false;
		}

		if (renderer.gameObject.name != targetName)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// 時間経過での視界の切り替え判定
	/// </summary>
	private void DispCheckUpdate()
	{
		// With no AnimatorGroup above, IsRunDispChange is cleared at once, so IsDispChanged
		// becomes true and CheckVisible applies the swap on the next frame.
		if (CharactorAnimator == null)
		{
			IsRunDispChange = false;
			return;
		}
		// Example: with a timing of 0.5, a t of 0.3 leaves the change pending; at 0.6 the on part
		// is enabled, the off part is disabled and IsRunDispChange is cleared, so later
		// CheckVisible calls keep that swap.
		float t = CharactorAnimator.BodyAnimator.NormalizeTime(_TargetMotionName, 0);
		if (_DispChangeTiming <= t)
		{
			if (_DispOnObject.HasValue())
			{
				gameObject.GetComponent<Transform>().FindChild(_DispOnObject).GetComponent<Renderer>().enabled = true;
			}
			if (_DispOffObject.HasValue())
			{
				gameObject.GetComponent<Transform>().FindChild(_DispOffObject).GetComponent<Renderer>().enabled = false;
			}
			IsRunDispChange = false;
		}
	}

	public void SceneStart()
	{
		CheckVisible();
	}

	public void SceneEnd()
	{
		CheckVisible();
	}

}
