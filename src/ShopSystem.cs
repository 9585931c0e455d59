/*
 * Runs the in-app shop screen as a state machine. Awake or Activate finds the UI parts and
 * registers enter, update and exit callbacks for each State, and Update advances the machine every
 * frame. Picking a top-menu category stores the target list in _NextState and passes through
 * CheckTier, which fetches store tier data for that category's product IDs; if this fails, a
 * dialog is shown and the machine goes back to Top. Each list state builds its banners from
 * ShopItemMan's character data, filtered by save progress and purchases, and records itself in
 * _BackListState. A tapped item is stored in _TmpData before its info state opens, and both
 * buttons of the info window return to the recorded list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Save;
using UnityEngine;

// ショップを扱うシステム
public class ShopSystem : BaseSystem
{
	#region プライベート変数

	// ステートマシン
	private StateMachine _StateMachine = new StateMachine();

	// 表示するUI群
	private UIShopTop _Top;
	/// <summary>
	/// Accessories use this child list panel instead of the shared UIShopItemList. Init closes it,
	/// so it stays hidden until AccessoriesList enters.
	/// </summary>
	private UIItemList _AccessoriesList;

	// 入出するデータの一時保存
	private ShopItemMan.Data _TmpData;

	// 次のステート
	private State _NextState;

	// リストの時に戻るステート
	private State _BackListState;

	// インフォの時に戻るステート
	private State _BackInfoState;

	// カテゴリー
	private Category _Category;

	// 初期化が終わったか
	private bool _IsEndInit;

	#endregion プライベート変数

	#region プライベートクラス・定数・列挙型
	/// <summary>
	/// Concrete, serializable subclass that fixes the generic state machine to the State enum
	/// below.
	/// </summary>
	[Serializable]
	private class StateMachine : global::StateMachine<State>
	{}

	// 表示するステート
	private enum State
	{
		/// <summary>
		/// Init has empty callbacks and is the resting state while the shop is deactivated.
		/// </summary>
		Init,					// 初期化
		Top,					// トップ
		/// <summary>
		/// CheckTier and DialogAndroid sit between Top and each list; the list to open afterwards
		/// is held in _NextState.
		/// </summary>
		CheckTier,				// チェックティア
		DialogAndroid,          // ダイアログアンドロイド
        EpisodeList,			// エピソードリスト
		EpisodeInfo,			// エピソードインフォ
		VisitationList,			// 面会リスト
		VisitationInfo,			// 面会インフォ
		AccessoriesList,		// アクセサリーリスト
		AccessoriesInfo,		// アクセサリーインフォ
		TelephoneList,			// テレフォンリスト
		TelephoneInfo,			// テレフォンインフォ
	}

	// 各リストの説明文
	private static readonly string EpisodeIntro = "彼とあなたで紡ぐストーリー。\nこの先のエピソードを購入できます。";
	/// <summary>
	/// The three visitation intros follow Category order: Story, Quest, Dream. ToShopIntro and the
	/// header tab actions pick among them.
	/// </summary>
	private static readonly string ExtendIntro = "ストーリーの面会を延長できます。延長した\n面会では彼とより親密な会話が楽しめます。";
	private static readonly string MemorialIntro = "監視クエストの後日談が楽しめる面会です。\n普段の面会では見られない彼が見られるかも。";
	private static readonly string SpecialIntro = "彼との仲が深まった状態で楽しむ面会です。\n変わったシチュエーションの面会も……？";
	private static readonly string AcceIntro = "夢アプリで彼に付けるアクセサリーです。\n見た目だけでなく言葉遣いまでそれらしく！？";
	private static readonly string TelIntro = "もしも彼と電話ができたら……恋人同士の\nように彼との電話が楽しめるイベントです。";

	// 面会のカテゴリー
	private enum Category { Story, Quest, Dream }

	#endregion プライベートクラス･定数･列挙型

	#region ライフサイクル

	/// <summary>
	/// アプリケーション起動時に呼ばれる
	/// </summary>
	private void Awake()
	{
		Init();
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// Runs the current state's update callback once per frame. The counters in CheckTier and
		// DialogAndroid advance once per call here.
		_StateMachine.UpdateState();
	}

	#endregion ライフサイクル

	#region パブリックメソッド

	/// <summary>
	/// 初期化関数
	/// </summary>
	private void Init()
	{
		// Awake and Activate both call Init, so this flag keeps the child lookups and state
		// registration from running twice.
		if (_IsEndInit) { return; }

		// SetupAction below wires buttons on _Top, so both child lookups must happen before it.
		_Top = this.GetDeepChildComponent<UIShopTop>("SelectContentsUI");
		_AccessoriesList = this.GetDeepChildComponent<UIItemList>("ItemPanelUI");
		_AccessoriesList.Close();

		SetupAction();
		SetupState();

		_IsEndInit = true;
	}

	public override void Activate(bool active)
	{
		// Activate may be called before Awake has run, so it makes sure initialization is done
		// first.
		Init();

		if (active)
		{
			gameObject.SetActive(true);
			UIMan.SaboHeaderTab.Open();
			// Showing the shop always starts again at Top, whatever state was current when it was
			// hidden.
			_StateMachine.SetState(State.Top, true, true);
		}
		else
		{
			gameObject.SetActive(false);
			UIMan.SaboHeaderTab.Close();
			// Hiding parks the machine in Init, whose callbacks do nothing.
			_StateMachine.SetState(State.Init, true, true);
		}
	}

	#endregion パブリックメソッド

	#region プライベートメソッド


	#region トップ

	/// <summary>
	/// ボタンのアクションを設定する
	/// </summary>
	private void SetupAction()
	{
		SetupTopAction();
	}

	private void SetupTopAction()
	{
		// Each top button only records its destination and routes through CheckTier; the list
		// itself opens after the tier check. The serial button leads to the visitation list.
		Action episode = () =>
		{
			SetNextAndToCheckTier(State.EpisodeList);
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
		};

		Action serial = () =>
		{
			SetNextAndToCheckTier(State.VisitationList);
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
		};

		Action accessories = () =>
		{ 
			SetNextAndToCheckTier(State.AccessoriesList);
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
		};

		Action telephone = () =>
		{
			SetNextAndToCheckTier(State.TelephoneList);
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
		};

		_Top.SetupButtonAction(episode, serial, accessories, telephone);
	}

	private void SetNextAndToCheckTier(State nextState)
	{
		_NextState = nextState;
		// Order matters: _NextState must be set before CheckTier is entered, because CheckTier's
		// enter reads it to choose the product IDs.
		_StateMachine.SetState(State.CheckTier, true, true);
	}
	#endregion


	private void SetupState()
	{
		_StateMachine.SetStateMachineName(this);

		SetupStateInit();
		SetupStateTop();
		SetupStateCheckTier();
		SetupStateDialogAndroid();
		SetupStateEpisodeList();
		SetupStateEpisodeInfo();
		SetupStateVisitationList();
		SetupStateVisitationInfo();
		SetupStateAccessoriesList();
		SetupStateAccessoriesInfo();
		SetupStateTelephoneList();
		SetupStateTelephoneInfo();
	}

	private void SetupStateInit()
	{
		State state = State.Init;

		Action enter = () =>
		{
		};

		Action update = () =>
		{
		};

		Action exit = () =>
		{
		};

		_StateMachine.Add(state, enter, update, exit);
	}

	private void SetupStateTop()
	{
		State state = State.Top;

		Action enter = () =>
		{
			// In Top both corner actions return to the main menu, while the list states set the
			// first one to BackTop.
			Singleton<CornerButton>.Ins.SetAction(() => Singleton<SABOT_OS>.Ins.ReturnMainMenu(), null, null, () => Singleton<SABOT_OS>.Ins.ReturnMainMenu());

			UISabotStatusBar.Header.OpenTimeZoneAndOneTab("ショップ");
			_Top.Open();
		};

		Action update = () =>
		{
		};

		Action exit = () =>
		{
			_Top.Close();
		};

		_StateMachine.Add(state, enter, update, exit);
	}

	private void BackTop()
	{
		_StateMachine.SetState(State.Top, true, true);
	}

	private void SetupStateCheckTier()
	{
		State state = State.CheckTier;

		// チェック完了を待つダミータイマー
		GameTimer timer = new GameTimer(0.5f);

		// 失敗タイマー
		GameTimer failuerTimer = new GameTimer(10f);

		// The failure timer is reset on each entry and, in update, advanced by a fixed step of 1
		// per call rather than by frame time.
		Action enter = () =>
		{
			// Tierのチェックを始める
			var findProductID = GetProductList(_NextState);
			// Product IDs come from GetProductList(_NextState). OnComplete is handed to the
			// purchaser as a callback and leads to DialogAndroid instead of the list.
			Singleton<Purchase.Purchaser>.Ins.StartTierDownload(findProductID, OnComplete);

			// ローディングを表示
			Singleton<DialogSystem>.Ins.CreateDialog("dia_3000");
			Singleton<DialogSystem>.Ins.OpenLoadingDialog();

			// Callback route: a completion signalled this way goes to DialogAndroid, which shows
			// its dialog before moving on to _NextState.
			void OnComplete()
			{
				// Androidダイアログへいく。
				_StateMachine.SetState(State.DialogAndroid, true, true);
			}

			timer.ResetTime();
			failuerTimer.ResetTime();
		};

		Action update = () =>
		{
			// 失敗時間の更新
			failuerTimer.Update(1f);

			// Polling route: once the purchaser reports the download finished, the machine goes
			// straight to the recorded list, and return skips the failure check for this frame.
			if (Singleton<Purchase.Purchaser>.Ins.IsTierDownloadEnd())
			{
				_StateMachine.SetState(_NextState, true, true);
				return;
			}
			else
			{
				// Either a failure report from the purchaser or the failure timer running out
				// shows the connection-failure dialog and returns to Top.
				if (Singleton<Purchase.Purchaser>.Ins.IsTireFailuer() || failuerTimer.IsTimeUp())
				{
					CreateConnectFailuerDialog("商品情報が取得できませんでした");
					_StateMachine.SetState(State.Top, true, true);
				}
			}
		};

		Action exit = () =>
		{
			// The loading dialog opened in enter is closed on every exit from CheckTier, whether
			// it leaves by success, failure or the callback.
			Debug.Log("StartCloseLoadingDialog");
			// ローディングを閉じる
			Singleton<DialogSystem>.Ins.CloseLoadingDialog();
			Debug.Log("EndCloseLoadingDialog");
		};

		_StateMachine.Add(state, enter, update, exit);
	}

	/// <summary>
	/// Maps a list state to the product IDs whose tiers must be checked. Visitation joins extra,
	/// memorial and special products in that order; any other state logs an error and yields an
	/// empty list.
	/// </summary>
	private List<string> GetProductList(State state)
	{
		if(state == State.AccessoriesList)
		{
			return GetProductList(UIDef.ContentType.Accessory);
		}
		else if(state == State.TelephoneList)
		{
			return GetProductList(UIDef.ContentType.TelephoneEvent);
		}
		else if(state == State.EpisodeList)
		{
			return GetProductList(UIDef.ContentType.Episode);
		}
		else if(state == State.VisitationList)
		{
			var list = new List<string>();
			list.AddRange(GetProductList(UIDef.ContentType.ExtraVisitation));
			list.AddRange(GetProductList(UIDef.ContentType.MemorialVisitation));
			list.AddRange(GetProductList(UIDef.ContentType.SpecialVisitation));
			return list;
		}
		else
		{
			Debug.LogError("TIERのチェックができません");
			return new List<string>();
		}
	}

	private List<string> GetProductList(UIDef.ContentType content)
	{
		// Collects the ProductID of each character data entry whose Content matches, in data list
		// order; duplicates are kept.
		return Singleton<ShopItemMan>.Ins.CharaDataList.Where((data) => data.Content == content).Select((data) => data.ProductID).ToList();
	}

	private void SetupStateDialogAndroid()
	{
		State state = State.DialogAndroid;

		// count lives outside the callbacks so it persists between updates; enter resets it on
		// each entry.
		int count = 0;

		Action enter = () =>
		{
			count = 0;
		};

		Action update = () =>
		{
			count++;
			// Fires on the second update after entering: count goes to 1, then 2, the loading
			// dialog closes and the dialog is created. Later updates push count past 2, so it
			// fires once per visit.
			if(count == 2)
			{
				Singleton<DialogSystem>.Ins.CloseLoadingDialog();
				CreateDialogOneWeekKill();
			}
		};

		Action exit = () =>
		{
		};


		_StateMachine.Add(state, enter, update, exit);
	}

	private void CreateDialogOneWeekKill()
	{
		Debug.Log("StartCreateDiaologOneWeekKill");
		// button0 quits the application and button1 continues to the list held in _NextState.
		// Until a button is pressed, the machine stays in DialogAndroid.
		DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents()
		{
			button0event = () =>
			{//アプリケーション終了処理
				Application.Quit();
			},
			button1event = () =>
			{//遷移
				_StateMachine.SetState(_NextState, true, true);
			}
		};

		Singleton<DialogSystem>.Ins.CreateDialog("dia_4000", events);
		Debug.Log("EndCreateDiaologOneWeekKill");
	}

	#region エピソード
	private void SetupStateEpisodeList()
	{
		State state = State.EpisodeList;

		Action<State> enter = (pre) =>
		{
			// While a list is open, the first corner action returns to Top and the last one goes
			// to the main menu.
			CornerButton.Ins.SetAction(() => BackTop(), null, null, () => Singleton<SABOT_OS>.Ins.ReturnMainMenu());

			UISabotStatusBar.Open();
			UISabotStatusBar.Header.OpenCategoryNameAndOneTab("ショップ", "エピソード");
			UISabotStatusBar.Footer.OpenShopText(EpisodeIntro);

			UIShopItemList.Open();
			// Banners built here lead to EpisodeInfo when tapped; _BackListState lets that info
			// state return to this list.
			CreateShopItemList(State.EpisodeInfo, UIDef.ContentType.Episode);
			_BackListState = state;
			// リストの真ん中から入ってきたら縦スクロール可能に
			Singleton<UIShopItemList>.Ins.SetScrollVertical(pre != State.CheckTier);
		};

		Action update = () =>
		{
			// The footer intro text is moved out as soon as the list reports a scroll change.
			if (Singleton<UIShopItemList>.Ins.IsChangeScroll)
			{
				UISabotStatusBar.Footer.OutShopText();
			}
		};

		Action exit = () =>
		{
			UIShopItemList.Close();
			UISabotStatusBar.Footer.CloseShopText();
		};

		_StateMachine.Add(state, enter, update, exit);
	}

	private void SetupStateEpisodeInfo()
	{
		State state = State.EpisodeInfo;

		Action<State> enter = (pre) =>
		{
			UISabotStatusBar.OpenOnlyHeader("エピソード");
			// OpenShopWindow reads _TmpData, which the tapped banner's push callback set before
			// this state was entered.
			OpenShopWindow();
		};

		Action update = () =>
		{
		};
		Action<State> exit = (next) =>
		{
			UIShopInfo.Close();
		};

		_StateMachine.Add(state, enter, update, exit);
	}

	#endregion エピソード

	#region 面会

	private void SetupStateVisitationList()
	{
		State state = State.VisitationList;

		Action<State> enter = (pre) =>
		{
			CornerButton.Ins.SetAction(() => BackTop(), null, null, () => Singleton<SABOT_OS>.Ins.ReturnMainMenu());

			UIShopItemList.Open();
			// Coming from CheckTier starts on the Story tab. Returning from VisitationInfo keeps
			// the last chosen tab, since _Category changes only here and in the header buttons.
			if (pre == State.CheckTier) { _Category = Category.Story; } 
			CreateShopItemList(_Category);

			UISabotStatusBar.Open();
			UISabotStatusBar.Header.OpenCategoryName("ショップ", false);
			string intro = ToShopIntro(_Category);
			UISabotStatusBar.Footer.OpenShopText(intro);

			// The header tabs are rebuilt on every entry, and the selected tab follows _Category.
			OpenAndSetupHeader();

			_BackListState = state;
			// リストの真ん中から入ってきたら縦スクロール可能に
			Singleton<UIShopItemList>.Ins.SetScrollVertical(pre != State.CheckTier);
		};

		Action update = () =>
		{
			if (Singleton<UIShopItemList>.Ins.IsChangeScroll)
			{
				UISabotStatusBar.Footer.OutShopText();
			}
		};

		Action<State> exit = (next) =>
		{
			UIShopItemList.Close();
			UISabotStatusBar.Footer.CloseShopText();
		};

		_StateMachine.Add(state, enter, update, exit);
	}

	private string ToShopIntro(Category category)
	{
		// A category value not listed here returns string.Empty.
		switch(category)
		{
			case Category.Story: return ExtendIntro;
			case Category.Quest: return MemorialIntro;
			case Category.Dream: return SpecialIntro;
		}

		return string.Empty;
	}

	private void CreateShopItemList(Category category)
	{
		// Story maps to extra, Quest to memorial, and any other value, including Dream, to special
		// visitation content.
		UIDef.ContentType contentType = category == Category.Story ? UIDef.ContentType.ExtraVisitation
			: category == Category.Quest ? UIDef.ContentType.MemorialVisitation
			: UIDef.ContentType.SpecialVisitation;

		CreateShopItemList(State.VisitationInfo, contentType);
	}

	// ヘッダーを開く
	private void OpenAndSetupHeader()
	{
		UIMan.SaboHeaderTab.Open();
		// Clear removes the buttons from the previous entry before the three below are added.
		UIMan.SaboHeaderTab.Clear();

		// The third CreateButton argument is the new flag read from ShopItemMan for that content
		// type.
		bool isNewStory = Singleton<ShopItemMan>.Ins.IsNew(UIDef.ContentType.ExtraVisitation);
		// Each tab rebuilds the list for its content type, stores the matching Category, replaces
		// the footer intro and turns vertical scrolling off, as on a fresh entry.
		Action onStory = () =>
		{
			CreateShopItemList(State.VisitationInfo, UIDef.ContentType.ExtraVisitation);
			_Category = Category.Story;
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			UISabotStatusBar.Footer.OpenShopText(ExtendIntro);
			Singleton<UIShopItemList>.Ins.SetScrollVertical(false);
		};

		bool isNewQuest = Singleton<ShopItemMan>.Ins.IsNew(UIDef.ContentType.MemorialVisitation);
		Action onQuest = () =>
		{
			CreateShopItemList(State.VisitationInfo, UIDef.ContentType.MemorialVisitation);
			_Category = Category.Quest;
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			UISabotStatusBar.Footer.OpenShopText(MemorialIntro);
			Singleton<UIShopItemList>.Ins.SetScrollVertical(false);
		};

		bool isNewDream = Singleton<ShopItemMan>.Ins.IsNew(UIDef.ContentType.SpecialVisitation);
		Action onDream = () =>
		{
			CreateShopItemList(State.VisitationInfo, UIDef.ContentType.SpecialVisitation);
			_Category = Category.Dream;
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			UISabotStatusBar.Footer.OpenShopText(SpecialIntro);
			Singleton<UIShopItemList>.Ins.SetScrollVertical(false);
		};

		UIMan.SaboHeaderTab.CreateButton("面会延長" , onStory , isNewStory );
		UIMan.SaboHeaderTab.CreateButton("メモリアル", onQuest , isNewQuest );
		UIMan.SaboHeaderTab.CreateButton("スペシャル", onDream , isNewDream );

		// The cast relies on the Category order matching the button creation order: Story 0, Quest
		// 1, Dream 2.
		UIMan.SaboHeaderTab.SelectButton((int)_Category);
	}
	
	private void SetupStateVisitationInfo()
	{
		State state = State.VisitationInfo;

		Action enter = () =>
		{
			// The header title comes from the tapped item's content type, so extra, memorial and
			// special visitations each show their own name.
			string cat = UIDef.ToString(_TmpData.Content);
			UISabotStatusBar.OpenOnlyHeader(cat);
			OpenShopWindow();
		};

		Action update = () =>
		{
		};

		Action exit = () =>
		{
			UIShopInfo.Close();
		};

		_StateMachine.Add(state, enter, update, exit);
	}
	#endregion 面会

	#region アクセサリー
	private void SetupStateAccessoriesList()
	{
		State state = State.AccessoriesList;

		Action<State> enter = (pre) =>
		{
			CornerButton.Ins.SetAction(() => BackTop(), null, null, () => Singleton<SABOT_OS>.Ins.ReturnMainMenu());

			UISabotStatusBar.Open();
			UISabotStatusBar.Header.OpenCategoryNameAndOneTab("ショップ", "アクセサリー");
			UISabotStatusBar.Footer.OpenShopText(AcceIntro);

			// Scrolling and scroll-change detection for accessories are read from
			// _AccessoriesList, not from UIShopItemList.
			_AccessoriesList.Open();
			CreateAccessoriesList();
			_AccessoriesList.SetScrollVertical(pre != State.CheckTier);

			_BackListState = state;
		};

		Action update = () =>
		{
			if (_AccessoriesList.IsChangeScroll)
			{
				UISabotStatusBar.Footer.OutShopText();
			}
		};

		Action exit = () =>
		{
			_AccessoriesList.SetScrollTemporarily();
			_AccessoriesList.Close();
			UISabotStatusBar.Footer.CloseShopText();
		};

		_StateMachine.Add(state, enter, update, exit);
	}

	private void CreateAccessoriesList()
	{
		Action<ShopItemMan.Data> push = (data) =>
		{
			// Tapping an item already bought, checked by its ID, does nothing; otherwise the item
			// is stored and AccessoriesInfo opens.
			if (Singleton<ShopItemMan>.Ins.IsBuy(data.ID)) { return; } // 購入済み

			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			_TmpData = data;
			_StateMachine.SetState(State.AccessoriesInfo, true, true);
		};

		// Filtering by progress works like this: with current scenario 5, an item with ScenarioNum
		// 4 is listed, and one with 5 is listed only if bought. Entries whose ProductID is "none"
		// are skipped, and store existence is not checked in this list.
		int currentScenario = Singleton<ShopItemMan>.Ins.ToInt(SaveDataManager.I.GetSaveData<Scenario>().ScenarioID);
		var list = Singleton<ShopItemMan>.Ins.CharaDataList.
			Where((data) => data.ProductID != "none").
			Where((data) => data.Content == UIDef.ContentType.Accessory).
			Where((data) => data.ScenarioNum < currentScenario || Singleton<ShopItemMan>.Ins.IsBuy(data)).
			Select((data) => UIItemParam.Convert(data, push)).ToList();

		_AccessoriesList.CreateItemList(list);
	}
	private void SetupStateAccessoriesInfo()
	{
		State state = State.AccessoriesInfo;

		Action enter = () =>
		{
			UISabotStatusBar.OpenOnlyHeader("アクセサリー");
			OpenShopWindow();
		};

		Action update = () =>
		{
		};

		Action exit = () =>
		{
			UIShopInfo.Close();
		};

		_StateMachine.Add(state, enter, update, exit);
	}
	#endregion アクセサリー

	#region 電話
	private void SetupStateTelephoneList()
	{
		State state = State.TelephoneList;

		Action<State> enter = (pre) =>
		{
			CornerButton.Ins.SetAction(() => BackTop(), null, null, () => Singleton<SABOT_OS>.Ins.ReturnMainMenu());

			UISabotStatusBar.Open();
			UISabotStatusBar.Header.OpenCategoryNameAndOneTab("ショップ", "テレフォンイベント");
			UISabotStatusBar.Footer.OpenShopText(TelIntro);

			UIShopItemList.Open();
			// Telephone banners lead to TelephoneInfo; unlike episodes, this list is not sorted by
			// Order.
			CreateShopItemList(State.TelephoneInfo, UIDef.ContentType.TelephoneEvent);
			_BackListState = state;
			// リストの真ん中から入ってきたら縦スクロール可能に
			Singleton<UIShopItemList>.Ins.SetScrollVertical(pre != State.CheckTier);
		};

		Action update = () =>
		{
			if (Singleton<UIShopItemList>.Ins.IsChangeScroll)
			{
				UISabotStatusBar.Footer.OutShopText();
			}
		};

		Action exit = () =>
		{
			UIShopItemList.Close();
			UISabotStatusBar.Footer.CloseShopText();
		};

		_StateMachine.Add(state, enter, update, exit);
	}
	private void SetupStateTelephoneInfo()
	{
		State state = State.TelephoneInfo;

		Action enter = () =>
		{
			UISabotStatusBar.OpenOnlyHeader("テレフォンイベント");
			OpenShopWindow();
		};

		Action update = () =>
		{
		};

		Action exit = () =>
		{
			UIShopInfo.Close();
		};

		_StateMachine.Add(state, enter, update, exit);
	}
	#endregion 電話


	// 面会の種類に対応したカテゴリを返す
	private Category ToCategory(VisitTableMan.Type type)
	{
		// Scenario and Ending both map to Story, and any unlisted type also falls back to Story.
		switch(type)
		{
			case VisitTableMan.Type.Scenario: return Category.Story;
			case VisitTableMan.Type.Ending: return Category.Story;
			case VisitTableMan.Type.Monitor: return Category.Quest;
			case VisitTableMan.Type.DL: return Category.Dream;
			default:return Category.Story;
		}
	}

	#region 共通
	// ショップリストのリストを生成し表示する
	private void CreateShopItemList(State next, UIDef.ContentType contentType)
	{
		Action<ShopItemMan.Data> push = (data) =>
		{
			// Items already owned, including those covered by a full pack, ignore taps.
			if (Singleton<ShopItemMan>.Ins.IsBuyConsiderFullpack(data)) { return; } // 購入済み
			
			// メモリアルかつトピック未開放なら開放しろと言うダイアログを出す
			if(data.Content == UIDef.ContentType.MemorialVisitation)
			{
				// Memorial items are looked up in the topic table at index 4 by matching
				// SetSPVisitID to the item's EtcID; that topic's flag decides whether the memorial
				// counts as unlocked.
				int index = 4;

				Debug.Log(data.ID);
				TopicMan.TopicTableData topic = Singleton<TopicMan>.Ins.TableDataList[index].Where((d) => d.SetSPVisitID == data.EtcID).FirstOrDefault();

				// トピック開放済みか
				bool isCompleteTopic = Singleton<TopicMan>.Ins.TopicFlags[index][topic.ID] == TopicMan.TopicState.Complete;

				// 購入済みか
				bool isBuy = Singleton<ShopItemMan>.Ins.IsBuy(data);

				// Only a memorial that is neither unlocked nor bought gets the confirmation
				// dialog. Its Yes button then does the same _TmpData assignment and transition as
				// below.
				if (!isCompleteTopic && !isBuy)
				{
					CreateMemorialDialog(next, data);
					return;
				}
			}

			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			_TmpData = data;
			_StateMachine.SetState(next, true, true);
		};

		//購入チェック＆New表示チェック
		Singleton<ShopItemMan>.Ins.CheckAndSetHave();

		// The purchase and new flags used by the filters in ToDataList are refreshed by
		// CheckAndSetHave just before this call.
		var list = ToDataList(contentType, push);
		UIShopItemList.UpdateItemList(list, contentType);
	}

	private List<UIShopItemBanner.Data> ToDataList(UIDef.ContentType contentType, Action<ShopItemMan.Data> push)
	{
		// 表示する一覧を取得
		// エピソード、電話、アクセサリーはシナリオナンバー依存
		// 面会もnoticeはシナリオナンバー依存

		if(contentType == UIDef.ContentType.ExtraVisitation)
		{
			// 面会延長は進行度ではなく取得済みの面会から依存
			var galleryData = SaveDataManager.I.GetSaveData<GalleryData>();
			// Visit flags come from the gallery save data, so extra visitations depend on visits
			// already obtained, not on the scenario number.
			GallerySystem.GalleryInfo info = galleryData.GetCharacterInfo();

			// The two visit-flag filters must stay in this order: the first drops entries whose
			// EtcID has no flag, so the indexer in the second never meets a missing key. For
			// example, an unbought item with an absent EtcID stops at the first filter, one whose
			// flag is false stops at the second, and a bought item passes both.
			var list = Singleton<ShopItemMan>.Ins.CharaDataList.
			Where((data) => data.Content == contentType).
			Where((data) => Singleton<Purchase.Purchaser>.Ins.IsExistProductID(data.ProductID)).
			Where((data) => Singleton<ShopItemMan>.Ins.IsBuy(data) || info.VisitFlag.ContainsKey(data.EtcID) == true).
			Where((data) => Singleton<ShopItemMan>.Ins.IsBuy(data) || info.VisitFlag[data.EtcID] == true).
			Select((data) => UIShopItemBanner.Data.Convert(data, push)).
			ToList();

			return list;
		}
		else
		{
			Debug.Log("[ShopSystem][ToDataList]00");
			// For the remaining lists, an item shows when its ScenarioNum is below this number or
			// when it is already bought.
			int currentScenario = Singleton<ShopItemMan>.Ins.ToInt(SaveDataManager.I.GetSaveData<Scenario>().ScenarioID);
			Debug.Log("[ShopSystem][ToDataList]01");
			
			if (contentType == UIDef.ContentType.Episode)
			{
				Debug.Log("[ShopSystem][ToDataList]02");
				bool isBuyEpisode2 = Singleton<ShopItemMan>.Ins.IsBuyEpisode(UIDef.Episode.EP2);
				Debug.Log("[ShopSystem][ToDataList]03");

				// After EP2 is bought, full-pack entries are hidden. Items are listed if they
				// exist in the store or are free, then sorted by Order. For example, with current
				// scenario 3, an episode with ScenarioNum 2 shows, while one with 3 appears only
				// if owned directly or through a full pack.
				var list = Singleton<ShopItemMan>.Ins.CharaDataList.
				Where((data) => data.Content == contentType).
					Where((data) => data.IsFullpack == false || isBuyEpisode2 == false).	// 一回フルパ購入してたら隠し
				Where((data) => Singleton<Purchase.Purchaser>.Ins.IsExistProductID(data.ProductID) || Singleton<ShopItemMan>.Ins.IsFree(data)).
				Where((data) => data.ScenarioNum < currentScenario || Singleton<ShopItemMan>.Ins.IsBuyConsiderFullpack(data)).
				OrderBy((data) => data.Order).
				Select((data) => UIShopItemBanner.Data.Convert(data, push)).
				ToList();

				Debug.Log("[ShopSystem][ToDataList]04");
				list.ForEach((d) => Debug.Log("[ShopSystem][ToDataList]05 : " + d.Title));

				return list;
			}
			else if (contentType == UIDef.ContentType.TelephoneEvent)
			{
				// Telephone and the remaining content use the same filters: present in the store,
				// and either earlier than the current scenario or bought.
				var list = Singleton<ShopItemMan>.Ins.CharaDataList.
				Where((data) => data.Content == contentType).
				Where((data) => Singleton<Purchase.Purchaser>.Ins.IsExistProductID(data.ProductID)).
				Where((data) => data.ScenarioNum < currentScenario || Singleton<ShopItemMan>.Ins.IsBuy(data)).
				Select((data) => UIShopItemBanner.Data.Convert(data, push)).
				ToList();

				return list;
			}
			else
			{
				// シーンナンバー基本
				var list = Singleton<ShopItemMan>.Ins.CharaDataList.
				Where((data) => data.Content == contentType).
				Where((data) => Singleton<Purchase.Purchaser>.Ins.IsExistProductID(data.ProductID)).
				Where((data) => data.ScenarioNum < currentScenario || Singleton<ShopItemMan>.Ins.IsBuy(data)).
				Select((data) => UIShopItemBanner.Data.Convert(data, push)).
				ToList();

				return list;
			}
		}
	}

	// メモリアルDLCが未開放だったらメモリアルを開放しろと言うダイアログを出す
	private void CreateMemorialDialog(State next, ShopItemMan.Data data)
	{
		// Yes stores the item and opens the info state passed in; No leaves the list as it is.
		DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents()
		{
			button0event = () =>
			{
				// Yes。
				_TmpData = data;
				_StateMachine.SetState(next, true, true);
			},
			button1event = () =>
			{
				// No。
			}
		};

		// The item's ContentName is passed to the dialog as an argument.
		Singleton<DialogSystem>.Ins.CreateDialog("dia_1400", events, string.Empty, new[]{ data.ContentName });
	}

	private void OpenShopWindow()
	{
		// The OK and back actions both return to the list recorded in _BackListState, so each list
		// state must set it on entry.
		Action okAction = () =>
		{
			_StateMachine.SetState(_BackListState, true, true);
		};

		Action backAction = () =>
		{
			_StateMachine.SetState(_BackListState, true, true);
		};

		// The item's new mark is cleared as soon as its window opens.
		Singleton<ShopItemMan>.Ins.ClearNew(_TmpData.ID);

		// The window opens without a further tier check; tier data was fetched in CheckTier before
		// the list opened.
		UIShopInfo.OpenShopNoCheckTier(_TmpData, okAction, backAction);
	}
	#endregion 共通

	#region 失敗時の処理
	private void CreateConnectFailuerDialog(string error)
    {
        // ポップアップ
        DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents()
        {
            button0event = () => {
                // Pressing the button sets Top again, even though CheckTier has already moved to
                // Top when it created this dialog.
                _StateMachine.SetState(State.Top, true, true);
            }
        };

        Singleton<DialogSystem>.Ins.CreateDialog("dia_0004", events);
    }
    #endregion 失敗時の処理


    #endregion プライベートメソッド
}
