/*
 * Builds the list of lines the character can mutter while slacking. OnTriggerInitialize loads two
 * comma-separated sheets into per-sheet lists, plus ID-to-index dictionaries. UpdateSpeakList
 * checks game state held by other singletons and adds a fixed tweet_0 line for each condition that
 * holds, setting IsNotice. When none hold, it falls back to every tweet_1 line allowed in the
 * current episode range. UpdateSpeakList depends on OnTriggerInitialize having run first.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// サボり状態時のつぶやくセリフを管理するクラス
/// </summary>
public class SaboMan : InitSingleton<SaboMan>
{
    /// <summary>
    /// 使用する台詞データの項目
    /// </summary>
    private enum NoticeNo
    {
        HaveKeyItem,
        HaveKeyTopic,
        CanReqVisit,
        ArriveGift,
        OccurEvent,
        IncomeTopic,
        MonitorEvent,
        IsNightNow,
        NotSureDisp,
        Num,
    }

    /// <summary>
    /// 使用する台詞データのシート
    /// </summary>
    private enum SheetName
    {
        tweet_0,
        tweet_1,
        Num,
    }

    private struct SaboTextData
    {
        public string ID;
        public string Text;
        public List<bool> CanSpeakEpisode;
    }

    // 読み込んだデータ
    private List<List<SaboTextData>> DataList;
    // IDに対応する「DataList」のインデックス
    private Dictionary<string, int>[] TextDataListIdx;

    /// <summary>
    /// 現時点の利用可能なつぶやき一覧
    /// </summary>
    public List<string> SpeakList { get; private set; }

    //===============================================

    public bool IsNotice { get; private set; }

    private void Awake()
    {
        if (this != Singleton<SaboMan>.Ins)
        {
            Destroy(gameObject);
            return;
        }

        DataList = new List<List<SaboTextData>>();
        // One dictionary slot per sheet. The slots stay null until SetDatData fills them, so
        // GetTextData fails before initialization.
        TextDataListIdx = new Dictionary<string, int>[(int)SheetName.Num];
        SpeakList = new List<string>();
        IsNotice = false;
    }

    /// <summary>
    /// データ初期設定
    /// </summary>
    public override void OnTriggerInitialize()
    {
        SetDatData();
    }

    /// <summary>
    /// PLが選択可能なつぶやきリストを更新する
    /// </summary>
    public void UpdateSpeakList()
    {
        SpeakList.Clear();
        IsNotice = false;

        // Each condition adds its own tweet_0 line, so several notices can be listed at once.
        if (Singleton<ItemMan>.Ins.IsHaveKeyItem())
        {
            SpeakList.Add(GetTextData("tweet_0000", SheetName.tweet_0));
        }

        if (Singleton<TopicMan>.Ins.IsHaveKeyTopic())
        {
            SpeakList.Add(GetTextData("tweet_0001", SheetName.tweet_0));
        }

        if (Singleton<VisitTableMan>.Ins.IsCanReqestVisit() != null)
        {
            SpeakList.Add(GetTextData("tweet_0002", SheetName.tweet_0));
        }

        if (Singleton<MonitoringGiftList>.Ins.RequestGiftID.HasValue())
        {
            SpeakList.Add(GetTextData("tweet_0003", SheetName.tweet_0));
        }

        // A running scenario event is announced only outside the night time zone; at night the
        // line "tweet_0007" is added instead.
        if (Singleton<AdventureMan>.Ins.RunningScenarioEvents.Count > 0 &&
            Singleton<MainSystem>.Ins.TimeZoneNow != MainSystem.TimeZone.Night)
        {
            SpeakList.Add(GetTextData("tweet_0004", SheetName.tweet_0));
        }

        // オープニング終了後はメッセージ閉鎖状態でも、返信の有無を検出可能とする
        if (Singleton<TopicTextMan>.Ins.IsSenderPL() == true &&
            Singleton<SABOT_OS>.Ins.MsgSys.IsWriting == false)
        {
            SpeakList.Add(GetTextData("tweet_0005", SheetName.tweet_0));
        }

        if (Singleton<MonitoringSystem>.Ins.CurrentEPTable.isNeedCheck == false &&
            Singleton<RoomObject>.Ins.WillCreateTopic() == true)
        {
            SpeakList.Add(GetTextData("tweet_0006", SheetName.tweet_0));
        }

        if (Singleton<MainSystem>.Ins.TimeZoneNow == MainSystem.TimeZone.Night)
        {
            SpeakList.Add(GetTextData("tweet_0007", SheetName.tweet_0));
        }

        // IsNotice is true only when a state-driven notice exists. The tweet_1 idle lines are used
        // only when there are none.
        if (SpeakList.Count > 0)
        {
            IsNotice = true;
        }
        else
        {
            foreach (SaboTextData data in DataList[(int)SheetName.tweet_1])
            {
                // CanSpeakEpisode holds one flag per episode range read from the sheet, and
                // MainSystem decides whether the current one is included.
                if (Singleton<MainSystem>.Ins.CheckEPSeparateIn(data.CanSpeakEpisode) == true)
                {
                    SpeakList.Add(data.Text);
                }
            }

        }
    }

    /// <summary>
    /// データを列：Text へ変換する
    /// </summary>
    /// <param name="id">目的のID</param>
    /// <param name="sheet">目的のシート名</param>
    private string GetTextData(string id, SheetName sheet = 0)
    {
        // The search starts at the given sheet and moves to later ones, so a tweet_0 lookup can
        // also match an ID in tweet_1.
        for (int i = (int)sheet; i < (int)SheetName.Num; i++)
        {
            if (TextDataListIdx[i].ContainsKey(id))
            {
                return DataList[i][TextDataListIdx[i][id]].Text;
            }
        }
        // A missing ID yields null, and UpdateSpeakList adds that null to SpeakList as is.
        return null;
    }

    /// <summary>
    /// テキストデータを読み込む
    /// </summary>
    private void SetDatData()
    {
        // 指定したシートを初期設定
        for (int i = 0; i < (int)SheetName.Num; i++)
        {
            var textDataList = new List<SaboTextData>();
            var sheet = (SheetName)i;
            // Sheet names come from the enum, giving "SaboText_tweet_0" and "SaboText_tweet_1".
            Stream st = TextAssetUtility.OpenStream("Data/01Menu/SaboText_" + sheet.ToString());
            using (var sr = new StreamReader(st, true))
            {
                while (!sr.EndOfStream == true)
                {
                    string line = sr.ReadLine();
                    string[] values = line.Split(',');
                    int num = 0;

                    SaboTextData textData;
                    textData.ID = values[num++];
                    textData.Text = values[num++];
                    textData.CanSpeakEpisode = new List<bool>();
                    // Only tweet_1 rows carry episode columns after the text. Their count comes
                    // from getEPSeparateNum(0), and a cell of exactly "○" allows that range.
                    if (i == (int)SheetName.tweet_1)
                    {
                        for (int j = Singleton<MainSystem>.Ins.getEPSeparateNum(0), k = 0; k < j; k++)
                        {
                            bool isEpisode = false;
                            if (values[num++] == "○") isEpisode = true;
                            textData.CanSpeakEpisode.Add(isEpisode);
                        }
                    }
                    textDataList.Add(textData);
                }
            }
            DataList.Add(textDataList);

            TextDataListIdx[i] = new Dictionary<string, int>();
            for (int j = 0; j < DataList[i].Count; j++)
            {
                // Dictionary.Add throws if a sheet repeats an ID, so IDs must be unique within
                // each sheet.
                TextDataListIdx[i].Add(DataList[i][j].ID, j);
            }
        }
    }
}
