using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the game as the player does: from scene 0, with taps and waits on the objects the screen shows.
/// </summary>
public static class Play
{
    public const string Menu = "MainMenu/SABOT_OS/MainMenuSystem/Menu/";
    public const string Dialog = "Common/UI/Dialog/";
    public const string AdvText = "Adventure/Stage/UI/TextAreaPanel/Button";
    public const string Tutorial = "TutorialCanvas/TutorialUI/BG";

    public static void Boot()
    {
        EngineLoop.Boot(0);
        EngineLoop.RunFrames(1);
    }

    public static void Wait(float seconds)
    {
        EngineLoop.RunSeconds(seconds);
    }

    public static void Tap(string path, float wait = 1f)
    {
        Assert.Null(HostInput.Tap(path));
        Wait(wait);
    }

    /// <summary>The back key, for one frame, then a wait.</summary>
    public static void Back(float wait = 1f)
    {
        Input.PressKey(KeyCode.Escape);
        EngineLoop.Frame();
        Wait(wait);
    }

    public static string Text(string path)
    {
        GameObject go = HostInput.Find(path);
        Assert.NotNull(go);
        return go.GetComponent<Text>().text;
    }

    public static bool Shown(string path)
    {
        GameObject go = HostInput.Find(path);
        return go != null && go.activeInHierarchy;
    }

    /// <summary>The OK (or first) button of the dialog on screen.</summary>
    public static void DialogOk(string type, float wait = 2f)
    {
        string set = type.EndsWith("1") || type == "Dialog_03" ? "ButtonSet_1/DialogButton1_OK" : "ButtonSet_0/DialogButton0_OK";
        Tap(Dialog + type + "/Window/" + set, wait);
    }

    public static string DialogText(string type)
    {
        GameObject window = HostInput.Find(Dialog + type + "/Window");
        Assert.True(window != null && window.activeInHierarchy, type + " is not open");
        return string.Join("|", window.GetComponentsInChildren<Text>().Select(t => t.text));
    }

    /// <summary>Boot, grant the storage permission, accept the terms and start a new game up to the home screen.</summary>
    public static void NewGameToHome()
    {
        Boot();
        Wait(5);
        Tap("OBBLoad/Canvas/Dialog_1_3/Window/ButtonSet_1/DialogButton1_OK", 2);
        Tap("Logo/Canvas/UserPolicy/Footer/Button", 3);
        Tap("Title/Canvas/TitleStart/UI/ButtonStart");
        Tap("Title/Canvas/CharaSelect/UI/ButtonNewGame", 5);
        Tap(Tutorial);
        Tap(Tutorial, 4);
        for (int i = 0; i < 3; i++) Tap(AdvText);
        Tap("Adventure/Stage/UI/NameInputDialog/OK");
        Tap(AdvText);
        Tap(AdvText, 4);
        for (int i = 0; i < 7; i++) Tap(Tutorial, 2);
    }

    /// <summary>Pass the time with the home screen's clock.</summary>
    public static void PassTime()
    {
        Tap(Menu + "Button09");
        Tap("MainMenu/SABOT_OS/MainMenuSystem/Ins/Window/ButtonRest", 6);
    }

    /// <summary>On the monitor: wait for his muttered topic, tap its balloon and his line, and take the topic.</summary>
    public static string TakeMutteredTopic()
    {
        Tap(Menu + "Button06", 8);
        Tap("Monitoring/UI/HisMuttered", 4);
        Tap("Monitoring/UI/TextArea/PLTextArea", 2);
        string text = DialogText("Dialog_01");
        DialogOk("Dialog_01");
        return text;
    }

    /// <summary>The visit's closing offer of an extension, turned down (the buy question, then the shop hint).</summary>
    public static void DeclineVisitExtension()
    {
        Tap(Dialog + "Dialog_10/Window/ButtonSet_0/DialogButton0_Cancel", 2);
        DialogOk("Dialog_11", 6);
    }

    static string _HomeSave;

    /// <summary>
    /// A save taken at home once the opening (prologue, first outing, first visit) is over: the point from which the
    /// game saves. Made once by playing it, then copied into the test's own folder.
    /// </summary>
    public static void UseHomeSave(string saveDir)
    {
        if (_HomeSave == null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-home-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
            EngineLoop.Reset();
            NewGameToHome();
            PassTime();
            Tap(Menu + "Button05", 2);
            DialogOk("Dialog_11", 10);
            Tap("MainMenu/SABOT_OS/MapSystem/Content/Btn_MapIcon02");
            Tap("MainMenu/SABOT_OS/MapSystem/MapDialog/panel/ButtonSet_0/DialogButton0_OK", 4);
            Tap(AdvText);
            Tap(AdvText);
            Tap("Adventure/Stage/UI/Choices/List/Choice_001002");
            for (int i = 0; i < 3; i++) Tap(AdvText);
            DialogOk("Dialog_01", 5);
            Tap("Common/UI/Btn_Corner/Btn_Home", 3);
            Tap(Menu + "Button08");
            DialogOk("Dialog_10", 5);
            Tap(AdvText);
            Tap(AdvText, 5);
            string v = "Visitation/Stage/VisitTextArea/";
            Tap(v + "pre_arrow", 2);
            Tap(v + "pre_arrow", 2);
            Tap(v + "pre_txt_select/bg_select00", 2);
            Tap(v + "pre_arrow", 2);
            Tap(v + "pre_arrow", 2);
            DeclineVisitExtension();
            Tap(AdvText, 6);
            Assert.True(Shown(Menu + "Button09"));
            EngineLoop.Reset();
            _HomeSave = dir;
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", saveDir);
        }
        foreach (string file in Directory.GetFiles(_HomeSave, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(saveDir, Path.GetRelativePath(_HomeSave, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
    }

    /// <summary>From the home save: boot, Continue, and land on the home screen.</summary>
    public static void ContinueToHome(string saveDir)
    {
        UseHomeSave(saveDir);
        Continue();
    }

    /// <summary>Boot on the save in place and Continue.</summary>
    public static void Continue()
    {
        Boot();
        Wait(10);
        Tap("Title/Canvas/TitleStart/UI/ButtonStart");
        Tap("Title/Canvas/CharaSelect/UI/ButtonContinue", 5);
    }

    /// <summary>From the home screen or the map, an outing to the park.</summary>
    public static void ToPark()
    {
        string map = "MainMenu/SABOT_OS/MapSystem/";
        if (!Shown(map + "Content")) Tap(Menu + "Button05", 2);
        Tap(map + "Content/Btn_MapIcon02");
        Tap(map + "MapDialog/panel/ButtonSet_0/DialogButton0_OK", 4);
    }
}
