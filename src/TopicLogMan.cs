/*
 * Builds a four-tab, per-category index of topic IDs and keeps, for each topic, the distinct term
 * lists it has been logged with, stored through SaveDataManager. OnTriggerInitialize runs Init,
 * then SetupTopicLog, then LoadForSaveData, and the order matters: Init creates the empty
 * containers and the eight scenario groups, SetupTopicLog fills them from the scenario table file,
 * MonitorQuestMan's quest database and TopicMan's tables, and LoadForSaveData swaps in the stored
 * log. LogSaveList, TopicIDListIdx and LogTopicIDList are filled in step, so a topic's dictionary
 * value is its position in the matching Topic list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class TopicLogMan : InitSingleton<TopicLogMan> {
	public TopicLogMan () { }
	/// <summary>
	/// Tab 1 gets this many categories; the last one (index 8) also collects the extra chat and
	/// income topics added at the end of SetupTopicLog.
	/// </summary>
	private const int NormalCategoryNum = 9;

	#region セーブデータクラス
	[Serializable]
	public class LogSaveData {
		public List<TabID> Tab = new List<TabID> ();
	}
	[Serializable]
	public class TabID {
		public List<CategoryID> Category = new List<CategoryID> ();
	}
	[Serializable]
	public class CategoryID {
		public List<TopicID> Topic = new List<TopicID> ();
	}
	[Serializable]
	public class TopicID {
		public List<TopicCount> Count = new List<TopicCount> ();
	}
	[Serializable]
	public class TopicCount {
		public List<string> Term = new List<string> ();

		/// <summary>
		/// Order-sensitive: ["a","b"] and ["b","a"] are not the same, and lists of different
		/// lengths never match.
		/// </summary>
		public bool IsSame (TopicCount compare) {
			if (this.Term.Count != compare.Term.Count) {
				return false;
			}
			for (int i = 0; i < this.Term.Count; i++) {
				if (this.Term [i] != compare.Term [i]) {
					return false;
				}
			}
			return true;
		}
	}
	#endregion

	#region プロパティ
	private LogSaveData LogSaveList { get; set; }
	/// <summary>
	/// Indexed [tab][category], mapping a topic ID to its position in the matching LogSaveList
	/// Topic list; SaveTopicLog and GetTopicLog search it tab by tab.
	/// </summary>
	private List<List<Dictionary<string, int>>> TopicIDListIdx { get; set; }
	/// <summary>
	/// Same IDs as TopicIDListIdx, in insertion order, so LogTopicIDList[t][c][n] is the ID whose
	/// log sits at Topic[n].
	/// </summary>
	public List<List<List<string>>> LogTopicIDList { get; private set; }
	/// <summary>
	/// Eight scenario groups, filled from the table file and keyed by the sixth character of each
	/// ID.
	/// </summary>
	private List<List<string>> ScenarioTabList { get; set; }
	private List<Dictionary<string, int>> ScenarioTabListIdx { get; set; }
	#endregion

	#region 初期化系（Singleton使用以下は標準ではUnityイベントに紐付け）
	public void Awake () {
		// A second instance destroys its own GameObject, so only the registered singleton ever
		// initializes.
		if (this != Singleton<TopicLogMan>.Ins) {
			Destroy (this.gameObject);
		} else {
			this.Init ();
		}
	}

	private void Init () {
		this.LogSaveList = new LogSaveData ();
		this.TopicIDListIdx = new List<List<Dictionary<string, int>>> ();
		this.LogTopicIDList = new List<List<List<string>>> ();
		this.ScenarioTabList = new List<List<string>> ();
		this.ScenarioTabListIdx = new List<Dictionary<string, int>> ();
		for (int i = 0; i < 8; i++) {
			// シナリオ話題一致追加
			this.ScenarioTabList.Add (new List<string> ());
			this.ScenarioTabListIdx.Add (new Dictionary<string, int>{});
		}
	}

	public override void OnTriggerInitialize () {
		this.Init ();
		this.SetupTopicLog ();
		this.LoadForSaveData ();
	}
	#endregion

	#region 話題ログ操作
	/// <summary>
	/// Unknown IDs are ignored, and the first tab and category containing the ID wins.
	/// </summary>
	public void SaveTopicLog (string id, List<string> list) {
		TopicCount tp = new TopicCount ();
		tp.Term = new List<string> (list);
		for (int i = 0; i < 4; i++) {
			for (int j = 0; j < this.TopicIDListIdx [i].Count; j++) {
				if (this.TopicIDListIdx [i] [j].ContainsKey (id)) {
					int idx = this.TopicIDListIdx [i] [j] [id];
					bool exist = this.LogSaveList.Tab [i].Category [j].Topic [idx].Count.Any (
						l => l.IsSame (tp)
					);
					// An identical term list already logged for this topic is not added again and
					// triggers no save.
					if (exist) {
						return;
					}
					this.LogSaveList.Tab [i].Category [j].Topic [this.TopicIDListIdx [i] [j] [id]].Count.Add (tp);
					// The whole log structure is written back on each new entry.
					Save.TopicLog tl = SaveDataManager.I.GetSaveData<Save.TopicLog> ();
					tl.LogList = this.LogSaveList;
					SaveDataManager.I.SetSaveData (tl);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Returns the live TopicID from LogSaveList, not a copy, or null when no tab holds the ID.
	/// </summary>
	public TopicID GetTopicLog (string id) {
		for (int i = 0; i < 4; i++) {
			for (int j = 0; j < this.TopicIDListIdx [i].Count; j++) {
				if (this.TopicIDListIdx [i] [j].ContainsKey (id)) {
					return this.LogSaveList.Tab [i].Category [j].Topic [this.TopicIDListIdx [i] [j] [id]];
				}
			}
		}
		return null;
	}

	public void LoadForSaveData () {
		Save.TopicLog tl = SaveDataManager.I.GetSaveData<Save.TopicLog> ();
		// A fresh save holds no tabs (0 < 4), so it receives the freshly built structure;
		// otherwise the stored structure replaces it and must match the layout SetupTopicLog
		// produced, since lookups use those positions.
		if (tl.LogList.Tab.Count < this.LogSaveList.Tab.Count) {
			tl.LogList = this.LogSaveList;
		} else {
			this.LogSaveList = tl.LogList;
		}
	}
	#endregion

	#region 話題ログ作成

	/// <summary>
	/// 会話のくくり毎の話題のリストを取得
	/// </summary>
	public void SetupTopicLog () {
		// シナリオ話題はセーブデータセット前準備のためにした
		this.SetScenarioTabData ();

		for (int i = 0; i < 4; i++) {
			this.LogSaveList.Tab.Add (new TabID ());
			this.TopicIDListIdx.Add (new List<Dictionary<string, int>> ());
			this.LogTopicIDList.Add (new List<List<string>> ());
			if (i == 0) {
				// シナリオ設定（千樫）
				for (int key = 0; key < this.ScenarioTabListIdx.Count; key++) {
					this.LogSaveList.Tab [i].Category.Add (new CategoryID ());
					this.TopicIDListIdx [i].Add (new Dictionary<string, int> ());
					this.LogTopicIDList [i].Add (new List<string> ());
					for (var j = 0; j < this.ScenarioTabListIdx [key].Count; j++) {
						this.LogSaveList.Tab [i].Category [key].Topic.Add (new TopicID ());
						// Dictionary.Add throws if the same ID appears twice in a group.
						this.TopicIDListIdx [i] [key].Add (this.ScenarioTabList [key] [j], j);
						this.LogTopicIDList [i] [key].Add (this.ScenarioTabList [key] [j]);
					}
				}
			} else if (i == 1) {
				// テープ・おまけ（千樫）
				for (int j = 0; j < NormalCategoryNum; j++) {
					this.LogSaveList.Tab [i].Category.Add (new CategoryID ());
					this.TopicIDListIdx [i].Add (new Dictionary<string, int> ());
					this.LogTopicIDList [i].Add (new List<string> ());
				}
			} else if (i == 2) {
				// 依頼（千樫）
				for (int key = 0; key < Singleton<MonitorQuestMan>.Ins.QuestDataBase.Count; key++) {
					this.LogSaveList.Tab [i].Category.Add (new CategoryID ());
					this.TopicIDListIdx [i].Add (new Dictionary<string, int> ());
					this.LogTopicIDList [i].Add (new List<string> ());
					int cnt = 0;
					// topicIDが書かれていない時があるのでカウントを別途使う
					for (var j = 0; j < Singleton<MonitorQuestMan>.Ins.QuestDataBase [key]._List.Count; j++) {
						string tpid = Singleton<MonitorQuestMan>.Ins.QuestDataBase [key] [j].TopicID;
						if (tpid == string.Empty) {
							continue;
						}
						this.LogSaveList.Tab [i].Category [key].Topic.Add (new TopicID ());
						// Example: if quest entry 1 has no ID, entry 2 gets index 1, matching its
						// place in the Topic list rather than j = 2.
						this.TopicIDListIdx [i] [key].Add (tpid, cnt);
						this.LogTopicIDList [i] [key].Add (tpid);
						cnt++;
					}
				}
			} else if (i == 3) {
				// その他イベント
				this.LogSaveList.Tab [i].Category.Add (new CategoryID ());
				this.TopicIDListIdx [i].Add (new Dictionary<string, int> ());
				this.LogTopicIDList [i].Add (new List<string> ());

				int cnt = 0;
				// おはよう
				int max = Singleton<TopicMan>.Ins.TableDataListIdx [3].Count;
				for (int j = 0; j < max; j++) {
					this.LogSaveList.Tab [i].Category [0].Topic.Add (new TopicID ());
					this.TopicIDListIdx [i] [0].Add (Singleton<TopicMan>.Ins.TableDataList [3] [j].ID, cnt);
					this.LogTopicIDList [i] [0].Add (Singleton<TopicMan>.Ins.TableDataList [3] [j].ID);
					cnt++;
				}

				max = Singleton<TopicMan>.Ins.IncomeDataListIdx.Count;
				for (int j = 0; j < max; j++) {
					// Only income topics of type Always go into the single other-events category.
					if (Singleton<TopicMan>.Ins.IncomeDataList[j].IncomeType != TopicMan.IncomeType.Always) {
						continue;
					}
					this.LogSaveList.Tab [i].Category [0].Topic.Add (new TopicID ());
					this.TopicIDListIdx [i] [0].Add (Singleton<TopicMan>.Ins.IncomeDataList [j].ID, cnt);
					this.LogTopicIDList [i] [0].Add (Singleton<TopicMan>.Ins.IncomeDataList [j].ID);
					cnt++;
				}
			}
		}

		int idx = 0;
		// テープ・おまけ（あかね）
		for (int i = 0; i < 5; i++) {
			if (i == 0 || i == 3) {
				// すでに作成済みの時はスキップ
				continue;
			}
			idx = 0;
			// The category character of the first tab-1 table ID is the starting marker; idx and
			// this marker restart for both table 1 and table 2.
			string start = Singleton<TopicMan>.Ins.TableDataList [1] [0].ID.Substring (4, 1);
			for (int j = 0; j < Singleton<TopicMan>.Ins.TableDataList [i].Count; j++) {
				if (i == 1 ||
				    i == 2) {
					// テープ・おまけ
					// 依頼
					// index:4の部分がカテゴリー
					string str = Singleton<TopicMan>.Ins.TableDataList [i] [j].ID;
					// When the character changes, entries move to the next category and the marker
					// becomes that category's number, e.g. a change after category 0 moves to idx
					// 1 with marker "1".
					if (str.Substring (4, 1) != start) {
						idx += 1;
						start = idx.ToString ();
					}
					this.LogSaveList.Tab [1].Category [idx].Topic.Add (new TopicID ());
					// Using the current count keeps the stored index equal to the entry's position
					// in the Topic list just appended to.
					this.TopicIDListIdx [1] [idx].Add (str, this.TopicIDListIdx [1] [idx].Count);
					this.LogTopicIDList [1] [idx].Add (str);
				} else if (i == 4) {
					// 卵割あり雑談
					string str = Singleton<TopicMan>.Ins.TableDataList [i] [j].ID;
					if (str.Substring (4, 1) != "1" && str.Substring (4, 1) != "2") {
						continue;
					}
					// Chat entries with category character 1 or 2 all land in the last tab-1
					// category.
					idx = this.LogSaveList.Tab [1].Category.Count - 1;
					this.LogSaveList.Tab [1].Category [idx].Topic.Add (new TopicID ());
					this.TopicIDListIdx [1] [idx].Add (str, this.TopicIDListIdx [1] [idx].Count);
					this.LogTopicIDList [1] [idx].Add (str);
				}
			}
		}

		idx = this.LogSaveList.Tab [1].Category.Count - 1;
		for (int j = 0; j < Singleton<TopicMan>.Ins.IncomeDataList.Count; j++) {
			string str = Singleton<TopicMan>.Ins.IncomeDataList [j].ID;
			// Income topics whose category character is 3 are appended to the same last tab-1
			// category.
			if (str.Substring (4, 1) != "3") {
				continue;
			}
			this.LogSaveList.Tab [1].Category [idx].Topic.Add (new TopicID ());
			this.TopicIDListIdx [1] [idx].Add (str, this.TopicIDListIdx [1] [idx].Count);
			this.LogTopicIDList [1] [idx].Add (str);
		}
	}

	/// <summary>
	/// シナリオ部分表示データを適切な形に加工
	/// </summary>
	private void SetScenarioTabData () {
		// Both placeholders receive the current character number plus one, so each character reads
		// its own table.
		string table = StringExtensions.Formats ("Data/03Message/TopicLogTable{0}_0_{1}", Singleton<MainSystem>.Ins.CharacterNoNow + 1, Singleton<MainSystem>.Ins.CharacterNoNow + 1);
		Stream fs = TextAssetUtility.OpenStream (table);
		// sr.Dispose()でクローズされるらしい
		using (StreamReader sr = new StreamReader (fs)) {
			// 最後の行まで繰り返す
			while (!sr.EndOfStream) {
				string line = sr.ReadLine ();

				// Only the first comma-separated column, the topic ID, is used.
				string[] values = line.Split (',');
				string id = values [0];
				// The sixth character must be a digit from 0 to 7: int.Parse throws on a
				// non-digit, and 8 or 9 is outside the eight groups made in Init.
				int key = int.Parse (id [5].ToString ());
				int idx = this.ScenarioTabList [key].Count;

				this.ScenarioTabList [key].Add (id);
				this.ScenarioTabListIdx [key].Add (id, idx);
			}
		}
	}
	#endregion
}
