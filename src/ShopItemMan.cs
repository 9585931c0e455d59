/*
 * Holds the shop catalogue and tracks bought, new and have flags for each item. Start reads
 * catalogue rows into Data objects and creates one SaveData per row, where a tier of 0 or less
 * starts it as bought. It then reads the warning messages and merges the saved purchase state
 * before handing the bought records to the purchaser. Queries find rows by content ID, product ID,
 * extra ID or episode. They combine the bought state with full-pack ownership and the current
 * scenario number to decide the "new" markers. SetBuy, ClearNew and CheckAndSetHave write changes
 * back to the save data manager.
 */
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using Cryptgraphy;
using System.Linq;

public partial class ShopItemMan : InitSingleton<ShopItemMan>
{
    public class Data
    {
        public string               ID;
        public string               ProductID;
        public int                  Tier;
        public UIDef.ContentType    Content;
        public string               ContentName;
        public string               ContentInfo;
        public string               WarningInfoID;
        public string               EtcID;
        public UIDef.VisitationType VisitType;
        public string               ScenarioID;
        public int                  ScenarioNum;
        public int                  Order;
        public bool                 IsFullpack;
        public string               NotBuySameTimeID;
        public bool                 IsHaveNotBuySameTimeID;
        public int                  Season;
        public UIDef.Chara          Chara;
        public UIDef.Episode        EpisodeNum = UIDef.Episode.None;
    }

    public  class WarningData
    {
        public  string              ID              = string.Empty;
        public  string              WarningMes      = string.Empty;
    }

    [System.Serializable]
    public class SaveData
    {
        public  bool    IsHave;
        public  bool    IsNew;
        [SerializeField]
        private string  _isBuy = string.Empty;
        public  string  ID = string.Empty;
        public  float   Version = -1.0f;

        public SaveData(string id, int tier = 1)
        {
            ID = id;
            // Example: tier 3 starts not bought, while tier 0 or a negative tier starts bought.
            IsBuy = tier <= 0;
        }

        /// <summary>
        /// Both tokens are static, so every SaveData instance shares them. Each is encoded at most
        /// once, the first time it is found empty.
        /// </summary>
        private static string s_buyToken = string.Empty;

        private static string s_notBuyToken = string.Empty;

        private void InitBuyToken()
        {
            if (string.IsNullOrEmpty(s_buyToken))
            {
                s_buyToken = Cipher.Encode("vE2GkbgRvE2G4bgR");
            }
        }

        private void InitNotBuyToken()
        {
            if (string.IsNullOrEmpty(s_notBuyToken))
            {
                s_notBuyToken = Cipher.Encode("J4eTs2ERJ4eTs5ER");
            }
        }

        private bool GetIsBuy()
        {
            bool isBuy = _isBuy == s_buyToken;
            return isBuy;
        }

        private void SetIsBuy(bool value)
        {
            _isBuy = value
                ? s_buyToken
                : s_notBuyToken;
        }

        public bool IsBuy
        {
            // Both tokens are initialised before comparing or assigning, so reading or writing
            // works even if no token was built yet.
            get { InitBuyToken(); InitNotBuyToken(); return GetIsBuy(); }

            set { InitBuyToken(); InitNotBuyToken(); SetIsBuy(value); }
        }
    }

    private List<Data> _AllDataList = new List<Data>();
    private List<WarningData> _WarningDataList = new List<WarningData>();
    private List<SaveData> _SaveDataList = new List<SaveData>();

    public int ToInt(string scenarioID)
    {
        // Scenario IDs are compared by the number taken from their last four characters, so the
        // numeric suffix decides ordering.
        return scenarioID.SubStringLast(4).ToInt();
    }

    public List<Data> AllDataList
    {
        get
        {
            // The catalogue loads lazily on first access when the list is empty, so callers of
            // this property never see an unloaded list.
            if (_AllDataList == null || _AllDataList.Count <= 0)
            {
                SetDatData();
            }

            return _AllDataList;
        }
    }

