/*
 * Each test starts from the shared home save through Play.ContinueToHome, which copies that save
 * into SaveDir and continues to the home screen. The test then drives the screen by tapping object
 * paths with waits, and checks the singleton managers and the save data. GetAndSend is shared by
 * two tests: it takes an item from the adventure shop and then gives it away from the gift menu.
 * Opening the monitor afterwards is what makes the game take up the pending gift.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The monitoring room: its props, his lines and topics, and a gift from the adventure shop.</summary>
public class MonitorTests : GameTest
{
    [Fact]
    public void HisMutteredTopicCanBeTakenFromTheRoom()
    {
        Play.ContinueToHome(SaveDir);
        // This is a precondition. The home save does not hold this topic yet, so the later
        // NotEqual shows that taking the muttered topic is what granted it.
        Assert.Equal(TopicMan.TopicState.NotGet, Singleton<TopicMan>.Ins.GetTopicState("wh1_0001"));

        // The returned text is every Text of Dialog_01 joined with "|", read before the dialog is
        // closed.
        string dialog = Play.TakeMutteredTopic();
        // The always-shown prop stands in the room from the first look.
        Assert.True(Play.Shown("Monitoring/g_memo01"));

        Assert.Contains("「天気の話」の話題を手に入れた！", dialog);
        Assert.NotEqual(TopicMan.TopicState.NotGet, Singleton<TopicMan>.Ins.GetTopicState("wh1_0001"));
    }

    /// <summary>
    /// The caller must be on the home screen without the item. The HaveCount checks expect the
    /// count to go from 0 to 1 on receipt and back to 0 once the item is sent. The final tap on the
    /// adventure text reads past the line shown after sending.
    /// </summary>
    static void GetAndSend(string itemId, string name)
    {
        string map = "MainMenu/SABOT_OS/MapSystem/";
        Play.Tap(Play.Menu + "Button05", 2);
        Play.Tap(map + "Content/Btn_MapIcon01", 2);
        Play.Tap(map + "MapShopDialog/panel/ButtonSet_0/DialogButton0_OK", 5);
        Play.Tap("Adventure/Stage/UI/ShopDialog/Window/ItemListPanel/List/Node_" + itemId, 2);
        // The confirmation quotes the item's shown name, so name must match exactly what the shop
        // displays for itemId.
        Assert.Contains("「" + name + "」をもらいますか？", Play.DialogText("Dialog_00"));
        Play.DialogOk("Dialog_00", 12);
        // The item goes into ItemMan at once, before any gift is made.
        Assert.Equal(1, Singleton<ItemMan>.Ins.GetItemData(itemId).HaveCount);

        Play.Tap(Play.Menu + "Button09");
        Play.Tap("MainMenu/SABOT_OS/MainMenuSystem/Ins/Window/ButtonGift", 2);
        Play.Tap("MainMenu/SABOT_OS/GiftSystem/ItemPanelUI/ItemList/panel/ListPanel00/Item_" + itemId, 2);
        Play.DialogOk("Dialog_00", 8);
        // Sending the item uses it up, so the held count drops back to zero.
        Assert.Equal(0, Singleton<ItemMan>.Ins.GetItemData(itemId).HaveCount);
        Play.Tap(Play.AdvText, 6);
    }

    [Fact]
    public void GoodsFromTheShopAreSentAndAcceptedOnTheNextWatch()
    {
        Play.ContinueToHome(SaveDir);
        GetAndSend("item1_ID_1001", "パン");
        // The save holds a gift ID that is distinct from the item ID sent, and it stays there
        // until the monitor is opened.
        Assert.Equal("gs1_0001", SaveDataManager.I.GetSaveData<Save.MonitorGiftData>().RequestGiftID);

        // Opening the monitor and waiting 6 seconds is enough for the request to be consumed: both
        // the in-memory list and the save are cleared.
        Play.Tap(Play.Menu + "Button06", 6);
        Assert.Equal(string.Empty, Singleton<MonitoringGiftList>.Ins.RequestGiftID);
        Assert.Equal(string.Empty, SaveDataManager.I.GetSaveData<Save.MonitorGiftData>().RequestGiftID);
        // The gift's monitor quest has moved on.
        Assert.NotEqual(MonitorQuestMan.QuestProgress.NotRun, Singleton<MonitorQuestMan>.Ins.GetProgress("mq1_000100"));
    }

    [Fact]
    public void AGiftWithoutAQuestIsThankedByAMessageThatStartsByItself()
    {
        Play.ContinueToHome(SaveDir);
        GetAndSend("item1_ID_1002", "コーヒー豆");
        // The long wait lets the thank-you message start by itself.
        Play.Tap(Play.Menu + "Button06", 30);

        Assert.NotEqual(TopicMan.TopicState.NotGet, Singleton<TopicMan>.Ins.GetTopicState("bo1_0001"));
        Play.Tap("Common/UI/Btn_Corner/Btn_Home", 3);
        Play.Tap(Play.Menu + "Button04", 2);
        // Assert.Contains on a string array needs an element that matches exactly, so each
        // expected line must be one Text on the board.
        string[] lines = HostInput.Find("MainMenu/MessageSystem/MesSystem/TimeLine/MessageBoard")
            .GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).ToArray();
        Assert.Contains("コーヒー豆、ありがとう。", lines);
        Assert.Contains("さっそく淹れてみるね。", lines);
    }

    [Fact]
    public void APresentArrivesTheMorningAfterItsTermIsMet()
    {
        Play.ContinueToHome(SaveDir);
        // The first rest shows an adventure line that must be tapped away before the second rest
        // can be taken.
        Play.PassTime();
        Play.Tap(Play.AdvText, 6);
        Play.PassTime();
        Play.Wait(2);
        Assert.Equal(MainSystem.TimeZone.Morning, Singleton<MainSystem>.Ins.TimeZoneNow);
        Assert.Equal("ハルトくんから手紙が届いたよ。", Play.Text("Adventure/Stage/UI/TextAreaPanel/Text"));
        Play.Tap(Play.AdvText);
        Play.Tap(Play.AdvText);
        Play.Tap(Play.AdvText, 3);

        // This is the same topic as the muttered one, reached here by another route: the present's
        // reward notice.
        Assert.Contains("「天気の話」の話題を手に入れた！", Play.DialogText("Dialog_01"));
        Assert.NotEqual(TopicMan.TopicState.NotGet, Singleton<TopicMan>.Ins.GetTopicState("wh1_0001"));
        Play.DialogOk("Dialog_01", 3);
        Assert.Contains("「古い鍵」を手に入れた！", Play.DialogText("Dialog_01"));
        Play.DialogOk("Dialog_01", 6);

        // The present's key is kept in the gallery's items, with its description.
        Play.Tap(Play.Menu + "Button02", 2);
        Play.Tap("MainMenu/SABOT_OS/GallerySystem/SelectContentsUI/panel/Button02", 2);
        string key = "MainMenu/SABOT_OS/GallerySystem/ItemPanelUI/ItemList/panel/ListPanel00/Item_item1_ID_0001";
        Assert.Equal("古い鍵", Play.Text(key + "/Title/Text"));
        Play.Tap(key, 2);
        Assert.Contains("どこかの扉の鍵。", Play.DialogText("Dialog_01"));
        Play.DialogOk("Dialog_01");
        Assert.False(Play.Shown(Play.Dialog + "Dialog_01"));
    }
}
