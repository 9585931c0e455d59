/// <summary>
/// Sound管理情報
/// </summary>
public static class SoundDefine {

	//==============================================================
	// 再生情報
	//==============================================================
	/// <summary>
	/// サウンドID BGM
	/// </summary>
	public enum BGMList{
		//基本
		BGM_ALLSTOP                            =  0,              //全BGM停止
		//マイルーム
		BGM_MYROOM_PLAY                        =  2,              //BGM_マイルーム再生
		/// <summary>
		/// Every member has an explicit value, so adding or moving a member never renumbers the
		/// others. BGM_ALLSTOP is 0, so an unset BGMList field means stop all.
		/// </summary>
		BGM_MYROOM_STOP                        =  3,              //BGM_マイルーム停止
		BGM_MYROOM_STOP_QUICK                  =  4,              //BGM_マイルーム停止_quick
		//タイトル
		BGM_TITLE_PLAY                         =  5,              //BGM_タイトル再生
		/// <summary>
		/// The gap between a play ID and its stop ID varies (2→3 above, 5→9 here), so a stop ID
		/// cannot be computed from its play ID.
		/// </summary>
		BGM_TITLE_STOP                         =  9,              //BGM_タイトル停止
		//ミニゲーム
		BGM_MINIGAME_PLAY                      =  11,             //BGM_ミニゲーム再生
		BGM_MINIGAME_STOP                      =  15,             //BGM_ミニゲーム停止
		//隠された真実
		BGM_HIDDENTRUTH_PLAY                   =  17,             //BGM_隠された真実_再生
		BGM_HIDDENTRUTH_STOP                   =  21,             //BGM_隠された真実_停止
		/// <summary>
		/// The long variant is its own play/stop pair, 23 and 30, separate from 17 and 21.
		/// </summary>
		BGM_HIDDENTRUTH_LONG_PLAY              =  23,             //BGM_隠された真実_ロング_再生
		BGM_HIDDENTRUTH_LONG_STOP              =  30,             //BGM_隠された真実_ロング_停止
		// 記憶
		BGM_MEMORIES_PLAY                      =  32,             //BGM_記憶_再生
		BGM_MEMORIES_STOP                      =  33,             //BGM_記憶_停止
		// 不穏
		BGM_DISTURBING_PLAY                    =  35,             //BGM_不穏_再生
		BGM_DISTURBING_STOP                    =  36,             //BGM_不穏_停止
		// 痛み・甘め
		BGM_PAINFULSWEET_LIGHT_PLAY            =  38,             //BGM_痛み・甘め_再生
		BGM_PAINFULSWEET_LIGHT_STOP            =  43,             //BGM_痛み・甘め_停止
		BGM_PAINFULSWEET_DEEP_PLAY             =  45,             //BGM_痛み・甘め)深_再生
		BGM_PAINFULSWEET_DEEP_STOP             =  46,             //BGM_痛み・甘め_深_停止
		// 痛み・苦め
		BGM_PAINFULSAD_PLAY                    =  48,             //BGM_痛み・苦め_再生
		BGM_PAINFULSAD_STOP                    =  49,             //BGM_痛み・苦め_停止
		// 痛み・優し目
		BGM_PAINFULGENTLY_PLAY                 =  51,             //BGM_痛み・優し目_再生
		BGM_PAINFULGENTLY_STOP                 =  52,             //BGM_痛み・優し目_停止
		// 痛み・不穏目
		BGM_PAINFULANXIETY_PLAY                =  54,             //BGM_痛み・不安目_再生
		BGM_PAINFULANXIETY_STOP                =  55,             //BGM_痛み・不穏目_停止
		// 優しい痛み
		BGM_ENDINGTHEME_PLAY                   =  57,             //BGM_優しい痛み_再生
		BGM_ENDINGTHEME_STOP                   =  58,             //BGM_優しい痛み_停止
		// ミニゲーム_FEVER
		BGM_MINIGAME_FEVER_PLAY                =  63,             //BGM_ミニゲーム_FEVER_再生
		BGM_MINIGAME_FEVER_STOP                =  64,             //BGM_ミニゲーム_FEVER_停止

		//////////////ハルト/////////////////////
		//ハルトメニュー
		BGM_HOMEMENU_PLAY                      =  90,             //BGM_ハルトメニュー_再生
		BGM_HOMEMENU_STOP                      =  91,             //BGM_ハルトメニュー_停止
		BGM_HOMEMENU_STOP_QUICK                =  92,             //BGM_ハルトメニュー_停止_quick
		//ED
		BGM_EDTHEME_PLAY                       =  93,             //BGM_ED_再生
		BGM_EDTHEME_STOP                       =  94,             //BGM_ED_停止

