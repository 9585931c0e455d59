/*
 * Slides a shop message panel up into view, holds it there, and on a tap or Out() slides it back
 * down, then shows it again after _PopupTime. Awake registers one set of callbacks per State, and
 * Update advances the machine each frame. OpenAndIn activates the object and starts In, which
 * passes to Loop when its timer ends. Out leads to Stay, which hides the background and text and
 * counts down before returning to In. Close deactivates the object and resets the slide progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIAboutShopText : MonoBehaviour, IPointerDownHandler
{
	enum State
	{
		Init,
		Close,
		Stay,
		In,
		Loop,
		Out,
	}
	class StateMachine : StateMachine<State>
	{
	}
	StateMachine _StateMachine = new StateMachine();

	/// <summary>
	/// These are anchored y positions: 0 is fully shown and -300 is slid out of view, and In and
	/// Out interpolate between them.
	/// </summary>
	static float LoopY = 0;
	static float StayY = -300;

	[SerializeField] float _PopupTime = 8;
	[SerializeField] float _AnimTime = 0.5f;
	GameTimer _PopTimer = new GameTimer(0);

	/// <summary>
	/// Slide progress runs from 0 at StayY to 1 at LoopY. In and Out share it, so a reversal
	/// resumes from the current position.
	/// </summary>
	float _ScrollRate;

	RectTransform _RectTransform;
	Image _WhiteBgImage;
	Text _MsgText;

//---------------------------------------------------------------------------------------------------------
#region MonoBehaviour

	void Awake()
	{
		_RectTransform = GetComponent<RectTransform>();
		SetupStateClose();
		SetupStateInit();
		SetupStateIn();
		SetupStateOut();
		SetupStateLoop();
		SetupStateStay();

		_WhiteBgImage = GetComponent<Image>();
		_MsgText = GetComponentInChildren<Text>();
	}

	void Update()
	{
		_StateMachine.UpdateState();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		Out();
	}

#endregion MonoBehaviour

//---------------------------------------------------------------------------------------------------------
#region Method

	public void Close()
	{
		_StateMachine.SetState(State.Close, true, true);
		_ScrollRate = 0;
	}

	public void OpenAndIn()
	{
		gameObject.SetActive(true);
		_StateMachine.SetState(State.In, true, true);
	}

	public void Out()
	{
		// The popup countdown is reset even outside In and Loop, so calling this during Stay
		// restarts the wait.
		_PopTimer.ResetTime();
		if (_StateMachine.CurrentState == State.In || _StateMachine.CurrentState == State.Loop)
		{
			_StateMachine.SetState(State.Out);
		}
	}

#endregion Method

//---------------------------------------------------------------------------------------------------------
#region StateMachineSetup

	void SetupStateInit()
	{
		State state = State.Init;
		_StateMachine.Add(state, () => { }, () => { }, () => { });
	}

	void SetupStateClose()
	{
		State state = State.Close;
		_StateMachine.Add(state, () => { gameObject.SetActive(false); }, () => { }, () => { });
	}

	void SetupStateStay()
	{
		State state = State.Stay;
		_StateMachine.Add(state, () => {
			_PopTimer.LimitTime = _PopupTime;
			SetPosY(StayY);
			SetActive(false);
			_PopTimer.ResetTime();
		}, () => {
			if (_PopTimer.Update(1f))
			{
				_StateMachine.SetState(State.In);
			}
		}, () => {
			SetActive(true);
		});
	}

	void SetupStateIn()
	{
		State state = State.In;
		// The timer is built once in Awake, so it keeps the _AnimTime value read at that moment.
		GameTimer timer = new GameTimer(_AnimTime);
		_StateMachine.Add(state, () => {
			timer.SetTimeRate(_ScrollRate);
			SetPosY(StayY);}, () => {
			timer.Update(1f);

			_ScrollRate = Mathf.Clamp01(timer.TimeRate);
			// At a TimeRate of 0.5 this gives y = 0.5 * -300 = -150, and at 1 it reaches LoopY.
			SetPosY((1 - timer.TimeRate) * StayY);

			if (timer.IsTimeUp())
			{
				_StateMachine.SetState(State.Loop);
			}
		}, () => {

		});
	}

	void SetupStateLoop()
	{
		State state = State.Loop;
		_StateMachine.Add(state, () => {
			SetPosY(LoopY);}, () => {

		}, () => {
		});
	}

	void SetupStateOut()
	{
		State state = State.Out;
		GameTimer timer = new GameTimer(_AnimTime);
		_StateMachine.Add(state, () => {
			// Starting at 1 - _ScrollRate keeps the position continuous. If In is interrupted at
			// 0.6, this starts at 0.4, giving y = 0.4 * -300 = -120, the same as In's last
			// position.
			timer.SetTimeRate(1 - _ScrollRate);
			SetPosY(LoopY);}, () => {
			timer.Update(1f);

			_ScrollRate = Mathf.Clamp01(1 - timer.TimeRate);
			SetPosY(timer.TimeRate * StayY);

			if (timer.IsTimeUp())
			{
				_StateMachine.SetState(State.Stay);
			}
		}, () => {
		});
	}

#endregion StateMachineSetup

//---------------------------------------------------------------------------------------------------------
#region Control

	void SetPosY(float y)
	{
		Vector2 pos = _RectTransform.anchoredPosition;
		pos.y = y;
		_RectTransform.anchoredPosition = pos;
	}

	void SetActive(bool active)
	{
		_WhiteBgImage.enabled = active;
		_MsgText.gameObject.SetActive(active);
	}

#endregion Control
}
