using UnityEngine;
using Xunit;

/// <summary>Settings: a mute set on the home screen is applied, saved and read back on the next start.</summary>
public class SettingsTests : GameTest
{
    [Fact]
    public void AMutedBgmIsSavedAndReadBack()
    {
        Play.ContinueToHome(SaveDir);
        string item = "MainMenu/SABOT_OS/SettingsUI/Panel/Item00/";
        Play.Tap(Play.Menu + "Button00", 2);
        Assert.False(Singleton<MainSystem>.Ins.Option.IsMuteBGM);
        Play.Tap(item + "ToggleMute");
        Assert.True(Singleton<MainSystem>.Ins.Option.IsMuteBGM);
        Play.Tap("Common/UI/Btn_Corner/Btn_Back", 2);
        Assert.True(SaveDataManager.I.GetSaveData<Save.Option>().Config.IsMuteBGM);

        EngineLoop.Reset();
        Play.Boot();
        Play.Wait(10);
        Assert.True(Singleton<MainSystem>.Ins.Option.IsMuteBGM);
    }
}
