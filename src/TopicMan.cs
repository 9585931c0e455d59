/*
 * Keeps the player's choosable topic lists and the received ("income") topics for the current
 * character. Both are loaded from comma-separated tables, and their progress is restored from
 * Save.TopicData. OnTriggerInitialize must run first: it resets every collection, reads the five
 * topic sheets and the income table, copies the saved lists back, then adds always-available
 * topics unlocked in the current episode. Topic and income states only ever move forward, and each
 * change is written straight back to the save data. Scenario, monitor, present and send-count
 * notices queue income topics in IncomeWaitList, and Update hands them one per frame to
 * TopicTextMan when nothing else is showing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;


//=============================================================================
/// <summary>
/// トピック
/// </summary>
//=============================================================================
public class TopicMan : InitSingleton<TopicMan>
{
    /// <summary>
    /// One list of rows per sheet, appended in SheetNameType order; position n holds sheet n only
    /// because MemberInit empties the list before SetTopicTableData refills it.
    /// </summary>
    public List<List<TopicTableData>>   TableDataList;
    /// <summary>
    /// Per sheet, maps a topic ID to its row position in TableDataList; GetTopicData tries the
    /// sheets in enum order and takes the first hit.
    /// </summary>
    public Dictionary<string, int>[]    TableDataListIdx;
    /// <summary>
    /// Per sheet, the progress of every row, seeded from the saved flag at the same row position,
    /// so reordering table rows would attach saved progress to other topics.
    /// </summary>
    public Dictionary<string, TopicState> [] TopicFlags;
    /// <summary>
    /// Choosable topics indexed by SelectTab; the Pickup list is rebuilt by UpdateSelectList and
    /// saved empty, the others are persisted by SaveSelectList.
    /// </summary>
    public List<SelectListData>[]       SelectList;
    /// <summary>
    /// IDs in the order they were obtained, newest last; UpdateSelectList walks it backwards to
    /// fill the recent part of Pickup.
    /// </summary>
    public List<string>                 TopicGetList;
    /// <summary>
    /// Counter per send-count ID found in the topic sheets; AddTopicSendNum raises it and sets it
    /// back to zero when an income entry's threshold is met.
    /// </summary>
    public Dictionary<string, int>      SendCounts;
    public List<IncomeTableData>        IncomeDataList;
    public Dictionary<string, int>      IncomeDataListIdx;
    /// <summary>
    /// Progress of each income entry keyed by ID, seeded from save data by row position in the same
    /// way as TopicFlags.
    /// </summary>
    public Dictionary<string, TopicState> IncomeTopicFlags;
    /// <summary>
    /// Set to true whenever CheckReceivePresent hands a queued income topic to TopicTextMan;
    /// nothing in this class clears it.
    /// </summary>
    public bool StartThanksTopic = false;
    /// <summary>
    /// Income IDs waiting to be shown, oldest first; a Notice method or AddTopicSendNum adds an
    /// entry when it moves it to Get, and on load every entry still in Get is queued again.
    /// </summary>
    public List<string> IncomeWaitList;

    /// <summary>
    /// Progress may only rise, because ProgressTopicState and ProgressIncomeState compare the
    /// numeric values; Num doubles as the GetTopicState result for an ID found nowhere.
    /// </summary>
    public enum TopicState
    {
        NotGet  = 0,    // 未取得
        Get     = 1,    // リストに追加済み
        ConversationMiddle = 2,    // 会話途中(プレゼントのみ)
        Complete    = 3,    // 取得済み
        Num         = 4
    };
    /// <summary>
    /// Read from a sheet's type column; it picks the sprite name and the tab a topic is placed in.
    /// </summary>
    public enum Type
    {
        Key         = 0,
        Unique      = 1,
        Generic     = 2,
        Monitor     = 3,
        Always      = 4,
        Num         = 5
    }
    /// <summary>
    /// Each value is an index into SelectList.
    /// </summary>
    public enum SelectTab
    {
        Pickup      = 0,
        Normal      = 1,
        Quest       = 2,
        Always      = 3,
        Num         = 4
    }
    /// <summary>
    /// Read from the income table's type column; nothing in this class branches on it.
    /// </summary>
    public enum IncomeType
    {
        Scenario    = 0,
        ScenarioSP  = 1,
        Monitor     = 2,
        Present     = 3,
        Always      = 4,
        Num         = 5
    }
    /// <summary>
    /// Wraps one tab's entries in a serializable list.
    /// </summary>
    [Serializable]
    public class TabTopicListData
    {
        public List<SelectListData> TopicInfoList = new List<SelectListData>();
    };
    /// <summary>
    /// One row shown in a tab; NoSendID carries the topic's LostScenarioFlag, which
    /// UpdateSelectList checks for expiry and deadline day, and IsNew marks entries not yet seen.
    /// </summary>
    [Serializable]
    public class SelectListData
    {
        public string ID;
        public string Name;
        public Type Icon;
        public string NoSendID;
        public bool IsDeadline;
        public bool IsNew;
    };
    /// <summary>
    /// One parsed row of a topic sheet; the Set fields name effects applied when the topic first
    /// reaches Complete, and CanSendEpisode holds one flag per episode.
    /// </summary>
    public struct TopicTableData
    {
        public string ID;
        public string Name;
        public Type Type;
        public AdventureMan.Area Area;
        public List<bool> CanSendEpisode;
        public string LostScenarioFlag;
        public string SetMonitorEventID;
        public string SetStillID;
        public string SetSPVisitID;
        public string SendCountID;
        public int StockMaxNum;
        public SelectTab TabGroup;
    };
    /// <summary>
    /// One parsed row of the income table; the Send fields are conditions that queue the entry, and
    /// the On fields are effects applied when it reaches Complete. SendIntimacy is -1 when its
    /// column was blank.
    /// </summary>
    public struct IncomeTableData
    {
        public string ID;
        public string Name;
        public IncomeType IncomeType;
        public string PictureID;
        public string SendScenarioID;
        public float SendIntimacy;
        public string SendPlayerFlag;
        public string SendMonitorID;
        public string SendPresentItemID;
        public string SendSendCountID;
        public int SendSendNum;
        public string OnMonitorID;
        public string OnStillID;
        public string OnVisitSPID;
        public string OnArea;
    };

    //=========================================================================
    // ● 初期化処理
    //=========================================================================

    //-------------------------------------------------------------------------
    // ● 起動
    //-------------------------------------------------------------------------
    public void Awake()
    {
        // A second instance destroys its own object and skips setup, so only the singleton
        // instance owns the collections.
        if (this != Singleton<TopicMan>.Ins)
        {
            Destroy(gameObject);
            return;
        }
        MemberInit();
    }

    /// <summary>
    /// Replaces every collection with a new empty one; the per-sheet dictionaries stay null until
    /// SetTopicTableData creates them, so lookups must not run before that.
    /// </summary>
    private void MemberInit()
    {
        TableDataList = new List<List<TopicTableData>>();
        TableDataListIdx = new Dictionary<string, int>[(int)SheetNameType.Num];
        TopicFlags = new Dictionary<string, TopicState>[(int)SheetNameType.Num];

        SelectList = new List<SelectListData>[(int)SelectTab.Num];
        for( int tabType = 0; tabType < (int)SelectTab.Num; tabType++ )
            SelectList[tabType] = new List<SelectListData>();
        TopicGetList = new List<string>();
        SendCounts = new Dictionary<string, int>();
        IncomeDataList = new List<IncomeTableData>();
        IncomeDataListIdx = new Dictionary<string, int>();
        IncomeTopicFlags = new Dictionary<string, TopicState>();
        IncomeWaitList = new List<string>();
    }


    //-------------------------------------------------------------------------
    // ● 始動
    //-------------------------------------------------------------------------
    protected override void Start()
    {
        base.Start();

    }

    //-------------------------------------------------------------------------
    // ● 初期化
    //-------------------------------------------------------------------------
    public override void OnTriggerInitialize()
    {
        // Order matters: MemberInit empties TableDataList so each sheet lands at its enum
        // position, and both tables must be parsed before LoadTopicForSaveData rebuilds Pickup and
        // requeues income entries. UpdateAlwaysTopic runs last, so IsCanGetTopic sees the restored
        // lists and does not add a topic twice.
        MemberInit();
        SetTopicTableData();
        SetIncomeTableData();
        LoadTopicForSaveData();
        UpdateAlwaysTopic();
    }

    public void Update()
    {
        // Delivers at most one queued income topic per frame.
        CheckReceivePresent();
    }

    /// \brief シート名を指定するためのenum
    public enum SheetNameType
    {
        /// <summary>
        /// SetTopicTableData turns these names into file suffixes in this order, UpdateAlwaysTopic
        /// reads the wj sheet for episode-unlocked topics, and Num sizes the per-sheet arrays.
        /// </summary>
        wo,
        wu,
        wh,
        wj,
        wk,
        Num
    }

    public TopicTableData GetTopicData(string id)
    {
        // Returns the row from the first sheet that has the ID; an unknown ID yields a default
        // struct whose ID is null and whose Type and TabGroup hold their zero values, Key and
        // Pickup.
        for( int sheetNameIdx = 0; sheetNameIdx < (int)SheetNameType.Num; sheetNameIdx++ )
            if ( TableDataListIdx[sheetNameIdx].ContainsKey(id) )
                return TableDataList[sheetNameIdx][TableDataListIdx[sheetNameIdx][id]];
        return new TopicTableData();
    }

    public IncomeTableData GetIncomeTableData(string id)
    {
        // An unknown ID yields a default struct with a null ID.
        if (IncomeDataListIdx.ContainsKey(id))
            return IncomeDataList[IncomeDataListIdx[id]];
        return new IncomeTableData();
    }

    public bool IsIncomeTopic(string id)
    {
        // Only the first two characters decide this; an ID shorter than two characters makes
        // Substring throw.
        if (id.Substring(0, 2) == "bo")
            return true;
        else
            return false;
    }

    public bool IsExistsTopic(string id)
    {
        // Income IDs are looked up only in the income table and all others only in the topic
        // sheets, so the prefix decides which table can confirm existence.
        if (IsIncomeTopic(id))
            return StringExtensions.HasValue(GetIncomeTableData(id).ID);
        else
            return StringExtensions.HasValue(GetTopicData(id).ID);
    }
    
    public TopicState GetTopicState(string id)
    {
        // The topic sheets are searched before the income flags; Num means the ID is in neither.
        for (int sheetNameIdx = 0; sheetNameIdx < (int)SheetNameType.Num; sheetNameIdx++)
        if (TopicFlags[sheetNameIdx].ContainsKey(id))
            return TopicFlags[sheetNameIdx][id];
        if (IncomeTopicFlags.ContainsKey(id))
            return IncomeTopicFlags[id];
        return TopicState.Num;
    }
    public void AddStockTopic(string id)
    {
        // AddSelectList may refuse the topic, but its state still rises to Get if the ID is in a
        // sheet and was still NotGet.
        AddSelectList(id);

        ProgressTopicState(id, TopicState.Get);
    }

    public string GetSpriteName(string topicID)
    {
        TopicTableData topicData = GetTopicData(topicID);
        // An unknown ID yields the default Type, Key, and so gets the key sprite.
        return ToSpriteName(topicData.Type);
    }




    // 受け取り可能なトピックかどうか
    public bool IsCanGetTopic(string id)
    {
        TopicTableData tableData = GetTopicData(id);
        // 元データ無いトピックは受け取れない
        if (string.Equals(tableData.ID, string.Empty))
            return false;

        // Only the topic's own tab is checked, not Pickup, which holds entries taken from the
        // other tabs.
        foreach (SelectListData data in SelectList[(int)tableData.TabGroup])
            // リストに既に存在する場合はすでに受け取ってる
            if (string.Equals(data.ID, id))
                return false;
        return true;
    }

    // トピックリストの更新
    public void UpdateSelectList(bool isDeleteUpdate)
    {
        // 期限切れのトピックを削除
        if (isDeleteUpdate)
        {
            // Tab 0, Pickup, is skipped here because it is cleared and rebuilt below.
            for (int tabNo = 1; tabNo < (int)SelectTab.Num; tabNo++)
            {
                for (int i = 0; i < SelectList[tabNo].Count; i++)
                {
                    // A negative difference is treated as expired: the entry is dropped from its
                    // tab and from TopicGetList, and i steps back so the element that slides into
                    // slot i is not skipped.
                    int diffNum = Singleton<ScenarioMan>.Ins.GetDiffScenarioVisit(SelectList[tabNo][i].NoSendID);
                    if (diffNum < 0)
                    {
                        DeleteGetListTopic(SelectList[tabNo][i].ID);
                        SelectList[tabNo].RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        // 期限当日のトピックに印を付ける
        for (int tabNo = 1; tabNo < (int)SelectTab.Num; tabNo++)
        {
            for (int i = 0; i < SelectList[tabNo].Count; i++)
            {
                // A difference of zero marks the entry as due today; this method never clears the
                // mark.
                int diffNum = Singleton<ScenarioMan>.Ins.GetDiffScenarioVisit(SelectList[tabNo][i].NoSendID);
                if (diffNum == 0)
                    SelectList[tabNo][i].IsDeadline = true;
            }
        }

        // ピックアップ：キートピック
        SelectList[0].Clear();
        // Key topics are taken only from the Normal tab, where SetTopicTableData places every Key
        // row; these Pickup entries are the same objects as in the tab.
        for (int selCount = 0; selCount < SelectList[1].Count; selCount++)
        {
            TopicTableData tableData
                = GetTopicData(SelectList[1][selCount].ID);
            if (tableData.Type == Type.Key)
            {
                SelectList[0].Add(SelectList[1][selCount]);
            }
        }

        // ピックアップ：期限当日のトピック
        for (int tabNo = 1; tabNo < (int)SelectTab.Num; tabNo++)
        {
            for (int i = 0; i < SelectList[tabNo].Count; i++)
            {
                SelectListData data = SelectList[tabNo][i];
                // The ID check keeps a key topic that is also due today from appearing twice.
                if (data.IsDeadline && SelectList[0].FindIndex(d => d.ID == data.ID) < 0)
                    SelectList[0].Add(data);
            }
        }

        // ピックアップ：最近取得したトピック(最大5件)
        int getIdx = TopicGetList.Count - 1;
        int restNum = 5;
        while (restNum > 0 && getIdx >= 0)
        {
            int pickupIdx = SelectList[0].FindIndex(d => d.ID == TopicGetList[getIdx]);
            if (pickupIdx < 0)
            {
                TopicTableData topicData = GetTopicData(TopicGetList[getIdx]);
                if (topicData.Type != Type.Always)
                {
                    // Unlike the key and deadline entries, this is a new copy, so IsNew is taken
                    // from the matching tab entry; a topic no longer in its tab gets false.
                    SelectListData tabData = SelectList[(int)topicData.TabGroup].FirstOrDefault(d => d.ID == topicData.ID);
                    bool isNew = tabData == null ? false : tabData.IsNew;
                    SelectList[0].Add(CreateSelectData(topicData, isNew));
                    restNum--;
                    continue;
                }
            }
            getIdx--;
        }
    }

    public bool IsNewTopic(int tabNo)
    {
        foreach (SelectListData data in SelectList[tabNo])
            if (data.IsNew)
                return true;
        return false;
    }

    /// <summary>
    /// Goes through DeleteIsNew for each entry so linked tabs are cleared too.
    /// </summary>
    public void DeleateIsNew(int tabNo)
    {
        for (int index = 0; index < SelectList[tabNo].Count; index++)
            DeleteIsNew(tabNo, index);
    }

    public void DeleateIsNew(List<int> tabNoList)
    {
        foreach (int tabNo in tabNoList)
            DeleateIsNew(tabNo);
    }

    public void DeleteIsNew(int tabNo, int index)
    {
        // Pickup holds shared objects for some entries and copies for others, so the mark is also
        // cleared by ID on the other side. Pickup is linked with Normal and Quest only; the Always
        // tab is not synced.
        SelectList[tabNo][index].IsNew = false;
        string id = SelectList[tabNo][index].ID;

        // ピックアップと各タブの状態を合わせる
        if (tabNo == (int)SelectTab.Pickup)
        {
            DeleteIsNew((int)SelectTab.Normal, id);
            DeleteIsNew((int)SelectTab.Quest, id);
            return;
        }
        if (tabNo == (int)SelectTab.Normal || tabNo == (int)SelectTab.Quest)
            DeleteIsNew((int)SelectTab.Pickup, id);
    }

    private void DeleteIsNew(int tabNo, string id)
    {
        // Clears the mark on every entry with the ID, not only the first.
        for (int index = 0; index < SelectList[tabNo].Count; index++)
            if (id == SelectList[tabNo][index].ID)
                SelectList[tabNo][index].IsNew = false;
    }

    public void DeleteUsedTopic(int tabNo, int index)
    {
        // Topics grouped in the Always tab stay usable and are never removed.
        SelectListData data = SelectList[tabNo][index];
        TopicTableData tableData = GetTopicData(data.ID);
        // 常設トピックは削除しない
        if (tableData.TabGroup == SelectTab.Always)
            return;

        DeleteGetListTopic(data.ID);
        // After the chosen entry is removed, the loop removes the first other entry with the same
        // ID in any tab. Using a topic from Pickup therefore also removes it from its own tab, and
        // using it from a tab removes its Pickup copy. Either way the list is saved.
        SelectList[tabNo].RemoveAt(index);
        for (int noCount = 0; noCount < (int)SelectTab.Num; noCount++)
        {
            for (int selCount = 0; selCount < SelectList[noCount].Count; selCount++)
            {
                if (SelectList[noCount][selCount].ID == data.ID)
                {
                    SelectList[noCount].RemoveAt(selCount);
                    SaveSelectList();
                    return;
                }
            }
        }
        SaveSelectList();
    }

    // 取得状態を”次の状態であれば”進める(順序：NotGet→Get→ConversationMiddle→Complete)
    public void ProgressTopicState(string id, TopicState state)
    {
        // Only the first sheet containing the ID is examined; the break ends the search even when
        // the state did not advance.
        for (int tableIdx = 0; tableIdx < (int)SheetNameType.Num; ++tableIdx)
        {
            if (TopicFlags[tableIdx].ContainsKey(id))
            {
                // ”次の状態”だったのでセーブデータを更新する
                if ((int)state > (int)(TopicFlags[tableIdx][id]))
                {
                    // Example: Get (1) over ConversationMiddle (2) changes nothing, while Complete
                    // (3) over Get (1) is stored and triggers the effects below.
                    TopicFlags[tableIdx][id] = state;

                    // データを更新・セーブ
                    Save.TopicData saveData = SaveDataManager.I.GetSaveData<Save.TopicData>();
                    // The save slot is the position KeyToIndex returns for the ID in this sheet's
                    // dictionary.
                    int tableIdxForSave = DictionaryExtensions.KeyToIndex(TopicFlags[tableIdx], id);
                    saveData.TopicFlags[tableIdx].SetCount(tableIdxForSave, (int)state);
                    SaveDataManager.I.SetSaveData(saveData);

                    if (state == TopicState.Complete)
                    {
                        // Effects fire only on the first move into Complete, since a repeated
                        // Complete fails the comparison above.
                        TopicTableData tableData = TableDataList[tableIdx][TableDataListIdx[tableIdx][id]];

                        // An empty string means the sheet column was blank; each effect is applied
                        // independently of the others.
                        if ( tableData.SetMonitorEventID != string.Empty )
                            Singleton<MonitorQuestMan>.Ins.ChangeProgress(tableData.SetMonitorEventID);

                        if (tableData.SetStillID != string.Empty)
                            Singleton<StillMan>.Ins.GetStill(tableData.SetStillID);

                        if ( tableData.SetSPVisitID != string.Empty )
                            Singleton<VisitTableMan>.Ins.ChangeVisitState(tableData.SetSPVisitID, VisitTableMan.VisitState.CanRequest);
                    }
                }

                break;
            }
        }
    }

    public void ProgressIncomeState(string id, TopicState state)
    {
        // Unknown IDs are ignored; otherwise the same forward-only rule as in ProgressTopicState
        // applies.
        if (IncomeTopicFlags.ContainsKey(id))
        {
            // ”次の状態”だったのでセーブデータを更新する
            if ((int)state > (int)(IncomeTopicFlags[id]))
            {
                IncomeTopicFlags[id] = state;

                // データを更新・セーブ
                Save.TopicData saveData = SaveDataManager.I.GetSaveData<Save.TopicData>();
                int tableIdxForSave = DictionaryExtensions.KeyToIndex(IncomeTopicFlags, id);
                saveData.IncomeTopicFlags.SetCount(tableIdxForSave, (int)IncomeTopicFlags[id]);
                SaveDataManager.I.SetSaveData(saveData);

                // Besides monitor, still and visit effects, a non-empty OnArea is converted to an
                // area and counted as one more visit there.
                if (IncomeTopicFlags[id] == TopicState.Complete)
                {
                    IncomeTableData tableData = IncomeDataList[IncomeDataListIdx[id]];

                    if (tableData.OnMonitorID != string.Empty)
                        Singleton<MonitorQuestMan>.Ins.ChangeProgress(tableData.OnMonitorID);

                    if (tableData.OnStillID != string.Empty)
                        Singleton<StillMan>.Ins.GetStill(tableData.OnStillID);

                    if (tableData.OnVisitSPID != string.Empty)
                        Singleton<VisitTableMan>.Ins.ChangeVisitState(tableData.OnVisitSPID, VisitTableMan.VisitState.CanRequest);

                    if (tableData.OnArea != string.Empty)
                    {
                        AdventureMan.Area area = Singleton<AdventureMan>.Ins.ConvStrToArea(tableData.OnArea);
                        Singleton<AdventureMan>.Ins.AddAreaVisitNum(area);
                    }
                }
            }
        }
    }

    public void NoticeUpdateScenarioIntimacy()
    {
        foreach (IncomeTableData data in IncomeDataList)
        {
            // Entries already past NotGet are skipped unless they carry a send-count ID, which
            // lets those be received again.
            if( GetTopicState(data.ID) != TopicState.NotGet && data.SendSendCountID == string.Empty )
                continue;
            // Only entries tied to a scenario take part here.
            if (data.SendScenarioID == string.Empty)
                continue;

            bool isScenarioCompleted
                = Singleton<ScenarioMan>.Ins.GetFlagState(data.SendScenarioID) == ScenarioMan.FlagProgress.Completed;
            // 親密度の指定がなければシナリオ完了のみで受け取る
            if (data.SendIntimacy == -1f)
            {
                // A blank intimacy column was stored as -1, so a completed scenario is enough on
                // its own.
                if (isScenarioCompleted)
                {
                    IncomeWaitList.Add(data.ID);
                    ProgressIncomeState(data.ID, TopicState.Get);
                    // The break means one call queues at most one income entry.
                    break;
                }
            }
            else if (Singleton<ScenarioMan>.Ins.ShortIntimacyPoint >= data.SendIntimacy && isScenarioCompleted)
            {
                // Otherwise both the completed scenario and ShortIntimacyPoint at or above the
                // threshold are needed. Example: a threshold of 30 passes with 30 points and waits
                // with 29.
                IncomeWaitList.Add(data.ID);
                ProgressIncomeState(data.ID, TopicState.Get);
                break;
            }
        }
    }

    /// <summary>
    /// Queues the first eligible entry whose SendMonitorID equals id, under the same skip rule as
    /// NoticeUpdateScenarioIntimacy.
    /// </summary>
    public void NoticeCompleteMonitor(string id)
    {
        foreach (IncomeTableData data in IncomeDataList)
        {
            if (GetTopicState(data.ID) != TopicState.NotGet && data.SendSendCountID == string.Empty)
                continue;
            if (data.SendMonitorID == id)
            {
                IncomeWaitList.Add(data.ID);
                ProgressIncomeState(data.ID, TopicState.Get);
                break;
            }
        }
    }

    /// <summary>
    /// Works like NoticeCompleteMonitor but matches the item ID against SendPresentItemID.
    /// </summary>
    public void NoticeReceiveNotMonitor(string id)
    {
        foreach (IncomeTableData data in IncomeDataList)
        {
            if( GetTopicState(data.ID) != TopicState.NotGet && data.SendSendCountID == string.Empty )
                continue;
            if (data.SendPresentItemID == id)
            {
                IncomeWaitList.Add(data.ID);
                ProgressIncomeState(data.ID, TopicState.Get);
                break;
            }
        }
    }

    public void AddTopicSendNum(string id)
    {
        TopicTableData data = GetTopicData(id);
        // Topics without a send-count ID are not counted. For the rest the key exists, because
        // SetTopicTableData adds every non-empty send-count ID to SendCounts.
        if (data.SendCountID == string.Empty)
            return;
        string sendCountID = data.SendCountID;
        SendCounts[sendCountID]++;
        foreach (IncomeTableData incomeData in IncomeDataList)
        {
            // The first income entry on this counter whose threshold is reached is queued, and the
            // counter starts again from zero. Example: a threshold of 3 turns a count of 2 into 3,
            // queues the entry and stores 0.
            if (incomeData.SendSendCountID == sendCountID
                && SendCounts[sendCountID] >= incomeData.SendSendNum)
            {
                IncomeWaitList.Add(incomeData.ID);
                ProgressIncomeState(incomeData.ID, TopicState.Get);
                SendCounts[sendCountID] = 0;
                break;
            }
        }

        // The counter is saved at the position KeyToIndex returns for it in SendCounts;
        // SetTopicTableData restores counters by their order of first appearance in the sheets.
        Save.TopicData saveData = SaveDataManager.I.GetSaveData<Save.TopicData>();
        int idxFromSendCountID = DictionaryExtensions.KeyToIndex(SendCounts, sendCountID);
        saveData.AddSendCountList(idxFromSendCountID, SendCounts[sendCountID]);
        SaveDataManager.I.SetSaveData<Save.TopicData>(saveData);
    }

    // 現在のエピソードで送信可能になった常設トピックを追加
    public void UpdateAlwaysTopic()
    {
        // Episode 0 adds every wj row sendable in it; later episodes add only rows that become
        // sendable now, so a topic sendable earlier is not added again. Example: flags [false,
        // true, true] add the topic at episode 1 but not at 2. epNo must be below each row's flag
        // count.
        int epNo = Singleton<MainSystem>.Ins.EPNowNo;
        int prevEpNo = epNo - 1;
        foreach (TopicTableData data in TableDataList[(int)SheetNameType.wj])
        {
            if (epNo == 0)
            {
                if (data.CanSendEpisode[epNo])
                    AddStockTopic(data.ID);
            }
            else if (!data.CanSendEpisode[prevEpNo] && data.CanSendEpisode[epNo])
            {
                AddStockTopic(data.ID);
            }
        }
    }

    public bool IsHaveKeyTopic()
    {
        // Scans every tab, including Pickup; an ID missing from the sheets reads as Key, since
        // that is the default Type.
        for (int tabNo = 0; tabNo < (int)SelectTab.Num; tabNo++)
        {
            foreach (SelectListData data in SelectList[tabNo])
            {
                TopicTableData tableData = GetTopicData(data.ID);
                if (tableData.Type == Type.Key)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Moves the first income entry with this scenario straight to Get, without checking intimacy
    /// or current state and without adding it to IncomeWaitList.
    /// </summary>
    public void CompleteIncomeScenarioDebug(string scenarioID)
    {
        foreach (IncomeTableData data in IncomeDataList)
        {
            if (data.SendScenarioID == scenarioID)
            {
                ProgressIncomeState(data.ID, TopicState.Get);
                break;
            }
        }
    }

    private void AddSelectList(string id)
    {
        TopicTableData data = GetTopicData(id);

        // GetTopicData returns a null ID for unknown topics, which stops here.
        if (data.ID == null)
            return;

        if (!IsCanGetTopic(id))
            return;

        // The new entry is marked new, recorded in the saved obtained list, appended to
        // TopicGetList and inserted at the front of its tab; Pickup is then rebuilt without the
        // expiry pass.
        SelectListData listData = CreateSelectData(data, true);
        SaveTopicAdd(listData.ID);
        TopicGetList.Add(listData.ID);
        SelectList[(int)data.TabGroup].Insert(0, listData);
        SaveSelectList();

        // 情報更新
        UpdateSelectList(false);
    }

    private SelectListData CreateSelectData(TopicTableData tableData, bool isNew)
    {
        SelectListData listData = new SelectListData();
        listData.ID = tableData.ID;
        listData.Name = tableData.Name;
        listData.Icon = tableData.Type;
        // The topic's lost-scenario flag becomes NoSendID, which UpdateSelectList compares against
        // scenario progress.
        listData.NoSendID = tableData.LostScenarioFlag;
        listData.IsNew = isNew;
        return listData;
    }
        
    private void DeleteGetListTopic(string id)
    {
        // Removes only the first matching occurrence from memory, together with the ID in the
        // saved list.
        for (int i = 0; i < TopicGetList.Count; i++)
        {
            if (TopicGetList[i] != id) continue;
            SaveTopicRemove(id);
            TopicGetList.RemoveAt(i);
            break;
        }
    }

    private void CheckReceivePresent()
    {
        // Waits while the queue is empty, a topic is in progress, the OS object is missing or a
        // topic choice is open; only then is the oldest entry loaded.
        if (IncomeWaitList.Count <= 0)
            return;

        // トピック進行中は進行できない
        if (Singleton<TopicTextMan>.Ins.IsTopicProgress)
            return;

        // トピック選択中は進行できない
        if (Singleton<SABOT_OS>.Ins == null || Singleton<SABOT_OS>.Ins.MsgSys.IsChoiceTopic)
            return;

        Singleton<TopicTextMan>.Ins.LoadNewTopic(IncomeWaitList[0]);
        // Once an entry is at ConversationMiddle, a reload does not queue it again, since
        // LoadTopicForSaveData requeues only Get entries.
        ProgressIncomeState(IncomeWaitList[0], TopicState.ConversationMiddle);
        IncomeWaitList.RemoveAt(0);
        StartThanksTopic = true;
    }

    //-------------------------------------------------------------------------
    // ● トピックデータの設定
    //-------------------------------------------------------------------------
    private void SetTopicTableData()
    {
        // Enum.GetNames returns names in value order, matching the sheet index used for
        // TableDataListIdx and TopicFlags.
        string[] sheetNameTypes = System.Enum.GetNames(typeof(SheetNameType));
        for ( int sheetNameTypeIdx = 0; sheetNameTypeIdx < (int)SheetNameType.Num; ++sheetNameTypeIdx )
        {
            // ファイルからデータを取得
            string filePath = "Data/03Message/TopicTable" + (Singleton<MainSystem>.Ins.CharacterNoNow + 1)
                              + "_" + sheetNameTypes[sheetNameTypeIdx] + (Singleton<MainSystem>.Ins.CharacterNoNow + 1);


            List<TopicTableData> tableData = new List<TopicTableData>();

            // The path repeats the character number plus one; for character 0 and sheet wo it is
            // Data/03Message/TopicTable1_wo1.
            Stream stream = TextAssetUtility.OpenStream(filePath);
            using (StreamReader reader = new StreamReader(stream))
            {
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    // A plain comma split with no quoting, so no field may contain a comma, and
                    // each line needs every column read below or indexing throws.
                    string[] data = line.Split(',');

                    // 取得したデータを構造体に放り込む
                    int dataIndex = 0;
                    TopicTableData topicTableData;
                    topicTableData = new TopicTableData();
                    topicTableData.ID = data[dataIndex++];
                    topicTableData.Name = data[dataIndex++];
                    // The third column is skipped.
                    dataIndex++;

                    // Unknown type text leaves Type at its default, Key, which then places the row
                    // in the Normal tab.
                    string typeName = data[dataIndex++];
                    switch (typeName)
                    {
                        case "キー":
                            topicTableData.Type = Type.Key;
                            break;
                        case "個別":
                            topicTableData.Type = Type.Unique;
                            break;
                        case "汎用":
                            topicTableData.Type = Type.Generic;
                            break;
                        case "監視":
                            topicTableData.Type = Type.Monitor;
                            break;
                        case "常設":
                            topicTableData.Type = Type.Always;
                            break;
                        default:
                            break;
                    }

                    // Unknown area text leaves Area at its default value.
                    string areaName = data[dataIndex++];
                    switch (areaName)
                    {
                        case "公園":
                            topicTableData.Area = AdventureMan.Area.Park;
                            break;
                        case "喫茶店":
                            topicTableData.Area = AdventureMan.Area.Cafe;
                            break;
                        case "農園":
                            topicTableData.Area = AdventureMan.Area.Farm;
                            break;
                        case "図書館":
                            topicTableData.Area = AdventureMan.Area.Library;
                            break;
                        case "浜辺":
                            topicTableData.Area = AdventureMan.Area.Beach;
                            break;
                        case "雑木林":
                            topicTableData.Area = AdventureMan.Area.WoodedArea;
                            break;
                        case "廃棄場":
                            topicTableData.Area = AdventureMan.Area.Landfills;
                            break;
                        case "看守詰所":
                            topicTableData.Area = AdventureMan.Area.LoadMaster;
                            break;
                        case "雑貨店":
                            topicTableData.Area = AdventureMan.Area.GeneralShop;
                            break;
                        case "食堂":
                            topicTableData.Area = AdventureMan.Area.Cafeteria;
                            break;
                        case "風吹き岬":
                            topicTableData.Area = AdventureMan.Area.WindCape;
                            break;
                        default:
                            break;
                    }

                    // エピソードごとの送信可否
                    topicTableData.CanSendEpisode = new List<bool>();
                    // The number of episode columns comes from getEPSeparateNum(0), so the sheet
                    // width must match it; only the text 1 counts as sendable.
                    int episodeNum = Singleton<MainSystem>.Ins.getEPSeparateNum(0);
                    for (int epIdx = 0; epIdx < episodeNum; epIdx++)
                        topicTableData.CanSendEpisode.Add(data[dataIndex++] == "1");

                    topicTableData.LostScenarioFlag = data[dataIndex++];
                    topicTableData.SetMonitorEventID = data[dataIndex++];
                    topicTableData.SetStillID = data[dataIndex++];
                    topicTableData.SetSPVisitID = data[dataIndex++];
                    topicTableData.SendCountID = data[dataIndex++];
                    // One counter is created per distinct send-count ID across all sheets,
                    // numbered by order of first appearance, and the saved value at that number
                    // replaces 0 when the saved list is long enough. Example: the third new ID
                    // reads SendCountList[2].
                    if (topicTableData.SendCountID != string.Empty && !SendCounts.ContainsKey(topicTableData.SendCountID))
                    {
                        SendCounts.Add(topicTableData.SendCountID, 0);
                        // セーブデータから送信回数を復元
                        Save.TopicData countSaveData = SaveDataManager.I.GetSaveData<Save.TopicData>();
                        if (countSaveData.SendCountList.Count >= SendCounts.Count)
                            SendCounts[topicTableData.SendCountID] = countSaveData.SendCountList[SendCounts.Count - 1];
                        SaveDataManager.I.SetSaveData<Save.TopicData>(countSaveData);
                    }

                    string stockMaxNum = data[dataIndex++];
                    // A blank stock maximum defaults to 1.
                    if (stockMaxNum == string.Empty)
                        topicTableData.StockMaxNum = 1;
                    else
                        topicTableData.StockMaxNum = Utility.ParseInt(stockMaxNum);

                    // Monitor rows go to Quest, Always rows to Always, and Key, Unique and Generic
                    // rows to Normal.
                    switch (topicTableData.Type)
                    {
                        case Type.Monitor:
                            topicTableData.TabGroup = SelectTab.Quest;
                            break;
                        case Type.Always:
                            topicTableData.TabGroup = SelectTab.Always;
                            break;
                        case Type.Key:
                        case Type.Unique:
                        case Type.Generic:
                            topicTableData.TabGroup = SelectTab.Normal;
                            break;
                        default:
                            break;
                    }

                    // データの保管
                    tableData.Add(topicTableData);
                }
            }
            // Rows are appended per sheet; because MemberInit empties the list first, the list
            // position equals the sheet index.
            TableDataList.Add(tableData); // テーブルデータ追加

            // テーブルIndex返還用データを保管
            TableDataListIdx[sheetNameTypeIdx] = new Dictionary<string, int>();
            TopicFlags[sheetNameTypeIdx] = new Dictionary<string, TopicState>();
            Save.TopicData saveData = SaveDataManager.I.GetSaveData<Save.TopicData>();
            // Saved flags are read by row position, and duplicate IDs within one sheet make
            // Dictionary.Add throw.
            for (int tableCount = 0; tableCount < tableData.Count; tableCount++)
            {
                int tableFlags = saveData.TopicFlags[sheetNameTypeIdx].GetCount(tableCount);
                TableDataListIdx[sheetNameTypeIdx].Add(tableData[tableCount].ID, tableCount);
                TopicFlags[sheetNameTypeIdx].Add(tableData[tableCount].ID, (TopicState)tableFlags);
            }
        }
    }

    private void SetIncomeTableData()
    {
        // Same naming scheme as the topic sheets with the fixed bo sheet name, giving
        // Data/03Message/IncomeTable1_bo1 for character 0.
        string filePath = "Data/03Message/IncomeTable"
                            + (Singleton<MainSystem>.Ins.CharacterNoNow + 1) + "_bo"
                            + (Singleton<MainSystem>.Ins.CharacterNoNow + 1);

        Stream stream = TextAssetUtility.OpenStream(filePath);
        // Cleared before parsing so rows are never appended to earlier data.
        IncomeDataList.Clear();
        using (StreamReader reader = new StreamReader(stream))
        {
            while (!reader.EndOfStream)
            {
                string line = reader.ReadLine();
                string[] data = line.Split(',');

                // 取得したデータを構造体に放り込む
                int dataIndex = 0;
                IncomeTableData incomeTableData;
                incomeTableData = new IncomeTableData();
                incomeTableData.ID = data[dataIndex++];
                incomeTableData.Name = data[dataIndex++];
                dataIndex++;

                string typeName = data[dataIndex++];
                switch (typeName)
                {
                    case "シナリオ":
                        incomeTableData.IncomeType = IncomeType.Scenario;
                        break;
                    case "シナリオ特殊":
                        incomeTableData.IncomeType = IncomeType.ScenarioSP;
                        break;
                    case "監視":
                        incomeTableData.IncomeType = IncomeType.Monitor;
                        break;
                    case "差し入れ":
                        incomeTableData.IncomeType = IncomeType.Present;
                        break;
                    case "常設":
                        incomeTableData.IncomeType = IncomeType.Always;
                        break;
                    default:
                        break;
                }

                incomeTableData.PictureID = data[dataIndex++];
                incomeTableData.SendScenarioID = data[dataIndex++];
                // A blank intimacy becomes -1, which NoticeUpdateScenarioIntimacy reads as no
                // intimacy requirement.
                string intimacy = data[dataIndex++];
                if (intimacy != string.Empty)
                    incomeTableData.SendIntimacy = Utility.ParseFloat(intimacy);
                else
                    incomeTableData.SendIntimacy = -1f;
                incomeTableData.SendPlayerFlag = data[dataIndex++];
                incomeTableData.SendMonitorID = data[dataIndex++];
                incomeTableData.SendPresentItemID = data[dataIndex++];
                incomeTableData.SendSendCountID = data[dataIndex++];
                incomeTableData.SendSendNum = Utility.ParseInt(data[dataIndex++]);
                incomeTableData.OnMonitorID = data[dataIndex++];
                incomeTableData.OnStillID = data[dataIndex++];
                incomeTableData.OnVisitSPID = data[dataIndex++];
                incomeTableData.OnArea = data[dataIndex++];

                // データの保管
                IncomeDataList.Add(incomeTableData);
            }
        }

        // The index and flags are rebuilt from scratch; flags come from the saved IncomeTopicFlags
        // by row position, and duplicate IDs throw.
        IncomeDataListIdx = new Dictionary<string, int>();
        IncomeTopicFlags = new Dictionary<string, TopicState>();
        Save.TopicData saveData = SaveDataManager.I.GetSaveData<Save.TopicData>();
        for (int tableCount = 0; tableCount < IncomeDataList.Count; tableCount++)
        {
            int tableFlags = saveData.IncomeTopicFlags.GetCount(tableCount);
            IncomeDataListIdx.Add(IncomeDataList[tableCount].ID, tableCount);
            IncomeTopicFlags.Add(IncomeDataList[tableCount].ID, (TopicState)tableFlags);
        }
    }

    //-------------------------------------------------------------------------
    // ● セーブデータからトピックデータ読み込み
    //-------------------------------------------------------------------------
    private void LoadTopicForSaveData()
    {
        Save.TopicData saveData = SaveDataManager.I.GetSaveData<Save.TopicData>();
        // New lists are built from the saved ones, so adding or removing here leaves the saved
        // lists alone, although the entry objects are shared.
        TopicGetList = new List<string>(saveData.TopicList);

        for( int i = 0; i < SelectList.Length; ++i )
            SelectList[i] = new List<SelectListData>(saveData.SelectList[i].TopicInfoList);

        // Pickup is saved empty, so it is rebuilt here without the expiry pass.
        UpdateSelectList(false);

        // Entries still in Get were received but never shown, so they are queued again for
        // CheckReceivePresent.
        foreach (KeyValuePair<string, TopicState> data in IncomeTopicFlags)
        {
            if (data.Value == TopicState.Get)
            {
                IncomeWaitList.Add(data.Key);
            }
        }
    }

    //=========================================================================
    // ● セーブ処理
    //=========================================================================
    private void SaveTopicRemove(string id)
    {
        Save.TopicData saveData = SaveDataManager.I.GetSaveData<Save.TopicData>();
        List<string> topicList = saveData.TopicList;

        // Writes back only when the ID was present.
        if (topicList.Contains(id))
        {
            topicList.Remove(id);
            SaveDataManager.I.SetSaveData<Save.TopicData>(saveData);
        }
    }

    private void SaveTopicAdd(string id)
    {
        Save.TopicData saveData = SaveDataManager.I.GetSaveData<Save.TopicData>();
        List<string> topicList = saveData.TopicList;

        topicList.AddUnique(id);
        SaveDataManager.I.SetSaveData<Save.TopicData>(saveData);
    }

    // ピックアップ以外のタブを保存
    private void SaveSelectList()
    {
        Save.TopicData saveData = SaveDataManager.I.GetSaveData<Save.TopicData>();
        for (int tabNo = 0; tabNo < SelectList.Length; tabNo++)
        {
            // Pickup is skipped and its saved list cleared, because UpdateSelectList rebuilds it
            // on load from the other tabs and TopicGetList.
            if (tabNo == (int)SelectTab.Pickup)
                continue;
            saveData.SelectList[tabNo].TopicInfoList = new List<SelectListData>(SelectList[tabNo]);
        }
        saveData.SelectList[(int)SelectTab.Pickup].TopicInfoList.Clear();
        SaveDataManager.I.SetSaveData<Save.TopicData>(saveData);
    }












    //=========================================================================
    // ● 汎用処理
    //=========================================================================
    // 型からRawImageNameに変換
    public string ToSpriteName(Type t)
    {
        // Any other value gives an empty name.
        switch (t)
        {
            case Type.Key:
                return "Topic_Key";
            case Type.Monitor:
                return "Topic_Quest";
            case Type.Unique:
                return "Topic_Kobetsu";
            case Type.Generic:
                return "Topic_Hanyou";
            case Type.Always:
                return "Topic_Jousetsu";
            default:
                return string.Empty;
        }
    }
}
