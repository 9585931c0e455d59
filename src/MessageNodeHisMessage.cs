/*
 * Shows an incoming message bubble with the sender's face icon. Disp writes the replaced text and
 * picks the icon sprite by sender name. GetMessageSize measures the text already in the bubble, so
 * it reflects the message only after SetDisp has run.
 */
using UnityEngine;
using UnityEngine.UI;
public class MessageNodeHisMessage : MessageNodeBase
{
    const string HarutoIconName = "T_MesFriend00";
    const string AoiIconName    = "T_MesFriend01";
    RectTransform _RectTranform;
    Text          MessageText;
    Image         SenderIcon;
    //=====================================================
    public override float GetMessageSize()
    {
        // Before the component cache is filled there is no text to measure, so an error is logged
        // and the one-line size of an empty string is returned.
        if( MessageText == null )
        {
            Debug.LogError( "MessageText is Null." );
            return GetSizeFromTextLine( string.Empty );
        }

        return GetSizeFromTextLine( MessageText.text );
    }
    protected override void GetComponentCache()
    {
        MessageText = transform.FindChild( "Image/Text00" ).GetComponent< Text >();
        SenderIcon  = transform.FindChild( "ImageFace" ).GetComponent< Image >();
        _RectTranform = GetComponent< RectTransform >();
    }
    protected override void Disp()
    {
        MessageText.text = TextReplace.ReplaceStr( _MessageData.Text );
        SenderIcon.sprite = GetSpriteCharacterIcon( _MessageData.SenderName );
    }
    public override void SetLayout( float height )
    {
        _RectTranform.anchoredPosition = new Vector2( 0, height );
    }
    Sprite GetSpriteCharacterIcon( string characterName )
    {
        return ResourceManager.GetSprite( GetCharaIconSpriteName( characterName ) );
    }
    string GetCharaIconSpriteName( string characterName )
    {
        // Only two sender names map to icons; any other name passes an empty sprite name to
        // ResourceManager.
        switch( characterName )
        {
        case "ハルト":
            return HarutoIconName;
        case "アオイ":
            return AoiIconName;
        default:
            return string.Empty;
        }
    }
}
