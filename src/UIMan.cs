/*
 * Keeps UI-wide flags on a single UIMan instance and exposes them through static properties, so
 * callers read and write them without holding a reference. Some accessors return a fallback when
 * no instance exists, while the rest need one. It also answers whether a map location holds an
 * event by pairing the areas and IDs of AdventureMan's running scenario events with rows from
 * ScenarioMan's tables and splitting them by IsMustIcon. It combines several other singletons to
 * tell whether a message or topic is in progress.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// UI管理
/// </summary>
public class UIMan : Singleton<UIMan>
{
    /// <summary>
    /// チュートリアル？
    /// </summary>
    private bool _IsTutorial = false;
    /// <summary>
    /// 訪問パスのメールから開始？
    /// </summary>
    private bool _IsSpVisitFromMessage = false;

    /// <summary>
    /// 現在の場所
    /// </summary>
    private UIDef.Location _LastLocation  = UIDef.Location.None______;

    /// <summary>
    /// ギャラリー訪問で使用するシナリオ開始設定データ
    /// </summary>
    private VisitTableMan.VisitTableData _GlalleryVisitData;

    /// <summary>
    /// ギャラリーの訪問開始？
    /// </summary>
    private bool _IsGalleryVisit = false;

    /// <summary>
    /// ギャラリーの訪問強制終了？
    /// </summary>
    private bool _IsForceEndGalleryVisit = false;

    private UIDef.UnderWear _CurrentUnderWearForOurDream;

    /// <summary>
    /// 二人の放課後ウィンドウ：タイトルを開始した？
    /// </summary>
    private bool _IsTitleLoad = false;

    /// <summary>
    /// This is a static field rather than an instance field, so its value belongs to the class and
    /// does not depend on which UIMan instance exists.
    /// </summary>
    private static bool _IsAoiFlag = false;

    /// <summary>
    /// 次のエピソードを購入するモードか？
    /// </summary>
    private bool _IsNextEpisodeBuyMode = false;

    /// <summary>
    /// ScrollRect縦方向の座標を保存しておく
    /// </summary>
    private float _ScrollRectVerticalNormPos;

    /// <summary>
    /// ScrollRect縦方向の座標を保存しておく（メールログ用）
    /// </summary>
    private float _ScrollRectVerticalNormPosForMsgLog;

    /// <summary>
    /// 現時刻で訪問できる「いつもの公園」がなかった時に、プリセットのものを読み込む場合はfalse
    /// </summary>
    private bool _IsBuyExtentionInVisit;

    /// <summary>
    /// Walks the static status bar chain on each access rather than caching the tab.
    /// </summary>
    public static UISaboHeaderTab SaboHeaderTab { get { return UISabotStatusBar.Header.Tab; } }

    /// <summary>
    /// チュートリアル?
    /// </summary>
    public static bool IsTutorial
    {
        get
        {
            // There is no null check here, so reading or writing before the instance exists
            // throws, unlike IsTitleLoad and the other guarded properties.
            return Singleton<UIMan>.Ins._IsTutorial;
        }

        set
        {
            Singleton<UIMan>.Ins._IsTutorial = value;
        }
    }

    /// <summary>
    /// 実行中のチュートリアルIDを取得する
    /// </summary>
    public static string ExecTutorialID
    {
        get
        {
            // Falls back to an empty ID when the tutorial manager has no instance.
            if( Singleton<TutorialMan>.Ins == null )
            {
                return string.Empty;
            }

            return Singleton<TutorialMan>.Ins.ExecTutorialID;
        }
    }

    /// <summary>
    /// 訪問パスのメールから開始?
    /// </summary>
    public static bool IsSpVisitFromMessage
    {
        get
        {
            return Singleton<UIMan>.Ins._IsSpVisitFromMessage;
        }

        set
        {
            Singleton<UIMan>.Ins._IsSpVisitFromMessage = value;
        }
    }

    /// <summary>
    /// 戻る時の場所
    /// </summary>
    public static UIDef.Location LastLocation
    {
        get { return Singleton<UIMan>.Ins._LastLocation; }
        set { Singleton<UIMan>.Ins._LastLocation = value; }
    }

    public static void ResetLastLocation()
    {
        // None______ is the same value the field starts with.
        LastLocation = UIDef.Location.None______;
    }

    /// <summary>
    /// 選択した場所にメインイベントが存在するか
    /// </summary>
    public static bool IsMainEvent( UIDef.Location location )
    {
        // Keys and Values of one dictionary enumerate in matching order, so areaArray[i] is the
        // area of event idArray[i].
        AdventureMan.Area[] areaArray = Singleton<AdventureMan>.Ins.RunningScenarioEvents.Values.ToArray();
        string[] idArray = Singleton<AdventureMan>.Ins.RunningScenarioEvents.Keys.ToArray();

        List<ScenarioMan.ScenarioTableData> dataList = new List<ScenarioMan.ScenarioTableData>();
        // dataList gets one entry per id that matches a scenario table row. An id with no row is
        // skipped, so dataList can be shorter than areaArray; rows are therefore looked up by id
        // below.
        AddDataList( ref dataList, idArray );

        bool isExist = false;
        // Each matching area overwrites isExist, so the last matching event in enumeration order
        // decides. An event without IsMustIcon followed by one with it at the same location gives
        // false.
        for( int i = 0; i < areaArray.Length; i++ )
        {
            if( UIDef.ToLocation( areaArray[i] ) == location )
            {
                int index = dataList.FindIndex( d => d.EventID == idArray[i] );
                // An event with no table row leaves isExist unchanged.
                if( index >= 0 )
                {
                    isExist = dataList[index].IsMustIcon == false;
                }
            }
        }

        return isExist;
    }

    /// <summary>
    /// 選択した場所にサブイベントが存在するか
    /// </summary>
    public static bool IsSubEvent( UIDef.Location location )
    {
        AdventureMan.Area[] areaArray = Singleton<AdventureMan>.Ins.RunningScenarioEvents.Values.ToArray();
        string[] idArray = Singleton<AdventureMan>.Ins.RunningScenarioEvents.Keys.ToArray();
        
        List<ScenarioMan.ScenarioTableData> dataList = new List<ScenarioMan.ScenarioTableData>();
        AddDataList( ref dataList, idArray );

        // The result starts true when any running sub-event maps to the location. A scenario event
        // at the same location that has a table row then overrides it with its IsMustIcon, so such
        // an event with IsMustIcon false turns the result to false.
        bool isExist = Singleton<AdventureMan>.Ins.RunningSubEvents.Data.Select( e => UIDef.ToLocation( e.Value ) ).Any( area => area == location );
        for( int i = 0; i < areaArray.Length; i++ )
        {
            if( UIDef.ToLocation( areaArray[i] ) == location )
            {
                int index = dataList.FindIndex( d => d.EventID == idArray[i] );
                if( index >= 0 )
                {
                    isExist = dataList[index].IsMustIcon;
                }
            }
        }

        return isExist;
    }

    /// <summary>
    /// 選択した場所にイベントが存在するか
    /// </summary>
    public static bool IsEvent( UIDef.Location location )
    {
        // Main events are checked first and short-circuit, and each check rebuilds its own lists
        // from the managers.
        if( IsMainEvent( location ) )
        {
            return true;
        }

        if( IsSubEvent( location ) )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// idのリストからScenarioMan.ScenarioTableDataを取得してリストに追加する
    /// </summary>
    /// <param name="dataList"></param>
    /// <param name="keys"></param>
    private static void AddDataList( ref List<ScenarioMan.ScenarioTableData> dataList, string[] keys )
    {
        // isEnd carries a match out of the inner loop so that the scan over the remaining tables
        // also stops. Only the first row with the key is added, the flag is cleared for the next
        // key, and a key found in no table adds nothing.
        bool isEnd = false;
        foreach( string key in keys )
        {
            foreach( List<ScenarioMan.ScenarioTableData> list in Singleton<ScenarioMan>.Ins.DataList )
            {
                foreach( ScenarioMan.ScenarioTableData data in list )
                {
                    if( key == data.EventID )
                    {
                        dataList.Add( data );
                        isEnd = true;
                        break;
                    }
                }

                if( isEnd )
                {
                    break;
                }
            }

            isEnd = false;
        }
    }

    /// <summary>
    /// 主人公のデータを持っているか
    /// </summary>
    public static bool IsHaveSaveData_Haruto
    {
        get
        {
            Save.SystemData sysInfo = SaveDataManager.I.GetSaveData<Save.SystemData>();

            // Only the saved scenario data for this character is read, and its IsSave decides the
            // result.
            if( sysInfo.ScenarioData( UIDef.Chara.Haruto ).IsSave == true )
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// 彼女のデータを持っているか
    /// </summary>
    public static bool IsHaveSaveData_Aoi
    {
        get
        {
            Save.SystemData sysInfo = SaveDataManager.I.GetSaveData<Save.SystemData>();

            return false;
        }
    }

    /// <summary>
    /// ギャラリーから訪問する時に使用するシナリオ開始データ
    /// </summary>
    public static VisitTableMan.VisitTableData GlalleryVisitData 
    {
        get { return Singleton<UIMan>.Ins._GlalleryVisitData; }
        set { Singleton<UIMan>.Ins._GlalleryVisitData = value; }
    }

    /// <summary>
    /// ギャラリーの訪問開始?
    /// </summary>
    public static bool IsGalleryVisit 
    {
        get { return Singleton<UIMan>.Ins._IsGalleryVisit; }
        set { Singleton<UIMan>.Ins._IsGalleryVisit = value; }
    }

    /// <summary>
    /// ギャラリーの訪問強制終了?
    /// </summary>
    public static bool IsForceEndGalleryVisit 
    {
        get { return Singleton<UIMan>.Ins._IsForceEndGalleryVisit; }
        set { Singleton<UIMan>.Ins._IsForceEndGalleryVisit = value; }
    }

    /// <summary>
    /// シナリオメッセージ中か
    /// </summary>
    /// <returns></returns>
    public static bool IsScenarioMessage()
    {
        // Returns false until both the OS instance and its message system exist.
        if( Singleton<SABOT_OS>.Ins == null )
        {
            return false;
        }

        if( Singleton<SABOT_OS>.Ins.MsgSys == null )
        {
            return false;
        }

        // トピックを表示中か
        if( !Singleton<TopicTextMan>.Ins.IsTopicProgress )
        {
            // When no topic is progressing, the answer rests only on whether a key topic is held,
            // and the scenario and reply checks below are skipped.
            return Singleton<TopicMan>.Ins.IsHaveKeyTopic();
        }

        // シナリオメッセージか
        if( !Singleton<SABOT_OS>.Ins.MsgSys.IsSenario )
        {
            // From here on a topic is in progress, and a scenario message counts when a reply can
            // be sent or the controller is waiting to start the next message.
            return false;
        }

        // いつでも返信できる状態か
        if( Singleton<SABOT_OS>.Ins.MsgSys.CanSendReply)
        {
            return true;
        }

        // 次のメッセージ開始待ち状態で待機しているか
        if( Singleton<SABOT_OS>.Ins.MsgSys._MessageEventController.IsEndWait )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// シナリオ以外のトピックメッセージ中か
    /// </summary>
    /// <returns></returns>
    public static bool IsEtcMessage()
    {
        if( Singleton<SABOT_OS>.Ins == null )
        {
            return false;
        }

        if( Singleton<SABOT_OS>.Ins.MsgSys == null )
        {
            return false;
        }

        // いつでも返信できる状態か
        if( Singleton<SABOT_OS>.Ins.MsgSys.CanSendReply )
        {
            // Unlike IsScenarioMessage, neither the topic nor the scenario flag is checked, so any
            // message state that accepts a reply or waits for the next message counts.
            return true;
        }

        // 次のメッセージ開始待ち状態で待機しているか
        if( Singleton<SABOT_OS>.Ins.MsgSys._MessageEventController.IsEndWait )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 彼女がいる状態のイベント再生中か？
    /// </summary>
    /// <returns></returns>
    public static bool IsWaitngMode()
    {
        // The current character number is cast directly to Chara, and no range check is made here.
        return IsWaitngMode( (UIDef.Chara)Singleton<MainSystem>.Ins.CharacterNoNow );
    }

    /// <summary>
    /// 彼女がいる状態のイベント再生中か？
    /// </summary>
    /// <param name="chara"></param>
    /// <returns></returns>
    public static bool IsWaitngMode( UIDef.Chara chara )
    {
        Save.SystemData sysInfo = SaveDataManager.I.GetSaveData<Save.SystemData>();

        // True only when the saved scenario state for that character is WAIT; NORMAL and ENDLESS
        // give false.
        return sysInfo.ScenarioData( chara ).ScenarioState == SysDef.ScenarioState.WAIT;
    }

    /// <summary>
    /// 夢中夢で着用しているランジェリー
    /// </summary>
    public static UIDef.UnderWear CurrentUnderWearForOurDream
    {
        get 
        {
            // Outside endless mode the getter returns None whatever was stored. The setter stores
            // the value regardless, so a value set earlier reappears once endless mode is on.
            bool isEndless = Singleton<ScenarioMan>.Ins.IsEndlessMode();

            // 非エンドレスモードはランダム取得
            if( isEndless == false )
            {
                return UIDef.UnderWear.None;
            }

            return Singleton<UIMan>.Ins._CurrentUnderWearForOurDream; 
        }
        set { Singleton<UIMan>.Ins._CurrentUnderWearForOurDream = value; }
    }

    /// <summary>
    /// 二人の放課後ウィンドウ：タイトルを開始した?
    /// </summary>
    public static bool IsTitleLoad
    {
        get
        {
            // With no instance, reads give false and writes are dropped instead of throwing.
            if( Singleton<UIMan>.Ins == null )
            {
                return false;
            }

            return Singleton<UIMan>.Ins._IsTitleLoad;
        }

        set
        {
            if( Singleton<UIMan>.Ins == null )
            {
                return;
            }

            Singleton<UIMan>.Ins._IsTitleLoad = value;
        }
    }

    public static bool IsAoiFlag
    {
        get 
        {
            // Reads the static field directly, so no instance is needed.
            return UIMan._IsAoiFlag; 
        }
        set 
        {
            UIMan._IsAoiFlag = value;
        }
    }

    /// <summary>
    /// 次のエピソードを購入するモードか？
    /// </summary>
    /// <value>The is next episode buy mode.</value>
    public static bool IsNextEpisodeBuyMode
    {
        get
        {
            if( Singleton<UIMan>.Ins == null )
            {
                return false;
            }

            return Singleton<UIMan>.Ins._IsNextEpisodeBuyMode;
        }

        set
        {
            if( Singleton<UIMan>.Ins == null )
            {
                return;
            }

            Singleton<UIMan>.Ins._IsNextEpisodeBuyMode = value;
        }
    }

    /// <summary>
    /// ScrollRect縦方向の座標
    /// </summary>
    public static float ScrollRectVerticalRate
    {
        // Without an instance the getter yields 1 and the setter does nothing, so a position set
        // before the instance exists is lost.
        get { return Singleton<UIMan>.Ins == null ? 1f : Singleton<UIMan>.Ins._ScrollRectVerticalNormPos; }
        set { if( Singleton<UIMan>.Ins == null ) {return;}; Singleton<UIMan>.Ins._ScrollRectVerticalNormPos = value;}
    }

    /// <summary>
    /// ScrollRect縦方向の座標（メールログ用）
    /// </summary>
    public static float ScrollRectVerticalRateForMsgLog
    {
        // Stored apart from the value above, so each of the two positions is kept and restored
        // independently.
        get { return Singleton<UIMan>.Ins == null ? 1f : Singleton<UIMan>.Ins._ScrollRectVerticalNormPosForMsgLog; }
        set { if( Singleton<UIMan>.Ins == null ) {return;}; Singleton<UIMan>.Ins._ScrollRectVerticalNormPosForMsgLog = value;}
    }

    /// <summary>
    /// MainSystemから現在のキャラクタを取得する
    /// </summary>
    public static UIDef.Chara CurrentChara
    {
        // Forwards to MainSystem's static property, so nothing is stored here.
        get { return MainSystem.CurrentChara; }
    }

    /// <summary>
    /// 現時刻で訪問できる「いつもの公園」がなかった時に、プリセットのものを読み込む？
    /// </summary>
    /// <value>The is buy extention in visit.</value>
    public static bool IsBuyExtentionInVisit
    {
        // Has no null check, unlike the guarded properties above, so an instance must exist.
        get { return UIMan.Ins._IsBuyExtentionInVisit; }
        set { UIMan.Ins._IsBuyExtentionInVisit = value; }
    }
}
