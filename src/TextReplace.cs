/*
 * Singleton that keeps the player's names, the chosen form of address and two character nicknames,
 * and rewrites text tags into those names and into Unity rich-text colors. OnTriggerInitialize
 * reads the PlayerTag save data through LoadNameForSaveData, which fills the name fields and
 * derives the address strings. The Set methods change a name, write the matching field back to
 * PlayerTag and refresh the derived fields. Replace and ReplaceStr send every string through
 * TxtReplace on the single instance, so the output depends on what the fields hold at call time.
 */
#define DEFINE_RELEASE

using UnityEngine;
using System.Text;
using System.Collections.Generic;
using Save;

public class TextReplace : InitSingleton<TextReplace>
{
    /// <summary>
    /// Player last name, substituted for &lt;PL_M&gt;. It stays empty unless save data or
    /// SetPlayerNameFirst supplies one.
    /// </summary>
    public string Reg_PL_M = string.Empty;
    /// <summary>
    /// Player first name, substituted for &lt;PL_N&gt;.
    /// </summary>
    public string Reg_PL_N = string.Empty;
    /// <summary>
    /// Form of address built by SetPlayerNameH from the two names above. It replaces both
    /// &lt;PL_H&gt; and &lt;PL_A&gt;.
    /// </summary>
    public string Reg_PL_H = string.Empty;
    /// <summary>
    /// Nickname that replaces &lt;haruto&gt;, set from commands starting with "haruto"; Reg_Chara2
    /// is set from commands starting with "aoi".
    /// </summary>
    public string Reg_Chara1 = "ハルトさん";
    public string Reg_Chara2 = "アオイさん";
    /// <summary>
    /// Flag keys looked up in PlayerMan.PlayerFlags by GetEar.
    /// </summary>
    private const string EarRingFlag = "fwo2_0100";
    private const string PierceFlag = "fwo2_0101";
    private const string DefaultNameH = "ハルトさん";
    private const string DefaultNameA = "アオイさん";
    private static Dictionary<string, int> harutoTagIndex;

    private static Dictionary<string, int> femaleTagIndex;

    private static Dictionary<string, int> maleTagIndex;

    /// <summary>
    /// 外部からのアクセサメソッド
    /// </summary>
    public static StringBuilder Replace(string str)
    {
        // Delegates to the singleton instance, and TxtReplace builds a new StringBuilder on each
        // call.
        return Ins.TxtReplace(str);
    }

    public static string ReplaceStr(string str)
    {
        return Replace(str).ToString();
    }

    /// <summary>
    /// 外部からのアクセサメソッド
    /// </summary>
    public static string DelecteNewLine(string str)
    {
        // Removes literal "/n" markers instead of turning them into line breaks as TxtReplace
        // does.
        return Ins.DelNewLine(str).ToString();
    }

    protected override void Start()
    {
        base.Start();
    }

    public override void OnTriggerInitialize()
    {
        LoadNameForSaveData();
    }

    /// <summary>
    /// 名前の取得
    /// </summary>
    public void LoadNameForSaveData()
    {
        // An empty or null saved name leaves the current field value, so a missing name keeps the
        // empty default.
        PlayerTag _playerTag = SaveDataManager.I.GetSaveData<PlayerTag>();
        if (!string.IsNullOrEmpty(_playerTag.LastName))
        {
            this.Reg_PL_M = _playerTag.LastName;
        }

        if (!string.IsNullOrEmpty(_playerTag.FirstName))
        {
            this.Reg_PL_N = _playerTag.FirstName;
        }

        // The address and nicknames are rebuilt after both names are set, because SetPlayerNameH
        // reads Reg_PL_M and Reg_PL_N.
        this.SetPlayerNameH(_playerTag.PlayerCommandString);
        this.SetHisNameForSaveData(_playerTag.HisCommandString);
    }

    /// <summary>
    /// ロード完了済み
    /// ハルトの名前を設定
    /// </summary>
    /// <param name="commandString"></param>
    public void SetHarutoName(string commandString)
    {
        // 図鑑ビジット中だったら素材画面のロードであるためセーブ対象外
        if (UIMan.IsGalleryVisit)
        {
            return;
        }

        // An empty command changes nothing. Otherwise the nickname is applied and the command is
        // stored in HisCommandString.
        if (!commandString.HasValue())
        {
            return;
        }

        var hisName = this.GetHisNameTagH(commandString);
        this.Reg_Chara1 = hisName;

        PlayerTag _playerTag = SaveDataManager.I.GetSaveData<PlayerTag>();
        // SetAoiName writes this same field, so the save keeps only the last nickname command.
        // SetHisNameForSaveData tells the two apart by the "haruto" or "aoi" prefix.
        _playerTag.HisCommandString = commandString;
        SaveDataManager.I.SetSaveData<PlayerTag>(_playerTag);
    }

