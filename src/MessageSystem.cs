/*
 * Drives a messenger screen through a private state machine. Awake finds the UI child components
 * and gives them tap callbacks, registers start, update and end handlers for each State, and loads
 * system logs into the timeline. Tapping the message area opens the topic or reply choice list,
 * and picking an item stores it with _SendType. The send button then hands it to TopicTextMan or
 * MessageEventController and returns to TimeLine. Activate switches between TimeLine and the
 * hidden NonDispAndUpdateMsg state, and both of these resume the event controller each frame while
 * a topic is in progress.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class MessageSystem : BaseSystem, ISceneDisableCansel
{
	private UIMsgTimeLine _MsgTimeLine = null;		// タイムライン
	private UIMsgMsgArea _MsgArea = null;			// メッセージエリア
	private UIButton _MsgButton = null;				// メッセージ送信ボタン
	private UIMsgMsgListPanel _MsgListPanel = null; // 選択肢の一覧パネル

	private TopicMan.SelectListData _CurrentData = new TopicMan.SelectListData(); // 送信したい話題のデータ
	private TopicTextMan.TopicTextData _CurrentReplyData = new TopicTextMan.TopicTextData(); // 送信したいリプのデータ

	/// <summary>
	/// Set together with _SelectIndex when a topic choice is picked, and both go to DeleteUsedTopic
	/// on send; -1 until the first pick.
	/// </summary>
	private int _SelectTabNum = -1; // 現在選択しているATB

	private int _SelectIndex = -1; // 現在選択しているIndex

	/// <summary>
	/// ChoiceTopic start resets this to tab 0, tab clicks add to it, and ChoiceTopic end passes it
	/// to DeleateIsNew and clears it.
	/// </summary>
	private List<int> _DeleteNewTabList = new List<int>(); // New表記を消すタブの番号

	private UIMsgPhotoPanel _PhotoPanel = null;
	private UIMsgLogListPanel _LogListPanel = null;
	private Animator _SlideAnimator = null;
	private Image _Image00 = null;
	private Image _Image01 = null;
	private Image _Image02 = null;

	/// <summary>
	/// Written by the choice callbacks and read by the send button to pick its branch; before any
	/// choice it holds the enum default, Topic.
	/// </summary>
	private SendType _SendType;

	/// <summary>
	/// ステートマシン
	/// </summary>
	#region StateMachine
	[Serializable]
	private class StateMachine : global::StateMachine<State>
	{
	}

	/// <summary>
	/// Init has null handlers and is entered just before leaving for the main menu or map, so the
	/// current state's end handler runs first.
	/// </summary>
	private enum State
	{
		Init,							// 初期化時
		TimeLine,						// 通常のタイムライン
		ChoiceTopic,					// 送信話題選択時
		ChoiceReply,					// 送信リプ選択時
		LogMenu,						// ログメニュー画面
		LogTimeLine,					// ログのタイムライン
		NonDispAndUpdateMsg,			// 非表示かつ更新時
	}

	private enum SendType
	{
		Topic,
		Reply
	}

	/// <summary>
	/// False only while hidden (NonDispAndUpdateMsg); Init and the log states also count as true.
	/// </summary>
	public bool IsEnterMessage
	{
		get
		{
			if (_StateMachine.CurrentState == State.NonDispAndUpdateMsg)
			{
				return false;
			}

			return true;
		}
	}

	public bool IsChoiceTopic
	{
		get
		{
			if (_StateMachine.CurrentState == State.ChoiceTopic)
			{
				return true;
			}

			return false;
		}
	}

	public bool IsTimeLine
	{
		get
		{
			if(_StateMachine.CurrentState == State.TimeLine)
			{
				return true;
			}

			return false;
		}
	}

	#endregion

	/// <summary>
	/// ステートマシン
	/// </summary>
	StateMachine _StateMachine = new StateMachine();

	/// <summary>
	/// While true, ExpandPhoto ignores new requests and the return callbacks only unlock the corner
	/// buttons instead of leaving.
	/// </summary>
	bool _IsOpenPhoto = false;

	/// <summary>
	/// Last log tab index (0 to 3) picked in the header; LogMenu restores it when re-entered from
	/// LogTimeLine.
	/// </summary>
	int _PreSelectLogList = 0;

	/// <summary>
	/// 書き込みフラグ
	/// </summary>
	public bool IsWriting { get; private set; }

	/// <summary>
	/// このシステムを呼び出す前のState
	/// </summary>
	public static SABOT_OS.State RecentState;

	/// <summary>
	/// メッセージ送信を許可するフラグ
	/// </summary>
	public bool IsSenario = false;

	/// <summary>
	/// リプを送信可能かどうか
	/// </summary>
	public bool CanSendReply = false;

	#region Callback

	public MessageEventController _MessageEventController { get; private set; }

	#endregion

	#region 処理系

	/// <summary>
	/// Components come first because SystemLogLoad writes into _MsgTimeLine; SetupState leaves the
	/// machine in NonDispAndUpdateMsg.
	/// </summary>
	void Awake()
	{
		_MessageEventController = GetComponent<MessageEventController>();
		SetupComponentAndAction();
		SetupState();
		SystemLogLoad();
	}

	/// <summary>
	/// Children are shown only if the OS is already in Messenger; the log list is hidden afterwards
	/// because SetActiveChild(true) would also turn it on.
	/// </summary>
	void Start()
	{
		bool active = Singleton<SABOT_OS>.Ins.CurrentState == SABOT_OS.State.Messenger;
		SetActiveChild(active);
		_IsOpenPhoto = false;

		_LogListPanel.gameObject.SetActive(false);
	}

	void Update()
	{
		// Runs the current state's update handler each frame, which is how CheckMessageAutoStart
		// keeps polling in TimeLine and NonDispAndUpdateMsg.
		_StateMachine.UpdateState();
	}

	/// <summary>
	/// Showing enters TimeLine and may start the tutorial; hiding enters NonDispAndUpdateMsg, so
	/// queued messages keep resuming while the screen is off.
	/// </summary>
	public override void Activate(bool active)
	{
		if (active)
		{
			Singleton<MainSystem>.Ins.AddSceneHistory("Message");
			SetActiveChild(true);
			SetEnableGraphicRaycaster(true);
			_StateMachine.SetState(State.TimeLine);
			if (Singleton<TutorialMan>.Ins.CheckInprogStartProc())
			{
				TutorialController.Ins.TutorialStart();
			}
		}
		else
		{
			SetActiveChild(false);
			SetEnableGraphicRaycaster(false);
			_StateMachine.SetState(State.NonDispAndUpdateMsg);
		}
	}

	public void SetIsScenario(bool value)
	{
		IsSenario = value;
	}

	public void ExpandPhoto(string filename)
	{
		if (_IsOpenPhoto)
		{
			return;
		}

		_IsOpenPhoto = true;

		_EnlargedPhoto.gameObject.SetActive(true);
		_EnlargedPhoto.SetUp(filename);
	}

	/// <summary>
	/// Clearing the flag lets ExpandPhoto accept the next photo and lets the return callbacks leave
	/// the screen again.
	/// </summary>
	public void ClosePhoto()
	{	
		if (!_IsOpenPhoto)
		{
			return;
		}

		_IsOpenPhoto = false;
	}

	/// <summary>
	/// Pushes the writing flag to both the timeline and the message area and mirrors it in
	/// IsWriting.
	/// </summary>
	public void SetDispWriting(bool value)
	{
		_MsgTimeLine.SetWriting(value);
		_MsgArea.SetWriting(value);

		IsWriting = value;
	}

	public void SetMsgArea(bool value)
	{
		// The message area receives the inverse: passing true turns its writing display off.
		_MsgArea.SetWriting(!value);
	}

	#endregion

	/// <summary>
	/// 下部CornerButtonのセット
	/// </summary>
	public void SetCornerButton()
	{
		UISabotStatusBar.Open();
		UISabotStatusBar.Header.OpenTimeZone();
		// The back action goes to the adventure map when the screen was opened from AdvMap,
		// otherwise to the main menu.
		System.Action callback = GetAction(ReturnAdventureMap, ReturnMainMenu, IsFromMap);
		Singleton<CornerButton>.Ins.SetAction(callback, OnTapLog, null, ReturnMainMenu);
	}

	/// <summary>
	/// Only selects between two delegates; either may be null, and callers pass null to leave a
	/// corner slot empty.
	/// </summary>
	static System.Action GetAction(System.Action trueAction, System.Action falseAction, bool flag)
	{
		if (flag)
		{
			return trueAction;
		}
		else
		{
			return falseAction;
		}
	}

	bool IsFromMap
	{
		get
		{
			return RecentState == SABOT_OS.State.AdvMap;
		}
	}

	public void SetButtonLock(bool value)
	{
		Singleton<CornerButton>.Ins.setButtonsLock(value);
	}

	public void SetReplyButton()
	{
		Debug.Log("isReadyReply true".Cyan());
		CanSendReply = true;
	}

	public void AddMessage(MessageData data)
	{
		_MsgTimeLine.AddCurrentLog(data);
	}

	/// <summary>
	/// True in the three states that show the live conversation; false in Init, both log states and
	/// while hidden.
	/// </summary>
	public bool IsDispCurrentLog()
	{
		if (_StateMachine.CurrentState == State.TimeLine)
		{ 
			return true;
		}
		if (_StateMachine.CurrentState == State.ChoiceReply)
		{ 
			return true;
		}
		if (_StateMachine.CurrentState == State.ChoiceTopic)
		{ 
			return true;
		}

		return false;
	}	
	#region SetUp

	#region SetUpComponent
	/// <summary>
	/// Looked up on the MSG_PhotoPanel child in SetupComponentAndAction and shown by ExpandPhoto.
	/// </summary>
	EnlargedPhoto _EnlargedPhoto;
	
	/// <summary>
	/// コンポーネントとアクションのセットアップ
	/// </summary>
	private void SetupComponentAndAction()
	{
		SetupTimeLine();
		SetupMsgArea();
		SetupMsgButton();
		SetupMsgListPanel();
		_PhotoPanel = this.AddDeepChildComponent<UIMsgPhotoPanel>("MSG_PhotoPanel");

		SetupLogList();
		_SlideAnimator = this.GetDeepChildComponent<Animator>("MesSystem");
		_Image00 = this.GetDeepChildComponent<Image>("MesSystem/Image00");
		_Image01 = this.GetDeepChildComponent<Image>("MesSystem/Image01");
		_Image02 = this.GetDeepChildComponent<Image>("MesSystem/Image02");
		_EnlargedPhoto = transform.FindChild("MSG_PhotoPanel").GetComponent<EnlargedPhoto>();
	}

	void SetupTimeLine()
	{
		// タイムラインのセットアップ
		_MsgTimeLine = this.AddDeepChildComponent<UIMsgTimeLine>("MesSystem/TimeLine");
		// A timeline tap closes any open choice list by returning to TimeLine, except during the
		// tutorial or while viewing a log.
		System.Action action = () =>
			{
				if (UIMan.IsTutorial)
				{
					return;
				}

				if (_StateMachine.CurrentState == State.LogTimeLine)
				{
					return;
				}

				_StateMachine.SetState(State.TimeLine);
			};

		_MsgTimeLine.SetupTapAction(action);
	}

	void SetupMsgArea()
	{
		// メッセージエリアのセットアップ
		_MsgArea = this.GetDeepChildComponent<UIMsgMsgArea>("MesSystem/MSGUI");
		// Ignored while a still is shown. With no topic in progress it opens the topic list;
		// during a topic it opens the reply list only after SetReplyButton has set CanSendReply,
		// otherwise the tap does nothing.
		System.Action action = () =>
		{
			if (Singleton<StillController>.Ins.IsDispStill)
			{
				return;
			}

			if (!Singleton<TopicTextMan>.Ins.IsTopicProgress)
			{
				_StateMachine.SetState(State.ChoiceTopic);
			}
			else if (CanSendReply)
			{
				_StateMachine.SetState(State.ChoiceReply);
			}
		};

		_MsgArea.SetupAction(action);
	}

	void SetupMsgButton()
	{
		// 送信ボタンのセットアップ
		_MsgButton = this.AddDeepChildComponent<UIButton>("MesSystem/MSGUI/MSGBtn");
		// Both branches clear CanSendReply, so a further reply needs SetReplyButton again.
		// Returning to TimeLine also empties the text and disables this button until a new choice
		// is made.
		Action action = () =>
		{
			if (Singleton<StillController>.Ins.IsDispStill)
			{
				return;
			}

			if (_SendType == SendType.Topic)
			{
				SoundMan.RequestSE(SoundDefine.SEList.UI_MESSAGE_SENDRECEIVE);
				// The topic's text is loaded before the topic is removed from its tab by the tab
				// and index stored at selection.
				Singleton<TopicTextMan>.Ins.LoadNewTopic(_CurrentData.ID);
				Singleton<TopicMan>.Ins.DeleteUsedTopic(_SelectTabNum, _SelectIndex);
				_MessageEventController.Run();
				CanSendReply = false;
				_MsgTimeLine.DownScroll();
				_StateMachine.SetState(State.TimeLine);
			}
			else if (_SendType == SendType.Reply)
			{
				SoundMan.RequestSE(SoundDefine.SEList.UI_MESSAGE_SENDRECEIVE);
				_MessageEventController.RecvReply(_CurrentReplyData);
				CanSendReply = false;
				_MsgTimeLine.DownScroll();
				_StateMachine.SetState(State.TimeLine);
			}
		};
		_MsgButton.SetupAction(action);
	}

	void SetupMsgListPanel()
	{
		// 選択肢リストパネルのセットアップ
		_MsgListPanel = this.AddDeepChildComponent<UIMsgMsgListPanel>("MesSystem/MSGUI/MessageListPanel");
		SetupChoiceList();
		SetupTopicTab();
	}

	void SetupChoiceList()
	{
		// Stores the picked topic and its tab and index, previews its first line in the message
		// area and enables the send button.
		System.Action<int, int, TopicMan.SelectListData> topicAction =
			(index, tabNum, data) =>
			{
				if (Singleton<StillController>.Ins.IsDispStill)
				{
					return;
				}
				SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);
				_CurrentData = data;
				_MsgButton.SetInteractive(true);
				string sendMessage = GetTextTopicFirst(data);
				_MsgArea.SetText(sendMessage);
				_SendType = SendType.Topic;
				_SelectIndex = index;
				_SelectTabNum = tabNum;
			};

		// 話題選択肢のセットアップ
		_MsgListPanel.ChoiceList.SetupTopicAction(topicAction);
		// Stores the picked reply and previews its branch target text; tab and index are not used
		// for replies.
		System.Action<TopicTextMan.TopicTextData> replyAction =
			(data) =>
			{
				if (Singleton<StillController>.Ins.IsDispStill)
				{
					return;
				}				
				SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);
				_CurrentReplyData = data;
				_MsgButton.SetInteractive(true);
				string sendMessage = GetTextReply(data);
				_MsgArea.SetText(sendMessage);
				_SendType = SendType.Reply;
			};

		// Returns true only when the controller is in a branch loop and the reply ID is marked
		// done. For example, flags {"A": true} give true for "A", and false for an ID absent from
		// them.
		System.Func<string, bool> replyInterface =
			(id) =>
			{
				if(!_MessageEventController.IsIntoBranchLoop)
				{
					return false;
				}
				if(IsInteracableReply(id))
				{
					return false;
				}
					
				return true;
			};
		_MsgListPanel.ChoiceList.SetupReplyAction(replyAction, replyInterface);
	}

	void SetupTopicTab()
	{
		// Rebuilds the list for the clicked tab; AddUnique keeps repeated clicks from adding the
		// tab twice before ChoiceTopic end clears New marks.
		System.Action<int> click = (tabIndex) =>
			{
				if (Singleton<StillController>.Ins.IsDispStill)
				{
					return;
				}				
				_MsgListPanel.ChoiceList.CreateTopics(tabIndex);
				_DeleteNewTabList.AddUnique(tabIndex);
				_MsgListPanel.TopicTab.SetNew();
				SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);
			};
		// タイトルタブのセットアップ
		_MsgListPanel.TopicTab.SetupToggle(click);
	}

	void SetupLogList()
	{
		_LogListPanel = this.AddDeepChildComponent<UIMsgLogListPanel>("MSG_LogListPanel");
		// Collects the past logs of every term recorded for the topic into one list, shows it on
		// the timeline and switches to LogTimeLine.
		System.Action<string> callback =
			(topicId) =>
			{
				TopicLogMan.TopicID topicData = Singleton<TopicLogMan>.Ins.GetTopicLog(topicId);
				MessageDataList logDataOnTimeLine = new MessageDataList();
				topicData.Count.ForEach
				(
					topicLog => 
						{
							logDataOnTimeLine.AddPastLogs(topicId, topicLog.Term);
						}
				);
				_MsgTimeLine.AddLog(logDataOnTimeLine.DataList.ToArray());
				_MsgTimeLine.SetLog();
				_StateMachine.SetState(State.LogTimeLine);
				_LogListPanel.UpdateRectVertical();
			};

		_LogListPanel.SetupButtonAction(callback);
		_LogListPanel.gameObject.SetActive(false);
	}
	#endregion

	#region Setupstate
	/// <summary>
	/// Every State gets handlers here before the first SetState, which starts hidden.
	/// </summary>
	private void SetupState()
	{
		_StateMachine.SetStateMachineName(this);

		SetupStateInit();
		SetupStateTimeLine();
		SetupStateChoiceTopic();
		SetupStateChoiceReply();
		SetupStateLogMenu();
		SetupStateLogTimeLine();
		SetupStateNonDispAndUpdateMsg();

		_StateMachine.SetState(State.NonDispAndUpdateMsg);
	}

	private void SetupStateInit()
	{
		System.Action<State> start = null;
		System.Action update = null;
		System.Action<State> end = null;
		_StateMachine.Add
		(
			State.Init,
			start,
			update,
			end
		);
	}

	private void SetupStateTimeLine()
	{
		State state = State.TimeLine;
		// Restores the conversation layout, clears old choices, switches the timeline back to the
		// current log and locks sending until a choice is picked.
		System.Action start = () =>
			{
				_MsgArea.gameObject.SetActive(true);
				_MsgButton.gameObject.SetActive(true);
				_MsgTimeLine.gameObject.SetActive(true);
				_Image00.enabled = true;
				_Image01.enabled = true;
				_Image02.enabled = false;
				_MsgListPanel.gameObject.SetActive(true);
				_PhotoPanel.gameObject.SetActive(false);
				_LogListPanel.gameObject.SetActive(false);

				_MsgListPanel.ChoiceList.ClearPanelList();
				_MsgTimeLine.SetCurrent();
				_MsgArea.SetEmptyText();
				_MsgButton.SetInteractive(false);

				// The fourth corner action is null when opened from the map, so only the first
				// slot leads back there.
				Singleton<CornerButton>.Ins.SetAction
				(
					GetAction(ReturnAdventureMap, ReturnMainMenu, IsFromMap),
					OnTapLog,
					null,
					GetAction(null, ReturnMainMenu, IsFromMap)
				);
				Singleton<StillController>.Ins.SetFalseDispStillFlag();
			};

		System.Action update = () =>
			{
				CheckMessageAutoStart();
			};

		System.Action end = () =>
			{
			};

		_StateMachine.Add(state, start, update, end);
	}

	private void SetupStateChoiceTopic()
	{
		State state = State.ChoiceTopic;

		// Shared by this state's start and update closures. Start sets it to 0 and the check runs
		// before the increment, so the reply layout is applied on the eleventh update after entry,
		// once per entry.
		int count = 0;
		System.Action start = () =>
			{
				_SlideAnimator.SetInteger("ListInt", 1);
				SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);
				_MsgListPanel.ChoiceList.CreateTopics(0);
				_MsgListPanel.TopicTab.SetToggleOn(0);
				// Replaced rather than cleared because tab 0 is shown first and counts as visited.
				_DeleteNewTabList = new List<int>{ 0 };
				_MsgListPanel.TopicTab.gameObject.SetActive(true);
				_Image00.enabled = true;
				ClearGraphicRaycasterInfo();
				SetEnableGraphicRaycaster(true);
				count = 0;
				_MsgArea.SetCanTap(false);

			};

		System.Action update = () =>
		{
			if (count == 10)
			{
				_MsgTimeLine.SetReplyLayout();
			}
			count++;
		};

		// Closing the list restores the normal layout, drops New marks for every tab visited and
		// allows tapping the message area again.
		System.Action end = () =>
			{
				_SlideAnimator.SetInteger("ListInt", 0);
				_Image00.enabled = false;
				_MsgTimeLine.SetNormalLayout();
				Singleton<TopicMan>.Ins.DeleateIsNew(_DeleteNewTabList);
				_DeleteNewTabList.Clear();
				_MsgArea.SetCanTap(true);
			};

		_StateMachine.Add(state, start, update, end);
	}

	private void SetupStateChoiceReply()
	{
		State state = State.ChoiceReply;
		// Same frame delay as ChoiceTopic, with its own counter reset on each entry.
		int count = 0;
		System.Action start = () =>
			{
				_SlideAnimator.SetInteger("ListInt", 1);
				SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);
				ClearGraphicRaycasterInfo();
				SetEnableGraphicRaycaster(true);
				count = 0;
				// Reply choices come from the controller's branch cache, shuffled when its flag is
				// set; topic tabs are hidden because replies have none.
				List<TopicTextMan.TopicTextData> branchList = _MessageEventController.BranchCacheList;
				bool isShuffle = _MessageEventController.isShuffleReply;
				_MsgListPanel.ChoiceList.CreateReplys(branchList, isShuffle);
				_MsgListPanel.ChoiceList.SetToggleOff();
				_MsgListPanel.TopicTab.gameObject.SetActive(false);
				_MsgArea.SetCanTap(false);
			};

		System.Action update = () =>
		{
			if (count == 10)
			{
				_MsgTimeLine.SetReplyLayout();
				_MsgTimeLine.DownScroll();
			}
			count++;
		};

		System.Action end = () =>
			{
				_SlideAnimator.SetInteger("ListInt", 0);
				_MsgTimeLine.SetNormalLayout();
				_MsgArea.SetCanTap(true);
			};
		
		_StateMachine.Add(state, start, update, end);
	}

	private void SetupStateLogMenu()
	{
		State state = State.LogMenu;
		// Receives the previous state. A fresh entry shows tab 0 scrolled to the top (1f), while
		// returning from LogTimeLine restores the last tab and the stored scroll rate.
		System.Action<State> start =
			(pre) =>
			{
				_MsgArea.gameObject.SetActive(false);
				_MsgButton.gameObject.SetActive(false);
				_MsgTimeLine.gameObject.SetActive(false);
				_Image00.enabled = false;
				_Image01.enabled = false;
				_MsgListPanel.gameObject.SetActive(false);
				_LogListPanel.gameObject.SetActive(true);
				UIMan.SaboHeaderTab.gameObject.SetActive(true);

				if (pre != State.LogTimeLine)
				{
					_LogListPanel.CreateTopicList(0);
					OpenAndSetupHeader(0);
					_LogListPanel.SetRectVertical(1f);    // スクロールパーを上に移動
				}
				else
				{
					_LogListPanel.CreateTopicList(_PreSelectLogList);
					OpenAndSetupHeader(_PreSelectLogList);
					_LogListPanel.SetRectVertical(UIMan.ScrollRectVerticalRateForMsgLog);
				}

				// The fourth corner slot returns to the main menu only if the screen was opened
				// from there, otherwise it is empty.
				System.Action tap = GetAction(ReturnMainMenu, null, RecentState == SABOT_OS.State.MainMenu);
				Singleton<CornerButton>.Ins.SetAction(ReturnTimeLine, null, null, tap);
			};

		System.Action update = () =>
		{
		};

		System.Action<State> end =
			(next) =>
			{
				CloseHeader();
				_LogListPanel.gameObject.SetActive(false);
			};

		_StateMachine.Add(state, start, update, end);
	}

	/// <summary>
	/// Rebuilds the four header buttons on each call. Each button fills the list for its index (0
	/// to 3), remembers it in _PreSelectLogList and scrolls to the top; select highlights the
	/// starting one.
	/// </summary>
	private void OpenAndSetupHeader(int select)
	{
		UIMan.SaboHeaderTab.Open();
		UIMan.SaboHeaderTab.Clear();
		UIMan.SaboHeaderTab.CreateButton
		(
			"ストーリー",
			() => 
				{
					SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);
					_LogListPanel.CreateTopicList(0);
					_PreSelectLogList = 0;
					_LogListPanel.SetRectVertical(1f); // スクロールパーを上に移動
				},
			false
		);

		UIMan.SaboHeaderTab.CreateButton
		(
			"ノーマル",
			() => 
				{
					SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);
					_LogListPanel.CreateTopicList(1);
					_PreSelectLogList = 1;
					_LogListPanel.SetRectVertical(1f); // スクロールパーを上に移動
				},
			false
		);
		UIMan.SaboHeaderTab.CreateButton
		(
			"クエスト",
			() =>
				{
					SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);
					_LogListPanel.CreateTopicList(2);
					_PreSelectLogList = 2;
					_LogListPanel.SetRectVertical(1f); // スクロールパーを上に移動
				},
			false
		);
		UIMan.SaboHeaderTab.CreateButton
		(
			"つぶやき",
			() =>
				{
					SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);
					_LogListPanel.CreateTopicList(3);
					_PreSelectLogList = 3;
					_LogListPanel.SetRectVertical(1f); // スクロールパーを上に移動
				},
			false
		);

		UIMan.SaboHeaderTab.SelectButton(select);
	}

	private void CloseHeader()
	{
		UIMan.SaboHeaderTab.Close();
	}

	private void SetupStateLogTimeLine()
	{
		State state = State.LogTimeLine;
		// The first corner action goes back to LogMenu, whose start sees LogTimeLine as the
		// previous state and restores the chosen tab.
		System.Action start = () =>
			{
				_Image01.enabled = true;
				_Image02.enabled = true;
				_MsgTimeLine.gameObject.SetActive(true);
				_MsgTimeLine.DownScroll();
				_LogListPanel.gameObject.SetActive(false);
				Singleton<CornerButton>.Ins.SetAction(ReturnLogMenu, null, null, ReturnMainMenu);
			};

		System.Action update = () =>
		{
		};

		System.Action end = () =>
			{
				_Image02.enabled = false;
			};

		_StateMachine.Add(state, start, update, end);
	}

	private void SetupStateNonDispAndUpdateMsg()
	{
		State state = State.NonDispAndUpdateMsg;
		// Shows nothing; only keeps the auto-start check running while the screen is hidden.
		System.Action start = () =>
			{
			};

		System.Action update = () =>
			{
				CheckMessageAutoStart();
			};

		System.Action end = () =>
			{
			};

		_StateMachine.Add(state, start, update, end);
	}
	#endregion

	#endregion

	#region SetEnableGraphicRaycaster
	/// <summary>
	/// Does nothing if this object has no GraphicRaycaster.
	/// </summary>
	private void SetEnableGraphicRaycaster(bool active)
	{
		GraphicRaycaster gr = GetComponent<GraphicRaycaster>();
		if (gr == null)
		{
			return;
		}

		gr.enabled = active;
	}

	/// <summary>
	/// Clears the EventSystem selection, then runs a raycast with a fresh pointer and discards the
	/// results.
	/// </summary>
	private void ClearGraphicRaycasterInfo()
	{
		GraphicRaycaster gr = GetComponent<GraphicRaycaster>();
		if (gr == null)
		{
			return;
		}

		EventSystem.current.SetSelectedGameObject(null);
		PointerEventData pointer = new PointerEventData(null);	// 適当なのでOK
		List<RaycastResult> list = new List<RaycastResult>();
		gr.Raycast(pointer, list);
	}
	#endregion
	/// <summary>
	/// topicトリの動作の時に呼び出す
	/// </summary>
	void CheckMessageAutoStart()
	{
		// 進行中じゃないなら関係ない
		if (!Singleton<TopicTextMan>.Ins.IsTopicProgress)
		{
			// Nothing to resume unless a topic is in progress.
			return;
		}

		// 進行中のstateがあるなら
		if (_MessageEventController.IsRunning())
		{
			return;
		}

		// Resumed only when the controller is idle, so a running event is never restarted each
		// frame.
		_MessageEventController.Resume();

		if (Singleton<TopicMan>.Ins.StartThanksTopic)
		{
			// The flag is cleared once the controller has been resumed.
			Singleton<TopicMan>.Ins.StartThanksTopic = false;
		}
	}

	/// <summary>
	/// System logs are loaded once in Awake into the current timeline.
	/// </summary>
	void SystemLogLoad()
	{
		MessageDataList list = new MessageDataList();
		list.LoadLogsFromSystem();

		_MsgTimeLine.AddCurrentSystemLog(list.DataList.ToArray());
	}

	/// <summary>
	/// Affects only direct children of this transform.
	/// </summary>
	void SetActiveChild(bool active)
	{
		foreach (var child in transform)
		{
			(child as Transform).gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// いまきたリプライが実行可能なものか探す
	/// </summary>
	/// <param name="ID"></param>
	/// <returns></returns>
	bool IsInteracableReply(string ID)
	{
		// Missing flags or an unknown ID count as executable; otherwise a reply already marked
		// done is not.
		if(_MessageEventController.BranchLoopFlags == null)
		{
			return true;
		}

		if(!_MessageEventController.BranchLoopFlags.ContainsKey(ID))
		{
			return true;
		}
		// もし実行済みだったら実行できない
		return !_MessageEventController.BranchLoopFlags[ID];
	}
	#region テキスト取得

	string GetTextReply(TopicTextMan.TopicTextData data)
	{
		// The branch target ID is mapped to an index in TextCommandList, and that entry's text
		// goes through ReplaceStr.
		int index = _MessageEventController.IDToIndex(data.BranchTargetID);
		return TextReplace.ReplaceStr(Singleton<TopicTextMan>.Ins.TextCommandList[index].Text);
	}
	#endregion
	/// <summary>
	/// No first lines gives an empty string and one line is used directly; with several, the
	/// controller picks which one.
	/// </summary>
	string GetTextTopicFirst(TopicMan.SelectListData data)
	{
		string topicID = data.ID;
		List<TopicTextMan.TopicTextData> firstTopic = Singleton<TopicTextMan>.Ins.GetFirstTopicTextData(topicID);

		if (firstTopic.isEmpty())
		{
			return string.Empty;
		}

		if (firstTopic.Count == 1)
		{
			return TextReplace.ReplaceStr(firstTopic[0].Text);
		}

		TopicTextMan.TopicTextData text = _MessageEventController.GetFirstData(firstTopic.ToArray());
		return TextReplace.ReplaceStr(text.Text);
	}
	/// <summary>
	/// IDs starting with "bo" are looked up in the income table, others in the topic table; the
	/// next two methods use the same split.
	/// </summary>
	public string GetTopicTitle(string topicID)
	{
		if(topicID.StartsWith("bo"))
		{
			return Singleton<TopicMan>.Ins.GetIncomeTableData(topicID).Name;
		}
		return Singleton<TopicMan>.Ins.GetTopicData(topicID).Name;
	}

	public string GetQuestID(string topicID)
	{
		if(topicID.StartsWith("bo"))
		{
			return Singleton<TopicMan>.Ins.GetIncomeTableData(topicID).OnMonitorID;
		}
		return Singleton<TopicMan>.Ins.GetTopicData(topicID).SetMonitorEventID;
	}

	public string GetHasStillReward(string topicID)
	{
		if(topicID.StartsWith("bo"))
		{
			return Singleton<TopicMan>.Ins.GetIncomeTableData(topicID).OnStillID;
		}
		return Singleton<TopicMan>.Ins.GetTopicData(topicID).SetStillID;
	}


	/// <summary>
	/// True only for the three player tags; a name that fails HasValue is false.
	/// </summary>
	public bool IsPlayer(string name)
	{
		if (!name.HasValue())
		{
			return false;
		}
		else if (name.IsAny (new string[]{"<PL_N>", "<PL_M>", "<PL_H>"}))
		{
			return true;
		}

		return false;
	}
		
	#region Callback

	/// <summary>
	/// With a photo open this only unlocks the corner buttons and stays; otherwise it parks in Init
	/// before the OS returns to the main menu.
	/// </summary>
	public void ReturnMainMenu()
	{
		if (_IsOpenPhoto)
		{
			Singleton<CornerButton>.Ins.setButtonsLock(false);
			return;
		}
		_StateMachine.SetState(State.Init);
		Singleton<SABOT_OS>.Ins.ReturnMainMenu();
	}

	public void ReturnAdventureMap()
	{
		if (_IsOpenPhoto)
		{
			Singleton<CornerButton>.Ins.setButtonsLock(false);
			return;
		}
		_StateMachine.SetState(State.Init);
		Singleton<SABOT_OS>.Ins.ChangeState(SABOT_OS.State.AdvMap);
	}

	/// <summary>
	/// タイムラインに戻る関数
	/// </summary>
	public void ReturnTimeLine()
	{
		_StateMachine.SetState(State.TimeLine);
	}

	public void ReturnLogMenu()
	{
		_StateMachine.SetState(State.LogMenu);
	}

	/// <summary>
	/// Same transition as ReturnLogMenu; LogMenu start handles the corner buttons.
	/// </summary>
	public void OnTapLog()
	{
		_StateMachine.SetState(State.LogMenu);
	}

	#endregion
}
