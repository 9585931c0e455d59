/*
 * Three-button dialog. Awake wires the rest, gift and cancel buttons to handlers and starts
 * hidden. Each handler plays a UI sound, then hands control to SABOT_OS: rest asks the menu system
 * for the time-warp state, gift switches the OS to its Gift state, and cancel returns the menu to
 * normal.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 時間を進めるかのダイアログ。進める・差し入れしてから進める・やめる
/// </summary>
public class TimerDialog : UIMonoBehaviour
{
	void Awake()
	{
		this.GetDeepChildComponent<Button>("Window/ButtonRest").onClick.AddListener(OnRest);
		this.GetDeepChildComponent<Button>("Window/ButtonGift").onClick.AddListener(OnGift);
		this.GetDeepChildComponent<Button>("Window/ButtonCancel").onClick.AddListener(OnCancel);
		// Hides the dialog right after wiring so it does not show until Open is called.
		Close();
	}

	public void Open()
	{
		this.GetDeepChildObject("Window").SetActive(true);
	}

	/// <summary>
	/// 閉じるのは Window だけ（メニューが子を表示し直しても出てこないように）
	/// </summary>
	public void Close()
	{
		// Only the Window child is deactivated. The component's own GameObject stays active,
		// keeping the button listeners and this script reachable.
		this.GetDeepChildObject("Window").SetActive(false);
	}

	/// <summary>
	/// そのまま時間を進める
	/// </summary>
	private void OnRest()
	{
		SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
		// The menu system decides what follows. The dialog does not close itself here.
		Singleton<SABOT_OS>.Ins.MenuSys.SetStateTimeWarp();
	}

	/// <summary>
	/// 差し入れを選んでから時間を進める（選んだ後は GiftSystem が時間を進める）
	/// </summary>
	private void OnGift()
	{
		SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
		Singleton<SABOT_OS>.Ins.ChangeState(SABOT_OS.State.Gift);
	}

	private void OnCancel()
	{
		SoundMan.RequestSE(SoundDefine.SEList.UI_CANCEL);
		Singleton<SABOT_OS>.Ins.MenuSys.SetStateNormal();
	}
}
