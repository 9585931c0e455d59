/*
 * Builds the gallery visit screen: a scrolling list of visit entries split into story, memorial
 * and special tabs, and a detail panel for one chosen entry. A state machine with Init, VisitList
 * and Panel states drives it. Entering VisitList builds the tab header and the list, and leaving
 * it saves the scroll position and destroys the cloned rows. Entering Panel opens the shop or info
 * window for _Data. Open and Close switch states, and Open(true) restores the entry that UIMan
 * stored when a visit was started, so the user comes back to that entry's panel.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGalleryVisit : UIMonoBehaviour
{
	#region Const

	private enum State
	{
		Init,
		VisitList,
		Panel,
	}

	private enum Category
	{
		Story,
		Quest,
		Dream,
	}

	#endregion



	#region Mutable Variable

	/// <summary>
	/// Hidden templates: every header and row is a clone of one of these, parented under
	/// _ParentTransform.
	/// </summary>
	private GameObject _TitleObjOrigin;

	private GameObject _PanelObjOrigin;

	private Transform _ParentTransform;

	private ScrollRect _ScrollRect;

	/// <summary>
	/// Every clone made for the current list, so that DestroyCopy can remove them before a tab is
	/// rebuilt.
	/// </summary>
	private List<GameObject> _ItemList = new List<GameObject>();

	private StateMachine _StateMachine = new StateMachine();

	/// <summary>
	/// The entry the panel shows. It is set when a row is pushed or restored in Open, and is read
	/// by the panel, shop and dialog callbacks.
	/// </summary>
	private VisitTableMan.VisitTableData _Data;

	// スクロールの最下部が機能しないので
	private int _Count = 10;

	/// <summary>
	/// Target set by SetScrollVertical, where 1 means the top and 0 the bottom. LateUpdate applies
	/// it while _Count is below 2, and _Count starts at 10, so nothing is applied until the first
	/// call.
	/// </summary>
	private float _ScrollRectRate;

	#endregion



	#region Unity Function

	private void Awake()
	{
		_TitleObjOrigin = this.GetDeepChildObject("ListPanel/ListTitle");
		_PanelObjOrigin = this.GetDeepChildObject("ListPanel/List_01");
		_ParentTransform = this.GetDeepChildComponent<Transform>("ListPanel");
		_ScrollRect = GetComponent<ScrollRect>();

		_TitleObjOrigin.SetActive(false);
		_PanelObjOrigin.SetActive(false);

		SetupState();
	}


	private void Update()
	{
		_StateMachine.UpdateState();
	}

	private void LateUpdate()
	{
		// Runs for exactly two LateUpdate calls after each SetScrollVertical, because that call
		// resets _Count to 0 and each pass here raises it by one.
		if (_Count < 2) {
			_Count++;
			_ScrollRect.verticalNormalizedPosition = _ScrollRectRate;
			// 一応慣性も切っておく
			_ScrollRect.velocity = Vector2.zero;
		}
	}

	private void SetScrollVertical(float rate)
	{
		_Count = 0;
		_ScrollRectRate = rate;
	}

	#endregion



	#region Function

	public void Open(bool isToPanel = false)
	{
		gameObject.SetActive(true);

		if (isToPanel) {
			// Coming back from a started visit: the entry stored by the panel's play action is
			// restored and both visit flags are cleared before entering Panel.
			_Data = UIMan.GlalleryVisitData;
			UIMan.IsGalleryVisit = false;
			UIMan.IsForceEndGalleryVisit = false;
			_StateMachine.SetState(State.Panel);
		} else {
			_StateMachine.SetState(State.VisitList);
		}
	}


	public void Close()
	{
		gameObject.SetActive(false);
		// Init's callbacks are all empty, so it serves as the idle state while the screen is
		// closed.
		_StateMachine.SetState(State.Init);
	}

	#endregion



	#region Setup State

	[System.Serializable]
	private class StateMachine : StateMachine<State>
	{}

	private void SetupState()
	{
		_StateMachine.SetStateMachineName(this);
		SetupStateInit();
		SetupStateVisitList();
		SetupStatePanel();
	}

	private void SetupStateInit()
	{
		_StateMachine.Add(
			State.Init,
			() => {},
			() => {},
			() => {}
		);
	}


	private void SetupStateVisitList()
	{
		_StateMachine.Add(
			State.VisitList,
			(pre) => {
				// Header
				UISabotStatusBar.Open();
				UISabotStatusBar.Header.OpenCategoryNameAndOneTab("ギャラリー", "面会リプレイ");

				// タブパネル
				SetupTabPanel();

				// 左下ボタン
				CornerButton.Ins.SetAction(
					() => SABOT_OS.Ins.GallerySys.SetStateGalleryTop(),
					null, null,
					() => SABOT_OS.Ins.ReturnMainMenu() );

				// 中央リスト
				if (pre == State.Panel) {
					// Coming back from a panel rebuilds the tab of that entry's category and
					// restores the scroll rate saved when VisitList was left, instead of starting
					// at the top of the story tab.
					var category = ToCategory(_Data.Type);
					CreateVisitationList(category);
					SetScrollVertical(UIMan.ScrollRectVerticalRate);
				} else {
					// ストーリーからスタート
					UIMan.SaboHeaderTab.SelectButton(0);
					CreateStoryList();
					SetScrollVertical(1f);
				}
			},
			() => {

			},
			(next) => {
				// Saved before the rows are destroyed, so that a later return from Panel can put
				// the list back where it was.
				UIMan.ScrollRectVerticalRate = _ScrollRect.verticalNormalizedPosition;
				DestroyCopy();
			}
		);
	}


	private void SetupStatePanel()
	{
		_StateMachine.Add(
			State.Panel,
			(pre) => {
				Singleton<GalleryVisitMan>.Ins.ClearNew(_Data.ID);
				OpenShopWindow();
				UISabotStatusBar.OpenOnlyHeader("ギャラリー");
			},
			() => {

			},
			(next) => {
				UIShopInfo.Close();
			}
		);
	}


	/// <summary>
	/// Scenario and Ending both map to the story tab, and any type not listed here also falls back
	/// to Story.
	/// </summary>
	private Category ToCategory(VisitTableMan.Type type)
	{
		switch (type) {
			case VisitTableMan.Type.Scenario:	return Category.Story;
			case VisitTableMan.Type.Ending:	return Category.Story;
			case VisitTableMan.Type.Monitor:	return Category.Quest;
			case VisitTableMan.Type.DL:		return Category.Dream;
		}
		return Category.Story;
	}

	#endregion



	#region Item Create

	private void OpenShopWindow()
	{
		// 再生ボタンの時の処理
		System.Action pushAction = () => {
			SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
			Singleton<VisitTableMan>.Ins.StartGalleryVisit(_Data.ID);
			// Storing the entry and setting IsGalleryVisit is what lets Open(true) return to this
			// panel afterwards.
			UIMan.GlalleryVisitData = _Data;
			UIMan.IsGalleryVisit = true;
			UIShopInfo.Close();
		};

		// 購入時の処理
		System.Action<ShopItemMan.Data> buySucceedAction = (data) => {
			SoundMan.RequestSE(SoundDefine.SEList.UI_GET);

			// 閉じる処理＝ショップページを開く
			System.Action backShopPageAction = () => {
				_StateMachine.SetState(State.Panel, true, true);
				SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			};

			// 前のタブに移動
			System.Action backTabAction = () => {
				_StateMachine.SetState(State.Panel, true, true);
			};

			// メッセージ表示
			System.Action openMessageWindowAction = () => {
				_StateMachine.SetState(State.Panel, true, true);
			};
			UIShopInfo.OpenShop(data, backShopPageAction, openMessageWindowAction, backTabAction);
		};

		// データセット
		Singleton<UIShopInfo>.Ins.SetupVisit(_Data, pushAction, buySucceedAction);

		// 再生できるか検証する
		bool result = Singleton<ShopItemMan>.Ins.IsBuyFromEtcID(_Data.ID);
		// Scenario entries never need buying and go straight to the info window even when
		// IsBuyFromEtcID is false. Any other unbought entry opens the shop for its matching item,
		// and that shop's back actions return to the panel or to the list.
		bool isSkipBuy = _Data.Type == VisitTableMan.Type.Scenario;
		if (!result && !isSkipBuy) {
			ShopItemMan.Data data = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(_Data.ID);
			// 閉じる処理　　＝ギャラリービジットページを開く
			System.Action backShopPageAction = () => {
				_StateMachine.SetState(State.Panel, true, true);
			};

			// 前のタブに移動
			System.Action backTabAction = () => {
				_StateMachine.SetState(State.VisitList, true, true);
			};

			// メッセージ表示
			System.Action openMessageWindowAction = () => {
				_StateMachine.SetState(State.VisitList, true, true);
			};

			UIShopInfo.OpenShop(data, backShopPageAction, backTabAction, openMessageWindowAction, false);
		} else {
			System.Action cancelAction = () => {
				_StateMachine.SetState(State.VisitList, true, true);
			};
			UIShopInfo.Open(cancelAction);
		}
	}


	private void SetupTabPanel()
	{
		// ストーリータブの処理
		bool isNewStory = IsNewStory();
		// Each tab action rebuilds its list from scratch, refreshes only that tab's new icon by
		// its index, and scrolls to the top.
		System.Action actionStory = () => {
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			DestroyCopy();
			CreateStoryList();
			bool isNewNext = IsNewStory();
			UIMan.SaboHeaderTab.UpdateNewIcon(0, isNewNext);
			SetScrollVertical(1f);
		};

		// クエストタブの処理
		bool isNewQuest = Singleton<GalleryVisitMan>.Ins.IsNew(UIDef.ContentType.MemorialVisitation);
		System.Action actionQuest = () => {
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			DestroyCopy();
			CreateQuestList();
			bool isNewNext = Singleton<GalleryVisitMan>.Ins.IsNew(UIDef.ContentType.MemorialVisitation);
			UIMan.SaboHeaderTab.UpdateNewIcon(1, isNewNext);
			SetScrollVertical(1f);
		};

		// ドリームタブの処理
		bool isNewDream = Singleton<GalleryVisitMan>.Ins.IsNew(UIDef.ContentType.SpecialVisitation);
		System.Action actionDream = () => {
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			DestroyCopy();
			CreateDreamList();
			bool isNewNext = Singleton<GalleryVisitMan>.Ins.IsNew(UIDef.ContentType.SpecialVisitation);
			UIMan.SaboHeaderTab.UpdateNewIcon(2, isNewNext);
			SetScrollVertical(1f);
		};

		UIMan.SaboHeaderTab.Open();
		UIMan.SaboHeaderTab.Clear();
		UIMan.SaboHeaderTab.CreateButton("ストーリー",		actionStory, isNewStory);
		UIMan.SaboHeaderTab.CreateButton("メモリアル",		actionQuest, isNewQuest);
		UIMan.SaboHeaderTab.CreateButton("スペシャル",		actionDream, isNewDream);
	}


	private bool IsNewStory()
	{
		// 早く閉めるために順序を下記にする ※エンディングと通常のストーリーは一緒のタブ
		if (Singleton<GalleryVisitMan>.Ins.IsNew(UIDef.ContentType.Ending))			{	return true;	}
		if (Singleton<GalleryVisitMan>.Ins.IsNew(UIDef.ContentType.ExtraVisitation))	{	return true;	}

		return false;
	}

	#endregion



	#region Item Create

	private void DestroyCopy()
	{
		// Rows already destroyed elsewhere compare equal to null under Unity's object rules and
		// are skipped; ToList gives a List so that ForEach can be used.
		_ItemList
			.Where(obj => obj != null)
			.ToList()
			.ForEach(obj => Destroy(obj));

		_ItemList.Clear();
	}


	private void CreateVisitationList(Category category)
	{
		switch (category) {
			case Category.Story:	CreateStoryList();	break;
			case Category.Quest:	CreateQuestList();	break;
			case Category.Dream:	CreateDreamList();	break;
		}
		// The cast relies on Category's order, Story 0, Quest 1 and Dream 2, matching the order of
		// the tab buttons created in SetupTabPanel.
		UIMan.SaboHeaderTab.SelectButton((int)category);
	}


	private void CreateStoryList()
	{
		Save.GalleryData saveGallery = SaveDataManager.I.GetSaveData<Save.GalleryData>();
		var info = saveGallery.GetCharacterInfo();

		// Only scenario and ending entries with a true VisitFlag in the save data are listed, and
		// they stay in table order.
		var list = Singleton<VisitTableMan>.Ins.TableDataList
					.Where(		v => v.Type == VisitTableMan.Type.Scenario || v.Type == VisitTableMan.Type.Ending)
					.Where(		v => info.VisitFlag.ContainsKey(v.ID) == true)
					.Where(		v => info.VisitFlag[v.ID] == true)
					.ToList();
		if (Deque.isEmpty(list))	{	return;	}

		// Starting at -1 makes the first entry always get a header. After that, a header is added
		// whenever the number given by SubStringLast(4, 2) differs from the previous entry's. For
		// numbers 0, 0, 1 the list becomes the prologue header, two rows, the episode 1 header,
		// then one row.
		int episodeIndex = -1;
		foreach (var visit in list) {
			int curIndex = visit.ID.SubStringLast(4, 2).ToInt();
			if (curIndex != episodeIndex) {
				episodeIndex = curIndex;
				var headerObj = CreateEpisodeHeader(episodeIndex);
				_ItemList.Add(headerObj);
			}
			var obj = CreateVisitItem(visit);
			_ItemList.Add(obj);
		}
	}


	private void CreateQuestList()
	{
		// The memorial and special tabs list every entry of their type, with no save flag filter
		// and no headers.
		var dataList = Singleton<VisitTableMan>.Ins.TableDataList
						.Where(		v => v.Type == VisitTableMan.Type.Monitor);
		foreach (var visit in dataList) {
			var obj = CreateVisitItem(visit);
			_ItemList.Add(obj);
		}
	}


	private void CreateDreamList()
	{
		var dataList = Singleton<VisitTableMan>.Ins.TableDataList
						.Where(		v => v.Type == VisitTableMan.Type.DL);
		foreach (var visit in dataList) {
			var obj = CreateVisitItem(visit);
			_ItemList.Add(obj);
		}
	}

	#endregion



	#region Create Prefab

	private GameObject CreateEpisodeHeader(int episodeNo)
	{
		// Number 7 gets the ending header and 0 is labelled as the prologue; any other number is
		// shown as an episode number.
		if (episodeNo == 7) {
			return CreateEndingHeader();
		}

		var obj = _TitleObjOrigin.Clone("EP_" + episodeNo);
		obj.SetActive(true);
		obj.transform.SetParent(_ParentTransform, false);

		string str = episodeNo == 0 ? "プロローグ" : "エピソード " + episodeNo;
		obj.GetDeepChildComponent<Text>("Text").text = str;
		return obj;
	}


	private GameObject CreateEndingHeader()
	{
		var obj = _TitleObjOrigin.Clone("EP_ENDING");
		obj.SetActive(true);
		obj.transform.SetParent(_ParentTransform, false);

		string str = "エンディング";
		obj.GetDeepChildComponent<Text>("Text").text = str;
		return obj;
	}


	private GameObject CreateVisitItem(VisitTableMan.VisitTableData data)
	{
		var obj = _PanelObjOrigin.Clone(data.Name);

		obj.SetActive(true);
		obj.transform.SetParent(_ParentTransform, false);

		var item = obj.GetComponent<VisitItem>();
		item.SetData(data);

		System.Action pushAction = () => {
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			// _Data is set before the checks so that CreateMemorialDialog shows this entry's name.
			_Data = data;

			// 注目人視点での思い出は、本編クリア or 購入するまで開けない
			if (data.Type == VisitTableMan.Type.Monitor) {
				// The topic used is the first one in the wk sheet whose SetSPVisitID matches this
				// entry, and its flag is looked up by that topic's ID.
				int topicIndex = (int)TopicMan.SheetNameType.wk;
				var topicData = Singleton<TopicMan>.Ins.TableDataList[topicIndex]
								.Where(		d => d.SetSPVisitID == data.ID)
								.FirstOrDefault();
				bool isClearTopic = Singleton<TopicMan>.Ins.TopicFlags[topicIndex][topicData.ID]
									== TopicMan.TopicState.Complete;
				bool isBuy = Singleton<ShopItemMan>.Ins.IsBuyFromEtcID(data.ID);
				if (isClearTopic == false && isBuy == false) {
					CreateMemorialDialog(data.ID);
					return;
				}
			}

			Singleton<GalleryVisitMan>.Ins.ClearNew(data.ID);

			_StateMachine.SetState(State.Panel, true, true);
		};
		item.SetupAction(pushAction);

		return obj;
	}


	private void CreateMemorialDialog(string id)
	{
		var action = new DialogSystem.ButtonEvents();
		// The first dialog button clears the new mark and opens the panel anyway, where the shop
		// window handles buying; the second button does nothing here.
		action.button0event = () => {
			Singleton<GalleryVisitMan>.Ins.ClearNew(id);
			_StateMachine.SetState(State.Panel, true, true);
		};

		action.button1event = () => {};

		Singleton<DialogSystem>.Ins.CreateDialog(
									"dia_1400",
									action,
									string.Empty,
									new string[] { _Data.Name } );
	}

	#endregion
}
