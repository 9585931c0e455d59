/*
 * Home screen tests, each starting from home on its own fresh save. Passing time is checked in the
 * live zone, the wallpaper, the saved zone and a restart. The mascot's hint is read from its text
 * area. The back log is filled by a park outing and then closed in two ways.
 */
using UnityEngine;
using Xunit;

/// <summary>The home screen: passing time, the mascot's lines and the back log.</summary>
public class HomeTests : GameTest
{
    [Fact]
    public void PassingTimeMovesTheClockAndTheSavedZone()
    {
        Play.ContinueToHome(SaveDir);
        MainSystem.TimeZone before = Singleton<MainSystem>.Ins.TimeZoneNow;
        Assert.Equal(MainSystem.TimeZone.Afternoon, before);

        Play.PassTime();
        // The night brings the day's closing scene (scenario ev1_0023), then home.
        Assert.Equal("今日も一日おつかれさま。", Play.Text("Adventure/Stage/UI/TextAreaPanel/Text"));
        Play.Tap(Play.AdvText, 6);

        Assert.Equal(MainSystem.TimeZone.Night, Singleton<MainSystem>.Ins.TimeZoneNow);
        // Both wallpapers are checked, so the test fails if the afternoon one stays visible behind
        // the night one.
        Assert.True(Play.Shown("MainMenu/SABOT_OS/WallPaper/Night"));
        Assert.False(Play.Shown("MainMenu/SABOT_OS/WallPaper/Afternoon"));
        // The zone is also checked in the saved scenario data, which is what the restart below
        // reads.
        Assert.Equal(MainSystem.TimeZone.Night, SaveDataManager.I.GetSaveData<Save.Scenario>().TimeZone);

        // GAME_DATA_PATH stays set until Dispose, so Continue reloads this test's save; a night
        // zone afterwards shows the zone came from disk, not from the reset engine.
        EngineLoop.Reset();
        Play.Continue();
        Assert.Equal(MainSystem.TimeZone.Night, Singleton<MainSystem>.Ins.TimeZoneNow);
    }

    [Fact]
    public void TheMascotTellsOfAPendingTopic()
    {
        Play.ContinueToHome(SaveDir);
        Assert.Equal("話題があるよ！", Play.Text("MainMenu/SABOT_OS/MainMenuSystem/SABSystem/T_Area/Text"));
    }

    [Fact]
    public void TheBackLogShowsTheLinesOfTheOuting()
    {
        Play.ContinueToHome(SaveDir);
        Play.ToPark();
        Play.Tap("Common/UI/Btn_Corner/Btn_Log");
        string log = Play.Text("Common/UI/BackLog/TextArea/Text");
        Assert.Contains("公園", log);
        Assert.Contains("鳩がたくさんいる。", log);
        // The back key closes it, and it opens again with each line once.
        Play.Back();
        Assert.False(Play.Shown("Common/UI/BackLog/TextArea"));
        Play.Tap("Common/UI/Btn_Corner/Btn_Log");
        // The reopened log is compared to the first reading as a whole, so any repeated line would
        // make the texts differ.
        Assert.Equal(log, Play.Text("Common/UI/BackLog/TextArea/Text"));
        // The on-screen Btn_Back closes the log just as the back key did above.
        Play.Tap("Common/UI/Btn_Corner/Btn_Back");
        Assert.False(Play.Shown("Common/UI/BackLog/TextArea"));
    }
}
