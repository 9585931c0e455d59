using System;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// 家計簿のセーブデータ
	/// </summary>
	[Serializable]
	public class Allowance : SaveDataBase
	{
	}
}
