using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Image is looked up once in Awake, so SetupImage must not run before Awake.
/// </summary>
public class UIShopInfoAccessory : UIMonoBehaviour {

	Image _image = null;

	void Awake() {
		_image = this.GetDeepChildComponent<Image>("AccessoryImage");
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
	/// アクセサリ画像表示
	/// </summary>
	/// <param name="id"></param>
	public void SetupImage(string id) {
		ResourceManager.SetSprite(ref _image, id);
	}

}
