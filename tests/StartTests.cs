/*
 * The tests cover the first start, New Game, Continue and the title options. Each later start in a
 * test follows the same pattern: EngineLoop.Reset, then Boot and a 10-second wait, landing on the
 * title on the data already saved. Tests that need a played game use the home save through
 * ContinueToHome. The others boot with no prior steps and answer the first-start dialogs
 * themselves.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Boot, terms of use, title, New Game and Continue, title options.</summary>
public class StartTests : GameTest
{
    [Fact]
    public void TermsShowOnTheFirstStartOnlyAndAcceptingThemIsSaved()
    {
        // No save is set up first, so the storage permission dialog and the terms appear.
        Play.Boot();
        Play.Wait(5);
        Play.Tap("OBBLoad/Canvas/Dialog_1_3/Window/ButtonSet_1/DialogButton1_OK", 2);
        Assert.Contains("第1条（適用）", Play.Text("Logo/Canvas/UserPolicy/TextContent/Text"));
        Play.Tap("Logo/Canvas/UserPolicy/Footer/Button", 3);
        Assert.True(Play.Shown("Title/Canvas/TitleStart/UI/ButtonStart"));

        // This restarts on the same data. Find returning null shows that the terms screen is not
        // created at all, not merely hidden.
        EngineLoop.Reset();
        Play.Boot();
        Play.Wait(10);
        Assert.True(Play.Shown("Title/Canvas/TitleStart/UI/ButtonStart"));
        Assert.Null(HostInput.Find("Logo/Canvas/UserPolicy"));
    }

    [Fact]
    public void NewGamePlaysThePrologueAndTheGuideToAnOpenHomeScreen()
    {
        // NewGameToHome plays the prologue, the name input and every guide step.
        Play.NewGameToHome();

        Assert.Equal("佐藤", Singleton<TextReplace>.Ins.Reg_PL_M);
        Assert.Equal("ユウ", SaveDataManager.I.GetSaveData<Save.PlayerTag>().FirstName);
        Assert.True(Singleton<TutorialMan>.Ins.IsTutorialEnd);
        Assert.True(HostInput.Find(Play.Menu + "Button04").GetComponent<UnityEngine.UI.Button>().interactable);
        // The engine loop collected no exceptions during the whole opening.
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ContinueLoadsTheSavedGameAndAskedAgainNewGameStartsOver()
    {
        Play.ContinueToHome(SaveDir);
        // The home save rests at this scenario step, and the Continue here shows it was loaded.
        Assert.Equal("ev1_0023", Singleton<ScenarioMan>.Ins.InProgressID);
        Assert.Equal("佐藤", Singleton<TextReplace>.Ins.Reg_PL_M);
        Assert.True(HostInput.Find(Play.Menu + "Button05").GetComponent<UnityEngine.UI.Button>().interactable);

        EngineLoop.Reset();
        Play.Boot();
        Play.Wait(10);
        Play.Tap("Title/Canvas/TitleStart/UI/ButtonStart");
        // When a save already exists, New Game asks for confirmation before starting over.
        Play.Tap("Title/Canvas/CharaSelect/UI/ButtonNewGame");
        Assert.Contains("はじめから遊びますか", Play.DialogText("Dialog_10"));
        Play.DialogOk("Dialog_10", 5);
        Assert.Equal("ev1_0000", Singleton<ScenarioMan>.Ins.InProgressID);
        // The accumulated emotion value is back to zero, so the old save's progress is gone.
        Assert.Equal(0f, SaveDataManager.I.GetSaveData<Save.Accumulation>().Accum.Pers3Kan[(int)MainSystem.Persona3Kan.Emotion]);
        // The guide greets the new game again.
        Play.Tap(Play.Tutorial);
        Play.Tap(Play.Tutorial, 4);
        Assert.False(TutorialController.isDescription);
    }

    [Fact]
    public void TitleOptionsRestoreNothingAndOpenTheContactPage()
    {
        Play.ContinueToHome(SaveDir);
        EngineLoop.Reset();
        Play.Boot();
        Play.Wait(10);
        string o = "Title/Canvas/Option/";
        Play.Tap("Title/Canvas/TitleStart/UI/ButtonOption");
        Play.Tap(o + "Buttons/OptionBtn_restore");
        Play.DialogOk("Dialog_10", 3);
        // No purchase was ever approved, so the restore finds nothing to mark as bought.
        Assert.False(Singleton<ShopItemMan>.Ins.IsBuy(Singleton<ShopItemMan>.Ins.GetDataFromEtcID("te1_0001")));
        Play.DialogOk("Dialog_11");

        // The contact page is opened by writing to the console, so Console.Out is redirected to
        // capture it. It is restored in finally so that later output is not lost.
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { Play.Tap(o + "Buttons/OptionBtn_toiawase"); }
        finally { Console.SetOut(console); }
        Assert.Contains("[OpenURL] http://localhost/contact", output.ToString());

        // The back key leaves the options for the title start, not the game.
        Play.Back(2);
        // The back key closes the options without asking the engine to quit.
        Assert.False(EngineLoop.QuitRequested);
        Assert.False(Play.Shown(o + "Buttons"));
        Assert.Equal("TitleStartDefault", HostInput.Find("Title/Canvas/TitleStart").GetComponent<Animator>().CurrentStateName());
    }
}
