#define DEFINE_RELEASE

using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

//==========================================================================================
// シナリオ文生成マネージャ
//==========================================================================================
public class ScenarioMan : InitSingleton<ScenarioMan>
{
    public enum Type
    {
        Auto,
        Advent,
        Visit,
        Monitor,
        NextNotice,

        NONE,
    };

    public enum Command
    {
        AutoOccurs,
        ManualOccurs,
        AutoRequest,
        Ending,
        SPAreaDelete,

        Num,
    };

    public enum SheetName
    {
        Must,
        Option,

        Num,
    };

    public enum FlagProgress
    {
        NotRun,
        Running,
        Completed,

        Num,
    };

    // シナリオ表の1行分のデータ
    public struct ScenarioTableData
    {
        public string                   ID;
        public Type                     Type;
        public bool                     IsMustIcon;
        public string                   DeleteMustID;
        public AdventureMan.Area        EventArea;
        public bool                     EventIsMyRoom;
        public string                   EventID;
        public string                   VisitID;
        public Command                  Command;
        public float                    TermIntimacy;
        public bool[]                   TermTimeZone;
        public string                   TermTopicID;
        public string                   GetTopicID;
        public string                   GetItemID;
        public AdventureMan.Area[]      OpenArea;
        public string                   GetStillID;
        public string                   AppearRangeID;
        public List<string>             AppearOptionID;
    }

#if	DEFINE_RELEASE	//Releaseの場合のみdefineの有効化です。

	#region プロパティ

	public     List< List<ScenarioTableData>>      DataList;                                               // 全シナリオリスト

    public     Dictionary<string, FlagProgress>[]  ScenarioFlags               { get; private set; }       // シナリオ進行状態管理フラグ
    public     Dictionary<string, int>[]           TableDataListIdx;                                       // 文字列とDataList要素のインデックスの連想リスト

    public     string                              InProgressID                { get; private set; }       // 次に進行するシナリオのID
    public     string                              InProgressRange             { get; private set; }       // 現在のシナリオの再生範囲ID
    public     string                              ExecutionID                 { get; private set; }       // 再生中のシナリオのID


    public     float                               ShortIntimacyPoint          { get; private set; }       // 短期親密度ゲージ

    public     string                              LoadScenarioEventID         { get; private set; }       // 自動再生のイベントID

    public     ScenarioTableData                   ReserveAutoEventData        { get; private set; }       // 雑談開始地点で自動発生の予約イベント

    public     bool                                IsRunMonitorEvent           { get; private set; }       // 監視イベント再生フラグ

    public     bool                                IsReserveTrailer            { get; private set; }       // 次回予告予約フラグ


    // それ以外
    private    List<string>                        OptionReserveList;                                      // シナリオ終了時オプション項目再生予定リスト

    private    bool                                _IsNextNotice;                                          // 次回予告再生可能フラグ
    private    bool                                _IsMonitorEventID;										// 監視イベント時間管理フラグ

    private    readonly int                        MAX_INTIMACY                = 15;                       // 最大短期親密度 

    private    static Dictionary<string, int>      _ep1TableDataListIdxBase    = null;
    private    static Dictionary<string, int>      _ep2TableDataListIdxBase    = null;


	#endregion

	// ---------------------------------------------------
	// Awake
	// ---------------------------------------------------
	public void Awake()
    {
        // シーンまたがりで複数生成されない対応
        if (this != Singleton<ScenarioMan>.Ins)
        {
            Destroy(this.gameObject);
            return;
        }

        MemberReset();
    }

    // ---------------------------------------------------
    // メンバ初期化
    // ---------------------------------------------------
    private void MemberReset()
    {
        // リストの初期化
        DataList                    = new List<List<ScenarioTableData>>();
        ScenarioFlags               = new Dictionary<string, FlagProgress> [2];
        TableDataListIdx            = new Dictionary<string, int>[2];

        // 変数初期化
        InProgressRange             = string.Empty;
        ShortIntimacyPoint          = 0.0f;
        LoadScenarioEventID         = string.Empty;
        ReserveAutoEventData        = new ScenarioTableData();

        _IsMonitorEventID           = false;
        IsRunMonitorEvent           = false;
        IsReserveTrailer            = false;

        OptionReserveList           = new List<string>();
    }

    // ---------------------------------------------------
    // シーンインスタンスから初めて呼ばれる
    // ---------------------------------------------------
    public override void OnTriggerInitialize()
    {
        MemberReset();

        SetDatData();

        LoadForSaveData();
    }

    // ---------------------------------------------------
    // データのセーブされているシナリオのロード
    // ---------------------------------------------------
    private void LoadForSaveData()
    {
        Save.Scenario saveData  = SaveDataManager.I.GetSaveData<Save.Scenario>();

        if( !string.IsNullOrEmpty( saveData.ScenarioID ))
        {
            InProgressID        = saveData.ScenarioID;
        }
        else
        {
            // データがまっさらなら、選択キャラごとのスタートIDに設定する
            InProgressID        = ( Singleton< MainSystem >.Ins.CharacterNoNow == 0 ) ? "ev1_0000" : "ev2_0000";
        }

        ShortIntimacyPoint      = saveData.IntimacyPoint;
        InProgressRange         = saveData.InProgressRange;

        _IsNextNotice           = saveData.IsNextNoticePlay;
    }

