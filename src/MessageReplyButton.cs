/*
 * A reply choice button: SetData shows the choice text and enables the toggle unless it was
 * already pressed. SetupAction makes a tap pass the current data to a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class MessageReplyButton : UIMonoBehaviour
{
    UIToggle _Toggle;
    Text _ReplyMsgText;
    //データ
    TopicTextMan.TopicTextData _Data = new TopicTextMan.TopicTextData();
    //=====================================================
    void Awake()
    {
        _Toggle       = GetComponent< UIToggle >();
        _ReplyMsgText = this.GetDeepChildComponent< Text >( "Text00" );
    }
    public void SetupAction( Action< TopicTextMan.TopicTextData > action )
    {
        Action tapAction = () =>
        {
            // _Data is read at tap time, so the callback receives whatever data was set after
            // SetupAction.
            action( _Data );
        };
        _Toggle.SetupAction( tapAction );
    }
    //=====================================================
    public void SetData( TopicTextMan.TopicTextData data, bool isPressed )
    {
        _Data = data;
        _ReplyMsgText.text = TextReplace.ReplaceStr( data.Text );
        if( isPressed == true )
        {
            _Toggle.SetInteractive( false );
        }
        else
        {
            _Toggle.SetInteractive( true );
        }
    }
}
