using System;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// NEW TELに関するセーブデータ
	/// </summary>
	[Serializable]
	public class NewTelData : SaveDataBase
	{
        /// <summary>
        /// Each flag set starts false.
        /// </summary>
        public SaveBitFlag NewFlag = new SaveBitFlag();       // テルの新着フラグ
        public SaveBitFlag HaveFlag = new SaveBitFlag();      // テルの取得済みフラグ
	}
}