    // ---------------------------------------------------
    // Update
    // ---------------------------------------------------
    private void Update()
    {
    }

    //==========================================================================================
    // 公開メソッド
    //==========================================================================================
    // ---------------------------------------------------
    // シナリオ完了の状態を進行中に更新
    // ---------------------------------------------------
    public void ProgressFlagRunning(string id)
    {
        int         sheetNo         = (int) SheetName.Must;       //  0 : 必須 / 1 : オプション

        if (! TableDataListIdx[sheetNo].ContainsKey(id))
        {
            return;
        }

        ScenarioFlags[sheetNo][id]  = FlagProgress.Running;

        SaveScenarioFlag(sheetNo, id);
    }

    // ---------------------------------------------------
    // シナリオ完了の状態を更新
    // ---------------------------------------------------
    public void ProgressFlagComplete(string id)
    {
        int         sheetNo         = (int) SheetName.Must;       //  0 : 必須 / 1 : オプション

        if (! TableDataListIdx[sheetNo].ContainsKey(id))
        {
            return;
        }

        ScenarioFlags[sheetNo][id] = FlagProgress.Completed;
        SaveScenarioFlag(sheetNo, id);

        Singleton<TopicMan>.Ins.NoticeUpdateScenarioIntimacy();
    }

    // ---------------------------------------------------
    // 再生IDの状態を取得
    // ---------------------------------------------------
    public FlagProgress GetFlagState()
    {
        return ScenarioFlags[(int)SheetName.Must][InProgressID];
    }

    public FlagProgress GetFlagState(string id)
    {
        return ScenarioFlags[(int)SheetName.Must][id];
    }

    // ---------------------------------------------------
    // シナリオリストから指定したデータを返す
    // ---------------------------------------------------
    public ScenarioTableData GetTableData(string id, SheetName sheet = SheetName.Must)
    {
        if (sheet == SheetName.Num)
        {
            sheet = GetSheetName(id);
        }

        if (sheet != SheetName.Num)
        {
            for (int i = 0; i < DataList[(int)sheet].Count; i++)
            {
                if (DataList[(int)sheet][i].ID == id)
                {
                    return DataList[(int)sheet][i];
                }
            }
        }

        return new ScenarioTableData();
    }

    // ---------------------------------------------------
    // 指定した文章IDがどちらのシートに所属しているか返す
    // ---------------------------------------------------
    public SheetName GetSheetName(string id)
    {
        for (int i = 0; i < ( int) SheetName.Num; i++)
        {
            if (TableDataListIdx[i].ContainsKey(id))
            {
                return (SheetName)i;
            }
        }

        return SheetName.Num;
    }

    // ---------------------------------------------------
    // シナリオ再生IDの更新
    // ---------------------------------------------------
    public void SetInProgressID(string id, bool isNotContinue = false)
    {
        if( IsEndingScenario() )
        {
            EndEndingScene();
            id = "ev1_0695";      // エンディングシナリオを終えたらev1_0695を再生する
        }

        InProgressID        = id;

        Save.Scenario saveData  = SaveDataManager.I.GetSaveData<Save.Scenario>();
        saveData.ScenarioID     = id;

        SaveDataManager.I.SetSaveData<Save.Scenario>(saveData);

        Save.SystemData sysData = SaveDataManager.I.GetSaveData<Save.SystemData>();

        ScenarioTableData  data = GetTableData(id, SheetName.Must);
        if (MainSystem.CurrentChara == UIDef.Chara.Haruto)
        {
            // チュートリアル終了の切り替え
            if (InProgressID == "ev1_0023")
            {
                SaveEndTutorial();
            }
        }

        SaveDataManager.I.SetSaveData<Save.SystemData>(sysData);

        CheckTutorialEnd();

        // 表示モードの切り替え
        if (SysDef.IsWaitMode(InProgressID))
        {
            Singleton<MainSystem>.Ins.SetScenarioState(SysDef.ScenarioState.WAIT);
        }
        else if (SysDef.IsEndlessMode(InProgressID))
        {
            Singleton<MainSystem>.Ins.SetScenarioState(SysDef.ScenarioState.ENDLESS);
        }
        else
        {
            Singleton<MainSystem>.Ins.SetScenarioState(SysDef.ScenarioState.NORMAL);
        }

        if (!isNotContinue && (data.Command != Command.Ending))
        {
            SaveDataManager.I.SaveScenarioChange();
        }

        Singleton<ScenarioParamMan>.Ins.UpdateParameter();
    }

    // ---------------------------------------------------
    // 指定した文章IDとの差を取得
    // ---------------------------------------------------
    public int GetDiffScenarioIdx(string id)
    {
        return GetDiffScenarioIdx(InProgressID, id);
    }
    // 指定した２文章IDとの差を取得
    public int GetDiffScenarioIdx(string baseID, string compID)
    {
        if (! (TableDataListIdx[(int)SheetName.Must].ContainsKey(baseID)
         && TableDataListIdx[(int)SheetName.Must].ContainsKey(compID)))
        {
            return -99;
        }

        return TableDataListIdx[(int)SheetName.Must][compID] - TableDataListIdx[(int)SheetName.Must][baseID];
    }
    
