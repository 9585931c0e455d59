/*
 * Runs the gift screen, which lists the held items that pass the gift filter. A chosen item opens
 * one confirmation dialog at a time. Confirming records the gift, spends one item and sends the
 * game back to the main menu in a time-passing state. Activate also toggles the children and
 * raycaster, and sets the corner button and the header.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class GiftSystem : BaseSystem
{
    UIItemList _ItemList;
    /// <summary>
    /// Set while a confirmation dialog is open, so further taps on list entries are ignored. Each
    /// dialog button clears it again.
    /// </summary>
    private bool isDispDialog;
    
    private void Awake()
    {
        _ItemList = this.GetDeepChildComponent<UIItemList>("ItemPanelUI");
    }
    
    public override void Activate( bool active )
    {
        SetActiveChildren(active);
        SetActiveGraphicRayCaster(active);

        if( active )
        {
            //差し入れリストを作成する
            CreateItemList();

            _ItemList.Open(false);

            //履歴を追加する
            Singleton<MainSystem>.Ins.AddSceneHistory("Gift");

            //コーナーボタンアクションをセットする
            Singleton<CornerButton>.Ins.SetAction(() => Singleton<SABOT_OS>.Ins.ReturnMainMenu(), null, null, () => Singleton<SABOT_OS>.Ins.ReturnMainMenu());

            //画面上部の時間帯バナーとタブを表示する
            UISabotStatusBar.Open();
            UISabotStatusBar.Header.OpenTimeZoneAndOneTab("差し入れ");
        }
        else
        {
            //時間帯だけ表示
            UISabotStatusBar.Header.OpenTimeZone();
        }
    }

    void CreateItemList()
    {
        // Cleared on each rebuild, so a stale flag cannot block taps on a new list.
        isDispDialog = false;

        //項目が押された時に動く処理を作る
        System.Action<MonitoringGiftList.GiftData> push = (data) => 
        {
            if (isDispDialog) return;
            
            //音を鳴らす
            SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
            //ダイアログを出す
            CreateDialog(data);
            isDispDialog = true;
        };

        //所持しているアイテムのうち、条件に当てはまっている物だけを抜き出して項目を作る
        var itemList = Singleton<MonitoringGiftList>.Ins.GiftItemList.Where((item)=>{  return !Singleton<ItemMan>.Ins.IsHaveCountZero(item.itemID); })
                                      .Where(( item ) => Singleton<MonitoringGiftList>.Ins.WillChangeGiftItem( item ))
                                      .Select((item) => UIItemParam.Convert(item, push)).ToList();

        _ItemList.CreateItemList(itemList);
    }

    /// <summary>
    /// 確認ダイアログを作る
    /// </summary>
    private void CreateDialog(MonitoringGiftList.GiftData giftData)
    {
        //ダイアログファイル名 
        string diaName = "dia_1900";
        //アイテム
        ItemMan.ItemData itemData = Singleton<ItemMan>.Ins.GetItemData( giftData.itemID );
        //名前
        string itemName = itemData.Name;
        //説明文
        string desc = itemData.Description;
        //アイコン
        string icon = itemData.IconID;

        UnityEngine.Events.UnityAction yes = () =>
        {
            isDispDialog = false;

            //選ばれたアイテムを保持しているか
            if (itemData.HaveCount <= 0) return;

            //差し入れ数をインクリメントする
            Singleton<MonitoringGiftList>.Ins.SetSashiireID(giftData.SashiID);

            //アイテム消費
            Singleton<ItemMan>.Ins.VaryItem(giftData.itemID, -1);

            Debug.Log("差し入れエフェクト");
            //メインメニューに戻り、時間経過状態にする
            Singleton<SABOT_OS>.Ins.ChangeState(SABOT_OS.State.MainMenu);            
			// Called right after the switch to MainMenu, so the menu starts out in its time-warp
			// state.
			Singleton<SABOT_OS>.Ins.MenuSys.SetStateTimeWarp();           
        };
        UnityEngine.Events.UnityAction no = () => 
        {
            isDispDialog = false;
        };

        //確認ダイアログ出力
        DialogSystem.ButtonEvents e = new DialogSystem.ButtonEvents(yes, no, null, null);
        Singleton<DialogSystem>.Ins.CreateDialog(diaName, e, icon, itemName, desc);
        // Passes the item's key flag to the dialog that CreateDialog has just made.
        Singleton<DialogSystem>.Ins.GetLatestDialogController().SetKey(itemData.IsKey);
    }

    private void SetActiveGraphicRayCaster(bool active )
    {
        GraphicRaycaster graRayCaster = this.GetComponent<GraphicRaycaster>();
        // Without a GraphicRaycaster on this object, the toggle is skipped.
        if (graRayCaster == null) return;

        graRayCaster.enabled = active;
    }
}
