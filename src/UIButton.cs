/*
 * Wraps a Unity Button so that one registered action runs on click or through Action(), but only
 * after the object has been enabled for more than one frame and while pushing is allowed. Awake,
 * OnEnable and Update keep the frame counter that gates clicks, and SetupAction must run before
 * Action() is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


/// <summary>
/// UIボタンクラス
/// </summary>
public class UIButton : UIMonoBehaviour
{
	#region Mutable Variable
	protected Button _Button;
	private Text _Text;

	private UnityAction _pushAction;		// UnityEngineの方にリセットされてるので保持しないといけない

	/// <summary>
	/// Reset to 0 in OnEnable and raised by one in each Update, so IsFirstFrame stays true until
	/// the second Update after enabling, and clicks before then are dropped.
	/// </summary>
	private int _FrameCount = 0;
	private bool IsFirstFrame
	{
		get {	return _FrameCount <= 1;	}
	}


	private bool _IsCanPush = true;		// Exeにビルドしたときのみ、SetInteractiveが呼ばれない為、現在追加
	#endregion


	#region Unity Function
	protected virtual void Awake()
	{
		_Button = GetComponent<Button>();
	}

	private void OnEnable()
	{
		_FrameCount = 0;
	}

	private void Update()
	{
		_FrameCount++;
	}
	#endregion


	#region function From IPauseable
	public void SetupAction(Action action)
	{
		//check
		if (_Button == null) {	_Button = GetComponent<Button>();	}

		// Clearing first means each SetupAction call replaces the earlier action instead of adding
		// a second listener.
		_Button.onClick.RemoveAllListeners();

		_pushAction = () => {
			if (IsFirstFrame) {	return;	}
			if (!_IsCanPush) {	return;	}

			// ボタンを押したときの処理
			action();
		};

		_Button.onClick.AddListener(_pushAction);
	}
	#endregion


	#region function
	/// <summary>
	/// 押す
	/// </summary>
	public void Action()
	{
		_pushAction();
	}

	/// <summary>
	/// ボタンの押せるか設定する
	/// </summary>
	public void SetInteractive(bool active)
	{
		if (_Button.interactable != active) {	_Button.interactable = active;	}

		if (_IsCanPush != active) {	_IsCanPush = active;	}
	}

	/// <summary>
	/// ボタンの押せるか取得する
	/// </summary>
	public bool IsInteractive()
	{
		return _Button.interactable;
	}

	/// <summary>
	/// ボタンを押せるかどうかの設定
	/// </summary>
	public void SetCanPush(bool isCanPush)
	{
		_IsCanPush = isCanPush;
	}


	/// <summary>
	/// 文字をセットする
	/// </summary>
	public void SetText(string text, string path = "Text")
	{
		if (_Text == null) {	_Text = GetDeepChildComponent<Text>(path);	}

		_Text.text = text;
	}


	/// <summary>
	/// 文字領域の文字を取得する
	/// </summary>
	public string GetText()
	{
		if (_Text != null) {	return _Text.text;	}

		return string.Empty;
	}


	/// <summary>
	/// ボタンのコンポーネントをオンオフする
	/// </summary>
	public void SetEnabled(bool enabled)
	{
		_Button.enabled = enabled;
	}

	#endregion
}