    // ---------------------------------------------------
    // 指定した文章IDと現在のシナリオ再生IDとの位置関係を返す
    // ---------------------------------------------------
    public int GetDiffScenarioVisit(string id)
    {
        if (TableDataListIdx[(int)SheetName.Must] == null)
        {
            return 1;       //訪問済みではない
        }

        if (! TableDataListIdx[(int)SheetName.Must].ContainsKey(id))
        {
            return 1;       //訪問済みではない
        }

        List<string>    anotherMudExectionID    = new List<string>();

        // 同じ訪問イベントは誤って直前IDとして認識しないようにする
        int             tableDataListIdx        = DataList[(int)SheetName.Must].FindIndex(d => d.ID == id);

        for (int i = 0; i < 10; i ++)
        {
            int             searchIdx           = tableDataListIdx - 1 - i;

            if( searchIdx < 0 )
            {
                break;
            }

            if (searchIdx >= DataList[(int)SheetName.Must].Count)
            {
                continue;
            }

            if (DataList[(int) SheetName.Must][searchIdx].Type == Type.Visit)
            {
                // 大イベントを検出したら探索終了
                break;  
            }

            if (DataList[(int)SheetName.Must][searchIdx].Type == Type.NextNotice)
            {
                // 次回予告でも探索終了
                break;  
            }

            anotherMudExectionID.Add(DataList[(int)SheetName.Must][searchIdx].ID);
        }

        int             currentID               = Utility.ParseInt( InProgressID.Substring( 5 , 3 ) );
        for (int i = 0; i < anotherMudExectionID.Count; i++)
        {
            int         anotherID               = Utility.ParseInt( anotherMudExectionID[i].Substring( 5 , 3 ) );

            if( anotherID == currentID )  
            {
                return 0;   // 訪問済みである
            }
        }

        // 離れている数を返す
        int             compareID               = Utility.ParseInt( id.Substring( 5 , 3 ) );
        
        // 前にある
        if( compareID - currentID      < 0 )
        {
            return -1;
        }
        // 後にある
        if( compareID - currentID      > 0 )
        {
            return 1;
        }
        // 同位置である
        return 0;
    }

    // ---------------------------------------------------
    // 現在の親密度の更新
    // ---------------------------------------------------
    public void AddShortIntimacy(float point)
    {
        ShortIntimacyPoint = Mathf.Clamp(ShortIntimacyPoint + point, 0.0f, MAX_INTIMACY);
        Singleton<TopicMan>.Ins.NoticeUpdateScenarioIntimacy();
        SaveIntimacyPoint();
    }

    // ---------------------------------------------------
    // 親密度ゼロ化
    // ---------------------------------------------------
    public void ResetShortIntimacy()
    {
        ShortIntimacyPoint = 0.0f;
        SaveIntimacyPoint();
    }

    // ---------------------------------------------------
    // 解放条件判定
    // ---------------------------------------------------
    public void CheckRunningTerm(bool isAfterAdv, bool isEndTopic = false)
    {
        int     ExecutionCount  = CalcIDRange();

        for (int i = 0; i <= ExecutionCount; i++)
        {
            int             indexNo         = TableDataListIdx[( int)SheetName.Must][InProgressID] + i;
            string          id              = DataList[(int)SheetName.Must][indexNo].ID;

            if (GetFlagState(id) != FlagProgress.NotRun)
            {
                continue;
            }

            ScenarioTableData   data        = GetTableData(id);

            if( data.ID == null )
            {
                continue;
            }

            //話題カテゴリ完了によるイベント開始処理では訪問と散策以外は弾く
            if( isEndTopic && ( data.Type != Type.Visit )   && ( data.Type != Type.Advent ))
            {
                continue;
            }

            if (ShortIntimacyPoint < data.TermIntimacy)
            {
                // 親密度条件を満たさない
                continue;
            }

            // 訪問以外は時間帯の条件がある
            if (data.Type != Type.Visit && !data.TermTimeZone[(int) Singleton<MainSystem>.Ins.TimeZoneNow])
            {
                continue;
            }

            if (data.TermTopicID != string.Empty)
            {
                if (Singleton<TopicMan>.Ins.GetTopicState(data.TermTopicID) != TopicMan.TopicState.Complete)
                {
                    // 話題条件を満たさない
                    continue;
                }
            }

            if (data.EventIsMyRoom)
            {
                // 散策後に放課後に実行しないと再生したイベントが途中で終わってしまう
                if (isAfterAdv)
                {
                    if (Singleton<MainSystem>.Ins.TimeZoneNow == MainSystem.TimeZone.Afternoon)
                    {
                        continue;
                    }
                }
            }

            // 解除条件を満したのでデータを設定する
            ProcOccurScenarioEvent(data);
        }
    }
    // ---------------------------------------------------
    // 散策地自動イベント再生
    // ---------------------------------------------------
    public bool CheckReserveAutoEvent()
    {
        if (!ReserveAutoEventData.ID.HasValue())
        {
            return false;
        }

        CheckEventStartProc(ReserveAutoEventData.ID, Type.Auto);

        SetLoadScenarioEventID( ReserveAutoEventData.EventID );
        SceneMan.Change(SceneMan.Scene.Adventure);

        ReserveAutoEventData    = new ScenarioTableData();
        
        return true;
    }

