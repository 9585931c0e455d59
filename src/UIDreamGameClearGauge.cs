/*
 * Animates a clear-progress slider with an integer value and a label, moving through a three-state
 * machine. AddValue or SubValue clamps the target to 0..max, updates the fill images at once and
 * enters Wait. Wait pauses for WaitTime, then Update tweens from _value to the target over
 * MoveTime along the curve and returns to None. When adding, the slider catches up to a fill that
 * already shows the target. When subtracting, the slider and upper fill drop at once and the lower
 * fill shrinks to show the loss.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

//クリアのゲージ
public class UIDreamGameClearGauge : UIMonoBehaviour
{
	[Serializable]
	private class StateMachine : global::StateMachine<State> { }

	//ステート
	private enum State
	{
		None,
		Wait,
		Update,
	}

	private enum Type
	{
		Add,
		Sub,
	}

	private Slider _slider = null;

	private Image _upGauge = null;

	private Image _downGauge = null;

	private Text _text = null;

	private Animator _animator = null;

	private int _maxValue = 0;

	private int _value = 0;

	/// <summary>
	/// Target value already clamped to 0..max; _value is the value shown at the start of the
	/// current tween.
	/// </summary>
	private int _nextValue = 0;

	/// <summary>
	/// Distance of the current tween, fixed when the Update state begins.
	/// </summary>
	private int _diffValue = 0;

	//移動時間
	[SerializeField] private float MoveTime = 1f;
	//動かない時間
	[SerializeField] private float WaitTime = 0.5f;

	//フェード用アニメカーブ
	[SerializeField] private AnimationCurve _animCurve = new AnimationCurve();
	//補間時間計算用タイマー
	private GameTimer _timer = new GameTimer(1f, false);
	private GameTimer _touchTimer = new GameTimer(0.5f, false);

	private Type _type = Type.Add;

	private StateMachine _stateMachine = new StateMachine();

	private void Awake()
	{
		_slider = GetComponent<Slider>();
		_upGauge = GetDeepChildComponent<Image>("Fill Area/FillUp");
		_downGauge = GetDeepChildComponent<Image>("Fill Area/FillDown");
		_text = GetDeepChildComponent<Text>("Handle Slide Area/Handle/Icon/Text");
		_animator = GetComponent<Animator>();
		_maxValue = 0;
		_value = 0;
		_nextValue = 0;
		_diffValue = 0;

		SetupStateNone();
		SetupStateWait();
		SetupStateUpdate();
		// The three states must be added before the machine is named and first updated.
		_stateMachine.SetStateMachineName<UIDreamGameClearGauge>(this, string.Empty);
	}
	
	private void Update()
	{
		_stateMachine.UpdateState();
	}

	//****パブリック*********

	public void InitValue(float max)
	{
		// The max is truncated to an int, so 99.9 becomes 99.
		_maxValue = (int)max;
		_value = 0;
		_nextValue = 0;
		_diffValue = 0;
		_slider.value = 0f;
		_upGauge.fillAmount = 0f;
		_downGauge.fillAmount = 0f;
		_text.text = "0";
	}

	public void AddValue(float add)
	{
		// The added amount is truncated and summed onto the pending target, so several calls
		// before the tween runs add up.
		_nextValue = _nextValue + (int)add;
		
		//MAX値を上回った場合
		if (_nextValue >= _maxValue)
		{
			_nextValue = _maxValue;
		}
		
		//ゲージを操作
		_upGauge.fillAmount = (float)_nextValue / (float)_maxValue;
		_downGauge.fillAmount = (float)_nextValue / (float)_maxValue;
		_type = Type.Add;
		
		// Re-entering Wait restarts the pause, so rapid calls delay the tween until the calls
		// stop.
		_stateMachine.SetState(State.Wait);
	}

	public void SubValue(float sub)
	{
		_nextValue = _nextValue - (int)sub;
		
		//-未満になった場合
		if (_nextValue < 0)
		{
			_nextValue = 0;
		}

		//ゲージを操作
		_upGauge.fillAmount = (float)_nextValue / (float)_maxValue;
		_slider.value = (float)_nextValue / (float)_maxValue;
		_type = Type.Sub;


		SoundMan.RequestSE(SoundDefine.SEList.UI_MINIGAME_CLEARGAUGE_SUB);
		_stateMachine.SetState(State.Wait);
	}
	
	public bool IsMaxValue()
	{
		return _nextValue >= _maxValue;
	}

	//フィーバー演出する
	public void SetGaugeAnim(bool flag)
	{
		if (flag)
		{
			if (!_animator.IsName("DreamGaugePinch"))
			{
				_animator.Play("DreamGaugePinch", 0, 0f);
			}
		}
		else
		{
			if (!_animator.IsName("DreamGaugeNormal"))
			{
				_animator.Play("DreamGaugeNormal", 0, 0f);
			}
		}
	}

	//****プライベート*********
	private void SetupStateNone()
	{
		var begin = new Action(() =>
			{
			});

		var update = new Action(() =>
			{
			});

		var end = new Action(() =>
			{
			});

		_stateMachine.Add(State.None, begin, update, end);
	}

	private void SetupStateWait()
	{
		var begin = new Action(() =>
			{
				_touchTimer.LimitTime = WaitTime;
				_touchTimer.ResetTime();
			});

		var update = new Action(() =>
			{
				// The time-up check comes before the timer update, so the switch to Update happens
				// one frame after the wait expires.
				if (_touchTimer.IsTimeUp())
				{
					_stateMachine.SetState(State.Update);
				}
				_touchTimer.Update();
			});

		var end = new Action(() =>
			{
			});

		_stateMachine.Add(State.Wait, begin, update, end);
	}


	private void SetupStateUpdate()
	{
		var begin = new Action(() =>
			{
				_timer.LimitTime = MoveTime;
				_timer.ResetTime();
				// Example: _value 10 and target 30 give a diff of 20, and a curve value of 0.5
				// shows 20 in the label.
				_diffValue = _nextValue - _value;
			});
		var update = new Action(() =>
			{
				var num = _timer.ClampTimeRate;
				num = _animCurve.Evaluate(num);
				//値計算
				num = _diffValue * num;
				num = _value + num;

				//ゲージを変更
				if (_type == Type.Add)
				{
					_slider.value = num / _maxValue;
				}
				else
				{
					_downGauge.fillAmount = num / _maxValue;
				}
				_text.text = ((int)num).ToString ();

				// On time up the exact target replaces the curve result, so the final value does
				// not depend on where the curve ends.
				if (_timer.IsTimeUp())
				{
					_value = _nextValue;

					//ゲージを変更
					if (_type == Type.Add)
					{
						_slider.value = _value / (float)_maxValue;
					}
					else
					{
						_downGauge.fillAmount = _value / (float)_maxValue;
					}
					_text.text = _value.ToString();

					_stateMachine.SetState(State.None);
				}

				_timer.Update();

			});
		var end = new Action<State>(next =>
			{
				// Partial progress is folded into _value when a new target interrupts the tween
				// (next state Wait). Leaving for None keeps _value, already set to the target.
				if (next == State.Wait)
				{
					var num = _timer.ClampTimeRate;
					num = _animCurve.Evaluate(num);
					//値計算
					num = _diffValue * num;
					// The partial step is truncated, so an interrupted tween keeps only whole
					// units already covered.
					_value += (int)num;
				}
			});

		_stateMachine.Add(State.Update, begin, update, end);
	}
}
