/*
 * Loads the current character's monitoring data from comma-separated text assets and answers
 * lookups on it for the rest of the game. OnTriggerInitialize reads the motion sets first and
 * builds an ID-to-index dictionary. It then reads the episode table and the motion manage tables,
 * whose rows resolve their motion sets through that dictionary, so this order has to hold. Tweet
 * and scenario text is not cached: each LoatText call reopens its file and pulls out one group.
 * The nested types hold the parsed rows and ask the quest, gift and topic managers whether a
 * motion set may play or a topic may be offered. GetMotionPairListAtEpisode chains the tables
 * together to list every kmp ID that an episode can need.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Only one instance is meant to live. Awake destroys any other GameObject that carries this
/// component, and all loaded data sits in the instance fields below.
/// </summary>
public class MonitoringExcelData : InitSingleton<MonitoringExcelData>
{
    #region ☆モニタリングのモーションセットのデータクラス
    /// <summary>
    /// One motion set built by LoadMotionSet. Its ID and the six condition columns come from the
    /// first row of its group, and every row of the group, the first one included, adds one
    /// MotionData. Because this is a struct, lookups return a copy, but MotionList still refers to
    /// the same list.
    /// </summary>
    [Serializable]
    public struct MotionSet
    {
        public string ID;
        public List<MotionData> MotionList;

        public string UnlockFactor;
        public string PauseFactor;
        public string ResumeFactor;
        public string LockFactor;
        public string GiftID;
        public string ReplyType;
       
        public bool isEatingMotion
        {
            get
            {
                // True for IDs that start with kms1_8 other than kms1_8000. For example, kms1_8010
                // is true, while kms1_8000 and kms2_8010 are false.
                return ID != "kms1_8000" && ID.StartsWith("kms1_8");
            }
        }

        /// <summary>
        /// 外部からのモーション再生可能判定
        /// </summary>
        public bool IsPlayableMotion()
        {
            // The checks run in a fixed order and the first one that fails decides. A set is
            // playable only if it is not locked, not paused, unlocked, matches the worn underwear
            // when its gift is underwear, and has already been sent when its gift is anything
            // else.
            if (IsLock())
                return false;
            if (IsPause())
                return false;
            if (!IsUnlock())
                return false;
            if (!IsCostume())
                return false;
            if (!isSendScenarioItem())
                return false;

            return true;
        }

        /// <summary>
        /// ロック解除判定
        /// </summary>
        bool IsLock()
        {
            // An empty LockFactor means the set never locks. Otherwise it stops being playable
            // once that quest reports complete.
            if (!LockFactor.HasValue())
                return false;
            return Singleton<MonitorQuestMan>.Ins.IsComplete(LockFactor);
        }

        /// <summary>
        /// 休止判定
        /// </summary>
        bool IsPause()
        {
            // Pausing needs both factors. If either one is empty, the set is never paused.
            if (!PauseFactor.HasValue())
                return false;
            if (!ResumeFactor.HasValue())
                return false;

            bool isPause = Singleton<MonitorQuestMan>.Ins.IsComplete(PauseFactor);
            bool isResume = Singleton<MonitorQuestMan>.Ins.IsComplete(ResumeFactor);
            // The set is paused only after the pause quest completes and before the resume quest
            // does. Once both are complete, it plays again.
            return (isPause && !isResume);
        }

        /// <summary>
        /// 暫定解除判定
        /// </summary>
        bool IsUnlock()
        {
            // With no UnlockFactor the set starts unlocked. Otherwise it waits for that quest to
            // complete.
            if (!UnlockFactor.HasValue())
                return true;
            return Singleton<MonitorQuestMan>.Ins.IsComplete(UnlockFactor);
        }

        /// <summary>
        /// 着替え再生可能判定
        /// </summary>
        bool IsCostume()
        {
            if (!GiftID.HasValue())
            {
                return true;
            }
            bool ret = false;

            // A gift ID with the underwear prefix ties the set to the underwear worn right now: it
            // passes only while MonitoringGiftList reports that same ID as current. Any other gift
            // passes here and is checked by isSendScenarioItem instead.
            if (GiftID.StartsWith(PrefixUnderwearItemID))
            {
                //着替え
                ret = GiftID == Singleton<MonitoringGiftList>.Ins.CurrentUnderwearItemID;
            }
            else
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// シナリオ遅延の送信済みアイテム判定
        /// </summary>
        bool isSendScenarioItem()
        {
            if (!GiftID.HasValue())
            {
                return true;
            }
            bool ret = false;

            // This mirrors IsCostume. Underwear gifts pass here, and any other gift must already
            // be reported as sent by MonitoringGiftList.IsSent.
            if (GiftID.StartsWith(PrefixUnderwearItemID))
            {
                //着替え
                ret = true;
            }
            else
            {
                ret = Singleton<MonitoringGiftList>.Ins.IsSent(GiftID);
            }

            return ret;
        }

    }
    #endregion
    #region ☆MotionManageTable
    /// <summary>
    /// One table from the motion manage file: a row carrying a TableID, followed by its rows, each
    /// kept as a MotionSetInTable in file order.
    /// </summary>
    [Serializable]
    public class MotionManageTable
    {
        public string TableID;
        public List<MotionSetInTable> MotionSetTable;
    }
    #endregion

    #region ☆各シーン用のMotionManageTable
    [Serializable]
    public class AcceptTable
    {
        public string giftID;
        public MotionManageTable motionTable;

        /// <summary>
        /// Starts with an empty gift ID and a new MotionManageTable, whose own TableID and
        /// MotionSetTable stay null until set.
        /// </summary>
        public AcceptTable()
        {
            giftID = string.Empty;
            motionTable = new MotionManageTable();
        }
    }
    #endregion

    #region ☆MotionSetInTable
    /// <summary>
    /// One row of a motion manage table. It holds the motion set to play, whether column 5 marked
    /// the row as a start entry, and the group, tweet and topic IDs attached to it.
    /// </summary>
    [Serializable]
    public class MotionSetInTable
    {
        public string MotionSetID;
        public bool isStart;
        public string GroupID;
        public string TopicHisTweetID;
        public string TopicMyTweetID;
        public string TopicID;
        public string NormalTweetID;

        //0:作成しない、１００作成確定、それ以下はプロセス完了になった時の抽選用
        public int TopicCreateProc;

        /// <summary>
        /// Filled at load time by GetMotionSet, so it is a copy taken when the table was read. If
        /// the ID was unknown, it is the fallback set.
        /// </summary>
        public MonitoringExcelData.MotionSet _MotionSet;

        /// <summary>
        /// トピックがあるかどうか　—> 過去にトピックが生成されているかを確認する
        /// </summary>
        public bool hasTopic()
        {
            // そもそもトピックがないので排除する
            if (!TopicID.HasValue())
                return true;

            // 存在しないステートの場合は例外なので、排除する
            TopicMan.TopicState state = Singleton<TopicMan>.Ins.GetTopicState(TopicID);
            // Any state other than NotGet, including one the lookup cannot find, counts as already
            // shown.
            if (state != TopicMan.TopicState.NotGet)
                return true;

            // Reached only when a TopicID is set and its state is still NotGet. An empty TopicID
            // returns true above, which both canGetTopic paths treat as having nothing to offer.
            return false;
        }

        /// <summary>
        /// トピック提示可能な状態なのか
        /// </summary>
        public bool canGetTopic()
        {

            // 通常プロセスのイベント
            if (TopicCreateProc < 0)
                return canGetTopicNormal();

            // ギフト絡みイベント
            return canGetTopicGift();
        }

        /// <summary>
        /// 通常
        /// </summary>
        bool canGetTopicNormal()
        {
            // そもそもトピックIDがないのでだめ
            if (!TopicID.HasValue())
                return false;

            // すでにそのトピックは見ているのでNG
            return (!hasTopic());
        }


        /// <summary>
        /// ギフトに絡むプロセス
        /// </summary>
        bool canGetTopicGift()
        {
            // そもそもトピックIDがないか、やる前にトピックが生成されている場合はだめ
            if (!TopicID.HasValue() || hasTopic())
                return false;

            // 確定なのでOK
            if (TopicCreateProc == 100)
            {
                // Only reached when TopicCreateProc is 0 or more. LoadMotionManageTable always
                // stores -1, so tables it builds take canGetTopicNormal, which offers a topic
                // exactly when TopicID is set and its state is still NotGet.
                return true;
            }
            // なし確定なのでNG
            else if (TopicCreateProc == 0)
            {
                return false;
            }

            // ここにきているということはテーブルには入ってはいるが、確率が入っていることを示す
            // ランダムで絞れたのでそれをもとに判定する
            int ProcAmount = UnityEngine.Random.Range(0, 100);
            // Random.Range with int bounds returns 0 to 99, so a value of p passes for p of the
            // 100 outcomes. For example, TopicCreateProc 30 succeeds on rolls 0 to 29, a 30%
            // chance.
            if (TopicCreateProc > ProcAmount)
                return true;

            return false;
        }
    }
    #endregion

    

    #region ConstModel   //モデル固定用
    /// <summary>
    /// One fixed-model attachment for a motion row; a row has up to three. Only the first slot's
    /// columns fill DispChangeCycle, DispOnParts and DispOffParts.
    /// </summary>
    [Serializable]
    public struct ConstModel
    {
        public string PrefabID;
        public string MotionName;
        public string ConstJointNo;
        public float DispChangeCycle;
        public string DispOnParts;
        public string DispOffParts;
    }
    #endregion

    #region EPMotionTable
    /// <summary>
    /// One row of the episode table. It holds an inclusive scenario range checked by IsEpsodeOK, a
    /// camera setting, and a table ID plus costume for each of three time slots. A slot whose table
    /// ID column is blank leaves both of its fields null.
    /// </summary>
    [Serializable]
    public struct EPMotionTable
    {
        public string BeginScenarioID;
        public string EndScenarioID;
        public bool isNeedCheck;
        public CameraChanger.MonitoringCameraType CameraSetting;

        public string MorningTableID;
        public string MorningCostume;
        public string AfternoonTableID;
        public string AfternoonCostume;
        public string NightTableID;
        public string NightCostume;
    }
    #endregion

    #region テキスト参照用データクラス
    /// <summary>
    /// One line of tweet or scenario text. For player tweets, NextTextDelay is 0 and Voice stays
    /// null.
    /// </summary>
    [Serializable]
    public struct MonitoringTextData
    {
        public string Talker;
        public string Text;
        public float NextTextDelay;
        public string[] Voice;
    }
    #endregion

    #region テキスト参照用データクラス
    /// <summary>
    /// A text group as returned by LoatText. When the group is not found, both fields keep their
    /// default null values.
    /// </summary>
    [Serializable]
    public struct MonitoringTextDataList
    {
        public string TextGroupID;
        public List<MonitoringTextData> TextList;
    }
    #endregion

    /// <summary>
    /// One row of a motion set. Locate and SE_ID are -1 when their column is blank, and CostumeNo
    /// is empty whenever IsCostumeReturn is set.
    /// </summary>
    [Serializable]
    public struct MotionData
    {
        public string KmpID;
        public int Locate;
        public SmartType MobileAction;
        public string MobileKmsID;
        public bool CanTweet;
        public bool IsCostumeReturn;
        public string CostumeNo;
        public List<ConstModel> ConstData;
        public int SE_ID;
        public string EFFECT;
        public string GeneVoice;
    }

    /// <summary>
    /// A raw row of a U, H or scenario text file: group, talker, text, delay, then five voice
    /// columns.
    /// </summary>
    private struct LoadDataMntTextData
    {
        public string TextGroupID;
        public string Talker;
        public string Text;
        public float NextTextDelay;
        public List<string> Voice;

    }
    /// <summary>
    /// A raw row of a player text file, which is read as three columns only.
    /// </summary>
    private struct LoadDataMntTextDataPlayer
    {
        public string TextGroupID;              // ID
        public string Talker;                   // 話者
        public string Text;                     // テキスト

    }
    /// <summary>
    /// Parsed from the exact letters A, B and C by PerseSmartType; any other text becomes ___None.
    /// </summary>
    public enum SmartType
    {
        ___None,
        SType_A,
        SType_B,
        SType_C,
    }
    /// <summary>
    /// Selects which text file GetTextDataPath opens. _____Tweet_P is read with the three-column
    /// player layout instead of the five-voice one.
    /// </summary>
    public enum TextType
    {
        _____Tweet_U,
        _____Tweet_P,
        _____Tweet_H,
        Scenario_EV1,
    }
    /// <summary>
    /// The bath table for character index 0 or any other index. It is added to each episode's
    /// preload list except the first, and is returned next to the current table by
    /// GetCurrentMotionManageTable.
    /// </summary>
    private const string BathTableID1 = "tkm1_9900";
    private const string BathTableID2 = "tkm2_9900";
    /// <summary>
    /// Gift IDs with this prefix are treated as underwear by MotionSet.IsCostume and
    /// isSendScenarioItem.
    /// </summary>
    private const string PrefixUnderwearItemID = "item1_ID_20";
    private const string MonitoringBasePath = "Data/04Monitoring/";
    /// <summary>
    /// Each {0} receives CharacterNoNow + 1, so character 0 reads MonitoringMotionSet1_Kansi1_EpT
    /// under MonitoringBasePath.
    /// </summary>
    private const string EpMotionTablePathFormat = "MonitoringMotionSet{0}_Kansi{0}_EpT";
    private const string MotManTablePathFormat = "MonitoringMotionSet{0}_Kanshi{0}_table";
    private const string TextUPathFormat = "MonitoringTweet{0}_tubuyaki{0}_U";
    private const string TextPPathFormat = "MonitoringTweet{0}_tubuyaki{0}_P";
    private const string TextHPathFormat = "MonitoringTweet{0}_tubuyaki{0}_H";
    private const string ScenarioPathFormat = "MonitoringTweet{0}_shinario_ev{0}";
    /// <summary>
    /// These two file names are not built from a format string. Character 0 uses the first, and
    /// every other character uses the second.
    /// </summary>
    private const string MotionSetPath1 = "MonitoringMotionSet1_Kansi_MotSet";
    private const string MotionSetPath2 = "MonitoringMotionSet2_Kansi2_MotSet";

    /// <summary>
    /// Maps a motion set ID to its position in MotionSetList. It is null until LoadMotionSet runs,
    /// and is rebuilt each time it does.
    /// </summary>
    private Dictionary<string, int> MotionSetList_Index;
    private List<EPMotionTable> _EPMotionTableList = new List<EPMotionTable>();
    private List<MotionManageTable> _MotionManageTableList = new List<MotionManageTable>();
    /// <summary>
    /// Filled in file order by LoadMotionSet. The indexes in MotionSetList_Index point into this
    /// list.
    /// </summary>
    private List<MotionSet> MotionSetList = new List<MotionSet>();


    public MonitoringExcelData() { }
    //ツイッタテキストが呼ばれた瞬間
    public static MonitoringTextDataList LoatText(MonitoringExcelData.TextType type ,string GroupID)
    {
        // A static entry point that forwards to the singleton, so the text file is read again on
        // every call.
        return Singleton<MonitoringExcelData>.Ins._LoadText(type ,GroupID);
    }
    void Awake()
    {
        // A second instance destroys its whole GameObject, not just this component, and returns
        // before doing anything else.
        if (this != Singleton<MonitoringExcelData>.Ins)
        {
            Destroy(gameObject);
            return;
        }
    }
    public override void OnTriggerInitialize()
    {
        // Reloads all three tables. Their paths depend on CharacterNoNow, so the data follows
        // whichever character is current when this runs.
        LoadAllMonitoringMotionExcel();
    }
    public MonitoringExcelData.EPMotionTable GetCurrentEPTable()
    {
        // Rows are tried in file order and the first match wins. A row that IsEpsodeOK rejects
        // because no monitor event is running lets a later row match. On a struct list, Find
        // returns default(EPMotionTable) when nothing matches.
        MonitoringExcelData.EPMotionTable ret = _EPMotionTableList.Find(t =>
        {
            return IsEpsodeOK(t.BeginScenarioID, t.EndScenarioID ,t.isNeedCheck);
        }
        );
        // An empty BeginScenarioID marks the default result. The error is logged, but the empty
        // table is still returned.
        if (!ret.BeginScenarioID.HasValue())
        {
            Debug.LogError("現在のEPTableを取得できませんでした。");
        }
        return ret;
    }
    public MonitoringExcelData.MotionManageTable GetMotionManageTable(string tableID)
    {
        // Returns null when no table has that ID, because MotionManageTable is a class.
        MonitoringExcelData.MotionManageTable ret = _MotionManageTableList.Find(t =>
         {
             return t.TableID == tableID;
         }
        );
        return ret;
    }
    //アクションセットの取得
    public MonitoringExcelData.MotionSet GetMotionSet(string id)
    {
        // An empty or unknown ID falls back to kms{n}_9999, where n is CurrentChara + 1; a
        // CurrentChara of 0 gives kms1_9999. That fallback ID must itself be loaded, or the
        // indexer below throws.
        if (!id.HasValue() || !MotionSetList_Index.ContainsKey(id))
        {
            Debug.LogError(string.Format("モーションが見つかりませんでした。[{0}]", id));
            id = string.Format("kms{0}_9999", (int)UIMan.CurrentChara + 1);
        }
        return MotionSetList[MotionSetList_Index[id]];
    }
    public bool ContainMotionSet(string id)
    {
        // Unlike GetMotionSet, this reports absence without logging and without falling back.
        return MotionSetList_Index.ContainsKey(id);
    }
    //指定したMotionManageTableおよび風呂のMotionTableを取得
    public void GetCurrentMotionManageTable(ref MonitoringExcelData.MotionManageTable currentTable, ref MonitoringExcelData.MotionManageTable bathtable, string currentTableID)
    {
        // Either output is null if its ID is not loaded. The bath ID is chosen from the current
        // character.
        currentTable = _MotionManageTableList.Find(t =>
        {
            return t.TableID == currentTableID;
        }
        );
        bathtable = _MotionManageTableList.Find(t =>
        {
            return t.TableID == GetBathTableIDConstant();
        }
           );
    }
    #region ●パス

    private string GetEPTablePath()
    {
        return MonitoringBasePath + string.Format(EpMotionTablePathFormat, Singleton<MainSystem>.Ins.CharacterNoNow + 1); 
    }

    private string GetMotionManageTablePath()
    {
        return MonitoringBasePath + string.Format(MotManTablePathFormat, Singleton<MainSystem>.Ins.CharacterNoNow + 1);
    }

    public string GetMotionSetPath()
    {
        return MonitoringBasePath + (Singleton<MainSystem>.Ins.CharacterNoNow == 0 ? MotionSetPath1 : MotionSetPath2);
    }

    private string GetTextDataPath(TextType texttype)
    {
        // Each case formats its pattern with CharacterNoNow + 1. An unhandled type logs an error
        // and yields an empty path.
        switch (texttype)
        {

            case TextType._____Tweet_U:
                return MonitoringBasePath + string.Format(TextUPathFormat, Singleton<MainSystem>.Ins.CharacterNoNow + 1); 

            case TextType._____Tweet_P:
                return MonitoringBasePath + string.Format(TextPPathFormat, Singleton<MainSystem>.Ins.CharacterNoNow + 1); 

            case TextType._____Tweet_H:
                return MonitoringBasePath + string.Format(TextHPathFormat, Singleton<MainSystem>.Ins.CharacterNoNow + 1); 

            case TextType.Scenario_EV1:
                return MonitoringBasePath + string.Format(ScenarioPathFormat, Singleton<MainSystem>.Ins.CharacterNoNow + 1);

            default:
                Debug.LogError("GetTextDataPath エラー 未実装のTextTypeです。" + texttype.ToString());
                return string.Empty;
        }
    }

    #endregion
    #region ●エクセル読み込み
    //Monitoringのエクセルデータを読み込み
    private void LoadAllMonitoringMotionExcel()
    {
        // Realtime is sampled before and after the loads, so the log line reports how many seconds
        // the three tables took.
        float time = Time.realtimeSinceStartup;
        LoadMotionSet();
        LoadEPTable();
        LoadMotionManageTable();

        // TWEETに関しては読み込み負荷が高いのでここではロードしない
        // 表示する時に直接ロードする

        Debug.Log(string.Format("LoadAllMonitoringMotionExcel : {0}", Time.realtimeSinceStartup - time).Yellow());
    }

    private void LoadEPTable()
    {
        // Every line becomes one row, with no header skipped. Each line needs at least ten columns
        // from a plain comma split, so a value cannot contain a comma.
        _EPMotionTableList.Clear();
        string path = GetEPTablePath();
        using (var sr = new StreamReader(TextAssetUtility.OpenStream(path)))
        {
            while (!sr.EndOfStream)
            {
                string inbuf = sr.ReadLine();
                string[] values = inbuf.Split(',');

                var newttable = new EPMotionTable();
                newttable.BeginScenarioID = values[0];
                newttable.EndScenarioID = values[1];
                // Only the exact text 1 turns on the scenario-event check.
                newttable.isNeedCheck = values[2] == "1";
                newttable.CameraSetting = PerseCameraSetting(values[3]);
                // The time slot columns come in ID and costume pairs: 4-5, 6-7 and 8-9. A blank ID
                // leaves the whole pair null, even if a costume is present.
                if (values[4].HasValue())
                {
                    newttable.MorningTableID = values[4];
                    newttable.MorningCostume = values[5];
                }
                if (values[6].HasValue())
                {
                    newttable.AfternoonTableID = values[6];
                    newttable.AfternoonCostume = values[7];
                }
                if (values[8].HasValue())
                {
                    newttable.NightTableID = values[8];
                    newttable.NightCostume = values[9];
                }
                _EPMotionTableList.Add(newttable);
            }
        }
    }




    private bool IsEpsodeOK(string start, string end, bool isSNCheck)
    {
        string criteria = Singleton<ScenarioMan>.Ins.InProgressID;

        // 文字列から包含している数値を取り出す
        int current = Utility.ParseInt(criteria.SubStringLast(4));
        // Compares numbers parsed from the four-character tails that SubStringLast(4) takes from
        // the in-progress ID and from both bounds. The range is inclusive, so with bounds 201 and
        // 210, current values 201 and 210 both match.
        int begin = Utility.ParseInt(start.SubStringLast(4));
        int end_ = Utility.ParseInt(end.SubStringLast(4));

        if (begin <= current && current <= end_)
        {
            //シナリオ再生のチェックを行う場合
            if (isSNCheck)
            {
                // When the row asks for the check, a match also needs ScenarioMan to report a
                // running monitor event. Otherwise the row is rejected even though it is in range.
                if (!Singleton<ScenarioMan>.Ins.IsRunMonitorEvent)
                {
                    Debug.Log("シナリオ発生なし");
                    return false;
                }
                else
                {
                    Debug.LogWarning("シナリオ発生".Red());
                }
            }
            return true;
        }
        return false;
    }

    private CameraChanger.MonitoringCameraType PerseCameraSetting(string value)
    {
        // Only the exact upper-case letters map to cameras. Anything else, including blank,
        // becomes None.
        switch (value)
        {
            case "A":
                return CameraChanger.MonitoringCameraType.CameraA;
            case "B":
                return CameraChanger.MonitoringCameraType.CameraB;
            case "C":
                return CameraChanger.MonitoringCameraType.CameraC;
            default:
                return CameraChanger.MonitoringCameraType.None;
        }
    }

    private void LoadMotionManageTable()
    {
        _MotionManageTableList.Clear();
        string path = GetMotionManageTablePath();
        using (var sr = new StreamReader(TextAssetUtility.OpenStream(path)))
        {
            // Rows are grouped. A row with text in column 0 starts a new table, and the rows after
            // it with column 0 blank belong to it. A finished table is added when the next one
            // starts, and the last one after the loop. The first line must therefore carry a table
            // ID, or its MotionSetTable list is never created.
            var newttable = new MotionManageTable();
            bool isFirst = true;
            while (!sr.EndOfStream)
            {
                string inbuf = sr.ReadLine();
                string[] values = inbuf.Split(',');
                if (values[0].HasValue())
                {
                    if (!isFirst)
                    {
                        _MotionManageTableList.Add(newttable);
                    }
                    isFirst = false;
                    newttable = new MotionManageTable();

                    newttable.TableID = values[0];
                    newttable.MotionSetTable = new List<MotionSetInTable>();
                }
                var newset = new MotionSetInTable();
                // Any non-empty text in column 5 marks a start entry. Columns 7 and 12 are not
                // read.
                newset.isStart = !(values[5] == string.Empty);
                newset.MotionSetID = values[6];
                newset.GroupID = values[8];
                newset.TopicHisTweetID = values[9];
                newset.TopicMyTweetID = values[10];
                newset.TopicID = values[11];
                newset.NormalTweetID = values[13];
                // Needs the dictionary from LoadMotionSet. An unknown ID logs an error and stores
                // the fallback set.
                newset._MotionSet = GetMotionSet(newset.MotionSetID);
                // -1 sends canGetTopic down the normal path for every row loaded here.
                newset.TopicCreateProc = -1;
                newttable.MotionSetTable.Add(newset);
            }
            _MotionManageTableList.Add(newttable);
        }
    }

    private string GetBathTableIDConstant()
    {
        // When MainSystem is not available, the first character's bath table is used.
        if (Singleton<MainSystem>.Ins == null)
        {
            return BathTableID1;
        }

        if (Singleton<MainSystem>.Ins.CharacterNoNow == 0)
        {
            return BathTableID1;
        }
        else
        {
            return BathTableID2;
        }
    }


    private MonitoringTextDataList _LoadText(TextType type, string targetGroupID)
    {
        // Player text has its own three-column layout and parser.
        if (type == TextType._____Tweet_P)
        {
            return _LoadTextPlayer(targetGroupID);
        }

        string path = GetTextDataPath(type);
        // Reads one row by position: group, talker, text, delay, then five voice columns.
        Func<List<string>, LoadDataMntTextData> func = values =>
            {
                int i = 0;
                var newtextdata = new LoadDataMntTextData();
                newtextdata.TextGroupID = values[i++];
                newtextdata.Talker = values[i++];
                newtextdata.Text = values[i++];
                newtextdata.NextTextDelay = values[i++].ToFloat();
                newtextdata.Voice = new List<string>();
                newtextdata.Voice.Add(values[i++]);
                newtextdata.Voice.Add(values[i++]);
                newtextdata.Voice.Add(values[i++]);
                newtextdata.Voice.Add(values[i++]);
                newtextdata.Voice.Add(values[i++]);
                return newtextdata;
            };
        // The whole file is parsed on every call, even though only one group is kept.
        List<LoadDataMntTextData> alldata = CreateDataListFromDat(path, func);

        bool isHit = false;
        MonitoringTextDataList tdl = new MonitoringTextDataList();
        for (int i = 0; i < alldata.Count; i++)
        {
            // A non-empty group ID marks the first row of a group, and continuation rows leave it
            // blank. Rows are skipped until the target group starts; after that, every row is
            // collected until a different group ID appears, which returns at once. With rows A,
            // blank, B, blank, C and target B, the result holds B's row and the blank row after
            // it.
            if (alldata[i].TextGroupID.HasValue())
            {
                if (alldata[i].TextGroupID != targetGroupID)
                {
                    if (isHit)
                    {
                        return tdl;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    // A later row that repeats the target ID starts the list over. So with B, x,
                    // B, y, the result holds only the second B row and y.
                    isHit = true;
                    tdl.TextGroupID = alldata[i].TextGroupID;
                    tdl.TextList = new List<MonitoringTextData>();
                }
            }

            if (!isHit)
            {
                continue;
            }

            var mtd = new MonitoringTextData();
            mtd.Talker = alldata[i].Talker;
            mtd.Text = alldata[i].Text;
            mtd.NextTextDelay = alldata[i].NextTextDelay;
            // All five voice columns are kept, whatever they contain.
            mtd.Voice = alldata[i].Voice.ToArray();
            tdl.TextList.Add(mtd);
        }

        // Reached at the end of the file. If the target was never found, this is the default list
        // with null TextGroupID and null TextList.
        return tdl;
    }

    private MonitoringTextDataList _LoadTextPlayer(string targetGroupID)
    {
        string path = GetTextDataPath(TextType._____Tweet_P);
        // Reads only the first three columns. The scan below follows the same group rules as
        // _LoadText.
        Func<List<string>, LoadDataMntTextDataPlayer> func = values =>
        {
            int i = 0;
            var newtextdata = new LoadDataMntTextDataPlayer();
            newtextdata.TextGroupID = values[i++];
            newtextdata.Talker = values[i++];
            newtextdata.Text = values[i++];
            return newtextdata;
        };
        List<LoadDataMntTextDataPlayer> alldata = CreateDataListFromDat(path, func);

        bool isHit = false;
        MonitoringTextDataList tdl = new MonitoringTextDataList();
        for (int i = 0; i < alldata.Count; i++)
        {
            if (alldata[i].TextGroupID.HasValue())
            {
                if (alldata[i].TextGroupID != targetGroupID)
                {
                    if (isHit)
                    {
                        return tdl;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    isHit = true;
                    tdl.TextGroupID = alldata[i].TextGroupID;
                    tdl.TextList = new List<MonitoringTextData>();
                }
            }

            if (!isHit)
            {
                continue;
            }

            var mtd = new MonitoringTextData();
            mtd.Talker = alldata[i].Talker;
            mtd.Text = alldata[i].Text;
            // Player rows have no delay column, so the delay is fixed at 0 and Voice is left null.
            mtd.NextTextDelay = 0f;
            tdl.TextList.Add(mtd);
        }

        return tdl;
    }

    private bool IsTargetData(MonitoringTextDataList textdata, string groupID)
    {
        // True only for a group whose ID is set and equals groupID. The default result of a failed
        // lookup never matches.
        if (!textdata.TextGroupID.HasValue())
        {
            return false;
        }
        if (textdata.TextGroupID != groupID)
        {
            return false;
        }
        return true;
    }

    private void LoadMotionSet()
    {
        MotionSetList.Clear();
        string path = GetMotionSetPath();
        using (var sr = new StreamReader(TextAssetUtility.OpenStream(path)))
        {
            // Uses the same grouping as the manage table: text in column 0 starts a new set.
            // newmotionset begins as an empty placeholder, and isfirst makes the first AddMotonSet
            // call discard it instead of storing it.
            var newmotionset = new MotionSet();
            bool isfirst = true;
            bool isfirstline = true;
            while (!sr.EndOfStream)
            {
                string inbuf = sr.ReadLine();
                string[] values = inbuf.Split(',');
                if (values[0].HasValue())
                {
                    AddMotonSet(ref isfirst, newmotionset);
                    // Reset so that the new set's ID and condition columns come from its first row
                    // only.
                    isfirstline = true;

                    newmotionset = new MotionSet();
                    newmotionset.MotionList = new List<MotionData>();
                }

                // Columns 0 and 32-37 are read only from the header row. Every row, the header
                // included, also becomes one MotionData.
                PerseMotionSetFirstLineOnlyData(ref isfirstline, ref newmotionset, values);
                MotionData newdata = PerseMotionSetEveryLineData(values);
                newmotionset.MotionList.Add(newdata);
            }
            // Stores the last set, because no later header row is left to flush it.
            AddMotonSet(ref isfirst, newmotionset);
        }
        // Dictionary.Add throws on a duplicate key, so every set ID in the file must be unique.
        CreateMotionSetDictionary();
    }

    private void PerseMotionSetFirstLineOnlyData(ref bool isfirstline, ref MotionSet motionset, string[] excelvalues)
    {
        if (!isfirstline)
        {
            return;
        }

        isfirstline = false;
        motionset.ID = excelvalues[0];
        motionset.UnlockFactor = excelvalues[32];
        motionset.PauseFactor = excelvalues[33];
        motionset.ResumeFactor = excelvalues[34];
        motionset.LockFactor = excelvalues[35];
        motionset.GiftID = excelvalues[36];
        motionset.ReplyType = excelvalues[37];
    }

    private MotionData PerseMotionSetEveryLineData(string[] excelvalues)
    {
        MotionData newdata = new MotionData();

        // Column map: 7 MobileAction letter, 8 MobileKmsID, 9 Locate, 10 KmpID, 12 tweet mark, 13
        // costume, 15-28 up to three fixed models, 29 EFFECT, 30 SE_ID, 31 GeneVoice.
        newdata.KmpID = excelvalues[10];
        newdata.Locate = PerseLocate(excelvalues[9]);
        newdata.MobileAction = PerseSmartType(excelvalues[7]);
        newdata.MobileKmsID = excelvalues[8];
        // Only the exact mark ○ enables tweeting.
        newdata.CanTweet = excelvalues[12] == "○";
        PerseKigaeNo(excelvalues[13], ref newdata.IsCostumeReturn, ref newdata.CostumeNo);

        newdata.EFFECT = excelvalues[29];
        newdata.SE_ID = PerseSEID(excelvalues[30]);
        newdata.GeneVoice = excelvalues[31];

        // The first call must stay first. It creates the list that the other two append to, even
        // when its own slot is empty.
        PerseFirstConstModel(ref newdata.ConstData, excelvalues);
        PerseSecondConstModel(ref newdata.ConstData, excelvalues);
        PerseThirdConstModel(ref newdata.ConstData, excelvalues);
        return newdata;
    }

    private void PerseFirstConstModel(ref List<ConstModel> list, string[] excelvalues)
    {
        list = new List<ConstModel>();
        if (excelvalues[15].HasValue())
        {
            ConstModel newdata = new ConstModel();
            newdata.PrefabID = excelvalues[15];
            newdata.MotionName = excelvalues[16];
            newdata.ConstJointNo = excelvalues[17];
            newdata.DispOnParts = excelvalues[19];
            newdata.DispOffParts = excelvalues[20];

            // A blank cycle column stores -1 instead of 0.
            if (excelvalues[18].HasValue())
            {
                newdata.DispChangeCycle = excelvalues[18].ToFloat();
                list.Add(newdata);
            }
            else
            {
                newdata.DispChangeCycle = -1f;
                list.Add(newdata);
            }
        }
    }

    private void PerseSecondConstModel(ref List<ConstModel> list, string[] excelvalues)
    {
        // The second and third slots read only the prefab, motion and joint columns, so their
        // DispChangeCycle stays 0.
        if (excelvalues[22].HasValue())
        {
            ConstModel newdata = new ConstModel();
            newdata.PrefabID = excelvalues[22];
            newdata.MotionName = excelvalues[23];
            newdata.ConstJointNo = excelvalues[24];
            list.Add(newdata);
        }
    }

    private void PerseThirdConstModel(ref List<ConstModel> list, string[] excelvalues)
    {
        if (excelvalues[26].HasValue())
        {
            ConstModel newdata = new ConstModel();
            newdata.PrefabID = excelvalues[26];
            newdata.MotionName = excelvalues[27];
            newdata.ConstJointNo = excelvalues[28];
            list.Add(newdata);
        }
    }

    #region Perse系
    private int PerseLocate(string strlocate)
    {
        // A blank cell becomes -1; other text goes through ToInt.
        if (!strlocate.HasValue())
        {
            return -1;
        }

        return strlocate.ToInt();
    }

    private void PerseKigaeNo(string strkigae, ref bool isreturn, ref string kigae)
    {
        if (!strkigae.HasValue())
        {
            isreturn = false;
            kigae = string.Empty;
            return;
        }

        // This fixed marker text sets IsCostumeReturn with an empty costume. Any other non-blank
        // text is stored as the costume number.
        if (strkigae == "テーブル指定に戻す")
        {
            isreturn = true;
            kigae = string.Empty;
            return;
        }

        isreturn = false;
        kigae = strkigae;
    }

    private int PerseSEID(string strSEID)
    {
        if (!strSEID.HasValue())
        {
            return -1;
        }

        return strSEID.ToInt();
    }
    private SmartType PerseSmartType(string value)
    {
        switch (value)
        {
            case "A":
                return SmartType.SType_A;
            case "B":
                return SmartType.SType_B;
            case "C":
                return SmartType.SType_C;
            default:
                return SmartType.___None;
        }
    }
    #endregion

    private void AddMotonSet(ref bool isfirst, MotionSet motionset)
    {
        // The first call only clears the flag, discarding the placeholder set made before any
        // header row.
        if (isfirst)
        {
            isfirst = false;
            return;
        }
        MotionSetList.Add(motionset);
    }


    private void CreateMotionSetDictionary()
    {
        // Positions follow MotionSetList order, so the third loaded set maps to 2.
        MotionSetList_Index = new Dictionary<string, int>();
        for (int i = 0; i < MotionSetList.Count; i++)
        {
            MotionSetList_Index.Add(MotionSetList[i].ID, i);
        }
    }

    //そのエピソードでプリロードする必要があるキャラデータを取得する
    public List<string> GetMotionPairListAtEpisode()
    {
        List<string> tkmList = GetEPTableAtThisEpsiode();               //そのエピソードにおけるすべてのTKMTableを取得
        List<string> kmsList = GetKmsListFormTkmList(tkmList);          //TKMに含まれるすべてのKMSを取得
        List<string> kmpList = GetKmpListFromKmsList(kmsList);          //KMS内の一コマすべてにある必要なUIを取得
        return kmpList;
    }

    List<string> GetEPTableAtThisEpsiode()
    {
        List<string> TKMIDList = new List<string>();

        // Drops the last two characters of the in-progress ID, so ev1_0203 becomes ev1_02. EP rows
        // whose BeginScenarioID starts with that prefix are then used.
        string episodePrefix = Singleton<ScenarioMan>.Ins.InProgressID.Substring(0, Singleton<ScenarioMan>.Ins.InProgressID.Length - 2);

        // Table IDs that are null for an unused time slot may be added here. GetKmsListFormTkmList
        // then skips them.
        foreach (var t in _EPMotionTableList.Where(t => t.BeginScenarioID.StartsWith(episodePrefix)))
        {
            TKMIDList.AddUnique(t.MorningTableID);
            TKMIDList.AddUnique(t.AfternoonTableID);
            TKMIDList.AddUnique(t.NightTableID);
        }
        // The bath table joins every episode's list except ev1_00 and ev2_00.
        if (!episodePrefix.IsAny("ev1_00", "ev2_00"))
        {
            TKMIDList.AddUnique(GetBathTableIDConstant());
        }
        return TKMIDList;
    }

    List<string> GetKmsListFormTkmList(List<string> tkmList)
    {
        List<string> KmsIDList = new List<string>();
        foreach (string s in tkmList)
        {
            if (!s.HasValue())
            {
                continue;
            }
            // Each remaining ID must name a loaded manage table, because GetMotionManageTable
            // returns null otherwise.
            MonitoringExcelData.MotionManageTable mt = GetMotionManageTable(s);
            foreach (MotionSetInTable set in mt.MotionSetTable)
            {
                KmsIDList.AddUnique(set.MotionSetID);
            }
        }
        // Gift sets are added before the mobile pass, so their MobileKmsID values are collected
        // too.
        AddGiftMotionSetID(ref KmsIDList);
        AddMobileMotionSetID(ref KmsIDList);
        return KmsIDList;
    }

    void AddGiftMotionSetID(ref List<string> list)
    {
        string episodePrefix = Singleton<ScenarioMan>.Ins.InProgressID.Substring(0, Singleton<ScenarioMan>.Ins.InProgressID.Length - 2);    //最後数値2つを削る
        // Any prefix that does not start with ev1 takes the kms2 IDs. The first episode, ev1_00 or
        // ev2_00, gets only the 8000 set; later episodes also get 8010 through 8050.
        if (episodePrefix.StartsWith("ev1"))
        {
            list.AddUnique("kms1_8000");
            if (episodePrefix == "ev1_00")
            {
                return;
            }
            list.AddUnique("kms1_8010");
            list.AddUnique("kms1_8020");
            list.AddUnique("kms1_8030");
            list.AddUnique("kms1_8040");
            list.AddUnique("kms1_8050");
        }
        else
        {
            list.AddUnique("kms2_8000");
            if (episodePrefix == "ev2_00")
            {
                return;
            }
            list.AddUnique("kms2_8010");
            list.AddUnique("kms2_8020");
            list.AddUnique("kms2_8030");
            list.AddUnique("kms2_8040");
            list.AddUnique("kms2_8050");
        }
    }

    void AddMobileMotionSetID(ref List<string> list)
    {
        List<string> mobileList = new List<string>();

        foreach (string set in list)
        {
            // Each ID goes through GetMotionSet, so an unknown one logs an error and contributes
            // the fallback set's mobile IDs.
            MonitoringExcelData.MotionSet motionSet = GetMotionSet(set);
            foreach (var data in motionSet.MotionList)
            {
                if (!data.MobileKmsID.HasValue())
                {
                    continue;
                }
                mobileList.AddUnique(data.MobileKmsID);
            }
        }
        // The walking sets go into the mobile list first. Union then yields list's IDs in their
        // order, followed by each mobile ID not already present.
        AddWalkingMobileMotionSet(ref mobileList);
        //２つのリストを合わせて重複を排除
        list = list.Union(mobileList).ToList();
    }

    void AddWalkingMobileMotionSet(ref List<string> mobileKms)
    {
        string episodePrefix = Singleton<ScenarioMan>.Ins.InProgressID.Substring(0, Singleton<ScenarioMan>.Ins.InProgressID.Length - 2);    //最後数値2つを削る
        // Uses the same ev1 test as AddGiftMotionSetID. The eight walking sets are added for every
        // episode of that character.
        if (episodePrefix.StartsWith("ev1"))
        {
            mobileKms.AddUnique("kms1_9100");
            mobileKms.AddUnique("kms1_9101");
            mobileKms.AddUnique("kms1_9102");
            mobileKms.AddUnique("kms1_9103");
            mobileKms.AddUnique("kms1_9105");
            mobileKms.AddUnique("kms1_9107");
            mobileKms.AddUnique("kms1_9108");
            mobileKms.AddUnique("kms1_9109");
        }
        else
        {
            mobileKms.AddUnique("kms2_9100");
            mobileKms.AddUnique("kms2_9101");
            mobileKms.AddUnique("kms2_9102");
            mobileKms.AddUnique("kms2_9103");
            mobileKms.AddUnique("kms2_9105");
            mobileKms.AddUnique("kms2_9107");
            mobileKms.AddUnique("kms2_9108");
            mobileKms.AddUnique("kms2_9109");

        }
    }

    List<string> GetKmpListFromKmsList(List<string> kmsList)
    {
        List<string> kmpIDList = new List<string>();
        foreach (string s in kmsList)
        {
            // Takes the KmpID of every row of every set, resolving each set through GetMotionSet.
            MonitoringExcelData.MotionSet motionSet = GetMotionSet(s);
            foreach (var data in motionSet.MotionList)
            {
                kmpIDList.AddUnique(data.KmpID);
            }
        }
        // These kmp1 IDs are added on every call, whichever character is current.
        kmpIDList.AddUnique("kmp1_2001");
        kmpIDList.AddUnique("kmp1_2010");
        kmpIDList.AddUnique("kmp1_2021");
        kmpIDList.AddUnique("kmp1_2012");
        kmpIDList.AddUnique("kmp1_2002");
        kmpIDList.AddUnique("kmp1_2020");

        kmpIDList.AddUnique("kmp1_2003");
        kmpIDList.AddUnique("kmp1_2030");

        kmpIDList.AddUnique("kmp1_2005");
        kmpIDList.AddUnique("kmp1_2050");

        kmpIDList.AddUnique("kmp1_2006");

        kmpIDList.AddUnique("kmp1_2007");
        kmpIDList.AddUnique("kmp1_2070");
        kmpIDList.AddUnique("kmp1_2078");
        kmpIDList.AddUnique("kmp1_2087");

        kmpIDList.AddUnique("kmp1_2079");
        kmpIDList.AddUnique("kmp1_2097");

        kmpIDList.AddUnique("kmp1_2089");
        kmpIDList.AddUnique("kmp1_2098");

        kmpIDList.AddUnique("kmp1_9999");
        return kmpIDList;
    }
}

#endregion
