/*
 * Header label and animation for the time of day. Both the Text and the Animator are fetched
 * lazily on first use. Refresh writes the name of MainSystem's current time zone and plays the
 * Animator state with that enum member's name; it runs on Open and on every Update while active.
 * ChangeAnim refreshes and then restarts that state from time 0 for the transition effect.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ヘッダーの時間帯表示（朝・昼・夜）
/// </summary>
public class UIHeaderTime : UIMonoBehaviour
{
	/// <summary>
	/// Indexed by the int value of MainSystem's time zone; 0, 1 and 2 are morning, noon and night.
	/// </summary>
	private static readonly string[] _ZoneNames = { "朝", "昼", "夜" };

	private Text _Text;
	private Animator _Anim;

	/// <summary>
	/// 子の Text（非表示のままでも引けるよう、初めて使うときに取る）
	/// </summary>
	private Text ZoneText { get { return _Text ?? (_Text = this.GetDeepChildComponent<Text>("Text")); } }

	/// <summary>
	/// Cached on first access; a missing Animator stays null and is looked up again on each access.
	/// </summary>
	private Animator Anim { get { return _Anim ?? (_Anim = GetComponent<Animator>()); } }

	public void Open()
	{
		gameObject.SetActive(true);
		Refresh();
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 今の時間帯に切り替わる演出
	/// </summary>
	public void ChangeAnim()
	{
		Refresh();
		if (Anim != null)
		{
			// Passing 0f restarts the state, overriding the play that Refresh just issued without
			// a time.
			Anim.Play(Singleton<MainSystem>.Ins.TimeZoneNow.ToString(), 0, 0f);
		}
	}

	/// <summary>
	/// 表示中は常に今の時間帯を表示する
	/// </summary>
	private void Update()
	{
		Refresh();
	}

	private void Refresh()
	{
		int zone = (int)Singleton<MainSystem>.Ins.TimeZoneNow;
		// A zone beyond the three names leaves the previous text in place.
		if (ZoneText != null && zone < _ZoneNames.Length)
		{
			ZoneText.text = _ZoneNames[zone];
		}
		if (Anim != null)
		{
			// The state name is the time zone's enum member name, so the Animator must have states
			// with those exact names.
			Anim.Play(Singleton<MainSystem>.Ins.TimeZoneNow.ToString(), 0);
		}
	}
}
