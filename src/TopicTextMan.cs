/*
 * Runs one chat-style topic at a time. LoadNewTopic turns a topic ID into a sheet name and group
 * ID, reads that group's script rows from a CSV text asset into TextCommandList, and records the
 * topic in NowTopic. While the topic runs, AddNowLogData appends each shown line to NowLogData and
 * advances NowTopic.DataIdx, which IsSenderPL uses to find the current script row. NoticeEndTopic
 * archives the log into PastLogDataList, reports completion to TopicMan and ScenarioMan, and
 * clears the active state. State changes are written to Save.TimeLineLog, and OnTriggerInitialize
 * restores from it and reloads the script rows.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class TopicTextMan : InitSingleton<TopicTextMan>
{
    [System.Serializable]
    public class TopicNowData //かるた上に表示されているトピックのデータ
    {
        /// <summary>
        /// Read and written through the IsTopicProgress property; LoadNewTopic does nothing while
        /// it is true.
        /// </summary>
        public bool IsTopicProgress;
        public string TableID; //かるた上のトピックのテーブルIDを保存
        public string SheetName; //上トピックのシート名を保存
        public string GroupID;
        /// <summary>
        /// Counts the log lines added for the active topic; IsSenderPL uses it as an index into
        /// TextCommandList.
        /// </summary>
        public int DataIdx;
        /// <summary>
        /// Local time as text, set when a topic starts and refreshed by UpdateDateTime.
        /// </summary>
        public string DateTime;
    };

    [System.Serializable]
    public class TopicLog
    {
        public string Title;
        public List<TopicLogData> LogList = new List<TopicLogData>();
    }

    public enum TextCommand
    {
        Send, //送信
        Incoming, //着信
        Branch, //分岐
        SelectBranch, //選択分岐
        BranchFixed, //固定分岐
        BranchRandom,
        BranchLoop,
        BranchLoopEnd,
        BranchTarget,
        DispTerm,
        Junction, //合流
        /// <summary>
        /// Num is the fallback when a row's command text matches none of the known labels.
        /// </summary>
        Num,
    }
    [System.Serializable]
    public struct TopicLogData
    {
        public string ID;
        public string SenderName;
        public string Text;
        public bool IsEnd;
    }
    [System.Serializable]
    public struct TopicTextData
    {
        public string ID;
        public TextCommand Command;
        public string Name;
        public string SenderName;
        public string Text;
        public string ResGroupID;
        /// <summary>
        /// True only when the row's end column holds the end marker.
        /// </summary>
        public bool IsEnd;
        public string BranchPLFlagID;
        public MainSystem.Persona3Kan Branch3Kan;
        public MainSystem.Persona2Kou Branch2Kou;
        public MainSystem.PersonaJung BranchJung;
        public MainSystem.Persona2Type Branch2Type;
        public string BranchTopicID;
        public string BranchMonitorID;
        public string BranchSubEventID;
        public int BranchStartEP;
        public int BranchEndEP;
        public string BranchSendCountID;
        /// <summary>
        /// Set to -1 when the sheet cell is empty.
        /// </summary>
        public int BranchSendCount;
        public string BranchAction;
        public string BranchSpecialConditions;
        public string BranchTargetID;
        public string JunctionID;
        public string PLFlagID;
        public MainSystem.Persona3Kan Accumulate3Kan;
        public MainSystem.Persona2Kou Accumulate2Kou;
        public MainSystem.PersonaJung AccumulateJung;
        public MainSystem.Persona2Type Accumulate2Type;
        public MainSystem.PersonaAction AccumulateAction;
        public int IncomingTime;
        public string AttachedFileID;
    }

    /// <summary>
    /// PastLogDataList keeps at most this many finished topics, so adding a sixth drops the oldest.
    /// </summary>
    public const int MAX_TOPIC_TIMELINE = 5;

    /// <summary>
    /// Script rows of the active group. The save keeps only the sheet name and group ID, so these
    /// rows are rebuilt from the sheet.
    /// </summary>
    public List<TopicTextData> TextCommandList { get; private set; }
    public TopicNowData NowTopic { get; private set; }
    public bool IsTopicProgress
    {
        // Goes through NowTopic, so it follows whichever object LoadForSaveData assigned.
        get { return NowTopic.IsTopicProgress; }
        private set { NowTopic.IsTopicProgress = value; }
    }
    public List<TopicLog> PastLogDataList { get; private set; }
    public TopicLog NowLogData { get; private set; }

    public void Awake()
    {
        // 既にインスタンスがあった場合はObjectを削除する
        if (this != Singleton<TopicTextMan>.Ins)
        {
            Destroy(this.gameObject);
            return;
        }

        TextCommandList = new List<TopicTextData>();
        NowTopic = new TopicNowData();
        // Sets only the state before loading; OnTriggerInitialize then replaces NowTopic from the
        // save.
        IsTopicProgress = false;
    }
    public override void OnTriggerInitialize()
    {
        // Order matters: InitAfterLoad needs the restored NowTopic to decide whether to reload
        // script rows and which ones.
        LoadForSaveData();
        InitAfterLoad();
    }

    private void LoadForSaveData()
    {
        var log = SaveDataManager.I.GetSaveData<Save.TimeLineLog>();
        PastLogDataList = new List<TopicLog>(log.PastLogDataList);
        NowLogData = log.NowLogData;
        NowTopic = log.TopicNowData;
    }
    private void SaveToManager()
    {
        var data = SaveDataManager.I.GetSaveData<Save.TimeLineLog>();
        data.PastLogDataList = PastLogDataList;
        data.NowLogData = NowLogData;
        data.TopicNowData = NowTopic;
        SaveDataManager.I.SetSaveData(data);
    }
    private void InitAfterLoad()
    {
        if (NowTopic.IsTopicProgress == true)
        {
            // Rebuilds TextCommandList for a topic that was still running when saved.
            TextCommandList = GetTextCommandListForDat(NowTopic.SheetName, NowTopic.GroupID);
        }
    }
    public void LoadNewTopic(string id)
    {
        // A new topic cannot start until NoticeEndTopic ends the current one.
        if (IsTopicProgress) { return; }
        NowTopic.TableID = id;
        string sheetName = string.Empty;
        string groupID = string.Empty;
        ConvertTableID(id, out sheetName, out groupID);
        NowTopic.SheetName = sheetName;
        NowTopic.GroupID = groupID;

        TextCommandList = GetTextCommandListForDat(sheetName, groupID);

        // IDs starting with "bo" are looked up as income table entries and all others as topic
        // table entries; the log title is the ID of the entry found.
        if (id.StartsWith("bo"))
        {
            //出来事のトピック
            TopicMan.IncomeTableData tableData = Singleton<TopicMan>.Ins.GetIncomeTableData(id);
            NowLogData.Title = tableData.ID;
        }
        else
        {
            //募集型トピック
            TopicMan.TopicTableData tableData = Singleton<TopicMan>.Ins.GetTopicData(id);
            NowLogData.Title = tableData.ID;
        }

        // Restarts the row index for the new script; NoticeEndTopic has already emptied the log
        // list, so each topic's log starts fresh.
        NowTopic.DataIdx = 0;
        NowTopic.DateTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
        IsTopicProgress = true;
        SaveToManager();
    }
    public void UpdateDateTime()
    {
        // Does nothing when no topic is running.
        if (!IsTopicProgress)
        {
            return;
        }
        NowTopic.DateTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
        SaveToManager();
    }

    public void NoticeEndTopic()
    {
        // Copies the ID, sender and text of each line into a new list, so the archived log does
        // not share the list that is cleared below.
        var logList = new List<TopicLogData>();
        foreach (var log in NowLogData.LogList)
        {
            var l = new TopicLogData();
            l.ID = log.ID;
            l.SenderName = log.SenderName;
            l.Text = log.Text;
            logList.Add(l);
        }

        var newLog = new TopicLog();
        newLog.LogList = logList;
        newLog.Title = NowLogData.Title;
        PastLogDataList.Add(newLog);

        // Example: with five archived topics, adding one makes the count 6, so index 0, the
        // oldest, is removed.
        if (PastLogDataList.Count > MAX_TOPIC_TIMELINE)
        {
            PastLogDataList.RemoveAt(0);
        }

        // A first letter of "b" takes the income path. Any other letter marks the topic table
        // entry Complete and increments its send count.
        if (NowTopic.TableID.Substring(0, 1) != "b")
        {
            //募集型トピックのTopicMan更新
            Singleton<TopicMan>.Ins.ProgressTopicState(NowTopic.TableID, TopicMan.TopicState.Complete);
            Singleton<TopicMan>.Ins.AddTopicSendNum(NowTopic.TableID);
        }
        else
        {
            Singleton<TopicMan>.Ins.ProgressIncomeState(NowTopic.TableID, TopicMan.TopicState.Complete);
        }
        // Runs after the TopicMan updates above, so ScenarioMan's check sees this topic's new
        // state.
        Singleton<ScenarioMan>.Ins.CheckRunningTerm(false, true);

        // DataIdx and DateTime keep their values here; LoadNewTopic resets DataIdx when the next
        // topic starts.
        TextCommandList.Clear();
        NowLogData.LogList.Clear();
        NowLogData.Title = string.Empty;
        NowTopic.TableID = string.Empty;
        NowTopic.SheetName = string.Empty;
        NowTopic.GroupID = string.Empty;
        IsTopicProgress = false;
        SaveToManager();
    }

    private List<TopicTextData> GetTextCommandListForDat(string sheetName, string groupID)
    {
        var resultList = new List<TopicTextData>();
        LoadTopicText(sheetName, groupID, ref resultList);

        return new List<TopicTextData>(resultList);
    }
    public void AddNowLogData(string id, string senderName, string text)
    {
        var data = new TopicLogData();
        data.ID = id;
        data.SenderName = senderName;
        data.Text = text;
        NowLogData.LogList.Add(data);
        // Each logged line advances DataIdx by one, which moves IsSenderPL on to the next script
        // row.
        NowTopic.DataIdx++;
        SaveToManager();
    }

    public bool IsKeyAndSenderPL()
    {
        if (!IsTopicProgress) { return false; }
        // Only Key topics pass this check. GetTopicData is called even for
        // "bo" IDs.
        if (Singleton<TopicMan>.Ins.GetTopicData(NowTopic.TableID).Type == TopicMan.Type.Key)
        {
            return IsSenderPL();
        }
        return false;
    }
    public bool IsSenderPL()
    {
        // Both checks keep the index in range, so an empty list or an index past the last row
        // gives false.
        if (TextCommandList.Count > 0 && TextCommandList.Count > NowTopic.DataIdx)
        {
            //クリア条件に関わるコマンドが来たときに処理
            if (TextCommandList[NowTopic.DataIdx].Command == TextCommand.SelectBranch ||
                TextCommandList[NowTopic.DataIdx].Command == TextCommand.Send ||
                TextCommandList[NowTopic.DataIdx].Command == TextCommand.BranchFixed ||
                TextCommandList[NowTopic.DataIdx].Command == TextCommand.BranchLoop)
            {
                return true;
            }
        }
        return false;
    }

    public void LoadLogText(string id, List<string> logGroupID, ref List<TopicLogData> outList)
    {
        string sheetName = string.Empty;
        string groupID = string.Empty;
        ConvertTableID(id, out sheetName, out groupID);
        var dataList = new List<TopicTextData>();
        LoadTopicText(sheetName, groupID, ref dataList);

        int iDCnt = 0;
        for (int i = 0; i < dataList.Count; i++)
        {
            //トピックログに登録されているグループIDすべてを登録
            if (iDCnt >= logGroupID.Count) { break; }

            // Matching is ordered: each wanted ID must appear after the previous match. Example:
            // rows A, B, C, D with logGroupID [B, D] give B then D, while [D, B] gives only D
            // because B never follows D. Results are appended to outList, which is not cleared
            // first.
            if (dataList[i].ID == logGroupID[iDCnt])
            {
                var log = new TopicLogData();
                log.ID = dataList[i].ID;
                log.SenderName = dataList[i].SenderName;
                log.Text = dataList[i].Text;
                log.IsEnd = dataList[i].IsEnd;
                outList.Add(log);
                iDCnt++;
            }
        }
    }

    public void LoadLogText(string id, List<string> logGroupID, ref List<TopicTextData> outList)
    {
        string sheetName = string.Empty;
        string groupID = string.Empty;
        ConvertTableID(id, out sheetName, out groupID);
        var dataList = new List<TopicTextData>();
        LoadTopicText(sheetName, groupID, ref dataList);

        int iDCnt = 0;
        for (int i = 0; i < dataList.Count; i++)
        {
            //トピックログに登録されているグループIDすべてを登録
            if (iDCnt >= logGroupID.Count) { break; }

            // Uses the same ordered matching as the other overload, but appends whole rows instead
            // of the four log fields.
            if (dataList[i].ID == logGroupID[iDCnt])
            {
                outList.Add(dataList[i]);
                iDCnt++;
            }
        }
    }
    /// <summary>
    /// Returns the group's first row, plus the run of branch rows after it when that first row is a
    /// Branch.
    /// </summary>
    public List<TopicTextData> GetFirstTopicTextData(string id)
    {
        string sheetName = string.Empty;
        string groupID = string.Empty;
        var list = new List<TopicTextData>();
        ConvertTableID(id, out sheetName, out groupID);
        LoadFirstTopicText(sheetName, groupID, ref list);

        return list;
    }

    private void ConvertTableID(string tableID, out string sheetName, out string groupID)
    {
        // Example: CharacterNoNow 0 and table ID "tp001002" give sheet "TopicText1_tp001_M" and
        // group "002000". IDs shorter than eight characters make Substring throw.
        int chara = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
        sheetName = "TopicText" + chara + "_";
        sheetName += tableID.Substring(0, 5);
        sheetName += "_M";
        groupID = tableID.Substring(5, 3);
        groupID += "000";
    }

    private void LoadTopicText(string sheetName, string groupID, ref List<TopicTextData> commandList)
    {
        // The caller's list is emptied first, so afterwards it holds only this group.
        commandList.Clear();

        var stream = TextAssetUtility.OpenStream("Data/03Message/" + sheetName);

        bool isFirst = false;
        using (StreamReader reader = new StreamReader(stream))
        {
            while (!reader.EndOfStream)
            {
                var line = reader.ReadLine();
                var values = line.Split(',');

                // After the group's first row, a later row whose non-empty ID has "000" at
                // positions 3 to 5 starts another group and ends the read. Example: rows "002000",
                // "002001", "", "003000" yield the first three. A non-empty ID shorter than six
                // characters makes Substring throw.
                if (isFirst && values[0] != string.Empty && values[0].Substring(3, 3) == "000") { break; }

                // Rows before the first row whose ID equals groupID are skipped. If no row
                // matches, the list stays empty.
                if (!isFirst && values[0] != groupID) { continue; }

                isFirst = true;
                var toData = GetTopicTextDataFromExcelLine(values);
                commandList.Add(toData);
            }
        }
    }
    private void LoadFirstTopicText(string sheetName, string groupID, ref List<TopicTextData> list)
    {
        list.Clear();

        var stream = TextAssetUtility.OpenStream("Data/03Message/" + sheetName);

        using (StreamReader reader = new StreamReader(stream))
        {
            bool isBranchSearch = false;
            var toData = new TopicTextData();

            while (!reader.EndOfStream)
            {
                var line = reader.ReadLine();
                var values = line.Split(',');

                if (values[0] == groupID)
                {
                    toData = GetTopicTextDataFromExcelLine(values);
                    list.Add(toData);

                    // A first row that is not a Branch is returned on its own.
                    if (toData.Command == TextCommand.Branch)
                    {
                        isBranchSearch = true;
                        continue;
                    }
                    break;
                }
                if (!isBranchSearch) { continue; }

                // Tests the row added just before, not the current one. Each row after a Branch or
                // BranchTarget is added, and the first added row that is neither ends the scan.
                // Example: Branch, BranchTarget, Send, Incoming yields the first three.
                if (toData.Command == TextCommand.Branch || toData.Command == TextCommand.BranchTarget)
                {
                    toData = GetTopicTextDataFromExcelLine(values);
                    list.Add(toData);
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Maps one sheet row to TopicTextData by fixed column order. Column 0 is the ID and 1 to 3 are
    /// skipped. Column 4 is the command. Columns 5 to 10 are name, sender, text, response group,
    /// end marker and branch flag. Columns 11 to 14 are branch persona types and 15 to 24 further
    /// branch conditions. Columns 25 and 26 are junction and player flag, 27 to 31 accumulated
    /// persona values, 32 incoming time and 33 attached file. A row needs 34 cells or indexing
    /// throws, and cells cannot contain commas.
    /// </summary>
    private TopicTextData GetTopicTextDataFromExcelLine(string[] values)
    {
        int index = 0;
        var toData = new TopicTextData();
        toData.ID = values[index++];

        index += 3;

        // Command text that matches no case maps to TextCommand.Num.
        switch (values[index++])
        {
            case "送信":
                toData.Command = TextCommand.Send;
                break;
            case "着信":
                toData.Command = TextCommand.Incoming;
                break;
            case "分岐":
                toData.Command = TextCommand.Branch;
                break;
            case "選択分岐":
                toData.Command = TextCommand.SelectBranch;
                break;
            case "固定選択":
                toData.Command = TextCommand.BranchFixed;
                break;
            case "ランダム分岐":
                toData.Command = TextCommand.BranchRandom;
                break;
            case "周回分岐":
                toData.Command = TextCommand.BranchLoop;
                break;
            case "周回終了":
                toData.Command = TextCommand.BranchLoopEnd;
                break;
            case "分岐先":
                toData.Command = TextCommand.BranchTarget;
                break;
            case "条件表示":
                toData.Command = TextCommand.DispTerm;
                break;
            case "合流":
                toData.Command = TextCommand.Junction;
                break;
            default:
                toData.Command = TextCommand.Num;
                break;
        }

        toData.Name = values[index++];
        toData.SenderName = values[index++];
        toData.Text = values[index++];
        toData.ResGroupID = values[index++];
        if (values[index++] == "終了")
        {
            toData.IsEnd = true;
        }
        else
        {
            toData.IsEnd = false;
        }

        toData.BranchPLFlagID = values[index++];
        // In this and each later persona switch, an empty or unmatched cell yields the None
        // member.
        switch (values[index++])
        {
            case "感情":
                toData.Branch3Kan = MainSystem.Persona3Kan.Emotion;
                break;
            case "感覚":
                toData.Branch3Kan = MainSystem.Persona3Kan.Sensation;
                break;
            case "直観":
                toData.Branch3Kan = MainSystem.Persona3Kan.Intuition;
                break;
            default:
                toData.Branch3Kan = MainSystem.Persona3Kan.None;
                break;
        }
        switch (values[index++])
        {
            case "外向":
                toData.Branch2Kou = MainSystem.Persona2Kou.Extrovert;
                break;
            case "内向":
                toData.Branch2Kou = MainSystem.Persona2Kou.Introvert;
                break;
            default:
                toData.Branch2Kou = MainSystem.Persona2Kou.None;
                break;
        }
        switch (values[index++])
        {
            case "外向_感情":
                toData.BranchJung = MainSystem.PersonaJung.ExtroEmotion;
                break;
            case "外向_感覚":
                toData.BranchJung = MainSystem.PersonaJung.ExtroSensation;
                break;
            case "外向_直観":
                toData.BranchJung = MainSystem.PersonaJung.ExtroIntuition;
                break;
            case "内向_感情":
                toData.BranchJung = MainSystem.PersonaJung.IntroEmotion;
                break;
            case "内向_感覚":
                toData.BranchJung = MainSystem.PersonaJung.IntroSensation;
                break;
            case "内向_直観":
                toData.BranchJung = MainSystem.PersonaJung.IntroIntuition;
                break;
            default:
                toData.BranchJung = MainSystem.PersonaJung.None;
                break;
        }
        switch (values[index++])
        {
            case "真相":
                toData.Branch2Type = MainSystem.Persona2Type.Truth;
                break;
            case "恋愛":
                toData.Branch2Type = MainSystem.Persona2Type.Romance;
                break;
            default:
                toData.Branch2Type = MainSystem.Persona2Type.None;
                break;
        }

        toData.BranchTopicID = values[index++];
        toData.BranchMonitorID = values[index++];
        toData.BranchSubEventID = values[index++];
        toData.BranchStartEP = Singleton<MainSystem>.Ins.ConvStrEPSeparate(values[index++]);
        toData.BranchEndEP = Singleton<MainSystem>.Ins.ConvStrEPSeparate(values[index++]);
        toData.BranchSendCountID = values[index++];
        string num = values[index++];
        // An empty count cell stores -1 instead of being parsed.
        if (num != string.Empty)
        {
            toData.BranchSendCount = Utility.ParseInt(num);
        }
        else
        {
            toData.BranchSendCount = -1;
        }
        toData.BranchAction = values[index++];
        toData.BranchSpecialConditions = values[index++];
        toData.BranchTargetID = values[index++];

        toData.JunctionID = values[index++];
        toData.PLFlagID = values[index++];
        switch (values[index++])
        {
            case "感情":
                toData.Accumulate3Kan = MainSystem.Persona3Kan.Emotion;
                break;
            case "感覚":
                toData.Accumulate3Kan = MainSystem.Persona3Kan.Sensation;
                break;
            case "直観":
                toData.Accumulate3Kan = MainSystem.Persona3Kan.Intuition;
                break;
            default:
                toData.Accumulate3Kan = MainSystem.Persona3Kan.None;
                break;
        }
        switch (values[index++])
        {
            case "外向":
                toData.Accumulate2Kou = MainSystem.Persona2Kou.Extrovert;
                break;
            case "内向":
                toData.Accumulate2Kou = MainSystem.Persona2Kou.Introvert;
                break;
            default:
                toData.Accumulate2Kou = MainSystem.Persona2Kou.None;
                break;
        }
        switch (values[index++])
        {
            case "外向_感情":
                toData.AccumulateJung = MainSystem.PersonaJung.ExtroEmotion;
                break;
            case "外向_感覚":
                toData.AccumulateJung = MainSystem.PersonaJung.ExtroSensation;
                break;
            case "外向_直観":
                toData.AccumulateJung = MainSystem.PersonaJung.ExtroIntuition;
                break;
            case "内向_感情":
                toData.AccumulateJung = MainSystem.PersonaJung.IntroEmotion;
                break;
            case "内向_感覚":
                toData.AccumulateJung = MainSystem.PersonaJung.IntroSensation;
                break;
            case "内向_直観":
                toData.AccumulateJung = MainSystem.PersonaJung.IntroIntuition;
                break;
            default:
                toData.AccumulateJung = MainSystem.PersonaJung.None;
                break;
        }
        switch (values[index++])
        {
            case "真相":
                toData.Accumulate2Type = MainSystem.Persona2Type.Truth;
                break;
            case "恋愛":
                toData.Accumulate2Type = MainSystem.Persona2Type.Romance;
                break;
            default:
                toData.Accumulate2Type = MainSystem.Persona2Type.None;
                break;
        }
        switch (values[index++])
        {
            case "疑う":
                toData.AccumulateAction = MainSystem.PersonaAction.Doubt;
                break;
            case "疑わない":
                toData.AccumulateAction = MainSystem.PersonaAction.NoDoubt;
                break;
            case "あおる":
                toData.AccumulateAction = MainSystem.PersonaAction.Provoking;
                break;
            case "あおらない":
                toData.AccumulateAction = MainSystem.PersonaAction.NoProvoking;
                break;
            default:
                toData.AccumulateAction = MainSystem.PersonaAction.None;
                break;
        }

        // Parsed without an empty check, unlike the send count, so an empty cell gives whatever
        // Utility.ParseInt returns for it.
        toData.IncomingTime = Utility.ParseInt(values[index++]);

        toData.AttachedFileID = values[index++];

        return toData;
    }
}
