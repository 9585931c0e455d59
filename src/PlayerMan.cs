/*
 * Loads a per-character people table, maps each ID to its row, and keeps one flag per ID restored
 * from save data by row position. Awake creates the containers on the surviving instance, and
 * OnTriggerInitialize fills them. OnPlayerFlag updates the dictionary and the matching save slot
 * together.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Assertions;

public class PlayerMan : InitSingleton<PlayerMan> {

    public struct PlayerTableData
    {
        public string ID;
        public string Name;
        public string Group;
    }

	public List<PlayerTableData> TableDataList { get; private set; }
	public Dictionary<string, int> TableDataListIdx { get; private set; }
	public Dictionary<string, bool> PlayerFlags { get; private set; }

	public void Awake()
	{
        if (this != Singleton<PlayerMan>.Ins)
        {
            Destroy(gameObject);
        }
        else
		{
			TableDataList = new List<PlayerTableData>();
			TableDataListIdx = new Dictionary<string, int>();
			PlayerFlags = new Dictionary<string, bool>();
		}
	}

	public override void OnTriggerInitialize()
	{
		SetPlayerTableData();
	}

	public void OnPlayerFlag(string id, bool flag = true)
	{
		// The indexer adds an unknown id instead of throwing.
		this.PlayerFlags[id] = flag;

        var plyData = SaveDataManager.I.GetSaveData<Save.PlayerFlag>();
		// SetPlayerTableData adds keys in table row order, and that row index is the save slot.
		var idx = this.PlayerFlags.KeyToIndex(id);
        plyData.Flag.SetFlag(idx, flag);
        SaveDataManager.I.SetSaveData(plyData);
	}

	void SetPlayerTableData()
	{
		Stream stream = TextAssetUtility.OpenStream((GetPath()));
		using (StreamReader reader = new StreamReader(stream))
		{
			TableDataList.Clear();
			while (!reader.EndOfStream)
			{
				string line = reader.ReadLine();
				// Columns: 0 is the ID, 1 is the name, 2 to 4 are skipped and 5 is the group; a
				// line with fewer than six fields throws.
				var values = line.Split(',');
				int n = 0;
				var tbl = new PlayerTableData()
				{
					ID = values[n++],
				};

				// Rows rejected by HasValue on the ID, such as blank lines, are skipped before any
				// further fields are read.
				if(!tbl.ID.HasValue()) continue;

				tbl.Name	= values[n++];
                n += 3;
                tbl.Group   = values[n];
				TableDataList.Add(tbl);
			}

			// そのキャラの人物フラグ
			this.PlayerFlags.Clear();
			this.TableDataListIdx.Clear();

			// セーブファイルからデータセットに以前の記録状況移動
            var plyData = SaveDataManager.I.GetSaveData<Save.PlayerFlag>();
            
			for(int i = 0; i < TableDataList.Count; i++)
			{
				// A duplicate ID makes Add throw.
				this.TableDataListIdx.Add(TableDataList[i].ID, i);

                bool flag = plyData.Flag.GetFlag(i);

			    this.PlayerFlags.Add(TableDataList[i].ID, flag);
			}

            // Writes back the save data as fetched; nothing in it changes here.
            SaveDataManager.I.SetSaveData(plyData);
		}
	}

    string GetPath()
    {
        // With no MainSystem, or with character 0, the first table is used; any other character
        // number uses the second.
        if (Singleton<MainSystem>.Ins == null)
        {
            return ("Data/00Main/PlayerFlag1_flag");
        }
        else if(Singleton<MainSystem>.Ins.CharacterNoNow == 0)
        {
            return ("Data/00Main/PlayerFlag1_flag");
        }
        else
        {
            return ("Data/00Main/PlayerFlag2_flag");
        }
    }
}
