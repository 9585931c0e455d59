/*
 * Keeps all accumulated totals in one MainSystem.AccumInfo record, which is stored and loaded as a
 * unit.
 */
using System;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// 積算セーブデータ
	/// </summary>
	[Serializable]
	public class Accumulation : SaveDataBase
	{
        public MainSystem.AccumInfo Accum = new MainSystem.AccumInfo();               // 積算データ(ここに統一してしまう)
	}
}
