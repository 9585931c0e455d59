//****************************************************
// ギャラリー訪問テーブルの反応フラグ管理スクリプト
//****************************************************

using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Save;
using UI = UIDef;

/// <summary>
/// Tracks, per visit-table ID, whether an entry is obtained and whether it is still new, and
/// mirrors both flags into the NewVisitData save data. CheckAndSetHave walks every entry and
/// decides ownership by content. Episodes, IDs with no shop item and extra visitations count once
/// VisitTableMan marks them Completed. Any other item needs a shop purchase or a product ID known
/// to the local purchaser. SetHave and ClearNew persist through SaveToSaveData, and the IsNew
/// overloads report entries that are both owned and new, optionally filtered by the content type of
/// their VisitTableMan row.
/// </summary>
public class GalleryVisitMan : InitSingleton<GalleryVisitMan>
{
	//-------------------------------------------------
	//ギャラリー訪問テーブルの状態
	//新着・獲得済みの二つの状態がある
	//-------------------------------------------------
	public class Data
	{
		public bool IsNew;	//新着フラグ
		public bool IsHave;	//獲得済みフラグ
		
		public Data(bool isNew, bool isHave)
		{
			IsNew = isNew;
			IsHave = isHave;
		}
	}

	public Dictionary<string, Data> DataList = new Dictionary<string, Data>();
	
	public void Awake()
	{
		// A duplicate instance removes only this component, not its GameObject.
		if (this != Singleton<GalleryVisitMan>.Ins)
		{
			GameObject.Destroy(this);
			return;
		}
	}

	public override void OnTriggerInitialize()
	{
	}

	//-------------------------------------------------
	//獲得数確認
	//リストにあれば獲得済みにする
	//-------------------------------------------------
	public void CheckAndSetHave()
	{
		foreach(var pair in DataList)
		{
			ChekcAndSetHave(pair.Key);
		}
	}

	//-------------------------------------------------
	//新着を消す
	//新着を消したとき、セーブデータも新着を消した状態にする
	//-------------------------------------------------
	public void ClearNew(string id)
	{
		// The dictionary indexer throws KeyNotFoundException for an ID that is not in DataList.
		DataList[id].IsNew = false;
		SaveToSaveData(id);
	}
	public bool IsNew(string id)
	{
		return DataList[id].IsNew;
	}
	//誰かの新着がある
	public bool IsNew()
	{
		// An entry counts only while it is also owned, so a new flag on an unowned entry is never
		// reported.
		return DataList
		.Where(d => d.Value.IsHave == true)
		.Where(d => d.Value.IsNew == true)
		.Any();
	}
	//それぞれのコンテンツによる新着がある
	public bool IsNew(UIDef.ContentType content)
	{
		return DataList
		.Where(d =>
		{
			// The ID is mapped through TableDataListIdx to its table row so the row's Type can be
			// compared as a content type; an ID missing from that index throws.
			var idx = Singleton<VisitTableMan>.Ins.TableDataListIdx[d.Key];
			return UIDef.ToContentType(Singleton<VisitTableMan>.Ins.TableDataList[idx].Type) == content;
		})
		.Where(d => d.Value.IsHave == true)
		.Where(d => d.Value.IsNew == true)
		.Any();
		
	}

	//-------------------------------------------------
	//アイテムによって反応フラグ管理が違うのでそのまとめた関数
	//-------------------------------------------------
	void ChekcAndSetHave(string id)
	{
		//獲得済みかつ新着でない状態は早期に外す
		if(DataList[id].IsHave && !DataList[id].IsNew)
		{
			// Owned entries that are still new fall through, so a purchased one can have its new
			// flag cleared below.
			return;
		}
		
		// A null item means the ID has no shop entry, and it is handled like an episode.
		var item = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(id);
		//ミニドラマ、オマケドラマは訪問テーブル上の状態が訪問済みならOK
		if(item == null || item.Content == UIDef.ContentType.Episode)
		{
			if(Singleton<VisitTableMan>.Ins.VisitFlags[id] == VisitTableMan.VisitState.Completed)
			{
				SetHave(id);
			}
			return;
		}

		//特別訪問は訪問テーブル上の状態が訪問済みならOK
		if(item.Content == UIDef.ContentType.ExtraVisitation)
		{
			if(Singleton<VisitTableMan>.Ins.VisitFlags[id] == VisitTableMan.VisitState.Completed)
			{
				SetHave(id);
			}
			return;
		}

		//それ以外は以下の条件
		var isBuy = Singleton<ShopItemMan>.Ins.IsBuy(item);
		// Either a shop purchase or a locally recorded product ID is enough to continue.
		var isLocal = Singleton<Purchase.Purchaser>.Ins.IsExistProductIDFromLocal(item.ProductID);
		//まだ買い切りでこのゲーム内でも購入してない場合はreturn
		if(isBuy == false && isLocal == false)
		{
			return;
		}

		//購入済みのものは新着にせず獲得済みにする
		if(isBuy)
		{
			// Purchased items become owned and not new in memory only; this branch does not call
			// SaveToSaveData.
			DataList[id].IsHave = true;
			DataList[id].IsNew = false;
		}
		else
		{
			SetHave(id);
		}

	}

	void SetHave(string id)
	{
		//獲得済みなら外す
		if(DataList[id].IsHave)
		{
			return;
		}

		// Only the first acquisition reaches here, and it marks the entry new so IsNew reports it
		// until ClearNew runs.
		DataList[id].IsHave = true;
		DataList[id].IsNew = true;
		SaveToSaveData(id);
	}

	//セーブデータに値を反映させておく
	void SaveToSaveData(string id)
	{
		// The key's position from KeyToIndex is used as the bit position in both save flag sets.
		var index = DataList.KeyToIndex(id);

		var saveData = SaveDataManager.I.GetSaveData<NewVisitData>();
		saveData.NewFlag.SetFlag(index, DataList[id].IsNew);
		saveData.HaveFlag.SetFlag(index, DataList[id].IsHave);
		SaveDataManager.I.SetSaveData<Save.NewVisitData>(saveData);
	}
}
