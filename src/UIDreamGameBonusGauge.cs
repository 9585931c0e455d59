/*
 * Animates a bonus gauge image in two modes driven by a shared 2-second or 10-second timer.
 * AddGauge fills the image along the animation curve toward the running total, then commits the
 * added amount and plays "DreamHypOn". SetSubValue drains the image from full to empty over 10
 * seconds and resets the stored value. Update does nothing until one of these calls sets
 * _isUpdate, and Pause freezes both the fill and the timer.
 */
using UnityEngine;
using UnityEngine.UI;

//ハイライト発動ゲージ
public class UIDreamGameBonusGauge : UIMonoBehaviour
{
	private Animator _animator = null;

	private Image _gaugeImage = null;

	private float _maxValue = 0f;

	private float _value = 0f;

	/// <summary>
	/// Amount still being animated in; it joins _value only when the add timer runs out.
	/// </summary>
	private float _addValue = 0f;

	private bool _isUpdate = false;

	private bool _isPause = false;

	private bool _isAdd = false;

	//フェード用アニメカーブ
	[SerializeField] private AnimationCurve _animCurve = new AnimationCurve();
	//補間時間計算用タイマー
	private GameTimer _timer = new GameTimer(2f, false);

	private void Awake()
	{
		_animator = GetComponent<Animator>();
		_gaugeImage = GetDeepChildComponent<Image>("Gauge");
	}

	private void Update()
	{
		if (!_isUpdate || _isPause)
		{
			return;
		}

		//加算更新
		if (_isAdd)
		{
			//タイマー更新中
			if (!_timer.IsTimeUp())
			{
				var gaugeValue = _timer.ClampTimeRate;
				gaugeValue = _animCurve.Evaluate(gaugeValue);
				// The curve result scales the whole target fill, so the bar sweeps up from empty
				// each time. With max 100, value 40, add 20 and a curve value of 0.5, the fill is
				// 0.3.
				gaugeValue = (_value + _addValue) / _maxValue * gaugeValue;
				_gaugeImage.fillAmount = gaugeValue;
			}

			//タイマー終了
			else
			{
				_value = _value + _addValue;
				_addValue = 0f;
				_gaugeImage.fillAmount = _value / _maxValue;
				_animator.Play("DreamHypOn", 0, 0f);
				_isUpdate = false;
			}
		}
		//減算更新
		else
		{
			//タイマー更新中
			if (!_timer.IsTimeUp())
			{
				var gaugeValue = _timer.ClampTimeRate;
				gaugeValue = _animCurve.Evaluate(gaugeValue);
				// The drain always runs from a full bar to empty, whatever the stored value was.
				_gaugeImage.fillAmount = 1f - gaugeValue;
			}

			//タイマー終了
			else
			{
				_value = 0f;
				_addValue = 0f;
				_gaugeImage.fillAmount = 0f;
				_animator.Play("DreamHypOn", 0, 0f);
				_isUpdate = false;
			}
		}

		// The timer advances after the checks, so the final state is applied on the frame after
		// the timer reports time up.
		_timer.Update();
	}

	//****パブリック*********

	//ゲージ初期化
	public void InitGauge(float maxValue)
	{
		_maxValue = maxValue;
		_value = 0f;
		_addValue = 0f;
		_gaugeImage.fillAmount = 0f;
		_isAdd = false;
		_isUpdate = false;
		_timer.LimitTime = 2f;
		_timer.ResetTime();
	}

	//ゲージ加算
	public void AddGauge(float value)
	{
		_addValue = value;
		_isAdd = true;
		_isUpdate = true;
		_timer.LimitTime = 2f;
		_timer.ResetTime();
		_animator.Play("DreamHypOff", 0, 0f);
	}

	//最大か否か
	public bool IsMaxValue()
	{
		// Counts the pending add, so the gauge reports full while its fill is still animating.
		return _value + _addValue >= _maxValue;
	}

	//減算セット
	public void SetSubValue()
	{
		_addValue = 0f;
		_isAdd = false;
		_isUpdate = true;
		// The drain uses a 10-second limit, unlike the 2 seconds used for adding.
		_timer.LimitTime = 10f;
		_timer.ResetTime();
	}

	//再生が終了したか
	public bool IsEndSub()
	{
		return _timer.IsTimeUp();
	}

	//ポーズ
	public void Pause(bool flag)
	{
		_isPause = flag;
	}
}
