/*
 * Timeline state: today's past topic logs in list order, the log currently in progress, and the
 * current topic event data. Each starts as a non-null object.
 */
using System;
using System.Collections.Generic;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// タイムラインセーブデータ
	/// </summary>
	[Serializable]
	public class TimeLineLog : SaveDataBase
	{
        public List<TopicTextMan.TopicLog> PastLogDataList = new List<TopicTextMan.TopicLog>();   // 今日のログデータリスト
        public TopicTextMan.TopicLog NowLogData = new TopicTextMan.TopicLog();                    // 現在のログデータ
		public TopicTextMan.TopicNowData TopicNowData = new TopicTextMan.TopicNowData();          // 現在のイベント情報
	}
}
