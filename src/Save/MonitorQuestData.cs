/*
 * Stores monitor quest progress as a two-level list indexed by i and then j. GetQuestData pads
 * both levels with new entries as needed before it returns the element. SetQuestData writes
 * through that element.
 */
using System;
using System.Collections.Generic;
using SaveUtil;
using static MonitorQuestMan;

namespace Save
{
	/// <summary>
	/// モニター用クエストに関するセーブデータ
	/// </summary>
	[Serializable]
	public class MonitorQuestData : SaveDataBase
	{
        public List<QuestSaveDataList> QuestDataList = new List<QuestSaveDataList>();

		public void SetQuestData(int i, int j, QuestProgress prog, int dCnt)
		{
            var qdata = GetQuestData(i, j);
			qdata.Progress = prog;
			qdata.DayCount = dCnt;
		}

		public QuestSaveData GetQuestData(int i, int j)
		{
            // Pads the outer list so that index i exists. For example, with Count 1 and i = 3, it
            // adds three empty lists at indices 1 to 3.
            while (i >= QuestDataList.Count)
            {
                QuestDataList.Add(new QuestSaveDataList());
            }
            var list = QuestDataList[i].QuestList;
            // Pads the inner list of row i in the same way, so j can be any non-negative index.
            while (j >= list.Count)
            {
                list.Add(new QuestSaveData());
            }
			var qdata = list[j];
			return qdata;
		}
	}
}
