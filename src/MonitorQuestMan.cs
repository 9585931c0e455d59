/*
 * Tracks monitoring quests for the current character. It loads them from a comma-separated data
 * file, moves each step through NotRun, Wait and Completed, and mirrors every step's progress and
 * day counter into save data. Steps are grouped into QuestDataList chains keyed by the ID minus
 * its last two characters, and that two-character suffix is parsed as the step's position in its
 * chain. OnTriggerInitialize must build the chains before restoring save data, because both
 * loading and saving address steps by (chain position, step position). AdvanceTime first starts
 * eligible self-running steps, then counts days on waiting ones.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Save;

public class MonitorQuestMan : InitSingleton<MonitorQuestMan>
{
    [System.Serializable]
    public class QuestDataList
    {
        public string QuestBaseID;
        public string QuestName;
        public List<QuestData> _List;

        public QuestDataList()
        {
            QuestBaseID = string.Empty;
            _List = new List<QuestData>();
        }

        /// <summary>
        /// Only steps in Wait count days; once AddDayCount reaches ElapsedDay, NextProgress moves
        /// the step from Wait to Completed.
        /// </summary>
        public void AdvanceTime()
        {
            for( int i = 0; i < _List.Count; i++ )
            {
                if( this[i].Progress != QuestProgress.Wait ) continue;
                if (!this[i].AddDayCount()) continue;

                this[i].NextProgress();
                Singleton<TopicMan>.Ins.NoticeCompleteMonitor( this[i].ID );
                MonitorQuestMan.SaveInfo();
            }
        }

        /// <summary>
        /// progressInt is read once before the loop, so at most one step can match prog == i - 1
        /// per call. For example, with nothing completed progressInt is -1 and step 0 starts; with
        /// step 0 completed it is 0 and step 1 starts. Non-self-run steps are never started here.
        /// </summary>
        public void SelfRunCheck()
        {
            int prog = this.progressInt;
            for (int i = 0; i < _List.Count; i++)
            {
                if (!this[i].isSelfRun) continue;
                if (this[i].Progress != QuestProgress.NotRun) continue;
                if (prog != i - 1) continue;

                this[i].NextProgress();
                MonitorQuestMan.SaveInfo();
            }
        }

        /// <summary>
        /// Returns the ID of the step just before the first uncompleted one. If step 0 is
        /// uncompleted it returns the base ID plus "99", and if all are completed it returns the
        /// last step's ID. The list must not be empty.
        /// </summary>
        public string progressStr
        {
            get
            {
                for (int i = 0; i < _List.Count; i++ )
                {
                    if (_List[i].Progress != QuestProgress.Completed)
                    {
                        if (i != 0)
                            return _List[i - 1].ID;
                        else
                            return _List[0].ID.Substring(0, _List[0].ID.Length - 2) + "99";
                    }
                }

                return _List[_List.Count - 1].ID;
            }
        }

        /// <summary>
        /// Example: a progressStr ending "03" gives 3, while the "99" marker maps to -1, meaning no
        /// step is completed yet.
        /// </summary>
        public int progressInt
        {
            get
            {
                string str = progressStr.SubStringLast(2);
                if (str == "99") str = "-1";
                return Utility.ParseInt(str);
            }
        }

        public QuestData this[int index]
        {
            get{
                return _List[index];
            }
        }
    }
    [System.Serializable]
    public class QuestData
    {
        public string ID;
        /// <summary>
        /// Number of days a step stays in Wait. A value of -1 makes NextProgress complete the step
        /// straight from NotRun, skipping Wait.
        /// </summary>
        public int ElapsedDay;
        public int DayCount
        {
            get { return _DayCount; }
            private set { _DayCount = value; }
        }
        public string TopicID;
        public QuestType Type;
        public bool isSelfRun;

        [SerializeField]
        public int _DayCount;

        [SerializeField]
        private QuestProgress _Progress;
        public QuestProgress Progress
        {
            get { return _Progress; }
            private set { _Progress = value; }
        }

        public QuestData()
        {
            ID = string.Empty;
            ElapsedDay = 0;
            _DayCount = 0;
            _Progress = QuestProgress.NotRun;
            isSelfRun = false;
        }

        /// <summary>
        /// Completed is terminal. From Wait, or from NotRun with ElapsedDay -1, the step completes
        /// and notifies TopicMan; from NotRun otherwise it enters Wait. Every real transition
        /// refreshes room icons and saves.
        /// </summary>
        public void NextProgress()
        {
            if (Progress == QuestProgress.Completed) return;

            if (Progress == QuestProgress.Wait)
            {
                Progress = QuestProgress.Completed;
                Singleton<TopicMan>.Ins.NoticeCompleteMonitor(this.ID);
            }
            else if (ElapsedDay == -1)
            {
                Progress = QuestProgress.Completed;
                Singleton<TopicMan>.Ins.NoticeCompleteMonitor(this.ID);
            }
            else
            {
                Progress = QuestProgress.Wait;
            }

            RoomObject.RequestIconRefresh();
            MonitorQuestMan.SaveInfo();
        }

        /// <summary>
        /// The counter is clamped to 0..ElapsedDay so it stops at the target. With ElapsedDay 3,
        /// successive calls give 1, 2, 3 and return true only on the third; with ElapsedDay 0 the
        /// first call returns true.
        /// </summary>
        public bool AddDayCount()
        {
            DayCount++;
            DayCount = Mathf.Clamp(DayCount, 0, ElapsedDay);

            return (DayCount == ElapsedDay);
        }

        /// <summary>
        /// Sets state directly without NextProgress, so restoring a save sends no notices,
        /// refreshes no icons and does not save again.
        /// </summary>
        public void SetSaveData(QuestProgress prog, int day)
        {
            Progress = prog;
            DayCount = day;
        }
    }

    [System.Serializable]
    public class QuestSaveDataList
    {
        public List<QuestSaveData> QuestList = new List<QuestSaveData>();
    }

    [System.Serializable]
    public class QuestSaveData
    {
        public int DayCount;
        public QuestProgress Progress;
    }

    public enum QuestType
    {
        Gift,       //差し入れ
        Mail,       //彼送信
        GetTopic,   //話題取得
        CompTopic,  //話題完了
        Present,    //プレゼント
        CompQuest,  //クエスト完了
        TimePass,   //日数経過
        Etc,        //その他
        /// <summary>
        /// Returned by PerseQuestType for any unrecognised type text.
        /// </summary>
        _invaild,
    }

    public enum QuestProgress
    {
        NotRun,
        Wait,
        Completed,
    }

    public List<QuestDataList> QuestDataBase;

    private static Dictionary<string, int> mapCharaIndexById = null;

    public MonitorQuestMan()
    {
    }

    /// <summary>
    /// The ID's last two characters must parse to a valid step position. An unknown base ID yields
    /// NotRun, and an out-of-range position throws from the list indexer.
    /// </summary>
    public QuestProgress GetProgress( string ID )
    {
        string baseID = ID.Substring( 0, ID.Length - 2 );
        int index = Utility.ParseInt( ID.SubStringLast(2) );

        foreach (var quest in this.QuestDataBase)
        {
            if (baseID == quest.QuestBaseID)
            {
                return quest[index].Progress;
            }
        }

        return QuestProgress.NotRun;
    }

    /// <summary>
    /// Unlike GetProgress, this keeps looping after a match, so every chain sharing the base ID
    /// advances its step.
    /// </summary>
    public void ChangeProgress( string ID )
    {
        string baseID = ID.Substring( 0, ID.Length - 2 );
        int index = Utility.ParseInt( ID.SubStringLast(2) );

        foreach (var quest in this.QuestDataBase)
        {
            if (baseID == quest.QuestBaseID)
            {
                quest[index].NextProgress();
            }
        }
    }

    /// <summary>
    /// Empty string means no chain has this base ID.
    /// </summary>
    public string GetQuestsProgressS( string QuestID )
    {
        string baseID = QuestID.Substring( 0, QuestID.Length - 2 );
        foreach (var quest in this.QuestDataBase)
        {
            if (baseID == quest.QuestBaseID)
            {
                return quest.progressStr;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns 0 when no chain matches, which reads the same as "step 0 completed".
    /// </summary>
    public int GetQuestsProgressI(string QuestID)
    {
        string baseID = QuestID.Substring(0, QuestID.Length - 2);
        foreach (var quest in this.QuestDataBase)
        {
            if (baseID == quest.QuestBaseID)
            {
                return quest.progressInt;
            }
        }

        return 0;
    }

    public void AdvanceTime()
    {
        foreach( var _list in QuestDataBase )
        {
            _list.SelfRunCheck();
            _list.AdvanceTime();
        }
    }

    public bool IsComplete(string id)
    {
        return GetProgress(id) == MonitorQuestMan.QuestProgress.Completed;
    }

    /// <summary>
    /// Looks at the step after the given one; false when the given step is the chain's last or its
    /// base ID is unknown.
    /// </summary>
    public bool IsNextProgressMail(string ID)
    {
        string baseID = ID.Substring(0, ID.Length - 2);
        int index = Utility.ParseInt(ID.SubStringLast(2));
        index++;

        foreach (var quest in this.QuestDataBase)
        {
            if (baseID == quest.QuestBaseID)
            {
                if (index >= quest._List.Count) return false;
                if (quest._List[index].Type == QuestType.Mail) return true;
                else return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Never returns null: an unknown base ID yields a new empty chain whose QuestName is null.
    /// </summary>
    public QuestDataList GetQuestDataList(string ID)
    {
        string baseID = ID.Substring(0, ID.Length - 2);

        foreach (var quest in this.QuestDataBase)
        {
            if (baseID == quest.QuestBaseID)
            {
                return quest;
            }
        }

        return new QuestDataList();
    }

    /// <summary>
    /// The index is the chain's position in QuestDataBase, not a step suffix.
    /// </summary>
    public string GetQuestName(int index)
    {
        var quest = QuestDataBase[index];
        return quest.QuestName;
    }

    public string GetQuestName(string questID)
    {
        var quest = GetQuestDataList(questID);
        return quest.QuestName;
    }

    /// <summary>
    /// Duplicate instances destroy themselves; the survivor starts with an empty database until
    /// OnTriggerInitialize loads it.
    /// </summary>
    public void Awake()
    {
        if( this != Singleton<MonitorQuestMan>.Ins )
        {
            GameObject.Destroy(gameObject);
            return;
        }

        QuestDataBase = new List<QuestDataList>();
    }

    override protected void Start()
    {
        base.Start();
    }

    public override void OnTriggerInitialize()
    {
        // Order matters: LoadForSaveData walks the chains that LoadExcelQuestData just built.
        LoadExcelQuestData();
        LoadForSaveData();
    }
    
    /// <summary>
    /// Both placeholders take CharacterNoNow + 1. Each row gives the chain name in column 0, step
    /// ID in column 1, type in column 2, ElapsedDay in column 5 and TopicID in column 12.
    /// Consecutive rows with the same base ID form one chain.
    /// </summary>
    void LoadExcelQuestData()
    {
        string filePath = "Data/04Monitoring/MonitoringQuestData{0}_kansi_quest_{0}".Formats(Singleton<MainSystem>.Ins.CharacterNoNow + 1);
        QuestDataBase = new List<QuestDataList>();

        using( var TextAsset = new StreamReader( TextAssetUtility.OpenStream(filePath) ) )
        {
            QuestDataList qList = null;
            string baseID = string.Empty;
            while(!TextAsset.EndOfStream)
            {
                int i = 0;

                string line = TextAsset.ReadLine();
                string[] strValue = line.Split(',');

                // Column 1 holds the step ID; its last two characters are removed to get the chain
                // key.
                i++;
                string questBaseID = strValue[i].Substring(0, strValue[i].Length - 2);

                if( baseID != questBaseID )
                {
                    // A new base ID closes the previous chain. A base ID that reappears later
                    // after another one starts a separate second chain.
                    if( qList != null ) QuestDataBase.Add( qList );
                    qList = new QuestDataList();
                    qList.QuestBaseID = questBaseID;
                    baseID = questBaseID;
                    // The chain name comes from the first row of the chain only.
                    qList.QuestName = strValue[0];
                }

                QuestData qData = new QuestData();
                qData.ID = strValue[ i ];
                i++;
                qData.Type = PerseQuestType(strValue[i]);
                // Day-count steps start on their own through SelfRunCheck instead of waiting for
                // ChangeProgress.
                if (qData.Type == QuestType.TimePass) qData.isSelfRun = true;

                i += 3;
                qData.ElapsedDay = Utility.ParseInt(strValue[i]);

                i += 7;
                qData.TopicID = strValue[i];

                qList._List.Add( qData );
            }
            // The last chain has no following base-ID change to flush it, so it is added after the
            // loop.
            QuestDataBase.Add( qList );
       
        }
    }

    /// <summary>
    /// Maps the data file's type text to QuestType using an exact string match.
    /// </summary>
    QuestType PerseQuestType( string str )
    {
        QuestType ret = QuestType._invaild;

        switch( str )
        {
            case "差し入れ":
                ret = QuestType.Gift;
                break;

            case "彼送信":
                ret = QuestType.Mail; 
                break;

            case "話題取得": 
                ret = QuestType.GetTopic; 
                break;

            case "話題完了": 
                ret = QuestType.CompTopic; 
                break;

            case "プレゼント":
                ret = QuestType.Present; 
                break;

            case "クエスト完了": 
                ret = QuestType.CompQuest; 
                break;

            case "日数経過":
                ret = QuestType.TimePass; 
                break;

            case "その他": 
                ret = QuestType.Etc; 
                break;

            default: break;
        }

        return ret;
    }

    /// <summary>
    /// Save entries are matched by chain and step position, not by ID, so reordering rows in the
    /// data file shifts which saved state each step receives.
    /// </summary>
    void LoadForSaveData()
    {
        var saveData = SaveDataManager.I.GetSaveData<MonitorQuestData>();
        for( int i = 0; i < QuestDataBase.Count; i++ )
        {
            for( int j = 0; j < QuestDataBase[i]._List.Count; j++ )
            {
                var list = QuestDataBase[i]._List[j];
                var save = saveData.GetQuestData( i, j );

                list.SetSaveData(save.Progress, save.DayCount);
            }
        }
    }

    /// <summary>
    /// Rewrites progress and day count for every step of every chain into the save record, then
    /// stores that record.
    /// </summary>
    public static void SaveInfo()
    {
        //データ配置確認ビルド時とかに通らない
        if (SaveDataManager.I == null) return;
        if (MonitorQuestMan.Ins == null) return;

        MonitorQuestData saveData = SaveDataManager.I.GetSaveData<MonitorQuestData>();
        var questList = MonitorQuestMan.Ins.QuestDataBase;

        for (int i = 0; i < questList.Count; i++)
        {
            for (int j = 0; j < questList[i]._List.Count; j++)
            {
                var list = questList[i]._List[j];

                QuestProgress progress = list.Progress;
                int day = list.DayCount;

                saveData.SetQuestData(i, j, progress, day);
            }
        }

        SaveDataManager.I.SetSaveData<MonitorQuestData>(saveData);
    }

}
