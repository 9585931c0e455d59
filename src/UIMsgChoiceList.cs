/*
 * Scrollable list of choice buttons showing either the topics of one tab or reply options.
 * CreateTopics and CreateReplys both clear earlier rows and clone a hidden template per item under
 * ListPanel. Each keeps every row's UIToggle so rows can be destroyed or unselected later, then
 * scrolls to the top and resizes the list. The callbacks from SetupTopicAction and
 * SetupReplyAction are handed to each row when it is created, so they must be set before the rows
 * are built to take effect.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UIMsgChoiceList : UIMonoBehaviour
{
  GameObject _ReplyPanelOrigin;
  GameObject _TopicPanelOrigin;

  RectTransform _RectTransform;
  ScrollRect _ScrollRect;
  RectTransform _ListPanelRectTransform;

  List<UIToggle> _TopicToggleList = new List<UIToggle>();

  const float NodeSize = 200.0f;
  const float WindowMinSizeTopic = 500.0f;
  const float WindowMinSizeReply = 600.0f;
  const float ChoiceslistFixedSize = 100.0f;

  /// <summary>
  /// The defaults are no-ops and a check returning false, so rows built before setup get harmless
  /// callbacks and a pressed flag of false.
  /// </summary>
  Action<int, int, TopicMan.SelectListData> _PushTopicAction = (_, __, ___) => { };
  Action<TopicTextMan.TopicTextData> _PushReplyAction = (_) => { };
  Func<string, bool> _CheckPressedReply = (_) => { return false; };

  void Awake()
  {
    _ReplyPanelOrigin = this.GetDeepChildObject("ListPanel/t_MSG_REPLY");
    _ReplyPanelOrigin.SetActive(false);

    _TopicPanelOrigin = this.GetDeepChildObject("ListPanel/t_MSG_Topic");
    _TopicPanelOrigin.SetActive(false);

    _RectTransform = GetComponent<RectTransform>();
    _ScrollRect = GetComponent<ScrollRect>();

    _ListPanelRectTransform = this.GetDeepChildComponent<RectTransform>("ListPanel");
  }

  public void SetupTopicAction(Action<int, int, TopicMan.SelectListData> pushTopicAction)
  {
    _PushTopicAction = pushTopicAction;
  }

  public void SetupReplyAction(Action<TopicTextMan.TopicTextData> pushReplyAction, Func<string, bool> isPressedFunc)
  {
    _PushReplyAction = pushReplyAction;
    _CheckPressedReply = isPressedFunc;
  }

  public void CreateTopics(int tabNum)
  {
    ClearPanelList();

    var topicList = TopicMan.Ins.SelectList[tabNum];

    for (var i = 0; i != topicList.Count; ++i)
    {
      var topic = CreateTopic(i, tabNum, topicList[i]);

      var toggle = topic.GetComponent<UIToggle>();
      _TopicToggleList.Add(toggle);
    }

    // A normalized position of 1 scrolls the list back to its top.
    _ScrollRect.verticalNormalizedPosition = 1.0f;

    var count = topicList.Count;
    // Topic list height grows by 200 per item with a 500 floor: 2 topics give max(500, 400) = 500,
    // and 4 topics give 800.
    _ListPanelRectTransform.sizeDelta = new Vector2(0.0f, calcSendWindowTopic(count));

    SetScrollListSize(false);
  }

  public void CreateReplys(List<TopicTextMan.TopicTextData> dataList, bool isShuffle)
  {
    if (isShuffle)
    {
      dataList.Shuffle();
    }

    ClearPanelList();

    for (var i = 0; i != dataList.Count; ++i)
    {
      var reply = CreateReply(i, dataList[i]);
      var toggle = reply.GetComponent<UIToggle>();
      var rect = reply.GetComponent<RectTransform>();

      // ←の中でできなかったので
      rect.sizeDelta = new Vector2(0.0f, calcSendWindowReply(dataList.Count));

      _TopicToggleList.Add(toggle);
    }

    _ScrollRect.verticalNormalizedPosition = 1.0f;

    var count = dataList.Count;
    _ListPanelRectTransform.sizeDelta = new Vector2(0.0f, WindowMinSizeReply);

    SetScrollListSize(true);
  }

  public void ClearPanelList()
  {
    _TopicToggleList.ForEach(toggle => Destroy(toggle.gameObject));
    _TopicToggleList.Clear();
  }

  public void SetToggleOff()
  {
    for (int i = 0, size = _TopicToggleList.Count; i != size; ++i)
    {
      _TopicToggleList[i].SetOnOff(false);
    }
  }

  GameObject CreateReply(int index, TopicTextMan.TopicTextData data)
  {
    var g = _ReplyPanelOrigin.CreateChild(_ListPanelRectTransform, "Rep_{0}".Formats(index));
    g.SetActive(true);
    var button = g.GetComponent<MessageReplyButton>();

    // The pressed flag is looked up by the reply's BranchTargetID.
    var isPressed = _CheckPressedReply(data.BranchTargetID);
    button.SetData(data, isPressed);
    button.SetupAction(_PushReplyAction);

    return g;
  }

  GameObject CreateTopic(int index, int tabNum, TopicMan.SelectListData data)
  {
    var g = _TopicPanelOrigin.CreateChild(_ListPanelRectTransform, "Topic_{0}".Formats(index));
    g.SetActive(true);
    var button = g.GetComponent<MessageTopicButton>();
    button.SetData(data);

    button.SetupAction(index, tabNum, _PushTopicAction);

    return g;
  }

  float calcSendWindowTopic(int num)
  {
    return Mathf.Max(WindowMinSizeTopic, NodeSize * num);
  }

  float calcSendWindowReply(int num)
  {
    return WindowMinSizeReply / num;
  }

  void SetScrollListSize(bool isReply)
  {
    // Reply mode shifts the view down by 50 and gives it a vertical size delta of 100, while topic
    // mode sets both back to 0.
    _RectTransform.anchoredPosition = new Vector2(0.0f, isReply ? -50 : 0);
    _RectTransform.sizeDelta = new Vector2(0.0f, isReply ? ChoiceslistFixedSize : 0.0f);
  }
}
