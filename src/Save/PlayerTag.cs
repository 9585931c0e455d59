/*
 * Player name record: family name, given name and two command strings. Each starts as string.Empty
 * rather than null.
 */
using System;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// プレイヤー名に関するデータ
	/// </summary>
	[Serializable]
	public class PlayerTag : SaveDataBase
	{
		public string LastName = string.Empty; // 姓
		public string FirstName = string.Empty; // 名
        public string PlayerCommandString = string.Empty; // プレイヤーコマンド
        public string HisCommandString = string.Empty; // 彼のコマンド
	}
}
