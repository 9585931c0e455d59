/*
 * Gallery top screen with four buttons. SetupButtonAction looks up the buttons and assigns their
 * callbacks. Open then refreshes each button's new-mark from the matching manager's IsNew before
 * showing the screen. The button fields stay null until SetupButtonAction runs, so it must be
 * called before Open.
 */
using UnityEngine;

/// <summary>
/// ギャラリーのトップ。面会・スチル・アイテム・テレフォンイベントの4つのボタン
/// </summary>
public class UIGalleryTop : UIMonoBehaviour
{
	UIGalleryTopButton _VisitButton = null;
	UIGalleryTopButton _StillButton = null;
	UIGalleryTopButton _ItemButton = null;
	UIGalleryTopButton _TelephoneButton = null;

	/// <summary>
	/// 表示
	/// </summary>
	public void Open()
	{
		// New marks are recomputed on every Open so they reflect what was viewed since the last
		// visit.
		SetNew();

		gameObject.SetActive(true);
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void SetupButtonAction(
		System.Action visit,
		System.Action still,
		System.Action item,
		System.Action telephone
		)
	{
		// Button00 to Button03 map to visit, still, item and telephone.
		_VisitButton = this.GetDeepChildComponent<UIGalleryTopButton>("panel/Button00");
		// Button01 to Button03 are still, item and telephone, in that order.
		_StillButton = this.GetDeepChildComponent<UIGalleryTopButton>("panel/Button01");
		_ItemButton = this.GetDeepChildComponent<UIGalleryTopButton>("panel/Button02");
		_TelephoneButton = this.GetDeepChildComponent<UIGalleryTopButton>("panel/Button03");

		_VisitButton.SetupAction(visit);
		_StillButton.SetupAction(still);
		_ItemButton.SetupAction(item);
		_TelephoneButton.SetupAction(telephone);
	}

	void SetNew()
	{
		// Each button's mark follows its own manager: visits, stills, items and telephone events.
		_VisitButton.SetNew(Singleton<GalleryVisitMan>.Ins.IsNew());
		_StillButton.SetNew(Singleton<StillMan>.Ins.IsNew());
		_ItemButton.SetNew(Singleton<ItemMan>.Ins.IsNew());
		_TelephoneButton.SetNew(Singleton<TelephoneTableMan>.Ins.IsNew());
	}
}
