/*
 * Shows one banner among this object's children for a character and content kind, plus a telephone
 * or visit icon. Child objects are gathered once into an array whose indices must follow the order
 * of the Type values. SetupBanner hides them all before enabling the chosen pair.
 */
using UnityEngine;

public class UIShopInfoBanner : UIMonoBehaviour {

	GameObject[] _itemArray = null;

	bool IsEndInit = false;

	void Awake() {
		Init();
	}

	/// <summary>
	/// 表示
	/// </summary>
	public new void Open() {
		gameObject.SetActive(true);
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public new void Close() {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Guarded by IsEndInit so it can run from either Awake or SetupBanner, whichever comes first;
	/// the array holds direct children in hierarchy order.
	/// </summary>
	void Init() {
		if (IsEndInit) return;

		_itemArray = new GameObject[this.transform.childCount];
		int i = 0;
		foreach (Transform item in transform) {
			_itemArray[i] = item.gameObject;
			i++;
		}

		IsEndInit = true;
	}

	public enum Type {
		HARUTO_TELEPHONE = 0,
		AOI_TELEPHONE = 1,
		HARUTO_VISIT_EXTENSION = 2,
		HARUTO_VISIT_MEMORIAL = 3,
		HARUTO_VISIT_SPECIAL = 4,
		AOI_VISIT_EXTENSION = 5,
		AOI_VISIT_MEMORIAL = 6,
		AOI_VISIT_SPECIAL = 7,
		ICON_TELEPHONE = 8,
		ICON_VISIT = 9,
	}

	public void SetupBanner(UIDef.Chara chara, UIDef.ContentType content) {
		Init();

		Type banner = ToType(chara, content);

		for (int i = 0; i < _itemArray.Length; i++) {
			_itemArray[i].SetActive(false);
		}
		// Example: Haruto with MemorialVisitation gives index 3, and the else branch below also
		// enables index 9, the visit icon.
		_itemArray[(int)banner].SetActive(true);

		if (banner == Type.HARUTO_TELEPHONE || banner == Type.AOI_TELEPHONE) {
			_itemArray[(int)Type.ICON_TELEPHONE].SetActive(true);
		} else {
			_itemArray[(int)Type.ICON_VISIT].SetActive(true);
		}
	}

	/// <summary>
	/// Any character other than Haruto, or a content kind not listed, falls through to
	/// ICON_TELEPHONE, so SetupBanner shows child 8 and also child 9.
	/// </summary>
	static Type ToType(UIDef.Chara chara, UIDef.ContentType content) {
		if (chara == UIDef.Chara.Haruto) {
			switch (content) {
				case UIDef.ContentType.TelephoneEvent:
					return Type.HARUTO_TELEPHONE;
				case UIDef.ContentType.ExtraVisitation:
					return Type.HARUTO_VISIT_EXTENSION;
				case UIDef.ContentType.MemorialVisitation:
					return Type.HARUTO_VISIT_MEMORIAL;
				case UIDef.ContentType.SpecialVisitation:
					return Type.HARUTO_VISIT_SPECIAL;
				case UIDef.ContentType.Ending:
					return Type.HARUTO_VISIT_EXTENSION;
			}
		}
		//アオイ部分は未実装
		return Type.ICON_TELEPHONE;
	}

}