		//////////////アオイ/////////////////////
		//アオイメニュー
		BGM_AOITHEME_1_PLAY                    =  96,             //アオイ1_再生
		BGM_AOITHEME_1_STOP                    =  97,             //アオイ1_停止
		BGM_AOITHEME_2_PLAY                    =  99,             //アオイ2_再生
		BGM_AOITHEME_2_STOP                    =  100,            //アオイ2_停止
		BGM_AOITHEME_3_PLAY                    =  102,            //アオイ3_再生
		BGM_AOITHEME_3_STOP                    =  103,            //アオイ3_停止

	};

    /// <summary>
    /// サウンドID SE
    /// </summary>
    public enum SEList
    {
        //基本
        SE_ALLSTOP = 0,                    //全SE停止

        //環境音////////////////////////////////////
        //マイルーム(虫の声)
        ENV_MYROOM_PLAY = 11,             //ENV_マイルーム再生
        /// <summary>
        /// SEList numbers overlap BGMList numbers (11 is ENV_MYROOM_PLAY here and BGM_MINIGAME_PLAY
        /// there), so an ID means nothing without its list. SE_ALLSTOP is also 0, so an unset
        /// SEList field means stop all.
        /// </summary>
        ENV_MYROOM_STOP = 12,             //ENV_マイルーム停止

        //森(森ノ音)
        ENV_WOODED_PLAY = 16,             //ENV_森再生
        ENV_WOODED_STOP = 17,             //ENV_森停止

        //カフェテリア(和　生活音　天井)
        ENV_CAFETERIA_PLAY = 21,             //ENV_カフェテリア再生
        ENV_CAFETERIA_STOP = 22,             //ENV_カフェテリア停止

        //ショップ(子供の声,店内BGM,人)
        ENV_SHOP_PLAY = 26,             //ENV_ショップ再生
        ENV_SHOP_STOP = 27,             //ENV_ショップ停止

        //カフェ(機会音　天井)
        ENV_CAFE_PLAY = 31,             //ENV_カフェ再生
        ENV_CAFE_STOP = 32,             //ENV_カフェ停止

        //モニタ・ハルト(モニターの音朝)
        ENV_MONITOR_MORNING_PLAY = 36,             //ENV_モニターの音_朝 再生
        ENV_MONITOR_MORNING_STOP = 37,             //ENV_モニターの音_朝 停止

        //モニタ・アオイ(モニターの音夜)
        ENV_MONITOR_NIGHT_PLAY = 38,             //ENV_モニターの音_夜 再生
        ENV_MONITOR_NIGHT_STOP = 39,             //ENV_モニターの音_夜 停止

        //図書館(図書館の空調)
        ENV_LIBRAYY_PLAY = 41,             //ENV_図書館 再生
        ENV_LIBRARY_STOP = 42,             //ENV_図書館 停止

        //海(波)
        ENV_BEACH_PLAY = 46,             //ENV_海 再生
        ENV_BEACH_STOP = 47,             //ENV_海 停止

        //洞窟(洞窟)
        ENV_CAVE_PLAY = 51,             //ENV_洞窟 再生
        ENV_CAVE_STOP = 52,             //ENV_洞窟 停止

        //病室(生活音)
        ENV_WARD_PLAY = 56,             //ENV_病室 再生
        ENV_WARD_STOP = 57,             //ENV_病室 停止

        //温室(草原)
        ENV_GREENHOUSE_PLAY = 61,             //ENV_温室 再生
        ENV_GREENHOUSE_STOP = 62,             //ENV_温室 停止

        //風(音風)
        ENV_WINDCAPE_PLAY = 66,             //ENV_風 再生
        ENV_WINDCAPE_STOP = 67,             //ENV_風 停止

        //訪問用紙ON(古い機械)
        ENV_VISITROOM_PLAY = 71,             //ENV_訪問オン 再生
        ENV_VISITROOM_STOP = 72,             //ENV_訪問オン 停止



        //環境演出////////////////////////////////////

        //雨音
        SE_RAIN_PLAY = 76,             //SE_雨音_再生
        /// <summary>
        /// Rain, shower rain and hornet each have a third member numbered between play and stop
        /// (77, 110, 169).
        /// </summary>
        SE_RAIN_CRTL = 77,             //SE_雨音_調整
        SE_RAIN_STOP = 78,             //SE_雨音_停止

        //ドアノック
        SE_DOOR_KNOCH = 81,             //SE_ドアノック

        //ドア　ドアを閉める
        SE_DOOR_CLOSE = 82,             //SE_ドア閉める

