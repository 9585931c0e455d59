/*
 * Save record wrapping the player's option settings in one MainSystem.OptionConfig object.
 */
using System;
using static MainSystem;
using SaveUtil;

namespace Save {
	
	/// <summary>
	/// オプションセーブデータ
	/// </summary>
	[Serializable]
	public class Option : SaveDataBase
    {
        public OptionConfig Config = new OptionConfig(); // オプションクラス
	}
}