    // ---------------------------------------------------
    // シナリオ開始時の処理
    // ---------------------------------------------------
    public void CheckEventStartProc(string id, Type type)
    {
        switch (type)
        {
        case Type.Auto:
        case Type.Monitor:
            ExecutionID = id;
            break;

        case Type.Advent:
            ExecutionID = GetIDFromAdvID(id);
            break;

        case Type.Visit:
            ExecutionID = GetIDFromVisitID(id);
            break;
        }
    }

    // ---------------------------------------------------
    // シナリオ終了時の処理
    // ---------------------------------------------------
    public void CheckEventEndProc( bool isFlag = true )
    {
        ScenarioTableData   data    = GetTableData( ExecutionID, SheetName.Num );

        ProcScenarioEndGet(data);

        if (data.Type == Type.Visit)
        {
            ResetShortIntimacy();
        }

        ProgressFlagComplete(data.ID);
        ExecutionID                 = string.Empty;
        SetLoadScenarioEventID( string.Empty );
        SaveIsCategoryEvenPlay( false );

        // オプションシートの場合は早期リターンする
        if (!IsMust(data.ID))
        {
            return;
        }

        // イベント終了に伴い、監視フラグをリセットする
        _IsMonitorEventID = false;
        IsRunMonitorEvent = false;

        if (InProgressRange != string.Empty)
        {
            int         ExecutionCount  = CalcIDRange();

            for (int i = 0; i <= ExecutionCount; i++)
            {
                int             indexNo = TableDataListIdx[(int)SheetName.Must][InProgressID] + i;
                string          id      = DataList[(int)SheetName.Must][indexNo].ID;

                if (GetFlagState(id) != FlagProgress.Completed)
                {
                    return; 
                }
            }        
        }

        // 必須行の処理が終わっていれば 次のシナリオを設定
        SetNextScenario(data.Type, isFlag);
    }

    // ---------------------------------------------------
    // 監視イベントの監視
    // ---------------------------------------------------
    public void CheckMonitorEvent()
    {
        // 必要な状態ではないのでスキップ
        if (!_IsMonitorEventID)
        {
            return;
        }

        ScenarioTableData       data = GetTableData(ExecutionID, SheetName.Num);

        IsRunMonitorEvent = data.TermTimeZone[(int)Singleton<MainSystem>.Ins.TimeZoneNow];
    }

    // ---------------------------------------------------
    // 次のシナリオが発生するなら、再生IDを更新する
    // ---------------------------------------------------
    public void SetNextScenario(Type type = Type.NONE, bool isFlag = true)
    {
        // オブジェクトを片付ける
        Singleton<AdventureMan>.Ins.ResetScenarioEvent();

        ProcScenarioAllEnd();

        string                      seekName    = InProgressID;

        if (InProgressRange != string.Empty)
        {
            seekName                                = InProgressRange;
        }

        int                 index               = TableDataListIdx[(int)SheetName.Must][seekName] + 1;
        InProgressRange                             = GetTableData(InProgressID).AppearRangeID;

        SetInProgressID(DataList[(int)SheetName.Must][index].ID);

        // 次に発生するシナリオの最初から確認
        if ((isFlag && (type == Type.Monitor))
            || (type == Type.NONE)
            || (type == Type.Advent)
        )
        {
            CheckRunningTerm(false);
        }

        SaveInProgressRange();
        ProcEPNowNoUpdate();

        // 話題の整理
        Singleton<TopicMan>.Ins.UpdateSelectList(true);
    }

    // ---------------------------------------------------
    // エンディングシナリオが再生されているか調べる
    // ---------------------------------------------------
    public bool IsEndingScenario()
    {
        if( GetTableData( InProgressID ).Command == Command.Ending )
        {
            return true;
        }

        return false;
    }

    // ---------------------------------------------------
    // エンドレスモードが発動しているか調べる
    // ---------------------------------------------------
    public bool IsEndlessMode()
    {
        return SysDef.IsEndlessMode( InProgressID );
    }