    public List<Data> CharaDataList
    {
        get
        {
            // This reads the field directly, not the lazy property, and builds a new list on each
            // access filtered to the character in UIMan.
            return _AllDataList.Where(data => data.Chara == UIMan.CurrentChara).ToList();
        }
    }

    void Awake()
    {
        if (this != Singleton<ShopItemMan>.Ins)
        {
            Destroy(this.gameObject);
            return;
        }
    }

    protected override void Start()
    {
        // The order matters: the catalogue and its SaveData records must exist before the saved
        // state is merged into them.
        _AllDataList = AllDataList;
        SetDatWarningData();
        LoadForSaveData();
    }

    public string GetWarningMes(string id)
    {
        // An empty ID returns an empty message without searching the warning list.
        if (id == string.Empty)
        {
            return string.Empty;
        }

        return _WarningDataList.FirstOrDefault(data => data.ID == id).WarningMes;
    }

    public bool IsBuy(Data data)
    {
        // Items whose product ID is "none" count as bought without any save lookup.
        if (data.ProductID == "none")
        {
            return true;
        }

        return _SaveDataList.Find(d => d.ID == data.ID).IsBuy;
    }

    public bool IsBuy(string ContentID)
    {
        var sd = _SaveDataList.FirstOrDefault(d => d.ID == ContentID);
        if (sd == null)
        {
            // An ID with no save record counts as not bought, instead of failing.
            return false;
        }

        return sd.IsBuy;
    }

    public bool IsBuyConsiderFullpack(string id)
    {
        var data = GetData(id);
        if (data == null)
        {
            // An unknown content ID reports not bought.
            return false;
        }

        var isBuy = IsBuyConsiderFullpack(data);
        return isBuy;
    }

    public bool IsFree(Data data)
    {
        Debug.Log("[ShopItemMan][IsFree]");
        return data.ProductID == "none";
    }

    public bool IsBuyConsiderFullpack(Data data)
    {
        if (data.Content == UIDef.ContentType.Episode)
        {
            // For episodes, owning the current character's full pack counts as owning each
            // episode. Other content only counts its own record.
            if (IsBuyFullpack())
            {
                return true;
            }
            else
            {
                return IsBuy(data);
            }
        }

        return IsBuy(data);
    }

    public void SetBuy(string id)
    {
        int                     index  = _SaveDataList.FindIndex(d => d.ID == id);
        StringBuilder           sb     = new StringBuilder();

        sb.AppendFormat("[SaveData][Buy {0} : index {1}]", id, index);

        Debug.Log("[UI]".Yellow() + sb.ToString());

        // The in-memory record is updated first. The purchase save data is then written and saved
        // at once, unlike SaveToSaveData, which does not call Save.
        _SaveDataList[index].IsBuy = true;

        var p = SaveDataManager.I.GetSaveData<Save.InPurchaseData>();
        p.SetIsBuy(id, true);
        SaveDataManager.I.SetSaveData(p);
        SaveDataManager.I.Save<Save.InPurchaseData>();
    }

    public void SetBuyWithProductID(string productID)
    {
        var d = AllDataList.FirstOrDefault(d2 => d2.ProductID == productID);
        if (d == null)
        {
            Debug.LogError("ShopItemMan SetBuyWithProductID(): AllDataList not found productID:" + productID);
        }

        SetBuy(d.ID);
    }

    public string GetContentID(string productID)
    {
        var d = AllDataList.FirstOrDefault(d2 => d2.ProductID == productID);
        if (d == null)
        {
            // Returns an empty string when no row has this product ID.
            return string.Empty;
        }

        return d.ID;
    }

    public string GetProductID(string contentID)
    {
        return AllDataList.FirstOrDefault(d => d.ID == contentID).ProductID;
    }

    public Data GetDataFromEtcID(string etcID)
    {
        return AllDataList.FirstOrDefault(d => d.EtcID == etcID);
    }

    public List<Data> GetDataListFromEtcID(string etcID)
    {
        return AllDataList.Where(d => d.EtcID == etcID).ToList();
    }

    public Data GetData(UIDef.Episode ep)
    {
        // Only rows of the current character are searched, so the same episode for another
        // character is not found.
        return CharaDataList.FirstOrDefault(d => d.EpisodeNum == ep);
    }

