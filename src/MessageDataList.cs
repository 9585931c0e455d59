/*
 * Builds a flat list of MessageData entries from the topic log manager. LoadLogsFromSystem walks
 * every past log block and then the current one. TopicTextMan.Ins.LoadLogText expands each block's
 * IDs into text data, and each text item becomes one or two entries according to its command. Each
 * past block is closed with an end line, an optional quest-clear entry and a padding entry, while
 * the current block gets messages only. Nothing in this class clears _DataList, so a second load
 * appends after the first.
 */
using System.Collections.Generic;
using System.Linq;

public class MessageDataList
{
  /// <summary>
  /// Returns the live list, not a copy, so callers see later additions and any change they make
  /// affects this object.
  /// </summary>
  public List<MessageData> DataList
  {
    get
    {
      return _DataList;
    }
  }

  List<MessageData> _DataList = new List<MessageData>();

  public void LoadLogsFromSystem()
  {
    var past = TopicTextMan.Ins.PastLogDataList;
    for (var i = 0; i != past.Count; ++i)
    {
      // past[i].LogListのうち、IDのみ取得
      var list = past[i].LogList.Select(data => data.ID).ToList();

      AddPastLogs(past[i].Title, list);
    }

    AddCurrentLogs(TopicTextMan.Ins.NowLogData.Title, TopicTextMan.Ins.NowLogData.LogList);
  }

  /// <summary>
  /// 1ブロック分のメッセージデータをリストに追加します.
  /// </summary>
  /// <param name="topicID">トピックID</param>
  /// <param name="passedID">選択肢IDのリスト</param>
  public void AddPastLogs(string topicID, List<string> passedID)
  {
    // Only null is rejected here; an empty topicID still reaches the lookups, unlike
    // AddCurrentLogs, which also skips empty.
    if (null == topicID)
    {
      return;
    }

    // 追加すべきリストをロード
    var baseList = new List<TopicTextMan.TopicTextData>();
    TopicTextMan.Ins.LoadLogText(topicID, passedID, ref baseList);

    // メッセージ追加
    baseList.ForEach(data => AddLog(data));

    // 終了テープ追加
    AddEndLine(topicID);

    // クエスト終了メッセージ追加
    AddQuestClearIfQuestID(topicID);

    // 次ブロックまでのパディング追加
    AddPadding();
  }

  public void AddCurrentLogs(string topicID, List<TopicTextMan.TopicLogData> nowLogList)
  {
    if (null == topicID)
    {
      return;
    }
    if (topicID == string.Empty)
    {
      return;
    }

    // Only the IDs of the current log entries are used, matching the ID list LoadLogsFromSystem
    // builds for each past block.
    var passedID = nowLogList.Select(data => data.ID).ToList();
    var baseList = new List<TopicTextMan.TopicTextData>();
    TopicTextMan.Ins.LoadLogText(topicID, passedID, ref baseList);
    baseList.ForEach(data => AddLog(data));
  }

  /// <summary>
  /// Commands other than Send, Incoming and BranchTarget add nothing and only log an error.
  /// </summary>
  void AddLog(TopicTextMan.TopicTextData topicTextData)
  {
    switch (topicTextData.Command)
    {
      case TopicTextMan.TextCommand.Send:
        AddLogSend(topicTextData);
        break;

      case TopicTextMan.TextCommand.Incoming:
        AddLogIncoming(topicTextData);
        break;

      case TopicTextMan.TextCommand.BranchTarget:
        AddLogBranchTarget(topicTextData);
        break;

      default:
        UnityEngine.Debug.LogError("過去ログ生成エラー　{0}".Formats(topicTextData));
        break;
    }
  }

  void AddLogSend(TopicTextMan.TopicTextData topicTextData)
  {
    var send = MessageData.CreateMyMessageData(topicTextData.SenderName, topicTextData.Text, topicTextData.ID);
    _DataList.Add(send);

    // A Send item with an attached file produces two entries: the message first, then a MyPhoto
    // entry whose Text is the file ID.
    if (!topicTextData.AttachedFileID.HasValue())
    {
      return;
    }

    var image = MessageData.CreateMyPhoto(topicTextData.AttachedFileID);
    _DataList.Add(image);
  }

  void AddLogIncoming(TopicTextMan.TopicTextData topicTextData)
  {
    var incoming = MessageData.CreatePartnerMessageData(topicTextData.SenderName, topicTextData.Text, topicTextData.ID);
    _DataList.Add(incoming);
  }

  void AddLogBranchTarget(TopicTextMan.TopicTextData topicTextData)
  {
    // senderNameの指定は必ず入った
    if (!topicTextData.SenderName.HasValue())
    {
      UnityEngine.Debug.LogError("送信者名がありません");
      return;
    }

    // Sender names matching one of the three player placeholders are laid out as the player's own
    // messages; every other name becomes a partner message.
    if (IsPlayer(topicTextData.SenderName))
    {
      AddLogSend(topicTextData);
    }
    else
    {
      AddLogIncoming(topicTextData);
    }
  }

  void AddEndLine(string topicID)
  {
    var line = MessageData.CreateEndLineData(GetTopicTitle(topicID));
    _DataList.Add(line);
  }

  /// <summary>
  /// Topicデータを調べて、クエスト報酬があればクエストクリアの旨を追加します.
  /// 報酬が無ければ何もしません.
  /// </summary>
  void AddQuestClearIfQuestID(string topicID)
  {
    // Both a quest ID and a still reward ID must be non-empty for the clear entry to be added; the
    // quest name then comes from MonitorQuestMan.
    var questID = GetQuestID(topicID);
    if (!questID.HasValue())
    {
      return;
    }

    var stillID = GetHasStillReward(topicID);
    if (!stillID.HasValue())
    {
      return;
    }

    var questName = MonitorQuestMan.Ins.GetQuestDataList(questID).QuestName;
    var clearData = MessageData.CreateQuestClear(questName, stillID);
    _DataList.Add(clearData);
  }

  void AddPadding()
  {
    var patting = MessageData.CreatePatting();
    _DataList.Add(patting);
  }

  bool IsPlayer(string name)
  {
    if (!name.HasValue())
    {
      return false;
    }
    if (name.IsAny(new string[] { "<PL_N>", "<PL_M>", "<PL_H>" }))
    {
      return true;
    }
    return false;
  }

  string GetTopicTitle(string topicID)
  {
    // IDs beginning with "bo" are looked up in the income table and all others in the topic table;
    // GetHasStillReward and GetQuestID use the same split with differently named fields.
    if (topicID.StartsWith("bo"))
    {
      return TopicMan.Ins.GetIncomeTableData(topicID).Name;
    }
    else
    {
      return TopicMan.Ins.GetTopicData(topicID).Name;
    }
  }

  string GetHasStillReward(string topicID)
  {
    if (topicID.StartsWith("bo"))
    {
      return TopicMan.Ins.GetIncomeTableData(topicID).OnStillID;
    }
    else
    {
      return TopicMan.Ins.GetTopicData(topicID).SetStillID;
    }
  }

  string GetQuestID(string topicID)
  {
    if (topicID.StartsWith("bo"))
    {
      return TopicMan.Ins.GetIncomeTableData(topicID).OnMonitorID;
    }
    else
    {
      return TopicMan.Ins.GetTopicData(topicID).SetMonitorEventID;
    }
  }
}
