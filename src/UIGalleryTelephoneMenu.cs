/*
 * Gallery list of telephone events. Awake caches the scroll view and a hidden item template. Open
 * clears the telephone manager's selected ID, shows the panel and rebuilds the list. Rebuilding
 * destroys the previous clones and clones the template once for each row of
 * TelephoneTableMan.TableDataList, handing each clone its row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ギャラリーのテレフォンイベント一覧。電話テーブルの一行ごとに項目を作る
/// </summary>
public class UIGalleryTelephoneMenu : UIMonoBehaviour
{
	private ScrollRect _Scroll;
	/// <summary>
	/// 項目の元（非表示のまま複製して使う）
	/// </summary>
	private GameObject _ItemOrigin;
	private readonly List<GameObject> _Items = new List<GameObject>();

	void Awake()
	{
		_Scroll = this.GetDeepChildComponent<ScrollRect>("List");
		_ItemOrigin = this.GetDeepChildObject("List/ListPanel/Item");
		// The template stays inactive so it is never shown as an item; only the clones are
		// activated.
		_ItemOrigin.SetActive(false);
	}

	/// <summary>
	/// 表示。選ばれた電話を空にしてから一覧を作り直す
	/// </summary>
	public void Open()
	{
		// Clearing the selection first means no telephone from an earlier visit stays selected
		// when the list reappears.
		Singleton<TelephoneEventMan>.Ins.SelectID = string.Empty;

		gameObject.SetActive(true);
		CreateList();
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void SetScrollVertical(float value)
	{
		// ScrollRect uses 1 for the top and 0 for the bottom.
		_Scroll.verticalNormalizedPosition = value;
	}

	private void CreateList()
	{
		// Unity's Destroy takes effect at the end of the frame. Clearing the list right away stops
		// the next rebuild from destroying the same objects again.
		_Items.ForEach(o => Destroy(o));
		_Items.Clear();

		foreach (var data in Singleton<TelephoneTableMan>.Ins.TableDataList)
		{
			// Each clone is named after the row's ID, so items can be found by path.
			GameObject obj = _ItemOrigin.Clone("Tel_" + data.ID);
			obj.SetActive(true);
			obj.GetComponent<UIGalleryTelephoneMenuItem>().SetTelephoneData(data);
			_Items.Add(obj);
		}
	}
}
