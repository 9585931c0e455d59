/*
 * Monitor quest gift state: the bath priority switch, the requested gift ID, the chosen underwear
 * item ID, and packed 4-bit counters.
 */
using System;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// モニター用クエストプレゼントに関するセーブデータ
	/// </summary>
	[Serializable]
	public class MonitorGiftData : SaveDataBase
	{
        public bool IsBathPriority;            // おふろ優先
        public string RequestGiftID = string.Empty;           // プレゼントリクエスト
        public string CurrentUnderwearItemID = string.Empty;  // 下着選択
        public SaveBitCount Count = new SaveBitCount();
	}
}
