//****************************************************
//　スチルデーターマネージャー
//****************************************************
using System.Linq;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads the still table for the current character from a comma-separated text asset and builds an
/// ID-to-row index. It also keeps per-still obtained and new flags, read from and written to
/// GalleryData save flags by row position. OnTriggerInitialize runs SetDatData, which needs the
/// list that Awake creates. GetStill and SetNew each update a dictionary first and then the
/// matching save bit.
/// </summary>
public class StillMan : InitSingleton<StillMan>
{
	//-------------------------------------------------
	//プロパティ
	//-------------------------------------------------
	public Dictionary<string, bool> StillFlags { get; private set; }
	/// <summary>
	/// Filled in table row order in the same loop as StillFlags.
	/// </summary>
	public Dictionary<string, bool> StillNewFlags { get; private set; }
	
	//-------------------------------------------------
	//テーブルデータ
	//-------------------------------------------------
	public struct StillTableData
	{
		public string ID ;
		public string Path ;
	}

	public List<StillTableData> TableDataList;
	public Dictionary<string, int> TableDataListIdx;

	//-------------------------------------------------
	//スチルを獲得する
	//新着フラグも立てて保存する
	//-------------------------------------------------
	public void GetStill(string id)
	{
		// Unknown IDs and stills that are already obtained leave both the flags and the save data
		// unchanged.
		if(!StillFlags.ContainsKey(id)) return;
		if(StillFlags[id]) return;
	
		StillFlags[id] = true;
		StillNewFlags[id] = true;
		
		var data = SaveDataManager.I.GetSaveData<Save.GalleryData>();
		// SetDatData read the save bits by row index, so this position must match that row order.
		var index = StillFlags.KeyToIndex(id);
		var info = data.Haruto;
		info.StillFlag.SetFlag(index, true);
		info.StillNewFlag.SetFlag(index, true);
		SaveDataManager.I.SetSaveData<Save.GalleryData>(data);
	}

	//-------------------------------------------------
	//新着
	//-------------------------------------------------

	//新着があるか
	public bool IsNew()
	{
		return StillNewFlags.Any(pair => pair.Value == true);
	}
	//ID指定で新着があるか
	public bool IsNew(string id)
	{
		var isNew = false;
		// TryGetValue leaves isNew false for an unknown ID, so unknown IDs report not new.
		StillNewFlags.TryGetValue(id, out isNew);
		return isNew;
	}
	//ID指定で新着ではなくする
	public void SetNew(string id)
	{
		// Only the new bit is cleared; the obtained flag is left as it is.
		if (!StillNewFlags.ContainsKey(id)) return;
		StillNewFlags[id] = false;
		
		var data = SaveDataManager.I.GetSaveData<Save.GalleryData>();
		var index = StillNewFlags.KeyToIndex(id);
		var info = data.Haruto;
		info.StillNewFlag.SetFlag(index, false);

		SaveDataManager.I.SetSaveData<Save.GalleryData>(data);
	}
	
	void SetDatData()
	{
		//キャラのナンバーが入ったテーブルを読み込む
		var path = "Data/10Gallery/StillTable{0}_still{0}".Formats(Singleton<MainSystem>.Ins.CharacterNoNow + 1);
		//パスからテキストアセットのstreamを受け取る
		var stream = TextAssetUtility.OpenStream(path);
		
		// Clearing first stops a repeated initialization from appending rows to the previous
		// table.
		TableDataList.Clear();

		//streamからストリームリーダーを作成し、そこから一行ずつ切り出す
		using (var reader = new StreamReader(stream))
		{
			while (!reader.EndOfStream)
			{
				// 一行ずつ読み込み
				var line = reader.ReadLine();
				// ','切りごとに分ける
				var data_str = line.Split(','); 
				// Each line needs at least two fields: ID then path. Extra fields are ignored, and
				// fewer throw IndexOutOfRangeException.
				int str_no = 0;

				// テーブルデータに保存する
				var dat = new StillTableData();
				dat.ID = data_str[str_no++];
				dat.Path = data_str[str_no++];
				
				TableDataList.Add(dat);
			}

			//テーブルのIDから添字へ変換する辞書を作成
			TableDataListIdx = new Dictionary<string, int>();

			//テーブルのIDから新着フラグと獲得フラグの辞書を作成
			StillFlags = new Dictionary<string, bool>();
			StillNewFlags = new Dictionary<string, bool>();
			
			var data = SaveDataManager.I.GetSaveData<Save.GalleryData>();
			var info =  data.Haruto;
			
			//セーブデータからローカル変数に落とし込む
			for (int i = 0; i < TableDataList.Count; i++)
			{
				// A duplicate ID in the table makes Add throw ArgumentException.
				TableDataListIdx.Add(TableDataList[i].ID, i);
				StillFlags.Add(TableDataList[i].ID, info.StillFlag.GetFlag(i));
				StillNewFlags.Add(TableDataList[i].ID, info.StillNewFlag.GetFlag(i));
			}
		}
	}
	
	void Awake()
	{
		// A duplicate instance destroys its whole GameObject.
		if (this != Ins)
		{
			Destroy(gameObject);
			return;
		}
		
		// Created here because SetDatData clears this list rather than creating it.
		TableDataList = new List<StillTableData>();
	}

	public override void OnTriggerInitialize()
	{
		SetDatData();
	}
}