    public Data GetData(string contentID)
    {
        return AllDataList.FirstOrDefault(d => d.ID == contentID);
    }

    public Data GetFullPackData()
    {
        return CharaDataList.FirstOrDefault(d => d.IsFullpack == true);
    }

    public bool IsBuyFromEtcID(string etcID)
    {
        var data = AllDataList.FirstOrDefault(d => d.EtcID == etcID);
        if (data == null)
        {
            // An extra ID with no catalogue row counts as bought, so items outside the shop are
            // treated as owned.
            return true;
        }

        return IsBuy(data);
    }

    public bool IsBuyFullpack()
    {
        var data = CharaDataList.FirstOrDefault(d => d.IsFullpack == true);
        if (data == null)
        {
            Debug.LogError("ShopItemMan IsBuyFullpack(): CharaDataList not found isFullpack is !!false!!");
        }

        return IsBuy(data);
    }

    public bool IsBuyEpisode(UIDef.Episode episode)
    {
        if (IsBuyFullpack())
        {
            return true;
        }

        var data = CharaDataList.FirstOrDefault(d => d.EpisodeNum == episode);
        if (data == null)
        {
            Debug.LogError("ShopItemMan IsBuyEpisode(): CharaDataList not found EpisodeNum:" + episode);
        }

        return IsBuy(data);
    }

    public List<string> GetProductList()
    {
        var productList = AllDataList.Select(d => d.ProductID).ToList();
        return productList;
    }

    public bool IsExtendVistFromEtcID(string etcID)
    {
        // Reads the field rather than the lazy property, and only matches rows of the
        // extra-visitation content type.
        return _AllDataList.Where(d => d.Content == UIDef.ContentType.ExtraVisitation)
                           .Any(d      => d.EtcID == etcID);
    }

    public bool IsNew()
    {
        int currentScenario = ToInt(SaveDataManager.I.GetSaveData<Save.Scenario>().ScenarioID);

        // An item counts only when its scenario number is strictly below the current one and it is
        // not bought. For example, with a current suffix of 5, a row at 3 qualifies and a row at 5
        // does not.
        return CharaDataList.Where(data => data.ScenarioNum < currentScenario)
                            .Where(d => !IsBuy(d))
                            .Any(d => IsNew(d.ID));
    }

    public bool IsNew(string contentID)
    {
        Data data = GetData(contentID);
        // Owned items, including episodes covered by the full pack, are never reported new. A
        // missing save record also gives false.
        if (IsBuyConsiderFullpack(data) == true)
        {
            return false;
        }

        var saveData = _SaveDataList.FirstOrDefault(d => d.ID == contentID);
        if (saveData == null)
        {
            return false;
        }

        return saveData.IsNew;
    }

    public bool IsNewEpisode()
    {
        // Outside waiting mode no episode marker is shown.
        if (!UIMan.IsWaitngMode())
        {
            return false;
        }

        UIDef.Episode nextEpisode = Singleton<MainSystem>.Ins.GetCurrentEpisode();
        // Past the first episode, only the episode numbered one above the current one is checked.
        // Its row may be absent, which gives false.
        if (nextEpisode > UIDef.Episode.EP1)
        {
            Data nextData = GetData(nextEpisode + 1);
            return nextData != null && IsNew(nextData.ID);
        }

        // At the first episode, the second episode's marker is checked first. After that, the full
        // pack is checked only when the purchaser reports its product.
        Data data = GetData(UIDef.Episode.EP2);
        if (IsNew(data.ID))
        {
            return true;
        }

        Data fullPackData = GetFullPackData();
        bool result = Singleton<Purchase.Purchaser>.Ins.IsExistProductID(fullPackData.ProductID);
        if (result == false)
        {
            return false;
        }

        return IsNew(fullPackData.ID);
    }

    public bool IsNewAccessory()
    {
        return IsNew(UIDef.ContentType.Accessory);
    }

