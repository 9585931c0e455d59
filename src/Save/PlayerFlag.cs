/*
 * Holds the player's flags as one packed bit-flag set, where every unset index reads as false.
 */
using System;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// プレイヤーのフラグに関するセーブデータ
	/// </summary>
	[Serializable]
	public class PlayerFlag : SaveDataBase
	{
        public SaveBitFlag Flag = new SaveBitFlag();       	// プレイヤーのフラグ(シアン色のフラグ)
    }
}