        //アオイの心拍数
        SE_HEARTSOUND = 83,             //SE_アオイの心拍数

        //ハルトの寝息
        SE_SLEEPBREATH = 87,             //SE_ハルトの寝息

        //新規訪問　雷
        SE_THUNDERBOLT = 91,             //SE_雷
        SE_THUNDERCLOUD = 92,             //SE_雷雲

        //階段降りる　
        SE_HIT_FOREHEAD = 96,             //SE_ヒットおでこ
        SE_FALL_DOWN = 97,             //SE_落ちる音
        SE_FOOTSTEPS = 98,             //SE_足音

        //専用演出　ひびく音
        SE_GLASS_CONCON = 99,             //SE_グラスこんこん
        SE_GLASS_TONTON = 100,             //SE_グラストントン
        SE_GLASS_RUB = 101,
        SE_CLOTH = 102,    //SE_布系
        SE_STANDUP = 103,    //SE_立ち上がる
        SE_STOMACHSOUND = 104,    //SE_お腹の音



        //専用演出２　時計
        SE_CLOCK_PLAY = 105,    //SE_時計再生
        SE_CLOCK_STOP = 106,    //SE_時計停止

        //ドアをノックしてドアを開ける
        SE_SHOWERRAIN_PLAY = 109,    //SE_シャワー雨音再生
        SE_SHOWERRAIN_CTRL = 110,    //SE_シャワー雨音調整
        SE_SHOWERRAIN_STOP = 111,    //SE_シャワー雨音停止


        /// <summary>
        /// Members from here on that have no stop partner are single IDs with nothing to end them.
        /// </summary>
        SE_SHUTTER = 113,    //SE_シャッター


        SE_CAT = 114,    //SE_猫の声
        SE_DOG = 115,    //SE_オデ
        SE_BIRD = 116,    //SE_鳥の鳴き声
        SE_VIBE = 117,    //SE_バイブ


        SE_DOORBELL = 118,    //SE_ドアベル


        SE_CHICKEN = 119,    //SE_鶏


        SE_CHICK = 120,    //SE_雛たち   ?　 

        SE_DROPBOOKLET = 121,    //SE_パンフ

        SE_BAT = 122,    //SE_バット系　　

        SE_BUSH = 123,    //SE_草むら　　　　?　

        SE_CLOW_CRIES = 124,    //SE_カラス１　　　　?

        SE_CLOW_HUM = 125,    //SE_カラス２　　　　?

        SE_GUST = 126,    //SE_ガストリングス　　　

        SE_CHIME = 130,    //SE_ウィンドチャイム　　　　?



        //専用演出３　電話

        SE_CALLPHONE_PLAY = 134,//SE_電話　鳴り続ける系
        /// <summary>
        /// The phone pair is 134/135, and the disconnect sound skips ahead to 138.
        /// </summary>
        SE_CALLPHONE_STOP = 135,//　　　  非続ける系

        SE_PHONE_DISCONNECT = 138,//SE_切れた音


        //専用演出４　森の中
        //ドアをノックしてドアを開ける
        SE_WOODDOOR_KNOCH = 139,    //SE_木のドアノック
        SE_WOODDOOR_CLOSE = 140,    //SE_木のドア閉める



        SE_DIG = 141,    //SE_穴掘る


        SE_BREAK_BRANCHWOOD = 142,    //SE_ぽきっと折れた音

        SE_BIRD_TAKEOFF = 143,    //SE_鳥飛んちゃった　　　　　　　?　

        SE_FOOTSTEPS_ROOMOUT = 144,    //SE_足音_部屋外

        //専用演出５　地下通路取りなさい

        SE_FAUCET_TWIST = 145,    //SE_ねじの音
        SE_FAUCET_WATER_PLAY = 146,    //SE_蛇口水_再生
        SE_FAUCET_WATER_STOP = 147,    //SE_蛇口水_停止　　　　　　?

        //専用演出６　転落

        SE_SHOWER_PLAY = 150,    //SE_シャワー再生
        SE_SHOWER_STOP = 151,    //SE_シャワー停止





        // 携帯が鳴ったらドアをノックする

        SE_DOOR_OPEN = 154,    //SE_ドア開ける


        //訪問アオイのソナー　ドア->のぞき穴->ドア->ソナー
        SE_VISITROOM_TURNON = 155,    //SE_訪問オン


        SE_GLASS_PALM = 157,    //SE_グラス叩く　　　　　　　　?

        SE_GLASS_FIST = 158,    //SE_グラス殴る　　　　　　　　?　　　　　　


