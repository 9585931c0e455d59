/*
 * Save record holding the whole topic log list as one TopicLogMan.LogSaveData object.
 */
using System;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// トピックログセーブデータ
	/// </summary>
	[Serializable]
	public class TopicLog : SaveDataBase
	{
        public TopicLogMan.LogSaveData LogList = new TopicLogMan.LogSaveData();   // ログデータリスト
	}
}
