/*
 * Flat data carrier passed from screens to UIItemPanel. It is filled by three Convert overloads:
 * one for shop items, one for gift transfer and one for inventory items. Each overload sets the
 * display fields and wraps the caller's typed callback in a parameterless PushAction that captures
 * the source data. Any field an overload does not set keeps its default (null, false or 0).
 */
using UnityEngine;
using System;

// アイテム情報を渡すクラス
// 作る猶予無かったから意味なし構造体化してたり、他のソース内で使い回される関数も使っているので、
// 一々設定はめんどいです

public class UIItemParam
{
    public string   ID;
    public string   ObjName;
    public string   Name;
    public Sprite   Sprite;

    public bool     IsNew;
    public bool     IsBuy;
    public bool     IsNotBuy;
    public bool     IsNum;
    public bool     IsYen;

    public int      Num;
    public int      Max;
    public string   Yen;
    public bool     IsKey;

    public Action   PushAction;
    
    // ----------------------------------------

    // ショップ用の変換
    public static UIItemParam Convert(
        ShopItemMan.Data data, System.Action<ShopItemMan.Data> pushAction)
    {
        // ID is not set in this overload, and Sprite is set only for accessories. For any other
        // content type, both stay null.
        UIItemParam ret = new UIItemParam();

        // object名
        ret.ObjName = "Item_" + data.ID;

        // アクセの場合は専用アイコンを使う
        if( data.Content == UIDef.ContentType.Accessory )
        {
            int idx = Singleton<DreamMan>.Ins.AcceDataListIdx    [data.EtcID];
            // Worked example: an AcceDataListIdx entry of 3 gives id 2030 and the sprite key
            // "item_ID_2030".
            int id = 2000 + 27 + idx;
            string iconID = "item_ID_" + id;
            ret.Sprite = ResourceManager.GetSprite( iconID );
        }

        ret.Name    = data.ContentName;

        ret.IsYen   = true;
        // The price string comes from the Purchaser for the data's ProductID.
        ret.Yen = Singleton<Purchase.Purchaser>.Ins.GetPrice(data.ProductID);

        ret.IsBuy = Singleton<ShopItemMan>.Ins.IsBuy(data);
        ret.IsNew = Singleton<ShopItemMan>.Ins.IsNew(data.ID);

        ret.IsNum = false;
        // In the shop, IsNotBuy is always the inverse of IsBuy.
        ret.IsNotBuy = !ret.IsBuy;
        // The closure captures data, so the button hands this exact shop entry back to the caller.
        ret.PushAction = () => pushAction(data);

        return ret;
    }

    // ----------------------------------------

	// プレゼント移送確定用の変換
    public static UIItemParam Convert(
		MonitoringGiftList.GiftData data, System.Action<MonitoringGiftList.GiftData> pushAction)
    {
        UIItemParam ret = new UIItemParam();

		// id記憶しとく
		ret.ID = data.itemID;

        // object名
        ret.ObjName = "Item_" + data.itemID;

		// Icon, name, held count and the key flag are all read from the ItemMan entry for the
		// gift's itemID.
		ItemMan.ItemData item =	Singleton<ItemMan>.Ins.GetItemData(data.itemID);

		// アイコンセット
        ret.Sprite 	= ResourceManager.GetSprite( item.IconID );
		// 名前セット
		ret.Name 	= item.Name;

		// 数表示ON
        ret.IsNum = true;
		// 今保持してる数
		ret.Num 	= item.HaveCount;
		// 最大数
		ret.Max 	= Singleton<ItemMan>.Ins.MaxNum(data.itemID);
		// カギアイテムかどうか
		ret.IsKey	= item.IsKey;

		// 色々OFF
		ret.IsBuy 	= false;
		ret.IsNew 	= false;
		ret.IsYen	= false;
		// Every badge-type flag is off, so a gift panel shows only the count and the key marker.
		ret.IsNotBuy = false;
		
        // The closure captures the gift entry so the caller receives it on press.
        ret.PushAction = () => pushAction(data);

        return ret;
    }

	// ----------------------------------------

	// インベントリ用の変換
    public static UIItemParam Convert(
		ItemMan.ItemData data, System.Action<ItemMan.ItemData> pushAction)
    {
        // Max is 5 when ItemType is PossesNum.Some and 1 otherwise. IsNew is true only when
        // HaveCount > 0 and IsNotNew is false. For example, HaveCount 0 gives false whatever
        // IsNotNew is.
        UIItemParam ret = new UIItemParam();

		// idセット
		ret.ID = data.ID;
        // object名
        ret.ObjName = "Item_" + data.ID;

		// アイコンセット
		string iconID = data.IconID;

        // The sprite is loaded through ResourceManager using the item's own IconID.
        ret.Sprite 	= ResourceManager.GetSprite( iconID );
		// 名前セット
        ret.Name    = data.Name;

		// 数表示
        ret.IsNum = true;
		// 今アイテムを保持してる数
		ret.Num 	= data.HaveCount;
		// 最大保持数
		ret.Max = data.ItemType == ItemMan.PossesNum.Some ? 5 : 1;

		// 色々OFF
		ret.IsBuy 	= false;
		// New表示するののと、取ってないときNewはつけないための条件分岐
		ret.IsNew 	= data.HaveCount == 0 ? false : !data.IsNotNew;
		ret.IsYen	= false;
		// Inventory panels never show the price, the ribbon or the buy icon.
		ret.IsNotBuy = false;

		// アクション記憶
        ret.PushAction = () => pushAction(data);

        // The caller's callback receives the same ItemData instance that was converted.
        return ret;
    }
}
