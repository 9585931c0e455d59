/*
 * Scenario progress for one character: intimacy points, play states, the chosen scenario ID,
 * per-area visit numbers, newly available areas, the time zone, two flag sets and a progress
 * range. SystemData.ScenarioData creates one of these under a per-character key and loads it. The
 * constructor sets every area entry to the Lock state and allocates both flag sets, so a fresh
 * object has no null elements. IsSave counts the data as present once a scenario ID has been
 * stored.
 */
using System;
using System.Collections.Generic;
using SaveUtil;

namespace Save
{
    /// <summary>
    /// シナリオ進行についてのセーブデータ
    /// </summary>
    [Serializable]
    public class Scenario : SaveDataBase
    {
        public float IntimacyPoint = 0f;                                            // カテゴリ親密度
        public bool IsCategoryEventPlay = false;                                    // カテゴリイベント再生中
        public bool IsNextNoticePlay = false;                                       // 次ページ確認終了
        public SysDef.ScenarioState ScenarioState = SysDef.ScenarioState.NORMAL;     // シナリオ進行度合い
        public bool IsEndlessDialog = false;                                        // エンドレス生活ダイアログ
        public string ScenarioID = string.Empty;                                    // 選択したシナリオのID
        /// <summary>
        /// Each entry starts at the "not visited" value from AdventureMan.AreaVisitState.
        /// </summary>
        public int[] AreaVisitNumArray = new int[(int)AdventureMan.Area.Num];       // 訪問回数(場所nのm回目のとき、n*5+m + 1)の配列
        public List<AdventureMan.Area> NewAreaList = new List<AdventureMan.Area>(); // 新着エリアのチェック(このシナリオで行ったことのあるエリアで行ったことのない場所があるならば) 
        public MainSystem.TimeZone TimeZone = MainSystem.TimeZone.Night;   // 時間帯
        /// <summary>
        /// The array starts with two null slots, which the constructor fills with new counter sets.
        /// </summary>
        public SaveBitCount[] ScenarioFlags = new SaveBitCount[2];                          // シナリオフラグ 
        public string InProgressRange = String.Empty;                               // シナリオ進捗

        public Scenario()
        {
            // Runs on every construction, including the empty object that ScenarioData loads into.
            // A character with no saved scenario therefore reads every area as Lock.
            for (int i = 0; i < AreaVisitNumArray.Length; ++i)
            {
                AreaVisitNumArray[i] = (int)AdventureMan.AreaVisitState.Lock; // 適当な値をいれておく
            }
            for (int i = 0; i < ScenarioFlags.Length; ++i)
            {
                ScenarioFlags[i] = new SaveBitCount();
            }
        }

        /// <summary>
        /// データがあるかどうか
        /// </summary>
        public bool IsSave
        {
            get
            {
                // Compares only against string.Empty, so any stored ID makes this true.
                return ((ScenarioID == string.Empty) ? false : true);
            }
        }
    }
}
