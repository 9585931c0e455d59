/*
 * Keeps a per-character table of monitoring gift entries, read from a CSV text asset, with a saved
 * progress state for each entry. OnTriggerInitialize loads the table, the saved states and the
 * saved queue. CheckRunningTerm then moves each NotRun entry whose scenario, monitor quest and
 * player flag conditions all hold to Running, and appends its ID to ReserveTableIDList.
 * CheckReserveEvent starts the adventure event of the queue head. CheckEventEndProc, called once
 * that event is over, marks the head Completed and removes it. Changes are written to Save.Present
 * through SaveDataManager.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class MonitorPresentMan : InitSingleton<MonitorPresentMan>
{
    //モニタリング用プレゼント機能

    //情報の参照
    //参照できるのは「シナリオ列」「モニタリングクエスト内容」「プレイヤーフラグ」の３つ
    //チェック処理
    //「到達済み」 「進行中」 「未到達」

    public struct PresentTableData
    {
        public string ID;
        public string EventID;
        /// <summary>
        /// Each GetTerm field is a condition checked by CheckRunningTerm; an empty string means
        /// that condition is skipped.
        /// </summary>
        public string GetTermScenarioID;
        public string GetTermMonitorID;
        public string GetTermPlayerFlag;
        public string GetItemID;
        public string GetTopicID;
    }

    /// <summary>
    /// Rows in asset order. A row's position is also its slot in the saved flag array, so
    /// reordering rows in the asset attaches saved states to different entries.
    /// </summary>
    public List<PresentTableData> TableDataList;
    /// <summary>
    /// Maps a row ID to its position in TableDataList. It is built together with PresentFlags, so
    /// both hold the same keys.
    /// </summary>
    public Dictionary<string, int> TableDataListIdx;
    public Dictionary<string, ScenarioMan.FlagProgress> PresentFlags { get; private set; }
    /// <summary>
    /// IDs whose conditions were met but whose event has not ended; element 0 is the one played
    /// next.
    /// </summary>
    public List<string> ReserveTableIDList { get; private set; }
    public string LoadPresentEventID { get; private set; }

    public void Awake()
    {
        // 既にインスタンスがあった場合はObjectを削除する
        if (this != Singleton<MonitorPresentMan>.Ins)
        {
            Destroy(this.gameObject);
            return;
        }

        // These empty containers cover only the time before OnTriggerInitialize, when SetTableData
        // and LoadReserveList replace them.
        TableDataList = new List<PresentTableData>();
        TableDataListIdx = new Dictionary<string, int>();
        PresentFlags = new Dictionary<string, ScenarioMan.FlagProgress>();
        ReserveTableIDList = new List<string>();
        LoadPresentEventID = string.Empty;
    }

    protected override void Start()
    {
        base.Start();
    }
    public override void OnTriggerInitialize()
    {
        SetTableData();
        LoadReserveList();
    }

    public PresentTableData GetTableData()
    {
        // Precondition: the queue is non-empty and its head ID is in the table, otherwise the list
        // index or dictionary lookup throws.
        return TableDataList[TableDataListIdx[ReserveTableIDList[0]]];
    }
    public ScenarioMan.FlagProgress GetFlagState()
    {
        if (ReserveTableIDList.Count == 0) { return ScenarioMan.FlagProgress.NotRun; }
        else { return GetFlagState(ReserveTableIDList[0]); }
    }
    public ScenarioMan.FlagProgress GetFlagState(string id)
    {
        // An ID that is not in the table reports NotRun instead of throwing.
        if (!PresentFlags.ContainsKey(id))
        {
            return ScenarioMan.FlagProgress.NotRun;
        }
        return PresentFlags[id];
    }
    public void ChangeFlagState(string id, ScenarioMan.FlagProgress prog)
    {
        // Unknown IDs are ignored. A known ID always has a PresentFlags entry because SetTableData
        // adds both at once, so the indexer below cannot miss.
        if (!TableDataListIdx.ContainsKey(id))
        {
            return;
        }

        //完了状態の場合は変更しない
        if (PresentFlags[id] != ScenarioMan.FlagProgress.Completed)
        {
            PresentFlags[id] = prog;
        }
    }
    public void CheckRunningTerm()
    {
        bool isUpdate = false;

        foreach (var table in TableDataListIdx)
        {
            // Only NotRun entries are examined, so an entry is queued at most once: after this
            // pass it is Running and later passes skip it.
            if (PresentFlags[table.Key] != ScenarioMan.FlagProgress.NotRun) { continue; }

            PresentTableData data = TableDataList[table.Value];

            // Every non-empty condition must hold. An entry whose three condition cells are all
            // empty qualifies on the first pass.
            if (data.GetTermScenarioID != string.Empty)
            {
                if (Singleton<ScenarioMan>.Ins.GetFlagState(data.GetTermScenarioID) != ScenarioMan.FlagProgress.Completed)
                {
                    continue;
                }
            }
            if (data.GetTermMonitorID != string.Empty)
            {
                if (Singleton<MonitorQuestMan>.Ins.GetProgress(data.GetTermMonitorID) != MonitorQuestMan.QuestProgress.Completed)
                {
                    continue;
                }
            }
            if (data.GetTermPlayerFlag != string.Empty)
            {
                if (!Singleton<PlayerMan>.Ins.PlayerFlags[data.GetTermPlayerFlag])
                {
                    continue;
                }
            }

            ChangeFlagState(data.ID, ScenarioMan.FlagProgress.Running);
            isUpdate = true;

            ReserveTableIDList.Add(data.ID);
        }

        // Saves once for the whole pass, and only if at least one entry was queued.
        if (isUpdate)
        {
            SaveAllData();
        }
    }
    public bool CheckReserveEvent()
    {
        // With an empty queue, returns false and changes neither the event ID nor the scene.
        if (ReserveTableIDList.Count == 0) { return false; }

        var data = GetTableData();
        LoadPresentEventID = data.EventID;

        Singleton<AdventureMan>.Ins.SetLoadEventID(LoadPresentEventID);

        SceneMan.Change(SceneMan.Scene.Adventure, false, SysDef.InGameStartState.NONE);

        return true;
    }

    public void CheckEventEndProc()
    {
        // Precondition: the queue is non-empty, normally because CheckReserveEvent started this
        // head's event; with an empty queue this index throws.
        string id = ReserveTableIDList[0];

        ChangeFlagState(id, ScenarioMan.FlagProgress.Completed);
        ReserveTableIDList.Remove(id);
        LoadPresentEventID = string.Empty;

        SaveAllData();
    }

    private void SetTableData()
    {
        // The asset number is CharacterNoNow + 1, so character number 0 reads the asset numbered
        // 1.
        string line = StringExtensions.Formats("Data/04Monitoring/MonitoringPresentEventList{0}_List{0}", Singleton<MainSystem>.Ins.CharacterNoNow + 1);

        // 改行、区切り文字を排除して配列に格納.
        var stream = TextAssetUtility.OpenStream(line);

        TableDataList.Clear();
        using (StreamReader reader = new StreamReader(stream))
        {
            while (!reader.EndOfStream)
            {
                var lineStr = reader.ReadLine();

                // Columns are 0 ID, 3 EventID, 4 to 6 the three conditions, 7 item and 9 topic; 1,
                // 2 and 8 are skipped. Split has no quoting, so a comma inside a cell shifts every
                // later column, and a row with fewer than ten cells throws.
                var values = lineStr.Split(',');

                int cnt = 0;
                var toData = new PresentTableData();
                toData.ID = values[cnt++];
                cnt++; // DataID
                cnt++; // ClearCondition 入力者用フレーバーテキスト
                toData.EventID = values[cnt++];

                toData.GetTermScenarioID = values[cnt++];
                toData.GetTermMonitorID = values[cnt++];
                toData.GetTermPlayerFlag = values[cnt++];
                toData.GetItemID = values[cnt++];
                cnt++; // EventID
                toData.GetTopicID = values[cnt++];

                TableDataList.Add(toData);
            }
        }
        // New dictionaries replace the old ones, and a duplicate ID in the asset makes Add throw.
        TableDataListIdx = new Dictionary<string, int>();
        PresentFlags = new Dictionary<string, ScenarioMan.FlagProgress>();
        var data = SaveDataManager.I.GetSaveData<Save.Present>();
        for (int i = 0; i < TableDataList.Count; i++)
        {
            // Saved states are read by row position and clamped to 0..2 before the cast; for
            // example, a stored 5 becomes 2.
            int intFlag = data.PresentFlags.GetCount(i);
            intFlag = UnityEngine.Mathf.Clamp(intFlag, 0, 2);
            TableDataListIdx.Add(TableDataList[i].ID, i);
            PresentFlags.Add(TableDataList[i].ID, (ScenarioMan.FlagProgress)intFlag);
        }
    }

    private void LoadReserveList()
    {
        var data = SaveDataManager.I.GetSaveData<Save.Present>();
        // Copies the saved list, so queue edits do not reach the save object until SaveReserveList
        // or SaveAllData writes a new copy.
        ReserveTableIDList = new List<string>(data.ReserveTableIDList);
    }

    private void SavePresentFlag()
    {
        var data = SaveDataManager.I.GetSaveData<Save.Present>();
        for (int i = 0; i < TableDataList.Count; i++)
        {
            int intFlag = (int)PresentFlags[TableDataList[i].ID];
            intFlag = UnityEngine.Mathf.Clamp(intFlag, 0, 2);
            data.PresentFlags.SetCount(i, intFlag);
        }
        SaveDataManager.I.SetSaveData(data);
    }

    private void SaveReserveList()
    {
        var data = SaveDataManager.I.GetSaveData<Save.Present>();
        data.ReserveTableIDList = new List<string>(ReserveTableIDList);
        SaveDataManager.I.SetSaveData(data);
    }
    private void SaveAllData()
    {
        var data = SaveDataManager.I.GetSaveData<Save.Present>();
        data.ReserveTableIDList = new List<string>(ReserveTableIDList);
        for (int i = 0; i < TableDataList.Count; i++)
        {
            int intFlag = (int)PresentFlags[TableDataList[i].ID];
            intFlag = UnityEngine.Mathf.Clamp(intFlag, 0, 2);
            data.PresentFlags.SetCount(i, intFlag);
        }

        SaveDataManager.I.SetSaveData(data);
    }
}
