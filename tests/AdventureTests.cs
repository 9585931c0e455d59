using UnityEngine;
using Xunit;

/// <summary>Outings: the map, a place's event, and the choices that count towards his persona.</summary>
public class AdventureTests : GameTest
{
    [Fact]
    public void TheOpeningChoicesCountedAndTheOutingsTopicWasGiven()
    {
        Play.ContinueToHome(SaveDir);
        // Both the park event's and the visit's chosen lines count towards emotion.
        var accum = SaveDataManager.I.GetSaveData<Save.Accumulation>().Accum;
        Assert.Equal(2f, accum.Pers3Kan[(int)MainSystem.Persona3Kan.Emotion]);
        Assert.Equal(0f, accum.Pers2Kou[(int)MainSystem.Persona2Kou.Extrovert]);
        Assert.NotEqual(TopicMan.TopicState.NotGet, Singleton<TopicMan>.Ins.GetTopicState("wo1_0001"));
    }

    [Fact]
    public void AnOutingPlaysThePlacesEventCountsTheVisitAndTakesTheTime()
    {
        Play.ContinueToHome(SaveDir);
        int visits = Singleton<AdventureMan>.Ins.AreaVisitNum[(int)AdventureMan.Area.Park];
        // The opening's park visit is still counted after the restart.
        Assert.Equal(1, visits);
        string map = "MainMenu/SABOT_OS/MapSystem/";
        // 自室 leads back home and takes no time.
        Play.Tap(Play.Menu + "Button05", 2);
        Play.Tap(map + "Content/Btn_MapIcon00");
        Assert.Equal("自室に向かう", Play.Text(map + "MapDialog/panel/Text"));
        Play.Tap(map + "MapDialog/panel/ButtonSet_0/DialogButton0_OK", 3);
        Assert.Equal(SABOT_OS.State.MainMenu, SABOT_OS.Ins.CurrentState);
        Assert.Equal(MainSystem.TimeZone.Afternoon, Singleton<MainSystem>.Ins.TimeZoneNow);

        Play.Tap(Play.Menu + "Button05", 2);
        Play.Tap(map + "Content/Btn_MapIcon02");
        Assert.Equal("公園に向かう", Play.Text(map + "MapDialog/panel/Text"));
        Play.Tap(map + "MapDialog/panel/ButtonSet_0/DialogButton0_OK", 4);

        // One of the park's ordinary events (the draw follows the frames played).
        Assert.Contains(Play.Text("Adventure/Stage/UI/TextAreaPanel/Text"), new[] { "鳩がたくさんいる。", "公園を一回りした。" });
        Play.Tap(Play.AdvText, 6);
        Assert.Empty(EngineLoop.Exceptions);

        Assert.Equal(visits + 1, Singleton<AdventureMan>.Ins.AreaVisitNum[(int)AdventureMan.Area.Park]);
        Assert.Equal(MainSystem.TimeZone.Night, Singleton<MainSystem>.Ins.TimeZoneNow);
        Assert.True(Play.Shown(Play.Menu + "Button09"));
    }
}
