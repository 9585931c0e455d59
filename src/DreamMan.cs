/*
 * Holds the dream stage table and the accessory table for the current character, and tracks each
 * stage's progress state, saving changes through SaveDataManager. OnTriggerInitialize rebuilds the
 * collections, reads the stage CSV and then the accessory CSV, and restores the first-startup and
 * first-accessory flags from the Save.Dream record. Stage lookups go through TableDataListIdx,
 * which maps an ID to its row in TableDataList, while StageFlags holds the state for each ID.
 * GetClearReword marks a stage Cleared, unlocks its follow-up stage and grants its reward items,
 * and it opens the last table row once at most one stage is left uncleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DreamMan : InitSingleton<DreamMan>
{
	public List<StageTableData> TableDataList;
	/// <summary>
	/// Maps a stage ID to its position in TableDataList; SetTableData fills it only after all rows
	/// are read.
	/// </summary>
	public Dictionary<string, int> TableDataListIdx;
	/// <summary>
	/// Current state for each stage ID, seeded from the Save.Dream States by row index;
	/// ChangeStageState only writes to IDs that are already present here.
	/// </summary>
	public Dictionary<string, StageState> StageFlags;
	public List<AcceTableData> AcceDataList;
	public Dictionary<string, int> AcceDataListIdx;

	public StageTableData NowStageData;
	public AcceTableData NowAcceData;

	public float BONUS_TIME = 10f;
	public float BONUS_INTERVAL = 0.3f;
	public int BONUS_SLIDE_LENGTH = 200;
	public int TOUCH_COUNT_MAX = 3;
	public bool IsBonus = false;
	public bool IsTutorial = false;
	public bool IsEndFirstStartup { get; private set; }
	public bool IsEndFirstAcce { get; private set; }


	public ResultType NowResultType = ResultType.Num;

	public struct StageTableData
	{
		public string ID;
		public int TouchNum;
		public int ClearAmount;
		public int AddClearAmount;
		public int SubClearAmount;
		public int BonusClearAmount;
		public int BonusTouchNum;
		public string[] ClearItemID;
		public string ClearStageID;
	}

	public struct AcceTableData
	{
		public string ID;
		public string Name;
		public string JointName;
		public string ImageID;
	}

	public enum StageState
	{
		Lock = 0,
		New = 1,
		Played = 2,
		Cleared = 3,
		Num,
	}

	public enum ResultType
	{
		BestClear = 0,
		GoodClear,
		BadClear,
		Num,
	}

	public enum HitType
	{
		Good = 0,
		Normal,
		Bad,
	}

	public void Awake()
	{
		// A second instance destroys its own GameObject and skips Init, so the singleton's
		// collections stay in place.
		if(this != Singleton<DreamMan>.Ins)
		{
			GameObject.Destroy(this.gameObject);
			return;
		}

		Init();
	}

	protected override void Start()
	{
		base.Start();
	}

	private void Init()
	{
		TableDataList = new List<StageTableData>();
		TableDataListIdx = new Dictionary<string, int>();
		StageFlags = new Dictionary<string, StageState>();
		AcceDataList = new List<AcceTableData>();
		AcceDataListIdx = new Dictionary<string, int>();
	}

	public override void OnTriggerInitialize()
	{
		// Init replaces the collections first, so SetAcceData, which never clears its list, starts
		// empty on each re-initialization.
		Init();

		SetTableData();
		SetAcceData();

		//セーブデータから状態を復元
		LoadForSaveData();
	}

	/// <summary>
	/// セーブデータから状態を復元
	/// </summary>
	private void LoadForSaveData()
	{
		var save = SaveDataManager.I.GetSaveData<Save.Dream>();
		this.IsEndFirstStartup = save.IsEndFirstStartup;
		this.IsEndFirstAcce = save.IsEndFirstAcce;
	}

	public StageTableData GetStageData(string id)
	{
		if (TableDataListIdx.ContainsKey(id))
			return TableDataList[TableDataListIdx[id]];

		// An unknown ID returns a default struct whose string fields and ClearItemID are null, so
		// callers must know the ID exists before using the result.
		return new StageTableData();
	}

	public AcceTableData GetAcceData(string id)
	{
		if (AcceDataListIdx.ContainsKey(id))
			return AcceDataList[AcceDataListIdx[id]];

		return new AcceTableData();
	}

	/// <summary>
	/// ドリームの最終話かを判定
	/// </summary>
	public bool IsFinalStage(string id)
	{
		if (TableDataListIdx.ContainsKey(id))
		{
			// Only the last row of the table counts as final; with rows A, B and C, only C returns
			// true.
			if (id == TableDataList[TableDataList.Count - 1].ID)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 一つもステージをプレイしていないか
	/// </summary>
	/// <returns>true:プレイしていない</returns>
	public bool IsNotPlayStageYet()
	{
		return false;
	}

	public void ChangeStageState(string id, StageState state)
	{
		if (!StageFlags.ContainsKey(id))
		{
			return;
		}

		// A request for New is ignored unless the stage is still Lock, so unlocking never moves a
		// Played or Cleared stage back to New.
		if (state == StageState.New && StageFlags[id] != StageState.Lock)
		{
			return;
		}

		StageFlags[id] = state;

		var save = SaveDataManager.I.GetSaveData<Save.Dream>();
		// The save slot is the index that KeyToIndex gives for this ID in StageFlags, and the
		// state is stored there as its int value.
		var idx = StageFlags.KeyToIndex(id);
		save.States.SetCount(idx, (int)state);
		SaveDataManager.I.SetSaveData(save);
	}

	public void GetClearReword(string id)
	{
		// The stage is marked Cleared first, so it is included in the cleared count below.
		ChangeStageState(id, StageState.Cleared);

		var data = GetStageData(id);

		//後ろのを解放
		if (data.ClearStageID != string.Empty)
		{
			ChangeStageState(data.ClearStageID, StageState.New);
		}

		//アイテムをそれぞれ入手
		if (data.ClearItemID[0] != string.Empty)
		{
			for (var i = 0; i < 2; ++i)
				Singleton<PlayerMan>.Ins.OnPlayerFlag(data.ClearItemID[i], true);
		}

		//エピソードのクリア数
		int clearStage = 0;
		foreach (var pair in StageFlags)
		{
			if (pair.Value == StageState.Cleared)
			{
				clearStage++;
			}
		}
		// When at most one stage is still uncleared, the last table row is requested as New. With
		// 5 stages and 4 cleared it unlocks, and the Lock check in ChangeStageState leaves it
		// unchanged if it was already played.
		if (clearStage >= StageFlags.Count - 1)
		{
			var lastStageID = TableDataList[TableDataList.Count - 1].ID;
			ChangeStageState(lastStageID, StageState.New);
		}
	}

	public void ReleaseEPStage()
	{
		for (var i = 0; i < TableDataList.Count; i++)
		{
			// The last two ID characters give the stage number within an episode, and the two
			// characters before them give the episode. An ID ending in 0201 is stage 01 of episode
			// 2, and it is unlocked once the current episode is 2 or higher.
			var stageNo = TableDataList[i].ID.Substring(TableDataList[i].ID.Length - 2, 2);
			if (stageNo != "01")
				continue;

			var epSeparate = TableDataList[i].ID.Substring(TableDataList[i].ID.Length - 4, 2);
			var epNow = (int)Singleton<MainSystem>.Ins.GetCurrentEpisode();
			if (int.Parse(epSeparate) <= epNow)
			{
				ChangeStageState(TableDataList[i].ID, StageState.New);
			}
		}
	}

	/// <summary>
	/// 最初の起動が終わった
	/// </summary>
	public void EndFirstStartup()
	{
		var save = SaveDataManager.I.GetSaveData<Save.Dream>();

		// The flag is set in memory and copied into the save record, so the two stay in step.
		this.IsEndFirstStartup = true;
		save.IsEndFirstStartup = this.IsEndFirstStartup;
		SaveDataManager.I.SetSaveData(save);
	}

	/// <summary>
	/// 最初のアクセの読み込みが終わった
	/// </summary>
	public void EndFirstAcce()
	{
		var save = SaveDataManager.I.GetSaveData<Save.Dream>();

		this.IsEndFirstAcce = true;
		save.IsEndFirstAcce = this.IsEndFirstAcce;
		SaveDataManager.I.SetSaveData(save);
	}


	/// <summary>
	/// ステージテーブル登録
	/// </summary>
	private void SetTableData()
	{
		// The table file is chosen by CharacterNoNow plus one, so each character reads its own
		// stage table.
		var num = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
		var stream = TextAssetUtility.OpenStream("Data/07Dream/DreamStageTable" + num + "_st1");
		StageFlags.Clear();
		TableDataListIdx.Clear();
		TableDataList.Clear();
		using (var sr = new System.IO.StreamReader(stream))
		{
			while (sr.EndOfStream == false)
			{
				var buffer = sr.ReadLine();
				var dat = buffer.Split(',');

				var idx = 0;
				var tableDat = new StageTableData();
				tableDat.ID = dat[idx++];
				// Columns 1 and 2 are skipped. Six integers follow, then two item IDs and the
				// next-stage ID, so each row needs at least 12 columns.
				idx++;
				idx++;
				tableDat.TouchNum = Utility.ParseInt(dat[idx++]);
				tableDat.ClearAmount = Utility.ParseInt(dat[idx++]);
				tableDat.AddClearAmount = Utility.ParseInt(dat[idx++]);
				tableDat.SubClearAmount = Utility.ParseInt(dat[idx++]);
				tableDat.BonusClearAmount = Utility.ParseInt(dat[idx++]);
				tableDat.BonusTouchNum = Utility.ParseInt(dat[idx++]);
				tableDat.ClearItemID = new string[2];
				for (var i = 0; i < 2; i++)
				{
					tableDat.ClearItemID[i] = dat[idx++];
				}
				tableDat.ClearStageID = dat[idx++];

				TableDataList.Add(tableDat);
			}

			//Flag作成
			for (int i = 0; i < TableDataList.Count; i++)
			{
				TableDataListIdx.AddOrUpdate(TableDataList[i].ID, i);

				var save = SaveDataManager.I.GetSaveData<Save.Dream>();
				// Row i reads save slot i, so the save layout depends on the row order of the
				// table.
				var flag = (StageState)save.States.GetCount(i);
				StageFlags.AddOrUpdate(TableDataList[i].ID, flag);
			}
		}
	}

	/// <summary>
	/// アクセサリテーブル登録
	/// </summary>
	private void SetAcceData()
	{
		var stream = TextAssetUtility.OpenStream("Data/07Dream/AccessoryTable_id");
		using (var sr = new System.IO.StreamReader(stream))
		{
			while (sr.EndOfStream == false)
			{
				var buffer = sr.ReadLine();
				var dat = buffer.Split(',');

				//カウント
				var idx = 0;
				var tableDat = new AcceTableData();

				tableDat.ID = dat[idx++];
				tableDat.Name = dat[idx++];
				tableDat.JointName = dat[idx++];
				tableDat.ImageID = dat[idx++];

				AcceDataList.Add(tableDat);
			}
			for (var i = 0; i < AcceDataList.Count; i++)
			{
				// Dictionary.Add throws if two accessory rows share an ID.
				AcceDataListIdx.Add(AcceDataList[i].ID, i);
			}
		}
	}
}