    // ---------------------------------------------------
    // 発生時処理
    // ---------------------------------------------------
    public bool CheckCommandProc(bool isManual)
    {
        ScenarioTableData       data                    = GetTableData(InProgressID);

        if (data.Command == Command.Num)
        {
            return false;
        }
            
        if (data.Command == Command.AutoOccurs || data.Command == Command.ManualOccurs)
        {
            if (data.Type == Type.Auto)
            {
                if (isManual == false && data.Command == Command.ManualOccurs)
                {
                    return false;
                }

                ProcOccurScenarioEvent(data);

                CheckReserveAutoEvent();
            }
        }
        else if (data.Command == Command.AutoRequest)
        {
            ProcOccurScenarioEvent(data);

            Singleton<VisitTableMan>.Ins.RequestVisit(data.VisitID);
            Singleton<MainSystem>.Ins.ProgressTimeZone(false);

            if (Singleton<VisitTableMan>.Ins.IsNowRequestVisit())
            {
                Singleton<VisitTableMan>.Ins.StartRequestVisit();
            }
        }
        else if (data.Command == Command.Ending)
        {
            int                 endingIdx           = 0;

            for (int i = 0; i < 3; i ++)
            {
                if( Singleton<MainSystem>.Ins.IsTop( ( MainSystem.EndingPoint) i ))
                {
                    endingIdx                       = i;
                    break;
                }
            }

            int                 nextCalcIdx         = TableDataListIdx[(int)SheetName.Must][InProgressID];
                                nextCalcIdx         += endingIdx;

            ScenarioTableData   next                = DataList[(int)SheetName.Must][nextCalcIdx];

            InProgressID                            = next.ID;
            CheckEventStartProc( next.VisitID , data.Type );

            data                                    = GetTableData( InProgressID );
            ProcOccurScenarioEvent( data );

            Singleton<VisitTableMan>.Ins.RequestVisit( data.VisitID );
            int                 skipNum             = 3 - (int) Singleton<MainSystem>.Ins.TimeZoneNow;

            for (int i = 0; i < skipNum; i++)
            {
                Singleton<MainSystem>.Ins.ProgressTimeZone(false);
            }

            if (Singleton<VisitTableMan>.Ins.IsNowRequestVisit())
            {
                Singleton<VisitTableMan>.Ins.StartRequestVisit();
            }
        }
        else if (data.Command == Command.SPAreaDelete )
        {
            Debug.Log("ScenarioMan::特殊散策地削除コマンド実行");
            if ( Singleton<MainSystem>.Ins.CharacterNoNow == 0)
            {
                Singleton<AdventureMan>.Ins.ResetAreaVisitNum( AdventureMan.Area.WindCape );
            }
            return false;
        }

        return true;
    }

    // ---------------------------------------------------
    // 面会IDから文章変数取得
    // ---------------------------------------------------
    public string GetIDFromVisitID(string visitID)
    {
        string      result  = string.Empty;

        foreach (ScenarioTableData data in DataList[(int)SheetName.Must])
        {
            if (data.VisitID == visitID)
            {
                result = data.ID;
                break;
            }
        }

        return result;
    }

    // ---------------------------------------------------
    // 散策地IDから文章変数取得
    // ---------------------------------------------------
    public string GetIDFromAdvID(string advID)
    {
        string      result  = string.Empty;

        foreach (List<ScenarioTableData> dataList in DataList)
        {
            foreach( ScenarioTableData data in dataList )
            {
                if (data.EventID == advID)
                {
                    result = data.ID;
                    return result;
                }
            }
        }

        return result;
    }

    // ---------------------------------------------------
    // 再生IDがシナリオシートにあるかの判定
    // ---------------------------------------------------
    public bool IsMust(string id)
    {
        return TableDataListIdx[(int)SheetName.Must].ContainsKey(id);
    }

    // ---------------------------------------------------
    // エピソードジャンプしたときのイベントIDの更新
    // ---------------------------------------------------
    public void SetLoadScenarioEventID( string id )
    {
        LoadScenarioEventID = id;

        Singleton<AdventureMan>.Ins.SetLoadEventID( id );
    }

    // ---------------------------------------------------
    // インゲームのワーニングモードで、かつエピ進行時に制限がかかっている月である時、ノーマルモードへ移行する
    // ---------------------------------------------------
    public bool CheckNextScenarioInWaitMode()
    {
        if( Singleton<MainSystem>.Ins.GetScenarioState() != SysDef.ScenarioState.WAIT )
        {
            return false;
        }

        UIDef.Episode   episode     = Singleton< MainSystem >.Ins.GetCurrentEpisode();
        episode     = episode + 1;
        if (!Singleton<ShopItemMan>.Ins.IsBuyEpisode(episode))
        {
            return false;
        }

        if (!SysDef.IsWaitMode(Singleton<ScenarioMan>.Ins.InProgressID))
        {
            return false;
        }

        Singleton<MainSystem>.Ins.SetScenarioState(SysDef.ScenarioState.NORMAL);

        // 親密度は0から始める
        ResetShortIntimacy();
        Singleton<ScenarioMan>.Ins.SetNextScenario();
        Singleton<ScenarioMan>.Ins.CheckRunningTerm(false);
        Singleton<ScenarioMan>.Ins.CheckReserveAutoEvent();

        return true;
    }

    private void AndroidClearResources()
    {
    }

