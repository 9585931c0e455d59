using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ヘッダーの時間帯表示（朝・昼・夜）
/// </summary>
public class UIHeaderTime : UIMonoBehaviour
{
	private static readonly string[] _ZoneNames = { "朝", "昼", "夜" };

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
		Animator anim = GetComponent<Animator>();
		if (anim != null)
		{
			anim.Play(Singleton<MainSystem>.Ins.TimeZoneNow.ToString(), 0, 0f);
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
		Text text = this.GetDeepChildComponent<Text>("Text");
		int zone = (int)Singleton<MainSystem>.Ins.TimeZoneNow;
		if (text != null && zone < _ZoneNames.Length)
		{
			text.text = _ZoneNames[zone];
		}
		Animator anim = GetComponent<Animator>();
		if (anim != null)
		{
			anim.Play(Singleton<MainSystem>.Ins.TimeZoneNow.ToString(), 0);
		}
	}
}
