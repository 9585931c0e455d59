/*
 * Accessory menu panel that makes one toggle per entry of DreamMan's AcceDataList by cloning a
 * template child in Awake, then binds data and callbacks to each toggle on Open. Toggle clicks and
 * shop requests are ignored while a fade is active. Awake must run before SetAcceAction, because
 * the start button is looked up there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDreamMenuAcce : UIMonoBehaviour
{
	private List<UIDreamMenuAcceToggle> _toggleList = new List<UIDreamMenuAcceToggle>();
	private Button _startButton;
	/// <summary>
	/// Starts as an empty lambda, so a shop request before SetAcceAction does nothing instead of
	/// throwing.
	/// </summary>
	private System.Action<string> _OpenShopAction = (a) => { };
	private void Awake()
	{
		var firstItem = this.GetDeepChildComponent<UIDreamMenuAcceToggle>("Panel/ListPanel/DreamItem");
		_toggleList.Add(firstItem);
		var go = firstItem.gameObject;
		// Starts at 1 because the template covers the first entry; a clone for index 3 is named
		// with the suffix "03", and ac_100 entries get no clone.
		for(int i = 1; i < Singleton<DreamMan>.Ins.AcceDataList.Count; i++)
		{
			if (Singleton<DreamMan>.Ins.AcceDataList[i].ID == "ac_100") {
			  continue;
			}

			var cln = go.Clone(go.name + i.ToString("D2"));
			var script = cln.GetComponent<UIDreamMenuAcceToggle>();
			_toggleList.Add(script);
		}

		_startButton = this.GetDeepChildComponent<Button>("Button");
	}

	public void Open()
	{
		gameObject.SetActive(true);
		for (int i = 0; i < _toggleList.Count; i++)
		{
			// Toggle i gets AcceDataList[i] by position.
			var data = Singleton<DreamMan>.Ins.AcceDataList[i];
			_toggleList[i].SetData(data);
			_toggleList[i].SetAction(
				()=> { if (Singleton<FadeManager>.Ins.IsFadeActive) { return; }; ToggleAction(); },
				(id)=> { if (Singleton<FadeManager>.Ins.IsFadeActive) { return; }; _OpenShopAction(id); }
				);
		}
	}
	public void Close()
	{
		gameObject.SetActive(false);
	}
	public void SetAcceAction(System.Action start, System.Action<string> shop)
	{
		// Clearing listeners first keeps repeated calls from stacking start handlers.
		_startButton.onClick.RemoveAllListeners();
		_startButton.onClick.AddListener(() => { start(); });
		_OpenShopAction = shop;
	}

	/// <summary>
	/// Only the first toggle found on is switched off.
	/// </summary>
	private void ToggleAction()
	{
		for (int i = 0; i < _toggleList.Count; i++)
		{
			if (_toggleList[i].IsOn)
			{
				_toggleList[i].IsOn = false;
				break;
			}
		}
	}
}