    public bool IsNewVisitation()
    {
        int currentScenario = ToInt(SaveDataManager.I.GetSaveData<Save.Scenario>().ScenarioID);

        // The same filter as IsNew(ContentType), but it matches any content that UIDef counts as a
        // visitation type.
        return CharaDataList.Where(d => UIDef.IsVisitation(d.Content))
                            .Where(data => data.ScenarioNum < currentScenario)
                            .Where(d => !IsBuy(d))
                            .Any(d => IsNew(d.ID));
    }

    public bool IsNew(UIDef.ContentType content)
    {
        int currentScenario = ToInt(SaveDataManager.I.GetSaveData<Save.Scenario>().ScenarioID);

        return CharaDataList.Where(d => d.Content == content)
                            .Where(data => data.ScenarioNum < currentScenario)
                            .Where(d => !IsBuy(d))
                            .Any(d => IsNew(d.ID));
    }

    public bool IsNewTel()
    {
        return IsNew(UIDef.ContentType.TelephoneEvent);
    }

    public void ClearNew(string contentID)
    {
        var saveData = _SaveDataList.FirstOrDefault(d => d.ID == contentID);
        // An ID without a record is ignored, so nothing is written.
        if (saveData == null)
        {
            return;
        }

        saveData.IsNew = false;
        SaveToSaveData(saveData);
    }

    public void CheckAndSetHave()
    {
        foreach (var saveData in _SaveDataList)
        {
            // The first record that is both new and bought is cleared, and the loop stops. Each
            // call clears at most one such record, and later records are not checked for have in
            // that call.
            if (saveData.IsNew && IsBuy(saveData.ID))
            {
                saveData.IsNew = false;
                SaveToSaveData(saveData);
                break;
            }

            // Records already marked as had are not asked about again.
            if (saveData.IsHave == true)
            {
                continue;
            }

            var productID = GetProductID(saveData.ID);
            var isHave    = Singleton<Purchase.Purchaser>.Ins.IsExistProductIDFromLocal(productID);
            if (isHave == false)
            {
                continue;
            }

            saveData.IsHave = true;
            // An item found locally is marked as had. It stays flagged new only while it is not
            // bought.
            saveData.IsNew  = !IsBuy(saveData.ID);
            SaveToSaveData(saveData);
        }
    }

    private void SaveToSaveData(SaveData saveData)
    {
        var p = SaveDataManager.I.GetSaveData<Save.InPurchaseData>();
        // Only the new and have flags are written here. Saving to storage is not done here, unlike
        // SetBuy.
        p.SetIsNew(saveData.ID, saveData.IsNew);
        p.SetIsHave(saveData.ID, saveData.IsHave);
        SaveDataManager.I.SetSaveData(p);
    }

    public bool IsExistFullPackBundle(UIDef.Chara chara)
    {
        IEnumerable<string> fullPackProduct = _AllDataList.Where(d => d.Chara      == chara)
                                                          .Where(d => d.Content    == UIDef.ContentType.Episode)
                                                          .Where(d => d.ProductID  != "none")
                                                          .Where(d => d.IsFullpack == false)
                                                          .Select(d => d.ProductID);

        // True when every paid episode of the character that is not a full pack has an asset
        // bundle under its product ID. An empty set also gives true, since All on no items is
        // true.
        return fullPackProduct.All(productID => AB.AssetBundleManager.IsExistBundle(productID));
    }

    void    SetDatData()
    {
        string path = "Data/30Shop/ShopList";

        // Only one catalogue table is loaded, and its rows are tagged with a single character.
        string path1 = path + "1_haruto";
        LoadDatData(path1, UIDef.Chara.Haruto);
    }

