/*
 * Holds the toggle in its pressed look while it is on, and returns it to the normal look once, on
 * the first frame after it turns off.
 */
using UnityEngine;
using UnityEngine.UI;

public class PressedToggle : Toggle
{
	bool _oldisOn;

	protected override void Start()
	{
		base.Start();

		_oldisOn = isOn;
	}

	void Update()
	{
		DoState();

		_oldisOn = isOn;
	}
	/// <summary>
	/// チェックボックスの状態適用
	/// </summary>
	void DoState()
	{
		// 選ばれた状態
		if (isOn)
		{
			DoStateTransition(SelectionState.Pressed, false);
			return;
		}

		// フレーム前に選ばれた状態かどうか
		if (_oldisOn == isOn) { return; }

		// 解除された状態
		DoStateTransition(SelectionState.Normal, false);
	}
}
