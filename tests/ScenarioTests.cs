using UnityEngine;
using Xunit;

/// <summary>Scenario progress: a step pending over a quit, and episode 1 played to its end, where it waits for the paid next episode.</summary>
public class ScenarioTests : GameTest
{
    static string Line()
    {
        return Play.Text("Adventure/Stage/UI/TextAreaPanel/Text");
    }

    const string Map = "MainMenu/SABOT_OS/MapSystem/";

    static bool Back()
    {
        return Play.Shown(Play.Menu + "Button09") || Play.Shown(Map + "Content");
    }

    /// <summary>Reads on through the lines and the reward notices until the home screen or the map is back.</summary>
    static void ReadOn()
    {
        for (int i = 0; i < 30 && !Back(); i++)
        {
            if (Play.Shown(Play.AdvText)) Play.Tap(Play.AdvText, 2);
            else if (Play.Shown(Play.Dialog + "Dialog_01/Window")) Play.DialogOk("Dialog_01");
            else Play.Wait(1);
        }
        Assert.True(Back());
    }

    static void Restart()
    {
        EngineLoop.Reset();
        Play.Continue();
    }

    [Fact]
    public void AStepPendingAtAQuitPlaysAfterContinueAndEpisodeOneEndsWaitingForTheNextEpisode()
    {
        Play.ContinueToHome(SaveDir);
        Play.PassTime();
        ReadOn();
        // The next morning brings a present, then the park holds the scenario's meeting.
        Play.PassTime();
        ReadOn();
        Play.ToPark();
        Assert.Equal("また公園で会えたね。", Line());
        ReadOn();
        Assert.Equal("ev1_0150", Singleton<ScenarioMan>.Ins.ReserveAutoEventData.ID);

        // Quit with the message step pending: Continue reserves it again, and the next time change plays it.
        Restart();
        Play.PassTime();
        Assert.Equal("ハルトくんから連絡があったよ。", Line());
        ReadOn();
        Play.PassTime();
        ReadOn();

        Play.ToPark();
        Assert.Equal("この公園、好きなんだ。", Line());
        ReadOn();
        Assert.Equal("ev1_0190", Singleton<ScenarioMan>.Ins.InProgressID);
        Assert.Equal(SysDef.ScenarioState.WAIT, Singleton<MainSystem>.Ins.GetScenarioState());
        Assert.Empty(EngineLoop.Exceptions);

        // Continue offers the next episode; unpaid, the purchase fails and the game goes on waiting.
        Restart();
        Assert.Contains("次のエピソードが配信されています。", Play.DialogText("Dialog_10"));
        Play.DialogOk("Dialog_10", 3);
        Assert.Equal("全エピソードパック", Play.Text("Title/Canvas/ShopItemList/BannerList/Panel/item_1/Title"));
        Play.Tap("Title/Canvas/ShopItemList/BannerList/Panel/item_0", 3);
        Play.Tap("Common/UI/ShopInfo/MainText/Button/DialogButton00_Buy", 2);
        Play.DialogOk("Dialog_10", 3);
        Assert.Contains("購入できませんでした。", Play.DialogText("Dialog_11"));
        Assert.False(Singleton<ShopItemMan>.Ins.IsBuyEpisode(UIDef.Episode.EP2));
    }
}
