/*
 * Stores adventure progress: the running scenario and sub-event areas, the chosen cafes and shops,
 * the sub-event counters and the pending general event tasks. The three JsonDictionary fields are
 * each mirrored in a private serialized JSON string. Unity's serializer calls OnBeforeSerialize,
 * which writes each dictionary into its string before the object is written. After reading,
 * OnAfterDeserialize parses each string back into its dictionary. Game code works only with the
 * public dictionaries, and the string fields exist to carry them through serialization.
 */
using System;
using System.Collections.Generic;
using static AdventureMan;
using static MonitorQuestMan;
using SaveUtil;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace Save
{
    /// <summary>
    /// 冒険パート用のセーブデータ
    /// </summary>
    [Serializable]
    public class AdventureData : SaveDataBase, ISerializationCallbackReceiver
    {
        // 冒険シナリオ用・進行中イベント
        [SerializeField]
        private string _RunningScenarioEventsJson = string.Empty;
        /// <summary>
        /// The two serialization callbacks below keep this in step with _RunningScenarioEventsJson.
        /// </summary>
        public JsonDictionary<string, Area> RunningScenarioEvents = new JsonDictionary<string, Area>();

        // 冒険サブイベント用・進行中イベント
        [SerializeField]
        private string _RunningSubEventsJson = string.Empty;
        public JsonDictionary<string, Area> RunningSubEvents = new JsonDictionary<string, Area>();

        // 冒険シナリオイベント用・cafeリストを使うためセーブ
        [SerializeField]
        private string _SelectCafeListJson = string.Empty;
        public JsonDictionary<string, bool> SelectCafeList = new JsonDictionary<string, bool>();

        // 冒険シナリオイベント用・越したリストを使うためセーブ
        public List<string> SelectShopList = new List<string>();

        // サブイベントフラグ管理
        public SaveBitCount SubEventFlags = new SaveBitCount();

        // サブイベント確認用タスク(主にシナリオの終わりで通らなかったものの処理)
        public GeneralEventTaskDataSet GeneralEventTask = new GeneralEventTaskDataSet();

        /// <summary>
        /// シリアライズ直前
        /// </summary>
        public void OnBeforeSerialize()
        {
            // ディクショナリをJSON化
            _RunningScenarioEventsJson = JsonUtility.ToJson(RunningScenarioEvents, false);
            // The JSON is written unformatted, because the false argument turns off pretty
            // printing.
            _RunningSubEventsJson = JsonUtility.ToJson(RunningSubEvents, false);
            _SelectCafeListJson = JsonUtility.ToJson(SelectCafeList, false);
        }
        /// <summary>
        /// マージされた値の直後
        /// </summary>
        public void OnAfterDeserialize()
        {
            // Each string is parsed into a new dictionary. The field is replaced only when the
            // parse gives an object, so the dictionary that is already there stays.
            var runningScenarioEvents = JsonUtility.FromJson<JsonDictionary<string, Area>>(_RunningScenarioEventsJson);
            // When FromJson yields null, the current dictionary is kept instead of being set to
            // null, so later code can use the field without a null check.
            if (runningScenarioEvents != null)
            {
                RunningScenarioEvents = runningScenarioEvents;
            }
            var runningSubEvents = JsonUtility.FromJson<JsonDictionary<string, Area>>(_RunningSubEventsJson);
            if (runningSubEvents != null)
            {
                RunningSubEvents = runningSubEvents;
            }
            var selectCafeList = JsonUtility.FromJson<JsonDictionary<string, bool>>(_SelectCafeListJson);
            if (selectCafeList != null)
            {
                SelectCafeList = selectCafeList;
            }
        }
    }
}
