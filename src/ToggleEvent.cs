/*
 * Raises one of two UnityEvents whenever the attached Toggle is clicked, choosing OnToggleTrue or
 * OnToggleFalse from the toggle's isOn value as read inside the click handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Toggle))]
public class ToggleEvent : MonoBehaviour, IPointerClickHandler
{
	/// <summary>
	/// トグルコンポーネント
	/// </summary>
	private Toggle _toggle;
	public Toggle toggle
	{
		get
		{
			// Looks up the Toggle on first access and reuses the cached reference afterwards;
			// RequireComponent keeps one on this object.
			_toggle = _toggle ?? GetComponent<Toggle>();
			return _toggle;
		}
	}
	/// <summary>
	/// ToggleがTrueになった時に実行されるイベント
	/// </summary>
	[Header("ToggleがTrueになった時に実行されるイベント")]
	public UnityEngine.Events.UnityEvent OnToggleTrue;
	/// <summary>
	/// ToggleがFalseになった時に実行されるイベント
	/// </summary>
	[Header("ToggleがFalseになった時に実行されるイベント")]
	public UnityEngine.Events.UnityEvent OnToggleFalse;



	void Start () {

	}




	void Update () {

	}


	/// <summary>
	/// クリックされた時の挙動
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerClick(PointerEventData eventData)
	{
		if (toggle.isOn)
		{
			OnToggleTrue.Invoke();
		}
		else
		{
			OnToggleFalse.Invoke();
		}
	}
}