    //==========================================================================================
    // 非公開メソッド
    //==========================================================================================
    // ---------------------------------------------------
    // 再生IDを指定して進行を進める
    // ---------------------------------------------------
    public void ProgressScenario(string id = "")
    {
        if (string.IsNullOrEmpty(id))
        {
            id = "ev1_0000";
        }

        string                      seekName    = id;

        if (InProgressRange != string.Empty)
        {
                                        seekName    = InProgressRange;
        }

        if (TableDataListIdx[0].ContainsKey(seekName) == false)
        {
            Debug.LogError("ScenarioMan.cs TableDataListIdx not key: " + seekName);
        }

        SetInProgressID(id);
        ProcEPNowNoUpdate();
        SetReserveTrailer(false);

        // 発生条件カテゴリの再生フラグがtrueの時、開始時チェック
        Save.Scenario               saveData    = SaveDataManager.I.GetSaveData<Save.Scenario>();
        bool                        isEvCategory= saveData.IsCategoryEventPlay;

        if ((isEvCategory) || _IsNextNotice)
        {
            ScenarioTableData   data    = GetTableData(InProgressID);
            ProcOccurScenarioEvent(data);
        }

        Save.Scenario               saveDataEndless     = SaveDataManager.I.GetSaveData<Save.Scenario>();
        if (saveDataEndless.IsEndlessDialog)
        {
            // 初エンドレス時のダイアログ
            saveDataEndless.IsEndlessDialog = false;
            SaveDataManager.I.SetSaveData<Save.Scenario>(saveDataEndless);
            Singleton<DialogSystem>.Ins.CreateDialog("dia_1601");
        }
    }

    // ---------------------------------------------------
    // 予約フラグを更新
    // ---------------------------------------------------
    public void SetReserveTrailer( bool flag )
    {
        IsReserveTrailer = flag;
    }

    // ---------------------------------------------------
    // 現在再生中のIDより大きいかの判定
    // ---------------------------------------------------
    public bool IsMoreProgressID( string id )
    {
        if( !InProgressID.HasValue() )
        {
            return false;
        }

        if( !id.HasValue() )
        {
            return false;
        }

        int     inProgress  = InProgressID.Substring(5, 3).ToInt();
        int     must        = id.Substring(5, 3).ToInt();

        if( inProgress >= must )
        {
            return true;
        }

        return false;
    }

    // ---------------------------------------------------
    // 再生すべきRangeIDをカウントから算出する
    // ---------------------------------------------------
    private int CalcIDRange()
    {
        int         ExecutionCount          = this.GetDiffScenarioIdx(InProgressRange);

        if (ExecutionCount < 0)
        {
            ExecutionCount                      = 0;
        }

        return          ExecutionCount;
    }

    // ---------------------------------------------------
    // シナリオのクリア時に得る特典
    // ---------------------------------------------------
    private void ProcScenarioEndGet(ScenarioTableData data)
    {
        if ((data.Type != Type.Visit) && (data.Type != Type.Advent))
        {
            if (data.GetTopicID != string.Empty)
            {
                Singleton<TopicMan>.Ins.AddStockTopic(data.GetTopicID);
            }

            if (data.GetItemID != string.Empty)
            {
                Singleton<ItemMan>.Ins.GetItem(data.GetItemID);
            }
        }

        // 散策地解放
        if (data.OpenArea[ 0 ] != AdventureMan.Area.Num)
        {
            foreach (AdventureMan.Area area in data.OpenArea)
            {
                Singleton<AdventureMan>.Ins.AddAreaVisitNum(area);
            }
        }

        if (data.GetStillID != string.Empty)
        {
            Singleton<StillMan>.Ins.GetStill(data.GetStillID);
        }

        // オプションシートの発動によくある設定
        foreach (var option in data.AppearOptionID)
        {
            if (option == string.Empty)
            {
                break;
            }
            OptionReserveList.Add(option);
        }
    }

    private void ProcScenarioEndGetArea(ScenarioTableData data)
    {
        if (data.OpenArea[0] != AdventureMan.Area.Num)
        {
            foreach (AdventureMan.Area area in data.OpenArea)
            {
                Singleton<AdventureMan>.Ins.AddAreaVisitNum(area);
            }
        }

        if (data.GetStillID != string.Empty)
        {
            Singleton<StillMan>.Ins.GetStill(data.GetStillID);
        }
    }

    // ---------------------------------------------------
    // シナリオ終了に伴って発生する処理
    // ---------------------------------------------------
    private void ProcScenarioAllEnd()
    {
        if (OptionReserveList.Count > 0)
        {
            foreach (string id in OptionReserveList)
            {
                ScenarioTableData       optData = DataList[(int)SheetName.Option][TableDataListIdx[(int)SheetName.Option][id]];
                Singleton<AdventureMan>.Ins.AddScenarioEvent( optData.EventID , optData.EventArea );
            }

            OptionReserveList.Clear();
        }
    }

    // ---------------------------------------------------
    // 現在進行中のエピソード更新に伴う処理
    // ---------------------------------------------------
    private void ProcEPNowNoUpdate()
    {
        bool        isWaitMode  = SysDef.IsWaitMode(InProgressID);
        if (isWaitMode)
        {
            SetReserveTrailer(true);
        }

        bool        isEpUpdate  = Singleton<MainSystem>.Ins.UpdateEPNowNo(InProgressID);
        if (isEpUpdate)
        {
            // 話題に新規エピソードの話題を追加する
            Singleton<TopicMan>.Ins.UpdateAlwaysTopic();
        }
    }
    
