/*
 * Loads each character's adventure event tables from CSV text assets and picks which event runs
 * when the player enters an area. OnTriggerInitialize builds the tables and then restores visit
 * counts, running events, shop and cafeteria requests and the general-event queues from save data,
 * in an order where later steps read what earlier ones built. SelectEvent tries, in turn, a
 * running scenario event, a running sub event, the shop or cafeteria fallback, and finally
 * SelectEventID. SelectEventID chooses between an area's unique rows, its shuffled general queue
 * and a suka row. The choice lands in RoadAdvTableID and LoadAdvEventID for callers to read, and
 * most state changes are written back to save data at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

public class AdventureMan : InitSingleton<AdventureMan>
{
    /// <summary>
    /// {0} is CharacterNoNow + 1, {1} is the same number padded to two digits and {2} is a
    /// SheetNameArea name. For character 0 and kouen_UT this gives
    /// Data/02Adventure/AdventureTable1_01_kouen_UT.
    /// </summary>
    const string AdventureSheetPathFormat = "Data/02Adventure/AdventureTable{0}_{1}_{2}";
    /// <summary>
    /// Uses the same numbering as the main sheets, but each character has a single sub-event sheet,
    /// so for character 0 the path ends in AdventureTableSub1_01_Sub.
    /// </summary>
    const string SubEventSheetPathFormat = "Data/02Adventure/AdventureTableSub{0}_{1}_Sub";

    [Serializable]
    public class GeneralEventTask
    {
        public List<int> TaskIndex;
        public GeneralEventTask()
        {
            TaskIndex = new List<int>();
        }
        /// <summary>
        /// Copies the index list, so the copy and the source can be consumed independently.
        /// </summary>
        public GeneralEventTask(GeneralEventTask other)
        {
            TaskIndex = new List<int>(other.TaskIndex);
        }
    }
    [Serializable]
    public class GeneralEventTaskDataSet
    {
        /// <summary>
        /// Episode number the queues were last rebuilt for. -1 means they were never built, so the
        /// first AllReplenishingGeneralEventTask call rebuilds all of them.
        /// </summary>
        public int CreatedEpSeparate;

        public GeneralEventTask Park;       // 0
        public GeneralEventTask Cafe;       // 1
        public GeneralEventTask Farm;       // 2
        public GeneralEventTask Library;    // 3
        public GeneralEventTask Beach;      // 4
        public GeneralEventTask Cave;       // 5
        public GeneralEventTask WoodedArea; // 6
        public GeneralEventTask Landfills;  // 7

        /// <summary>
        /// A fresh set has eight empty queues, so every area is refilled the first time it is drawn
        /// from.
        /// </summary>
        public GeneralEventTaskDataSet()
        {
            CreatedEpSeparate = -1;
            Park = new GeneralEventTask();
            Cafe = new GeneralEventTask();
            Farm = new GeneralEventTask();
            Library = new GeneralEventTask();
            Beach = new GeneralEventTask();
            Cave = new GeneralEventTask();
            WoodedArea = new GeneralEventTask();
            Landfills = new GeneralEventTask();
        }
        /// <summary>
        /// Deep copy: every queue gets its own list through the GeneralEventTask copy constructor.
        /// </summary>
        public GeneralEventTaskDataSet(GeneralEventTaskDataSet other)
        {
            CreatedEpSeparate = other.CreatedEpSeparate;
            Park = new GeneralEventTask(other.Park);
            Cafe = new GeneralEventTask(other.Cafe);
            Farm = new GeneralEventTask(other.Farm);
            Library = new GeneralEventTask(other.Library);
            Beach = new GeneralEventTask(other.Beach);
            Cave = new GeneralEventTask(other.Cave);
            WoodedArea = new GeneralEventTask(other.WoodedArea);
            Landfills = new GeneralEventTask(other.Landfills);
        }
    }

    /// <summary>
    /// One CSV row of a main adventure sheet. CanGetEpisode is a List, so copies of the struct
    /// share the same list instance.
    /// </summary>
    public struct AdventureTableData
    {
        public string Name;
        public string ID;
        public Type Type;
        public string EventID;
        public string GetTopicID;
        public string GetItemID;
        /// <summary>
        /// One entry per episode column, read as true only for the text "1".
        /// </summary>
        public List<bool> CanGetEpisode;
        public string GetTermNote;
        public string GetTermDoneSubEvent;
        public string GetTermDoneMonitorEvent;
        public MainSystem.TimeZone GetTermTimeZone;
        public string GetTermPlayerFlag;
        public string GetTermItemID;
        public string GetTermTopicID;
        public bool IsEndGetTermTopic;
        /// <summary>
        /// SelectUniqueEvent tries lower values first. The shokudo_T sheet instead uses 1 to 5 as
        /// menu groups in SelectCafeItem.
        /// </summary>
        public int GetPriority;
    }

    /// <summary>
    /// Row categories parsed from the CSV label column. Num marks a label that matched none of the
    /// known ones.
    /// </summary>
    public enum Type
    {
        Topic,
        Picture,
        Item,
        Jung,
        Generic,
        First,
        Monitor,
        Other,
        Pants,
        Num
    }

    /// <summary>
    /// One row of the sub-event sheet. Its position in TableSubDataList is also the slot its
    /// progress flag is saved under.
    /// </summary>
    public struct AdventureTableSubData
    {
        public string Name;
        public string ID;
        public Area Location;
        public Type Type;
        public string EventID;
        public string GetTopicID;
        public string[] GetItemID;
        public List<bool> CanGetEpisode;
        /// <summary>
        /// -1 means no visit requirement. Any other value must equal the area's visit count
        /// exactly.
        /// </summary>
        public int GetTermVisitNum;
        public string GetTermScenarioID;
        public string GetTermDoneMonitorEvent;
        public string[] GetTermItemID;
    }

    /// <summary>
    /// Order matters here. Values index AreaVisitNum, SelectEventID rejects every value from
    /// LoadMaster on, and SelectSukaTable shifts values above Beach by one.
    /// </summary>
    public enum Area
    {
        Park,
        Cafe,
        Farm,
        Library,
        Beach,
        WoodedArea,
        Landfills,
        LoadMaster,
        GeneralShop,
        Cafeteria,
        WindCape,
        Num
    }

    /// <summary>
    /// Visit counts below zero. Lock means the area is not open. AddAreaVisitNum passes through
    /// UnVisited once on the way from Lock to 0.
    /// </summary>
    public enum AreaVisitState
    {
        Lock = -2,
        UnVisited = -1
    }


    /// <summary>
    /// The outer index is a SheetNameArea value, because SetAdvTableData adds one list per sheet in
    /// enum order.
    /// </summary>
    public List<List<AdventureTableData>> TableDataList;
    /// <summary>
    /// Per sheet, maps a row ID to its index in the matching TableDataList list.
    /// </summary>
    public Dictionary<string, int>[] TableDataListIdx;
    public List<AdventureTableSubData> TableSubDataList;

    /// <summary>
    /// Progress of each sub event, keyed by its ID. SubEventFlagsIdx gives the row in
    /// TableSubDataList for the same ID.
    /// </summary>
    public Dictionary<string, ScenarioMan.FlagProgress> SubEventFlags { get; private set; }
    public Dictionary<string, int> SubEventFlagsIdx { get; private set; }
    /// <summary>
    /// Indexed by Area. Holds AreaVisitState values until the area's first visit, and the visit
    /// count from then on.
    /// </summary>
    public int[] AreaVisitNum { get; private set; }
    public List<Area> NewAreaList { get; private set; }

    /// <summary>
    /// Maps a scenario event ID to the area where it waits to start.
    /// </summary>
    public JsonDictionary<string, Area> RunningScenarioEvents { get; private set; }
    /// <summary>
    /// Maps a sub-event ID to its area. Each CheckSubEvent call rebuilds it from scratch.
    /// </summary>
    public JsonDictionary<string, Area> RunningSubEvents { get; private set; }
    public Area LoadAdvEventArea { get; private set; }
    /// <summary>
    /// ID of the table row chosen by the last selection. It is empty when a scenario event was
    /// chosen or nothing was.
    /// </summary>
    public string RoadAdvTableID { get; private set; }
    public string LoadAdvEventID { get; private set; }

    //雑貨店の依頼
    public List<string> SelectShopList { get; private set; }
    //食堂の依頼
    public JsonDictionary<string, bool> SelectCafeList { get; private set; }


    /// <summary>
    /// Reset to 0 whenever a unique or general event is chosen. Only the random branch in
    /// SelectEventID reads it.
    /// </summary>
    int AdventureSukaNum = 0; //連続でスカテーブルを選んだ回数

    /// <summary>
    /// LoadGeneralEventData replaces this with the saved set. GetGeneralEventTask hands out this
    /// set's own queue objects, so drawing from them changes the set.
    /// </summary>
    GeneralEventTaskDataSet _GeneralEventTaskDataSet = new GeneralEventTaskDataSet();

    // 以下はCSVから読み込むもの
    public enum SheetNameArea
    {
        /// <summary>
        /// Sheet names used in the CSV paths, in load order: a _UT and _HT pair per general area,
        /// then the shop, cafeteria and suka sheets. ConvAreaSheetName relies on each _HT having a
        /// _UT with the same prefix.
        /// </summary>
        kouen_UT,
        kouen_HT,
        kissa_UT,
        kissa_HT,
        nouen_UT,
        nouen_HT,
        tosho_UT,
        tosho_HT,
        hamabe_UT,
        hamabe_HT,
        doukutu_UT,
        doukutu_HT,
        zouki_UT,
        zouki_HT,
        haiki_UT,
        haiki_HT,
        zakka_T,
        shokudo_T,
        suka_T,
        Num,
    }

    /// <summary>
    /// The eight _UT sheet names in area order, without the _HT entries.
    /// </summary>
    public enum CompListIndex
    {
        kouen_UT,
        kissa_UT,
        nouen_UT,
        tosho_UT,
        hamabe_UT,
        doukutu_UT,
        zouki_UT,
        haiki_UT,
        Num
    }

    /// <summary>
    /// Number of required-item columns in the sub-event sheet, and the length of GetTermItemID.
    /// </summary>
    private const int getTermItemIndex = 3;

    /// <summary>
    /// A second instance destroys its GameObject before Init, so only the singleton instance builds
    /// its containers.
    /// </summary>
    public void Awake()
    {
        if (this != Singleton<AdventureMan>.Ins)
        {
            Destroy(gameObject);
            return;
        }
        Init();
    }

    /// <summary>
    /// Resets to the pre-save state: every area Lock, empty lists and a suka count of 0.
    /// RunningSubEvents is not created here; LoadAdvForSaveData and CheckSubEvent set it.
    /// </summary>
    void Init()
    {
        TableDataList = new List<List<AdventureTableData>>();
        TableDataListIdx = new Dictionary<string, int>[(int)SheetNameArea.Num];
        TableSubDataList = new List<AdventureTableSubData>();

        AreaVisitNum = new int[(int)Area.Num];
        for (int i = 0; i < AreaVisitNum.Length; i++)
        {
            AreaVisitNum[i] = (int)AreaVisitState.Lock;
        }
        NewAreaList = new List<Area>();
        AdventureSukaNum = 0;
        RunningScenarioEvents = new JsonDictionary<string, Area>();
        SelectShopList = new List<string>();
        SelectCafeList = new JsonDictionary<string, bool>();
    }

    /// <summary>
    /// ゲーム開始時に初期化されるもの
    /// </summary>
    public override void OnTriggerInitialize()
    {
        // The order is required. The sub-event load reads flags from save. LoadAdvForSaveData may
        // rebuild the shop and cafeteria lists from TableDataList and SubEventFlags.
        // CheckCafeSoldOut reads the cafeteria list that the previous step restored.
        Init();
        SetAdvTableData();
        SetAdvTableSubData();
        LoadAdvForSaveData();
        LoadGeneralEventData();
        CheckCafeSoldOut();
    }

    /// <summary>
    /// セーブデータから訪問数や発生中イベントを読み込む
    /// </summary>
    void LoadAdvForSaveData()
    {
        // Visit counts are copied element by element, while the running-event dictionaries and
        // NewAreaList are assigned from the save objects.
        Save.Scenario svs = SaveDataManager.I.GetSaveData<Save.Scenario>();
        for (int i = 0; i < AreaVisitNum.Length; i++)
        {
            AreaVisitNum[i] = svs.AreaVisitNumArray[i];
        }
        Save.AdventureData asd = SaveDataManager.I.GetSaveData<Save.AdventureData>();
        RunningScenarioEvents = asd.RunningScenarioEvents;
        RunningSubEvents = asd.RunningSubEvents;
        NewAreaList = svs.NewAreaList;
        // An empty saved list means no selection has been made yet. A fresh one is drawn, and the
        // select methods write it to save.
        if (asd.SelectCafeList.Count <= 0)
        {
            SelectCafeItem();
        }
        else
        {
            SelectCafeList = asd.SelectCafeList;
        }
        if (asd.SelectShopList.Count <= 0)
        {
            SelectShopItem();
        }
        else
        {
            SelectShopList = asd.SelectShopList;
        }
    }

    /// <summary>
    /// CSVからテーブルデータを設定する
    /// </summary>
    void SetAdvTableData()
    {
        // Clears TableDataList and refills it in SheetNameArea order, and gives TableDataListIdx a
        // new dictionary per sheet, so calling this again rebuilds both.
        TableDataList.Clear();

        string[] sheetNames = Enum.GetNames(typeof(SheetNameArea));
        // Loops over all 19 sheets, including the shop, cafeteria and suka sheets.
        for (int sheetNum = 0; sheetNum < (int)SheetNameArea.Num; sheetNum++)
        {
            int characterNo = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
            string path = string.Format(AdventureSheetPathFormat, characterNo.ToString(), characterNo.ToString("00"), sheetNames[sheetNum]);
            List<AdventureTableData> dataList = new List<AdventureTableData>();
            using (var StreamReader = new StreamReader(TextAssetUtility.OpenStream(path)))
            {
                string adTempText;
                while (StreamReader.EndOfStream == false)
                {
                    adTempText = StreamReader.ReadLine();
                    // Plain comma split with no quoting. A field containing a comma shifts every
                    // later column, and a row that is too short throws IndexOutOfRangeException.
                    string[] adTempStrArray = adTempText.Split(',');

                    // setNum walks the columns in a fixed order, so every sheet's column layout
                    // must match this read sequence exactly.
                    int setNum = 0;

                    AdventureTableData adTemp = new AdventureTableData();
                    adTemp.ID = adTempStrArray[setNum++];
                    adTemp.Name = adTempStrArray[setNum++];
                    // Unknown labels become Type.Num. First and Monitor are never produced here;
                    // only the sub sheet parser sets them.
                    switch (adTempStrArray[setNum++])
                    {
                        case "話題": adTemp.Type = Type.Topic; break;
                        case "写真": adTemp.Type = Type.Picture; break;
                        case "アイテム": adTemp.Type = Type.Item; break;
                        case "ユング": adTemp.Type = Type.Jung; break;
                        case "汎用": adTemp.Type = Type.Generic; break;
                        case "その他": adTemp.Type = Type.Other; break;
                        case "パンツ": adTemp.Type = Type.Pants; break;
                        default: adTemp.Type = Type.Num; break;
                    }
                    adTemp.EventID = adTempStrArray[setNum++];
                    adTemp.GetTopicID = adTempStrArray[setNum++];
                    adTemp.GetItemID = adTempStrArray[setNum++];
                    adTemp.CanGetEpisode = new List<bool>();
                    // Reads as many episode columns as getEPSeparateNum(0) returns, and the sub
                    // sheet reads the same count.
                    for (int epStart = Singleton<MainSystem>.Ins.getEPSeparateNum(0), epi = 0; epi < epStart; epi++)
                    {
                        bool bTemp = false;
                        if (adTempStrArray[setNum++] == "1") bTemp = true;
                        adTemp.CanGetEpisode.Add(bTemp);
                    }
                    adTemp.GetTermNote = adTempStrArray[setNum++];
                    adTemp.GetTermDoneSubEvent = adTempStrArray[setNum++];
                    adTemp.GetTermDoneMonitorEvent = adTempStrArray[setNum++];
                    // An unrecognised time-zone label becomes TimeZone.Num, which is later passed
                    // to MainSystem.CheckTimeZoneIn like any other value.
                    switch (adTempStrArray[setNum++])
                    {
                        case "午前": adTemp.GetTermTimeZone = MainSystem.TimeZone.Morning; break;
                        case "午後": adTemp.GetTermTimeZone = MainSystem.TimeZone.Afternoon; break;
                        default: adTemp.GetTermTimeZone = MainSystem.TimeZone.Num; break;
                    }
                    adTemp.GetTermPlayerFlag = adTempStrArray[setNum++];
                    adTemp.GetTermItemID = adTempStrArray[setNum++];
                    adTemp.GetTermTopicID = adTempStrArray[setNum++];
                    // Only this exact label sets IsEndGetTermTopic; any other text leaves it
                    // false.
                    if (adTempStrArray[setNum++] == "送信済み")
                    {
                        adTemp.IsEndGetTermTopic = true;
                    }
                    else
                    {
                        adTemp.IsEndGetTermTopic = false;
                    }
                    adTemp.GetPriority = Utility.ParseInt(adTempStrArray[setNum++]);
                    dataList.Add(adTemp);
                }
            }
            TableDataList.Add(dataList);
            TableDataListIdx[sheetNum] = new Dictionary<string, int>();
            for (int i = 0; i < dataList.Count; i++)
            {
                // Dictionary.Add throws ArgumentException if a sheet repeats an ID.
                TableDataListIdx[sheetNum].Add(dataList[i].ID, i);
            }
        }
    }

    /// <summary>
    /// CSVからサブテーブルデータを設定する
    /// </summary>
    void SetAdvTableSubData()
    {
        TableSubDataList.Clear();

        int characterNo = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
        // There is one sub sheet per character, so no sheet name is added to the path.
        string path = string.Format(SubEventSheetPathFormat, characterNo, characterNo.ToString("00"));
        using (var StreamReader = new StreamReader(TextAssetUtility.OpenStream(path)))
        {
            string adsTempText;
            while (StreamReader.EndOfStream == false)
            {
                adsTempText = StreamReader.ReadLine();
                string[] adsTempStrArray = adsTempText.Split(',');

                int setNum = 0;

                AdventureTableSubData adsTemp = new AdventureTableSubData();
                adsTemp.ID = adsTempStrArray[setNum++];
                adsTemp.Name = adsTempStrArray[setNum++];
                // ConvStrToArea converts the place label, and unknown labels become Area.Num.
                adsTemp.Location = ConvStrToArea(adsTempStrArray[setNum++]);
                // Only three labels are recognised for sub events; others become Type.Num.
                switch (adsTempStrArray[setNum++])
                {
                    case "初回訪問": adsTemp.Type = Type.First; break;
                    case "監視クエスト": adsTemp.Type = Type.Monitor; break;
                    case "その他": adsTemp.Type = Type.Other; break;
                    default: adsTemp.Type = Type.Num; break;
                }
                adsTemp.EventID = adsTempStrArray[setNum++];
                adsTemp.GetTopicID = adsTempStrArray[setNum++];
                // Keeps two item columns, each followed by a quantity column that is skipped, so
                // this step consumes four columns.
                adsTemp.GetItemID = new string[2];
                for (int arrayNum = 0; arrayNum < 2; arrayNum++)
                {
                    adsTemp.GetItemID[arrayNum] = adsTempStrArray[setNum++];
                    setNum++; // 数量を破棄
                }
                adsTemp.CanGetEpisode = new List<bool>();
                for (int epStart = Singleton<MainSystem>.Ins.getEPSeparateNum(0), epi = 0; epi < epStart; epi++)
                {
                    bool bTemp = false;
                    if (adsTempStrArray[setNum++] == "1") bTemp = true;
                    adsTemp.CanGetEpisode.Add(bTemp);
                }
                // -1 disables the visit-count condition in CheckSubEvent.
                adsTemp.GetTermVisitNum = Utility.ParseInt(adsTempStrArray[setNum++]);
                adsTemp.GetTermScenarioID = adsTempStrArray[setNum++];
                adsTemp.GetTermDoneMonitorEvent = adsTempStrArray[setNum++];
                adsTemp.GetTermItemID = new string[getTermItemIndex];
                for (int arrayNum = 0; arrayNum < getTermItemIndex; arrayNum++)
                {
                    adsTemp.GetTermItemID[arrayNum] = adsTempStrArray[setNum++];
                }

                TableSubDataList.Add(adsTemp);
            }
        }

        // Rebuilds flags from save by row position: row i reads slot i of the saved flags.
        // Reordering rows in the CSV therefore moves saved progress to other sub events.
        SubEventFlags = new Dictionary<string, ScenarioMan.FlagProgress>();
        SubEventFlagsIdx = new Dictionary<string, int>();

        Save.AdventureData asd = SaveDataManager.I.GetSaveData<Save.AdventureData>();
        for (int i = 0; i < TableSubDataList.Count; i++)
        {
            int state = asd.SubEventFlags.GetCount(i);
            SubEventFlags.Add(TableSubDataList[i].ID, (ScenarioMan.FlagProgress)state);
            // A duplicate sub-event ID throws on Add.
            SubEventFlagsIdx.Add(TableSubDataList[i].ID, i);
        }
    }

    /// <summary>
    /// Writes the running events and the shop and cafeteria requests into the adventure save block.
    /// Sub-event flags and general queues are saved by their own methods.
    /// </summary>
    void SaveInfo()
    {
        Save.AdventureData data = SaveDataManager.I.GetSaveData<Save.AdventureData>();
        data.RunningScenarioEvents = RunningScenarioEvents;
        data.RunningSubEvents = RunningSubEvents;
        data.SelectCafeList = SelectCafeList;
        data.SelectShopList = SelectShopList;
        SaveDataManager.I.SetSaveData<Save.AdventureData>(data);
    }

    /// <summary>
    /// Stores one flag by position. Loading reads flags back by row index in TableSubDataList, so
    /// the index KeyToIndex yields has to match that row order.
    /// </summary>
    void SaveSubEventsFlags(string key, ScenarioMan.FlagProgress state)
    {
        Save.AdventureData data = SaveDataManager.I.GetSaveData<Save.AdventureData>();

        var index = SubEventFlags.KeyToIndex(key);

        data.SubEventFlags.SetCount(index, (int)state);
        SaveDataManager.I.SetSaveData<Save.AdventureData>(data);
    }

    /// <summary>
    /// Stores the whole queue set, including any indices the last SelectGeneralEvent drew.
    /// </summary>
    void SaveGeneralEventData()
    {
        Save.AdventureData asd = SaveDataManager.I.GetSaveData<Save.AdventureData>();

        asd.GeneralEventTask = _GeneralEventTaskDataSet;

        SaveDataManager.I.SetSaveData<Save.AdventureData>(asd);
    }
    /// <summary>
    /// Replaces the in-memory set with the saved one. It must run before any general event is
    /// chosen, or the choice would use the empty set built at construction.
    /// </summary>
    void LoadGeneralEventData()
    {
        Save.AdventureData asd = SaveDataManager.I.GetSaveData<Save.AdventureData>();

        _GeneralEventTaskDataSet = asd.GeneralEventTask;
    }

    /// <summary>
    /// Maps a place label from the sub sheet to an Area. The two labels on the fall-through cases
    /// both map to Area.Beach, and unknown labels give Area.Num.
    /// </summary>
    public Area ConvStrToArea(string name)
    {
        Area temp = Area.Num;
        switch (name)
        {
            case "公園": temp = Area.Park; break;
            case "喫茶店": temp = Area.Cafe; break;
            case "農園": temp = Area.Farm; break;
            case "図書館": temp = Area.Library; break;
            case "浜辺":
            case "洞窟": temp = Area.Beach; break;
            case "雑木林": temp = Area.WoodedArea; break;
            case "廃棄場": temp = Area.Landfills; break;
            case "看守詰所": temp = Area.LoadMaster; break;
            case "雑貨店": temp = Area.GeneralShop; break;
            case "食堂": temp = Area.Cafeteria; break;
            case "風吹き岬": temp = Area.WindCape; break;
            default: break;
        }
        return temp;
    }

    public void SetLoadEventID(string id)
    {
        LoadAdvEventID = id;
    }
    public void SetLoadAdvEventArea(Area area)
    {
        LoadAdvEventArea = area;
    }
    /// <summary>
    /// AddOrUpdate moves an existing ID to the new area instead of adding a second entry. The
    /// change is saved at once.
    /// </summary>
    public void AddScenarioEvent(string id, Area area)
    {
        RunningScenarioEvents.AddOrUpdate(id, area);
        SaveInfo();
    }
    /// <summary>
    /// Drops every waiting scenario event and saves at once.
    /// </summary>
    public void ResetScenarioEvent()
    {
        RunningScenarioEvents.Clear();
        SaveInfo();
    }

    /// <summary>
    /// Rebuilds RunningSubEvents and returns true when at least one sub event is running
    /// afterwards. Every sub event whose flag is not Completed is tested again, already running
    /// ones included. A running event whose conditions no longer hold drops out of
    /// RunningSubEvents, although its flag stays Running.
    /// </summary>
    public bool CheckSubEvent()
    {
        RunningSubEvents = new JsonDictionary<string, Area>();
        // The loop writes SubEventFlags, so it enumerates a copy rather than the dictionary it
        // changes.
        Dictionary<string, ScenarioMan.FlagProgress> tempFlags = new Dictionary<string, ScenarioMan.FlagProgress>(SubEventFlags);
        foreach (var flag in tempFlags)
        {
            if (SubEventFlags[flag.Key] == ScenarioMan.FlagProgress.Completed) continue;

            AdventureTableSubData SubData = new AdventureTableSubData();
            SubData = TableSubDataList[SubEventFlagsIdx[flag.Key]];

            // CanGetEpisode is indexed directly by EPNowNo, so EPNowNo must be below the number of
            // episode columns read from the sheet.
            if (!SubData.CanGetEpisode[Singleton<MainSystem>.Ins.EPNowNo]) continue;
            // This is an exact match, not a minimum. With GetTermVisitNum 3 the event starts only
            // while the area's count is 3, and is skipped at 2 or 4.
            if (SubData.GetTermVisitNum != -1)
            {
                if (SubData.GetTermVisitNum != AreaVisitNum[(int)SubData.Location]) continue;
            }
            if (SubData.GetTermScenarioID != string.Empty)
            {
                if (Singleton<ScenarioMan>.Ins.GetFlagState(SubData.GetTermScenarioID) != ScenarioMan.FlagProgress.Completed) continue;
            }
            if (SubData.GetTermDoneMonitorEvent != string.Empty)
            {
                if (!Singleton<MonitorQuestMan>.Ins.IsComplete(SubData.GetTermDoneMonitorEvent)) continue;
            }
            // Every non-empty required item must be owned. The first missing one breaks out early
            // and leaves i below getTermItemIndex, which the next check uses to skip the row.
            int i;
            for (i = 0; i < getTermItemIndex; i++)
            {
                if (SubData.GetTermItemID[i] != string.Empty)
                {
                    if (Singleton<ItemMan>.Ins.IsHaveCountZero(SubData.GetTermItemID[i])) break;
                }
            }
            if (i < getTermItemIndex) continue;

            RunningSubEvents.AddOrUpdate(flag.Key, SubData.Location);
            SubEventFlags[flag.Key] = ScenarioMan.FlagProgress.Running;
            // Saves the flag and the running list for each event that starts, not once at the end.
            SaveSubEventsFlags(flag.Key, ScenarioMan.FlagProgress.Running);
            SaveInfo();
        }

        if (RunningSubEvents.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Resolves what happens on entering an area, in priority order: a running scenario event
    /// there, then a running sub event there, then the shop or cafeteria fallback when its list is
    /// empty, then normal selection. Both IDs are cleared first, so a path that picks nothing
    /// leaves them empty.
    /// </summary>
    public void SelectEvent(Area area)
    {
        LoadAdvEventArea = area;
        RoadAdvTableID = string.Empty;
        LoadAdvEventID = string.Empty;

        //シナリオ発生中
        if (RunningScenarioEvents.Count > 0)
        {
            // A scenario match hands off to ScenarioMan and returns with both IDs still empty.
            foreach (var runEvent in RunningScenarioEvents)
            {
                if (runEvent.Value == area)
                {
                    Singleton<ScenarioMan>.Ins.SetLoadScenarioEventID(runEvent.Key);
                    Singleton<ScenarioMan>.Ins.CheckEventStartProc(runEvent.Key, ScenarioMan.Type.Advent);
                    return;
                }
            }
        }
        //サブイベント発生
        if (RunningSubEvents.Count > 0)
        {
            foreach (var runEvent in RunningSubEvents)
            {
                if (runEvent.Value == area)
                {
                    // SubEventFlagsIdx finds the sub row, whose ID and EventID become the
                    // selection.
                    AdventureTableSubData tSubD = TableSubDataList[SubEventFlagsIdx[runEvent.Key]];
                    RoadAdvTableID = tSubD.ID;
                    LoadAdvEventID = tSubD.EventID;
                    return;
                }
            }
        }
        // Shop and cafeteria use a fixed suka row when they have no requests. When they do have
        // requests, SelectEventID returns without choosing because these areas come after
        // LoadMaster, so the IDs stay empty.
        switch (area)
        {
            case Area.GeneralShop:
                if (SelectShopList.Count <= 0)
                {
                    SetGeneralShopMiss();
                    return;
                }
                break;
            case Area.Cafeteria:
                if (SelectCafeList.Count <= 0)
                {
                    SetCafeteriaMiss();
                    return;
                }
                break;
            default:
                break;
        }

        SelectEventID(area);
    }

    /// <summary>
    /// Fixed suka-sheet row and event for a shop with no requests. CharacterNoNow 0 gets the first
    /// pair and every other character gets the second.
    /// </summary>
    private void SetGeneralShopMiss()
    {
        if (Singleton<MainSystem>.Ins.CharacterNoNow == 0)
        {
            RoadAdvTableID = "suka1_T_09";
            LoadAdvEventID = "su1_9945";
        }
        else
        {
            RoadAdvTableID = "suka2_T_09";
            LoadAdvEventID = "su2_9945";
        }
    }

    /// <summary>
    /// Same scheme as SetGeneralShopMiss, used for a cafeteria with no menu.
    /// </summary>
    private void SetCafeteriaMiss()
    {
        if (Singleton<MainSystem>.Ins.CharacterNoNow == 0)
        {
            RoadAdvTableID = "suka1_T_10";
            LoadAdvEventID = "su1_a950";
        }
        else
        {
            RoadAdvTableID = "suka2_T_10";
            LoadAdvEventID = "su2_a950";
        }
    }

    /// <summary>
    /// Handles the end of a scenario event. When ScenarioMan's table marks it as Advent, the event
    /// leaves RunningScenarioEvents and the time zone advances before ScenarioMan runs its own end
    /// handling.
    /// </summary>
    public void CheckEventEndProc()
    {
        var scenarioTableData = Singleton<ScenarioMan>.Ins.GetTableData
            (Singleton<ScenarioMan>.Ins.GetIDFromAdvID(Singleton<ScenarioMan>.Ins.LoadScenarioEventID),
                ScenarioMan.SheetName.Num);
        if (scenarioTableData.Type == ScenarioMan.Type.Advent)
        {
            RunningScenarioEvents.Remove(Singleton<ScenarioMan>.Ins.LoadScenarioEventID);
            //ここで時間帯進める処理を挟む
            Singleton<MainSystem>.Ins.ProgressTimeZone(true);
        }
        Singleton<ScenarioMan>.Ins.CheckEventEndProc(true);
    }
    /// <summary>
    /// Ends the sub event named by RoadAdvTableID. It is marked Completed in memory and in save and
    /// removed from the running list, so CheckSubEvent skips it from then on.
    /// </summary>
    public void CheckNormalEndProc()
    {
        var subTableData = GetSubTableData();
        SubEventFlags[subTableData.ID] = ScenarioMan.FlagProgress.Completed;
        RunningSubEvents.Remove(subTableData.ID);
        SaveSubEventsFlags(subTableData.ID, ScenarioMan.FlagProgress.Completed);
        SaveInfo();
    }
    /// <summary>
    /// RoadAdvTableID must hold a sub-event ID; any other ID makes the dictionary lookup throw
    /// KeyNotFoundException.
    /// </summary>
    public AdventureTableSubData GetSubTableData()
    {
        return TableSubDataList[SubEventFlagsIdx[RoadAdvTableID]];
    }

    //雑貨店依頼セット
    public void SelectShopItem()
    {
        // Rebuilds the shop request list from every zakka_T row that passes all checks, then saves
        // it. Rows of type Pants are offered even when their item is already owned.
        SelectShopList.Clear();
        // The list stores each row's GetItemID, not its row ID.
        foreach (var d in TableDataList[(int)SheetNameArea.zakka_T])
        {
            //すでに持っていたら選択しない　パンツ以外
            if (Singleton<ItemMan>.Ins.IsHad(d.GetItemID) && d.Type != Type.Pants)
            {
                continue;
            }
            if (!Singleton<MainSystem>.Ins.CheckEPSeparateIn(d.CanGetEpisode))
            {
                continue;
            }
            if (d.GetTermDoneSubEvent != string.Empty)
            {
                // The SubEventFlags indexer throws if GetTermDoneSubEvent names an ID that is
                // missing from the sub sheet.
                if (SubEventFlags[d.GetTermDoneSubEvent] != ScenarioMan.FlagProgress.Completed)
                {
                    continue;
                }
            }
            if (d.GetTermDoneMonitorEvent != string.Empty)
            {
                if (!Singleton<MonitorQuestMan>.Ins.IsComplete(d.GetTermDoneMonitorEvent))
                {
                    continue;
                }
            }
            if (d.GetTermPlayerFlag != string.Empty)
            {
                if (!Singleton<PlayerMan>.Ins.PlayerFlags[d.GetTermPlayerFlag])
                {
                    continue;
                }
            }
            if (d.GetTermItemID != string.Empty)
            {
                if (Singleton<ItemMan>.Ins.IsHaveCountZero(d.GetTermItemID))
                {
                    continue;
                }
            }
            //条件を満たしたので候補追加
            SelectShopList.Add(d.GetItemID);
        }
        SaveInfo();
    }

    //食事セット
    public bool SelectCafeItem()
    {
        // Fills SelectCafeList with one random item per priority group 1 to 5, drawn from
        // cafeteria rows whose item is owned fewer than 5 times. Returns false without saving when
        // every group is empty.
        SelectCafeList.Clear();
        // ConvAreaSheetName maps Cafeteria to shokudo_T.
        int i = (int)ConvAreaSheetName(Area.Cafeteria);
        var menuList = new List<AdventureTableData>[5];
        var index = 0;
        for (int ii = 0; ii < 5; ii++)
        {
            menuList[ii] = new List<AdventureTableData>();
            // Groups rows by scanning forward: group ii takes consecutive rows with priority ii+1
            // and stops at the first row that differs, so the sheet must be sorted by priority.
            // Priorities 1,1,2,3,3,5 give groups of 2,1,2,0,1 rows. A priority-1 row placed after
            // a 2 would never be reached.
            while (index < TableDataList[i].Count && TableDataList[i][index].GetPriority == (ii + 1))
            {
                // 所持数が5未満のものだけ候補に追加する
				if (Singleton<ItemMan>.Ins.GetHaveCount( TableDataList[i][index].GetItemID )<5)
                menuList[ii].Add(TableDataList[i][index]);
                // The index advances even for rejected rows, so a row owned 5 or more times is
                // skipped without ending its group.
                index++;
            }
        }
        
        for (int j = 0; j < menuList.Length; j++)
        {
            // 候補が無い優先度はスルー
            if (menuList[j].Count == 0) continue;

            // ランダムで選んだidをリストに追加
            int ranNo = UnityEngine.Random.Range(0, menuList[j].Count);
            SelectCafeList.Add(menuList[j][ranNo].GetItemID, true);
        }
        
        if (SelectCafeList.Count == 0) return false;

        SaveInfo();
        return true;
    }

    /// <summary>
    /// Re-marks each chosen cafeteria item. It is true when its first matching row needs no item or
    /// the player holds that item, and false otherwise, including when no row matches. The loop
    /// writes SelectCafeList, so it iterates a copy of the data.
    /// </summary>
    public void CheckCafeSoldOut()
    {
        int j = (int)ConvAreaSheetName(Area.Cafeteria);
        Dictionary<string, bool> saveList = new Dictionary<string, bool>(SelectCafeList.Data);
        foreach (var sl in saveList)
        {
            SelectCafeList[sl.Key] = false;
            foreach (var mi in TableDataList[j])
            {
                if (sl.Key == mi.GetItemID)
                {
                    if (mi.GetTermItemID == string.Empty)
                    {
                        SelectCafeList[sl.Key] = true;
                    }
                    else if (!Singleton<ItemMan>.Ins.IsHaveCountZero(mi.GetTermItemID))
                    {
                        SelectCafeList[sl.Key] = true;
                    }
                    break;
                }
            }
        }
        SaveInfo();
    }

    //訪問数のカウント
    public void AddAreaVisitNum(Area area)
    {
        // Area.Num is not a real area and has no slot in AreaVisitNum.
        if (area == Area.Num) return;

        // From Lock (-2) the first increment reaches UnVisited (-1), which marks the area new and
        // is stepped straight past, so both the live and saved counts end at 0. Each later call
        // adds 1, for example from 0 to 1.
        AreaVisitNum[(int)area]++;
        Save.Scenario svs = SaveDataManager.I.GetSaveData<Save.Scenario>();
        if (AreaVisitNum[(int)area] == (int)AreaVisitState.UnVisited)
        {
            NewAreaList.AddUnique(area);
            svs.NewAreaList.AddUnique(area);
            AreaVisitNum[(int)area]++;
            svs.AreaVisitNumArray[(int)area]++;
        }
        // On both paths the saved array gets as many increments as the live one.
        svs.AreaVisitNumArray[(int)area]++;
        SaveDataManager.I.SetSaveData<Save.Scenario>(svs);
    }
    //訪問数のリセット
    public void ResetAreaVisitNum(Area area)
    {
        if (area == Area.Num) return;
        // Only the in-memory count is set to Lock; the saved array is not touched here.
        AreaVisitNum[(int)area] = (int)AreaVisitState.Lock;
    }
    //新規訪問フラグのリセット
    public void ResetNewAreaList()
    {
        NewAreaList.Clear();
        Save.Scenario svs = SaveDataManager.I.GetSaveData<Save.Scenario>();
        svs.NewAreaList.Clear();
        SaveDataManager.I.SetSaveData<Save.Scenario>(svs);
    }
    /// <summary>
    /// Maps an area to its sheet: the _HT sheet by default, the same-prefix _UT sheet when
    /// isUnique, and doukutu in place of hamabe for Beach with isCave. Shop and cafeteria keep
    /// their own sheet and every other area gets suka_T, with isUnique ignored. For example, Beach
    /// with isUnique and isCave gives doukutu_HT, then doukutu_UT.
    /// </summary>
    public SheetNameArea ConvAreaSheetName(Area area, bool isUnique = false, bool isCave = false)
    {
        SheetNameArea temp = SheetNameArea.Num;
        switch (area)
        {
            case Area.Park:
                temp = SheetNameArea.kouen_HT;
                break;
            case Area.Cafe:
                temp = SheetNameArea.kissa_HT;
                break;
            case Area.Farm:
                temp = SheetNameArea.nouen_HT;
                break;
            case Area.Library:
                temp = SheetNameArea.tosho_HT;
                break;
            case Area.Beach:
                temp = SheetNameArea.hamabe_HT;
                if (isCave) temp = SheetNameArea.doukutu_HT;
                break;
            case Area.WoodedArea:
                temp = SheetNameArea.zouki_HT;
                break;
            case Area.Landfills:
                temp = SheetNameArea.haiki_HT;
                break;
            case Area.GeneralShop:
                temp = SheetNameArea.zakka_T;
                isUnique = false;
                break;
            case Area.Cafeteria:
                temp = SheetNameArea.shokudo_T;
                isUnique = false;
                break;
            case Area.LoadMaster:
            case Area.WindCape:
            case Area.Num:
                temp = SheetNameArea.suka_T;
                isUnique = false;
                break;
        }

        // Swaps the suffix by name: the text before the first underscore plus _UT is parsed back
        // into the enum.
        if (temp != SheetNameArea.Num && isUnique)
        {
            string str = Enum.GetName(typeof(SheetNameArea), temp);
            int index = str.IndexOf("_");
            str = str.Substring(0, index);
            str += "_UT";
            temp = (SheetNameArea)Enum.Parse(typeof(SheetNameArea), str);
        }
        return temp;
    }

    /// <summary>
    /// Runs at most once per episode, because AllReplenishingGeneralEventTask compares the episode
    /// against CreatedEpSeparate.
    /// </summary>
    public void RegenerateGeneralEventTaskOnEPChange()
    {
        AllReplenishingGeneralEventTask();
    }

    /// <summary>
    /// Chooses an event for a general area and leaves the result in RoadAdvTableID and
    /// LoadAdvEventID. Areas from LoadMaster on, and locked areas, get no choice.
    /// </summary>
    void SelectEventID(Area area)
    {
        bool isCave = false;
        bool isSukaTable = false;

        if ((int)area >= (int)Area.LoadMaster) return;
        if (AreaVisitNum[(int)area] == (int)AreaVisitState.Lock) return;
        if (area == Area.Beach)
        {
            // Range(0, 6) yields 0 to 5, so the cave sheets are used one time in six.
            var prob = UnityEngine.Random.Range(0, 6);
            //浜辺は6分の1で洞窟のテーブルを使う
            if (prob == 0)
            {
                isCave = true;
            }

        }
        //スカテーブルは１０分の１ 連続3回のスカテーブルは回避する
        if (UnityEngine.Random.Range(0, 10) == 0 && AdventureSukaNum < 2)
        {
            isSukaTable = true;
        }
        else
        {
            //個別イベントが決まったらスカ回数リセット
            if (SelectUniqueEvent(area, isCave))
            {
                AdventureSukaNum = 0;
                return;
            }

            //汎用イベントも無ければスカ
            isSukaTable = !SelectGeneralEvent(area, isCave);

        }
        //スカテーブル発生処理
        if (isSukaTable)
        {
            // SelectSukaTable raises the counter, and it is reset only when a non-suka event is
            // chosen.
            SelectSukaTable(area, isCave);
            return;
        }
        //スカ回数リセット
        AdventureSukaNum = 0;

    }

    //スカテーブル選択
    void SelectSukaTable(Area area, bool isCave)
    {
        Debug.Log("スカ");
        //スカだけ専用テーブルのため
        SheetNameArea sheetArea = ConvAreaSheetName(Area.Num, false, isCave);

        // The row ID is built from suka, CharacterNoNow + 1, _T_ and a two-digit area number.
        string strSuka = "suka" + (Singleton<MainSystem>.Ins.CharacterNoNow + 1) + "_T" + "_";
        //エリア番号からテーブル番号へ変換（洞窟の分ずらす）
        int cArea = (int)area;
        // Areas after Beach, and the cave, step up by one to leave room for the cave row. Park
        // gives 00, Beach 04, cave 05, WoodedArea 06 and Landfills 07, so character 0's cave row
        // is suka1_T_05.
        if ((int)area > 4 || isCave) cArea++;
        {
            strSuka += string.Format("{0:00}", cArea);
        }

        // The indexer throws KeyNotFoundException if the suka sheet has no row with this ID.
        int tmpIndex = TableDataListIdx[(int)sheetArea][strSuka];
        RoadAdvTableID = TableDataList[(int)sheetArea][tmpIndex].ID;
        LoadAdvEventID = TableDataList[(int)sheetArea][tmpIndex].EventID;

        AdventureSukaNum++;
    }

    //固有イベント選択　エピソードと時間帯が合うものを優先度順に調べる
    bool SelectUniqueEvent(Area area, bool isCave)
    {
        // One call in ten skips unique events entirely, leaving the choice to the general queue.
        var prob = UnityEngine.Random.Range(0, 10);
        if (prob == 0) return false;

        SheetNameArea sheetArea = ConvAreaSheetName(area, true, isCave);
        // Works on a copy, so filtering and sorting leave the loaded sheet order intact.
        List<AdventureTableData> TableDataTemp = new List<AdventureTableData>(TableDataList[(int)sheetArea]);

        // 有効範囲の抽出
        TableDataTemp = TableDataTemp.Where(data => IsMatchEpisodeAndTimeZone( data )).ToList();

        // Sorts by ascending GetPriority, so smaller numbers are tried first; ComparePriority
        // orders ties randomly.
        TableDataTemp.Sort((data1, data2) => ComparePriority(data1, data2)); // 優先度ソート

        string ss = "優先度ソート結果 \n";
        for (int i = 0; i < TableDataTemp.Count; i++)
            ss += string.Format(" {0} {1} {2} \n", TableDataTemp[i].GetPriority, TableDataTemp[i].ID, TableDataTemp[i].Name);
        Debug.Log(ss);

        // Takes the first row that still has something to give and whose CheckGetTerm conditions
        // all pass. That means a topic in NotGet state, or else a non-empty item the player holds
        // none of.
        for (int i = 0; i < TableDataTemp.Count; i++)
        {
            bool isTopicKeep = false;
            if (TableDataTemp[i].GetTopicID != string.Empty)
            {
                //キープ状態の話題なら候補
                if (Singleton<TopicMan>.Ins.GetTopicState(TableDataTemp[i].GetTopicID) == TopicMan.TopicState.NotGet)
                {
                    isTopicKeep = true;
                }
            }
            if (!isTopicKeep)
            {
                if (TableDataTemp[i].GetItemID == string.Empty)
                {
                    continue;
                }
                //未所持のアイテムなら候補
                if (!Singleton<ItemMan>.Ins.IsHaveCountZero(TableDataTemp[i].GetItemID))
                {
                    continue;
                }
            }
            if (!CheckGetTerm(TableDataTemp[i]))
            {
                continue;
            }

            Debug.Log("個別確定 " + TableDataTemp[i].ID + TableDataTemp[i].Name);
            //確定処理
            RoadAdvTableID = TableDataTemp[i].ID;
            LoadAdvEventID = TableDataTemp[i].EventID;

            return true;
        }
        return false;

    }

    //汎用イベント選択
    bool SelectGeneralEvent(Area area, bool isCave)
    {
        // selectIndex stays -1 unless a row passes. Then the method returns false and the caller
        // falls back to a suka row.
        int selectIndex = -1;
        SheetNameArea sheetArea = ConvAreaSheetName(area, false, isCave);
        Debug.Log(string.Format("sheetName : {0}", sheetArea.ToString()));

        GeneralEventTask task = new GeneralEventTask();
        // task refers to the set's own queue, so drawing from and refilling it change the queue
        // that gets saved.
        GetGeneralEventTask(sheetArea, ref task);
        if (Deque.isEmpty(task.TaskIndex))
        {
            // An empty queue is refilled before drawing, so each cycle offers every row allowed in
            // the current episode once, in shuffled order.
            ReplenishingGeneralEventTask(sheetArea, ref task);
        }
        while (!Deque.isEmpty(task.TaskIndex))
        {
            // Rows that fail now are discarded for this cycle rather than put back. A failing run
            // can empty the queue, and the next call refills it.
            int index = Deque.pop_front(task.TaskIndex);
            if (!IsMatchEpisodeAndTimeZone(TableDataList[(int)sheetArea][index])) continue;
            if (!CanRunningGeneralEvent(TableDataList[(int)sheetArea][index])) continue;

            selectIndex = index;
            break;
        }
        // Saved whether or not a row was found, so the drawn indices stay consumed.
        SaveGeneralEventData();

        if (selectIndex == -1) return false;

        Debug.Log(string.Format("汎用確定 {0}{1}", TableDataList[(int)sheetArea][selectIndex].ID, TableDataList[(int)sheetArea][selectIndex].Name));
        RoadAdvTableID = TableDataList[(int)sheetArea][selectIndex].ID;
        LoadAdvEventID = TableDataList[(int)sheetArea][selectIndex].EventID;
        return true;
    }

    /// <summary>
    /// True when every non-empty condition column of the row holds: the sub event is Completed, the
    /// monitor quest is complete, the player flag is set, the required item is owned and the
    /// required topic is Complete. Empty columns impose no condition.
    /// </summary>
    public bool CheckGetTerm(AdventureTableData data)
    {
        if (data.GetTermDoneSubEvent != string.Empty)
        {
            if (SubEventFlags[data.GetTermDoneSubEvent] != ScenarioMan.FlagProgress.Completed) return false;
        }
        if (data.GetTermDoneMonitorEvent != string.Empty)
        {
            if (!Singleton<MonitorQuestMan>.Ins.IsComplete(data.GetTermDoneMonitorEvent)) return false;
        }
        if (data.GetTermPlayerFlag != string.Empty)
        {
            if (!Singleton<PlayerMan>.Ins.PlayerFlags[data.GetTermPlayerFlag]) return false;
        }
        if (data.GetTermItemID != string.Empty)
        {
            if (Singleton<ItemMan>.Ins.IsHaveCountZero(data.GetTermItemID)) return false;
        }
        if (data.GetTermTopicID != string.Empty)
        {
            if (Singleton<TopicMan>.Ins.GetTopicState(data.GetTermTopicID) != TopicMan.TopicState.Complete) return false;
        }
        return true;
    }

    //エピソードが変わったら全エリアの汎用イベントを補充する
    void AllReplenishingGeneralEventTask()
    {
        // The episode guard keeps the current queues across repeated calls within one episode.
        if (_GeneralEventTaskDataSet.CreatedEpSeparate == Singleton<MainSystem>.Ins.EPNowNo) return;

        _GeneralEventTaskDataSet.CreatedEpSeparate = Singleton<MainSystem>.Ins.EPNowNo;
        ReplenishingGeneralEventTask(SheetNameArea.kouen_HT, ref _GeneralEventTaskDataSet.Park);
        ReplenishingGeneralEventTask(SheetNameArea.kissa_HT, ref _GeneralEventTaskDataSet.Cafe);
        ReplenishingGeneralEventTask(SheetNameArea.nouen_HT, ref _GeneralEventTaskDataSet.Farm);
        ReplenishingGeneralEventTask(SheetNameArea.tosho_HT, ref _GeneralEventTaskDataSet.Library);
        ReplenishingGeneralEventTask(SheetNameArea.hamabe_HT, ref _GeneralEventTaskDataSet.Beach);
        ReplenishingGeneralEventTask(SheetNameArea.doukutu_HT, ref _GeneralEventTaskDataSet.Cave);
        ReplenishingGeneralEventTask(SheetNameArea.zouki_HT, ref _GeneralEventTaskDataSet.WoodedArea);
        ReplenishingGeneralEventTask(SheetNameArea.haiki_HT, ref _GeneralEventTaskDataSet.Landfills);
        SaveGeneralEventData();
    }

    //現在のエピソードで出せる汎用イベントをシャッフルして積む
    void ReplenishingGeneralEventTask(SheetNameArea area, ref GeneralEventTask task)
    {
        // Only the eight _HT sheets have queues; for any other sheet the task is left as it was.
        if (!IsGeneralSheet(area)) return;

        List<int> indexList = new List<int>();
        for (int i = 0; i < TableDataList[(int)area].Count; i++)
        {
            // Keeps only the rows allowed in the current episode. Time zone and the other
            // conditions are checked later, as each index is drawn.
            if (!Singleton<MainSystem>.Ins.CheckEPSeparateIn(TableDataList[(int)area][i].CanGetEpisode)) continue;
            indexList.Add(i);
        }
        task.TaskIndex.Clear();
        task.TaskIndex.AddRange(indexList);
        ListEx.Shuffle(task.TaskIndex);
    }

    /// <summary>
    /// True for the eight _HT sheets that own queues, matching the fields of
    /// GeneralEventTaskDataSet.
    /// </summary>
    bool IsGeneralSheet(SheetNameArea area)
    {
        if (area == SheetNameArea.kouen_HT) return true;
        if (area == SheetNameArea.kissa_HT) return true;
        if (area == SheetNameArea.nouen_HT) return true;
        if (area == SheetNameArea.tosho_HT) return true;
        if (area == SheetNameArea.hamabe_HT) return true;
        if (area == SheetNameArea.doukutu_HT) return true;
        if (area == SheetNameArea.zouki_HT) return true;
        if (area == SheetNameArea.haiki_HT) return true;
        return false;
    }

    /// <summary>
    /// Extra checks for general rows: a topic must still be obtainable, and an item must be owned
    /// fewer than 5 times. After that the shared CheckGetTerm conditions apply.
    /// </summary>
    bool CanRunningGeneralEvent(AdventureTableData data)
    {
        if (StringExtensions.HasValue(data.GetTopicID))
        {
            if (!Singleton<TopicMan>.Ins.IsCanGetTopic(data.GetTopicID)) return false;
        }
        if (StringExtensions.HasValue(data.GetItemID))
        {
            if (Singleton<ItemMan>.Ins.GetHaveCount(data.GetItemID) >= 5) return false;
        }
        return CheckGetTerm(data);
    }

    /// <summary>
    /// Returns the set's own queue object for the sheet. Any other sheet logs an error and gets a
    /// fresh empty queue.
    /// </summary>
    void GetGeneralEventTask(SheetNameArea area, ref GeneralEventTask refTask)
    {
        switch (area)
        {
            case SheetNameArea.kouen_HT: refTask = _GeneralEventTaskDataSet.Park; break;
            case SheetNameArea.kissa_HT: refTask = _GeneralEventTaskDataSet.Cafe; break;
            case SheetNameArea.nouen_HT: refTask = _GeneralEventTaskDataSet.Farm; break;
            case SheetNameArea.tosho_HT: refTask = _GeneralEventTaskDataSet.Library; break;
            case SheetNameArea.hamabe_HT: refTask = _GeneralEventTaskDataSet.Beach; break;
            case SheetNameArea.doukutu_HT: refTask = _GeneralEventTaskDataSet.Cave; break;
            case SheetNameArea.zouki_HT: refTask = _GeneralEventTaskDataSet.WoodedArea; break;
            case SheetNameArea.haiki_HT: refTask = _GeneralEventTaskDataSet.Landfills; break;
            default:
                Debug.LogError(string.Format("AdventureMan:GetGeneralEventTask sheet（引数）が間違っています {0}", area.ToString()));
                refTask = new GeneralEventTask();
                break;
        }
    }

    /// <summary>
    /// Orders rows by the difference in GetPriority, so 2 against 5 gives -3 and puts 2 first.
    /// Equal priorities with different IDs get Random.Range(-1, 1), which is -1 or 0.
    /// </summary>
    int ComparePriority(AdventureTableData data1, AdventureTableData data2)
    {
        if (data1.ID == data2.ID) return 0;
        if (data1.GetPriority != data2.GetPriority) return data1.GetPriority - data2.GetPriority;
        return UnityEngine.Random.Range(-1, 1);
    }

    /// <summary>
    /// Both the episode flags and the time-zone column must be accepted by MainSystem.
    /// </summary>
    bool IsMatchEpisodeAndTimeZone(AdventureTableData data)
    {
        if (!Singleton<MainSystem>.Ins.CheckEPSeparateIn(data.CanGetEpisode)) return false;
        if (!Singleton<MainSystem>.Ins.CheckTimeZoneIn(data.GetTermTimeZone)) return false;
        return true;
    }
}
