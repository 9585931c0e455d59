/*
 * Defines one chat-log entry and the factory methods that fill it for each entry kind. The same
 * three string fields carry different meanings per kind. For EndLine, Text carries a topic title,
 * and for MyPhoto it carries an image ID. For QuestClear, Text holds a quest name and ID holds a
 * still ID. The speech kinds keep sender, text and message ID.
 */
using System;

[Serializable]
public class MessageData
{
  public enum MessageType
  {
    MyMessage,
    PartnerMessage,
    PartnerWritingMessage,
    EndLine,
    MyPhoto,
    QuestClear,
    Patting,
  }

  public string ID;
  public MessageType MsgType;
  public string SenderName;

  /// <summary>
  /// TextArea only changes how Unity's inspector edits this field; it has no effect at runtime.
  /// </summary>
  [UnityEngine.TextArea]
  public string Text;

  public static MessageData CreateMyMessageData(string name, string text, string id)
  {
    var data = new MessageData();
    data.MsgType = MessageData.MessageType.MyMessage;
    data.Text = text;
    data.SenderName = name;
    data.ID = id;

    return data;
  }

  public static MessageData CreatePartnerMessageData(string name, string text, string id)
  {
    var data = new MessageData
    {
      MsgType = MessageType.PartnerMessage,
      Text = text,
      SenderName = name,
      ID = id,
    };
    return data;
  }

  /// <summary>
  /// Builds a writing-in-progress entry with no Text or ID; the sender is the first fixed name when
  /// MainSystem.Ins.CharacterNoNow is 0 and the second name otherwise.
  /// </summary>
  public static MessageData CreatePartnerMessageData()
  {
    var data = new MessageData
    {
      MsgType = MessageType.PartnerWritingMessage,
      SenderName = MainSystem.Ins.CharacterNoNow == 0 ? "ハルト" : "アオイ"
    };
    return data;
  }

  public static MessageData CreateEndLineData(string topicID)
  {
    var data = new MessageData
    {
      MsgType = MessageType.EndLine,
      Text = topicID,
      SenderName = string.Empty,
      ID = string.Empty,
    };
    return data;
  }

  public static MessageData CreatePatting()
  {
    var data = new MessageData
    {
      MsgType = MessageType.Patting,
      Text = string.Empty,
      SenderName = string.Empty,
      ID = string.Empty,
    };
    return data;
  }

  /// <summary>
  /// imageID=uiファイル名
  /// </summary>
  public static MessageData CreateMyPhoto(string imageID)
  {
    var data = new MessageData
    {
      MsgType = MessageType.MyPhoto,
      Text = imageID,
      SenderName = string.Empty,
      ID = string.Empty,
    };
    return data;
  }

  public static MessageData CreateQuestClear(string questName, string stillID)
  {
    var data = new MessageData
    {
      MsgType = MessageType.QuestClear,
      Text = questName,
      SenderName = string.Empty,
      ID = stillID,
    };
    return data;
  }
}
