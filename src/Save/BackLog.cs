/*
 * Save record that keeps backlog entries as a list of BackLogManager.BackLoginfo in insertion
 * order.
 */
using System;
using System.Collections.Generic;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// バックログのセーブデータ
	/// </summary>
	[Serializable]
	public class BackLog : SaveDataBase
	{
		public List<BackLogManager.BackLoginfo> List = new List<BackLogManager.BackLoginfo>(); // ログデータ
	}
}
