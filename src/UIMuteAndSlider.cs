/*
 * Pairs a mute toggle with a volume slider. Moving the slider reports its index and turns the
 * toggle on for any nonzero index. The toggle sets the slider to 0, or back to the remembered
 * index, before reporting play or mute.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMuteAndSlider : UIMonoBehaviour
{
	#region Mutable Variable
	private UIToggle _Toggle;
	private UISlider _Slider;

	/// <summary>
	/// The last index, restored on play; muting moves the slider to 0 without overwriting it.
	/// Example: with the slider at 3, mute sets it to 0 and keeps 3 here, and play puts it back to
	/// 3.
	/// </summary>
	private int _TmpIndex = 0;
	#endregion



	#region Unity Function
	private void Awake()
	{
		_Toggle	= this.AddDeepChildComponent<UIToggle>("ToggleMute");
		_Slider	= this.AddDeepChildComponent<UISlider>("Slider");
	}
	#endregion



	#region function
	public void Setup(Action<int> sliderAction, Action<bool> playOrMuteAction)
	{
		Action<int> action = (index) => {
			_TmpIndex = index;
			sliderAction(index);

			// スライダーのトグルの設定
			bool isToggleOn = index == 0 ? false : true;
			_Toggle.SetOnOff(isToggleOn);
		};
		_Slider.Setup(action);


		Action<bool> pushMute = (isPlay) => {
			// 再生時は今でのスライダー値で再生させる
			// ストップ時はスライダーは0で止める
			int sliderValue = isPlay ? _TmpIndex : 0;
			_Slider.SetSlider(sliderValue);
			playOrMuteAction(isPlay);
		};
		_Toggle.SetupAction(pushMute);
	}

	public void SetPlayOrMute(bool isPlay)
	{
		if (isPlay) {
			SetSlider(_TmpIndex, true);
		} else {
			SetSlider(0, false);
		}
	}

	public void SetSlider(int index, bool isTmpIndex = true)
	{
		_Slider.SetSlider(index);
		bool isToggleOn = index == 0 ? false : true;
		_Toggle.SetOnOff(isToggleOn);

		if (isTmpIndex) {	_TmpIndex = index;	}
	}
	
	public void SetSliderAndMute(int index, bool isPlay)
	{
		SetSlider(index);
		SetPlayOrMute(isPlay);
	}

	#endregion
}
