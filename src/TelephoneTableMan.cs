/*
 * Keeps the list of telephone calls for the current character, with a new flag and an owned flag
 * for each call, restored from and written back to Save.NewTelData by row index.
 * OnTriggerInitialize resets the table and rereads the CSV, which builds TableDataListIdx,
 * NewFlagList and HaveList. CheckAndSetHave then unlocks calls either from the gallery save data
 * or from shop purchase records, and ClearNew drops the new mark. Every flag change goes through
 * SaveToSaveData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TelephoneTableMan : InitSingleton<TelephoneTableMan>
{
	public struct TelephoneTableData
	{
		public string	ID;
		public int		EP;
	}

	public List<TelephoneTableData>	TableDataList;
	public Dictionary<string, int>	TableDataListIdx = null;
	public Dictionary<string, bool>	NewFlagList { get; private set; }
	public Dictionary<string, bool>	HaveList    { get; private set; }

	/// <summary>
	/// 初期化処理
	/// </summary>
	public override void OnTriggerInitialize()
	{
		Init();

		SetDatData();
	}

	/// <summary>
	/// 解禁処理の確認と、解禁処理
	/// 解禁確認 と NewFlag付き処理
	/// </summary>
	public void CheckAndSetHave()
	{
		for(var i = 0; i < TableDataList.Count; ++i)
		{
			var tableID = TableDataList[i].ID;
			// Only calls that are owned and no longer new are skipped, so an owned call that is
			// still flagged new is checked again.
			if(HaveList[tableID] && !NewFlagList[tableID])
			{
				continue; // 解禁済みの場合は飛ばす
			}
			// A 9 as the fifth character marks a call that is unlocked through the gallery rather
			// than the shop.
			var isGalleryTelID = (tableID.Substring(4, 1) == "9");
			if(isGalleryTelID)
			{
				// ギャラリーのデータに持ってるのでそこから取ってくる
				var galSaveData  = SaveDataManager.I.GetSaveData<Save.GalleryData>();
				var gallerydat   = galSaveData.GetCharacterInfo();
				if(!gallerydat.TelephoneFlag.ContainsKey(TableDataList[i].ID))
				{
					continue; // 該当データない。
				}
				if(gallerydat.TelephoneFlag[TableDataList[i].ID])
				{
					NewFlagList[TableDataList[i].ID] = true; // 解禁
					HaveList[TableDataList[i].ID]    = true; // 解禁
					SaveToSaveData(tableID);
				}
			}else{
				// 課金もの ShopItemMan と Purchaser にきいてみる
				var isBuy = Singleton<ShopItemMan>.Ins.IsBuyFromEtcID(tableID);
				if(isBuy) // 購入履歴ある場合
				{
					// A purchase in the shop history unlocks the call without a new mark, while a
					// product found only locally through Purchaser unlocks it with a new mark.
					NewFlagList[tableID] = false; // 解禁
					HaveList[tableID]    = true;  // 解禁
					SaveToSaveData(tableID);
					continue;
				}else{
					var data = Singleton<ShopItemMan>.Ins.GetDataFromEtcID( tableID );
					var isExist = Singleton<Purchase.Purchaser>.Ins.IsExistProductIDFromLocal(data.ProductID);
					if(isExist) // もし、購入があったらって感じ
					{
						NewFlagList[tableID] = true; // 解禁 
						HaveList[tableID]    = true; // 解禁
						SaveToSaveData(tableID);
					}else{
						// 解禁しない=未購入
					}
				}
			}
		}
	}

	public bool IsNew()
	{
		// True when any call still carries the new mark.
		return NewFlagList.Any(pair => {
			var check = true;
			return pair.Value == check;
		});
	}

	public bool IsNew(string id)
	{
		// Indexing throws KeyNotFoundException for an unknown ID.
		return NewFlagList[id];
	}

	public void ClearNew(string id)
	{
		// The save is written only when the flag actually changes from true to false.
		if (NewFlagList[id])
		{
			NewFlagList[id] = false;
			SaveToSaveData(id);
		}
	}

	/// <summary>
	/// 解禁だったらセーブ関連の処理を差し込む
	/// </summary>
	private void SaveToSaveData(string id)
	{
		// Both flags are stored at the slot that KeyToIndex gives for this ID in NewFlagList.
		var idx = NewFlagList.KeyToIndex(id);
		var save = SaveDataManager.I.GetSaveData<Save.NewTelData>();
		save.NewFlag.SetFlag(idx,  NewFlagList[id]);
		save.HaveFlag.SetFlag(idx, HaveList[id]);
		SaveDataManager.I.SetSaveData(save);
	}

	/// <summary>
	/// テーブルDAT読み込み的な処理
	/// </summary>
	private void SetDatData()
	{
		var charaNo = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
		var fileName = "Data/08Telephone/TelephoneTable" + charaNo + "_TE";

		// The character number appears twice in the file name, so number 1 opens
		// Data/08Telephone/TelephoneTable1_TE1.
		var stream = TextAssetUtility.OpenStream(fileName + charaNo);
		using (var sr = new System.IO.StreamReader(stream))
		{
		    while (sr.EndOfStream == false)
		    {
				var buffer = sr.ReadLine();
				var dat = buffer.Split(',');

				var idx = 0;
				var setDat = new TelephoneTableData();
				setDat.ID = dat[idx++];
				var telEp = dat[idx++];

				//EP情報があれば差し込む
				if(telEp != string.Empty)
				{
					// Only the third character of the EP cell is parsed, so EP2 gives 2. An empty
					// cell takes the character's EP value from MainSystem instead.
					setDat.EP = Utility.ParseInt(telEp.Substring(2, 1));
				}
				else
				{
					setDat.EP = Singleton<MainSystem>.Ins.getEPSeparateNum(Singleton<MainSystem>.Ins.CharacterNoNow);
				}
				TableDataList.Add(setDat);
			}
			// The lookup and flag dictionaries are rebuilt after all rows are read; Add throws if
			// two rows share an ID.
			TableDataListIdx = new Dictionary<string, int>();
			NewFlagList      = new Dictionary<string, bool>();
			HaveList         = new Dictionary<string, bool>();

			for(var i = 0; i < TableDataList.Count; ++i)
			{
				TableDataListIdx.Add(TableDataList[i].ID, i);
				var save         = SaveDataManager.I.GetSaveData<Save.NewTelData>();
				// Row i reads save slot i for both flags.
				NewFlagList.Add(TableDataList[i].ID,  save.NewFlag.GetFlag(i));
				HaveList.Add(TableDataList[i].ID,     save.HaveFlag.GetFlag(i));
			}
		}
	}

	/// <summary>
	/// awakeの初期化
	/// </summary>
	private void Awake()
	{
		if (this != Singleton<TelephoneTableMan>.Ins)
		{
			GameObject.Destroy(this.gameObject);
			return;
		}
		Init();
	}

	private void Init()
	{
		// Only the table list is reset here; the dictionaries are replaced later in SetDatData.
		TableDataList = new List<TelephoneTableData>();
	}
}
