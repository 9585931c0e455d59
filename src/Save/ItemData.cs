/*
 * Item save state: one bit flag per item index, one counter per index, and a second flag set per
 * index.
 */
using System;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// アイテムのセーブデータ
	/// </summary>
	[Serializable]
	public class ItemData : SaveDataBase
	{
		public SaveBitFlag Flag = new SaveBitFlag();          // アイテムのフラグ
		/// <summary>
		/// Uses 4 bits per counter, so every item count is clamped to the range 0 to 15.
		/// </summary>
		public SaveBitCount Count = new SaveBitCount(4);
        public SaveBitFlag NotNewFlag = new SaveBitFlag();        // 取得済みフラグ
	}
}
