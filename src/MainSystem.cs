/*
 * Holds the game's central state (current episode index, time zone, personality and ending
 * tallies, dream gauge, option settings and a recent-scene list) and keeps it in step with save
 * data through SaveDataManager. Awake sets defaults, Start loads the saved options, and
 * OnTriggerInitialize derives the episode from ScenarioMan's in-progress scenario ID and then
 * loads tallies, time zone and character number from saves. Advancing the time zone saves it, runs
 * the day-change draws on wrap-around and then notifies scene, gift, child handlers and scenario
 * checks in a fixed order. Each tally adder writes the whole AccumInfo back to save, and the
 * ranking methods break ties at random.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// メインシステム
/// システム全般を司る中核クラス、リソース読み込みなどもここに書く
/// </summary>
public class MainSystem : InitSingleton<MainSystem>
{

    /// <summary>
    /// AddDreamPoint clamps the gauge to this value and raises IsDreamGaugeMax once it is reached.
    /// </summary>
    public const float DreamGaugePointMax = 10f; // ドリーム通知ゲージの最大量

    public const float TEXT_DISP_TIME = 10f;

    public float ConfigAutoPlayWaitTime = 3f;

    /// <summary>
    /// Serializable so it can be stored as Save.Option.Config; LoadOption replaces the default
    /// instance with the saved one, and SetConfig writes it back. Volumes start at
    /// ConfigStandardVolume (4).
    /// </summary>
    [Serializable]
    public class OptionConfig
    {
        public int  VolumeBGM = ConfigStandardVolume;
        public int  VolumeSE = ConfigStandardVolume;
        public int  VolumeVoice = ConfigStandardVolume;
        public bool IsMuteBGM = false;
        public bool IsMuteSE = false;
        public bool IsMuteVoice = false;
        public bool IsAutoPlay = false;

        /// <summary>
        /// When true, LoadOption and SetConfig set Screen.sleepTimeout to NeverSleep; otherwise the
        /// device's own setting applies.
        /// </summary>
        public bool IsNoSleep = false;
    }

    public OptionConfig Option {
        get; private set;
    }

    public const int ConfigStandardVolume = 4;

    int _CharacterNoNow = 0;

    /// <summary>
    /// Running tallies stored as Save.Accumulation. Each array is indexed by its enum cast to int,
    /// so its length is the member count without None: Pers3Kan 3, Pers2Kou 2, the three Jung
    /// arrays 6, Pers2Type 2, PersAction 4, EndingPoints 3. Point3Kan2Kou is rebuilt by
    /// CalcJungPoint from Pers3Kan and Pers2Kou.
    /// </summary>
    [Serializable]
    public class AccumInfo {
        public float[]       Pers3Kan = new float[3];
        public float[]       Pers2Kou = new float[2];
        public int[]        PersJung = new int[Enum.GetValues(typeof(MainSystem.PersonaJung)).Length - 1];
        public float[]      Pers2Type = new float[2];
        public float[]      PersAction = new float[4];
        public float[]      EndingPoints = new float[3];
        public float[]      Point3Kan2Kou = new float[Enum.GetValues(typeof(MainSystem.PersonaJung)).Length - 1];
        public int[]       PointJung = new int[Enum.GetValues(typeof(MainSystem.PersonaJung)).Length - 1];
    }

    public enum Character {
        First,
        Second
    }

    /// <summary>
    /// Morning, Afternoon and Night are the real time zones and Num is their count, used by
    /// ProgressTimeZone as the wrap-around limit. Both lies past Num; CheckTimeZoneIn treats any
    /// value at or past Num as morning-or-afternoon.
    /// </summary>
    public enum TimeZone {
        Morning,
        Afternoon,
        Night,
        Num,
        Both
    }

    public enum EndingPoint{
        A,
        B,
        C,
        None
    }

    public enum Persona3Kan{
        Emotion,
        Sensation,
        Intuition,
        None
    }

    public enum Persona2Kou{
        Extrovert,
        Introvert,
        None
    }

    /// <summary>
    /// Members pair Extro and Intro for Emotion, Sensation and Intuition in Persona3Kan order, so
    /// index i combines Persona3Kan i / 2 with Persona2Kou i % 2, which CalcJungPoint relies on.
    /// </summary>
    public enum PersonaJung{
        ExtroEmotion,
        IntroEmotion,
        ExtroSensation,
        IntroSensation,
        ExtroIntuition,
        IntroIntuition,
        None
    }


    //2Kou2Type
    public enum Persona2Type{
        Truth,
        Romance,
        None
    }

    public enum PersonaAction{
        Doubt,
        NoDoubt,
        Provoking,
        NoProvoking,
        None
    }

    /// <summary>
    /// エピソードガチャ毎の分類
    /// ドリームエピソード以外初期化しているが、念のため0で初期化
    /// </summary>
    public enum EPSeparate1 {
        /// <summary>
        /// The numeric values matter: ScenarioIDToEPSeparate parses the two-digit episode part of a
        /// scenario ID as a number and, from 4 upward, adds one to step past EP3_2, so "04" becomes
        /// EP4 and "06" becomes EP6. Reordering members changes that mapping.
        /// </summary>
        EP0 = 0,     // 始めから
        EP1,         // 夏の嵐
        EP2,         // 夕立ちを追いかけて
        EP3_1,       // 三つの予感1
        EP3_2,       // 三つの予感2
        EP4,         // 君がいる日々
        EP5,         // 夏祭り
        EP6,         // 夏の終わり
        ED,          // エンディングと番外は違うけれども送っておく（エンディングは受け取っている可能性がなく、番外はおまけなので初期化する必要がない）
        NUM
    }

    const int SceneHistoryLimit = 10; // シーン履歴の個数上限

    public List<string> SceneHistory = new List<string>(); // シーン履歴（後方が最近通ったシーン）


    /// <summary>
    /// キャラごとですが、基本主人公１人で作っているのでキャラ番号で要素を参照する
    /// </summary>
    public int CharacterNoNow
    {
		set {
		    _CharacterNoNow = value;
		}
		get {
		    return _CharacterNoNow;
		}
    }

    public static UIDef.Chara CurrentChara { // キャラクタ番号
        get {
            if(Singleton<MainSystem>.Ins == null) { 
                return UIDef.Chara.Haruto; 
            } else { 
                return UIDef.Chara.Haruto; 
            }
        }
    }

    /// <summary>
    /// 今やっている部の情報
    /// </summary>
    public int EPNowNo
    {
	    get; private set;
    }

    /// <summary>
    /// 時間帯
    /// </summary>
    public TimeZone TimeZoneNow
    {
	    get; private set;
    }

    public AccumInfo Accum
    {
        get; private set;
    }

    /// <summary>
    /// 現在のドリームゲージ量
    /// </summary>
    public float DreamGaugePoint
    {
        get; private set;
    }

    /// <summary>
    /// ドリーム発動可能な状態かどうか
    /// </summary>
    public bool IsDreamGaugeMax
    {
        get; private set;
    }

    /// <summary>
    /// Awake
    /// </summary>
    public void Awake() {
        // A second MainSystem destroys its own GameObject and returns, so only the singleton
        // instance sets up state.
        if (this != Singleton<MainSystem>.Ins) {
            Destroy(gameObject);
            return;
        }

        TimeZoneNow = TimeZone.Night; // 最初は夜で。すぐ朝に遷りますが。

        // These defaults stand only until Start runs LoadOption.
        Option = new OptionConfig();

        // ドリーム関連
        ResetDreamPoint();

        // @@@ using for Android
        Application.targetFrameRate = 30;

        // @@@ バックグラウンド読み込みの優先度を最低に設定
        Application.backgroundLoadingPriority = ThreadPriority.Low;
    }

    /// <summary>
    /// Start
    /// </summary>
	protected override void Start () {
        // Between Awake and this call Option holds defaults; LoadOption swaps in the saved config.
        base.Start();
        LoadOption();
    }

    void LoadOption() {
        var opt = SaveDataManager.I.GetSaveData<Save.Option>();
        // Option now refers to the saved config object, which SetConfig later changes in place and
        // stores back.
        Option = opt.Config;
        Screen.sleepTimeout = opt.Config.IsNoSleep? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting; // @@@ sleep制御
    }

    public override void OnTriggerInitialize() {
        // EPNowNo is set directly first so that UpdateEPNowNo, given the same ID, finds no change
        // and does not ask AdventureMan to regenerate its event tasks during initialization.
        EPNowNo = ScenarioIDToEPSeparate(Singleton<ScenarioMan>.Ins.InProgressID);
        UpdateEPNowNo(Singleton<ScenarioMan>.Ins.InProgressID);
        LoadForSaveData();
    }

    /// <summary>
    /// セーブデータ読み込み
    /// </summary>
    void LoadForSaveData() {
        var accum = SaveDataManager.I.GetSaveData<Save.Accumulation>();
        Accum = accum.Accum;

        var scenario = SaveDataManager.I.GetSaveData<Save.Scenario>();
        TimeZoneNow = scenario.TimeZone;

        var system = SaveDataManager.I.GetSaveData<Save.SystemData>();
        // The character number is forced to 0 in SystemData and saved, then copied into
        // CharacterNoNow.
        system.CharacterNoNow = 0;

        CharacterNoNow = system.CharacterNoNow;

        SaveDataManager.I.Save<Save.SystemData>();
    }

    /// <summary>
    /// 時間が進行する処理
    /// </summary>
    public void ProgressTimeZone(bool isAfterAdv = false) {

        TimeZoneNow += 1;

        // Reaching Num means the day is over: the day-change draws run while TimeZoneNow still
        // equals Num, and only then does it wrap to Morning.
        if(TimeZoneNow >= TimeZone.Num) {
            ExecProcDateChange();
            TimeZoneNow = TimeZone.Morning;
        }

        // The new time zone is written to the Scenario save entry before the scene and event
        // handlers are notified.
        var tmpScenario = SaveDataManager.I.GetSaveData<Save.Scenario>();
        tmpScenario.TimeZone = TimeZoneNow;
        
        SaveDataManager.I.SetSaveData(tmpScenario);
        
        // シーンの処理
        Singleton<SceneMan>.Ins.TimeChange(TimeZoneNow);

        // 表で宣言、定義ではない（できない）ので直接やる
        UpdateEventForTimeZone(isAfterAdv);
    }

    /// <summary>
    /// 朝まで時間経過する
    /// </summary>
    public void ProgressTimeZoneToMorning() {
        // Each ProgressTimeZone step fires its own events, so from Morning three steps are taken
        // (Afternoon, Night, next Morning), from Afternoon two and from Night one. Any other value
        // is logged as an error and nothing advances.
        switch(TimeZoneNow){
        case TimeZone.Morning:
            ProgressTimeZone();
            ProgressTimeZone();
            ProgressTimeZone();

            break;
        case TimeZone.Afternoon:
            ProgressTimeZone();
            ProgressTimeZone();

            break;
        case TimeZone.Night:
            ProgressTimeZone();

            break;
        default:
            Debug.LogError("朝でも昼でも夜でもなければエラー");

            break;
        }
    }

    /// <summary>
    /// 現在やっている部区切りを設定します
    /// シナリオIDを元に進めます
    /// システムデータにセーブはしませんのでセーブしていない分も計算出来ます（直接セーブ呼んでますが）
    /// 戻り値は変化の有無
    /// </summary>
    public bool UpdateEPNowNo( string scenarioID ) {
        // Returns true only when the episode index differs from the previous one, and only then
        // are AdventureMan's general event tasks regenerated. The new index is not saved here.
        int epNowNoPre = EPNowNo;
        EPNowNo = ScenarioIDToEPSeparate( scenarioID );

        bool isChange = epNowNoPre != EPNowNo;

        if(isChange) {
            // アドベンチャー再抽出
            Singleton<AdventureMan>.Ins.RegenerateGeneralEventTaskOnEPChange();
        }
        return isChange;
    }

    public string GetDefaultScenarioID() {
        // Used by ScenarioIDToEPSeparate when the given ID has no value; it maps to EP0.
        return "ev1_0000";
    }

    /// <summary>
    /// シナリオID(ev1_0000 等）を、EPSeparate に変換して返す
    /// </summary>
    int ScenarioIDToEPSeparate(string scenarioID) {

        if (!scenarioID.HasValue()) { 
            scenarioID = GetDefaultScenarioID();
        }

        // Characters 4-5 hold the episode digits: for "ev1_0000" they are "00". Episode "03" is
        // split by characters 6-7: "ev1_0340" gives 40 and EP3_1, "ev1_0341" gives 41 and EP3_2.
        string sceneName = scenarioID.Substring(4, 2);
        if(sceneName == "03") {
            int tmpScenarioNum = Utility.ParseInt(scenarioID.Substring(6, 2));
            if(tmpScenarioNum <= 40) {
                return (int)EPSeparate1.EP3_1;
            }
            else {
                return (int)EPSeparate1.EP3_2;
            }
        }
        else {
            // Enum.Parse accepts a numeric string, so "05" yields value 5 (EP4); being at or past
            // EP3_2 it is shifted to 6, EP5. A non-numeric episode part makes Enum.Parse throw.
            EPSeparate1 NowEPNo = (EPSeparate1)Enum.Parse(typeof(EPSeparate1), sceneName); // エピソードの番号とシナリオ番号を紐付け
            if(NowEPNo >= EPSeparate1.EP3_2) {
                NowEPNo += 1;
            }
            return (int)NowEPNo;
        }
    }

    /// <summary>
    /// 現在のエピソードの個数を返します
    /// </summary>
    public int getEPSeparateNum( int charaNo = -1 ) {
        // An argument of -1 means the current character. Only character 0 has episodes, giving
        // EPSeparate1.NUM (9); any other number returns -1.
        int num = -1;

        if(charaNo == -1) charaNo = CharacterNoNow;

        switch(charaNo) {
        case 0: // 主人公
            num = (int)EPSeparate1.NUM;
            break;
        default:
            break;
        }
        return num;
    }

    public UIDef.Episode GetCurrentEpisode() {
        var tmpScenarioID = Singleton<ScenarioMan>.Ins.InProgressID;
        var episode = UIDef.ToEpisode(tmpScenarioID);
        return episode;
    }


    //EP部分の引数を受け取ってその番目の条件がtrueかどうかを返します
    public bool CheckEPSeparateIn(List<bool> epList) {
        // epList holds one flag per episode index; a list too short to reach EPNowNo counts as
        // false instead of throwing.
        if(epList.Count <= EPNowNo) {
            return false;
        }

        return epList[EPNowNo];
    }

	public int GetDiffEPSeparateIdx(int ep) {
	    // An ep not below getEPSeparateNum() is replaced by 0 before subtracting. Example: ep 5
	    // with EPNowNo 2 gives 3; ep 12 with EPNowNo 2 gives -2.
	    int ret = 0;
	    if(ep < getEPSeparateNum()) {
		ret = ep;
	    }
	    
	    return ret - EPNowNo;
	}

    /// <summary>
    /// EPSeparate1型を文字列のEPに変換
    /// </summary>
    public string ConvEPSepToEPString() {
        // Takes the third character of the member name: EP2 gives "2", EP3_1 and EP3_2 both give
        // "3", and ED, only two characters long, gives an empty string. Characters other than
        // First also get an empty string.
        string ret = string.Empty;
        switch(CharacterNoNow) {
            case (int)MainSystem.Character.First: // 主人公
                EPSeparate1 eps1 = (EPSeparate1)EPNowNo;
                string epName = eps1.ToString();
                ret = epName.Length > 2 ? epName.Substring(2, 1) : string.Empty;

                break;
            default:

                break;
        }
        return ret;
    }

    /// <summary>
    /// String型のEPをEPSeparate1に変換
    /// </summary>
    public int ConvStrEPSeparate(string stringEP) {
        // An empty string or a character other than First gives -1. Enum.Parse takes a member name
        // such as "EP3_1" or a numeric string and throws on an unknown name.
        int ret = -1;
        if(stringEP == string.Empty) {
            return ret;
        }
        switch(CharacterNoNow) {
            case (int)MainSystem.Character.First: // 主人公
                ret = (int)Enum.Parse(typeof(EPSeparate1), stringEP);
                break;
            default:
                break;
        }
        return ret;
    }


    /// <summary>
    /// 現在の時間を計算します
    /// </summary>
    public bool CheckTimeZoneIn(TimeZone time) {

        // Num and Both both mean morning or afternoon here and return true in either; at night
        // they fall through to the plain equality test.
        if(time >= TimeZone.Num) { // 朝 or 昼ならOKとしている
            if(TimeZoneNow == TimeZone.Morning || TimeZoneNow == TimeZone.Afternoon) {
                return true;
            }
        }

        return TimeZoneNow == time;
    }

    public void SetConfig(int bgm, bool mutebgm, int se, bool mutese, int voice, bool mutevoice, bool auto, bool noSleep) // @@@ sleep制御
    {
        // Option is changed in place, the screen sleep setting takes effect at once, and the same
        // object is passed back to SetSaveData inside Save.Option.
        Option.VolumeBGM    = bgm;
        Option.IsMuteBGM    = mutebgm;
        Option.VolumeSE     = se;
        Option.IsMuteSE     = mutese;
        Option.VolumeVoice  = voice;
        Option.IsMuteVoice  = mutevoice;
        Option.IsAutoPlay   = auto;

        Option.IsNoSleep    = noSleep;
        Screen.sleepTimeout = noSleep? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting; // @@@ sleep制御

        var opt        = SaveDataManager.I.GetSaveData<Save.Option>();
        opt.Config     = Option;
        SaveDataManager.I.SetSaveData(opt);
	}

#region 人格の実装>>>

    public void AddAccum3Kan(Persona3Kan type,float add = 1){
        // None is rejected because its value equals the array length (3 here), so indexing with it
        // would run past the array. Raising a 3Kan tally also recomputes Point3Kan2Kou before the
        // tallies are saved.
        if(type == Persona3Kan.None) {
            return;
        }
        Accum.Pers3Kan[(int)type] += add;
        CalcJungPoint();
        SaveAccum();
    }

    public void AddAccum2Kou(Persona2Kou type, float add = 1){
        // Same None guard; this also recomputes Point3Kan2Kou, since the Extro/Intro shares scale
        // every Jung score.
        if(type == Persona2Kou.None) {
            return;
        }
        Accum.Pers2Kou[(int)type] += add;
        CalcJungPoint();
        SaveAccum();
    }

    /// <summary>
    /// Unlike the 3Kan and 2Kou adders, this does not recompute Point3Kan2Kou; PersJung only sets
    /// the cap on PointJung used by IsTopJung and IsTop(PersonaJung).
    /// </summary>
    public void AddAccumJung(PersonaJung type, int add = 1){
        if(type == PersonaJung.None) {
            return;
        }
        Accum.PersJung[(int)type] += add;
        SaveAccum();
    }

    public void AddJungPoint(PersonaJung type){
        if(type == PersonaJung.None) {
            return;
        }
        // Adds exactly one per call; IsTopJung counts each point as 20, capped by the smallest
        // PersJung tally.
        Accum.PointJung[(int)type]++;
        SaveAccum();
    }

    public void AddAccum2Type(Persona2Type type, float add = 1){
        if(type == Persona2Type.None) {
            return;
        }
        Accum.Pers2Type[(int)type] += add;
        SaveAccum();
    }

    public void AddAccumAction(PersonaAction type, float add = 1) {
        if(type == PersonaAction.None) {
            return;
        }
        // The index follows PersonaAction order, so Doubt/NoDoubt are 0/1 and
        // Provoking/NoProvoking 2/3, the pairs compared by IsTopActionDoubt and
        // IsTopActionProvoking.
        Accum.PersAction[(int)type] += add;
        SaveAccum();
    }

    /// <summary>
    /// エンディングポイント追加
    /// </summary>
    public void AddEndingPoint(EndingPoint type, float add = 1) {
        if(type == EndingPoint.None) {
            return;
        }
        // A, B and C map to indices 0, 1 and 2; None is rejected since it equals the array length.
        Accum.EndingPoints[(int)type] += add;
        SaveAccum();
    }

    /// <summary>
    /// Stores the current AccumInfo into the Accumulation save entry; every adder calls it so save
    /// data follows each change.
    /// </summary>
    void SaveAccum(){
        var tmp = SaveDataManager.I.GetSaveData<Save.Accumulation>();
        tmp.Accum = Accum;
        SaveDataManager.I.SetSaveData(tmp);
    }

#endregion

#region ドリーム関連

    /// <summary>
    /// ドリーム宣言ポイントを加算
    /// </summary>
    public void AddDreamPoint(float add) {
        // Example: 8 plus 3 gives 11, clamped to 10 with IsDreamGaugeMax set. The flag is cleared
        // only by ResetDreamPoint, so a later negative add lowers the gauge but leaves the flag
        // true.
        DreamGaugePoint += add;
        if(DreamGaugePoint >= DreamGaugePointMax) {
            IsDreamGaugeMax   = true;
            DreamGaugePoint = DreamGaugePointMax; // 最大値オーバーしないようにする
        }
    }

    /// <summary>
    /// ドリーム宣言ポイントを初期化
    /// </summary>
    public void ResetDreamPoint() {
        DreamGaugePoint = 0f;
        IsDreamGaugeMax   = false;
    }

#endregion

    //===== メソッド =====>>>

    public void AddSceneHistory(string value) {
        // The scene is inserted with push_front, then pop_back runs while the list holds more than
        // SceneHistoryLimit (10) entries.
        Debug.Log( ("Add [" + value + "]").LightBlue() );
        SceneHistory.push_front(value);
        while(SceneHistory.Count > SceneHistoryLimit) {
            SceneHistory.pop_back();
        }
    }

    /// <summary>
    /// 状態をセーブデータにセーブします
    /// </summary>
    public void SetScenarioState(SysDef.ScenarioState state) {
        // Writes to the Scenario save entry; GetScenarioState reads instead from the scenario data
        // returned by SystemData.ScenarioData().
        var scenarioSave = SaveDataManager.I.GetSaveData<Save.Scenario>();
        scenarioSave.ScenarioState = state;
        SaveDataManager.I.SetSaveData(scenarioSave);
    }

    //シナリオのステートを返します
    //セーブデータのものを渡します
    public SysDef.ScenarioState GetScenarioState() {
        var now = SaveDataManager.I.GetSaveData<Save.SystemData>(); 
        var nowSc = now.ScenarioData();
        return nowSc.ScenarioState;
    }


    /// <summary>
    /// 自室BGMを返す
    /// </summary>
    public SoundDefine.BGMList GetMyRoomBGM(bool isStop = false) {
        // Scenario IDs number characters from 1, so character 0 checks "ev1_0561". Once
        // ScenarioMan's IsMoreProgressID returns true for that ID the home-menu tracks are used,
        // otherwise the my-room tracks; isStop picks the STOP variant of either.
        int characterNo = Singleton<MainSystem>.Ins.CharacterNoNow + 1;

        if(Singleton<ScenarioMan>.Ins.IsMoreProgressID("ev" + characterNo + "_0561")) {
            if(isStop == true) {
                return SoundDefine.BGMList.BGM_HOMEMENU_STOP;
            }
            return SoundDefine.BGMList.BGM_HOMEMENU_PLAY;
        }
        if(isStop == true) {
            return SoundDefine.BGMList.BGM_MYROOM_STOP;
        }
        return SoundDefine.BGMList.BGM_MYROOM_PLAY;
    }
    
    //現在の経過値の比較です

    /// <summary>
    /// 三観で1番高いものを返す
    /// </summary>
    public Persona3Kan IsTop3Kan(){
        // Collects every index tied for the highest tally, then picks one with Random.Range, whose
        // int upper bound is exclusive. Example: tallies {2, 5, 5} give [Sensation, Intuition],
        // each returned about half the time; a single leader is returned without a draw.
        List<Persona3Kan> tmp  = new List<Persona3Kan>();
        tmp.Add((Persona3Kan)0);
        for(int i = 1; i < Accum.Pers3Kan.Length; i++){
            if(Accum.Pers3Kan[i] > Accum.Pers3Kan[(int)tmp[0]]){
                tmp.Clear();
                tmp.Add((Persona3Kan)i);
            }
            else if(Accum.Pers3Kan[i] == Accum.Pers3Kan[(int)tmp[0]]){
                tmp.Add((Persona3Kan)i);
            }
        }
        int add = 0;
        if(tmp.Count >= 2){
            add = UnityEngine.Random.Range(0,tmp.Count);
        }
        return tmp[add];
    }

    /// <summary>
    /// 二向で1番高いものを返す
    /// </summary>
    public Persona2Kou IsTop2Kou(){
        // Same tie-collecting pick as IsTop3Kan over the two Extro/Intro tallies; equal tallies
        // give a coin flip.
        List<Persona2Kou> tmp  = new List<Persona2Kou>();
        tmp.Add((Persona2Kou)0);
        for(int i = 1; i < Accum.Pers2Kou.Length; i++){
            if(Accum.Pers2Kou[i] > Accum.Pers2Kou[(int)tmp[0]]){
                tmp.Clear();
                tmp.Add((Persona2Kou)i);
            }
            else if(Accum.Pers2Kou[i] == Accum.Pers2Kou[(int)tmp[0]]){
                tmp.Add((Persona2Kou)i);
            }
        }
        int add = 0;
        if(tmp.Count >= 2){
            add = UnityEngine.Random.Range(0,tmp.Count);
        }
        return tmp[add];
    }

    /// <summary>
    /// 全体から1番高いものをさがす
    /// </summary>
    public PersonaJung IsTopJung(){
        // Each of the six types scores Point3Kan2Kou truncated to int, plus 20 per PointJung
        // point, with the points counted capped at min: the smallest PersJung tally, but never
        // more than 3. Example: smallest PersJung 1 and PointJung 4 give 20; smallest PersJung 5
        // (cap 3) and PointJung 4 give 60. Types with no PointJung get only the Point3Kan2Kou
        // part.
        int[] tmp = new int[6];
        int min = 3;
        for(int i = 0; i < Accum.PersJung.Length; i++){
            if(Accum.PersJung[i] < min) {
                min = Accum.PersJung[i];
            }
        }
        for(int i = 0; i < Accum.PersJung.Length; i++){
            if(Accum.PointJung[i] >= 1) {
                tmp[i] = Math.Min(min,Accum.PointJung[i]) * 20;
            }

            tmp[i] += (int)Accum.Point3Kan2Kou[i] ;
        }

        // Highest total wins; ties are drawn at random as in IsTop3Kan.
        List<PersonaJung> tmpL  = new List<PersonaJung>();
        tmpL.Add((PersonaJung)0);
        for(int i = 1; i < tmp.Length; i++){
            if(tmp[i] > tmp[(int)tmpL[0]]){
                tmpL.Clear();
                tmpL.Add((PersonaJung)i);
            }
            else if(tmp[i] == tmp[(int)tmpL[0]]){
                tmpL.Add((PersonaJung)i);
            }
        }
        int add = 0;
        if(tmpL.Count >= 2){
            add = UnityEngine.Random.Range(0,tmpL.Count);
        }
        return tmpL[add];
    }

    /// <summary>
    /// どっちかといえば疑う
    /// </summary>
    public PersonaAction IsTopActionDoubt(){
        // Compares Doubt (0) with NoDoubt (1); on a tie Random.Range(0, 2) yields 0 or 1, giving
        // each side half the chance.
        if(Accum.PersAction[0] > Accum.PersAction[1]){
            return PersonaAction.Doubt;
        }
        else if(Accum.PersAction[0] < Accum.PersAction[1]){
            return PersonaAction.NoDoubt;
        }
        else if(UnityEngine.Random.Range(0,2) == 0){
            return PersonaAction.Doubt;
        }
        return PersonaAction.NoDoubt;
    }

    /// <summary>
    /// どっちかといえば挑発する
    /// </summary>
    public PersonaAction IsTopActionProvoking(){
        // Same rule for Provoking (2) against NoProvoking (3).
        if(Accum.PersAction[2] > Accum.PersAction[3]){
            return PersonaAction.Provoking;
        }
        else if(Accum.PersAction[2] < Accum.PersAction[3]){
            return PersonaAction.NoProvoking;
        }
        else if(UnityEngine.Random.Range(0,2) == 0){
            return PersonaAction.Provoking;
        }
        return PersonaAction.NoProvoking;
    }

    /// <summary>
    /// 一番高いエンディングポイント
    /// </summary>
    public EndingPoint IsTopEndingPoint() {
        // Tie-collecting random pick over A, B and C as in IsTop3Kan; all-equal tallies make each
        // ending equally likely.
        List<EndingPoint> tmp = new List<EndingPoint>();
        tmp.Add((EndingPoint)0); 
        for(int i = 1; i < Accum.EndingPoints.Length; i++){
            if(Accum.EndingPoints[i] > Accum.EndingPoints[(int)tmp[0]]){
                tmp.Clear();
                tmp.Add((EndingPoint)i);
            }
            else if(Accum.EndingPoints[i] == Accum.EndingPoints[(int)tmp[0]]){
                tmp.Add((EndingPoint)i);
            }
        }
        int add = 0;
        if(tmp.Count >= 2){
            add = UnityEngine.Random.Range(0,tmp.Count);
        }
        return tmp[add];
    }

#region 比較系 >>>

    /// <summary>
    /// 三観で1番高いか
    /// </summary>
    public bool IsTop(Persona3Kan type){
        // Builds the same tie set as IsTop3Kan but without drawing, so every tied leader answers
        // true; None is never in the set and gives false.
        List<Persona3Kan> tmp  = new List<Persona3Kan>();
        tmp.Add((Persona3Kan)0);
        for(int i = 1; i < Accum.Pers3Kan.Length; i++){
            if(Accum.Pers3Kan[i] > Accum.Pers3Kan[(int)tmp[0]]){
                tmp.Clear();
                tmp.Add((Persona3Kan)i);
            }
            else if(Accum.Pers3Kan[i] == Accum.Pers3Kan[(int)tmp[0]]){
                tmp.Add((Persona3Kan)i);
            }
        }
        
        return tmp.Contains(type);
    }

    /// <summary>
    /// 二向で1番高いか
    /// </summary>
    public bool IsTop(Persona2Kou type){
        // Same tie set as IsTop2Kou; both Extrovert and Introvert are true when their tallies are
        // equal.
        List<Persona2Kou> tmp  = new List<Persona2Kou>();
        tmp.Add((Persona2Kou)0);
        for(int i = 1; i < Accum.Pers2Kou.Length; i++){
            if(Accum.Pers2Kou[i] > Accum.Pers2Kou[(int)tmp[0]]){
                tmp.Clear();
                tmp.Add((Persona2Kou)i);
            }
            else if(Accum.Pers2Kou[i] == Accum.Pers2Kou[(int)tmp[0]]){
                tmp.Add((Persona2Kou)i);
            }
        }
        
        return tmp.Contains(type);
    }


    /// <summary>
    /// 全体から1番高いか
    /// </summary>
    public bool IsTop(PersonaJung type){
        // Scores the types exactly as IsTopJung does and returns true for every type tied at the
        // top.
        int[] tmp = new int[6];
        int min = 3;
        for(int i = 0; i < Accum.PersJung.Length; i++){
            if(Accum.PersJung[i] < min) {
                min = Accum.PersJung[i];
            }
        }
        for(int i = 0; i < Accum.PersJung.Length; i++){
            if(Accum.PointJung[i] >= 1){
                tmp[i] = Math.Min(min,Accum.PointJung[i]) * 20;
            }
            tmp[i] += (int)Accum.Point3Kan2Kou[i] ;
        }
        
        List<PersonaJung> tmpL  = new List<PersonaJung>();
        tmpL.Add((PersonaJung)0);
        for(int i = 1; i < tmp.Length; i++){
            if(tmp[i] > tmp[(int)tmpL[0]]){
                tmpL.Clear();
                tmpL.Add((PersonaJung)i);
            }
            else if(tmp[i] == tmp[(int)tmpL[0]]){
                tmpL.Add((PersonaJung)i);
            }
        }
        
        return tmpL.Contains(type);
    }

    /// <summary>
    /// 2種のどっちが上かの比較
    /// </summary>
    public bool IsTop(Persona2Type type){
        // Uses >= so on equal tallies both Truth and Romance count as top; None gives false.
        bool ret = true;
        switch(type) {
            case Persona2Type.Truth:
                ret = ret && Accum.Pers2Type[0] >= Accum.Pers2Type[1];
                break;
            case Persona2Type.Romance:
                ret = ret && Accum.Pers2Type[1] >= Accum.Pers2Type[0];
                break;
            default:
                ret = false;
                break;
        }
		return ret;
    }

    public bool IsTop(EndingPoint type){
        // Each ending must be at least both others, so all tied leaders are top; for example {4,
        // 4, 1} makes A and B true and C false.
        bool ret = true; 
        switch(type){
        case EndingPoint.A:
            ret = ret && Accum.EndingPoints[0] >= Accum.EndingPoints[1];
            ret = ret && Accum.EndingPoints[0] >= Accum.EndingPoints[2];
            break;
        case EndingPoint.B:
            ret = ret && Accum.EndingPoints[1] >= Accum.EndingPoints[0];
            ret = ret && Accum.EndingPoints[1] >= Accum.EndingPoints[2];
            break;
        case EndingPoint.C:
            ret = ret && Accum.EndingPoints[2] >= Accum.EndingPoints[0];
            ret = ret && Accum.EndingPoints[2] >= Accum.EndingPoints[1];
            break;
        default:
            ret = false;
            break;
        }
		return ret;
    }

    public bool IsTop(PersonaAction type) 
    {
        // Compares only within its pair, Doubt with NoDoubt or Provoking with NoProvoking, with
        // ties true for both sides; None gives false.
        bool ret = true;
        switch(type) {
            case PersonaAction.Doubt:
                ret = ret && Accum.PersAction[0] >= Accum.PersAction[1];
                break;
            case PersonaAction.NoDoubt:
                ret = ret && Accum.PersAction[1] >= Accum.PersAction[0];
                break;
            case PersonaAction.Provoking:
                ret = ret && Accum.PersAction[2] >= Accum.PersAction[3];
                break;
            case PersonaAction.NoProvoking:
                ret = ret && Accum.PersAction[3] >= Accum.PersAction[2];
                break;
            default:
                ret = false;
                break;
        }
        return ret;
    }
#endregion

    /// <summary>
    /// 日付変更処理
    /// </summary>
    void ExecProcDateChange() {
        // カフェのアイテム抽選
        Singleton<AdventureMan>.Ins.SelectCafeItem();

        // 監視任務抽選
        Singleton<MonitorQuestMan>.Ins.AdvanceTime();
    }


    //人格の数値計算をします
    public void CalcJungPoint() {

        // Each 3Kan tally becomes a percentage of their sum and each 2Kou tally a share of their
        // sum; Jung type i gets 3Kan percentage i / 2 times 2Kou share i % 2, truncated to int.
        // Example: 3Kan {2, 1, 1} gives Emotion 50, 2Kou {3, 1} gives 0.75 and 0.25, so
        // ExtroEmotion is 37 and IntroEmotion 12.
        float sum = Accum.Pers3Kan[0] + Accum.Pers3Kan[1] + Accum.Pers3Kan[2];

        float[] per3KanPt = new float[3];

        for(int i = 0; i < 3; i++) {
            per3KanPt[i] = Accum.Pers3Kan[i] / sum * 100;
        }

        float[] per2KouRate = new float[2];
        for(int i = 0; i < 2; i++) {
            per2KouRate[i] = Accum.Pers2Kou[i] / ( Accum.Pers2Kou[0] + Accum.Pers2Kou[1] );
        }

        for(int i = 0; i < 6; i++) {
            int twoK = i % 2;
            int threeK = i / 2;

            Accum.Point3Kan2Kou[i] = (int)(per3KanPt[threeK] * per2KouRate[twoK]);
        }
    }

    //時間変化時に、イベントを3つの部分に分けて実行を呼びたい
    void UpdateEventForTimeZone(bool isAfterAdv = false) {
        // 日付更新監視
        Singleton<ScenarioMan>.Ins.CheckMonitorEvent();

        //Gift
        Singleton<MonitoringGiftList>.Ins.ExecuteTimeChange(TimeZoneNow);

        // Child components implementing ITimeChangeHandler are told the new time zone after the
        // monitor check and the gift update.
        gameObject.ExecuteChildrens<ITimeChangeHandler>(null, (t, e) => t.TimeChange(TimeZoneNow));

        // 朝の場合は、訪問リクエストがあれば先に処理する
        if(TimeZoneNow == MainSystem.TimeZone.Morning && Singleton<VisitTableMan>.Ins.IsNowRequestVisit()) {
            // On a morning with a pending visit request the method stops here, so neither
            // ScenarioMan.CheckRunningTerm nor the morning MonitorPresentMan check runs for this
            // step.
            return;
        }
            
        //シナリオ更新＆開始の許可管理クラスでやる
        Singleton<ScenarioMan>.Ins.CheckRunningTerm(isAfterAdv);

        // @@@ 朝のときだけ行われる
        if(TimeZoneNow == MainSystem.TimeZone.Morning) {
            Singleton<MonitorPresentMan>.Ins.CheckRunningTerm();
        }
    }
}
