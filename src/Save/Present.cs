/*
 * Present state: the reserved present table IDs in list order, plus packed 4-bit present counters.
 */
using System;
using System.Collections.Generic;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// プレゼントのセーブデータ
	/// </summary>
	[Serializable]
	public class Present : SaveDataBase
	{
        public List<string> ReserveTableIDList = new List<string> ();   // 予約プレゼント
        public SaveBitCount PresentFlags = new SaveBitCount();
	}
}
