using System;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// 夢についてのセーブデータ
	/// </summary>
	[Serializable]
	public class Dream : SaveDataBase
	{
		// 夢で必要なパラメータは．．．
        public bool IsEndFirstStartup = false;      // 夢遭遇AC
        public bool IsEndFirstAcce = false;         // 夢遭遇AC
		/// <summary>
		/// Default 4 bits per counter.
		/// </summary>
		public SaveBitCount States = new SaveBitCount();        // 夢遭遇BC
	}
}
