/*
 * Holds the tuning values for the scenario in progress. The values come from the current
 * character's parameter sheet, or defaults when no row applies. UpdateParameter runs at Awake and
 * on OnTriggerInitialize. It picks the last sheet row whose episode number does not exceed the
 * current one, stores it in Current, and pushes the gift intimacy values to MonitoringGiftList.
 */
using System;
using System.IO;

/// <summary>
/// シナリオ毎に設定される、特殊変数の値を管理する
/// </summary>
public class ScenarioParamMan : InitSingleton<ScenarioParamMan>
{
    private const string ExcelFilePathHaruto = "Data/00Main/ParameterTable1_Sheet";
    private const string ExcelFilePathAoi = "Data/00Main/ParameterTable2_Sheet";

    /// <summary>
    /// シナリオ毎に設定可能な、調整値のデータ型。
    /// </summary>
    [Serializable]
    public struct ParamData
    {

        /// <summary>
        /// シナリオID
        /// 4桁の数列にて記述される。先頭2桁はキャラ番号、下2桁はシナリオ番号を指す。
        /// </summary>
        public string ID;

        /// <summary>
        /// 端末で「蜜柑」を初めて使用した際に、着信する時間の最大
        /// 端末で使用した時間から最低遅延値を引いた値までの中で、ランダムで選択する
        /// </summary>
        public float FirstIncomingTime;

        /// <summary>
        /// テキスト毎の着信時間の最大
        /// 次の発言を、その前の発言が来てからこの時間を経過した場合に着信させる際の最大時間
        /// 現発言の文字数から計算される、読むのにかかる時間を減算した値までの中で、ランダムで選択する
        /// </summary>
        public float[] IncomingTimeByTextLine;

        /// <summary>
        /// 大拡販選択時の個人端末の親密度加算数値の最大
        /// 現ポイントから、最大値までの中でランダムで選択する
        /// </summary>
        public float IntimacyAddValueOnUniqueMessage;

        /// <summary>
        /// 小拡販選択時の個人端末の親密度加算数値の最大
        /// 現ポイントから、最大値までの中でランダムで選択する
        /// </summary>
        public float IntimacyAddValueOnGenericMessage;

        /// <summary>
        /// 選択肢に関係なく加算される、個人端末の親密度加算数値
        /// </summary>
        public float IntimacyAddValueOnAlwaysMessage;

        /// <summary>
        /// 大拡販送付時の個人端末の親密度加算数値の最大
        /// 現ポイントから、最大値までの中でランダムで選択する
        /// </summary>
        public float IntimacyAddValueOnUniqueGiftItem;

        /// <summary>
        /// 小拡販送付時の個人端末の親密度加算数値の最大
        /// 現ポイントから、最大値までの中でランダムで選択する
        /// </summary>
        public float IntimacyAddValueOnGenericGiftItem;


        // ========== メソッド ==========


        /// <summary>
        /// デフォルトの値を選択する
        /// </summary>
        public static ParamData CreateDefalutValue()
        {
            // Used both before the opening scenarios and when no sheet row fits. Its five line
            // times match the five columns read by PersePramData.
            return new ScenarioParamMan.ParamData
            {
                ID = "default",
                FirstIncomingTime = 10.0f,
                IncomingTimeByTextLine = new float[] { 4.0f, 6.0f, 6.0f, 8.0f, 8.0f },
                IntimacyAddValueOnUniqueMessage = 1.0f,
                IntimacyAddValueOnGenericMessage = 1.0f,
                IntimacyAddValueOnAlwaysMessage = 1.0f,
                IntimacyAddValueOnUniqueGiftItem = 1.0f,
                IntimacyAddValueOnGenericGiftItem = 1.0f,
            };
        }
    };

    /// <summary>
    /// 現在のシナリオの状態
    /// Awake() にて、ファイル読み込みを行う
    /// </summary>
    public ScenarioParamMan.ParamData Current { get; private set; }


    // ========== メソッド ==========

    void Awake()
    {
        // Awake already reads ScenarioMan and MainSystem and writes to MonitoringGiftList, so
        // those instances must be reachable at this point.
        UpdateParameter();
    }