    /// <summary>
    /// ロード完了済み
    /// アオイの名前を設定する
    /// </summary>
    /// <param name="commandString"></param>
    public void SetAoiName(string commandString)
    {
        // 図鑑ビジット中だったら素材画面のロードであるためセーブ対象外
        if (UIMan.IsGalleryVisit)
        {
            return;
        }

        if (!commandString.HasValue())
        {
            return;
        }

        var hisName = this.GetHisNameTagA(commandString);
        // Only Reg_Chara2 changes here. On the next load from save data, Reg_Chara1 goes back to
        // its default, because only this command is stored.
        this.Reg_Chara2 = hisName;

        PlayerTag _playerTag = SaveDataManager.I.GetSaveData<PlayerTag>();
        _playerTag.HisCommandString = commandString;
        SaveDataManager.I.SetSaveData<PlayerTag>(_playerTag);
    }

    /// <summary>
    /// プレイヤーの最初の名前を設定する
    /// </summary>
    /// <param name="strM"></param>
    /// <param name="strN"></param>
    public void SetPlayerNameFirst(string strM, string strN)
    {
        // The names are saved before the address is rebuilt from the stored PlayerCommandString,
        // so a new name appears in <PL_H> using the form already chosen.
        this.Reg_PL_M = strM;
        this.Reg_PL_N = strN;

        PlayerTag _playerTag = SaveDataManager.I.GetSaveData<PlayerTag>();
        _playerTag.LastName = this.Reg_PL_M;
        _playerTag.FirstName = this.Reg_PL_N;
        SaveDataManager.I.SetSaveData<PlayerTag>(_playerTag);

        var plName = _playerTag.PlayerCommandString;
        this.SetPlayerNameH(plName);
    }
    
    /// <summary>
    /// プレイヤー名取得処理
    /// 指定呼びかけ確定時にコールする
    /// </summary>
    /// <param name="commandstring"></param>
    public void SetAndSavePlayerNameH(string commandstring = "")
    {
        // During a gallery visit the command is neither saved nor applied.
        if (UIMan.IsGalleryVisit)
        {
            return;
        }

        PlayerTag _playerTag = SaveDataManager.I.GetSaveData<PlayerTag>();
        _playerTag.PlayerCommandString = commandstring;
        SaveDataManager.I.SetSaveData<PlayerTag>(_playerTag);

        // With the default empty command this falls to the default case, last name plus さん.
        this.SetPlayerNameH(commandstring);
    }

    public void SetPlayerNameH(string commandstring = "")
    {
        // The H and A variants of each number give the same result. With first name N and last
        // name M, PL_H_3 gives "Nちゃん" and PL_A_2 gives "Mさん". Any unknown or empty command falls
        // back to the last name plus さん.
        switch (commandstring)
        {
            case "PL_H_1":
            case "PL_A_1":
                this.Reg_PL_H = this.Reg_PL_N;
                break;

            case "PL_H_2":
            case "PL_A_2":
                this.Reg_PL_H = this.Reg_PL_M + "さん";
                break;

            case "PL_H_3":
            case "PL_A_3":
                this.Reg_PL_H = this.Reg_PL_N + "ちゃん";
                break;

            case "PL_H_4":
            case "PL_A_4":
                this.Reg_PL_H = this.Reg_PL_N + "さん";
                break;

            default:
                this.Reg_PL_H = this.Reg_PL_M + "さん";
                break;
        }
    }

