/*
 * A single test mutes the background music in the settings and checks that the option is set and
 * saved. It then restarts with EngineLoop.Reset and Boot, and confirms the mute is read back at
 * boot, before Continue. Finally it uses the defaults button and checks after one more restart
 * that the unmuted state has been saved.
 */
using UnityEngine;
using Xunit;

/// <summary>Settings: a mute set on the home screen is applied, saved and read back on the next start; the reset restores the defaults.</summary>
public class SettingsTests : GameTest
{
    [Fact]
    public void AMutedBgmIsSavedAndReadBackAndTheResetRestoresTheDefaults()
    {
        Play.ContinueToHome(SaveDir);
        string item = "MainMenu/SABOT_OS/SettingsUI/Panel/Item00/";
        Play.Tap(Play.Menu + "Button00", 2);
        Assert.False(Singleton<MainSystem>.Ins.Option.IsMuteBGM);
        Play.Tap(item + "ToggleMute");
        Assert.True(Singleton<MainSystem>.Ins.Option.IsMuteBGM);
        Play.Tap("Common/UI/Btn_Corner/Btn_Back", 2);
        // The saved Config is checked only after leaving the settings with the back button.
        Assert.True(SaveDataManager.I.GetSaveData<Save.Option>().Config.IsMuteBGM);

        // No Continue is made here: booting to the title is enough for the option to be loaded.
        EngineLoop.Reset();
        Play.Boot();
        Play.Wait(10);
        Assert.True(Singleton<MainSystem>.Ins.Option.IsMuteBGM);

        Play.Tap("Title/Canvas/TitleStart/UI/ButtonStart");
        Play.Tap("Title/Canvas/CharaSelect/UI/ButtonContinue", 5);
        Play.Tap(Play.Menu + "Button00", 2);
        // The switch shows the sound playing or not.
        Assert.False(HostInput.Find(item + "ToggleMute").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Play.Tap("MainMenu/SABOT_OS/SettingsUI/Panel/DefaultBtn/Button");
        Assert.Contains("設定を初期状態に戻しますか？", Play.DialogText("Dialog_10"));
        Play.DialogOk("Dialog_10");
        // The reset turns the toggle back on and clears the mute at once.
        Assert.True(HostInput.Find(item + "ToggleMute").GetComponent<UnityEngine.UI.Toggle>().isOn);
        Assert.False(Singleton<MainSystem>.Ins.Option.IsMuteBGM);
        // The settings are left the same way as before, so the reset's value can be read back
        // after the next restart.
        Play.Tap("Common/UI/Btn_Corner/Btn_Back", 2);

        EngineLoop.Reset();
        Play.Boot();
        Play.Wait(10);
        Assert.False(Singleton<MainSystem>.Ins.Option.IsMuteBGM);
    }
}
