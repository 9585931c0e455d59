/*
 * Footer for the OS screen. It holds a shop description box that slides in and out through its
 * Animator, and a monitoring indicator that is switched on and off directly. Both start hidden in
 * Awake. The description follows Open, then Out, then Close: OutShopText only plays the exit
 * animation, and CloseShopText deactivates the box.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// OS のフッター。ショップの説明文と、監視中の表示を出す
/// </summary>
public class UISabotOsFooter : UIMonoBehaviour
{
	private GameObject _ShopText;
	private Text _ShopTextLabel;
	private GameObject _Monitoring;

	void Awake()
	{
		_ShopText = this.GetDeepChildObject("ShopText");
		_ShopTextLabel = this.GetDeepChildComponent<Text>("ShopText/Text");
		_Monitoring = this.GetDeepChildObject("Monitoring");
		_ShopText.SetActive(false);
		_Monitoring.SetActive(false);
	}

	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// ショップの説明文を出す
	/// </summary>
	public void OpenShopText(string text)
	{
		// The text goes through TextReplace.ReplaceStr before display.
		_ShopTextLabel.text = TextReplace.ReplaceStr(text);
		_ShopText.SetActive(true);
		// The box is activated first because an inactive object's Animator cannot play.
		PlayShopText("ShopTextIn");
	}

	/// <summary>
	/// 説明文を引っ込める（下げる演出）
	/// </summary>
	public void OutShopText()
	{
		// Leaves the box active; CloseShopText must still be called to hide it.
		PlayShopText("ShopTextOut");
	}

	/// <summary>
	/// 説明文を消す
	/// </summary>
	public void CloseShopText()
	{
		_ShopText.SetActive(false);
	}

	public void SetActiveMonitoring(bool active)
	{
		_Monitoring.SetActive(active);
	}

	private void PlayShopText(string state)
	{
		// The Animator is looked up on each play and skipped if absent.
		Animator anim = _ShopText.GetComponent<Animator>();
		if (anim != null)
		{
			anim.Play(state, 0, 0f);
		}
	}
}
