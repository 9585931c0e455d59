/*
 * Lays out the messenger timeline, keeping two node lists under one board: a log list rebuilt
 * wholesale from saved messages, and a current list that grows one message at a time. Nodes are
 * cloned from hidden templates chosen by message type and stacked top-down by SetLayout, which
 * also sizes the board and makes the nodes visible. SetLog and SetCurrent hide one list and lay
 * out the other. The current list keeps at most five padding nodes; past that, the oldest nodes
 * are destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

// Messageのレイアウトを制御するクラス
public class UIMsgTimeLine : UIMonoBehaviour
{

    // -------------------------------------------------------------------
    // DEFINE

    /// <summary>
    /// 表示しておけるトピックの限界量 (パディングの数)
    /// </summary>
    const int LimitCurrentLogTopicNum = 5;

    // -------------------------------------------------------------------
    // PRIVATE MEMBER

    MessageSystem _MessageSystem;
    /// <summary>
    /// Each list owns its node GameObjects; clearing or trimming a list destroys them.
    /// </summary>
    List<MessageNodeBase> LogNodeList = new List<MessageNodeBase>();
    List<MessageNodeBase> CurrentNodeList = new List<MessageNodeBase>();

    RectTransform MyTransform;

    float SpaceMessageNode = 65;            // 会話の間隔
    /// <summary>
    /// The board never shrinks below this height in the normal layout, or below the reply value
    /// while replying.
    /// </summary>
    float MinHeightTimeLineArea = 1500;     // タイムラインエリアのy軸最低位置
    float MinHeightTimeLineAreaAtReply = 900; // 返信中のタイムラインエリアのy軸最低位置

    float StartLayoutPosition = -50;        // レイアウト制御開始時のy軸位置

    /// <summary>
    /// Counts padding nodes in the current list; reset by AddCurrentSystemLog and lowered whenever
    /// CheckTopicNumLimit trims.
    /// </summary>
    int CurrentLogTopicNum;                 // トピック数
    MessageScrollRect _ScrollRect;

    // 生成の際に使われるオリジナル
    GameObject OriginalNodeMyPanel;
    GameObject OriginalNodeNPCPanel;
    GameObject OriginalNodeNPCWritingPanel;
    GameObject OriginalNodeMyPhoto;
    GameObject OriginalNodeEndLine;
    GameObject OriginalNodeClear;
    GameObject OriginalNodePatting;
    // -------------------------------------------------------------------
    // PUBLIC  MEMBER (Property)

    MessageSystem MessageSystem
    {
        get
        {
            // Looked up lazily so callers reached before Awake still find the parent system.
            if (_MessageSystem == null) _MessageSystem = GetComponentInParent<MessageSystem>();
            return _MessageSystem;
        }
    }

    MessageScrollRect ScrollRect
    {
        get
        {
            if (_ScrollRect == null) _ScrollRect = GetComponent<MessageScrollRect>();
            return _ScrollRect;
        }
    }

    // -------------------------------------------------------------------
    // MonoBehaviour

    void Awake()
    {
        MyTransform = this.GetDeepChildComponent<RectTransform>("MessageBoard");
        _MessageSystem = GetComponentInParent<MessageSystem>();
        _ScrollRect = GetComponent<MessageScrollRect>();
        GetOriginalNodes();
    }

    void Update()
    {
        // Scrolling is turned off while a still image is shown and back on afterwards.
        _ScrollRect.enabled = !Singleton<StillController>.Ins.IsDispStill;
    }

    #region Interface

    public void SetupTapAction(Action action)
    {
        // Goes through the property so it also works if called before Awake.
        ScrollRect.SetupTapAction(action);
    }

    /// <summary>
    ///ログトピックを表示し、currentトピックの非表示
    /// </summary>
    public void SetLog()
    {
        // リストの表示/非表示を切り替え
        SetVisibleTimeLine(false, CurrentNodeList);

        // Node配置
        SetLayout(LogNodeList);

        // 自分の発言は既読にする
        SetAlreadyRead(ref LogNodeList);

        // ログの一番下にスクロールして合わせる
        _ScrollRect.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// カレントトピックを表示し、ログトピックの非表示
    /// </summary>
    public void SetCurrent()
    {
        // リストの表示/非表示を切り替え
        SetVisibleTimeLine(false, LogNodeList);

        // Node配置
        SetLayout(CurrentNodeList);

        // 自分の発言は既読にする(最後のメッセージを除く)
        SetAlreadyReadNotOnlyLast(ref CurrentNodeList);
    }

    /// <summary>
    /// ログリストを生成
    /// </summary>
    /// <param name="log">メッセージデータ</param>
    public void AddLog(MessageData[] log)
    {
        // Rebuilt from scratch on each call, so the log never keeps nodes from an earlier call.
        ClearTimeLine(ref LogNodeList);
        AddCreateMessageNode(ref LogNodeList, log);
    }

    /// <summary>
    /// ログリストのクリア
    /// </summary>
    public void ClearLog()
    {
        ClearTimeLine(ref LogNodeList);
    }

    /// <summary>
    /// カレントログリストの生成
    /// </summary>
    /// <param name="data">メッセージデータ</param>
    public void AddCurrentLog(MessageData data)
    {
        // The node is appended first, so trimming below can already count it.
        AddCreateMessageNode(ref CurrentNodeList, data);

        // パディングの数を加算
        // 2016/02/22   取得のみだと、世界観の伝え方の問題で「トピックは一部が取得済み、
        //              完成させることで、全部が取得済みになる」に使っている。
        //              完成状態まで取得するようにする。
        //              現在の仕様に影響する為に、ここで仕様を変更する際には、当初のゲーム作成思想も考慮して。
        if (data.MsgType == MessageData.MessageType.Patting)
        {
            // Only padding nodes count toward the limit; ordinary messages never trigger trimming
            // on their own.
            CurrentLogTopicNum++;
        }

        // 5個を超えたら、5個以上に膨れないように、古いものから埋める (消す)
        CheckTopicNumLimit();

        // 自分が今見ている（選択中）のトピックと同じなら適用する
        if (MessageSystem.IsDispCurrentLog())
            SetLayout(CurrentNodeList);
    }

    /// <summary>
    /// カレントトピック用ノードの生成 (途中追加不可能)
    /// </summary>
    /// <param name="log">メッセージデータ(配列)</param>
    public void AddCurrentSystemLog(MessageData[] log)
    {
        // Clears the nodes and the padding count together so the limit restarts from zero; each
        // added message may relay out the list if the current list is on screen.
        ClearTimeLine(ref CurrentNodeList);
        CurrentLogTopicNum = 0;
        for (int i = 0; i < log.Length; i++)
        {
            AddCurrentLog(log[i]);
        }
    }

    /// <summary>
    /// スクロールを下げる
    /// </summary>
    public void DownScroll()
    {
        _ScrollRect.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// 画面の拡張を通常に戻す
    /// </summary>
    public void SetNormalLayout()
    {
        // tmp holds the stacked height from the last SetLayout; for example, 380 gives max(1500,
        // 380) = 1500. Before any layout it is 0, which gives the minimum.
        float posY = Mathf.Max(MinHeightTimeLineArea, tmp);
        MyTransform.sizeDelta = new Vector2(0, posY);
    }

    /// <summary>
    /// 返信中の画面の拡張にする
    /// </summary>
    public void SetReplyLayout()
    {
        // Same as SetNormalLayout but with the smaller floor of 900, so a short timeline leaves
        // less empty board while replying.
        float posY = Mathf.Max(MinHeightTimeLineAreaAtReply, tmp);
        MyTransform.sizeDelta = new Vector2(0, posY);
    }

    /// <summary>
    /// 相手のメッセージプレースを表示する
    /// </summary>
    /// <param name="active">true：表示, false:非表示</param>
    public void SetWriting(bool active)
    {
        if (active)
        {
            // メッセージを作成
            MessageData data = MessageData.CreatePartnerMessageData();

            // Added like any current message, so it can trigger trimming and relayout; afterwards
            // all of the player's messages are marked read, including the newest.
            AddCurrentLog(data);
            SetAlreadyRead(ref CurrentNodeList);
        }
        else
        {
            // Removes only the first writing node found, and does nothing if there is none.
            DestroyWritingNode();

            //とりあえず相手のプレイス削除時音を鳴らすようにしておく
            if ((Singleton<SABOT_OS>.Ins.CurrentState == SABOT_OS.State.AdvMap) ||
                (Singleton<SABOT_OS>.Ins.CurrentState == SABOT_OS.State.MainMenu) ||
                (Singleton<SABOT_OS>.Ins.CurrentState == SABOT_OS.State.Messenger))
            {
                SoundMan.RequestSE(SoundDefine.SEList.UI_MESSAGE_SENDRECEIVE);
            }
        }
    }

    /// <summary>
    ///指定リスト内のメッセージを既読状態にする
    /// </summary>
    /// <param name="list">メッセージノードのリスト</param>
    void SetAlreadyRead(ref List<MessageNodeBase> list)
    {
        // Every player message in the list is marked read, whatever its position.
        list.Where(node => node._MessageData.MsgType == MessageData.MessageType.MyMessage)
            .Select(node => node as MessageNodePLMessage)
                .ToList()
                    .ForEach(node => node.SetAlreadyRead());
    }

    /// <summary>
    /// 指定リスト内のメッセージを既読状態にする。（ただし最後のメッセージと写真を除く）
    /// </summary>
    /// <param name="list">メッセージノードのリスト</param>
    void SetAlreadyReadNotOnlyLast(ref List<MessageNodeBase> list)
    {
        // Photos are ignored and the list is reversed, so skipping one drops the newest non-photo
        // node. Example: My, NPC, My leaves only the first My marked; if the newest is an NPC
        // message, every player message is marked.
        list.Where(node => node._MessageData.MsgType != MessageData.MessageType.MyPhoto)
            .Reverse()
                .Skip<MessageNodeBase>(1)
                    .Where(node => node._MessageData.MsgType == MessageData.MessageType.MyMessage)
                        .Select(node => node as MessageNodePLMessage)
                            .ToList()
                                .ForEach(node => node.SetAlreadyRead());
    }

    /// <summary>
    /// 相手のプレイス削除
    /// インデックスを調整する為のメソッドもあり
    /// </summary>
    void DestroyWritingNode()
    {
        int num = CurrentNodeList.FindIndex(node => node._MessageData.MsgType == MessageData.MessageType.PartnerWritingMessage);
        if (num < 0) return;
        // The node is removed from the list as well as destroyed, so later layout loops never
        // reach the destroyed object.
        Destroy(CurrentNodeList[num].gameObject);
        CurrentNodeList.RemoveAt(num);

        if (MessageSystem.IsDispCurrentLog())
            SetLayout(CurrentNodeList);
    }
    #endregion // Interface

    #region Function

    /// <summary>
    /// メッセージノードの設定
    /// </summary>
    void GetOriginalNodes()
    {
        // Templates sit under the board and are hidden at once so they never show;
        // CreateMessageNode clones them, and SetLayout makes the clones visible.
        OriginalNodeMyPanel = this.GetDeepChildObject("MessageBoard/t_MSG_MyPanel");
        OriginalNodeNPCPanel = this.GetDeepChildObject("MessageBoard/t_MSG_NPCPanel");
        OriginalNodeNPCWritingPanel = this.GetDeepChildObject("MessageBoard/t_MSG_NPCWritingPanel");
        OriginalNodeMyPhoto = this.GetDeepChildObject("MessageBoard/t_MSG_MyPhoto");
        OriginalNodeEndLine = this.GetDeepChildObject("MessageBoard/t_MSG_EndLine");
        OriginalNodeClear = this.GetDeepChildObject("MessageBoard/t_MSG_Clear");
        OriginalNodePatting = this.GetDeepChildObject("MessageBoard/t_MSG_Padding");

        OriginalNodeMyPanel.SetActive(false);
        OriginalNodeNPCPanel.SetActive(false);
        OriginalNodeNPCWritingPanel.SetActive(false);
        OriginalNodeMyPhoto.SetActive(false);
        OriginalNodeEndLine.SetActive(false);
        OriginalNodeClear.SetActive(false);
        OriginalNodePatting.SetActive(false);
    }

    float tmp; //2016/07/30 トピック量により、空白が変更されるのを修正する為に追加。setNormalLayout参照
    /// <summary>
    /// メッセージノードを縦に配置してトピック全体の領域も適用する
    /// </summary>
    /// <param name="NodeList">メッセージノードのリスト</param>
    void SetLayout(List<MessageNodeBase> NodeList)
    {
        // Example: two nodes of size 100 sit at -50 and -215, and posY ends at -380.
        float posY = StartLayoutPosition;

        for (int i = 0; i < NodeList.Count; i++)
        {
            NodeList[i].SetLayout(posY);
            posY -= NodeList[i].GetMessageSize() + SpaceMessageNode;
        }

        // The absolute end position is the stacked height (380 in the example); it is saved in tmp
        // and then raised to at least 1500.
        posY = Mathf.Abs(posY);
        //************************************************************************
        tmp = posY;// 2016/07/30 トピック量により、空白が変更されるのを修正する為に追加。setNormalLayout参照
        posY = Mathf.Max(MinHeightTimeLineArea, posY);
        //************************************************************************
        // トピック全体の領域を表すrectに多い分を適用する
        MyTransform.sizeDelta = new Vector2(0, posY);

        // rectを設定したので表示
        SetVisibleTimeLine(true, NodeList);
    }

    void ClearTimeLine(ref List<MessageNodeBase> list)
    {
        // An empty list is left untouched.
        if (list.isEmpty())
        {
            return;
        }

        for (int i = 0; i < list.Count; i++)
        {
            // Null slots are skipped; the list is cleared in any case.
            if (list[i] == null) { continue; }
            Destroy(list[i].gameObject);
        }

        list.Clear();
    }

    /// <summary>
    /// タイムラインの表示/非表示
    /// </summary>
    /// <param name="visible">true:表示, false:非表示</param>
    /// <param name="list">タイムライン</param>
    void SetVisibleTimeLine(bool visible, List<MessageNodeBase> list)
    {
        // 非表示にしたらノード生成で一個ズレるぞ
        if (list.isEmpty()) return;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null) continue;
            // Nodes already in the requested state are left alone.
            if (list[i].gameObject.activeSelf == visible) continue;
            list[i].gameObject.SetActive(visible);
        }
    }

    // パディングの数が上限を超えていないかを監視し、超えていれば、上限値まで減らす
    void CheckTopicNumLimit()
    {
        if (CurrentLogTopicNum <= LimitCurrentLogTopicNum) return;
        // Example: 6 padding nodes with a limit of 5 gives num 1, so nodes are destroyed from the
        // oldest up to and including the first padding node.
        int num = CurrentLogTopicNum - LimitCurrentLogTopicNum;

        int count = 0;
        for (int i = 0; i < CurrentNodeList.Count; i++)
        {
            if (CurrentNodeList[i]._MessageData.MsgType == MessageData.MessageType.Patting) count++;
            // Every visited node is destroyed, padding or not, and its slot is nulled so the
            // forward loop keeps its indices.
            Destroy(CurrentNodeList[i].gameObject);
            CurrentNodeList[i] = null; // なりすまし
            if (count >= num) break;
        }
        // Walking backward removes the nulled slots without shifting the indices still to be
        // checked.
        for (int i = CurrentNodeList.Count - 1; i >= 0; i--)
        {
            if (CurrentNodeList[i] != null) continue;
            CurrentNodeList.RemoveAt(i);
        }

        // Lowered by exactly the excess, which brings the count back to the limit.
        CurrentLogTopicNum -= num;
    }

    /// <summary>
    /// メッセージノードの生成
    /// </summary>
    /// <param name="addList">格納リスト</param>
    /// <param name="datas">メッセージデータ</param>
    void AddCreateMessageNode(ref List<MessageNodeBase> addList, MessageData[] datas)
    {
        for (int i = 0; i < datas.Length; i++)
        {
            AddCreateMessageNode(ref addList, datas[i]);
        }
    }

    /// <summary>
    /// メッセージノードの生成(単一)
    /// </summary>
    /// <param name="addList">格納リスト</param>
    /// <param name="messageData">メッセージデータ</param>
    void AddCreateMessageNode(ref List<MessageNodeBase> addList, MessageData messageData)
    {
        MessageNodeBase node = CreateMessageNode(messageData);
        // Message types without a template, and clones lacking a MessageNodeBase, add nothing to
        // the list.
        if (node == null) return;
        addList.push_back(node);
    }

    /// <summary>
    /// メッセージノードタイプ生成
    /// </summary>
    /// <param name="messageData">メッセージデータ</param>
    /// <returns></returns>
    MessageNodeBase CreateMessageNode(MessageData messageData)
    {
        // メッセージのタイプによってオリジナルを取得
        var node = GetOriginalNodeFromType(messageData.MsgType);
        if (node == null)
            return null;

        // 子オブジェクトとして生成する
        var obj = node.CreateChild(MyTransform);
        // The new object sits under the board, and SetLayout positions it there; without a
        // MessageNodeBase component the method returns null.
        var component = obj.GetComponent<MessageNodeBase>();
        if (component == null) return null;

        // 生成したメッセージを設定
        component.SetDisp(messageData);

        return component;
    }

    /// <summary>
    /// メッセージ種類からオリジナルのゲームオブジェクトを返す
    /// </summary>
    /// <param name="type">メッセージの種類</param>
    /// <returns></returns>
    GameObject GetOriginalNodeFromType(MessageData.MessageType type)
    {
        switch (type)
        {
            case MessageData.MessageType.MyMessage: return OriginalNodeMyPanel;
            case MessageData.MessageType.PartnerMessage: return OriginalNodeNPCPanel;
            case MessageData.MessageType.PartnerWritingMessage: return OriginalNodeNPCWritingPanel;
            case MessageData.MessageType.EndLine: return OriginalNodeEndLine;
            case MessageData.MessageType.MyPhoto: return OriginalNodeMyPhoto;
            case MessageData.MessageType.QuestClear: return OriginalNodeClear;
            case MessageData.MessageType.Patting: return OriginalNodePatting;
            // Any other message type yields null, so no node is created for it.
            default: return null;
        }
    }
    #endregion // Function
}
