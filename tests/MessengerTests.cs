/*
 * Messenger tests that open the messenger from the home menu's Button04. SendTopic picks a topic
 * by its shown name and sends it. TimeLine reads the message board's visible texts in order, so
 * assertions can compare the whole conversation. Each test then waits for the partner's replies
 * and checks what follows: a quest stamp and its still, the special-visit offer, a chosen reply's
 * persona count, and an open photo blocking the home button.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The messenger: a topic sent, the partner's replies, a reply chosen, the log re-read.</summary>
public class MessengerTests : GameTest
{
    const string Msg = "MainMenu/MessageSystem/MesSystem/";

    /// <summary>
    /// GetComponentsInChildren walks the board depth-first and by default skips inactive objects,
    /// so hidden messages are left out. Empty texts are dropped so that only lines with words
    /// remain.
    /// </summary>
    static string[] TimeLine()
    {
        return HostInput.Find(Msg + "TimeLine/MessageBoard").GetComponentsInChildren<UnityEngine.UI.Text>()
            .Select(t => t.text).Where(t => t.Length > 0).ToArray();
    }

    static void SendTopic(string topicName, int tab = 0)
    {
        Play.Tap(Play.Menu + "Button04", 2);
        Play.Tap(Msg + "MSGUI/MSGArea/MSGInputArea", 2);
        // Tab 0 is the list shown on opening, so only other tabs need a tap; for example, tab 3
        // taps TopicTab03.
        if (tab != 0) Play.Tap(Msg + "MSGUI/MessageListPanel/TopicTabs/TopicTab0" + tab);
        string list = Msg + "MSGUI/MessageListPanel/ChoicesList/ListPanel/";
        // Only rows Topic_0 to Topic_4 are searched, and absent rows are skipped before their text
        // is read. If no row matches, First throws and the test fails there.
        string row = Enumerable.Range(0, 5).Select(i => list + "Topic_" + i)
            .First(r => HostInput.Find(r) != null && Play.Text(r + "/Text00") == topicName);
        Play.Tap(row);
        Play.Tap(Msg + "MSGUI/MSGBtn", 3);
    }

    [Fact]
    public void ATopicIsAnsweredItsQuestStampGivesAStillAndTheTalkIsLogged()
    {
        Play.ContinueToHome(SaveDir);
        SendTopic("公園のこと");
        // Right after sending, only the player's own line is on the board, and the topic stays in
        // progress until the talk ends.
        Assert.Equal(new[] { "公園って行ったことある？" }, TimeLine());
        Assert.True(Singleton<TopicTextMan>.Ins.IsTopicProgress);

        // His answer comes once he picks up his phone in the monitored room.
        Play.Wait(30);
        // Take(3) keeps the comparison to the talk and its end marker, because the quest stamp's
        // own text also sits on the board.
        Assert.Equal(new[] { "公園って行ったことある？", "あるよ。ベンチがたくさんあるところだよね。", "「公園のこと」/End" }, TimeLine().Take(3));

        string stamp = Msg + "TimeLine/MessageBoard/t_MSG_Clear/";
        Assert.Equal("監視クエスト\n「初めての差し入れ」\n終了記念", Play.Text(stamp + "Text"));
        Play.Tap(stamp + "Button", 8);
        Assert.True(StillController.Ins.IsDispStill);
        Play.Tap("Common/UI/Still/MessageHome", 3);
        Assert.Equal("スチル確認", Play.Text(stamp + "Button/Image00/Text"));
        // The topic's special visit is offered next; unpaid, it stays in the shop.
        Assert.Contains("監視クエスト「初めての差し入れ」の特別面会を購入しますか？", Play.DialogText("Dialog_10"));
        // Cancelling the offer leads to a second notice that points to the shop.
        Play.Tap(Play.Dialog + "Dialog_10/Window/ButtonSet_0/DialogButton0_Cancel", 2);
        Assert.Contains("特別面会はショップで購入できます。", Play.DialogText("Dialog_20"));
        // The back key closes it as its close button does, on an engine that has hashed no name by string.
        Assert.Equal("CheckDialog", HostInput.Find(Play.Dialog + "Dialog_20/Window").GetComponent<Animator>().CurrentStateName());
        Play.Back(3);
        Assert.False(Play.Shown(Play.Dialog + "Dialog_20"));
        // After the refusal the visit stays unbought, while the still flag, the finished topic
        // state and the topic's log entry are all kept.
        Assert.False(Singleton<ShopItemMan>.Ins.IsBuyFromEtcID("vi1_0901"));
        Assert.True(Singleton<StillMan>.Ins.StillFlags["kqs1_0001"]);
        Assert.False(Singleton<TopicTextMan>.Ins.IsTopicProgress);
        Assert.NotNull(Singleton<TopicLogMan>.Ins.GetTopicLog("wo1_0001"));

        // Inside the messenger, Btn_Log opens the message log list, not the adventure back log
        // used in HomeTests.
        Play.Tap("Common/UI/Btn_Corner/Btn_Log", 2);
        string list = "MainMenu/MessageSystem/MSG_LogListPanel/MessageList/ListPanel/";
        Assert.Equal("プロローグ", Play.Text(list + "ListCategory/BG/Text00"));
        Assert.Equal("公園のこと", Play.Text(list + "Topic/Text00"));
        Play.Tap(list + "Topic", 2);
        Assert.Contains("あるよ。ベンチがたくさんあるところだよね。", TimeLine());

        Play.Tap("Common/UI/Btn_Corner/Btn_Home", 2);
        Play.Tap(Play.Menu + "Button02", 2);
        Play.Tap("MainMenu/SABOT_OS/GallerySystem/SelectContentsUI/panel/Button01", 2);
        // The still unlocked by the stamp is also listed in the gallery, and tapping it shows it
        // again.
        Play.Tap("MainMenu/SABOT_OS/GallerySystem/StillPanelUI/StillList/Panel/ListPanel01/kqs1_0001", 3);
        Assert.True(StillController.Ins.IsDispStill);
    }

    [Fact]
    public void AChosenReplyIsSentAndCountsTowardsHisPersona()
    {
        Play.ContinueToHome(SaveDir);
        Play.TakeMutteredTopic();
        Play.Tap("Common/UI/Btn_Corner/Btn_Home", 3);
        SendTopic("天気の話");
        Play.Wait(30);
        // Once the partner has answered, the input area offers reply choices instead of topics.
        Play.Tap(Msg + "MSGUI/MSGArea/MSGInputArea", 1);
        string reply = Msg + "MSGUI/MessageListPanel/ChoicesList/ListPanel/Rep_0";
        Assert.Equal("日向ぼっこもいいね。", Play.Text(reply + "/Text00"));
        Play.Tap(reply);
        // The long wait lets the partner's answer to the chosen reply and the closing lines arrive
        // before the timeline is read.
        Play.Tap(Msg + "MSGUI/MSGBtn", 30);

        Assert.Equal(new[] { "今日はいい天気だね。", "うん、窓から光が入ってくるよ。", "日向ぼっこもいいね。", "うん、ぽかぽかだよ。",
            "話せてよかった。またね。", "「天気の話」/End" }, TimeLine());
        var accum = SaveDataManager.I.GetSaveData<Save.Accumulation>().Accum;
        // Only the chosen reply is asserted to count here, adding 1 to Introvert on a fresh save.
        Assert.Equal(1f, accum.Pers2Kou[(int)MainSystem.Persona2Kou.Introvert]);
    }

    [Fact]
    public void AnAttachedPhotoOpensEnlargedAndHoldsTheScreenUntilClosed()
    {
        Play.ContinueToHome(SaveDir);
        SendTopic("おはよう", 3);
        string panel = "MainMenu/MessageSystem/MSG_PhotoPanel";
        Assert.False(Play.Shown(panel));
        Play.Tap(Msg + "TimeLine/MessageBoard/t_MSG_MyPhoto/Button", 2);
        Assert.True(Play.Shown(panel));

        // While the photo is open the home button is refused.
        Play.Tap("Common/UI/Btn_Corner/Btn_Home", 2);
        // The state staying at Messenger shows the home tap was refused; after MessageHome closes
        // the photo, the same tap reaches the main menu.
        Assert.Equal(SABOT_OS.State.Messenger, SABOT_OS.Ins.CurrentState);
        Play.Tap(panel + "/MessageHome", 2);
        Play.Tap("Common/UI/Btn_Corner/Btn_Home", 2);
        Assert.Equal(SABOT_OS.State.MainMenu, SABOT_OS.Ins.CurrentState);
    }
}
