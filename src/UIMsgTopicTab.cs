/*
 * Manages four topic tab toggles and their New badges. Awake adds a UIToggle to each tab child and
 * collects the toggles and badge images in the same 0-to-3 order. An index therefore picks the
 * same tab in both lists and matches the number SetupToggle passes to the callback. Turning a tab
 * on also refreshes every badge from TopicMan.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIMsgTopicTab : UIMonoBehaviour
{
    UIToggle _RecommendToggle;  // おすすめ
    UIToggle _NormalToggle;     // 日常
    UIToggle _QuestToggle;      // クエスト
    UIToggle _TweetToggle;      // ツイート

    List<UIToggle> _ToggleList = new List<UIToggle>();

    List<Image> _NewImageList = new List<Image>();  // new画像

    void Awake()
    {
        _RecommendToggle = this.AddDeepChildComponent<UIToggle>("TopicTab00");
        _NormalToggle = this.AddDeepChildComponent<UIToggle>("TopicTab01");
        _QuestToggle = this.AddDeepChildComponent<UIToggle>("TopicTab02");
        _TweetToggle = this.AddDeepChildComponent<UIToggle>("TopicTab03");

        _ToggleList.Add(_RecommendToggle);
        _ToggleList.Add(_NormalToggle);
        _ToggleList.Add(_QuestToggle);
        _ToggleList.Add(_TweetToggle);

        _NewImageList.Add(this.GetDeepChildComponent<Image>("TopicTab00/New"));
        _NewImageList.Add(this.GetDeepChildComponent<Image>("TopicTab01/New"));
        _NewImageList.Add(this.GetDeepChildComponent<Image>("TopicTab02/New"));
        _NewImageList.Add(this.GetDeepChildComponent<Image>("TopicTab03/New"));
    }

    /// <summary>
    /// トグル押下時アクションの設定
    /// </summary>
    /// <param name="pushToggleAction">入力アクション</param>
    public void SetupToggle(Action<int> pushToggleAction)
    {
        // Each toggle reports its fixed position in _ToggleList, 0 to 3, to the shared callback.
        _RecommendToggle.SetupAction(() => pushToggleAction.Invoke(0));
        _NormalToggle.SetupAction(() => pushToggleAction.Invoke(1));
        _QuestToggle.SetupAction(() => pushToggleAction.Invoke(2));
        _TweetToggle.SetupAction(() => pushToggleAction.Invoke(3));
    }

    /// <summary>
    /// トグルをオンにする。
    /// </summary>
    /// <param name="index">対象インデックス</param>
    public void SetToggleOn(int index = 0)
    {
        // The index must be 0 to 3; any other value is outside the list.
        _ToggleList[index].On();
        // new画像の表示切替えもここで行う。
        SetNew();
    }

    /// <summary>
    /// new画像のオン/オフを切り替える。
    /// </summary>
    public void SetNew()
    {
        SetNew(0);
        SetNew(1);
        SetNew(2);
        SetNew(3);
    }

    /// <summary>
    /// new画像のオン/オフを切り替える。
    /// </summary>
    /// <param name="tabNo">タブ番号</param>
    private void SetNew(int tabNo)
    {
        // The badge is shown exactly when TopicMan reports new topics for that tab number.
        _NewImageList[tabNo].enabled = Singleton<TopicMan>.Ins.IsNewTopic(tabNo);
    }
}
