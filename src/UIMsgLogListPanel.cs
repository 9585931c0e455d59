/*
 * Builds the scrolling list of logged topics for one tab. CreateTopicList destroys the previous
 * rows, then walks the tab's categories from TopicLogMan and clones a hidden category-title
 * template and a hidden topic-row template under the list parent. Each topic row receives the
 * callback stored by SetupButtonAction, so that callback must be set before the list is built.
 * Every clone is tracked in one list so the next build can destroy it. The scroll position can be
 * saved to UIMan and restored through the two rect methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMsgLogListPanel : UIMonoBehaviour
{
    GameObject _ListCategoryOrigin;
    GameObject _TopicOrigin;
    Transform _ListParent;
    ScrollRect _ScrollRect;

    List<GameObject> _TopicPanelList = new List<GameObject>();
    /// <summary>
    /// Starts as a no-op so rows built before SetupButtonAction still hold a non-null callback;
    /// each row keeps the callback it was built with.
    /// </summary>
    Action<string> _PushTopicAction = (string a) => { };

    /// <summary>
    /// Indexed by category position when tab 0 is shown.
    /// </summary>
    static readonly List<string> StroyCategoryNames = new List<string>() // シナリオのカテゴリ
    {
        "プロローグ",
        "エピソード 1",
        "エピソード 2",
        "エピソード 3",
        "エピソード 4",
        "エピソード 5",
        "エピソード 6",
        "その他",
    };

    static readonly List<string> NormalCategoryNames = new List<string>() // 日常のカテゴリ
    {
        "公園",
        "喫茶店",
        "農園",
        "図書館",
        "浜辺",
        "洞窟",
        "雑木林",
        "廃棄場",
        "その他",
    };

    void Awake()
    {
        // Both templates are hidden here so only the clones made from them appear in the list.
        _ListCategoryOrigin = this.GetDeepChildObject("MessageList/ListPanel/ListCategory");
        _ListCategoryOrigin.gameObject.SetActive(false);

        _TopicOrigin = this.GetDeepChildObject("MessageList/ListPanel/Topic");
        _TopicOrigin.gameObject.SetActive(false);

        _ListParent = this.GetDeepChildComponent<Transform>("MessageList/ListPanel");

        _ScrollRect = this.GetDeepChildComponent<ScrollRect>("MessageList");
    }

    public void SetupButtonAction(Action<string> pushTopicAction)
    {
        _PushTopicAction = pushTopicAction;
    }

    public void CreateTopicList(int tabIndex)
    {
        Debug.Log(("[UI]".Cyan() + "TabCreate : {0}".Formats(tabIndex)));
        ClearTopicPanel();

        var topicList = Singleton<TopicLogMan>.Ins.LogTopicIDList[tabIndex];

        // Counts every category, including ones that end up with no rows, so the title index stays
        // aligned with the category's position in the tab's list.
        int categoryNum = 0;
        foreach (var topicIdList in topicList) //カテゴリ
        {
            // Reset for each category, so the title goes in just before the first shown topic; a
            // category with no completed topics gets no title at all.
            bool pushTitle = tabIndex != 3; // ツイート以外は最初にタイトルを挿入する

            foreach (var id in topicIdList) // カテゴリ内リスト
            {
                // 完成情報がない場合は除外する
                if (Singleton<TopicLogMan>.Ins.GetTopicLog(id).Count.Count == 0)
                {
                    continue;
                }

                // 完成情報がある場合
                if (pushTitle)
                {
                    // 最初のcategoryなら、カテゴリタイトルを先に押す
                    var categoryTitle = ToCategoryTitle(tabIndex, categoryNum);
                    CreateCategoryPanel(categoryTitle);
                    pushTitle = false;
                }

                CreateTopicPanel(id);
            }

            categoryNum++;
        }
    }

    void CreateCategoryPanel(string categoryTitle)
    {
        // The clone is tracked in _TopicPanelList so the next ClearTopicPanel destroys it along
        // with the topic rows.
        var obj = _ListCategoryOrigin.CreateChild(_ListParent);
        obj.SetActive(true);
        var text = obj.GetDeepChildComponent<Text>("BG/Text00");
        text.text = categoryTitle;

        _TopicPanelList.Add(obj);
    }

    void CreateTopicPanel(string id)
    {

        var obj = _TopicOrigin.CreateChild(_ListParent);
        obj.SetActive(true);
        var topicPanel = obj.GetComponent<UIMsgLogPanel>();
        // The row is handed whatever callback is stored at this moment.
        topicPanel.Setup(id, _PushTopicAction);

        _TopicPanelList.Add(obj);
    }

    void ClearTopicPanel()
    {
        _TopicPanelList.ForEach(obj => GameObject.Destroy(obj));
        _TopicPanelList.Clear();
    }

    public void SetRectVertical(float rate)
    {
        _ScrollRect.verticalNormalizedPosition = rate;
    }

    public void UpdateRectVertical()
    {
        // Stores the current position in a static on UIMan so a later SetRectVertical call can
        // restore it.
        UIMan.ScrollRectVerticalRateForMsgLog = _ScrollRect.verticalNormalizedPosition;
    }

    /// <summary>
    /// Example: tab 1 with category 2 gives NormalCategoryNames[2]; tab 2 asks MonitorQuestMan for
    /// the quest name; tab 3 or any other value gives an empty title.
    /// </summary>
    string ToCategoryTitle(int tabNum, int categoryNum)
    {
        switch (tabNum)
        {
            case 0: return StroyCategoryNames[categoryNum];
            case 1: return NormalCategoryNames[categoryNum];
            case 2: return Singleton<MonitorQuestMan>.Ins.GetQuestName(categoryNum);
            default: return string.Empty;
        }
    }
}
