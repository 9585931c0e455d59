/*
 * Shared UI definitions. String constants for external pages, enums for characters, episodes, sold
 * content, visitation trends, map locations, panel positions and outfits, plus static converters
 * between them and other systems' types. Three parallel arrays are indexed by the int value of
 * Location and map each location to its display name, AdventureMan area and map panel. Adding a
 * Location means adding an entry at the same index in all three.
 */
using System;

/// <summary>
/// UI で使う定義
/// </summary>
public static class UIDef
{
    // ---- 外部ページ（この端末の上で動かすため、アドレスは localhost を指す） ----
    /// <summary>お知らせ（{Ver, Text, IsFlag} の JSON）</summary>
    public const string StylishMotokuru = "http://localhost/notice.json";
    /// <summary>アプリのストアページ</summary>
    public const string ApplieURL = "http://localhost/store";
    public const string ContactUsURL = "http://localhost/contact";
    public const string HomePageURL = "http://localhost/";
    public const string HelpURL = "http://localhost/help";

    /// <summary>
    /// キャラクター。名前はセーブファイルとオブジェクトのパスに使われる
    /// </summary>
    public enum Chara
    {
        /// <summary>
        /// All is a separate value after the two characters, not a flag combination.
        /// </summary>
        Haruto = 0,
        Aoi = 1,
        All = 2,
    }

    /// <summary>
    /// エピソード。EPn の値は n
    /// </summary>
    public enum Episode
    {
        None = 0,
        EP1,
        EP2,
        EP3,
        EP4,
        EP5,
        EP6,
    }

    /// <summary>
    /// 販売コンテンツの種類
    /// </summary>
    public enum ContentType
    {
        Episode,
        Accessory,
        ExtraVisitation,
        MemorialVisitation,
        SpecialVisitation,
        TelephoneEvent,
        Ending,
    }

    /// <summary>
    /// 面会の傾向
    /// </summary>
    public enum VisitationType
    {
        None,
        Funny,
        Pure,
    }

    /// <summary>
    /// 散策マップの場所。並びはマップのアイコン番号（T_Mapicon00〜11）
    /// </summary>
    public enum Location
    {
        /// <summary>
        /// The trailing underscores pad names to equal width. Values run 0 to 11 in declaration
        /// order, matching the array indices below.
        /// </summary>
        MyRoom____ = 0,
        Shop______,
        Park______,
        Cafe______,
        Cafeteria_,
        Farm______,
        Library___,
        LoadMaster,
        Beach_____,
        WoodArea__,
        Landfills_,
        WindCape__ = 11,

        /// <summary>場所なし。地図の自室（OK でホームへ戻る）と同じ値で、地図は中央に開く</summary>
        None______ = MyRoom____,
    }

    /// <summary>
    /// 散策マップのどのパネルにあるか
    /// </summary>
    public enum LocationPos
    {
        None,
        Left,
        Middle,
        Right,
    }

    /// <summary>
    /// 夢中夢で着る衣装。None は指定なし
    /// </summary>
    public enum UnderWear
    {
        /// <summary>
        /// None is -1 so that h_01 starts at 0. ToUnderWear and ToCostumeNo convert to
        /// CostumeChange.CostumeNo by this numeric value alone.
        /// </summary>
        None = -1,
        h_01,
        h_02,
        h_03,
        h_04,
        h_05,
        h_06,
        h_07,
        h_08,
        h_09,
        h_10,
        h_11,
        h_12,
        h_13,
    }

    /// <summary>
    /// Twelve entries, one per Location from 0 to 11, in enum order.
    /// </summary>
    private static readonly string[] _LocationNames =
    {
        "自室", "雑貨店", "公園", "喫茶店", "食堂", "農園", "図書館", "看守詰所", "浜辺", "雑木林", "廃棄場", "風吹き岬",
    };

    /// <summary>
    /// The entry for location 0 is AdventureMan.Area.Num. It is how the own room is written on the
    /// adventure side, and ToLocation maps it back.
    /// </summary>
    private static readonly AdventureMan.Area[] _LocationAreas =
    {
        AdventureMan.Area.Num, AdventureMan.Area.GeneralShop, AdventureMan.Area.Park, AdventureMan.Area.Cafe,
        AdventureMan.Area.Cafeteria, AdventureMan.Area.Farm, AdventureMan.Area.Library, AdventureMan.Area.LoadMaster,
        AdventureMan.Area.Beach, AdventureMan.Area.WoodedArea, AdventureMan.Area.Landfills, AdventureMan.Area.WindCape,
    };

    private static readonly LocationPos[] _LocationPositions =
    {
        LocationPos.Middle, LocationPos.Middle, LocationPos.Middle, LocationPos.Middle, LocationPos.Middle, LocationPos.Left,
        LocationPos.Left, LocationPos.Left, LocationPos.Right, LocationPos.Left, LocationPos.Right, LocationPos.Right,
    };