    void LoadDatData(string path, UIDef.Chara chara)
    {
        // Columns are read by position in a fixed order, so adding or reordering a column in the
        // table shifts every later field.
        var conv = new System.Func<List<string>, Data>(values =>
                                                       {
                                                           Data data = new Data();

                                                           int  no   = 0;
                                                           data.ID               = values[no++];
                                                           // Product IDs are lowered to lower case, so lookups
                                                           // by product ID must use lower-case values.
                                                           data.ProductID        = values[no++].ToLower();
                                                           data.Tier             = ToTier(values[no++]);
                                                           data.Content          = UIDef.ToContentType(values[no++]);
                                                           data.ContentName      = values[no++];
                                                           data.ContentInfo      = TextReplace.ReplaceStr(values[no++]);
                                                           data.WarningInfoID    = values[no++];
                                                           data.EtcID            = values[no++];
                                                           data.VisitType        = UIDef.ToVisitType(values[no++]);
                                                           data.ScenarioID       = values[no++];
                                                           data.ScenarioNum      = ToInt(data.ScenarioID);
                                                           data.Order            = values[no++].ToInt();
                                                           // Any non-empty value in this column marks the row
                                                           // as a full pack.
                                                           data.IsFullpack       = !values[no++].IsNullOrEmpty();
                                                           data.NotBuySameTimeID = values[no++];
                                                           data.IsHaveNotBuySameTimeID
                                                                                 = !data.NotBuySameTimeID.IsNullOrEmpty();
                                                           // The season uses int.Parse, so a non-numeric cell
                                                           // throws while the table is loading.
                                                           data.Season           = int.Parse(values[no++]);
                                                           data.Chara            = chara;

                                                           // This applies to every episode row and to every row
                                                           // that is not a full pack. The last character of the
                                                           // ID must be a digit, which is then cast numerically
                                                           // to the episode value.
                                                           if (data.Content == UIDef.ContentType.Episode
                                                               || data.IsFullpack == false)
                                                           {
                                                               string chapterString = data.ID.SubStringLast(1);
                                                               data.EpisodeNum = (UIDef.Episode)(int.Parse(chapterString));
                                                           }

                                                           return data;
                                                       }
                                                      );

        var list = CreateDataListFromDat(path, conv);
        _AllDataList.AddRange(list);

        // The record list is rebuilt from all rows, replacing any earlier records and their flags.
        // Each row's tier sets its starting bought state.
        _SaveDataList = _AllDataList.Select(d => new SaveData(d.ID, d.Tier)).ToList();
    }

    void    SetDatWarningData()
    {
        string path = "Data/30Shop/ShopListWarnig_warning";

        var conv = new System.Func<List<string>, WarningData>(values =>
                                                               {
                                                                   WarningData data = new WarningData();

                                                                   int         no   = 0;

                                                                   data.ID         = values[no++];
                                                                   data.WarningMes = TextReplace.ReplaceStr(values[no++]);

                                                                   return data;
                                                               }
                                                              );

        _WarningDataList = CreateDataListFromDat(path, conv);
    }

    private void LoadForSaveData()
    {
        Save.InPurchaseData p = SaveDataManager.I.GetSaveData<Save.InPurchaseData>();
        foreach (var saveData in _SaveDataList)
        {
            var id          = saveData.ID;
            // A record already bought by its tier stays bought. Otherwise the saved flag is used.
            saveData.IsBuy  = saveData.IsBuy ? true : p.GetIsBuy(id, false, UIDef.Chara.Haruto);
            saveData.IsNew  = p.GetIsNew(id);
            saveData.IsHave = p.GetIsHave(id);
            saveData.Version = p.GetVersion(id);
        }
        // Full-pack rows are read again with a true second argument and their own character. This
        // result overrides the first pass for those records.
        var fullPacks = _AllDataList.Where(d => d.IsFullpack == true);
        foreach (var data in fullPacks)
        {
            var saveData = _SaveDataList.FirstOrDefault(d => d.ID == data.ID);
            if (saveData == null)
            {
                continue;
            }

            saveData.IsBuy = p.GetIsBuy(saveData.ID, true, data.Chara);
        }
        // Only the records that end up bought are passed on to the purchaser.
        Singleton<Purchase.Purchaser>.Ins.SetupNative(_SaveDataList.Where(x => x.IsBuy).ToList());
    }

    private int    ToTier(string value)
    {
        int tier = -1;
        // TryParse sets tier to 0 when parsing fails, so an unparsable tier becomes 0 and the item
        // starts as bought.
        int.TryParse(value, out tier);
        return tier;
    }
}