    // ---------------------------------------------------
    // シナリオデータの発生処理
    // ---------------------------------------------------
    private void ProcOccurScenarioEvent(ScenarioTableData data)
    {
        this.ProgressFlagRunning(data.ID);
        SaveIsCategoryEvenPlay(true);

        switch (data.Type)
        {
        case Type.Auto:
            // 散策地に入った時点で再生開始する
            this.ReserveAutoEventData = data;
            break;

        case Type.Advent:
            // 散策開始時に再生開始する
            Singleton<AdventureMan>.Ins.AddScenarioEvent(data.EventID, data.EventArea);
            break;

        case Type.Visit:
            bool    result  = Singleton<VisitTableMan>.Ins.ChangeVisitState(data.VisitID, VisitTableMan.VisitState.CanRequest);
            Debug.Log( "面会を申請 結果 {0}".Formats( result ) );
            break;

        case Type.Monitor:
            // 監視が始まる時に監視イベントを監視するフラグを立てる
            CheckEventStartProc(data.ID, data.Type);
            this._IsMonitorEventID = true;
            CheckMonitorEvent();
            break;

        case ScenarioMan.Type.NextNotice:
            if (_IsNextNotice)
            {
                SetReserveTrailer(true);
            }

            break;
        }
    }

    // ---------------------------------------------------
    // rangeN_evNのxls文字列を解析し、DataListに保存する
    // ---------------------------------------------------
    private void SetDatData()
    {
        Save.Scenario               saveData            = SaveDataManager.I.GetSaveData<Save.Scenario>();

        for (int sheetNum = 0; sheetNum < (int)SheetName.Num; sheetNum++)
        {
            List<ScenarioTableData> dataList            = new List<ScenarioTableData>();
            Stream                  stream              = TextAssetUtility.OpenStream(GetPath(sheetNum));

            using (StreamReader     reader              = new StreamReader(stream))
            {
                while (!reader.EndOfStream)
                {
                    string              line                    = reader.ReadLine();
                    string[]            values                  = line.Split(',');
                    int                 index                   = 0;
                    ScenarioTableData   tableData               = new ScenarioTableData();
                
                    tableData.ID                                = values[index++];
                    index                                       ++;

                    switch (values[index++])
                    {
                    case "自動":
                        tableData.Type      = Type.Auto;
                        break;
                    case "散策":
                        tableData.Type      = Type.Advent;
                        break;
                    case "面会":
                        tableData.Type      = Type.Visit;
                        break;
                    case "監視":
                        tableData.Type      = Type.Monitor;
                        break;
                    case "次回予告":
                        tableData.Type      = Type.NextNotice;
                        break;
                    }

                    if (sheetNum != (int)SheetName.Must )
                    {
                        if (values[index++] == "通常")
                        {
                            tableData.IsMustIcon    = true;
                        }
                        else
                        {
                            tableData.IsMustIcon    = false;
                        }

                        tableData.DeleteMustID      = values[index++];
                    }
                    else
                    {
                        index                   += 2;
                    }

                    index                                       += 3;

                    if (tableData.Type == ScenarioMan.Type.Advent)
                    {
                        tableData.EventArea     = Singleton<AdventureMan>.Ins.ConvStrToArea(values[index++]);
                    }
                    else if (tableData.Type == ScenarioMan.Type.Auto)
                    {
                        if (values[index++] == "自室")
                        {
                            tableData.EventIsMyRoom = true;
                        }
                        else
                        {
                            tableData.EventIsMyRoom = false;
                        }
                    }
                    else
                    {
                        index++;
                    }

                    tableData.EventID                           = values[index++];
                    tableData.VisitID                           = values[index++];

                    switch (values[index++])
                    {
                    case "自動発生":
                        tableData.Command   = Command.AutoOccurs;
                        break;
                    case "指定発生":
                        tableData.Command   = Command.ManualOccurs;
                        break;
                    case "自動申請":
                        tableData.Command   = Command.AutoRequest;
                        break;
                    case "エンディング":
                        tableData.Command   = Command.Ending;
                        break;
                    case "特殊散策地削除" :
                        tableData.Command   = Command.SPAreaDelete;
                        break;
                    default:
                        tableData.Command   = Command.Num;
                        break;
                    }

                    tableData.TermIntimacy                      = Utility.ParseFloat(values[index++]);

                    tableData.TermTimeZone                      = new bool[3];

                    for (int i = 0; i < 3; i++)
                    {
                        if (values[index++] == "1")
                        {
                            tableData.TermTimeZone[i]           = true;
                        }
                    }

                    tableData.TermTopicID                       = values[index++];

                    // "条件/ふきだし/NEW完了/話題完了"
                    index++;

                    tableData.GetTopicID                        = values[index++];

                    // "特典/ふきだし/NEW得る話題"
                    index++;

                    tableData.GetItemID                         = values[index++];

                    // "アイテム完了"
                    index++;

                    tableData.OpenArea                          = new AdventureMan.Area[3];

                    for (int i = 0; i < 3; i++)
                    {
                        tableData.OpenArea[i]                   = Singleton<AdventureMan>.Ins.ConvStrToArea(values[index++]);
                    }

                    tableData.GetStillID                        = values[index++];

                    tableData.AppearRangeID                     = values[index++];
                    tableData.AppearOptionID                    = new List<string>();

                    for (int i = 0; i < 10; i++)
                    {
                        tableData.AppearOptionID.Add(values[index++]);
                    }

                    dataList.Add(tableData);
                }
            }

            DataList.Add(dataList);

            // シナリオ進行状態格納リスト初期化
            ScenarioFlags[sheetNum]     = new Dictionary<string , FlagProgress>();

            // リストの検索用にリスト要素と連動する連想配列の作成
            TableDataListIdx[sheetNum]  = new Dictionary<string , int>();

            for (int i = 0; i < DataList[sheetNum].Count; i++)
            {
                int     flag        = saveData.ScenarioFlags[sheetNum].GetCount(i);
                        flag        = Mathf.Clamp( flag , 0 , (int)FlagProgress.Num -1 );

                ScenarioFlags[sheetNum].Add(DataList[sheetNum][i].ID , (FlagProgress)flag);

                TableDataListIdx[sheetNum].Add(DataList[sheetNum][i].ID, i);
            }
        }
    }

