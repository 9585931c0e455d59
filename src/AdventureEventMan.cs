/*
 * Turns a pending event request into a list of parsed command rows, or into shop text lines when a
 * shop or cafeteria visit has no event ID. Start runs EventLoad, which checks the request holders
 * in a fixed priority order and picks an EventType. LoadEventCommand combines the type's file
 * prefix, the one-based character number and ConvID's conversion of the table ID into a file name
 * and a start-row ID. LoadByteFile then reads that comma-separated file into EventCommandList,
 * from the start row up to the next event's start row. Callers read EventCommandList, ShopTexts,
 * CurrentLoadID and the loading flags after Start.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;
using System;

public class AdventureEventMan : Singleton<AdventureEventMan>
{
    /// <summary>
    /// Chosen by EventLoad and kept in CurrentLoadEventType. It also picks the file prefix in
    /// GetLoadEventFilePrefix and, through IsScenarioEventType, decides whether ConvID applies its
    /// "9" rule.
    /// </summary>
    public enum EventType
    {
        Adventure,
        Scenario,
        PreVisit,
        AfterVisit,
        Present,
    }

    // イベントの解説文構造体
    [Serializable]
    public struct AdventureEventData
    {
        /// <summary>
        /// May be empty on rows after an event's start row. Those rows are still read as part of
        /// the event, because only a non-empty ID can end the read.
        /// </summary>
        public string ID;
        public EventCommand Command;
        public string Name;
        public string SpeakerName;
        public string Text;
        /// <summary>
        /// True only when the end column holds exactly "終了".
        /// </summary>
        public bool IsEnd;
        public string BranchTargetID;
        public string JunctionID;
        public string PLFlagID;
        /// <summary>
        /// Each of the four Accumulate fields is None when its column text matches none of the
        /// listed values.
        /// </summary>
        public MainSystem.Persona3Kan Accumulate3Kan;
        public MainSystem.Persona2Kou Accumulate2Kou;
        public MainSystem.PersonaJung AccumulateJung;
        public MainSystem.Persona2Type Accumulate2Type;
        public string NPCID;
        /// <summary>
        /// NPCDirection, WindowDirection and BGDirection hold Num when their column has no
        /// recognised text, so Num marks a row that sets no direction.
        /// </summary>
        public NPCDirection NPCDirection;
        public string WindowID;
        public WindowDirection WindowDirection;
        public string BGID;
        public BGDirection BGDirection;
        public float GeneralTime;
        public int SoundBGMID;
        public int SoundSEID;
        /// <summary>
        /// Always five entries, taken from columns 30 to 34 of the row.
        /// </summary>
        public string[] SoundVoiceID;
        public string SpecialOrder;
    }

    // 使用しうるイベントのコマンド
    public enum EventCommand
    {
        Talk,
        BranchPoint,
        BranchFixed,
        BranchLoop,
        BranchLoopEnd,
        BranchTarget,
        Junction,
        FadeInB,
        FadeInW,
        FadeOutB,
        FadeOutW,
        FadeFlash,
        FadeBGCross,
        BGOnly,
        BGM,
        SE,
        Wait,
        None,
    }

    // 窓開閉の種類
    public enum WindowDirection
    {
        In,
        Out,
        Change,
        Num,
    }

    // 背景の状態
    public enum BGDirection
    {
        Sepia,
        Normal,
        Num,
    }

    // NPCの状態
    public enum NPCDirection
    {
        Normal,
        Grayout,
        Num,
    }

    /// <summary>
    /// Set before the file is read, so it holds the requested ID even when no start row matched.
    /// </summary>
    public string CurrentLoadID { get; private set; }                            // 現在読込中のシナリオ番号保持用

    /// <summary>
    /// LoadByteFile only appends to this list. Nothing in this class clears it, so rows from
    /// successive loads on the same instance pile up.
    /// </summary>
    public List<AdventureEventData> EventCommandList; // 現在読込中のイベントコマンド格納用
    /// <summary>
    /// Keyed by the first column of the shop text file. Dictionary.Add throws ArgumentException if
    /// the same key is loaded twice.
    /// </summary>
    public Dictionary<string, string> ShopTexts;

    public bool IsLoadingScenario;              // 今読んでいるのがシナリオかどうか
    public bool IsLoadingPresent;              // 今読んでいるのがプレゼントイベントかどうか
    public EventType CurrentLoadEventType;              // 今読んでいるイベントの種類

    // ================================================

    /// <summary>
    /// 起動時設定
    /// </summary>
    public void Awake()
    {
        // A second instance destroys itself before touching any state, so only the registered
        // instance builds the collections.
        if (this != Singleton<AdventureEventMan>.Ins)
        {
            Destroy(gameObject);
            return;
        }

        // These must exist before Start runs EventLoad, which appends to them.
        EventCommandList = new List<AdventureEventData>(); // イベント格納用リストの初期化
        ShopTexts = new Dictionary<string, string>();

    }

	void Start ()
    {
        EventLoad();
	}

    /// <summary>
    /// 読込むイベントを決める
    /// </summary>

    private void EventLoad()
    {
        // Both flags are cleared first. At most one is set below; pre-visit, after-visit and
        // adventure loads leave both false.
        IsLoadingScenario = false;
        IsLoadingPresent = false;

        // The request holders are checked in a fixed order: scenario, pre-visit, after-visit,
        // present, then the adventure area. Only the first pending request is loaded.
        if (Singleton<ScenarioMan>.Ins.LoadScenarioEventID.HasValue())
        {
            IsLoadingScenario = true;
            LoadEventCommand(Singleton<ScenarioMan>.Ins.LoadScenarioEventID, EventType.Scenario);
        }
        else if (Singleton<VisitTableMan>.Ins.NowRequestPreID != String.Empty)
        {
            LoadEventCommand(Singleton<VisitTableMan>.Ins.NowRequestPreID, EventType.PreVisit);
        }
        else if (Singleton<VisitTableMan>.Ins.NowRequestAfterID != String.Empty)
        {
            LoadEventCommand(Singleton<VisitTableMan>.Ins.NowRequestAfterID, EventType.AfterVisit);
        }
        else if (Singleton<MonitorPresentMan>.Ins.LoadPresentEventID != String.Empty)
        {
            IsLoadingPresent = true;
            LoadEventCommand(Singleton<MonitorPresentMan>.Ins.LoadPresentEventID, EventType.Present);
        }

        else
        {
            // Adventure is the fallback when no other request is pending.
            AdventureMan.Area curruntArea = Singleton<AdventureMan>.Ins.LoadAdvEventArea;
            string checkID = Singleton<AdventureMan>.Ins.LoadAdvEventID;

            switch (curruntArea)
            {
                case global::AdventureMan.Area.GeneralShop:

                    // With an empty ID, shops load their text table instead of an event. false
                    // selects the general-shop key "20000".
                    if(checkID == string.Empty) this.LoadShopText(false);
                    else this.LoadEventCommand(checkID, EventType.Adventure);
                    break;

                case global::AdventureMan.Area.Cafeteria:

                    if (checkID == string.Empty) this.LoadShopText(true);
                    else this.LoadEventCommand(checkID, EventType.Adventure);
                    break;

                default:

                    // Other areas always load an event. The ID goes to ConvID unchecked.
                    this.LoadEventCommand(checkID, EventType.Adventure);
                    break;
            }
        }
    }

    /// <summary>
    ///  IDの紐解き
    /// </summary>

    private void ConvID(string tableID, EventType type, ref string resFile, ref string resID)
    {
        // Scenario, pre-visit and after-visit IDs skip the "9" test. They need only five
        // characters, while other types need at least six for Substring(5,1).
        bool isScenarioEventType = IsScenarioEventType(type);

        // resFile arrives holding the prefix and character number built in LoadEventCommand, and
        // is extended here.
        string file = resFile;
        string id;

        if (!isScenarioEventType && tableID.Substring(5,1) == "9")
        {
            int ssNum = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
            // With character 0 and prefix "AdventureEvent1_", ID "su1_9945" gives the file
            // "AdventureEvent1_ss1_S" and the start ID "945000".
            file += "ss" + ssNum + "_S";
            id = tableID.Substring(5) + "000";
        }
        else
        {
            // Example: with prefix "ScenarioEvent1_" and ID "su1_0012", the file becomes
            // "ScenarioEvent1_su1_0_S" and the start ID becomes "012000".
            file += tableID.Substring(0,5) + "_S";
            id = tableID.Substring(5) + "000";
        }

        resFile = file;
        resID = id;

    }


    /// <summary>
    /// 指定されたコマンドファイルからイベントをリストに読み込む
    /// 引数イベントIDがCSV上のIDと同一になると読み込み開始
    /// そのイベントの終了フラグが立つ行まで読み込む
    /// その間に同一のIDが存在した場合は動作は未確定
    /// </summary>
    /// <param name="eventID">読み込むイベントのID</param>
    /// <param name="type">読み込むイベントの種類</param>
    private void LoadEventCommand(string eventID, EventType type)
    {
        // Recorded before the file lookup, so the log and callers see the request even if nothing
        // loads.
        this.CurrentLoadID = eventID;
        this.CurrentLoadEventType = type;

        string loadEventID = string.Empty;

        string loadEventFile = GetLoadEventFilePrefix(type);

        // The character number is one-based in file names: character 0 gives "…Event1_".
        int num = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
        loadEventFile += num + "_";
            
        ConvID(eventID, type, ref loadEventFile, ref loadEventID);

        // The found/not-found result is discarded. A missing start row just leaves
        // EventCommandList unchanged.
        LoadByteFile(loadEventFile, loadEventID);

        Debug.Log("[AdvEventMan]".Yellow() 
            + "イベント [{0}]({1}) を開始".Formats(this.CurrentLoadID, this.CurrentLoadEventType.ToString()));
    }

    /// <summary>
    /// 決められた一つのファイルをストリーム処理し、一行毎にリストへ格納する
    /// </summary>
    /// <param name="loadEventFile">読み込むファイル名</param>
    /// <param name="loadEventID">読み込むIDの番号名(e.g. 00f=3桁,000000=6桁など、固定値)</param>
    /// <returns>読み込みに成功したか</returns>
    bool LoadByteFile(string loadEventFile, string loadEventID)
    {
        Stream st = null;
        // The file name has no extension here; TextAssetUtility resolves it under
        // Data/02Adventure.
        st = TextAssetUtility.OpenStream("Data/02Adventure/" + loadEventFile);

        // Stays false until the exact start row is seen. After that, every following row is taken
        // until the stop row.
        bool judge = false; //読込むIDに一致するリストが見つかったかを判断する

        using (var sr = new StreamReader(st, true))
        {
            while (!sr.EndOfStream == true)
            {
                var line = sr.ReadLine();
                var values = line.Split(',');

                int i = 0;

                // すでに読み込み済み かつ イベントIDが存在するようになったらストップ
                if (judge && values[0] != "" && values[0].Substring(3, 3) == "000")
                {
                    // The stop row is the next event's start row: a non-empty ID whose characters
                    // 3 to 5 are "000", e.g. "946000". It is not added. The current start row fits
                    // the same pattern but passes because judge was still false.
                    break;
                }

                // 読み込みIDライン未発見
                else if (judge == false && values[0] != loadEventID)
                {
                    // Rows before the start row must equal loadEventID exactly, e.g. "945000".
                    continue;
                }

                judge = true; // この行から読み込むデータであることを意味する

                AdventureEventData adventureEventData;

                // Columns are found by position after a plain comma split. A comma inside any text
                // field shifts every later column.
                adventureEventData.ID = values[i++]; // IDを取得して、次
                // Columns 1 to 3 are skipped, so the command is read from column 4.
                i = i + 3; // 使用しない自由枠をスキップ

                // Unknown command text becomes None. Black fades accept both half-width and
                // full-width brackets; white fades accept only full-width ones.
                switch (values[i++])
                {
                    case "会話":
                        adventureEventData.Command = EventCommand.Talk;
                        break;
                    case "選択分岐":
                        adventureEventData.Command = EventCommand.BranchPoint;
                        break;
                    case "固定選択":
                        adventureEventData.Command = EventCommand.BranchFixed;
                        break;
                    case "周回分岐":
                        adventureEventData.Command = EventCommand.BranchLoop;
                        break;
                    case "周回終了":
                        adventureEventData.Command = EventCommand.BranchLoopEnd;
                        break;
                    case "分岐先":
                        adventureEventData.Command = EventCommand.BranchTarget;
                        break;
                    case "合流":
                        adventureEventData.Command = EventCommand.Junction;
                        break;
                    case "フェードイン(黒)":
                    case "フェードイン（黒）":
                        adventureEventData.Command = EventCommand.FadeInB;
                        break;
                    case "フェードイン（白）":
                        adventureEventData.Command = EventCommand.FadeInW;
                        break;
                    case "フェードアウト(黒)":
                    case "フェードアウト（黒）":
                        adventureEventData.Command = EventCommand.FadeOutB;
                        break;
                    case "フェードアウト（白）":
                        adventureEventData.Command = EventCommand.FadeOutW;
                        break;
                    case "点滅フェード":
                        adventureEventData.Command = EventCommand.FadeFlash;
                        break;
                    case "背景クロスフェード":
                        adventureEventData.Command = EventCommand.FadeBGCross;
                        break;
                    case "背景絵のみ表示":
                        adventureEventData.Command = EventCommand.BGOnly;
                        break;
                    case "BGM":
                        adventureEventData.Command = EventCommand.BGM;
                        break;
                    case "SE":
                        adventureEventData.Command = EventCommand.SE;
                        break;
                    case "待機":
                        adventureEventData.Command = EventCommand.Wait;
                        break;
                    default:
                        adventureEventData.Command = EventCommand.None;
                        break;
                }

                adventureEventData.Name = values[i++];
                adventureEventData.SpeakerName = values[i++];
                adventureEventData.Text = values[i++];

                // Column 8 marks the row that ends the event's playback; it does not end the
                // reading here.
                if (values[i++] == "終了")
                {
                    adventureEventData.IsEnd = true;
                }
                else
                {
                    adventureEventData.IsEnd = false;
                }

                adventureEventData.BranchTargetID = values[i++];
                adventureEventData.JunctionID = values[i++];
                adventureEventData.PLFlagID = values[i++];

                // Columns 12 to 15 hold the four personality accumulations, each mapped to a
                // MainSystem enum.
                switch (values[i++])
                {
                    case "感情":
                        adventureEventData.Accumulate3Kan = MainSystem.Persona3Kan.Emotion;
                        break;
                    case "感覚":
                        adventureEventData.Accumulate3Kan = MainSystem.Persona3Kan.Sensation;
                        break;
                    case "直観":
                        adventureEventData.Accumulate3Kan = MainSystem.Persona3Kan.Intuition;
                        break;
                    default:
                        adventureEventData.Accumulate3Kan = MainSystem.Persona3Kan.None;
                        break;
                }

                switch (values[i++])
                {
                    case "外向":
                        adventureEventData.Accumulate2Kou = MainSystem.Persona2Kou.Extrovert;
                        break;
                    case "内向":
                        adventureEventData.Accumulate2Kou = MainSystem.Persona2Kou.Introvert;
                        break;
                    default:
                        adventureEventData.Accumulate2Kou = MainSystem.Persona2Kou.None;
                        break;
                }

                switch (values[i++])
                {
                    case "外向_感情":
                        adventureEventData.AccumulateJung = MainSystem.PersonaJung.ExtroEmotion;
                        break;
                    case "外向_感覚":
                        adventureEventData.AccumulateJung = MainSystem.PersonaJung.ExtroSensation;
                        break;
                    case "外向_直観":
                        adventureEventData.AccumulateJung = MainSystem.PersonaJung.ExtroIntuition;
                        break;
                    case "内向_感情":
                        adventureEventData.AccumulateJung = MainSystem.PersonaJung.IntroEmotion;
                        break;
                    case "内向_感覚":
                        adventureEventData.AccumulateJung = MainSystem.PersonaJung.IntroSensation;
                        break;
                    case "内向_直観":
                        adventureEventData.AccumulateJung = MainSystem.PersonaJung.IntroIntuition;
                        break;
                    default:
                        adventureEventData.AccumulateJung = MainSystem.PersonaJung.None;
                        break;
                }

                switch (values[i++])
                {
                    case "真相":
                        adventureEventData.Accumulate2Type = MainSystem.Persona2Type.Truth;
                        break;
                    case "恋愛":
                        adventureEventData.Accumulate2Type = MainSystem.Persona2Type.Romance;
                        break;
                    default:
                        adventureEventData.Accumulate2Type = MainSystem.Persona2Type.None;
                        break;
                }

                // Column 16 is skipped; the NPC ID is column 17 and its direction is column 18.
                i = i + 1; //未使用枠

                adventureEventData.NPCID = values[i++];

                switch (values[i++])
                {
                    case "通常":
                        adventureEventData.NPCDirection = NPCDirection.Normal;
                        break;
                    case "グレー":
                        adventureEventData.NPCDirection = NPCDirection.Grayout;
                        break;
                    default:
                        adventureEventData.NPCDirection = NPCDirection.Num;
                        break;
                }

                i = i + 1; //未使用枠

                // The window ID is column 20 after skipping column 19; the window direction is
                // column 21.
                adventureEventData.WindowID = values[i++];

                switch (values[i++])
                {
                    case "IN":
                        adventureEventData.WindowDirection = WindowDirection.In;
                        break;
                    case "OUT":
                        adventureEventData.WindowDirection = WindowDirection.Out;
                        break;
                    case "切り替え":
                        adventureEventData.WindowDirection = WindowDirection.Change;
                        break;
                    default:
                        adventureEventData.WindowDirection = WindowDirection.Num;
                        break;
                }

                i = i + 1; //未使用枠

                // Column 22 is skipped; the background ID and direction are columns 23 and 24.
                adventureEventData.BGID = values[i++];

                switch (values[i++])
                {
                    case "セピア":
                        adventureEventData.BGDirection = BGDirection.Sepia;
                        break;
                    case "通常":
                        adventureEventData.BGDirection = BGDirection.Normal;
                        break;
                    default:
                        adventureEventData.BGDirection = BGDirection.Num;
                        break;
                }

                // Column 25 is parsed by Utility.ParseFloat; columns 27 and 29 give the BGM and SE
                // numbers, with 26 and 28 skipped.
                adventureEventData.GeneralTime = Utility.ParseFloat(values[i++]);

                i = i + 1; //未使用枠

                adventureEventData.SoundBGMID = Utility.ParseInt(values[i++]);

                i = i + 1; //未使用枠

                adventureEventData.SoundSEID = Utility.ParseInt(values[i++]);

                adventureEventData.SoundVoiceID = new string[5];
                for (int j = 0; j < 5; j++)
                {
                    adventureEventData.SoundVoiceID[j] = values[i++];
                }

                // The special order is column 35, so every row read needs at least 36 columns or
                // indexing throws.
                adventureEventData.SpecialOrder = values[i++];

                EventCommandList.Add(adventureEventData);
            }
        }

        // True when the start row was found, even if the next row already ended the event.
        return (judge);
    }

    /// <summary>
    ///  どのイベントタイプだったらどのファイルと連携するのか
    /// </summary>
    private string GetLoadEventFilePrefix(EventType type)
    {
        // Pre-visit and after-visit events share the scenario files; they differ only in
        // CurrentLoadEventType.
        switch (type)
        {
            case EventType.Adventure:
                return "AdventureEvent";

            case EventType.Scenario:
                return "ScenarioEvent";

            case EventType.PreVisit:
                return "ScenarioEvent";

            case EventType.AfterVisit:
                return "ScenarioEvent";

            case EventType.Present:
                return "PresentEvent";

            default:
                return "AdventureEvent";
        }
    }
    
    private bool IsScenarioEventType(EventType type)
    {
        // True for exactly the three types that use the "ScenarioEvent" prefix.
        if (type == EventType.Scenario)
        {
            return true;
        }
        else if (type == EventType.PreVisit)
        {
            return true;
        }
        else if (type == EventType.AfterVisit)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// ショップ用のテキストを読み込む
    /// </summary>

    private void LoadShopText(bool isCafe)
    {
        // The cafeteria block starts at row "10000" and the general shop at row "20000".
        string eKey = "10000";
        if (!isCafe)
        {
            eKey = "20000";
        }

        Stream st = null;
        // Both shops read one shared file; only the start key differs.
        st = TextAssetUtility.OpenStream("Data/02Adventure/AdventureShopText_" + "shop_" + "tx");

        bool judge = false; //読込むIDに一致するリストが見つかったかを判断する

        using (var sr = new StreamReader(st, true))
        {
            while (!sr.EndOfStream == true)
            {
                var line = sr.ReadLine();
                var values = line.Split(',');

                // Rows before the key row are skipped. After it, each row is stored regardless of
                // its key.
                if (judge == false && values[0] != eKey)
                {
                    continue;
                }

                judge = true; // この行から読み込むデータであることを意味する

                ShopTexts.Add(values[0], values[1]);

                // The row whose third column contains "退出時" is stored and then ends the read.
                // Without it, reading continues to the end of the file.
                if (values[2] != string.Empty && values[2].Contains("退出時"))
                    break;
            }
        }

    }

}
