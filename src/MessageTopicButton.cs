/*
 * One row of the topic list. Awake finds the toggle, name text, icon and marks by child name.
 * SetData shows a topic's name after TextReplace.ReplaceStr, its icon sprite and its New and
 * Deadline marks. SetupAction wires the toggle to report the row's index, tab number and data. The
 * icon and both marks are optional and are skipped when their children are absent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 話題リストの一行。名前・種類のアイコン・New・期限の印を出し、押されたら話題を渡す
/// </summary>
public class MessageTopicButton : UIMonoBehaviour
{
    UIToggle _Toggle;
    Text _TopicNameText;
    Image _IconImage;
    GameObject _NewMark;
    GameObject _DeadlineMark;
    //データ
    TopicMan.SelectListData _Data = new TopicMan.SelectListData();
    //=====================================================
    void Awake()
    {
        _Toggle        = GetComponent< UIToggle >();
        _TopicNameText = this.GetDeepChildComponent< Text >( "Text00" );
        _IconImage     = this.GetDeepChildComponent< Image >( "Icon" );
        _NewMark       = this.GetDeepChildObject( "New" );
        _DeadlineMark  = this.GetDeepChildObject( "Deadline" );
    }
    public void SetupAction( int index, int tabNum, Action< int, int, TopicMan.SelectListData > action )
    {
        // The lambda reads _Data when the toggle fires, so a SetData call made after SetupAction
        // still passes the latest data.
        _Toggle.SetupAction( () => action( index, tabNum, _Data ) );
    }
    //=====================================================
    public void SetData( TopicMan.SelectListData data )
    {
        _Data = data;
        _TopicNameText.text = TextReplace.ReplaceStr( data.Name );
        if( _IconImage != null )
        {
            _IconImage.sprite = ResourceManager.GetSprite( Singleton<TopicMan>.Ins.ToSpriteName( data.Icon ) );
        }
        if( _NewMark != null )
        {
            _NewMark.SetActive( data.IsNew );
        }
        if( _DeadlineMark != null )
        {
            _DeadlineMark.SetActive( data.IsDeadline );
        }
    }
}