    // ---------------------------------------------------
    // 読み込むパスの取得
    // ---------------------------------------------------
    private string GetPath( int sheetNum )
    {
        // テスト実行時に通る
        if( Singleton<MainSystem>.Ins == null )
        {
            return "Data/00Main/ScenarioTable1_ev_" + sheetNum;
        }
        
        if( MainSystem.CurrentChara == UIDef.Chara.Haruto )
        {
            return "Data/00Main/ScenarioTable1_ev_" + (sheetNum);
        }

        return "Data/00Main/ScenarioTable2_ev_" + (sheetNum);
    }

    // ---------------------------------------------------
    // シナリオ進行状態のセーブ
    // ---------------------------------------------------
    private void SaveScenarioFlag(int idx, string id)
    {
        Save.Scenario   data        = SaveDataManager.I.GetSaveData<Save.Scenario>();

        Dictionary<string, FlagProgress>   scefList    = ScenarioFlags[idx];
        int     indexNo     = scefList.KeyToIndex( id );
        int     flag        = (int)ScenarioFlags[idx][id];
        
                flag        = Mathf.Clamp( flag , 0 , (int)FlagProgress.Num -1 );

        data.ScenarioFlags[idx].SetCount( indexNo , flag );

        SaveDataManager.I.SetSaveData<Save.Scenario>(data);
    }

    // ---------------------------------------------------
    // シナリオ再生範囲セーブ
    // ---------------------------------------------------
    private void SaveInProgressRange()
    {
        Save.Scenario   save            = SaveDataManager.I.GetSaveData<Save.Scenario>();
                        save.InProgressRange    = InProgressRange;

        SaveDataManager.I.SetSaveData<Save.Scenario>(save);
    }

    // ---------------------------------------------------
    // 親密度をセーブする
    // ---------------------------------------------------
    private void SaveIntimacyPoint()
    {
        Save.Scenario   save        = SaveDataManager.I.GetSaveData<Save.Scenario>();
                        save.IntimacyPoint  = ShortIntimacyPoint;
                        
        SaveDataManager.I.SetSaveData<Save.Scenario>(save);
    }

    // ---------------------------------------------------
    // シナリオ再生中のセーブ
    // ---------------------------------------------------
    private void SaveIsCategoryEvenPlay( bool flag )
    {
        Save.Scenario   save        = SaveDataManager.I.GetSaveData<Save.Scenario>();
                        save.IsCategoryEventPlay    = flag;

        SaveDataManager.I.SetSaveData<Save.Scenario>(save);
    }

    // ---------------------------------------------------
    // チュートリアル終了状態のセーブ
    // ---------------------------------------------------
    private void SaveEndTutorial()
    {
        Save.Tutorial   saveData    = SaveDataManager.I.GetSaveData<Save.Tutorial>();
                        saveData.IsTutorialSaveEnd = true;

        SaveDataManager.I.SetSaveData<Save.Tutorial>(saveData);
    }

    // ---------------------------------------------------
    // チュートリアル終了の確定
    // ---------------------------------------------------
    private void CheckTutorialEnd()
    {
        Save.Tutorial               saveData    = SaveDataManager.I.GetSaveData<Save.Tutorial>();
        if (saveData.IsTutorialEnd)
        {
            return;
        }

        UIDef.Episode               episode     = UIDef.ToEpisode(InProgressID);
        // エピソード２に入った時点でチュートリアルは終了と判定する
        if (episode != UIDef.Episode.EP1)
        {
                                    saveData.IsTutorialEnd  = true;
        }

        SaveDataManager.I.SetSaveData<Save.Tutorial>(saveData);
    }

    // ---------------------------------------------------
    // エピソード終了処理
    // ---------------------------------------------------
    private void EndEndingScene()
    {
        // タイトルへ戻す
        SABOT_OS.RequestStateChange(SABOT_OS.State.MainMenu);

        Save.Scenario               saveData    = SaveDataManager.I.GetSaveData<Save.Scenario>();
                                    saveData.IsEndlessDialog    = true;

        SaveDataManager.I.SetSaveData<Save.Scenario>(saveData);
    }

#endif

}