    /// <summary>
    /// シナリオID（ev1_0512 等）の 5〜6 文字目がエピソード番号。00（始めから）は EP1 に含む
    /// </summary>
    public static Episode ToEpisode(string scenarioID)
    {
        if (string.IsNullOrEmpty(scenarioID) || scenarioID.Length < 6)
        {
            return Episode.EP1;
        }
        // Takes the two characters at index 4 and 5: "ev1_0512" gives "05", hence 5 and EP5.
        int no = Utility.ParseInt(scenarioID.Substring(4, 2));
        // The value is clamped to EP1..EP6. "00" gives EP1, a non-numeric pair gives ParseInt's -1
        // and so EP1, and "09" gives EP6.
        return (Episode)Math.Min(Math.Max(no, (int)Episode.EP1), (int)Episode.EP6);
    }

    public static ContentType ToContentType(string name)
    {
        // Ignores case, but an unknown name makes Enum.Parse throw.
        return (ContentType)Enum.Parse(typeof(ContentType), name, true);
    }

    /// <summary>
    /// 面会の種類を販売コンテンツの種類にする（本編=ストーリー、監視=クエスト、DL=夢）
    /// </summary>
    public static ContentType ToContentType(VisitTableMan.Type type)
    {
        switch (type)
        {
            case VisitTableMan.Type.Ending: return ContentType.Ending;
            case VisitTableMan.Type.Monitor: return ContentType.MemorialVisitation;
            case VisitTableMan.Type.DL: return ContentType.SpecialVisitation;
            // Every type not listed here, including any added later, falls to ExtraVisitation.
            default: return ContentType.ExtraVisitation;
        }
    }

    public static bool IsVisitation(ContentType content)
    {
        // Ending counts as a visitation together with the three visitation kinds.
        return content == ContentType.ExtraVisitation || content == ContentType.MemorialVisitation
            || content == ContentType.SpecialVisitation || content == ContentType.Ending;
    }

    /// <summary>
    /// 空欄や不明な名前は None
    /// </summary>
    public static VisitationType ToVisitType(string name)
    {
        VisitationType type;
        // Ignores case. A null or unknown name returns None instead of throwing.
        return Enum.TryParse(name, true, out type) ? type : VisitationType.None;
    }

    public static VisitationType ToVisitType(VisitTableMan.Trend trend)
    {
        switch (trend)
        {
            case VisitTableMan.Trend.Pure: return VisitationType.Pure;
            case VisitTableMan.Trend.Funny: return VisitationType.Funny;
            default: return VisitationType.None;
        }
    }

    public static UIShopInfoCategoryIcon.Type ToIconType(VisitationType type)
    {
        switch (type)
        {
            case VisitationType.Funny: return UIShopInfoCategoryIcon.Type.FUNNY;
            case VisitationType.Pure: return UIShopInfoCategoryIcon.Type.PURE;
            default: return UIShopInfoCategoryIcon.Type.NONE;
        }
    }

    /// <summary>
    /// 販売コンテンツの種類の表示名
    /// </summary>
    public static string ToString(ContentType content)
    {
        switch (content)
        {
            case ContentType.Episode: return "エピソード";
            case ContentType.Accessory: return "アクセサリー";
            case ContentType.ExtraVisitation: return "ストーリー面会";
            case ContentType.MemorialVisitation: return "クエスト面会";
            case ContentType.SpecialVisitation: return "夢面会";
            case ContentType.TelephoneEvent: return "電話";
            // Ending and any value not listed get the ending label.
            default: return "エンディング";
        }
    }

    public static string ToName(Location location)
    {
        // Indexes the table directly, so a value outside 0 to 11 throws IndexOutOfRangeException;
        // None______ gives the own-room name.
        return _LocationNames[(int)location];
    }

    public static LocationPos ToPos(Location location)
    {
        return _LocationPositions[(int)location];
    }

    /// <summary>
    /// 自室（None）は AdventureMan.Area.Num
    /// </summary>
    public static AdventureMan.Area ToArea(Location location)
    {
        return _LocationAreas[(int)location];
    }

    /// <summary>
    /// AdventureMan.Area.Num は自室
    /// </summary>
    public static Location ToLocation(AdventureMan.Area area)
    {
        // A linear search over twelve entries. The first match wins, and Area.Num appears only at
        // index 0.
        int index = Array.IndexOf(_LocationAreas, area);
        // An area not in the table also maps to None______, which has the same value as
        // MyRoom____.
        return index < 0 ? Location.None______ : (Location)index;
    }

    public static UnderWear ToUnderWear(CostumeChange.CostumeNo costume)
    {
        return (UnderWear)(int)costume;
    }

    /// <summary>
    /// None は最初の衣装
    /// </summary>
    public static CostumeChange.CostumeNo ToCostumeNo(UnderWear underWear)
    {
        // None has no costume number of its own, so it becomes h_01; every other value is cast
        // across unchanged.
        return underWear == UnderWear.None ? CostumeChange.CostumeNo.h_01 : (CostumeChange.CostumeNo)(int)underWear;
    }
}
