/*
 * Row that holds a quest-clear stamp, with a fixed height of 570; it hands its message to
 * MessageQuestClearStamp for setup.
 */
using UnityEngine;
using UnityEngine.UI;
public class MessageNodeQuestClear : MessageNodeBase
{
    const float StampSize = 570f;
    RectTransform _RectTranform;
    //=======================================================
    MessageQuestClearStamp QuestClearStamp;
    //=======================================================
    public override float GetMessageSize()
    {
        return StampSize;
    }
    protected override void GetComponentCache()
    {
        QuestClearStamp = GetComponent< MessageQuestClearStamp >();
        _RectTranform   = GetComponent< RectTransform >();
    }
    protected override void Disp()
    {
        // An empty ID leaves the stamp untouched, because SetUp uses the ID as a still key.
        if( _MessageData.ID == string.Empty ) { return; }
        QuestClearStamp.SetUp( _MessageData );
    }
    public override void SetLayout( float height )
    {
        _RectTranform.anchoredPosition = new Vector2( 0, height );
    }
}
