/*
 * Shows an attached image on the child "Button" and makes it tappable. SetImage stores the image
 * name and loads its sprite. A tap passes the stored name to the message system's ExpandPhoto to
 * open the full-size view.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>添付画像クラス</summary>
public class MessageAttachedImage : MonoBehaviour
{
	#region SerializeField
	[SerializeField, Header("添付画像ID"), Disable] string ImageName;
	#endregion

	#region sealed
	#endregion

	#region public
	#endregion

	#region private

	// ----- ----- ----- ----- -----
	#region MonoBehaviour method
	// ----- ----- ----- ----- -----
	// Use this for initialization
	void Start()
	{
		// The listener is added once in Start, so calling SetImage again only changes which image
		// a tap opens.
		button.onClick.AddListener(OnImageTap);
	}

	// Update is called once per frame
	void Update()
	{

	}
	#endregion



    // ----- ----- ----- ----- -----
	#region Class member method
	// ----- ----- ----- ----- -----
	Image _image = null;
	private Image image
	{
		get {
            // The Image and the Button are both taken from the same child, so the picture itself
            // is the tap target.
            return _image = _image ?? (_image = transform.FindChild("Button").GetComponent<Image>());
        }
	}

	Button _button = null;
	private Button button
	{
		get {
            return _button = _button ?? (_button = transform.FindChild("Button").GetComponent<Button>());
        }
	}

	public void SetImage(string imagename)
	{
		// The name is stored first because OnImageTap reads this field, not the sprite.
		ImageName = imagename;
		image.sprite = ResourceManager.GetSprite(imagename);
	}

	void OnImageTap()
	{
		// Taps are ignored until SetImage has stored a name that HasValue accepts.
		if (ImageName.HasValue())
		{
			Singleton<SABOT_OS>.Ins.MsgSys.ExpandPhoto(ImageName);
		}

	}

	#endregion

	// ----- ----- ----- ----- -----
	#region User method
	// ----- ----- ----- ----- -----

	#endregion
	#endregion

}
