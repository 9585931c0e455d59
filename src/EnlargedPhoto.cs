/*
 * Shows a photo full size: SetUp loads a sprite by file id into the child "Image", sets the
 * "MessageHome" button to close, and fires the Animator "On" trigger. OnClose fires "Off" and
 * calls ClosePhoto on the parent MessageSystem. Both play the same sound effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnlargedPhoto : MonoBehaviour
{

	#region SerializeField
	#endregion

	#region sealed
	#endregion

	#region public

	#endregion

	#region private

	// ----- ----- ----- ----- -----
	#region MonoBehaviour method
	// ----- ----- ----- ----- -----
	private MessageSystem messagesystem;
	// Use this for initialization
	void Start()
	{
		// Found in Start, so OnClose depends on Start having run before the photo is closed.
		messagesystem = GetComponentInParent<MessageSystem>();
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
	/// <summary>
	/// Looks up the child once and caches the result in _image for later calls.
	/// </summary>
	private Image image
	{
		get {
            return _image = _image ?? (_image = transform.FindChild("Image").GetComponent<Image>());
        }
	}

	Button _close = null;
	private Button close
	{
		get {
			return _close = _close ?? (_close = transform.FindChild("MessageHome").GetComponent<Button>()); }
	}

    public void SetUp(string fileid)
	{
		image.sprite = ResourceManager.GetSprite(fileid);

		// Clearing first means repeated SetUp calls leave only one OnClose handler, so a single
		// tap closes the photo once.
		close.onClick.RemoveAllListeners();
		close.onClick.AddListener(OnClose);

		GetComponent<Animator>().SetTrigger("On");
        SoundMan.RequestSE(207);
    }

	public void OnClose()
	{
		// Removing the handler stops a second tap during the "Off" animation from calling
		// ClosePhoto again.
		close.onClick.RemoveAllListeners();
		GetComponent<Animator>().SetTrigger("Off");
		messagesystem.ClosePhoto();
        SoundMan.RequestSE(207);
    }
	#endregion

	// ----- ----- ----- ----- -----
	#region User method
	// ----- ----- ----- ----- -----

	#endregion
	#endregion

}
