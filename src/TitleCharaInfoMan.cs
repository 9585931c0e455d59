/*
 * Supplies the title screen's character profile, loading it once from a CSV and caching it. Start
 * loads it eagerly, and GetData loads it on demand if it is still missing, so callers get the data
 * whichever of the two runs first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// タイトルで使用するキャラ情報
/// </summary>
public class TitleCharaInfoMan : InitSingleton<TitleCharaInfoMan>
{
    /// <summary>
    /// 戸澤さんデータ
    /// </summary>
    private Data _HarutoData;
    
    /// <summary>
    /// 生成処理
    /// </summary>
    protected override void Start()
    {
        base.Start();

        SetDatDataHaruto();
    }
    
    /// <summary>
    /// キャラ情報をとる
    /// </summary>
    public Data GetData(UIDef.Chara chara)
    {
        switch (chara)
        {
        case UIDef.Chara.Haruto:
            // ない場合は取りに行っちゃう
            if (this._HarutoData == null)
            {
                this.SetDatDataHaruto();
            }
            // Only the Haruto entry is handled; any other character returns null.
            return this._HarutoData;
        }
        return null;
    }

    /// <summary>
    /// 戸澤さん用のDAT取得
    /// </summary>
    private void SetDatDataHaruto()
    {
        // The cached object prevents a second read. If the file yields no rows, the cache stays
        // null and the next call tries again.
        if(this._HarutoData != null){ return; } // セット済みの場合はリターン
        var path = "Data/09Title/CharaInfo1_info"; //キャラ情報のファイル
        Func<List<string>, Data> convertDataFunc = (values) =>
        {
            // Each row needs 11 values: five text fields, three genres and three voice IDs, read
            // in that order.
            var data    = new Data();
            var valueIdx = 0;
            data.Name           = values[valueIdx++];
            data.CVName         = values[valueIdx++];
            // The three text fields go through TextReplace.ReplaceStr, while the names and IDs are
            // taken as they are.
            data.StoryTitle     = TextReplace.ReplaceStr(values[valueIdx++]);
            data.StorySub       = TextReplace.ReplaceStr(values[valueIdx++]);
            data.Personality    = TextReplace.ReplaceStr(values[valueIdx++]);
            
            // ここから3つずつ。
            data.GenreList.Add(values[valueIdx++]);
            data.GenreList.Add(values[valueIdx++]);
            data.GenreList.Add(values[valueIdx++]);

            data.VoiceList.Add(values[valueIdx++]);
            data.VoiceList.Add(values[valueIdx++]);
            data.VoiceList.Add(values[valueIdx++]);

            return data;
        };

        var list = this.CreateDataListFromDat(path, convertDataFunc); // データレイアウトを作る
        // Only the first converted row is kept, and FirstOrDefault gives null for an empty list.
        this._HarutoData = list.FirstOrDefault();
    }

    // データ型
    public class Data
    {
        public string Name; // きゃらの名前
        public string CVName; //声優さんの名前
        public string StoryTitle; // あらすじのタイトル
        public string StorySub; // あらすじのサブタイトル
        public string Personality; // 性格もの。
        public List<string> GenreList = new List<string>(); // ジャンルものはここ

        public List<string> VoiceList = new List<string>(); // ここは声のＩＤを入れる
    }
}
