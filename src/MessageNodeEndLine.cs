/*
 * Shows an end-of-conversation row: the message text goes through TextReplace and then into a
 * fixed format string. The row always reports a height of 77 and sits 50 to the left.
 */
using UnityEngine;
using UnityEngine.UI;
public class MessageNodeEndLine : MessageNodeBase
{
    const string DisplayFormat = "「{0}」/End";
    const float SizeEndLine = 77f;
    const float EndLinePositionX = -50f;
    RectTransform _RectTranform;
    Text           _Text;
    //=====================================================
    public override float GetMessageSize()
    {
        return SizeEndLine;
    }
    protected override void GetComponentCache()
    {
        _RectTranform = GetComponent< RectTransform >();
        _Text         = transform.FindChild( "Text" ).GetComponent< Text >();
    }
    protected override void Disp()
    {
        Debug.Log( "EndLine _MessageData.Text {0}".Formats( _MessageData.Text ) );
        _Text.text = DisplayFormat.Formats( TextReplace.ReplaceStr( _MessageData.Text ) );
    }
    public override void SetLayout( float height )
    {
        // Only the y position comes from the caller; x stays at the fixed offset.
        _RectTranform.anchoredPosition = new Vector2( EndLinePositionX, height );
    }
}
