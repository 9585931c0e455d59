using UnityEngine;
using Xunit;

/// <summary>Visits: the first visit recorded, its replay paused by the back key, and its extension that stays shut while unpaid.</summary>
public class VisitTests : GameTest
{
    const string Text = "Visitation/Stage/VisitTextArea/";

    [Fact]
    public void TheFirstVisitIsRecordedAndTheStoryMovesOn()
    {
        Play.ContinueToHome(SaveDir);
        Assert.Equal(VisitTableMan.VisitState.Completed, Singleton<VisitTableMan>.Ins.VisitFlags["vi1_0001"]);
        Assert.True(SaveDataManager.I.GetSaveData<Save.GalleryData>().GetCharacterInfo().VisitFlag["vi1_0001"]);
        Assert.False(HostInput.Find(Play.Menu + "Button08").GetComponent<UnityEngine.UI.Button>().interactable);
        // His greeting sets a player flag, which opens the coffee beans in the general shop.
        Assert.True(Singleton<PlayerMan>.Ins.PlayerFlags["pl1_0001"]);
        Play.Tap(Play.Menu + "Button05", 2);
        Assert.Contains("item1_ID_1002", Singleton<AdventureMan>.Ins.SelectShopList);
    }

    [Fact]
    public void TheExtensionIsOfferedAndUnpaidItsBranchStaysShut()
    {
        Play.ContinueToHome(SaveDir);
        string gallery = "MainMenu/SABOT_OS/GallerySystem/";
        Play.Tap(Play.Menu + "Button02", 2);
        Play.Tap(gallery + "SelectContentsUI/panel/Button00", 2);
        Assert.Equal("プロローグ", Play.Text(gallery + "GalleryList_01/ListPanel/EP_0/Text"));
        Play.Tap(gallery + "GalleryList_01/ListPanel/はじめての面会", 2);
        Play.Tap("Common/UI/ShopInfo/MainText/Button/DialogButton00_Play", 6);
        Play.Tap(Play.AdvText);
        Play.Tap(Play.AdvText, 5);
        Assert.Equal("はじめまして、ユウさん。", Play.Text(Text + "pre_txt_his/maintext/Text_his"));
        // The back key pauses the visit with its menu; closing the menu lets it go on.
        Play.Back(2);
        Assert.Equal("メニュー|ログ|設定|面会をやめる", Play.DialogText("Dialog_53"));
        Play.Back(2);
        Assert.False(Play.Shown(Play.Dialog + "Dialog_53"));
        // The key that opens the menu again is not also taken by the menu as it opens.
        Play.Back(2);
        Assert.True(Play.Shown(Play.Dialog + "Dialog_53"));
        Play.Back(2);
        Play.Tap(Text + "pre_arrow", 2);
        Play.Tap(Text + "pre_arrow", 2);
        string choice = Text + (Play.Text(Text + "pre_txt_select/bg_select00/Text_select") == "ちょっと緊張するね" ? "pre_txt_select/bg_select00" : "pre_txt_select/bg_select01");
        Play.Tap(choice, 2);
        Assert.Equal("僕もだよ。", Play.Text(Text + "pre_txt_his/maintext/Text_his"));
        Play.Tap(Text + "pre_arrow", 2);
        Play.Tap(Text + "pre_arrow", 2);

        Assert.Contains("「はじめての面会 延長」を購入して面会を延長しますか？", Play.DialogText("Dialog_10"));
        Play.DialogOk("Dialog_10", 3);
        Play.Tap("Common/UI/ShopInfo/MainText/Button/DialogButton00_Buy", 3);
        Assert.Contains("購入できませんでした。", Play.DialogText("Dialog_11"));
        Play.DialogOk("Dialog_11");
        Play.Tap("Common/UI/Btn_Corner/Btn_Back", 2);
        Play.DeclineVisitExtension();

        Assert.False(Singleton<ShopItemMan>.Ins.IsBuyFromEtcID("vi1_0001"));
        Assert.Null(HostInput.Find(Text + "pre_txt_his"));
        Assert.DoesNotContain("もう少し話せるね", Singleton<BackLogManager>.Ins.GetComponentInChildren<UnityEngine.UI.Text>(true).text);
        // A replay returns to the gallery's visits and does not move the story.
        Play.Wait(3);
        Assert.Equal(SABOT_OS.State.Gallery, SABOT_OS.Ins.CurrentState);
        Assert.Equal("はじめての面会", Play.Text("Common/UI/ShopInfo/MainText/ItemDetailText/Title/Text"));
        Assert.Equal("ev1_0023", Singleton<ScenarioMan>.Ins.InProgressID);
    }
}
