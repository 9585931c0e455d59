/*
 * Shows one child of this object, picked by character, after hiding all the others; the child
 * array is filled in Awake, so SetupEpsode needs Awake to have run.
 */
using UnityEngine;

public class UIShopInfoEpsode : MonoBehaviour {

	GameObject[] _itemArray = null;

	void Awake() {
		_itemArray = new GameObject[this.transform.childCount];
		int i = 0;
		foreach (Transform item in transform) {
			_itemArray[i] = item.gameObject;
			i++;
		}
	}

	public enum Type {
		HARUTO = 0,
		AOI = 1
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

	public void SetupEpsode(UIDef.Chara chara) {

		Type type = ToTyoe(chara);

		for (int i = 0; i < _itemArray.Length; i++) {
			_itemArray[i].SetActive(false);
		}
		_itemArray[(int)type].SetActive(true);
	}

	/// <summary>
	/// Every character maps to HARUTO, so child 0 is always the one shown.
	/// </summary>
	Type ToTyoe(UIDef.Chara chara) {
		//アオイのパートはまだありません。
		return Type.HARUTO;
	}

}
