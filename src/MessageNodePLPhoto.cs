/*
 * Shows a photo sent by the player: the message text is passed to MessageAttachedImage as the
 * image reference. The row height follows the button's current height.
 */
using UnityEngine;
public class MessageNodePLPhoto : MessageNodeBase
{
    const float SizeMargin = 10f;
    //=====================================================
    MessageAttachedImage AttachedImage;
    //=====================================================
    RectTransform ButtonRectTransform;
    RectTransform _RectTranform;
    //=====================================================
    public override float GetMessageSize()
    {
        // Adds a 10-unit margin to the button height, so 400 becomes 410. Unlike the text rows,
        // this reads the cached transform directly, so SetDisp must have run first.
        return ButtonRectTransform.sizeDelta.y + SizeMargin;
    }
    protected override void GetComponentCache()
    {
        AttachedImage       = GetComponent< MessageAttachedImage >();
        ButtonRectTransform = transform.FindChild( "Button" ).GetComponent< RectTransform >();
        _RectTranform       = GetComponent< RectTransform >();
    }
    protected override void Disp()
    {
        AttachedImage.SetImage( _MessageData.Text );
    }
    public override void SetLayout( float height )
    {
        _RectTranform.anchoredPosition = new Vector2( 0, height );
    }
}
