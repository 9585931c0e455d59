/*
 * Shows the player's own message bubble with a read marker beside it. Disp sets the text and
 * raises IsUpdate. The marker is moved in the next Update rather than in Disp, reading the
 * bubble's sizeDelta in that later frame.
 */
using UnityEngine;
using UnityEngine.UI;
public class MessageNodePLMessage : MessageNodeBase
{
    Text         MessageText;
    RectTransform _RectTranform;
    Text         ReadText;
    RectTransform HukidashiTrans;
    /// <summary>
    /// Set by Disp and cleared after one repositioning, so the marker moves once per new text.
    /// </summary>
    bool         IsUpdate;
    //=====================================================
    void Update()
    {
        if( IsUpdate == true )
        {
            IsUpdate = false;
            // Example: a bubble 300 wide and 120 tall puts the marker at (-350, -120).
            float x = -HukidashiTrans.sizeDelta.x - 50f;
            float y = -HukidashiTrans.sizeDelta.y;
            ReadText.transform.localPosition = new Vector3( x, y, 0f );
        }
    }
    public override float GetMessageSize()
    {
        if( MessageText == null )
        {
            Debug.LogError( "MessageText is Null." );
            return GetSizeFromTextLine( string.Empty );
        }

        return GetSizeFromTextLine( MessageText.text );
    }
    protected override void GetComponentCache()
    {
        MessageText   = transform.FindChild( "Image/Text00" ).GetComponent< Text >();
        _RectTranform = GetComponent< RectTransform >();
        ReadText      = transform.FindChild( "Text00" ).GetComponent< Text >();
        HukidashiTrans = transform.FindChild( "Image" ).GetComponent< RectTransform >();
    }
    protected override void Disp()
    {
        MessageText.text = TextReplace.ReplaceStr( _MessageData.Text );
        IsUpdate = true;
    }
    public override void SetLayout( float height )
    {
        _RectTranform.anchoredPosition = new Vector2( 0, height );
    }
    //既読を消す
    public void SetAlreadyRead()
    {
        ReadText.text = string.Empty;
    }
}
