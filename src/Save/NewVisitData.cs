using System;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// NEW VISITに関するセーブデータ
	/// </summary>
	[Serializable]
	public class NewVisitData : SaveDataBase
	{
        /// <summary>
        /// Each flag set starts false.
        /// </summary>
        public SaveBitFlag NewFlag = new SaveBitFlag();       // ビジットの新着フラグ
        public SaveBitFlag HaveFlag = new SaveBitFlag();      // ビジットの取得済みフラグ
	}
}
