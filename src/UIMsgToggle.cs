/*
 * A Toggle that shows its selected look whenever it is on, and that flips on pointer press rather
 * than on click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// UIメッセージ用のトグルクラス
/// </summary>
public class UIMsgToggle : Toggle
{
	#region Mutable Variable
	private bool _IsSelect = false;
	#endregion



	#region Unity Function
	private void Update()
	{
		// Keeps the selected look in step with isOn when isOn is changed from code; LateUpdate
		// repeats the check to catch changes made later in the frame.
		if (!_IsSelect && isOn) {
			OnSelect(null);
			_IsSelect = true;
		}
		if (_IsSelect && !isOn) {
			OnDeselect(null);
			_IsSelect = false;
		}
	}

	private void LateUpdate()
	{
		if (!_IsSelect && isOn) {
			OnSelect(null);
			_IsSelect = true;
		}
		if (_IsSelect && !isOn) {
			OnDeselect(null);
			_IsSelect = false;
		}
	}
	#endregion


	#region function
	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);

		// OnSubmit flips the toggle on press, and OnPointerClick is left empty so that the release
		// does not flip it back.
		base.OnSubmit(eventData);

		base.OnSelect(eventData);

		_IsSelect = true;
	}


	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect(eventData);

		_IsSelect = false;
	}


	public override void OnPointerClick(PointerEventData eventData)
	{
	}
	#endregion
}
