/*
 * Loads the visit table for the current character and tracks each visit's state in step with the
 * save data. It drives a visit through its before and after adventure events. RequestVisit records
 * a requestable scenario visit as NowRequestID, and StartRequestVisit loads its before event into
 * the adventure scene. The Check...EndProc methods then return to the visitation scene or run the
 * after event, before AllEndCommonProc completes the visit and advances time. Gallery replays
 * reuse this path with IsPlayGallery set, parking any pending request in SavedRequestID and
 * restoring it at the end without changing states.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class VisitTableMan : InitSingleton<VisitTableMan>
{
    public enum Trend : int
    {
        Pure,
        Funny,

        Num,
    }

    public enum Type : int
    {
        Scenario,
        Ending,
        Monitor,
        DL,

        Num,
    }

    public struct VisitTableData
    {
        public string ID;
        public Type Type;
        public string MainID;
        public string BeforeID;
        public string AfterID;
        public string ModelID;
        public string Name;
        public string Text;
        public Trend Trend;
    }

    /// <summary>
    /// The integer values are what the save data stores. ChangeVisitState lets CanRequest be set
    /// from any state except Completed, Requested only from CanRequest, and Completed only from
    /// Requested.
    /// </summary>
    public enum VisitState : int
    {
        Unreleased,
        CanRequest,
        Requested,
        Completed,
    }

    /// <summary>
    /// Empty when no visit is pending. Every request method refuses to act while it is set.
    /// </summary>
    public string NowRequestID { get; private set; }

    /// <summary>
    /// The before and after event IDs of the pending visit. Each is cleared as its part finishes.
    /// </summary>
    public string NowRequestPreID { get; private set; }

    public string NowRequestAfterID { get; private set; }

    public bool IsPlayGallery { get; private set; }

    public List<VisitTableData> TableDataList;

    public Dictionary<string, int> TableDataListIdx;

    public Dictionary<string, VisitState> VisitFlags;

    /// <summary>
    /// The character whose table is loaded. The value -1 makes the first SetVisitTableData call
    /// always load.
    /// </summary>
    private int NowLoadCharaNo = -1;

    /// <summary>
    /// Holds a real pending request while a gallery replay borrows NowRequestID.
    /// </summary>
    private string SavedRequestID = string.Empty;

    public void Awake()
    {
        if(this != VisitTableMan.Ins)
        {
            Destroy(gameObject);
        }
        else
        {
            TableDataList = new List<VisitTableData>();
            TableDataListIdx = new Dictionary<string, int>();
            VisitFlags = new Dictionary<string, VisitState>();

            NowRequestID = string.Empty;
            NowRequestPreID = string.Empty;
            NowRequestAfterID = string.Empty;
        }
    }

    public override void OnTriggerInitialize()
    {
        SetVisitTableData(MainSystem.Ins.CharacterNoNow);
    }

    /// <summary>
    /// An unknown ID returns a default struct whose Type is the first value, Scenario.
    /// </summary>
    public VisitTableData GetTableData(string id)
    {
        if(TableDataListIdx.ContainsKey(id))
        {
            return TableDataList[TableDataListIdx[id]];
        }

        return new VisitTableData();
    }

    /// <summary>
    /// Returns the first Scenario visit in CanRequest in dictionary enumeration order, or null if
    /// there is none.
    /// </summary>
    public string IsCanReqestVisit()
    {
        foreach(var flag in VisitFlags)
        {
            if(flag.Value == VisitState.CanRequest)
            {
                var tableData = GetTableData(flag.Key);
                if(tableData.Type == Type.Scenario)
                {
                    return flag.Key;
                }
            }
        }

        return null;
    }

    public bool RequestVisit()
    {
        if(NowRequestID != string.Empty)
        {
            return false;
        }

        var reqestId = IsCanReqestVisit();
        if (null != reqestId)
        {
            if (RequestVisit(reqestId))
            {
                return true;
            }
        }

        return false;
    }

    public bool RequestVisit(string id)
    {
        if(NowRequestID != string.Empty)
        {
            return false;
        }

        // Fails unless the visit is currently CanRequest, so a visit is never requested twice.
        if(!ChangeVisitState(id, VisitState.Requested))
        {
            return false;
        }

        NowRequestID = id;

        Debug.Log("RequestVisit => " + NowRequestID);
        
        return true;
    }

    public void CancelVisit()
    {
        // Puts the pending visit back to CanRequest. With nothing pending, or with an ID not in
        // the table, the state change fails and nothing is cleared.
        if(!ChangeVisitState(NowRequestID, VisitState.CanRequest))
        {
            return;
        }

        if(NowRequestID != string.Empty)
        {
            NowRequestID = string.Empty;
        }
    }

    public bool IsNowRequestVisit()
    {
        if (NowRequestID == string.Empty)
        {
            return false;
        }

        return true;
    }

    public void StartRequestVisit()
    {
        var tableData = GetTableData(NowRequestID);

        // In gallery mode the scenario start hook is skipped. Apart from endings, the after event
        // is also dropped so only the before event replays.
        if (!IsPlayGallery)
        {
            if (tableData.Type == Type.Scenario)
            {
                ScenarioMan.Ins.CheckEventStartProc(NowRequestID, ScenarioMan.Type.Visit);
            }
        }

        NowRequestPreID = tableData.BeforeID;
        NowRequestAfterID = tableData.AfterID;

        if (IsPlayGallery)
        {
            if(tableData.Type != Type.Ending)
            {
                NowRequestAfterID = string.Empty;
            }
        }

        // The before event plays first, and CheckPreVisitEndProc returns control to the visitation
        // scene afterwards.
        AdventureMan.Ins.SetLoadEventID(NowRequestPreID);
        SceneMan.Change(SceneMan.Scene.Adventure, isAnimation: false, inGameStartState: SysDef.InGameStartState.NONE);
    }

    public bool CheckStartVisitAfter()
    {
        // A forced gallery end skips any after event.
        if(UIMan.IsForceEndGalleryVisit)
        {
            return false;
        }

        if (NowRequestAfterID != string.Empty)
        {
            // The three listed after-event IDs also switch the scene manager into ending-after
            // mode.
            if(IsAfterEndingEvent())
            {
                SceneMan.SetEndingAfter();
            }

            SceneMan.Change(SceneMan.Scene.Adventure, isAnimation: false, inGameStartState: SysDef.InGameStartState.NONE);
            return true;
        }

        return false;
    }

    private bool IsAfterEndingEvent()
    {
        return NowRequestAfterID.IsAny(new string[] { "so1_2701", "so1_2703", "so1_2705", });
    }

    public void CheckVisitEndProc()
    {
        // A forced gallery end finishes at once. Otherwise completion waits while an after event
        // is still pending.
        if(UIMan.IsForceEndGalleryVisit)
        {
            AllEndCommonProc();
            return;
        }

        if (NowRequestAfterID != string.Empty)
        {
            return;
        }

        AllEndCommonProc();
    }

    public bool CheckPreVisitEndProc()
    {
        // Clearing the before ID first means the next call returns false, so the return to the
        // visitation scene happens once.
        if(NowRequestPreID != string.Empty)
        {
            NowRequestPreID = string.Empty;
            SceneMan.Change(SceneMan.Scene.Visitation, isAnimation: false, inGameStartState: SysDef.InGameStartState.NONE);
            return true;
        }

        return false;
    }

    public bool CheckAfterVisitEndProc()
    {
        // Finishes the visit once its after event has played. Clearing the ID first makes repeat
        // calls return false.
        if(NowRequestAfterID != string.Empty)
        {
            NowRequestAfterID = string.Empty;
            AllEndCommonProc();
            return true;
        }

        return false;
    }

    public void StartGalleryVisit(string id)
    {
        // Unknown IDs are ignored. A pending real request is saved so AllEndCommonProc can restore
        // it after the replay.
        if(!TableDataListIdx.ContainsKey(id))
        {
            return;
        }

        IsPlayGallery = true;

        if (NowRequestID != string.Empty)
        {
            SavedRequestID = NowRequestID;
        }

        NowRequestID = id;

        StartRequestVisit();
    }

    public bool ChangeVisitState(string id, VisitState state)
    {
        // Unknown IDs and the Unreleased target always return false. Each accepted change is saved
        // immediately.
        if (!TableDataListIdx.ContainsKey(id))
        {
            return false;
        }

        VisitState curr = VisitFlags[id];

        switch (state)
        {
            case VisitState.Unreleased:
                break;
            case VisitState.CanRequest:
                if(curr != VisitState.Completed)
                {
                    VisitFlags[id] = VisitState.CanRequest;
                    SaveToSaveData(id, VisitState.CanRequest);
                    return true;
                }
                break;
            case VisitState.Requested:
                if(curr == VisitState.CanRequest)
                {
                    VisitFlags[id] = VisitState.Requested;
                    SaveToSaveData(id, VisitState.Requested);
                    return true;
                }
                break;
            case VisitState.Completed:
                if(curr == VisitState.Requested)
                {
                    VisitFlags[id] = VisitState.Completed;
                    SaveToSaveData(id, VisitState.Completed);
                    return true;
                }
                break;
        }

        return false;
    }

    // 保存
    private void SaveToSaveData(string id, VisitState visitState)
    {
        //面会フラグ(現在のセーブデータ)
        Save.MainMenu saveData = SaveDataManager.I.GetSaveData<Save.MainMenu>();
        // The save slot is the ID's position in VisitFlags, which is filled in table order.
        int idx = VisitFlags.KeyToIndex(id);
        saveData.VisttFlags.SetCount(idx, (int)visitState);
        SaveDataManager.I.SetSaveData(saveData);

        // Only completion is recorded in the gallery data, which is also written out with Save.
        if(visitState != VisitState.Completed)
        {
            return;
        }

        // 面会フラグ(ギャラリー用)
        Save.GalleryData galleryData = SaveDataManager.I.GetSaveData<Save.GalleryData>();
        var galleryInfo = galleryData.GetCharacterInfo();
        galleryInfo.VisitFlag.AddOrUpdate(id, true);
        SaveDataManager.I.SetSaveData(galleryData);
        SaveDataManager.I.Save<Save.GalleryData>();
    }

    // 他クラスフレンド関数
    public void GetVisitTopicItem(ref string topicID, ref string itemID)
    {
        var tableData = GetTableData(NowRequestID);
        // Only Scenario visits fill the refs. For other types the caller's values are left as
        // passed.
        if (tableData.Type == Type.Scenario)
        {
            string sceneID = ScenarioMan.Ins.GetIDFromVisitID(NowRequestID);
            var scenarioData = ScenarioMan.Ins.GetTableData(sceneID, ScenarioMan.SheetName.Must);
            topicID = scenarioData.GetTopicID;
            itemID = scenarioData.GetItemID;
        }
    }

    public void SetVisitDebug(string id)
    {
        SetVisitTableData(MainSystem.Ins.CharacterNoNow);

        // If several rows share the MainID, the last one wins.
        foreach (var data in TableDataList)
        {
            if (data.MainID == id)
            {
                NowRequestID = data.ID;
            }
        }

        Debug.Log("SetVisitDebug => " + NowRequestID);
    }

    public void ChangeVisitStateDebug(string id, VisitState state)
    {
        // Unlike ChangeVisitState, this skips the transition rules and writes any state.
        if (!TableDataListIdx.ContainsKey(id))
        {
            return;
        }

        VisitFlags[id] = state;
        SaveToSaveData(id, state);
    }

    public void SetDebugEventID(string id)
    {
        Debug.Log("SetDebugEventID " + id);
    }

    public void GalleryCancel()
    {
        AllEndCommonProc();
    }

    //共通処理
    private void AllEndCommonProc()
    {
        // For a real visit, completion must succeed before anything is reset. A visit that is not
        // in the Requested state leaves all IDs as they are.
        if (!IsPlayGallery)
        {
            if (!ChangeVisitState(NowRequestID, VisitState.Completed))
            {
                return;
            }

            var tableData = GetTableData(NowRequestID);
            if (tableData.Type == Type.Scenario)
            {
                ScenarioMan.Ins.CheckEventEndProc(true);
            }
            
            //面会申請釣った時だけ時間進行
            MainSystem.Ins.ProgressTimeZone(false);
            
            NowRequestID = string.Empty;
            NowRequestPreID = string.Empty;
            NowRequestAfterID = string.Empty;

            Debug.Log("CheckVisitEndProc => " + NowRequestID);

            // The scenario save change follows only Scenario visits.
            if ( tableData.Type == Type.Scenario )
                SaveDataManager.I.SaveScenarioChange();
        }
        else
        {
            NowRequestPreID = string.Empty;
            NowRequestAfterID = string.Empty;

            // Restores the request parked by StartGalleryVisit, or empty if there was none.
            NowRequestID = SavedRequestID;
            SavedRequestID = string.Empty;

            IsPlayGallery = false;
        }
    }

    public void SetVisitTableData(int loadCharaNo)
    {
        // Reloads only when the character changes.
        if(loadCharaNo == NowLoadCharaNo)
        {
            return;
        }

        // Removes the previous character's entries from GalleryVisitMan first, so the Add calls
        // below do not meet the old IDs.
        foreach (var data in TableDataList)
        {
            GalleryVisitMan.Ins.DataList.Remove(data.ID);
        }

        TableDataList.Clear();
        TableDataListIdx.Clear();
        VisitFlags.Clear();
        int count = 0;

        var charaId = loadCharaNo + 1;
        // For example, character 0 reads Data/05Visit/VisitTable1_menkai1.
        Stream stream = TextAssetUtility.OpenStream("Data/05Visit/" + "VisitTable" + charaId + "_menkai" + charaId);

        var newVisitData = SaveDataManager.I.GetSaveData<Save.NewVisitData>();
        
        using (StreamReader sr = new StreamReader(stream))
        {
            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();
                string[] s = line.Split(',');
                int elemCount = 0;

                VisitTableData visitTableData = new VisitTableData();

                visitTableData.ID = s[elemCount++];

                // Unknown type labels become Num. Such a visit is never offered by
                // IsCanReqestVisit and gets no scenario hooks.
                switch (s[elemCount++])
                {
                    case "シナリオ":
                        visitTableData.Type = Type.Scenario;
                        break;
                    case "エンディング":
                        visitTableData.Type = Type.Ending;
                        break;
                    case "監視クエ":
                        visitTableData.Type = Type.Monitor;
                        break;
                    case "DL":
                        visitTableData.Type = Type.DL;
                        break;
                    default:
                        visitTableData.Type = Type.Num;
                        break;
                }

                visitTableData.MainID = s[elemCount++];
                visitTableData.BeforeID = s[elemCount++];
                visitTableData.AfterID = s[elemCount++];
                visitTableData.ModelID = s[elemCount++];
                visitTableData.Name = s[elemCount++];
                visitTableData.Text = s[elemCount++];

                switch (s[elemCount++])
                {
                    case "Pure":
                        visitTableData.Trend = Trend.Pure;
                        break;
                    case "Funny":
                        visitTableData.Trend = Trend.Funny;
                        break;
                    default:
                        visitTableData.Trend = Trend.Num;
                        break;
                }

                TableDataList.Add(visitTableData);
                // count is the row position. It serves both as the lookup index and as the slot in
                // every save flag array read below.
                TableDataListIdx.Add(visitTableData.ID, count);

                Save.MainMenu mainMenu = SaveDataManager.I.GetSaveData<Save.MainMenu>();
                VisitState visitState = (VisitState)mainMenu.VisttFlags.GetCount(count);
                VisitFlags.Add(visitTableData.ID, visitState);

                // ギャラリー部分
                GalleryVisitMan.Ins.DataList.Add(visitTableData.ID, new GalleryVisitMan.Data(false, false));
                GalleryVisitMan.Ins.DataList[visitTableData.ID].IsNew = newVisitData.NewFlag.GetFlag(count);
                GalleryVisitMan.Ins.DataList[visitTableData.ID].IsHave = newVisitData.HaveFlag.GetFlag(count);

                ++count;
            }
        }

        // Recorded only after a full load, so a repeated call for the same character returns
        // early.
        NowLoadCharaNo = loadCharaNo;
    }
}
