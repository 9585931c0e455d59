/*
 * OS header tab strip. Two hidden templates are cloned into either clickable tabs or one
 * label-only panel, and _Tabs keeps them in creation order. A clickable tab remembers its position
 * in that list. Tapping it shows the tab as selected through SelectButton and then runs the
 * caller's action. Init runs at most once and is also called from Clear and CreateButton, so tabs
 * can be built before Awake has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// OS ヘッダーのタブ。押せるタブ（ボタン）か、見出しだけのタブ（パネル）を並べる
/// </summary>
public class UISaboHeaderTab : UIMonoBehaviour
{
	/// <summary>
	/// 押せるタブの元（子に Text・New・Select）
	/// </summary>
	private GameObject _ButtonOrigin;
	/// <summary>
	/// 見出しだけのタブの元（子に Text）
	/// </summary>
	private GameObject _PanelOrigin;
	private readonly List<GameObject> _Tabs = new List<GameObject>();

	public int Count { get { return _Tabs.Count; } }

	void Awake()
	{
		Init();
	}

	private void Init()
	{
		if (_ButtonOrigin != null)
		{
			// Once _ButtonOrigin is set, both templates have been looked up and hidden, so this
			// exits early.
			return;
		}
		_ButtonOrigin = this.GetDeepChildObject("TabButton");
		_PanelOrigin = this.GetDeepChildObject("TabPanel");
		_ButtonOrigin.SetActive(false);
		_PanelOrigin.SetActive(false);
	}

	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void Clear()
	{
		Init();
		// Destroys every tab, clickable or panel; the templates are not in the list and survive.
		_Tabs.ForEach(t => Destroy(t));
		_Tabs.Clear();
	}

	/// <summary>
	/// 見出しだけのタブを一つにする
	/// </summary>
	public void ClearAndCreatePanel(string label)
	{
		Clear();
		GameObject panel = _PanelOrigin.Clone("Panel_" + label);
		panel.SetActive(true);
		panel.GetDeepChildComponent<UnityEngine.UI.Text>("Text").text = label;
		_Tabs.Add(panel);
	}

	/// <summary>
	/// 押せるタブを足す。押すとそのタブが選ばれた表示になり、onTap を呼ぶ
	/// </summary>
	public void CreateButton(string label, Action onTap, bool isNew)
	{
		Init();
		// The position is captured for the tap handler. Tabs are only ever removed all at once by
		// Clear, so it stays valid until the next Clear.
		int index = _Tabs.Count;
		GameObject tab = _ButtonOrigin.Clone("Tab_" + label);
		tab.SetActive(true);
		UIButton button = tab.GetComponent<UIButton>();
		button.SetText(label);
		button.SetupAction(() =>
		{
			SelectButton(index);
			onTap();
		});
		_Tabs.Add(tab);
		// The new-mark is set after the tab is added, because UpdateNewIcon looks the tab up by
		// index.
		UpdateNewIcon(index, isNew);
		SetSelect(tab, false);
	}

	/// <summary>
	/// 作った順の番号でタブを選ばれた表示にする（タブの処理は呼ばない）
	/// </summary>
	public void SelectButton(int index)
	{
		for (int i = 0; i < _Tabs.Count; i++)
		{
			// Panels are included in the loop but have no Select child, so SetSelect leaves them
			// untouched.
			SetSelect(_Tabs[i], i == index);
		}
	}

	public void UpdateNewIcon(int index, bool isNew)
	{
		// An index outside the list makes the List indexer throw.
		GameObject mark = _Tabs[index].GetDeepChildObject("New");
		if (mark != null)
		{
			mark.SetActive(isNew);
		}
	}

	private void SetSelect(GameObject tab, bool isSelect)
	{
		GameObject mark = tab.GetDeepChildObject("Select");
		if (mark != null)
		{
			mark.SetActive(isSelect);
		}
	}
}