    /// <summary>
    /// 置き換えメソッド本体
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public StringBuilder TxtReplace(string str)
    {
        StringBuilder sb = new StringBuilder(str);
        // Literal two-character "/n" markers in the source text become real line breaks.
        sb.Replace("/n", "\n");
        // Name tags are replaced first, and <PL_A> uses the same address as <PL_H>.
        sb.Replace("<PL_M>", this.Reg_PL_M);
        sb.Replace("<PL_N>", this.Reg_PL_N);
        sb.Replace("<PL_H>", this.Reg_PL_H);
        sb.Replace("<PL_A>", this.Reg_PL_H);
        sb.Replace("<haruto>", this.Reg_Chara1);

        // The colors are fetched on every call rather than cached.
        string _red = ColorMan.GetStringHEX(ColorDefine.Define.UI_Dialog_00);
        string _key = ColorMan.GetStringHEX(ColorDefine.Define.UI_Text_00);
        string _c_boy = ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_00);
        string _c_pl = ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_01);
        string _d_con = ColorMan.GetStringHEX(ColorDefine.Define.UI_Dialog_01);
        string _d_topic = ColorMan.GetStringHEX(ColorDefine.Define.UI_Dialog_02);
        string _d_item = ColorMan.GetStringHEX(ColorDefine.Define.UI_Dialog_03);

        // Each custom opening tag becomes a Unity rich-text <color="#hex"> tag and each closing
        // tag becomes </color>. Tags therefore need to be paired in the source text for the markup
        // to balance.
        sb.Replace("<red>", "<color=\"#" + _red + "\">");
        sb.Replace("</red>", "</color>");
        sb.Replace("<key>", "<color=\"#" + _key + "\">");
        sb.Replace("</key>", "</color>");
        sb.Replace("<c_boy>", "<color=\"#" + _c_boy + "\">");
        sb.Replace("</c_boy>", "</color>");
        sb.Replace("<c_pl>", "<color=\"#" + _c_pl + "\">");
        sb.Replace("</c_pl>", "</color>");
        sb.Replace("<d_con>", "<color=\"#" + _d_con + "\">");
        sb.Replace("</d_con>", "</color>");
        sb.Replace("<d_topic>", "<color=\"#" + _d_topic + "\">");
        sb.Replace("</d_topic>", "</color>");
        sb.Replace("<d_item>", "<color=\"#" + _d_item + "\">");
        sb.Replace("</d_item>", "</color>");

        return sb;
    }

    public StringBuilder DelNewLine(string str)
    {
        StringBuilder sb = new StringBuilder(str);
        sb.Replace("/n", string.Empty);

        return sb;
    }

    /// <summary>
    /// プレイヤーのタグかどうかを調べる
    /// </summary>
    /// <param name="RawName"></param>
    /// <returns></returns>
    public static bool IsPlayerTag(string RawName)
    {
        // Matches whole strings only, so any other text, including a tag with text around it,
        // returns false.
        if (RawName == "<PL_M>")
        {
            return true;
        }
        else if (RawName == "<PL_N>")
        {
            return true;
        }
        else if (RawName == "<PL_H>")
        {
            return true;
        }
        return false;
    }

    public void NameDefine()
    {
        PlayerTag _playerTag = SaveDataManager.I.GetSaveData<PlayerTag>();
        // Writes fixed names into the save data, then reloads so every derived field follows them.
        _playerTag.LastName = "デバ";
        _playerTag.FirstName = "デバ子";
        SaveDataManager.I.SetSaveData<PlayerTag>(_playerTag);
        Ins.LoadNameForSaveData();
    }

    /// <summary>
    /// セーブデータからの名前設定
    /// 引数にあった時のみ反映
    /// タイトル画面からコールされる
    /// </summary>
    /// <param name="commandString"></param>
    private void SetHisNameForSaveData(string commandString)
    {
        // Both nicknames start from their defaults, and only the one whose prefix matches the
        // stored command is looked up. For "aoiN_3", Reg_Chara1 stays "ハルトさん" and Reg_Chara2
        // becomes "アオイ".
        string nameTagH = DefaultNameH;
        string nameTagA = DefaultNameA;

        if (commandString.StartsWith("haruto"))
        {
            nameTagH = GetHisNameTagH(commandString);
        }
        if (commandString.StartsWith("aoi"))
        {
            nameTagA = GetHisNameTagA(commandString);
        }

        this.Reg_Chara1 = nameTagH;
        this.Reg_Chara2 = nameTagA;
    }

    private string GetEar()
    {
        // Returns "ear" unless PlayerMan exists and both flags are present. When both flags are
        // set, the earring flag wins over the pierce flag.
        if (Singleton<PlayerMan>.Ins == null)
        {
            return "ear";
        }

        if (!Singleton<PlayerMan>.Ins.PlayerFlags.ContainsKey(EarRingFlag))
        {
            return "ear";
        }

        if (!Singleton<PlayerMan>.Ins.PlayerFlags.ContainsKey(PierceFlag))
        {
            return "ear";
        }

        if (Singleton<PlayerMan>.Ins.PlayerFlags[EarRingFlag])
        {
            return "イヤリング";
        }

        if (Singleton<PlayerMan>.Ins.PlayerFlags[PierceFlag])
        {
            return "ピアス";
        }

        return "ear";
    }

    /// <summary>
    /// ハルトの呼ばれ方
    /// </summary>
    /// <param name="commandString"></param>
    /// <returns></returns>
    private string GetHisNameTagH(string commandString)
    {
        // harutoN_1 and any unmatched string both give the default nickname.
        switch (commandString)
        {
            case "harutoN_1":
                return DefaultNameH;

            case "harutoN_2":
                return "ハルトくん";

            case "harutoN_3":
                return "ハルト";

            case "harutoN_4":
                return "ハル";

            case "harutoN_5":
                return "ハルちゃん";

            case "harutoN_6":
                return "ハルくん";

            default:
                break;
        }
        return DefaultNameH;
    }

    /// <summary>
    /// アオイの呼ばれ方
    /// </summary>
    /// <param name="commandString"></param>
    /// <returns></returns>
    private string GetHisNameTagA(string commandString)
    {
        // aoiN_1 and any unmatched string both give the default nickname.
        switch (commandString)
        {
            case "aoiN_1":
                return DefaultNameA;

            case "aoiN_2":
                return "アオイくん";

            case "aoiN_3":
                return "アオイ";

            case "aoiN_4":
                return "アオくん";

            case "aoiN_5":
                return "アオちゃん";

            default:
                break;
        }
        return DefaultNameA;
    }
}
