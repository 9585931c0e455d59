/*
 * Gallery top button that also shows or hides its child new-mark image, found once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGalleryTopButton : UIButton
{
    Image _NewImage;

    protected override void Awake()
    {
        base.Awake();
        this._NewImage = GetDeepChildComponent<Image>("Image00");
    }

    public void SetNew(bool isNew)
    {
        _NewImage.gameObject.SetActive(isNew);
    }
}
