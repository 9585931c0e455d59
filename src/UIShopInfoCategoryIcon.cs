/*
 * Shows a price label and an optional category marker built from this object's children. Children
 * 0 and 1 are price badges, each with a nested Text. Children 2 and 3 are the markers, whose
 * indices equal the FUNNY and PURE values. Init gathers them once, from Awake or from
 * SetupCategory.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShopInfoCategoryIcon : MonoBehaviour {

	GameObject[] _itemArray = null;
	Text[] _textArray = null;

	bool _isEndInit = false;

	void Awake() {
		Init();
	}

	public enum Type {
		FUNNY = 2,
		PURE = 3,
		NONE = 4,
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

	public void SetupCategory(string money, Type category) {
		Debug.Log("[ErrorFix][UIShopInfoIcon][0]");
		Init();
		Debug.Log("[ErrorFix][UIShopInfoIcon][1]");
		for (int i = 0; i < _itemArray.Length; i++) {
			_itemArray[i].SetActive(false);
		}
		Debug.Log("[ErrorFix][UIShopInfoIcon][2]");
		// String length picks the badge: four characters such as 1200 use child 0, and five or
		// more such as 12000 use child 1; null, empty or one to three characters show no price.
		if (money.IsNullOrEmpty()){
			Debug.Log("[ErrorFix][UIShopInfoIcon][2-1]");
		}else if (money.Length == 4){
			_itemArray[0].SetActive(true);
			_textArray[0].text = money;
			Debug.Log("[ErrorFix][UIShopInfoIcon][3]");
		}else if (money.Length >= 5) {
			_itemArray[1].SetActive(true);
			_textArray[1].text = money;
			Debug.Log("[ErrorFix][UIShopInfoIcon][4]");
		}

		// NONE (4) skips the marker; any other value is used directly as a child index.
		if (category != Type.NONE){
			_itemArray[(int)category].SetActive(true);
			Debug.Log("[ErrorFix][UIShopInfoIcon][5]");
		}
		Debug.Log("[ErrorFix][UIShopInfoIcon][6]");
	}

	void Init() {
		if (_isEndInit) return;

		_itemArray = new GameObject[this.transform.childCount];
		int i = 0;
		foreach (Transform item in transform) {
			_itemArray[i] = item.gameObject;
			i++;
		}
		_textArray = new Text[2];
		_textArray[0] = _itemArray[0].GetDeepChildComponent<Text>("Text");
		_textArray[1] = _itemArray[1].GetDeepChildComponent<Text>("Text");

		_isEndInit = true;
	}
}
