/*
 * Shop button that can show or hide its child new-item marker.
 */
using UnityEngine;

public class UIShopTopButton : UIButton
{
	private UnityEngine.UI.Image _NewImage;

	protected override void Awake()
	{
		base.Awake();

		_NewImage = this.GetDeepChildComponent<UnityEngine.UI.Image>("Image00");
	}

	public void SetNew(bool isNew)
	{
		_NewImage.gameObject.SetActive(isNew);
	}
}
