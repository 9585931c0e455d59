/*
 * Main menu save record holding one packed set of 4-bit counters, VisttFlags.
 */
using System;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// メインメニューに関するセーブデータ
	/// </summary>
	[Serializable]
	public class MainMenu : SaveDataBase
	{
        public SaveBitCount VisttFlags = new SaveBitCount();
    }
}