        //遊園地
        SE_COASTER_CLIMB_PLAY = 159,    //SE_ジェットコースター登る
        SE_COASTER_CLIMB_STOP = 160,    //SE_ジェットコースター登る停止

        SE_COASTER_FALL = 161,    //SE_ジェット落ちる

        SE_HAUNTED_PLAY = 162,    //SE_お化け屋敷_再生
        SE_HAUNTED_STOP = 163,    //SE_お化け屋敷_停止　　　　　　　?

        SE_MERRYGOROUND_PLAY = 164,    //SE_メリーゴーランド_再生
        SE_MERRYGOROUND_STOP = 165,    //SE_メリーゴーランド_停止　　　　?

        SE_DESK_HIT = 166,    //SE_机叩く　　　　　　　　?

        SE_GLASS_TOUCHES = 167,    //SE_グラスタッチ　　　　　　　　?

        //新規訪問　スズメバチ
        SE_HORNET_PLAY = 168,    //SE_スズメバチ_再生
        SE_HORNET_CTRL = 169,    //SE_スズメバチ_調整
        SE_HORNET_STOP = 170,    //SE_スズメバチ_停止







        //UI//////////////////////
        UI_CLEARJINGLE = 174,    //UI_クリアジングル 　?

        UI_MONITOR_CAMERA = 177,    //UI_モニタカメラ


        /// <summary>
        /// UI numbering jumps from 177 to 196. No member uses the values between.
        /// </summary>
        UI_MINIGAME_TOUCHGOOD = 196,    //UI_ミニゲームタッチ_良
        UI_MINIGAME_TOUCHNORMAL = 197,    //UI_ミニゲームタッチ_普通
        UI_MINIGAME_TOUCHBAD = 198,    //UI_ミニゲームタッチ_悪



        UI_SABOCHAN_VOICELOW = 199,    //UI_サボちゃんのボイス2　　　　?_


        UI_MENUBEEP = 200,    //UI_メニュービープ


        UI_GET = 201,    //UI_get


        UI_SABOT_OPENCLOSE = 202,    //UI_サボティーニの開閉


        UI_SABOCHAN_VOICE = 203,    //UI_サボちゃんのボイス

        UI_SABOCHAN_BOYOYON = 204,    //UI_サボちゃんのボヨヨーン


        UI_TEXTSKIP = 206,    //UI_テキストスキップ


        UI_TOPICLIST = 207,    //UI_話題リスト　　　　　　　　　?

        UI_MESSAGE_SENDRECEIVE = 208,    //UI_メッセージ送受信　　　　　　　　?　

        UI_MINIGAME_START = 209,    //UI_ミニゲームスタート　　　　　　　　?

        UI_MINIGAME_CLEAR = 210,    //UI_ミニゲームクリア

        UI_MINIGAME_BEEP = 211,    //UI_ミニゲームビープ


        UI_VISIT_COMP = 212,    //UI_訪問完了


        UI_VISIT_INPUTREADY = 213,    //UI_訪問入力準備


        UI_OK = 214,    //UI_OK


        UI_TIMEPASS_PLAY = 215,    //UI_経過時間_再生
        /// <summary>
        /// This is declared above 216–218 but valued 222, so declaration order differs from numeric
        /// order. Enum.GetValues returns numeric order.
        /// </summary>
        UI_TIMEPASS_STOP = 222,    //UI_経過時間_停止

        /// <summary>
        /// 216 to 218 fill the numbers below UI_TIMEPASS_STOP, and the list resumes at 223.
        /// </summary>
        UI_GLASSTAP = 216,    //UI_グラスタップ


        UI_CANCEL = 217,    //UI_キャンセル

        UI_SABOT_SLIDE = 218,    //UI_サボティーニをスライド



        UI_MINIGAME_STARTBONUS = 223,   //UI_ミニゲームスタート_ボーナス
        UI_MINIGAME_GAMEOVER = 224,   //UI_ミニゲームゲームオーバー
        UI_MINIGAME_EXCELLENT = 225,   //UI_ミニゲームエクセレント
        UI_MINIGAME_BONUSTOUCH = 226,   //UI_ミニゲームボーナスタッチ
        UI_MINIGAME_CLEARGAUGE_SUB = 227,   //UI_ミニゲームクリアゲージ_減少
        UI_MINIGAME_TOUCHGAUGE_ADD = 228,   //UI_ミニゲームタッチゲージ_増加
        UI_MINIGAME_TIMEUP_PLAY = 229,   //UI_ミニゲームタイムアップ_再生
        UI_MINIGAME_TIMEUP_STOP = 230,   //UI_ミニゲームタイムアップ_停止

    };


}
