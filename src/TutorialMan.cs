/*
 * Loads two comma-separated tutorial tables for the current character (a required sheet and an
 * optional sheet) and keeps each row's progress flag in step with the save data. It also decides
 * when a tutorial step may start and what it unlocks. OnTriggerInitialize runs Init, then
 * SetTutoTableData, then LoadForSaveData, which restores the current required step from the saved
 * index and re-unlocks the menu functions of the earlier required rows. At run time
 * CheckInprogStartProc or CheckGalleryTutorial sets ExecTutorialID when IsMeetOccurs passes,
 * loading speech lines for text steps. CheckTutoEndProc then unlocks the row's function, marks it
 * completed and advances the required step.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class TutorialMan : InitSingleton<TutorialMan>
{
    /// <summary>
    /// Index into the two-slot arrays below: Must is slot 0 and Optional is slot 1. Num (2) bounds
    /// the loading loop in SetTutoTableData.
    /// </summary>
    public enum SheetType :int
    {
        Must,
        Optional,

        Num,
    }

    /** 説明かロック解除か */
    public enum Type : int
    {
        Text,       // 説明
        Operation,  // 操作

        Num,
    }

    /// <summary>
    /// One row of a tutorial table as parsed by SetTutoTableData. Empty condition fields are
    /// skipped by IsMeetOccurs.
    /// </summary>
    [System.Serializable]
    public struct TutorialTableData
    {
        public string ID;               // ID
        public Type Type;               // タイプ
        public string TextID;           // 説明テキストのID(タイプが説明の時のみ)
        public string[] ButtonName;     // ボタンの名前(ないやつは空文字)

        public bool IsUnlockTerm;       // ロック解除条件があるかどうか
        public string UnlockTerm;       // ロック解除条件テキスト

        #region 条件
        // 条件
        public string TermDispScene;
        /// <summary>
        /// Each Term field is one start condition. IsMeetOccurs checks only the fields that are not
        /// empty.
        /// </summary>
        public string TermTutorialID;

        public string TermScenarioID;
        public ScenarioMan.FlagProgress TermScenarioProg;

        public string TermMonitorQuestID;
        public string TermGetItemID;

        public string TermTopicID;
        public TopicMan.TopicState TermTopicState;

        public string TermUnique;
        #endregion 条件

        #region 解放する機能
        /// <summary>
        /// Num means the row unlocks nothing, and ReleaseFunction returns early for it.
        /// </summary>
        public MenuFuncMan.MenuFunction ReleaseFunction;
        #endregion 解放する機能
    }

    public enum SaboPosition : int
    {
        Upper,
        Middle,
        Lower,

        Num,
    }

    /// <summary>
    /// One speech line loaded by LoadTutoTextData. IsEnd is set when the row's fifth column holds
    /// the end label.
    /// </summary>
    public struct TutorialTextData
    {
        public string ID;
        public SaboPosition SaboPosition;
        public string Text;
        public bool IsEnd;
    }

    /// <summary>
    /// Indexed by SheetType. Each list keeps the file's row order, and that order is also the slot
    /// order in the save data.
    /// </summary>
    public List<TutorialTableData>[] TableDataList { get; private set; }

    /// <summary>
    /// Per sheet, maps a row ID to its position in TableDataList. The same position addresses the
    /// row's saved flag.
    /// </summary>
    public Dictionary<string, int>[] TableDataListIdx { get; private set; }

    /// <summary>
    /// Per sheet, the progress of each row keyed by ID. It is filled in file order, and
    /// SaveTutorialFlag finds the save slot through KeyToIndex on it.
    /// </summary>
    public Dictionary<string, ScenarioMan.FlagProgress>[] TutorialFlags { get; private set; }

    /// <summary>
    /// Once true, CheckInprogStartProc returns false straight away, so no further required step
    /// starts.
    /// </summary>
    public bool IsTutorialEnd;

    /** 現在進行中のチュートリアルのID */
    public string InprogressID { get; private set; }

    /** 現在実行中のチュートリアルのID */
    public string ExecTutorialID { get; private set; }

    /** サボテンのテキストデータ一覧 */
    public List<TutorialTextData> TextDataList { get; private set; }


    /// <summary>
    /// A duplicate instance destroys its own GameObject, so only the singleton's Ins runs Init.
    /// </summary>
    public void Awake()
    {
        if(this != TutorialMan.Ins)
        {
            Destroy(gameObject);
            return;
        }

        Init();
    }

    /// <summary>
    /// Init runs first so the arrays are fresh before loading. LoadForSaveData must come after
    /// SetTutoTableData because it reads TableDataList.
    /// </summary>
    public override void OnTriggerInitialize()
    {
        Init();
        SetTutoTableData();
        LoadForSaveData();
    }

    /// <summary>
    /// Allocates two slots per array, one per SheetType. The slots stay null until SetTutoTableData
    /// fills them.
    /// </summary>
    private void Init()
    {
        TableDataList = new List<TutorialTableData>[2];
        TableDataListIdx = new Dictionary<string, int>[2];
        TutorialFlags = new Dictionary<string, ScenarioMan.FlagProgress>[2];

        InprogressID = string.Empty;
        ExecTutorialID = string.Empty;

        TextDataList = new List<TutorialTextData>();
    }

    /// <summary>
    /// Restores InprogressID from the saved required-sheet index and resets the menu states. It
    /// then unlocks the functions of every required row before that index so the menu matches the
    /// progress made; for example, index 3 unlocks rows 0 to 2.
    /// </summary>
    private void LoadForSaveData()
    {
        var saveData = SaveDataManager.I.GetSaveData<Save.Tutorial>();

        int idx = saveData.TutorialIndex;

        // The saved index must point at an existing row of the required sheet.
        InprogressID = TableDataList[(int)SheetType.Must][idx].ID;

        //メニュー機能の状態初期化
        MenuFuncMan.Ins.InitMenuFuncState();

        //チュートリアル進行分の機能解放
        for(int i = 0; i < idx; ++i)
        {
            var data = TableDataList[0][i];
            ReleaseFunction(data.ReleaseFunction);
        }
    }

    /// <summary>
    /// Searches Must before Optional. An unknown ID yields a default struct with null strings and
    /// every enum at its first value.
    /// </summary>
    public TutorialTableData GetTableData(string id)
    {
        for(int i = 0; i < 2; ++i)
        {
            if(TableDataListIdx[i].ContainsKey(id))
            {
                return TableDataList[i][TableDataListIdx[i][id]];
            }
        }

        return new TutorialTableData();
    }

    // チュートリアル中における操作のチュートリアルかどうか
    public bool IsExecTutorialOperationType()
    {
        if(string.IsNullOrEmpty(ExecTutorialID))
        {
            return false;
        }

        // Checks both sheets and returns true if the running ID is an Operation row in either of
        // them.
        for(int i = 0; i < 2; ++i)
        {
            if(!TableDataListIdx[i].ContainsKey(ExecTutorialID))
            {
                continue;
            }
            var idx = TableDataListIdx[i][ExecTutorialID];
            var data = TableDataList[i][idx];

            if(data.Type == Type.Operation)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The Must sheet wins if an ID appears in both sheets. An ID found in neither reads as NotRun.
    /// </summary>
    public ScenarioMan.FlagProgress GetFlagProgress(string id)
    {
        for(int i = 0; i < 2; ++i)
        {
            if(TutorialFlags[i].ContainsKey(id))
            {
                return TutorialFlags[i][id];
            }
        }

        return ScenarioMan.FlagProgress.NotRun;
    }

    /// <summary>
    /// Updates and saves the flag in every sheet that holds the ID. An unknown ID changes nothing.
    /// </summary>
    public void ChangeFlagState(string id, ScenarioMan.FlagProgress prog)
    {
        for(int i = 0; i < 2; ++i)
        {
            if(!TableDataListIdx[i].ContainsKey(id))
            {
                continue;
            }

            TutorialFlags[i][id] = prog;
            SaveTutorialFlag(i, id);
        }
    }

    /// <summary>
    /// Returns true when the current required step starts now: the tutorial has not ended, the step
    /// is not completed, and its conditions hold. The step becomes ExecTutorialID, is flagged
    /// Running, and for text steps its lines are loaded.
    /// </summary>
    public bool CheckInprogStartProc()
    {
        if(IsTutorialEnd)
        {
            return false;
        }

        //インポグのIDが完了済みなら無視
        if(GetFlagProgress(InprogressID) == ScenarioMan.FlagProgress.Completed)
        {
            // When the number taken from the end of the completed ID equals 241, IsTutorialEnd is
            // set so that later calls return at once.
            int stepNum = InprogressID.SubStringLast(3).ToInt();
            if(stepNum == 241)
            {
                IsTutorialEnd = true;
            }

            return false;
        }

        var tutoData = GetTableData(InprogressID);
        if(!IsMeetOccurs(tutoData))
        {
            return false;
        }

        ExecTutorialID = InprogressID;
        ChangeFlagState(InprogressID, ScenarioMan.FlagProgress.Running);

        // テキストのタイプなら
        if(tutoData.Type == Type.Text)
        {
            LoadTutoTextData(tutoData.TextID);
        }

        return true;
    }

    /// <summary>
    /// Builds the gallery tutorial ID from the character number; for example, character 0 gives
    /// tuto1_1000. Unlike required steps, this one is flagged Completed as soon as it starts.
    /// </summary>
    public bool CheckGalleryTutorial()
    {
        int i = MainSystem.Ins.CharacterNoNow + 1;
        var galleryTutoID = "tuto" + i.ToString() + "_1000";

        //ギャラリーチュートリアルが完了済みなら無視
        if(GetFlagProgress(galleryTutoID) == ScenarioMan.FlagProgress.Completed)
        {
            return false;
        }

        var tutoData = GetTableData(galleryTutoID);
        if(!IsMeetOccurs(tutoData))
        {
            return false;
        }

        ExecTutorialID = galleryTutoID;
        ChangeFlagState(galleryTutoID, ScenarioMan.FlagProgress.Completed);

        // テキストのタイプなら
        if(tutoData.Type == Type.Text)
        {
            LoadTutoTextData(tutoData.TextID);
        }

        return true;
    }

    /// <summary>
    /// Ends the running step: unlocks its function and flags it Completed. If it was the current
    /// required step, it also moves InprogressID to the next row and saves that index.
    /// </summary>
    public void CheckTutoEndProc()
    {
        var tutoData = GetTableData(ExecTutorialID);
        ReleaseFunction(tutoData.ReleaseFunction);

        ChangeFlagState(ExecTutorialID, ScenarioMan.FlagProgress.Completed);

        if(ExecTutorialID == InprogressID)
        {
            if(TableDataListIdx[(int)SheetType.Must].ContainsKey(ExecTutorialID))
            {
                int idx = TableDataListIdx[(int)SheetType.Must][ExecTutorialID] + 1;
                // The clamp keeps the last row current after it finishes. For example, with 10
                // rows, finishing row 9 gives 10, which is clamped back to 9.
                idx = Mathf.Clamp(idx, 0, TableDataList[(int)SheetType.Must].Count - 1);
                InprogressID = TableDataList[(int)SheetType.Must][idx].ID;

                var saveData = SaveDataManager.I.GetSaveData<Save.Tutorial>();
                saveData.TutorialIndex = idx;
                SaveDataManager.I.SetSaveData(saveData);
            }
        }

        // Clearing the lines and the running ID makes IsExecTutorialOperationType return false
        // until the next start.
        TextDataList.Clear();
        ExecTutorialID = string.Empty;
    }

    // 発生条件
    public bool IsMeetOccurs(TutorialTableData data)
    {
        // Every non-empty condition must hold, and the first one that fails returns false.
        if(data.TermDispScene != string.Empty)
        {
            // Only the scene at the front of the history is compared.
            if(MainSystem.Ins.SceneHistory.front() != data.TermDispScene)
            {
                return false;
            }
        }

        if(data.TermTutorialID != string.Empty)
        {
            if(GetFlagProgress(data.TermTutorialID) != ScenarioMan.FlagProgress.Completed)
            {
                return false;
            }
        }

        if (data.TermScenarioID != string.Empty)
        {
            if (ScenarioMan.Ins.GetFlagState(data.TermScenarioID) != data.TermScenarioProg)
            {
                return false;
            }
        }

        if(data.TermMonitorQuestID != string.Empty)
        {
            if(!MonitorQuestMan.Ins.IsComplete(data.TermMonitorQuestID))
            {
                return false;
            }
        }

        if (data.TermGetItemID != string.Empty)
        {
            // The item condition passes only when the held count is not zero.
            if (ItemMan.Ins.IsHaveCountZero(data.TermGetItemID))
            {
                return false;
            }
        }

        if(data.TermTopicID != string.Empty)
        {
            if(TopicMan.Ins.GetTopicState(data.TermTopicID) != data.TermTopicState)
            {
                return false;
            }
        }

        // Any row with text in the unique-condition column never passes here.
        if(data.TermUnique != string.Empty)
        {
            return false;
        }

        return true;
    }

    //チュートリアル全終了
    public void FinishedTutorial()
    {
        // The guard makes saving and unlocking happen only once.
        if(IsTutorialEnd)
        {
            return;
        }
        IsTutorialEnd = true;
        InitTutorialEnd();
    }

    private void InitTutorialEnd()
    {
        SaveEndTutorial();
        // Unlocks menu function values 0 to 6 by casting the loop index.
        for(int i = 0; i < 7; ++i)
        {
            MenuFuncMan.Ins.ChangeMenuFuncState((MenuFuncMan.MenuFunction)i, MenuFuncMan.FuncState.UnLock);
        }
    }

    // 保存
    private void SaveEndTutorial()
    {
        var saveData = SaveDataManager.I.GetSaveData<Save.Tutorial>();
        saveData.IsTutorialEnd = true;
        SaveDataManager.I.SetSaveData(saveData);
    }

    /// <summary>
    /// Writes the flag into the sheet's save array at the ID's dictionary position.
    /// </summary>
    private void SaveTutorialFlag(int idx, string id)
    {
        var saveData = SaveDataManager.I.GetSaveData<Save.Tutorial>();
        var targetDic = TutorialFlags[idx];
        int arrayIdx = targetDic.KeyToIndex(id);
        int progress = (int)TutorialFlags[idx][id];
        // Keeps the stored value within the three FlagProgress values read back by
        // SetTutoTableData.
        progress = Mathf.Clamp(progress, 0, 2);

        saveData.TutorialFlags[idx].SetCount(arrayIdx, progress);
        SaveDataManager.I.SetSaveData(saveData);
    }

    // テーブル設定
    private void SetTutoTableData()
    {
        // For each sheet, every line of the table becomes one row. Columns are read in a fixed
        // order, and label-only columns are skipped by bumping elemCount.
        for(int sheetIdx = 0; sheetIdx < (int)SheetType.Num; ++sheetIdx)
        {
            TableDataList[sheetIdx] = new List<TutorialTableData>();

            string filePath = GetTablePath((SheetType)sheetIdx);
            Stream stream = TextAssetUtility.OpenStream(filePath);

            using(StreamReader sr = new StreamReader(stream))
            {
                while(!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    string[] s = line.Split(',');
                    int elemCount = 0;

                    TutorialTableData tutoData = new TutorialTableData();

                    tutoData.ID = s[elemCount++];
                    ++elemCount;    // キャラクター名

                    // Unrecognised type labels become Num, which matches neither the Text nor the
                    // Operation checks.
                    switch(s[elemCount++])
                    {
                        case "説明": tutoData.Type = Type.Text; break;
                        case "操作": tutoData.Type = Type.Operation; break;
                        default: tutoData.Type = Type.Num; break;
                    }

                    tutoData.TextID = s[elemCount++];

                    // There are always five button-name columns, with empty strings where a button
                    // is absent.
                    tutoData.ButtonName = new string[5];
                    for(int buttnNameIdx = 0; buttnNameIdx < 5; ++buttnNameIdx)
                    {
                        tutoData.ButtonName[buttnNameIdx] = s[elemCount++];
                    }

                    // Any text in this column sets IsUnlockTerm, and the following column holds
                    // the term text.
                    if(s[elemCount++] != string.Empty)
                    {
                        tutoData.IsUnlockTerm = true;
                    }
                    else
                    {
                        tutoData.IsUnlockTerm = false;
                    }

                    tutoData.UnlockTerm = s[elemCount++];

                    // 区切り
                    tutoData.TermDispScene = s[elemCount++];
                    tutoData.TermTutorialID = s[elemCount++];
                    tutoData.TermScenarioID = s[elemCount++];
                    ++elemCount;    // シナリオ名

                    // Unknown labels, including empty ones, fall back to NotRun. In that case
                    // IsMeetOccurs requires the scenario to be not run.
                    switch(s[elemCount++])
                    {
                        case "完了": tutoData.TermScenarioProg = ScenarioMan.FlagProgress.Completed; break;
                        case "発生": tutoData.TermScenarioProg = ScenarioMan.FlagProgress.Running; break;
                        default: tutoData.TermScenarioProg = ScenarioMan.FlagProgress.NotRun; break;
                    }

                    tutoData.TermMonitorQuestID = s[elemCount++];
                    tutoData.TermGetItemID = s[elemCount++];
                    ++elemCount;    // アイテム名
                    tutoData.TermTopicID = s[elemCount++];
                    ++elemCount;    // トピック名

                    switch (s[elemCount++])
                    {
                        case "完了": tutoData.TermTopicState = TopicMan.TopicState.Complete; break;
                        case "取得": tutoData.TermTopicState = TopicMan.TopicState.Get; break;
                        default: tutoData.TermTopicState = TopicMan.TopicState.Num; break;
                    }

                    tutoData.TermUnique = s[elemCount++];

                    // The labels map to menu functions. Anything else, including an empty cell,
                    // becomes Num, which means nothing is unlocked.
                    switch(s[elemCount++])
                    {
                        case "監視": tutoData.ReleaseFunction = MenuFuncMan.MenuFunction.Monitor; break;
                        case "メッセージ": tutoData.ReleaseFunction = MenuFuncMan.MenuFunction.Message; break;
                        case "散策": tutoData.ReleaseFunction = MenuFuncMan.MenuFunction.Adventure; break;
                        case "時間進行（第一段階）": tutoData.ReleaseFunction = MenuFuncMan.MenuFunction.TimeNoGift; break;
                        case "時間進行（第二段階）": tutoData.ReleaseFunction = MenuFuncMan.MenuFunction.TimeWithGift; break;
                        case "面会申請": tutoData.ReleaseFunction = MenuFuncMan.MenuFunction.Visit; break;
                        case "妄想ミニゲーム": tutoData.ReleaseFunction = MenuFuncMan.MenuFunction.Dream; break;
                        default: tutoData.ReleaseFunction = MenuFuncMan.MenuFunction.Num; break;
                    }

                    TableDataList[sheetIdx].Add(tutoData);
                }
            }

            TableDataListIdx[sheetIdx] = new Dictionary<string, int>();
            TutorialFlags[sheetIdx] = new Dictionary<string, ScenarioMan.FlagProgress>();

            // The index and flags are built after reading, so positions follow file order. A
            // duplicate ID makes Dictionary.Add throw.
            for(int idx = 0; idx < TableDataList[sheetIdx].Count; ++idx)
            {
                TableDataListIdx[sheetIdx].Add(TableDataList[sheetIdx][idx].ID, idx);

                var saveData = SaveDataManager.I.GetSaveData<Save.Tutorial>();
                int progress = saveData.TutorialFlags[sheetIdx].GetCount(idx);
                // Saved values outside 0 to 2 are clamped before being cast to FlagProgress.
                progress = Mathf.Clamp(progress, 0, 2);
                TutorialFlags[sheetIdx].Add(TableDataList[sheetIdx][idx].ID, (ScenarioMan.FlagProgress)progress);
            }
        }
    }

    /// <summary>
    /// For example, character 0 with Must gives Data/06Tutorial/TutorialTable1_tuto1_0_S, and the
    /// Optional sheet ends in _1_S instead.
    /// </summary>
    private string GetTablePath(SheetType sheetType)
    {
        string path = "Data/06Tutorial/" + "TutorialTable";
        path += (MainSystem.Ins.CharacterNoNow + 1);
        path += "_tuto";
        path += (MainSystem.Ins.CharacterNoNow + 1);

        if(sheetType == SheetType.Must)
        {
            return path + "_0_S";
        }
        else
        {
            return path + "_1_S";
        }
    }

    /// <summary>
    /// The first seven characters of the text ID choose the file and the rest is the row ID; for
    /// example, tuto1_0005 reads file tuto1_0_S and row 005. Lines are collected from the matching
    /// row up to the next row with a non-empty first column, so continuation rows with an empty ID
    /// belong to the same step.
    /// </summary>
    private void LoadTutoTextData(string id)
    {
        string path = id.Substring(0, 7) + "_S";        // チュートリアルID縛りしたやつファイルパス
        string textID = id.Substring(7);                // チュートリアルIDのテキストIDだけ抽出
        bool isGet = false;

        int offset = MainSystem.Ins.CharacterNoNow;     // プレイ中のキャラクター(ファイル名整形時のオフセット)

        Stream stream = TextAssetUtility.OpenStream("Data/06Tutorial/" + "TutorialTable" + (offset + 1) + "_" + path);

        using(StreamReader sr = new StreamReader(stream))
        {
            while(!sr.EndOfStream)
            {
                string line = sr.ReadLine();
                string[] s = line.Split(',');
                int elemCount = 0;

                if(isGet && s[0] != string.Empty)       // 情報取得済み & IDの項目が空でないなら終了
                {
                    break;
                }

                if(!isGet && s[0] != textID)            // 未取得 & IDが違うなら次の列
                {
                    continue;
                }

                isGet = true;

                TutorialTextData textData = new TutorialTextData();

                textData.ID = s[elemCount++];
                ++elemCount;    // キャラクター名

                switch(s[elemCount++])
                {
                    case "上": textData.SaboPosition = SaboPosition.Upper; break;
                    case "中": textData.SaboPosition = SaboPosition.Middle; break;
                    case "下": textData.SaboPosition = SaboPosition.Lower; break;
                    default: textData.SaboPosition = SaboPosition.Num; break;
                }

                textData.Text = s[elemCount++];

                if(s[elemCount++] == "終了")
                {
                    textData.IsEnd = true;
                }
                else
                {
                    textData.IsEnd = false;
                }

                TextDataList.Add(textData);
            }
        }
    }

    /// <summary>
    /// Num stands for no function, so rows without one leave the menu untouched.
    /// </summary>
    private void ReleaseFunction(MenuFuncMan.MenuFunction menuFunc)
    {
        if(menuFunc == MenuFuncMan.MenuFunction.Num)
        {
            return;
        }
        MenuFuncMan.Ins.ChangeMenuFuncState(menuFunc, MenuFuncMan.FuncState.UnLock);
    }
}
