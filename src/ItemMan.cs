/*
 * Keeps the item catalogue and the per-character gallery list, both loaded from data tables by
 * OnTriggerInitialize. It merges each item's owned flag, count and not-new flag from save data and
 * writes them back on every change. An item's position in DataList is also its slot in the save
 * arrays, so table row order must stay stable. Item lookups, GetItem, VaryItem and UseItem depend
 * on SetDatData having filled DataList first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ItemMan : InitSingleton<ItemMan> {

	/// <summary>
	/// Cap applied to every item count in VaryItem, and the maximum MaxNum reports for Some items.
	/// </summary>
	public const int ITEM_TYPEMAX = 5;

	#region データクラス

	public class ItemData {
		public string			ID;						// ID
		public string			Name;					// 名前
		public PossesNum		ItemType;				// 所持タイプ
		public bool				IsKey;					// キーアイテムか
		public string			Description;			// 説明文
		public string			IconID;					// アイコンID
		public string			UseEventID;				// 使用時イベントID
		public bool				HadFlag;				// 所持フラグ
		public int				HaveCount;				// 所持数
		public bool				IsNotNew;				// New表示が消えたか
	}

    public class ItemGalleryData
    {
        public string ID;                      // ID
        public string ImageID;                // ImageID
        public ItemGalleryType GalleryType;    // ギャラリータイプ
    }

	#endregion

	#region 列挙型

	public enum PossesNum {
		One,
		Some,
		Wine,
	}

    public enum ItemGalleryType
    {
        None,
        CutIn,
        Still
    }

    #endregion


    public List<ItemData>			DataList = new List<ItemData>();
    public List<ItemGalleryData> GalleryDataList = new List<ItemGalleryData>();

    public bool IsNew()
    {
        // Unowned items are ignored, so a fresh unseen item that is not yet owned does not count
        // as new.
        return DataList.Where(d => d.HadFlag).Any(d => d.IsNotNew == false);
    }

    public string GetName(string itemId)
	{
		// GetItemData returns null for an unknown id, so these accessors throw on the member
		// access.
		return this.GetItemData(itemId).Name;
	}

	public bool IsHad(string itemId)
	{
		return this.GetItemData(itemId).HadFlag;
	}

	public int GetHaveCount(string itemId)
	{
		return GetItemData(itemId).HaveCount;
	}

	public bool IsHaveCountZero(string itemId)
	{
		return GetItemData(itemId).HaveCount == 0;
	}

	public int MaxNum(string itemId)
	{
		// Some gives 5; One and Wine give 1, although VaryItem caps every type at 5.
		return (GetItemData(itemId).ItemType == PossesNum.Some)? ITEM_TYPEMAX : 1;
	}

	public void UseItem(string eventID)
	{
        // Only the empty string returns early; a null eventID goes on to the match below.
        if(string.Empty == eventID)
        {
            return;
        }

		// Every item sharing this event ID loses one, not just the first match.
		var useEventItemList = DataList.Where(d => d.UseEventID == eventID).ToList();

		foreach(var item in useEventItemList)
		{
            // Using any Wine item marks all Wine items as seen before the decrement.
            if(item.ItemType == PossesNum.Wine)
            {
                this.ClearNewAllWine();
            }
			// VaryItem applies no lower bound, only the ITEM_TYPEMAX cap.
			VaryItem(item.ID, -1);
		}
	}

    void ClearNewAllWine()
    {
        for (int i = 0; i < DataList.Count; i++)
        {
            if (DataList[i].ItemType == PossesNum.Wine)
            {
                DataList[i].IsNotNew = true;
            }
        }
    }

    public void Awake()
    {
        // A copy that is not the instance held by Singleton<ItemMan>.Ins destroys its GameObject,
        // leaving one manager.
        if (this != Singleton<ItemMan>.Ins)
        {
            Destroy(gameObject);
        }
    }

	public override void OnTriggerInitialize()
	{
		// Items load before the gallery; the gallery path depends on the current character number.
		SetDatData();
		SetDatGalleryData();
	}

	#region アイテムデータ系

	public ItemData GetItemData(string id)
	{
		return DataList.Find(data => data.ID == id);
	}

	public void GetItem(string id, int num = 1)
	{
		// An unknown id gives -1, and indexing with it throws.
		int index = DataList.FindIndex(data => data.ID == id);
		// The owned flag stays true even if the count later drops to zero.
		DataList[index].HadFlag = true;

		// VaryItem saves the count and not-new flag; the owned flag is saved separately below.
		VaryItem(id, num);

		// フラグ更新
		Save.ItemData data = SaveDataManager.I.GetSaveData<Save.ItemData>();
		data.Flag.SetFlag(index, true);
        SaveDataManager.I.SetSaveData(data);
	}
	public void VaryItem(string id, int num = 1)
	{
		int index = DataList.FindIndex(data => data.ID == id);
		// Example: count 4 plus num 3 gives 7, capped to 5.
		int c = DataList[index].HaveCount + num;

		c = Mathf.Min(c, ITEM_TYPEMAX);

		DataList[index].HaveCount = c;

		// Any decrease marks the item as seen; increases leave the flag as it was.
		if(num < 0)
		{
			DataList[index].IsNotNew = true;
		}

		// カウント更新
		Save.ItemData data = SaveDataManager.I.GetSaveData<Save.ItemData>();
		data.Count.SetCount(index, c);
		data.NotNewFlag.SetFlag(index, DataList[index].IsNotNew);
        SaveDataManager.I.SetSaveData(data);
	}

	public bool IsHaveKeyItem()
	{
		// Checks the count rather than HadFlag, so a key item used down to zero no longer counts.
		return DataList.Where(data => data.IsKey).Any(data => data.HaveCount > 0);
	}

	#endregion

	#region Dat系

	public void SetDatData()
	{
		// Each row's columns are, in order, ID, name, possession type, key marker, description,
		// icon ID and use event ID.
		string path = "Data/00Main/Item_Item1";

		System.Func<List<string>, ItemData> valueConvert = values =>
		{
			var d = new ItemData();
			int n = 0;
			d.ID			= values[n++];
			d.Name			= values[n++];
			d.ItemType		= ToItemType(values[n++]);
			// The item is a key item only when this column equals the literal exactly.
			d.IsKey			= values[n++] == "キー";
			d.Description	= values[n++];
			d.IconID		= values[n++];
			d.UseEventID	= values[n++];
			return d;
		};

		// Datリストクリア
		this.DataList = CreateDataListFromDat<ItemData>(path, valueConvert);

		//セーブリストデータから持っているかどうかを取ってくる
		Save.ItemData sData = SaveDataManager.I.GetSaveData<Save.ItemData>();

		// Save slot i is matched to row i.
		for(int i = 0; i < DataList.Count; i++)
		{
			DataList[i].HadFlag = sData.Flag.GetFlag(i);
			DataList[i].HaveCount = sData.Count.GetCount(i);
			DataList[i].IsNotNew = sData.NotNewFlag.GetFlag(i);
		}
	}

    public void SetDatGalleryData()
    {
        // Character 0 reads Item_ItemList1 and character 1 reads Item_ItemList2.
        string path = "Data/00Main/Item_ItemList" + (Singleton<MainSystem>.Ins.CharacterNoNow + 1);

        System.Func<List<string>, ItemGalleryData> valueConvert = values =>
        {
            var d = new ItemGalleryData();
            int n = 0;
            d.ID              = values[n++];
            d.ImageID         = values[n++];
            d.GalleryType     = ToType(d.ImageID);
            return d;
        };

        // Datリストクリア
        this.GalleryDataList = CreateDataListFromDat<ItemGalleryData>(path, valueConvert);
    }

    ItemGalleryType ToType(string imageID)
    {
        if(imageID.IsNullOrEmpty())
        {
            return ItemGalleryType.None;
        }

        // A lowercase leading s gives Still, any other first character CutIn; for example "s01"
        // gives Still and "c01" gives CutIn.
        return (imageID.Substring(0, 1) == "s") ? ItemGalleryType.Still : ItemGalleryType.CutIn;
    }

	PossesNum ToItemType(string typeStr)
	{
		switch(typeStr)
		{
		case "個別": return PossesNum.One;
		case "ワイン": return PossesNum.Wine;
		// Any unrecognised text, the empty string included, falls back to Some.
		default: return PossesNum.Some;
		}
	} 

	#endregion
}
