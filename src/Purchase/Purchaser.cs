/*
 * Wraps Unity IAP for non-consumable products and ties it to the game's shop records and a native
 * content downloader. Awake builds a lowercase bundle-id prefix that every product id gains on its
 * way to the store and loses on the way back. Start registers the shop's product list with
 * UnityPurchasing and starts a timeout that Update watches. The IStoreListener callbacks end the
 * request, save each product's availability and fill _CurrentProductList. IsExistProductID and
 * GetPrice read that list and fall back to the saved availability when it is empty. Purchases and
 * restores report back through the caller's callbacks and mark bought items in ShopItemMan.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

using UnityEngine.Purchasing.Security;

namespace Purchase
{
    /// <summary>
    /// Purchaching plugin.
    /// </summary>
    /// 
    public class Purchaser : Singleton<Purchaser>, IStoreListener
    {
        //　タイムリミット
        public int TIME_LIMIT = 604800;

        #region フィールド

        // Apple AppStoreのProductIDについて:XCodeのplistのBundleIdentifierと併記する必要がある
        // UnityIAPにはBundleIdentifierが隠れているので先頭に確実に付属しているPRODUCT_DEFINEを付与しておく
        // よって、UIで送るときも受け取るときもID文字列の頭にPRODUCT_DEFINEを自動的に付与。
        private string PRODUCT_DEFINE = "NON_PRODUCT";

        // 定数
        private const string CANCEL_MESSAGE = "UserCancelled";
        /// <summary>
        /// OnPurchaseFailed compares PurchaseFailureReason.ToString() with these two strings. A
        /// match on either counts as a cancel and goes to CancelCallback instead of FailedCallback.
        /// </summary>
        private const string UNKNOWN_MESSAGE = "Unknown";

        // 購入に必要な情報
        private RequiredInPurchaseInfo _InPurchaseInfo;

        // 棚情報取得時に必要な情報
        private ShopInitInfo _ShopInitInfo;

        // 棚情報取得後にアクション
        private System.Action<List<string>> _OnInitActionEnd;

        // プロダクト情報
        [SerializeField]
        private List<ProductInfo> _CurrentProductList = new List<ProductInfo>();

        // 棚情報取得の時に使われる一時的なリスト
        private List<string> _TmpProductIDList = new List<string>();

        // タイムアウトフラグ
        private bool _IsTimeOut;

        // タイムアウトのタイマー
        private GameTimer _TimeOutTimer = new GameTimer(15f);

        // 現在日時
        private DateTime _Date;

        // システム
        private bool _IsRestore;
        /// <summary>
        /// Set only by OnInitialized and nulled by InitStore. IsInitialized needs both this and
        /// _StoreExtensionProvider, so a new InitStore makes every store-dependent call report "not
        /// initialized" until the store answers.
        /// </summary>
        private IStoreController _StoreController;          // The Unity Purchasing system.
        private IExtensionProvider _StoreExtensionProvider; // The store-specific Purchasing subsystems.

        // リストア情報
        private List<string> _RestoredList = new List<string>();

        // 初期化に成功したか
        private bool _IsSuccessGetProductList;

        // 初期化に失敗したか
        private bool _IsInitFailed;

        // ストア情報取得を一重に実行しないためのフラグ
        private bool _IsRequestStore;

        // 購入中にアプリが中断されたのか判定するもの
        private bool _IsNativeDiaLog;

        // ダウンロード関係
        private bool _IsAllDownloading;
        /// <summary>
        /// _IsStartDownLoad is raised by OnPurchasedFinish and lowered when BuyProductID starts a
        /// purchase or RestorePurchases starts an Apple restore. _IsAllDownloading is raised by
        /// BeginAllDownLoad and lowered by EndAllDownLoad.
        /// </summary>
        private bool _IsStartDownLoad;

        #endregion

        #region プロパティ

        /// <summary>
        /// 現在ネイティブで購入ダイアログが開かれているかどうか
        /// </summary>
        public bool IsNativeDiaLog
        {
            // True from StartBuyProcess in BuyProductID until ProcessPurchase, OnPurchaseFailed or
            // a resume from pause lowers it.
            get { return _IsNativeDiaLog; }
        }

        /// <summary>
        /// Androidのバージョンを指定するもの
        /// </summary>
        private readonly float ANDROID_VERSION = 1f;

        /// <summary>
        /// 買い物完了状態(true:開始 false:終了)
        /// </summary>
        public bool IsAllDownloading { get { return _IsAllDownloading; } }

        /// <summary>
        /// ダウンロードを開始しているかどうか
        /// </summary>
        public bool IsStartDownLoad { get { return _IsStartDownLoad; } }

        #endregion

        #region デバッグ用メソッド

        /// <summary>
        /// Initialize.
        /// </summary>
        private void InitPhaseForDebug()
        {
        }

        /// <summary>
        /// Make sure you call InitPhaseForDebug() after this flow.
        /// </summary>
        private void Awake()
        {
            // Only the instance that Ins returns survives. Any other copy destroys its whole
            // GameObject and returns before the native callbacks below are registered a second
            // time.
            if (this != Ins)
            {
                Destroy(gameObject);
                return;
            }
            InitPhaseForDebug();

            // Starts the freshness clock that CheckDate measures from.
            _Date = System.DateTime.Now;
            DebugIAP("Purchaser登録");
            // Builds the store prefix from the lowercased bundle identifier plus a dot. For a
            // bundle id "App.Id" it becomes "app.id.", so ConvertSendProductID("Item01") yields
            // "app.id.item01". Every id sent to or read from the store depends on this, so it has
            // to be set before Start calls TryConnectStore.
            PRODUCT_DEFINE = Application.bundleIdentifier.ToLower() + ".";

            // デリゲート登録
            NativePlugin.HostingDownloader.SetOnFinishedDownloadingCallback(OnDownloadingFinish);
            // Both native callbacks point at this instance, which is why duplicate instances are
            // removed before this point.
            NativePlugin.HostingDownloader.SetOnFinishedPurchasedCallback(OnPurchasedFinish);
        }

        private void Start()
        {
            DebugIAP("Purchaser.cs Start()");
            // Registers the shop's full product list with the store when the scene starts. Later
            // StartTierDownload calls reuse the connection if the store is already initialized.
            TryConnectStore();
        }


        /// <summary>
        /// ストア接続のタイムアウト監視
        /// </summary>
        private void Update()
        {
            // タイムアウトカウント
            if (!_IsTimeOut)
            {
                return;
            }
            // Runs every frame while a store request is pending. Once _TimeOutTimer.Update reports
            // true, the request is abandoned through FailedConnect, which also ends the count, so
            // this fires once per request.
            if (_TimeOutTimer.Update(1f))
            {
                DebugIAP("Purchaser.cs TimeOut");

                FailedConnect();
            }
        }


        #endregion

        #region メソッド(ゲーム用)

        /// <summary>
        /// UnityIAPに登録を試みる。
        /// このメソッドを外部から実行してはいけない。
        /// </summary>
        /// <param name="list"></param>
        private void TryConnectStore(List<string> list = null)
        {
            // ShopItemMan supplies the default product list to InitStore. Without it no store
            // request is made and _IsRequestStore stays false.
            if (ShopItemMan.Ins == null)
            {
                Debug.LogError("Purchaser.cs ShopItemManがありません");
                return;
            }

            // An already initialized store is not reconnected, and the list argument is then
            // ignored.
            if (!IsInitialized())
            {
                DebugIAP("初期化実行→ストア情報取得へ");
                InitStore(list);
            }
        }

        /// <summary>
        /// ストア情報を取得するメソッド
        /// </summary>
        /// <param name="list"></param>
        private void InitStore(List<string> list = null)
        {
            // Only one UnityPurchasing.Initialize may be pending at a time. _IsRequestStore stays
            // set until InitEndProc clears it.
            if (_IsRequestStore)
            {
                return;
            }

            DebugIAP("ストア情報取得開始");
            var productIDList = new List<string>();
            // A null list means the full list from ShopItemMan.GetProductList. StartTierDownload
            // reaches this with null, so its own list is applied only later, in
            // SetCurrentProdutInfo.
            if (list == null)
            {
                productIDList = ShopItemMan.Ins.GetProductList();
            }
            else
            {
                productIDList = list;
            }

            // 初期化
            _CurrentProductList.Clear();
            // Dropping the old references makes IsInitialized false until OnInitialized supplies
            // new ones, so purchases and restores fail early while the request is pending.
            _StoreController = null;
            _StoreExtensionProvider = null;

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var productID in productIDList)
            {
                // Ids that contain the lowercase text "none" are not registered with the store.
                // The check is case-sensitive.
                if (productID.Contains("none"))
                {
                    // ないと思われるプロダクト
                    continue;
                }

                var sendID = productID;
                sendID = ConvertSendProductID(sendID);
                // Each product is registered as non-consumable under the same prefixed, lowercased
                // id for both the Apple and Google stores. That is why ProductInfo.ProductID can
                // later be matched against ConvertSendProductID output; with prefix "app.id.",
                // "Item01" is registered as "app.id.item01".
                builder.AddProduct(
                    sendID,
                    ProductType.NonConsumable,
                    new IDs
                    {
                        { sendID, AppleAppStore.Name },
                        { sendID, GooglePlay.Name }
                    }

                );
            }

            builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY"); 
            DebugIAP("ストア情報取得のために送信しました");
            // The store answers asynchronously through OnInitialized or OnInitializeFailed on this
            // listener. The timeout started next covers the case where neither answer arrives.
            UnityPurchasing.Initialize(this, builder);
            BeginTimeOutCount();
            _IsRequestStore = true;
        }

        /// <summary>
        /// 初期化の成功
        /// </summary>
        private void IntializedSuccess()
        {
            DebugIAP("ストア情報取得の成功");
            // The list deferred by StartTierDownload is applied first. SetCurrentProdutInfo then
            // runs InitSuccess and InitEndProc, which clears _TmpProductIDList, and the action is
            // nulled so it cannot fire on a later initialization.
            if (_OnInitActionEnd != null && _TmpProductIDList != null)
            {
                DebugIAP("ストア情報の初期化も実行");
                _OnInitActionEnd(_TmpProductIDList);
                _OnInitActionEnd = null;
            }
            // Refreshes the time CheckDate compares against, so a successful connection restarts
            // the freshness window.
            _Date = System.DateTime.Now;

            // セーブを行う。
            SaveAvailableToPurchase();

            // 初期化終了処理
            InitEndProc();
        }

        /// <summary>
        /// ローカルにセーブ
        /// </summary>
        private void SaveAvailableToPurchase()
        {
            if (!IsInitialized())
            {
                return;
            }

            DebugIAP("棚情報セーブ");
            var data = SaveDataManager.I.GetSaveData<Save.InPurchaseData>();
            // Records every product the store returned, keyed by its id with the prefix removed,
            // so "app.id.item01" is stored as "item01". IsExistProductIDFromLocal reads these
            // entries when no live product list is loaded.
            foreach (var pd in _StoreController.products.all)
            {
                var id = pd.definition.id;
                Debug.Log("[Purchaser][SaveAvailableToPurchase]" + id);
                id = ConvertRecvProductID(id);
                Debug.Log("[Purchaser][SaveAvailableToPurchase]" + id);

                // Unavailable products are stored as false rather than skipped, so a product that
                // drops off the store overwrites an earlier true entry.
                if (pd.availableToPurchase)
                {
                    data.LoacalAvailableToPurchase.AddOrUpdate(id, true);
                }
                else
                {
                    data.LoacalAvailableToPurchase.AddOrUpdate(id, false);
                }
            }
            // SetSaveData followed by Save writes the availability map before InitEndProc runs.
            SaveDataManager.I.SetSaveData<Save.InPurchaseData>(data);
            SaveDataManager.I.Save<Save.InPurchaseData>();
        }


        /// <summary>
        /// 初期化後の商品情報登録
        /// </summary>
        /// <param name="list"></param>
        private void SetCurrentProdutInfo(List<string> list)
        {
            // StartTierDownload clears _IsInitFailed before it calls this method. If the flag has
            // been set since then, the list is not applied.
            if (_IsInitFailed)
            {
                return;
            }

            DebugIAP("準備ができた後の登録、指定されたリストからあるものを取得");

            // 初期化できていない場合には失敗を投げない。
            if (!IsInitialized())
            {
                _IsInitFailed = false;
                return;
            }

            // The save data is read once, before the loop, to check which contents are already
            // marked bought.
            var data = SaveDataManager.I.GetSaveData<Save.InPurchaseData>();
            // The list is rebuilt from scratch, so only products named in the given list appear
            // afterwards. An empty list leaves it empty, and IsExistProductID then falls back to
            // saved availability.
            _CurrentProductList.Clear();

            foreach (var id in list)
            {
                var sendID = ConvertSendProductID(id);
                // Store lookups use the prefixed, lowercased id. WithID gives null for ids the
                // store was not configured with, such as ids containing "none" or ids that
                // InitStore never registered.
                Product prod = _StoreController.products.WithID(sendID);

                if (prod == null)
                {
                    Debug.Log("プロダクトがありません:" + sendID);
                    continue;
                }

                // サーバ側に有効な商品がない場合は登録をしない
                if (!prod.availableToPurchase)
                {
                    Debug.Log("商品がサーバーにありません:" + sendID);
                    continue;
                }

                // デバッグ
                if (!String.IsNullOrEmpty(prod.receipt))
                {
                    Debug.Log("レシート【" + sendID + "】" + prod.receipt);
                }
                    // A receipt on a non-consumable product means it is already owned, so
                    // ownership is copied into ShopItemMan. This happens only when the save data
                    // does not yet mark its content as bought.
                    if (prod.hasReceipt) {
                    // レシートがあるのならば登録
                        Debug.Log("Purchaser.cs RecietHav:" + sendID);
                        if (ShopItemMan.Ins != null) {
                            // ShopItemMan works with unprefixed ids, so the id is converted back
                            // before the content lookup. The ProductInfo below reads the store's
                            // own id, not this variable.
                            sendID = ConvertRecvProductID(sendID);
                            var contentID = ShopItemMan.Ins.GetContentID(sendID);
                            if (! data.GetIsBuy(contentID, false)) {
                                ShopItemMan.Ins.SetBuyWithProductID(sendID);
                            }
                        }
                    }

                // プロダクト情報登録
                var info = new ProductInfo();
                // localizedPriceString is the store's formatted price text. storeSpecificId is the
                // prefixed id that GetPrice and IsExistProductID match against.
                info.Price = prod.metadata.localizedPriceString;
                info.ProductID = prod.definition.storeSpecificId;
                DebugIAP("登録:" + info.ProductID);
                _CurrentProductList.Add(info);
            }

            if (_CurrentProductList.Count <= 0)
            {
                DebugIAP("商品に並べるものはありませんでした。");
            }


            // Success is reported even when no product qualified. Callers then see an empty
            // CurrentProductList while IsTierDownloadEnd returns true.
            InitSuccess();
        }

        /// <summary>
        /// 初期化成功
        /// </summary>
        private void InitSuccess()
        {
            // Only this method raises the flag that IsTierDownloadEnd returns. StartTierDownload
            // clears it at the start of each run.
            _IsSuccessGetProductList = true;

            InitEndProc();
        }

        /// <summary>
        /// 初期化失敗
        /// </summary>
        private void InitalizedFailed()
        {
            // Keeps failure handling to a single pass. For example, a timeout followed by a late
            // OnInitializeFailed returns here the second time.
            if (_IsInitFailed)
            {
                return;
            }
            DebugIAP("初期化失敗");
            _IsInitFailed = true;
            InitEndProc();
        }

        /// <summary>
        /// 初期化終了
        /// </summary>
        private void InitEndProc()
        {
            // Called on the success, failure and timeout paths. It clears the pending list, lets
            // InitStore and StartTierDownload accept new requests, and stops the timeout.
            _TmpProductIDList.Clear();
            _IsRequestStore = false;
            _IsInitFailed = true;
            DebugIAP("初期化終了");
            EndTimeOutCount();
        }

        /// <summary>
        /// 課金処理が初期化終了しているか。
        /// </summary>
        /// <returns></returns>
        private bool IsInitialized()
        {
            // Both references come from OnInitialized and are nulled together by InitStore, so
            // this is true only after a store connection succeeded.
            return _StoreController != null && _StoreExtensionProvider != null;
        }

        /// <summary>
        /// 購入失敗
        /// </summary>
        private void FailPurchase(string error)
        {
            // Failures reach the caller through the RequiredInPurchaseInfo stored by BuyProductID.
            // With none stored, or no FailedCallback, the error is dropped.
            if (_InPurchaseInfo == null)
            {
                return;
            }

            if (_InPurchaseInfo.FailedCallback == null)
            {
                // 登録されたアクションがない
                return;
            }

            DebugIAP("FailPurchase:" + error);
            _InPurchaseInfo.FailedCallback(error);
            // The callback fires only once: nulling it keeps a timeout and a store failure for the
            // same purchase from reporting twice.
            _InPurchaseInfo.FailedCallback = null;
        }
        #endregion

        #region ID変換(UI⇔Stores)
        /// <summary>
        /// ゲーム送信用に変換
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private string ConvertSendProductID(string id)
        {
            // Adds the prefix and then lowercases the whole id, so case in the game's id is lost.
            // With PRODUCT_DEFINE "app.id.", "Item01" becomes "app.id.item01".
            id = PRODUCT_DEFINE + id;
            id = id.ToLower();
            return id;
        }

        /// <summary>
        /// StoresのIDを受取用に変換
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private string ConvertRecvProductID(string id)
        {
            // Removes the prefix and then lowercases, so "app.id.item01" becomes "item01". An id
            // without the prefix is only lowercased.
            id = id.Replace(PRODUCT_DEFINE, string.Empty);
            id = id.ToLower();
            return id;
        }

        #endregion

        #region タイムアウト関係

        /// <summary>
        /// 接続タイムアウトのカウント開始
        /// </summary>
        private void BeginTimeOutCount()
        {
            // Arms the per-frame check in Update and resets _TimeOutTimer for this request.
            _IsTimeOut = true;
            _TimeOutTimer.ResetTime();
        }

        /// <summary>
        /// 接続タイムアウトのカウント終了
        /// </summary>
        private void EndTimeOutCount()
        {
            // Disarms the check in Update and resets the timer, so the next BeginTimeOutCount
            // starts from a fresh timer.
            _IsTimeOut = false;
            _TimeOutTimer.ResetTime();
        }

        /// <summary>
        /// ストアに接続失敗処理
        /// </summary>
        private void FailedConnect()
        {
            // Reports the failure to both sides. InitalizedFailed ends the store request, and
            // FailPurchase tells a waiting purchase caller, if there is one.
            InitalizedFailed();
            FailPurchase("タイムアウトしました");
            EndTimeOutCount();
        }
        #endregion

        #region データ鮮度処理

        /// <summary>
        /// 日時が鮮度を外れているかをチェック
        /// </summary>
        private bool CheckDate()
        {
            // Elapsed time since _Date is compared in seconds against TIME_LIMIT. With TIME_LIMIT
            // 604800 and _Date set 604801 seconds ago, diffSecond is 604801 and this returns true.
            var now = System.DateTime.Now;
            var time = now - _Date;
            var diffSecond = (float)time.TotalSeconds;

            if (diffSecond >= TIME_LIMIT)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region メソッド(用途別)

        #region ゲームのシナリオ外で使うメソッド

        /// <summary>
        /// 一個追加でダウンロードする
        /// </summary>
        /// <param name="productID"></param>
        public void StartTierDownload(string productID)
        {
            // Wraps a single id in a list. No failure action is passed, so a stale date only
            // resets the clock.
            var list = new List<string>();
            list.Add(productID);
            StartTierDownload(list);
        }

        /// <summary>
        /// TierStartDownload
        /// dataのバージョンアップの確認も行う。
        /// </summary>
        /// <param name="productList"></param>
        /// <param name="failed"></param>
        public void StartTierDownload(List<string> productList, Action failed = null)
        {
            // A stale _Date calls failed and restarts the window, but the download still goes on
            // below. failed is a staleness notice, not an abort.
            if (CheckDate())
            {
                if (failed != null)
                {
                    failed();
                }
                // Restarting from now means failed fires at most once per TIME_LIMIT window.
                _Date = System.DateTime.Now;
            }
            DebugIAP("TierDownLoad開始");

            // While a store request is pending, the call is dropped before any state changes, so
            // the given list is not used.
            if (_IsRequestStore)
            {
                // すでにリクエスト中ならリクエストしない
                return;
            }

            // Resets the result flags so that IsTierDownloadEnd and IsTireFailuer reflect this
            // run.
            _OnInitActionEnd = null;
            _IsSuccessGetProductList = false;
            _IsInitFailed = false;

            // データ読み込み
            if (IsInitialized())
            {
                // 初期化されているのならば
                SetCurrentProdutInfo(productList);
            }
            else
            {
                // 初期化されていないのならば

                // ネットにつながっているかどうか判定
                if (!IsNetwork())
                {
                    // Offline with no store connection, the run ends as failed at once instead of
                    // waiting for the timeout.
                    InitalizedFailed();
                    return;
                }

                // The list is kept here and applied by IntializedSuccess once OnInitialized
                // arrives. TryConnectStore itself registers ShopItemMan's full list with the
                // store.
                _TmpProductIDList = productList;
                _OnInitActionEnd = SetCurrentProdutInfo;
                TryConnectStore();
            }
        }

        /// <summary>
        /// 強制リストア
        /// </summary>
        public void RestoreAndroid()
        {
            // An empty list still runs a full StartTierDownload. With the store ready,
            // SetCurrentProdutInfo clears CurrentProductList and reports success; otherwise a new
            // store connection is started.
            var list = new List<string>();
            StartTierDownload(list);
        }

        /// <summary>
        /// 鮮度読み込み成功終了
        /// </summary>
        /// <returns></returns>
        public bool IsTierDownloadEnd()
        {
            return _IsSuccessGetProductList;
        }

        /// <summary>
        /// 鮮度読み込み失敗
        /// </summary>
        /// <returns></returns>
        public bool IsTireFailuer()
        {
            return _IsInitFailed;
        }

        /// <summary>
        /// Storeに登録されているか
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public bool IsExistProductID(string productID)
        {
            Debug.Log("[Purchaser][IsExistProductID]" + productID +" : " + _CurrentProductList.Count);
            // With products loaded, the answer comes from the live store list, matched on the
            // prefixed id. An empty list falls back to the availability saved by
            // SaveAvailableToPurchase.
            if (_CurrentProductList.Count >= 1)
            {
                Debug.Log("[Purchaser][IsExistProductID][1]");
                var sID = ConvertSendProductID(productID);
                Debug.Log("[Purchaser][IsExistProductID][2]");
                return _CurrentProductList.Any(p => p.ProductID == sID);
            }
            else
            {

                Debug.Log("[Purchaser][IsExistProductID][3]");

                // 保存されたvsに聞いてみる
                var result = IsExistProductIDFromLocal(productID);
                Debug.Log("[Purchaser][IsExistProductID][4]");
                return result;
            }
        }

        /// <summary>
        /// 削除対応ローカル取得関数
        /// </summary>
        /// <param name="productName"></param>
        /// <returns></returns>
        public bool IsExistProductIDFromLocal(string productID)
        {
            var info = SaveDataManager.I.GetSaveData<Save.InPurchaseData>();


            // Keys are the unprefixed lowercase ids written by SaveAvailableToPurchase, and
            // productID is not converted here. A caller passing "Item01" for a saved "item01"
            // therefore gets false, as does any unknown id.
            if (!info.LoacalAvailableToPurchase.ContainsKey(productID))
            {
                return false;
            }

            // Returns the saved flag itself, so a product saved as unavailable also reads false.
            return info.LoacalAvailableToPurchase[productID];
        }


        /// <summary>
        /// Store blow productID price
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public string GetPrice(string productID)
        {
            // Returns null when no loaded product matches the prefixed id, including when
            // CurrentProductList is empty.
            return _CurrentProductList.Where(p => p.ProductID == ConvertSendProductID(productID)).Select(p => p.Price).FirstOrDefault();
        }

        /// <summary>
        /// Refer to StoreCurentList
        /// </summary>
        public List<ProductInfo> CurrentProductList { get { return _CurrentProductList; } }
        #endregion

        #region 内部用共通メソッド

        private void DebugIAP(string str)
        {
            Debug.Log(str);
        }

        /// <summary>
        ///  接続確認
        /// </summary>
        public bool IsNetwork()
        {
            // Any reachability other than NotReachable counts as online. Unity reports the network
            // type here, not whether the store can actually be reached.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// ネットワークもつながっていて成功率もついているか
        /// </summary>
        /// <returns></returns>
        public bool IsNetworkAndEndInitialized()
        {
            // True only when a network is reported and the store connection is in place.
            if (!IsNetwork())
            {
                return false;
            }

            if (!IsInitialized())
            {
                return false;
            }

            return true;
        }




        #endregion

        #region 購入及びリストア

        /// <summary>
        /// 購入
        /// </summary>
        /// <param name="productID"></param>
        public void BuyProductID(RequiredInPurchaseInfo info)
        {
            DebugIAP("購入開始");

            // Without a network, the caller's FailedCallback is called directly before
            // _InPurchaseInfo is replaced, so the previously stored purchase info stays in place.
            if (!IsNetwork())
            {
                if (info.FailedCallback != null)
                {
                    info.FailedCallback("ネットワークが繋がっていません");
                }
                return;
            }

            // Stored so that the asynchronous ProcessPurchase, OnPurchaseFailed and timeout paths
            // can reach this purchase's callbacks. A newer BuyProductID call replaces it.
            _InPurchaseInfo = info;
            string id = info.ProductID;
            // With prefix "app.id.", info.ProductID "Item01" is looked up as "app.id.item01".
            id = ConvertSendProductID(id);

            try
            {
                // If Purchasing has been initialized ...
                if (IsInitialized())
                {
                    // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
                    Product product = _StoreController.products.WithID(id);

                    //深夜0時を超えた時に、購入できるアイテムID更新処理を挟む。
                    StartBuyProcess();

                    if (product != null && product.hasReceipt) {
                        Debug.Log ("レシートあります:" + id);
                    }
                    // If the look up found a product for this device's store and that product is ready to be sold ... 
                    if (product != null && product.availableToPurchase)
                    {
                        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                        _StoreController.InitiatePurchase(product);
                        // _IsStartDownLoad is lowered as each purchase starts and raised again
                        // only by OnPurchasedFinish.
                        _IsStartDownLoad = false;
                        Debug.Log("購入リクエストをなげているよ");
                    } else {
                        DebugIAP("サーバーに商品がありません");
                        // Routed through FailPurchase, so FailedCallback is cleared after this
                        // report.
                        FailPurchase("サーバーに商品がありません");
                    }
                }
                else
                {
                    // ... report the product look-up failure situation  
                    DebugIAP("そもそも初期化できていません");
                    // This branch calls FailedCallback directly and does not clear it, unlike
                    // FailPurchase.
                    if (info.FailedCallback != null)
                    {
                        info.FailedCallback("そもそも初期化できていません");
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the store lookup or InitiatePurchase goes to the caller's
                // FailedCallback with the exception text appended.
                if (info.FailedCallback != null)
                {
                    info.FailedCallback("例外エラーです\n" + e);
                }
                // Otherwise ...
                Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            }
        }


        /// <summary>
        ///  Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
        /// </summary>
        public void RestorePurchases(System.Action success, System.Action<string> failed = null)
        {
            // Adapts a parameterless success action to the list-taking overload. The wrapper calls
            // success with no null check, so success must not be null.
            Action<List<string>> restoreDelegate = hoge => { success(); return; };
            RestorePurchases(restoreDelegate, failed);
        }
        public void RestorePurchases(System.Action<List<string>> success = null, System.Action<string> failed = null)
        {

            // The checks run in order: store connection, network, then platform. Each failure
            // calls failed when one is given and returns without restoring.
            if (! IsInitialized())
            {
                if (failed != null)
                {
                    failed("初期化されていません。");
                }
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            if (!IsNetwork())
            {
                Debug.Log("ネットワークに繋がっていません！");
                if (failed != null)
                {
                    failed("ネットに繋がっていません");
                }
                return;
            }

            // An explicit restore runs only on iPhone and macOS players here. On other platforms
            // only failed is called.
            if (Application.platform == RuntimePlatform.IPhonePlayer ||  Application.platform == RuntimePlatform.OSXPlayer)  {
                Debug.Log("RestorePurchases started ... (RestorePurchases())");

                // _IsRestore stays true while the restore runs, until the result callback lowers
                // it.
                _IsRestore = true;
                _IsStartDownLoad = false;

                // Fetch the Apple store-specific subsystem.
                var apple = _StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // The result arrives asynchronously, and true means the restore request itself
                // completed.
                apple.RestoreTransactions((result) => {
                    if(result)
                    {
                        DebugIAP("リストア成功！");
                        if(success != null)
                        {
                            DebugIAP("リストア成功コールバック有り。実行");
                            // With nothing restored, OnFinishedPurchasedEvent is still sent to the
                            // native downloader before success runs.
                            if(Deque.isEmpty(_RestoredList))
                            {
                                DebugIAP("何もリストアするものがありません。");
                                NativePlugin.HostingDownloader.OnFinishedPurchasedEvent();
                            }
                            // success receives _RestoredList itself, which is cleared right after
                            // this callback returns, so a callee that keeps the list must copy it.
                            success(_RestoredList);
                        }
                    }else{
                        DebugIAP("リストア失敗");
                        if(failed != null)
                        {
                            failed("リストアを試みましたが失敗しました。");
                        }
                    }

                    // This cleanup runs on both outcomes, so each restore starts with an empty
                    // list.
                    _IsRestore = false;
                    _RestoredList.Clear();

                });
            } else {
                if (failed != null) {
                    failed("この端末はアップル製品ではありません。");
                }
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }



        #endregion

        #region ダウンロード

        /// <summary>
        /// HostingDownLoad Androidに指示を送る
        /// </summary>
        /// <param name="data"></param>
        public void SetupNative(List<ShopItemMan.SaveData> data)
        {
            // A null list does nothing. Otherwise ShopItemMan.Ins must exist, since each entry's
            // ID is mapped through it.
            if (data == null)
            {
                return;
            }
            DebugIAP("ネイティブに購入情報のセットアップ");
            // Sends two parallel arrays in the same order: each save entry's prefixed store id and
            // its version. Entries for "item01" and "item02" give ids "app.id.item01" and
            // "app.id.item02", with their versions at the same positions.
            NativePlugin.HostingDownloader.SetupNative(
                data.Select(x => ConvertSendProductID( ShopItemMan.Ins.GetProductID(x.ID))).ToArray(),
                data.Select(x => x.Version).ToArray()
            );
        }

        /// <summary>
        /// HostingDownLoad終わった時に呼ばれる
        /// </summary>
        /// <param name="id"></param>
        /// <param name="version"></param>
        /// <param name="count"></param>
        public void OnDownloadingFinish(string id, float version, int count)
        {
            Debug.Log("ダウンロード完了ID:" + id);
            id = ConvertRecvProductID(id); // 難読化中の場合大文字で来る
            Debug.Log("変換後ID:" + id);
            // The version is stored under the content id found from the unprefixed product id, and
            // it is saved before ShopItemMan is updated.
            var data = SaveDataManager.I.GetSaveData<Save.InPurchaseData>();
            var contentID = ShopItemMan.Ins.GetContentID(id);
            data.SetIdWithVersion(contentID, version);

            Debug.Log("コンテンツダウンロード完了 id:" + contentID + ",ver:" + version);

            SaveDataManager.I.SetSaveData<Save.InPurchaseData>(data);
            SaveDataManager.I.Save<Save.InPurchaseData>();


            if (ShopItemMan.Ins != null)
            {
                DebugIAP("ShopItemManに登録が完了いたしました。");

                ShopItemMan.Ins.SetBuyWithProductID(id);
            }

            // A count of zero or less ends the all-download state, which lowers IsAllDownloading.
            if (count <= 0)
            {
                EndAllDownLoad();
            }
        }

        /// <summary>
        /// 購入が終わった時にくる。
        /// </summary>
        public void OnPurchasedFinish()
        {
            Debug.Log("購入完了：ダウンロード開始するものはダウンロードを開始します。");
            // Only raises IsStartDownLoad; no download is started here.
            _IsStartDownLoad = true;
        }

        /// <summary>
        /// 購入完了後にダウンロード開始
        /// </summary>
        public void BeginAllDownLoad()
        {
            // IsAllDownloading is raised only while the native downloader reports contents
            // downloading. Otherwise the call does nothing.
            if (!NativePlugin.HostingDownloader.IsDownloadingContents)
            {
                return;
            }

            Debug.Log("Purchaser:ダウンロード開始しました");
            _IsAllDownloading = true;
        }

        private void EndAllDownLoad()
        {
            Debug.Log("Purchaser:全てのダウンロードが完了しました");
            _IsAllDownloading = false;
        }


        #endregion

        #endregion

        #region  IStoreListener コールバック


        /// <summary>
        /// IAP実行完了
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            Debug.Log("OnInitialized: PASS 初期化成功");

            // Overall Purchasing system, configured with products for this application.
            _StoreController = controller;

            // Store specific subsystem, for accessing device-specific store features.
            _StoreExtensionProvider = extensions;

            // Both references must be stored before IntializedSuccess runs, because IsInitialized
            // has to be true for saving availability and applying the deferred product list.
            IntializedSuccess();
        }

        /// <summary>
        /// IAP実行失敗
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Ends the request as failed. If a timeout already did so, InitalizedFailed returns
            // early.
            InitalizedFailed();
            Debug.Log(("OnInitializeFailed InitializationFailureReason:" + error).Coloring("white"));
        }


        /// <summary>
        /// モバイル版では成功後にこのメソッドが呼ばれる
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // Lowers IsNativeDiaLog first. SuccessCallback then runs and stays attached to
            // _InPurchaseInfo, since it is not cleared.
            FinishBuyProcess();
            var id = args.purchasedProduct.definition.id;
            Debug.Log("購入成功:" + id);

            // 購入成功時の処理を起動する
            if (_InPurchaseInfo != null && _InPurchaseInfo.SuccessCallback != null)
            {
                _InPurchaseInfo.SuccessCallback();
            }

            //　購入したものを購入済み扱いにする。
            id = ConvertRecvProductID(id);
            // ShopItemMan takes the unprefixed id, so a purchase of "app.id.item01" marks "item01"
            // as bought.
            if (ShopItemMan.Ins != null)
            {
                ShopItemMan.Ins.SetBuyWithProductID(id);
            }

            // The native downloader receives the prefixed id, with ANDROID_VERSION as the version
            // and a count of 0, followed by the purchased event.
            var pid = args.purchasedProduct.definition.id;
            NativePlugin.HostingDownloader.OnFinishedDownloadingEvent(pid, ANDROID_VERSION, 0);
            NativePlugin.HostingDownloader.OnFinishedPurchasedEvent();
            // Complete tells Unity IAP that the purchase is fully processed, so it is not
            // delivered to ProcessPurchase again.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// モバイル版では失敗後にこのメソッドが呼ばれる。
        /// </summary>
        /// <param name="product"></param>
        /// <param name="failureReason"></param>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {

            FinishBuyProcess();
            _IsNativeDiaLog = false;

            // Productがない場合にFailedで返すのでその後のハンドリングが必要!
            var str = failureReason.ToString();
            //キャンセル時の処理
            if (str == CANCEL_MESSAGE || str == UNKNOWN_MESSAGE)
            {
                // UserCancelled and Unknown both count as a cancel and reach only CancelCallback,
                // which is not cleared. Every other reason goes through FailPurchase as its enum
                // name.
                if (_InPurchaseInfo != null && _InPurchaseInfo.CancelCallback != null)
                {
                    _InPurchaseInfo.CancelCallback();
                }
            }
            else
            {
                //失敗した場合の処理
                FailPurchase(str);
            }

            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId, failureReason));
        }

        private void StartBuyProcess()
        {
            _IsNativeDiaLog = true;
        }

        private void FinishBuyProcess()
        {
            _IsNativeDiaLog = false;
        }

        /// <summary>
        /// Unity calls this with false on resume, so returning to the app lowers IsNativeDiaLog
        /// even when no purchase callback has arrived.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {

            }
            else
            {
                DebugIAP("NativeDialog = false");
                FinishBuyProcess();
            }
        }

        #endregion

        #region user defined class
        /// <summary>
        /// One entry of CurrentProductList. ProductID holds the prefixed store id and Price the
        /// store's localized price text.
        /// </summary>
        [System.Serializable]
        public class ProductInfo
        {
            public string ProductID;
            public string Price;
        }


        /// <summary>
        /// 購入時に必要な処理を登録するもの.
        /// </summary>
        [System.Serializable]
        public class RequiredInPurchaseInfo
        {
            /// <summary>
            /// The game's unprefixed id; BuyProductID adds the bundle prefix before the store
            /// lookup.
            /// </summary>
            public string ProductID = string.Empty;

            /// <summary>
            /// SuccessCallback and CancelCallback are not cleared after use. FailedCallback is
            /// cleared once FailPurchase has called it.
            /// </summary>
            public System.Action SuccessCallback;
            public System.Action CancelCallback;
            public System.Action<string> FailedCallback;

            public RequiredInPurchaseInfo(string productID, System.Action sCall = null, System.Action cCall = null, System.Action<string> fCall = null)
            {
                ProductID = productID;
                SuccessCallback = sCall;
                CancelCallback = cCall;
                FailedCallback = fCall;
            }
        }

        /// <summary>
        /// リストア時に必要な処理を登録する
        /// </summary>
        [System.Serializable]
        public class ConfirmRestoreInfo
        {
            /// <summary>
            /// Holds an id, a related id and one callback per outcome; the constructor stores each
            /// argument as given.
            /// </summary>
            public string ID = string.Empty;
            public string RelationID = string.Empty;

            public System.Action CanBuyCallback;
            public System.Action CanNotBuyCallback;
            public System.Action CanNotBuyRelationCallback;
            public System.Action<string> FailedCallback;

            public ConfirmRestoreInfo(string id, string relation, System.Action bCall = null, System.Action nCall = null, System.Action rCall = null, System.Action<string> fCall = null)
            {
                ID = id;
                RelationID = relation;
                CanBuyCallback = bCall;
                CanNotBuyCallback = nCall;
                CanNotBuyRelationCallback = rCall;
                FailedCallback = fCall;
            }
        }


        [System.Serializable]
        public class ShopInitInfo
        {
            // 成功した時に起こすアクション
            public System.Action SuccessCallback;

            // 失敗した時に起こすアクション
            public System.Action<string> FailedCallback;


            //　プロダクトリストを取りに行くための情報
            public List<string> ProductList = new List<string>();

            public ShopInitInfo(List<string> productList, System.Action sCall = null, System.Action<string> fCall = null)
            {
                // The given list is stored by reference, not copied, so later changes made by the
                // caller show up here.
                ProductList = productList;
                SuccessCallback = sCall;
                FailedCallback = fCall;
            }
        }

        #endregion
    }
}