    public override void OnTriggerInitialize()
    {
        UpdateParameter();
    }

    /// <summary>
    /// 現行シナリオの調整値を見て、Singletonのパラメータを更新する
    /// </summary>
    public void UpdateParameter()
    {
        Current = LoadExcelFile();

        // Only the two gift values are pushed; the message values are read from Current by other
        // code.
        Singleton<MonitoringGiftList>.Ins.SetAddValueIntimacy(Current.IntimacyAddValueOnUniqueGiftItem, Current.IntimacyAddValueOnGenericGiftItem);
    }

    /// <summary>
    /// エクセルファイルからパラメータを抽出する
    /// </summary>
    private ParamData LoadExcelFile()
    {
        // InProgressID goes through the same number extraction as the sheet's IDs, so both sides
        // compare alike.
        int currentEP = GetEventIDNum(Singleton<ScenarioMan>.Ins.InProgressID);

        //オープニング以前のシナリオ(臨終かお知らせ)
        if (currentEP == -1)
        {
            return ParamData.CreateDefalutValue();
        }

        using (var sr = new StreamReader(TextAssetUtility.OpenStream(GetExeclPath()), true))
        {
            var adoptLine = string.Empty;

            // ファイルの一番最後の行へ
            while (!sr.EndOfStream == true)
            {
                string line = sr.ReadLine();
                string[] values = line.Split(',');

                //EPが正しくない場合は、読み飛ばし
                int checkEPNum = GetEventIDNum(values[0]);
                // Rows whose ID yields -1, such as short IDs, are skipped rather than ending the
                // scan.
                if (checkEPNum == -1) continue;

                // 現在のシナリオEPの方が、読んでいるシナリオの方よりも古ければ抜ける
                if (checkEPNum > currentEP)
                {
                     // The sheet is scanned in file order and stops at the first later episode.
                     // The rows must be in ascending order: with rows 100, 105, 200 and current
                     // 150, the row for 105 is adopted.
                     break;
                }

                adoptLine = line;
            }

            if (adoptLine.HasValue() == false)
            {
                return ParamData.CreateDefalutValue();
            }

            return PersePramData(adoptLine);
        }
    }

    /// <summary>
    /// 文字列からイベントIDを抽出する
    /// </summary>

    private int GetEventIDNum(string evid)
    {
        // IDs shorter than four characters, or without a value, give -1, which callers treat as
        // not applicable.
        if (evid.HasValue() == false) return -1;

        //01000以下のイベントと後日談は対象外
        if (evid.Length < 4) return -1;

        // The number is the int conversion of the tail that SubStringLast(4) returns.
        return evid.SubStringLast(4).ToInt();
    }

    /// <summary>
    /// 1列のテキストから、組み込み用の構造体を取得する
    /// </summary>
    private ParamData PersePramData(string line)
    {
        string[] splited = line.Split(',');

        // Each row needs at least 12 columns: the ID, the first incoming time, five line times,
        // three message values and two gift values.
        var result = new ParamData()
        {
            ID = splited[0],
            FirstIncomingTime = splited[1].ToFloat(),
            IncomingTimeByTextLine = new float[]
            {
                splited[2].ToFloat(), 
                splited[3].ToFloat(), 
                splited[4].ToFloat(), 
                splited[5].ToFloat(), 
                splited[6].ToFloat() 
            },
            IntimacyAddValueOnUniqueMessage = splited[7].ToFloat(),
            IntimacyAddValueOnGenericMessage = splited[8].ToFloat(),
            IntimacyAddValueOnAlwaysMessage = splited[9].ToFloat(),
            IntimacyAddValueOnUniqueGiftItem = splited[10].ToFloat(),
            IntimacyAddValueOnGenericGiftItem = splited[11].ToFloat(),
        };

        return result;
    }

    private string GetExeclPath()
    {
        // Character 0 and 1 each have their own sheet; any other number gives an empty path.
        switch (Singleton<MainSystem>.Ins.CharacterNoNow)
        {
            case 0:
                return ExcelFilePathHaruto;

            case 1:
                return ExcelFilePathAoi;

            default:
                return string.Empty;
        }
    }
}
