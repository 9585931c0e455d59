using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The gallery: a phone call bought and played, a memorial visit not yet open (visit replays: VisitTests).</summary>
public class GalleryTests : GameTest
{
    const string Gallery = "MainMenu/SABOT_OS/GallerySystem/";

    [Fact]
    public void AMemorialVisitNotYetOpenSaysSo()
    {
        Play.ContinueToHome(SaveDir);
        Play.Tap(Play.Menu + "Button02", 2);
        Play.Tap(Gallery + "SelectContentsUI/panel/Button00", 2);
        Play.Tap("Common/UI/OS_Footer_and_Header/OS_Header/Tab_00/Tab_メモリアル", 2);
        Play.Tap(Gallery + "GalleryList_01/ListPanel/公園の思い出", 2);
        Assert.Contains("「公園の思い出」はまだ見られません。", Play.DialogText("Dialog_10"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ABoughtPhoneCallPlaysItsLines()
    {
        Play.ContinueToHome(SaveDir);
        Play.Tap(Play.Menu + "Button02", 2);
        Play.Tap(Gallery + "SelectContentsUI/panel/Button03", 2);
        string row = Gallery + "GalleryList_02/List/ListPanel/Tel_te1_0001";
        Assert.Equal("はじめての電話", Play.Text(row + "/Text"));
        Play.Tap(row, 3);
        // ApprovePurchases is static, so the finally block turns it off again even if the tap
        // throws; otherwise later tests would inherit approved purchases.
        StandInStore.ApprovePurchases = true;
        try { Play.Tap("Common/UI/ShopInfo/MainText/Button/DialogButton00_Buy", 30); }
        finally { StandInStore.ApprovePurchases = false; }
        // The call counts as bought only after the store approves it, and the completion notice
        // confirms the purchase.
        Assert.True(Singleton<ShopItemMan>.Ins.IsBuyFromEtcID("te1_0001"));
        Assert.Contains("購入が完了しました。", Play.DialogText("Dialog_11"));
        Play.DialogOk("Dialog_11");
        // After the purchase, the shop panel offers a play button labelled 電話する in place of the
        // buy button.
        Assert.Equal("電話する", Play.Text("Common/UI/ShopInfo/MainText/Button/DialogButton00_Play/Text"));

        Play.Tap("Common/UI/ShopInfo/MainText/Button/DialogButton00_Play", 5);
        string text = Gallery + "TelephoneEvent/TextWindow_0/";
        Assert.Equal("もしもし、ユウさん？", Play.Text(text + "Text"));
        // A wait line holds the next line back for its time, then the call goes on.
        Play.Tap(text + "TextCursor", 1);
        Assert.Equal("もしもし、ユウさん？", Play.Text(text + "Text"));
        Play.Wait(3);
        Assert.Equal("声が聞けてうれしいな。", Play.Text(text + "Text"));
    }
}
