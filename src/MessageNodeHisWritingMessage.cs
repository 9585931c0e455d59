/*
 * Shows an incoming "typing" row that has only the sender's icon and no text. Its height is fixed
 * at one text line, so it takes the space of a short message.
 */
using UnityEngine;
using UnityEngine.UI;
public class MessageNodeHisWritingMessage : MessageNodeBase
{
    const string HarutoIconName = "T_MesFriend00";
    const string AoiIconName    = "T_MesFriend01";
    RectTransform _RectTranform;
    Image         SenderIcon;
    //=====================================================
    public override float GetMessageSize()
    {
        //書いている最中はサイズ1行分
        return GetSizeFromTextLine( " " );
    }
    protected override void GetComponentCache()
    {
        // If the "ImageFace" child is missing, FindChild returns null and the GetComponent call
        // throws.
        SenderIcon    = transform.FindChild( "ImageFace" ).GetComponent< Image >();
        _RectTranform = GetComponent< RectTransform >();
    }
    protected override void Disp()
    {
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
        // Same name-to-icon mapping as the received-message row; unknown names give an empty
        // sprite name.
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
