/*
 * Wraps a Unity Toggle so that a registered action runs only on changes made by the user, while
 * On, Off and SetOnOff change the state from code with the action suppressed. OnAndDoAction
 * switches the toggle on and runs the action once. Init finds the Toggle component lazily and logs
 * when none is present.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// UIトグルクラス
/// </summary>
public class UIToggle : UIMonoBehaviour
{
	#region Mutable Variable
	private Toggle _Toggle;

	private bool _IsNoCallAction = false;

	/// <summary>
	/// Starts as a no-op so that OnAndDoAction can run before any SetupAction call.
	/// </summary>
	private Action<bool> _Action = (a) => {	};
	#endregion


	#region Unity Function
	private void Awake()
	{
		Init();
	}
	#endregion


	#region function From IPauseable
	public void SetupAction(Action<bool> action)
	{
		_Action = action;
		//check
		if (_Toggle == null) {	_Toggle = GetComponent<Toggle>();	}

		_Toggle.onValueChanged.RemoveAllListeners();
		// Clearing first keeps one listener per SetupAction call, and the flag check skips the
		// changes made by On and Off.
		_Toggle.onValueChanged.AddListener((flag)=> {
			if (_IsNoCallAction) {	return;	}
			action(flag);
		});
	}

	public void SetupAction(Action action)
	{
		// This overload runs its action only when the toggle turns on; turning it off is ignored.
		var act = new Action<bool>((flag)=> {
			if (flag)	{	action();	}
		});

		SetupAction(act);
   }

	/// <summary>
	/// オンオフ
	/// </summary>
	public void SetOnOff(bool isOn)
	{
		if (isOn) {	On();	}
		else {	Off();	}
	}

	public void OnAndDoAction()
	{
		// The listener is suppressed while switching on, and the action is then called
		// directly, so it runs once.
		On();
		_Action(true);
	}

	/// <summary>
	/// トグルをオンにする
	/// </summary>
	public void On()
	{
		Init();
		_IsNoCallAction = true;
		_Toggle.isOn = true;
		_IsNoCallAction = false;
	}

	/// <summary>
	/// トグルをオフにする
	/// </summary>
	public void Off()
	{
		_IsNoCallAction = true;
		_Toggle.isOn = false;
		_IsNoCallAction = false;
	}

	/// <summary>
	/// トグルのインタラクティブを設定する
	/// </summary>
	public void SetInteractive(bool interactive)
	{
		_Toggle.interactable = interactive;
	}
	#endregion




	///////////////////////////////////////////////////////////////////////////////////////////////

	#region Mutable Variable
	private Text _Text;
	#endregion
	#region Function
	public void SetText(string text, string path = "Text")
	{
		// The Text is looked up once; later calls reuse it and ignore path.
		if (_Text == null) {	_Text = GetDeepChildComponent<Text>(path);	}

		_Text.text = text;
	}
	#endregion
	///////////////////////////////////////////////////////////////////////////////////////////////




	#region function
	public void ClearSelect()
	{
	}
	#endregion


	private void Init()
	{
		if (_Toggle != null) {	return;	}

		//check
		if (_Toggle == null) {	_Toggle = GetComponent<Toggle>();	}

		if (_Toggle != null) {	return;	}

		LogUI("トグルコンポーネントがありません");
		return;
	}
}
