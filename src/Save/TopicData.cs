/*
 * Topic tab state: the listed topic IDs, one selection per SelectTab value, five read-flag counter
 * sets, incoming flags and per-index send counts. The constructor fills both arrays so that no
 * element is null after construction. AddSendCountList grows SendCountList as needed before it
 * writes.
 */
using System;
using System.Collections.Generic;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// トピックセーブデータ
	/// </summary>
	[Serializable]
	public class TopicData : SaveDataBase
	{
		public List<string> TopicList = new List<string>();         // トピックタブのトピック
        public TopicMan.TabTopicListData[] SelectList = new TopicMan.TabTopicListData[(int)TopicMan.SelectTab.Num]; // 取っておくのはジャンルとID
        public SaveBitCount[] TopicFlags = new SaveBitCount[5];						// 既読フラグ list/topic/lt
        public SaveBitCount IncomeTopicFlags = new SaveBitCount();						// 入荷フラグ
        public List<int> SendCountList = new List<int>();

		// コンストラクタ
		public TopicData()
		{
            // 必要なフラグは先に決めていること
            // 4ビット4種
            for (int i = 0; i < TopicFlags.Length; ++i)
            {
                // Array elements start as null, so each of the five counter sets is created here.
                TopicFlags[i] = new SaveBitCount();
            }
            for (int i = 0; i < SelectList.Length; ++i)
            {
                SelectList[i] = new TopicMan.TabTopicListData();
            }
		}

        /// <summary>
        /// Writes value at idx and pads any missing slots with zero first.
        /// </summary>
        public void AddSendCountList(int idx, int value)
        {
            // Example: with Count 2 and idx 4, this adds zeros at indices 2, 3 and 4, and then
            // index 4 is overwritten. Existing entries are kept.
            while (SendCountList.Count <= idx)
            {
                SendCountList.Add(0);
            }
            SendCountList[idx] = value;
        }
	}
}
