/*
 * Adds the topic tab bar and choice list components to named child objects in Awake and exposes
 * them read-only so other panels can drive them.
 */
using UnityEngine;

public class UIMsgMsgListPanel : UIMonoBehaviour
{
    UIMsgTopicTab _TopicTab;
    UIMsgChoiceList _ChoiceList;

    #region Prop

    public UIMsgTopicTab TopicTab { get { return _TopicTab; } }
    public UIMsgChoiceList ChoiceList { get { return _ChoiceList; } }

    #endregion //Prop

    void Awake()
    {
        _TopicTab = this.AddDeepChildComponent<UIMsgTopicTab>("TopicTabs");
        _ChoiceList = this.AddDeepChildComponent<UIMsgChoiceList>("ChoicesList");
    }
}
