using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The dream mini-game: its tutorial on the first visit, then a stage played to a clear.</summary>
public class DreamTests : GameTest
{
    const string Ui = "Dream/Stage/DreamModeUI 2/";
    const string Guide = "Dream/Stage/TutorialUI_Dream/TutorialUI/";

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    [Fact]
    public void TheTutorialRunsFirstThenAStageIsClearedAndTheNextOneOpens()
    {
        Play.ContinueToHome(SaveDir);
        Play.Tap(Play.Menu + "Button07", 5);
        Assert.Contains("まずはあそびかたを見てみよう。", Play.DialogText("Dialog_11"));
        Play.DialogOk("Dialog_11", 4);
        Assert.True(Singleton<DreamMan>.Ins.IsTutorial);
        // The guide's bubbles, its marked touches and the results lines, tapped through until the stage menu is back.
        string[] taps = { Guide + "Button", Guide + "TouchIcon", Ui + "TextAreaPanel/Button" };
        for (int i = 0; i < 60 && !Play.Shown(Ui + "SelectStagePanel/panel/Area00/Stage00"); i++)
        {
            foreach (string tap in taps.Where(Play.Shown)) Play.Tap(tap);
            Play.Wait(1);
        }
        Assert.False(Singleton<DreamMan>.Ins.IsTutorial);
        Play.Wait(4);
        Assert.Equal(DreamMan.StageState.New, Singleton<DreamMan>.Ins.StageFlags["dream_st1_0101"]);

        Play.Tap(Ui + "SelectStagePanel/panel/Area00/Stage00", 2);
        // The first accessory comes free with the dream, as its notice says.
        Assert.Contains("アクセサリー「ヘアピン」が使えます。", Play.DialogText("Dialog_01"));
        Assert.True(Singleton<ShopItemMan>.Ins.IsBuyFromEtcID("ac_000"));
        Play.DialogOk("Dialog_01");
        Play.Tap(Ui + "SelectItemPanel/Button", 2);
        Play.Tap(Ui + "EnterButton", 3);
        string gauge = Ui + "DreamGauge/Handle Slide Area/Handle/Icon/Text";
        int shown = 0;
        for (int i = 0; i < 10 && Play.Text(gauge) != "100"; i++)
        {
            Transform near = Object.FindObjectsOfType<SphereCollider>().First(c => c.name == "NearHitCollider").transform;
            // The first hits land while the gauge is still filling: it goes on from where it stands.
            Play.Tap(PathOf(near), i == 0 ? 0.8f : i == 1 ? 0.6f : 2);
            int now = int.Parse(Play.Text(gauge));
            Assert.True(now >= shown);
            shown = now;
        }
        Assert.Equal("100", Play.Text(gauge));
        Play.Wait(3);
        Play.Tap(Ui + "ClearButton/Best", 4);

        Assert.Equal(DreamMan.StageState.Cleared, Singleton<DreamMan>.Ins.StageFlags["dream_st1_0101"]);
        Assert.Equal(DreamMan.StageState.New, Singleton<DreamMan>.Ins.StageFlags["dream_st1_0102"]);
        Assert.Equal((int)DreamMan.StageState.Cleared, SaveDataManager.I.GetSaveData<Save.Dream>().States.GetCount(0));
    }
}
