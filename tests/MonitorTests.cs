using UnityEngine;
using Xunit;

/// <summary>The monitoring room: his lines and topics, and a gift from the adventure shop.</summary>
public class MonitorTests : GameTest
{
    [Fact]
    public void HisMutteredTopicCanBeTakenFromTheRoom()
    {
        Play.ContinueToHome(SaveDir);
        Assert.Equal(TopicMan.TopicState.NotGet, Singleton<TopicMan>.Ins.GetTopicState("wh1_0001"));

        string dialog = Play.TakeMutteredTopic();

        Assert.Contains("「天気の話」の話題を手に入れた！", dialog);
        Assert.NotEqual(TopicMan.TopicState.NotGet, Singleton<TopicMan>.Ins.GetTopicState("wh1_0001"));
    }

    [Fact]
    public void GoodsFromTheShopAreSentAndAcceptedOnTheNextWatch()
    {
        Play.ContinueToHome(SaveDir);
        string map = "MainMenu/SABOT_OS/MapSystem/";
        Play.Tap(Play.Menu + "Button05", 2);
        Play.Tap(map + "Content/Btn_MapIcon01", 2);
        Play.Tap(map + "MapShopDialog/panel/ButtonSet_0/DialogButton0_OK", 5);
        Play.Tap("Adventure/Stage/UI/ShopDialog/Window/ItemListPanel/List/Node_item1_ID_1001", 2);
        Assert.Contains("「パン」をもらいますか？", Play.DialogText("Dialog_00"));
        Play.DialogOk("Dialog_00", 12);
        Assert.Equal(1, Singleton<ItemMan>.Ins.GetItemData("item1_ID_1001").HaveCount);

        Play.Tap(Play.Menu + "Button09");
        Play.Tap("MainMenu/SABOT_OS/MainMenuSystem/Ins/Window/ButtonGift", 2);
        Play.Tap("MainMenu/SABOT_OS/GiftSystem/ItemPanelUI/ItemList/panel/ListPanel00/Item_item1_ID_1001", 2);
        Play.DialogOk("Dialog_00", 8);
        Assert.Equal(0, Singleton<ItemMan>.Ins.GetItemData("item1_ID_1001").HaveCount);
        Assert.Equal("gs1_0001", Singleton<MonitoringGiftList>.Ins.RequestGiftID);
        Play.Tap(Play.AdvText, 6);

        Play.Tap(Play.Menu + "Button06", 6);
        Assert.Equal(string.Empty, Singleton<MonitoringGiftList>.Ins.RequestGiftID);
        Assert.Equal(string.Empty, SaveDataManager.I.GetSaveData<Save.MonitorGiftData>().RequestGiftID);
        // The gift's monitor quest has moved on.
        Assert.NotEqual(MonitorQuestMan.QuestProgress.NotRun, Singleton<MonitorQuestMan>.Ins.GetProgress("mq1_000100"));
    }

    [Fact]
    public void APresentArrivesTheMorningAfterItsTermIsMet()
    {
        Play.ContinueToHome(SaveDir);
        Play.PassTime();
        Play.Tap(Play.AdvText, 6);
        Play.PassTime();
        Play.Wait(2);
        Assert.Equal(MainSystem.TimeZone.Morning, Singleton<MainSystem>.Ins.TimeZoneNow);
        Assert.Equal("ハルトくんから手紙が届いたよ。", Play.Text("Adventure/Stage/UI/TextAreaPanel/Text"));
        Play.Tap(Play.AdvText);
        Play.Tap(Play.AdvText);
        Play.Tap(Play.AdvText, 3);

        Assert.Contains("「天気の話」の話題を手に入れた！", Play.DialogText("Dialog_01"));
        Assert.NotEqual(TopicMan.TopicState.NotGet, Singleton<TopicMan>.Ins.GetTopicState("wh1_0001"));
        Play.DialogOk("Dialog_01", 3);
        Assert.Contains("「古い鍵」を手に入れた！", Play.DialogText("Dialog_01"));
        Play.DialogOk("Dialog_01", 6);

        // The present's key is kept in the gallery's items.
        Play.Tap(Play.Menu + "Button02", 2);
        Play.Tap("MainMenu/SABOT_OS/GallerySystem/SelectContentsUI/panel/Button02", 2);
        Assert.Equal("古い鍵", Play.Text("MainMenu/SABOT_OS/GallerySystem/ItemPanelUI/ItemList/panel/ListPanel00/Item_item1_ID_0001/Title/Text"));
    }
}
