/*
 * Shows an item-detail panel and runs the purchase flow behind it as a singleton state machine
 * that Update advances every frame. Static entry points store the item and its callbacks in
 * instance fields and then switch state. Entering Open enables the canvas and points the corner
 * button at the back callback; entering Close disables the canvas. A purchase runs CheckTier,
 * Open, optional confirmation dialogs, Buy, WaitCanUseIsContentDownload, then BuyDownload, and
 * ends in Init with a completion dialog or back in Open on error or time-out. Setup fills the
 * panel from a Data record built by SetupShop, SetupTelephone or SetupVisit.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using AB;

public partial class UIShopInfo : Singleton<UIShopInfo>
{
    /// <summary>
    /// Display record that Setup reads: Content picks the thumbnail, IsGreenButton or IsRedButton
    /// picks the middle button, IsSubText shows or hides the sub-text block, and the remaining
    /// flags and strings are passed to that block's sections.
    /// </summary>
    public class Data
    {
        public UIDef.ContentType Content;
        public UIDef.Chara Chara;
        public string ImageID;
        public string TitleText;
        public string MainText;
        public bool IsPrice;
        /// <summary>
        /// Defaults to empty because Setup passes PriceText to the category icon even for telephone
        /// and visit records, which never set a price.
        /// </summary>
        public string PriceText = string.Empty;
        public UIDef.VisitationType VisitType;
        public bool IsGreenButton;
        public bool IsRedButton;
        public string ButtonMsg;
        public bool IsSubText;
        public bool IsNotBuyExtend;
        public bool IsHadBuyExtend;
        public bool IsNonBuyerText;
        public bool IsItemDetailText;
        public string DetailTitle;
        public string DetailMainText;
        public bool IsAttentionText;
        public string AttentionText;
    }

    [System.Serializable]
    class StateMachine : global::StateMachine<State>
    {
    }

    /// <summary>
    /// All flow control goes through SetState on this machine, and Update calls UpdateState on it
    /// every frame.
    /// </summary>
    StateMachine _StateMachine = new StateMachine();

    enum State
    {
        /// <summary>
        /// All three callbacks of Init are empty, so it is the idle state the flow returns to after
        /// a finished purchase or a failed tier check.
        /// </summary>
        Init,
        CheckTier,
        Open,
        Buy,
        WaitCanUseIsContentDownload,
        BuyDownload,
        ResourceLoad,
        Close,
        RestoreDialog,
        Restore,
        RestoreDownload,
        RestoreWaitCanUseIsContentDownload,
        RestoreResourceLoad,
        RestoreOk
    }


    /// <summary>
    /// These start as no-op lambdas, so invoking one before an entry point assigns it does nothing
    /// instead of throwing.
    /// </summary>
    System.Action _TierFailedAction = () => { };
    System.Action _OkAction = () => { };
    System.Action _BackAction = () => { };

    UIShopInfoAccessory _accessory;
    UIShopInfoBanner _banner;
    UIShopInfoEpsode _episode;
    UIShopInfoCategoryIcon _category;
    UIShopInfoSubText _subText;

    Text _title;
    Text _infoText;
    Button _playButton;
    Button _buyButton;
    ScrollRect _scrollRect;

    /// <summary>
    /// The item being shown or bought. OpenShop, OpenShopNoCheckTier, SetupTelephone and SetupVisit
    /// set it, and CheckTier, Buy and the EP2 checks read its ProductID and paired ID; SetupVisit
    /// can set it to null.
    /// </summary>
    ShopItemMan.Data _TmpData;

    /// <summary>
    /// LoadData writes these, and the ResourceLoad states poll them each frame to move the progress
    /// bar and to detect the end of loading.
    /// </summary>
    float _LoadRate;
    bool _IsEndLoad;

    /// <summary>
    /// Which owned product CheckBuyInfo found in a restore list: this item, its paired item, or
    /// neither.
    /// </summary>
    enum BuyInfo
    {
        None,
        BuyMine,
        BuyOther,
        NotBuyBoth
    }
    BuyInfo _BuyInfo;

    /// <summary>
    /// When set, a failed tier check skips the switch back to Init.
    /// </summary>
    bool _IsNotReturnInitIfFailed;


    /// <summary>
    /// Replaces only the back callback; the switch to Open enables the canvas and rebinds the
    /// corner button.
    /// </summary>
    public static void Open(System.Action back)
    {
        Ins._BackAction = back;
        Ins._StateMachine.SetState(State.Open, true, true);
    }

    public static void Close()
    {
        Ins._StateMachine.SetState(State.Close, true, true);
    }

    /// <summary>
    /// The fields are stored before any state change because entering CheckTier reads
    /// _TmpData.ProductID. Close hides the panel while tier information downloads, and the panel
    /// reappears only when CheckTier succeeds and switches to Open.
    /// </summary>
    public static void OpenShop(ShopItemMan.Data data, System.Action ok, System.Action failed, System.Action back, bool isNotReturnInitIfFailed = false)
    {
        Ins._TmpData = data;
        Ins._OkAction = ok;
        Ins._BackAction = back;
        Ins._TierFailedAction = failed;
        Ins._IsNotReturnInitIfFailed = isNotReturnInitIfFailed;
        Close();
        Ins._StateMachine.SetState(State.CheckTier, true, true);
    }

    /// <summary>
    /// Skips the tier download and its time-out. The panel is opened first and then filled by
    /// SetupShop, whose middle button runs the question flow below and plays a sound effect.
    /// </summary>
    public static void OpenShopNoCheckTier(ShopItemMan.Data data, System.Action ok, System.Action back)
    {
        Ins._IsNotReturnInitIfFailed = false;
        Ins._TmpData = data;
        Debug.Log("[ErrorFix][UIShopInfo][OpenShopNoCheckTier]" + data.ContentName);
        
        Ins._OkAction = ok;
        UIShopInfo.Open(back);
        Debug.Log("[ErrorFix][UIShopInfo][OpenShopNoCheckTier]endOpen");
        //⇒購入確認ダイアログがきちんと出てきてから質問である旨の吹き出しを出す
        System.Action action = () =>
        {
            if (Ins._StateMachine.CurrentState != State.Open)
            {
                return;
            }

            if (Purchase.Purchaser.Ins.IsNativeDiaLog)
            {
                return;
            }

            Ins.SetBuyOrEpisodeQuestion();
            // SEを再生する
            SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
        };
        Ins.SetupShop(data, action);
        Debug.Log("[ErrorFix][UIShopInfo][OpenShopNoCheckTier]endSetupShop");
    }

    /// <summary>
    /// An episode outside next-episode buy mode gets a confirmation dialog first; any other item
    /// goes straight to the buy or restore decision.
    /// </summary>
    void SetBuyOrEpisodeQuestion()
    {
        bool isQuestion = IsEpisodeQuestion();
        if (isQuestion)
        {
            CreateQuestionDialog();
            return;
        }
        SetBuyOrRestoreOrCreateEP2DialogState();
    }

    //本編EP1の購入予定ですか？ダイアログ作成
    void CreateQuestionDialog()
    {

        // Button 0 continues to the buy or restore decision; button 1 returns to Open, leaving the
        // panel up without buying.
        DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
        events.button0event = () =>{
            SetBuyOrRestoreOrCreateEP2DialogState();
        };
        events.button1event = () =>{
            _StateMachine.SetState(State.Open, true, true);
        };
        DialogSystem.Ins.CreateDialog("dia_2100", events);
    }

    //購入か復元or購入のEP2ダイアログ作成
    void SetBuyOrRestoreOrCreateEP2DialogState()
    {
        // Decision order: with no paired not-bought-together ID go to Buy; for a full pack go to
        // RestoreDialog, which forwards to Buy; if the paired product is not in the local purchase
        // record go to Buy; otherwise ask through the EP2 dialog.
        if (!_TmpData.IsHaveNotBuySameTimeID)
        {
            _StateMachine.SetState(State.Buy, true, true);
            return;
        }
        if (_TmpData.IsFullpack)
        {
            _StateMachine.SetState(State.RestoreDialog, true, true);
            return;
        }
        // Resolves the paired item's product ID so that the local purchase record can be searched
        // for it.
        string otherPID = ShopItemMan.Ins.GetProductID(_TmpData.NotBuySameTimeID);
        bool existLocal = Purchase.Purchaser.Ins.IsExistProductIDFromLocal(otherPID);
        if(!existLocal){
            _StateMachine.SetState(State.Buy, true, true);
            return;
        }
        CreateEP2Dialog();
    }

    //本編EP2の購入予定がダイアログ作成
    void CreateEP2Dialog()
    {
       // Button 0 enters RestoreDialog, which immediately switches to Buy; button 1 returns to
       // Open.
       DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
        events.button0event = () =>{
            _StateMachine.SetState(State.RestoreDialog, true, true);
        };
        events.button1event = () =>{
            _StateMachine.SetState(State.Open, true, true);
        };
        DialogSystem.Ins.CreateDialog("dia_2101", events);
    }
    /// <summary>
    /// True only for episode content while UIMan is not in next-episode buy mode.
    /// </summary>
    bool IsEpisodeQuestion()
    {
        if (UIMan.IsNextEpisodeBuyMode)
        {
            return false;
        }
        if (_TmpData.Content != UIDef.ContentType.Episode)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// DestroyIfHaveInstance runs first so a duplicate instance does not go on to register states.
    /// The child paths must match the panel's hierarchy. SetupState runs before Close so the Close
    /// state's callbacks are registered when Close switches to it and hides the canvas.
    /// </summary>
    void Awake()
    {
        DestroyIfHaveInstance();

        _accessory = this.GetDeepChildComponent<UIShopInfoAccessory>("Thumbnail/AccessoryImage");
        _banner = this.GetDeepChildComponent<UIShopInfoBanner>("Thumbnail/BannerImage");
        _episode = this.GetDeepChildComponent<UIShopInfoEpsode>("Thumbnail/EpsodeImage");
        _category = this.GetDeepChildComponent<UIShopInfoCategoryIcon>("MainText/CategoryIcon");
        _subText = this.GetDeepChildComponent<UIShopInfoSubText>("SubText");
        _title = this.GetDeepChildComponent<Text>("MainText/ItemDetailText/Title/Text");
        _infoText = this.GetDeepChildComponent<Text>("MainText/ItemDetailText/Text");
        _playButton = this.GetDeepChildComponent<Button>("MainText/Button/DialogButton00_Play");
        _buyButton = this.GetDeepChildComponent<Button>("MainText/Button/DialogButton00_Buy");

        SetupState();
        Close();
    }

    void Update()
    {
        _StateMachine.UpdateState();
    }


    /// <summary>
    /// An item that has not been bought goes through the full shop flow. A bought item gets a green
    /// button that runs action, and the panel is filled before Open enables the canvas.
    /// </summary>
    public void SetupTelephone(string id, System.Action action, System.Action ok, System.Action back)
    {
        var data = ShopItemMan.Ins.GetDataFromEtcID(id);
        //非購入ならば、ショップへ
        _TmpData = data;
        bool isBuy = ShopItemMan.Ins.IsBuy(data);
        if (!isBuy)
        {
            // back is passed as both the failure and the back callback, so a failed tier check
            // also runs back.
            OpenShop(data, ok, back, back);
            return;
        }


        var id2 = TelephoneTableMan.Ins.TableDataListIdx[id];
        var d = TelephoneTableMan.Ins.TableDataList[id2];
        UIShopInfo.Data shopInfoData = new UIShopInfo.Data();
        shopInfoData.Chara = MainSystem.CurrentChara;
        shopInfoData.Content = UIDef.ContentType.TelephoneEvent;
        shopInfoData.TitleText = TextReplace.DelecteNewLine(data.ContentName);
        shopInfoData.MainText = TextReplace.ReplaceStr(data.ContentInfo);

        shopInfoData.IsGreenButton = true;
        shopInfoData.ButtonMsg = "電話する";

        Setup(shopInfoData, action);

        Open(back);
    }

    /// <summary>
    /// Fills the panel for a visit but does not open it; the caller must do that. An extra visit
    /// whose extension has not been bought, or a visit with no shop item, shows no detail sections.
    /// A visit not yet bought shows a to-shop link bound to buyAction. A bought normal visit shows
    /// the sub-text block only, and a bought extra visit adds the bought-extension and item-detail
    /// sections.
    /// </summary>
    public void SetupVisit(VisitTableMan.VisitTableData visitData, System.Action action, System.Action <ShopItemMan.Data> buyAction)
    {
        UIShopInfo.Data data = new UIShopInfo.Data();
        data.Chara = UIDef.Chara.Haruto;
        data.Content = UIDef.ToContentType(visitData.Type);
        data.VisitType = UIDef.ToVisitType(visitData.Trend);
        data.TitleText = visitData.Name;
        data.MainText = TextReplace.ReplaceStr(visitData.Text);
        data.IsGreenButton = true;
        data.ButtonMsg = "再生する";
        //特殊訪問で拡張未購入なら説明なし
       if (data.Content == UIDef.ContentType.ExtraVisitation)
        {
            bool isBuy = ShopItemMan.Ins.IsExtendVistFromEtcID(visitData.ID);
            if (!isBuy)
            {
                // This branch returns before _TmpData is assigned, so it keeps whatever item it
                // held before.
                Setup(data, action);
                return;
            }
        }
        // Every branch from here on shows the sub-text block.
        data.IsSubText = true;
        ShopItemMan.Data etcData = ShopItemMan.Ins.GetDataFromEtcID(visitData.ID);
        _TmpData = etcData;
        // With no shop item, the sub-text block is visible but every section flag is still false.
        if (etcData == null)
        {
            Setup(data, action);
            return;
        }
        //非購入なら、購入拡張メッセージを表示
        bool isNotBuy = !ShopItemMan.Ins.IsBuy(etcData);
        if (isNotBuy)
        {
            data.IsNotBuyExtend = true;
            data.IsNonBuyerText = true;
            // The lambda captures etcData, so the to-shop link hands exactly this visit's shop
            // item to buyAction.
            Setup(data, action, () =>
            {
                buyAction.Invoke(etcData);
            });
            return;

        }
        //通常訪問なら以下の説明は不要
        if (data.Content != UIDef.ContentType.ExtraVisitation)
        {
            Setup(data, action);
            return;
        }
        //特殊訪問で購入しているならば、
        //エクステンド購入購入済みメッセージ
        //エクステンド訪問詳細メッセージ
        //を表示
        data.IsHadBuyExtend = true;
        data.IsItemDetailText = true;
        data.DetailTitle = etcData.ContentName;
        data.DetailMainText = etcData.ContentInfo;
        Setup(data, action);
        
    }

    /// <summary>
    /// Builds the buy layout: a red buy button, the store price, sub-text and a warning message.
    /// ImageID is looked up only for accessories, because only the accessory thumbnail uses it.
    /// </summary>
    void SetupShop(ShopItemMan.Data shopData, System.Action action)
    {
        UIShopInfo.Data data = new UIShopInfo.Data();
        Debug.Log("[ErrorFix][0]");
        data.Chara = MainSystem.CurrentChara;
        Debug.Log("[ErrorFix][1]"+data.Chara);
        data.ImageID = shopData.Content == UIDef.ContentType.Accessory ? DreamMan.Ins.GetAcceData(shopData.EtcID).ImageID : string.Empty;
        Debug.Log("[ErrorFix][2]"+data.ImageID);
        data.Content = shopData.Content;
        Debug.Log("[ErrorFix][3]"+data.Content);
        data.VisitType = shopData.VisitType;
        data.TitleText = TextReplace.DelecteNewLine(shopData.ContentName);
        Debug.Log("[ErrorFix][4]" + data.TitleText);
        data.MainText = TextReplace.ReplaceStr(shopData.ContentInfo);
        Debug.Log("[ErrorFix][5]" + data.MainText);

        data.IsPrice = true;
        Debug.Log("[ErrorFix][6]" + data.IsPrice);
        data.PriceText = Purchase.Purchaser.Ins.GetPrice(shopData.ProductID);
        Debug.Log("[ErrorFix][7]" + data.PriceText);
        data.IsRedButton = true;
        Debug.Log("[ErrorFix][8]");
        data.ButtonMsg = "購入する";
        Debug.Log("[ErrorFix][9]");
        data.IsSubText = true;
        Debug.Log("[ErrorFix][10]");
        data.IsAttentionText = true;
        Debug.Log("[ErrorFix][11]");
        data.AttentionText = ShopItemMan.Ins.GetWarningMes(shopData.WarningInfoID);
        Debug.Log("[ErrorFix][13]" + data.AttentionText);

        //購入確認ダイアログの戻るを選択しても  UIShopInfo.State.Openのままなので  ただの変形BackAction毎にチェック
        System.Action roop = () =>
        {
            if (_StateMachine.CurrentState != State.Open)
            {
                return;
            }

            if (Purchase.Purchaser.Ins.IsNativeDiaLog)
            {
                return;
            }

            action.Invoke();
        };
        Setup(data, roop);
    }

    /// <summary>
    /// Registers every state once. Each SetupState method keeps its timers or counters in locals
    /// captured by its lambdas, so each state owns its own copies.
    /// </summary>
    void SetupState()
    {
        _StateMachine.SetStateMachineName(this);

        SetupStateInit();
        SetupStateCheckTier();
        SetupStateOpen();
        SetupStateClose();
        SetupStateBuy();
        SetupStateWaitCanUseIsContentDownload();
        SetupStateBuyDownload();
        SetupStateResourceLoad();
        SetupStateRestore();
        SetupStateRestoreDialog();
        SetupStateRestoreWaitCanUseIsContentDownload();
        SetupStateRestoreDownload();
        SetupStateRestoreResourceLoad();
        SetupStateRestoreOk();
    }

    void SetupStateInit()
    {
        var state = State.Init;
        _StateMachine.Add(state
            , () =>
            {
            }
            , () =>
            {
            }
            , () =>
            {
            }
        );
    }

    /// <summary>
    /// The entry callback requests tier data for this one product, shows a loading dialog and
    /// resets the timers. Each update then checks for success, or for a time-out or reported
    /// failure. The exit callback closes the loading dialog on either outcome.
    /// </summary>
    void SetupStateCheckTier()
    {
        var state = State.CheckTier;
        GameTimer timer = new GameTimer(1f);
        GameTimer failedTimer = new GameTimer(7.5f);
        _StateMachine.Add(state
            , () =>
            {
                List<string> idList = new List<string>();
                idList.Add(_TmpData.ProductID);
                Purchase.Purchaser.Ins.StartTierDownload(idList);
                DialogSystem.Ins.CreateDialog("dia_3000");
                DialogSystem.Ins.OpenLoadingDialog(false);
                timer.ResetTime();
                failedTimer.ResetTime();
            }
            , () =>
            {
                // failedTimer advances by a fixed step on each update, so the time-out is counted
                // in updates rather than in measured time.
                failedTimer.Update(1f);
                if (Purchase.Purchaser.Ins.IsTierDownloadEnd())
                {
                    // Open's entry enables the canvas and rebinds the corner button; SetupShop
                    // then fills the panel, with a middle button that runs the episode question or
                    // buy decision.
                    _StateMachine.SetState(State.Open, true, true);
                    SetupShop(_TmpData, () => SetBuyOrEpisodeQuestion());
                    return;
                }
                if (failedTimer.IsTimeUp() || Purchase.Purchaser.Ins.IsTireFailuer())
                {
                    CreateTierCheckFailuerDialog("購入情報を取得できませんでした。");
                    // The failure callback runs after the failure dialog is created and before the
                    // state returns to Init.
                    _TierFailedAction();
                    if (UIShopInfo.Ins._IsNotReturnInitIfFailed)
                    {
                        return;
                    }
                    _StateMachine.SetState(State.Init, true, true);
                    return;
                }
            }
            , () =>
            {
                DialogSystem.Ins.CloseLoadingDialog();
            }
        );
    }

    /// <summary>
    /// Open's entry rebinds the corner button each time the state is entered. The bound lambda
    /// ignores presses unless the state is still Open and no native store dialog is showing.
    /// </summary>
    void SetupStateOpen()
    {
        var state = State.Open;
        _StateMachine.Add(state
            , () =>
            {
                System.Action back = () =>
                {
                    if (_StateMachine.CurrentState != State.Open)
                    {
                        return;
                    }
                    
                    if (Purchase.Purchaser.Ins.IsNativeDiaLog)
                    {
                        return;
                    }
                   
                    _BackAction();
                };
                CornerButton.Ins.SetAction(back);
                this.GetComponent<Canvas>().enabled = true;
            }
            , () =>
            {
            }
            , () =>
            {

            }
        );
    }

    /// <summary>
    /// The entry callback sends one purchase request for _TmpData. Each result callback first
    /// checks that the state is still Buy, so a result that arrives after the flow has moved on is
    /// dropped. Success waits for downloads to start, cancel returns to Open, and an error shows a
    /// failure dialog and then returns to Open.
    /// </summary>
    void SetupStateBuy()
    {
        var state = State.Buy;
        _StateMachine.Add(state
            , () =>
            {
                System.Action okAction = () =>
                {
                    if (_StateMachine.CurrentState != State.Buy)
                    {
                        return;
                    }
                    _StateMachine.SetState(State.WaitCanUseIsContentDownload, true, true);
                };
                System.Action backAction = () =>
                {
                    if (_StateMachine.CurrentState != State.Buy)
                    {
                        return;
                    }
                    _StateMachine.SetState(State.Open, true, true);
                };
                System.Action<string> errorAction = (error) =>
                {
                    if (_StateMachine.CurrentState != State.Buy)
                    {
                        return;
                    }
                    CreateBuyFailuerDialog(error);
                    _StateMachine.SetState(State.Open, true, true);
                };
                Purchase.Purchaser.RequiredInPurchaseInfo purchaseInfo = new Purchase.Purchaser.RequiredInPurchaseInfo(_TmpData.ProductID, okAction, backAction, errorAction);
                Purchase.Purchaser.Ins.BuyProductID(purchaseInfo);
            }
            , () =>
            {
            }
            , () =>
            {
            }
        );
    }

    /// <summary>
    /// Polls the purchaser on each update and moves to BuyDownload once it reports that downloading
    /// has started.
    /// </summary>
    void SetupStateWaitCanUseIsContentDownload()
    {
        var state = State.WaitCanUseIsContentDownload;
        _StateMachine.Add(state
            , () =>
            {
            }
            , () =>
            {

                if (Purchase.Purchaser.Ins.IsStartDownLoad)
                {
                    _StateMachine.SetState(State.BuyDownload, true, true);
                }
            }
            , () =>
            {
            }
        );
    }

    /// <summary>
    /// The bar shows the smaller of the real progress and the fill rate of timer. For example, real
    /// progress 0.9 with the timer at 0.4 shows 0.4. The purchase completes only when downloading
    /// has stopped and timer has run out. failuerTimer measures a stall: it advances only on
    /// updates where progress is unchanged.
    /// </summary>
    void SetupStateBuyDownload()
    {
        var state = State.BuyDownload;
        // The last progress value seen. It is not reset on entry, so a re-entered download starts
        // by comparing against the previous run's final value.
        float tmpProgressTime = 0f;
        GameTimer timer = new GameTimer(1f);
        GameTimer failuerTimer = new GameTimer(25f);
        _StateMachine.Add(state
            , () =>
            {
                DialogSystem.Ins.CreateDialog("dia_3001");
                DialogSystem.Ins.OpenLoadingDialog(true);
                DialogSystem.Ins.SetProgress(0f);

                Purchase.Purchaser.Ins.BeginAllDownLoad();
                timer.ResetTime();
                failuerTimer.ResetTime();
            }
            , () =>
            {
                timer.Update(1f);
                float per = NativePlugin.HostingDownloader.GetDownloadProgress();
                float dispPer = Mathf.Min(per, timer.ClampTimeRate);
                DialogSystem.Ins.SetProgress(dispPer);
                // An exact float comparison: any change in progress, however small, resets the
                // stall timer.
                if (tmpProgressTime == per)
                {
                    failuerTimer.Update(1f);
                }
                else
                {
                    tmpProgressTime = per;
                    failuerTimer.ResetTime();
                }
                // The completion dialog runs _OkAction from either of its buttons, and the state
                // returns to Init.
                if (!Purchase.Purchaser.Ins.IsAllDownloading && timer.IsTimeUp())
                {
                    DialogSystem.Ins.CloseLoadingDialog();
                    CreateBuyEndDialog();
                    _StateMachine.SetState(State.Init, true, true);
                    return;
                }
                if (failuerTimer.IsTimeUp())
                {
                    // The time-out dialog offers a retry that re-enters BuyDownload, restarting
                    // the download and both timers, or a return to Open.
                    CreateTimeOutDialog("15秒間通信しましたがタイムアウトしてしまいました");
                    DialogSystem.Ins.CloseLoadingDialog();
                    _StateMachine.SetState(State.Open, true, true);
                    return;
                }
                return;
            }
            , () =>
            {
            }
        );
    }

    /// <summary>
    /// Resource loading fills the last fifth of the bar: 0.8 + _LoadRate * 0.2, so a _LoadRate of
    /// 0.5 shows 0.9. Leaving the state closes the loading dialog.
    /// </summary>
    void SetupStateResourceLoad()
    {
        var state = State.ResourceLoad;
        _StateMachine.Add(state
            , () =>
            {
                AssetMediator.ResetResourceList();
                StartCoroutine(LoadData());
            }
            , () =>
            {
                DialogSystem.Ins.SetProgress(0.8f + _LoadRate * 0.2f);
                if (_IsEndLoad)
                {
                    CreateBuyEndDialog();
                    _StateMachine.SetState(State.Init, true, true);
                }
            }
            , () =>
            {
                DialogSystem.Ins.CloseLoadingDialog();
            }
        );
    }

    /// <summary>
    /// Only the Canvas component is disabled. The GameObject stays active, so Update keeps
    /// advancing the state machine while the panel is hidden.
    /// </summary>
    void SetupStateClose()
    {
        var state = State.Close;
        _StateMachine.Add(state
            , () =>
            {
                this.GetComponent<Canvas>().enabled = false;
            }
            , () =>
            {
            }
            , () =>
            {

            }
        );
    }

    /// <summary>
    /// Entry switches straight on to Buy, so this state never stays current past its entry
    /// callback.
    /// </summary>
    void SetupStateRestoreDialog()
    {
        var state = State.RestoreDialog;
        _StateMachine.Add(state
            , () =>
            {
                _StateMachine.SetState(State.Buy, true, true);
            }
            , () =>
            {
            }
            , () =>
            {

            }
        );
}

    /// <summary>
    /// count is reset on entry, so the state moves on at its second update after each entry.
    /// </summary>
    void SetupStateRestore()
    {
        var state = State.Restore;
        int count = 0;
        _StateMachine.Add(state
            , () =>
            {
                DialogSystem.Ins.CreateDialog("dia_3000");
                DialogSystem.Ins.OpenLoadingDialog(false);
                count = 0;
            }
            , () =>
            {
                count += 1;
                if (count == 2)
                {
                    _StateMachine.SetState(State.RestoreWaitCanUseIsContentDownload, true, true);
                }
            }
            , () =>
            {
                DialogSystem.Ins.CloseLoadingDialog();
            }
        );
    }

    /// <summary>
    /// The item's own product is checked first, so it wins if both products appear in the list.
    /// Example: list {A, B}, item A paired with B gives BuyMine; list {B} gives BuyOther; an empty
    /// list gives NotBuyBoth.
    /// </summary>
    BuyInfo CheckBuyInfo(ShopItemMan.Data data, System.Collections.Generic.List<string> restoreProductIDList)
    {
        Debug.Log("[UIShopInfo][CheckBuyInfo][productID]" + data.ProductID);
        bool isBuy = restoreProductIDList.Any(productID=> productID == data.ProductID);

        if (isBuy)
        {
            return BuyInfo.BuyMine;
        }
        Debug.Log("[UIShopInfo][CheckBuyInfo][otherID]" + data.NotBuySameTimeID);
        string otherProductID = ShopItemMan.Ins.GetProductID(data.NotBuySameTimeID);
        Debug.Log("[UIShopInfo][CheckBuyInfo][otherProductID]" + otherProductID);
        bool isBuyOther = restoreProductIDList.Any(productID=> productID == otherProductID);

        if (isBuyOther)
        {
            return BuyInfo.BuyOther;
        }

        return BuyInfo.NotBuyBoth;
    }


    /// <summary>
    /// Same polling as WaitCanUseIsContentDownload, but it continues the restore chain into
    /// RestoreDownload.
    /// </summary>
    void SetupStateRestoreWaitCanUseIsContentDownload()
    {
        var state = State.RestoreWaitCanUseIsContentDownload;
        _StateMachine.Add(state
            , () =>
            {
            }
            , () =>
            {

                if (Purchase.Purchaser.Ins.IsStartDownLoad)
                {
                    _StateMachine.SetState(State.RestoreDownload, true, true);
                }
            }
            , () =>
            {
            }
        );
    }

    /// <summary>
    /// Download progress fills the first 80% of the bar (per * 0.8), and RestoreResourceLoad fills
    /// the rest. The finish check needs at least three updates and downloading no longer running.
    /// BuyMine and BuyOther continue to resource loading; with neither bought, the loading dialog
    /// closes and the flow falls back to a normal purchase.
    /// </summary>
    void SetupStateRestoreDownload()
    {
        var state = State.RestoreDownload;
        int count = 0;
        _StateMachine.Add(state
            , () =>
            {
                DialogSystem.Ins.CreateDialog("dia_3001");
                DialogSystem.Ins.OpenLoadingDialog(true);
                DialogSystem.Ins.SetProgress(0.8f);

                Purchase.Purchaser.Ins.BeginAllDownLoad();
                count = 0;
            }
            , () =>
            {
                count += 1;
                float per = NativePlugin.HostingDownloader.GetDownloadProgress();
                DialogSystem.Ins.SetProgress(per * 0.8f);

                if (!Purchase.Purchaser.Ins.IsAllDownloading && count > 2)
                {
                    Debug.Log("======[EP2 or FullPack][Start]=====");
                    Debug.Log("ContentName : " + _TmpData.ContentName);
                    Debug.Log("NotBuySameTimeID : " + _TmpData.NotBuySameTimeID);
                    Debug.Log("BuyInfo : " + _BuyInfo.ToString());

                    if (_BuyInfo == BuyInfo.BuyMine)
                    {
                        Debug.Log("IsBuy this");
                        _StateMachine.SetState(State.RestoreResourceLoad, true, true);
                        return;
                    }
                    if (_BuyInfo == BuyInfo.BuyOther)
                    {
                        Debug.Log("IsBuy other");
                        _StateMachine.SetState(State.RestoreResourceLoad, true, true);
                        return;
                    }
                    Debug.Log("Is not Buy both");
                    DialogSystem.Ins.CloseLoadingDialog();
                    _StateMachine.SetState(State.Buy, true, true);
                }
            }
            , () =>
            {
                Debug.Log("======[EP2 or FullPack][End]=====");
            }
        );

    }

    /// <summary>
    /// Uses the same 0.8 to 1.0 bar mapping as ResourceLoad, but continues to RestoreOk instead of
    /// showing the buy-end dialog.
    /// </summary>
    void SetupStateRestoreResourceLoad()
    {
        var state = State.RestoreResourceLoad;
        _StateMachine.Add(state
            , () =>
            {
                AssetMediator.ResetResourceList();
                StartCoroutine(LoadData());
            }
            , () =>
            {
                DialogSystem.Ins.SetProgress(0.8f + _LoadRate * 0.2f);
                if (_IsEndLoad)
                {
                    _StateMachine.SetState(State.RestoreOk, true, true);
                }
            }
            , () =>
            {
                DialogSystem.Ins.CloseLoadingDialog();
            }
        );
    }

    /// <summary>
    /// Picks the result dialog from _BuyInfo. Its confirm button runs _OkAction and then closes the
    /// panel. With neither product bought, the state switches to Buy instead.
    /// </summary>
    void SetupStateRestoreOk()
    {
        var state = State.RestoreOk;
        _StateMachine.Add(state
            , () =>
            {
                DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
                events.button0event = () =>
                {
                    _OkAction();
                    _StateMachine.SetState(State.Close, true, true);
                };

                if (_BuyInfo == BuyInfo.BuyMine)
                {
                    DialogSystem.Ins.CreateDialog("dia_0010", events);
                    return;
                }
                if (_BuyInfo == BuyInfo.BuyOther)
                {
                    DialogSystem.Ins.CreateDialog("dia_0012", events);
                    return;
                }
                _StateMachine.SetState(State.Buy, true, true);

            }
            , () =>
            {
            }
            , () =>
            {
            }
        );
    }


    /// <summary>
    /// Runs three loaders one after another, each yielding one frame per wait. The second and third
    /// phases map their loader's rate into 0.33 to 0.66 and 0.66 to 0.99; for example, the NPC
    /// loader at 0.5 gives 0.495. _IsEndLoad is cleared at the start and set only after the
    /// optional visit animation reinit and _LoadRate = 1, so the polling states see completion only
    /// once everything is done.
    /// </summary>
    IEnumerator LoadData()
    {
        _IsEndLoad = false;
        _LoadRate = 0f;
        ResourceManager.StartLoad();
        while (!ResourceManager.IsEndLoad)
        {
            _LoadRate = 0.33f * UINpcResourceManager.LoadRate;
            yield return 0;
        }
        UINpcResourceManager.StartLoad();
        while (!UINpcResourceManager.IsEndLoad)
        {
            _LoadRate = 0.33f + 0.33f * UINpcResourceManager.LoadRate;
            yield return 0;
        }
        AnimationLoader.StartLoad();
        while (!AnimationLoader.IsEndLoad)
        {
            _LoadRate = 0.66f + 0.33f * AnimationLoader.LoadRate;
            yield return 0;
        }
        if (UIMan.IsBuyExtentionInVisit)
        {
            VisitController.Ins.ReinitAnimationFromSHOP();
        }
        _LoadRate = 1f;
        _IsEndLoad = true;
    }

    /// <summary>
    /// The three thumbnails are mutually exclusive. If both button flags were set, the red button
    /// would win, because its block runs second and hides the play button. RemoveAllListeners keeps
    /// listeners from piling up across repeated Setup calls. The sub-text sections are configured
    /// only when the block is visible.
    /// </summary>
    void Setup(UIShopInfo.Data data, System.Action middleButtonAction = null, System.Action bottomButtonAction = null)
    {
        if (data.Content == UIDef.ContentType.Accessory)
        {
            _accessory.gameObject.SetActive(true);
            _accessory.SetupImage(data.ImageID);
            _episode.gameObject.SetActive(false);
            _banner.gameObject.SetActive(false);
        }
        else if (data.Content == UIDef.ContentType.Episode)
        {
            _episode.gameObject.SetActive(true);
            _episode.SetupEpsode(data.Chara);
            _accessory.gameObject.SetActive(false);
            _banner.gameObject.SetActive(false);
        }
        else
        {
            _banner.gameObject.SetActive(true);
            _banner.SetupBanner(data.Chara, data.Content);
            _episode.gameObject.SetActive(false);
            _accessory.gameObject.SetActive(false);
        }
        _title.text = data.TitleText;
        _infoText.text = data.MainText;
        var price = data.IsPrice ? data.PriceText : string.Empty;
        var categoryType = UIDef.ToIconType(data.VisitType);
        _category.SetupCategory(data.PriceText, categoryType);

        if (data.IsGreenButton)
        {
            _playButton.gameObject.SetActive(true);
            _playButton.onClick.RemoveAllListeners();
            _playButton.onClick.AddListener(() =>
            {
                middleButtonAction();
            });
            _playButton.GetComponentInChildren<Text>().text = data.ButtonMsg;
            _buyButton.gameObject.SetActive(false);
        }
        if (data.IsRedButton)
        {
            _buyButton.gameObject.SetActive(true);
            _buyButton.onClick.RemoveAllListeners();
            _buyButton.onClick.AddListener(() =>
            {
                middleButtonAction();
            });
            _buyButton.GetComponentInChildren<Text>().text = data.ButtonMsg;
            _playButton.gameObject.SetActive(false);
        }

        _subText.gameObject.SetActive(data.IsSubText);
        if (data.IsSubText)
        {
            _subText.SetupAttention(data.IsAttentionText, data.AttentionText);
            _subText.SetupToShop(data.IsNonBuyerText, bottomButtonAction);
            _subText.SetupExtend(data.IsNotBuyExtend, data.IsHadBuyExtend);
            _subText.SetupItemDetail(data.IsItemDetailText, data.DetailTitle, data.DetailMainText);
        }
    }

    /// <summary>
    /// Both the confirm and cancel buttons run _OkAction, so dismissing the dialog either way
    /// counts as a completed purchase.
    /// </summary>
    void CreateBuyEndDialog()
    {
        DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
        events.button0event = () =>
        {
            _OkAction();
        };
        events.buttonCancel = () =>
        {
            _OkAction();
        };

        DialogSystem.Ins.CreateDialog("dia_0008", events);
    }

    void CreateTierCheckFailuerDialog(string error)
    {
        DialogSystem.Ins.CreateDialog("dia_0004");
    }

    /// <summary>
    /// Button 0 re-enters BuyDownload, whose entry restarts the download and both timers. Button 1
    /// queues the rebuy dialog and returns to Open.
    /// </summary>
    void CreateTimeOutDialog(string error)
    {
        DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
        events.button0event = () =>
        {
            _StateMachine.SetState(State.BuyDownload, true, true);
        };
        events.button1event = () =>
        {
            CreateReBuyDialog();
            _StateMachine.SetState(State.Open, true, true);
        };

        DialogSystem.Ins.CreateDialog("dia_3002", events);
    }

    /// <summary>
    /// The dialog's only handled button returns the state to Open.
    /// </summary>
    void CreateReBuyDialog()
    {
        DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
        events.button0event = () =>
        {
            _StateMachine.SetState(State.Open, true, true);
        };

        DialogSystem.Ins.CreateDialog("dia_3003", events);
    }

    void CreateBuyFailuerDialog(string error)
    {
        DialogSystem.Ins.CreateDialog("dia_0009");
    }


}
