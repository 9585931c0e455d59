/*
 * Purchases pass through StandInStore, whose static ApprovePurchases flag refuses them unless set.
 * Tests that approve set it inside try/finally, so a failing step cannot leave it on for later
 * tests. OpenEpisodeTwo goes from the home screen to the second catalogue entry, checks its title
 * and price, taps Buy and confirms. The result dialog is left for the caller to check.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The shop: the catalogue lists, and purchases that the billing stand-in refuses or, on a test's call, approves.</summary>
public class ShopTests : GameTest
{
    const string Shop = "MainMenu/SABOT_OS/ShopSystem/";

    static void OpenEpisodeTwo()
    {
        Play.Tap(Play.Menu + "Button03", 3);
        Play.Tap(Shop + "SelectContentsUI/panel/Button00", 3);
        string item = Shop + "ShopItemList/BannerList/Panel/item_1/";
        Assert.Equal("エピソード2", Play.Text(item + "Title"));
        Assert.Equal("¥120", Play.Text(item + "Yen000/Text"));
        Play.Tap(Shop + "ShopItemList/BannerList/Panel/item_1", 3);
        Play.Tap("Common/UI/ShopInfo/MainText/Button/DialogButton00_Buy", 2);
        Assert.Contains("エピソードを購入しますか？", Play.DialogText("Dialog_10"));
        Play.DialogOk("Dialog_10", 3);
    }

    [Fact]
    public void AnUnpaidPurchaseShowsTheFailureAndStaysUnbought()
    {
        Play.ContinueToHome(SaveDir);
        // The episode's data is taken before the purchase so that IsBuy can be asked about that
        // entry.
        ShopItemMan.Data ep2 = Singleton<ShopItemMan>.Ins.GetData(UIDef.Episode.EP2);

        OpenEpisodeTwo();

        Assert.Contains("購入できませんでした。", Play.DialogText("Dialog_11"));
        Assert.False(Singleton<ShopItemMan>.Ins.IsBuy(ep2));
        Assert.False(Singleton<ShopItemMan>.Ins.IsBuyEpisode(UIDef.Episode.EP2));
    }

    [Fact]
    public void AnApprovedPurchaseIsMarkedBoughtByTheGame()
    {
        Play.ContinueToHome(SaveDir);
        StandInStore.ApprovePurchases = true;
        // The 30-second wait gives the approved purchase time to complete before ownership is
        // checked.
        try { OpenEpisodeTwo(); Play.Wait(30); }
        finally { StandInStore.ApprovePurchases = false; }

        Assert.True(Singleton<ShopItemMan>.Ins.IsBuyEpisode(UIDef.Episode.EP2));
        // A single-episode purchase marks only that episode; the next one stays unbought.
        Assert.False(Singleton<ShopItemMan>.Ins.IsBuyEpisode(UIDef.Episode.EP3));
    }

    [Fact]
    public void TheFullPackCoversEveryEpisodeAndTheFreeOneIsOwnedWithoutPaying()
    {
        Play.ContinueToHome(SaveDir);
        // Episode 1 counts as bought in the home save without any purchase.
        Assert.True(Singleton<ShopItemMan>.Ins.IsBuyEpisode(UIDef.Episode.EP1));
        Assert.False(Singleton<ShopItemMan>.Ins.IsBuyFullpack());

        Play.Tap(Play.Menu + "Button03", 3);
        Play.Tap(Shop + "SelectContentsUI/panel/Button00", 3);
        Assert.Equal("全エピソードパック", Play.Text(Shop + "ShopItemList/BannerList/Panel/item_2/Title"));
        Play.Tap(Shop + "ShopItemList/BannerList/Panel/item_2", 3);
        StandInStore.ApprovePurchases = true;
        // The long wait after confirming lets the approved full pack complete before the flag is
        // reset.
        try { Play.Tap("Common/UI/ShopInfo/MainText/Button/DialogButton00_Buy", 2); Play.DialogOk("Dialog_10", 30); }
        finally { StandInStore.ApprovePurchases = false; }

        Assert.True(Singleton<ShopItemMan>.Ins.IsBuyFullpack());
        Assert.True(Singleton<ShopItemMan>.Ins.IsBuyEpisode(UIDef.Episode.EP6));
        // The pack covers the episodes, but not this etc-ID item.
        Assert.False(Singleton<ShopItemMan>.Ins.IsBuyFromEtcID("te1_0001"));
    }
}
