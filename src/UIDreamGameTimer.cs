/*
 * Counts down a round timer with a circular fill and a whole-second label, and switches to a pinch
 * presentation near the end. SetTimer loads the limit, resets the state and plays the normal
 * animation. StartTimer begins counting and Pause freezes it. When the remaining seconds reach 5
 * or fewer, the pinch animation, motion blur on the dream camera and a sound are triggered once.
 */
using UnityEngine;
using UnityEngine.UI;

//残り時間
public class UIDreamGameTimer : UIMonoBehaviour
{
	private const float PichTime = 5f;

	private Image _image;

	private Text _text;

	private GameTimer _timer = null;

	private bool _isStart = false;

	private bool _isPause = false;

	private bool _isPinch = false;
	[SerializeField] private GameObject _dreamCamera = null;

	private void Awake()
	{
		_image = GetDeepChildComponent<Image>("Circle");
		_text = GetDeepChildComponent<Text>("Text");
		_timer = new GameTimer(0f, false);
	}
	
	private void Update() 
	{
		if (!_isStart || _isPause)
		{
			return;
		}

		_image.fillAmount = _timer.ClampTimeRate;
		// Remaining seconds are truncated, for example a 30-second limit at a rate of 0.9 gives 3,
		// which is already inside the pinch range.
		var time = (int)(_timer.LimitTime - _timer.LimitTime * _timer.ClampTimeRate);
		_text.text = time.ToString();
		// The label is computed before the timer advances, so it shows the previous frame's value.
		_timer.Update();

		//ピンチ時にピンチアニメを再生
		if (time <= PichTime && !_isPinch)
		{
			_isPinch = true;
			PlayPichAnim();
			SoundMan.RequestSE(229, null);
		}
	}

	//****パブリック*********

	public void SetTimer(int time)
	{
		_image.fillAmount = 0f;
		_text.text = time.ToString() ;
		_timer.LimitTime = time;
		_timer.ResetTime();
		_isStart = false;
		_isPause = false;
		_isPinch = false;

		//切り替わった際に通常アニメを再生する
		PlayPichAnim();
	}
	
	public void StartTimer()
	{
		_isStart = true;
	}
	
	public bool IsTimeUp()
	{
		return _timer.IsTimeUp();
	}

	public int GetTime()
	{
		// Reads back the displayed number, so it returns whole seconds as last shown on screen.
		return Utility.ParseInt(_text.text);
	}
	
	public void Pause(bool flag)
	{
		_isPause = flag;
	}

	//演出再生
	public void PlayPichAnim()
	{
		// The motion blur toggle depends on the dream camera having a MotionBlur component;
		// objects without an Animator skip both effects.
		var anim = GetComponent<Animator>();
		if (anim == null)
		{
			return;
		}
		//ピンチアニメを再生
		if (_isPinch)
		{
			anim.Play("DreamTimerPich");
			_dreamCamera.GetComponent<UnityStandardAssets.ImageEffects.MotionBlur> ().enabled = true;
		}
		//通常アニメを再生
		else
		{
			anim.Play("DreamTimerNormal");
			_dreamCamera.GetComponent<UnityStandardAssets.ImageEffects.MotionBlur> ().enabled = false;
		}
	}
}
