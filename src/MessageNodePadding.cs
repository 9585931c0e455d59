/*
 * Empty spacer row: Disp shows nothing, and the row always reports a height of 50, placed at x 0
 * and the given height.
 */
using UnityEngine;
public class MessageNodePadding : MessageNodeBase
{
    const float PaddingSize = 50f;
    RectTransform _RectTranform;
    //=====================================================
    public override float GetMessageSize()
    {
        return PaddingSize;
    }
    protected override void GetComponentCache()
    {
        _RectTranform = GetComponent< RectTransform >();
    }
    protected override void Disp()
    {
    }
    public override void SetLayout( float height )
    {
        _RectTranform.anchoredPosition = new Vector2( 0, height );
    }
}
