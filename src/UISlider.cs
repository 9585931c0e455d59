/*
 * Wraps a Unity Slider so that moves made by the user report the value as an int through one
 * registered action, while SetSlider moves it from code without calling that action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// スライダークラス
/// </summary>
public class UISlider : UIMonoBehaviour
{
	#region Mutable Variable
	/// <summary>
	/// 内部処理で使われるスライダーのコンポーネント
	/// </summary>
	private	Slider	_Slider;

	/// <summary>
	/// スライダーのアクションを呼ばない処理
	/// </summary>
	private bool _isNoCallAction = false;
	#endregion


	#region Unity Function
	private void Awake()
	{
		_Slider = GetComponent<Slider>();
		if (_Slider != null) {	return;	}

		LogUI("スライダーコンポーネントがありません");
		return;
	}
	#endregion


	#region Function
	/// <summary>
	/// スライダー時に呼ばれるアクションを登録
	/// </summary>
	public void Setup(Action<int> action)
	{
		_Slider.onValueChanged.RemoveAllListeners();

		// アクションの生成
		var sliderAction = new UnityAction<float>((float val) => {
			// The flag is set only during SetSlider, so value changes made from code are ignored
			// here.
			if (_isNoCallAction) {	return;	}

			// スライダーを触ったときになる処理
			int index = (int)val;
			action(index);
		});

		_Slider.onValueChanged.AddListener(sliderAction);
	}

	/// <summary>
	/// 強制的にスライダーを進める
	/// </summary>
	public void SetSlider(int index)
	{
		_isNoCallAction = true;
		_Slider.value = index;
		_isNoCallAction = false;
	}

	/// <summary>
	/// 最大値と最小値だけ強制で進める
	/// </summary>
	public void SetSlider(bool isOn)
	{
		int val = isOn ? 1 : 0;
		SetSlider(val);
	}
	#endregion
}
