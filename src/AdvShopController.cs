/*
 * Runs the shop conversation in the adventure scene as a state machine advanced once per frame. It
 * follows a cafeteria flow (the Func1xxxx states) or a general shop flow (the Func2xxxx states),
 * depending on the area AdventureMan reports. Start registers the enter, update and leave handlers
 * of every state and then sets Init. Update advances the text timer and then runs the current
 * state's update. Text states load their line from ShopTexts and move on once the text is fully
 * shown and _time exceeds NEXT_TIME. A dialog's button callbacks move the machine out of CWait or
 * GWait, and both flows end in Uninit, which fades out, advances the time zone and changes scene.
 */
using UnityEngine;

public class AdvShopController : MonoBehaviour
{
	// ステートマシンで使用するステート群
	private enum State
	{
		// 状態なし
		None = 0,
		// 初期化中
		Init = 1,

		// 食堂ショップ:挨拶
		Func10000 = 2,
		// 食堂ショップ:商品リスト
		Func10001 = 3,
		// 食堂ショップ:(イベント有)素材不足メッセージ②
		Func10002a = 4,
		// 食堂ショップ:交換可能ダイアログ
		Func10002b = 5,
		// 食堂ショップ:素材不足メッセージ①
		Func10003 = 6,
		// 食堂ショップ:素材不足メッセージ②
		Func10004 = 7,
		// 食堂ショップ:商品交換
		Func10005 = 8,
		// 食堂ショップ:やめた場合
		Func10006 = 9,
		// 食堂ショップ:やめた場合メッセージ
		Func10007 = 10,

		// 交換中ウェイト
		CWait = 11,


		// ショップ:挨拶
		Func20000 = 12,
		// ショップ:商品リスト
		Func20001 = 13,
		// ショップ:交換可能ダイアログ
		Func20002 = 14,
		// ショップ:商品交換
		Func20003 = 15,
		// ショップ:やめた場合
		Func20004 = 16,
		// ショップ:やめた場合メッセージ
		Func20005 = 17,

		// 交換中ウェイト
		GWait = 18,

		// 破棄中
		Uninit = 19
	}
	// 現在のステート
	private StateMachine<State> _stateMachine = new StateMachine<State>();
	// テキスト
	private UIAdventureTextArea _TextArea;
	
	// 次の遷移までに要する時間
	private static readonly float NEXT_TIME = 0.5f;
	/// <summary>
	/// Counts seconds only after the current text has been fully shown (see TextEndCheck), and each
	/// text state resets it to zero on entry. Because the test is a strict greater-than against
	/// 0.5, at a steady 60 fps a transition fires roughly 30 frames after the text ends.
	/// </summary>
	private float _time;
	
	// 食堂BGM番号
	private static readonly int CAFE_BGM_ID = 21;
	// ショップBGM番号
	private static readonly int SHOP_BGM_ID = 26;

	// 開始時に呼び出されるメソッド
	private void Start()
	{
		// テキストのコンポーネントを取得
		_TextArea = transform.parent.FindChild("UI/TextAreaPanel").GetComponent<UIAdventureTextArea>();
		// テキストエリアを非表示にしておく
		_TextArea.SetDisp(false);
		// 話者を空にしておく
		_TextArea.SetTalker(string.Empty, string.Empty);
		// テキストを空にしておく
		_TextArea.SetText(string.Empty);
		
		// ステートマシン名の設定
		// 引数:ステートマシンの名前。
		_stateMachine.SetStateMachineName(this);
		
		// ステートの登録
		SetupStateNone();
		// Every state is registered before the machine is first set to Init below, so any
		// transition target already exists when a handler runs.
		SetupStateInit();
		
		SetupStateFunc10000();
		SetupStateFunc10001();
		SetupStateFunc10002a();
		SetupStateFunc10002b();
		SetupStateFunc10003();
		SetupStateFunc10004();
		SetupStateFunc10005();
		SetupStateFunc10006();
		SetupStateFunc10007();

		SetupStateCWait();
		
		SetupStateFunc20000();
		SetupStateFunc20001();
		SetupStateFunc20002();
		SetupStateFunc20003();
		SetupStateFunc20004();
		SetupStateFunc20005();

		SetupStateGWait();
		
		SetupStateUninit();
		
		// ステートマシンの初期状態を訪問
		_stateMachine.SetState(State.Init);
	}
	
	// フレーム毎の更新
	private void Update()
	{
		// テキストの末尾まで送り切ったか
		TextEndCheck();

		// ステートマシンを実行（主にステートクラスのUpdateが毎フレーム呼ばれる）
		_stateMachine.UpdateState();
	}

	// ステート定義
	private void SetupStateNone()
	{
		// None is an idle state whose three handlers do nothing. Once Uninit switches here, the
		// controller stops driving the shop, while Update still calls TextEndCheck each frame.
		System.Action EnterMethod = ()
			=> {
			return;
		};
		
		System.Action UpdateMethod = ()
			=> {
			return;
		};
		
		System.Action LeaveMethod = ()
			=> {
			return;
		};
		
		// ステート登録
		_stateMachine.Add(State.None, EnterMethod, UpdateMethod, LeaveMethod);
	}

	private void SetupStateInit()
	{
		// Chooses background and music by the same LoadAdvEventArea test that Init's update
		// repeats, so both agree on the area. The music IDs go through RequestSE like the other
		// sounds, and SE 118 and a one-second fade from black start together.
		System.Action EnterMethod = ()
			=> {
			// 呼び出し元によって 食堂か別店か場所がわかるため
			// AdventureManから食堂か別店かを取り出す(LoadAdvEventArea)
			if (Singleton<AdventureMan>.Ins.LoadAdvEventArea == AdventureMan.Area.Cafeteria) {
                // 背景設定（食堂）
                Singleton<AdventureSystem>.Ins.SetBGTexture("bg_01");
                // 食堂BGM再生
                SoundMan.RequestSE(CAFE_BGM_ID);
			} else {
                // 背景設定（店）
                Singleton<AdventureSystem>.Ins.SetBGTexture("bg_02");
                // 店BGM再生
                SoundMan.RequestSE(SHOP_BGM_ID);
			}

			// ドキドキのＳＥを再生
			SoundMan.RequestSE(118);
			// フェード開始（ブラックイン）
			FadeManager.setBlackIn(1f);
			return;
		};
		
		// Polls FadeManager.IsFade every frame and does nothing until the fade-in ends. It then
		// shows the text area, sets the talker and portrait for the area, and hands over to the
		// matching greeting state, which is where the two flows split.
		System.Action UpdateMethod = ()
			=> {
			// フェードが終わったか
			if (!FadeManager.IsFade) {
				// テキストを表示する
				_TextArea.SetDisp(true);
				// 食堂で遊んでいる
				if (Singleton<AdventureMan>.Ins.LoadAdvEventArea == AdventureMan.Area.Cafeteria) {
					// 話者の設定（食堂のおばさん）
					_TextArea.SetTalker("食堂のおばさん", string.Empty);
					// 立ち絵の設定
					Singleton<AdventureSystem>.Ins.SetNPCTexture("ID_npc0_0000", AdventureEventMan.NPCDirection.Normal);
					// 食堂の挨拶セリフ
					_stateMachine.SetState(State.Func10000);
				} else {
					// 話者の設定（店主）
					_TextArea.SetTalker("店主", string.Empty);
					// 立ち絵の設定
					Singleton<AdventureSystem>.Ins.SetNPCTexture("ID_npc0_0100", AdventureEventMan.NPCDirection.Normal);
					// 店の挨拶セリフ
					_stateMachine.SetState(State.Func20000);
				}
			}
			return;
		};
		
		System.Action LeaveMethod = ()
			=> {
			return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Init, EnterMethod, UpdateMethod, LeaveMethod);
	}

	private void SetupStateFunc10000()
	{
		// Resets _time so the greeting waits for its own text. The line comes from ShopTexts under
		// the key State_to_Id returns for the current state, which here is "10000".
		System.Action EnterMethod = ()
			=> {
				// 経過時間の初期化
				_time = 0f;
				// テキストを流す
				_TextArea.SetText(Singleton<AdventureEventMan>.Ins.ShopTexts[State_to_Id(_stateMachine.CurrentState)]);
				return;
		};
		
		// Leaves only after the text has fully shown and more than NEXT_TIME seconds have passed.
		// The cafeteria product list is built here, before Func10001 resets it on entry.
		System.Action UpdateMethod = ()
			=> {
				// 次のステートへの遷移確認
				if (_time > NEXT_TIME) {
					// 店はじまりの音
					SoundMan.RequestSE(206);

					// 商品リスト作成
					Singleton<AdventureSystem>.Ins.CreateCafeteriaShopUI();

					// 商品リストのステートへ
					_stateMachine.SetState(State.Func10001);
				}
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Func10000, EnterMethod, UpdateMethod, LeaveMethod);
	}
	
	private void SetupStateFunc10001()
	{
		// Each entry resets the shop UI and blanks the text area, including returns after a cancel
		// in the dialog or a refused selection.
		System.Action EnterMethod = ()
			=> {
				// UIのリセット
				Singleton<AdventureSystem>.Ins.ShopUIReset();
				// テキストを空にしておく
				_TextArea.SetText(string.Empty);
				return;
		};
		
		// Checks the Back button and then the item selection in the same frame. An empty matid
		// means the item needs no material and always goes to confirmation; otherwise isEnable
		// chooses between refusal SE 217 and confirmation.
		System.Action UpdateMethod = ()
			=> {
				// 「商品をやめる」ボタン
				if (Singleton<AdventureSystem>.Ins.IsBackButton) {
					// 店を閉める音
					SoundMan.RequestSE(206);
					// フェードの方へ飛ばす
					_stateMachine.SetState(State.Func10006);
				}
				// 商品を決定した
				if (Singleton<AdventureSystem>.Ins.SelectedItem != null) {
					// 材料は必要か
					if (Singleton<AdventureSystem>.Ins.SelectedItem.matid == string.Empty) {
						// 決定音
						SoundMan.RequestSE(206);
						// 材料が要らないので、交換へ
						_stateMachine.SetState(State.Func10002a);
					} else {
						// 材料があるか
						if (!Singleton<AdventureSystem>.Ins.SelectedItem.isEnable) {
							// 決定不可音
							SoundMan.RequestSE(217);
							// A disabled item does not leave the list. ReloadState is called
							// instead of a transition, and the refusal sound is the only feedback.
							_stateMachine.ReloadState();
						} else {
							// 決定音
							SoundMan.RequestSE(206);
							// 材料あるので、交換へ
							_stateMachine.SetState(State.Func10002a);
						}
					}
				}
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Func10001, EnterMethod, UpdateMethod, LeaveMethod);
	}

	private void SetupStateFunc10002a()
	{
		System.Action EnterMethod = ()
			=> {
				return;
		};
		
		// Does nothing on entry and forwards to Func10002b on its first update, so the dialog
		// opens one update later.
		System.Action UpdateMethod = ()
			=> {
				_stateMachine.SetState(State.Func10002b);
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Func10002a, EnterMethod, UpdateMethod, LeaveMethod);
	}
	
	private void SetupStateFunc10002b()
	{
		System.Action EnterMethod = ()
			=> {
				return;
		};
		
		// The dialog is built in Update, and the same call sets CWait at its end, so the dialog is
		// created once per visit. Its button callbacks are the only code shown that moves the
		// machine out of CWait.
		System.Action UpdateMethod = ()
			=> {
				// 交換確認ダイアログ呼び出しＳＥ
				SoundMan.RequestSE(SoundDefine.SEList.UI_GET);

				// ダイアログを生成
				Singleton<DialogSystem>.Ins.CreateDialog("dia_1301",
					new DialogSystem.ButtonEvents(
						() => {
							// Each callback acts only while the machine is still in CWait, so a
							// press after the state has moved on is ignored. The first button goes
							// to the exchange, the second and fourth return to the list, and the
							// third slot is passed null.
							if (_stateMachine.CurrentState == State.CWait) {
								// 交換
								_stateMachine.SetState(State.Func10005);
							}
						},
						() => {
							if (_stateMachine.CurrentState == State.CWait) {
								// キャンセル
								_stateMachine.SetState(State.Func10001);
							}
						},
						null,
						() => {
							if (_stateMachine.CurrentState == State.CWait) {
								// キャンセル
								_stateMachine.SetState(State.Func10001);
							}
						}
					),
					"item_ID_" + Singleton<AdventureSystem>.Ins.SelectedItem.itemid.SubStringLast(4),
					new string[]{
						Singleton<AdventureSystem>.Ins.SelectedItem.itemName.text,
						Singleton<ItemMan>.Ins.GetItemData(Singleton<AdventureSystem>.Ins.SelectedItem.itemid).Description,
					}
				);
				// 決定またはメニューボタン押下時のSE指定
				Singleton<DialogSystem>.Ins.GetLatestDialogController().SetButtonSE(
					SoundDefine.SEList.UI_OK, SoundDefine.SEList.UI_OK, SoundDefine.SEList.UI_OK, SoundDefine.SEList.UI_MENUBEEP);

				// ダイアログの完了を待つ・・・完了時にステートは進む
				_stateMachine.SetState(State.CWait);
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Func10002b, EnterMethod, UpdateMethod, LeaveMethod);
	}

	private void SetupStateFunc10003()
	{
		// Replaces every "<<素材名>>" placeholder in the text with the needItem text of the selected
		// item. _time is reset so the wait starts from this text.
		System.Action EnterMethod = ()
			=> {
				// 経過時間の初期化
				_time = 0f;
				// テキストに埋め込む素材名を取り出す
				string matname = Singleton<AdventureSystem>.Ins.SelectedItem.needItem.text;
				// テキストを流す
				string temp = Singleton<AdventureEventMan>.Ins.ShopTexts[State_to_Id(_stateMachine.CurrentState)].Replace("<<素材名>>", matname);
				_TextArea.SetText(temp);
				return;
		};
		
		// After the delay it moves to CWait, where nothing happens until a dialog callback changes
		// the state.
		System.Action UpdateMethod = ()
			=> {
				// 次のステートへの遷移確認
				if (_time > NEXT_TIME) {
					// ダイアログを開く
					_stateMachine.SetState(State.CWait);
				}
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Func10003, EnterMethod, UpdateMethod, LeaveMethod);
	}
	
	private void SetupStateFunc10004()
	{
		// Shows the same material-name substitution as Func10003, but afterwards returns to the
		// list instead of waiting.
		System.Action EnterMethod = ()
			=> {
				// 経過時間の初期化
				_time = 0f;
				// テキストに埋め込む素材名を取り出す
				string matname = Singleton<AdventureSystem>.Ins.SelectedItem.needItem.text;
				// テキストを流す
				string temp = Singleton<AdventureEventMan>.Ins.ShopTexts[State_to_Id(_stateMachine.CurrentState)].Replace("<<素材名>>", matname);
				_TextArea.SetText(temp);
				return;
		};

		// After the delay the flow goes back to Func10001, whose entry resets the shop UI.
		System.Action UpdateMethod = ()
			=> {
				// 次のステートへの遷移確認
				if (_time > NEXT_TIME) {
					// UIを戻す
					_stateMachine.SetState(State.Func10001);
				}
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Func10004, EnterMethod, UpdateMethod, LeaveMethod);
	}

	private void SetupStateFunc10005()
	{
		// The exchange happens once, on entry: the shop UI is hidden, VaryItem(-1) removes one
		// unit of matid when the item needs a material, and one unit of itemid is granted. Items
		// with an empty matid skip the deduction.
		System.Action EnterMethod = ()
			=> {
				// Sampleリストと決定項目を非表示
				Singleton<AdventureSystem>.Ins.DispShopUI(false);
				// 素材をDBから減らす
				if (Singleton<AdventureSystem>.Ins.SelectedItem.matid != string.Empty) {
					Singleton<ItemMan>.Ins.VaryItem(Singleton<AdventureSystem>.Ins.SelectedItem.matid, -1);
				}
				// DBへ商品追加
				Singleton<ItemMan>.Ins.GetItem(Singleton<AdventureSystem>.Ins.SelectedItem.itemid, 1);
				return;
		};
		
		// Moves straight on to the farewell, so this state lasts a single update after its enter.
		System.Action UpdateMethod = ()
			=> {
				// 終了のステートへ
				_stateMachine.SetState(State.Func10007);
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Func10005, EnterMethod, UpdateMethod, LeaveMethod);
	}
	
	private void SetupStateFunc10006()
	{
		System.Action EnterMethod = ()
			=> {
				return;
		};
		
		// Leaving from the list passes through here to the farewell without touching any items.
		System.Action UpdateMethod = ()
			=> {
				// 終了のステートへ
				_stateMachine.SetState(State.Func10007);
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Func10006, EnterMethod, UpdateMethod, LeaveMethod);
	}

	private void SetupStateFunc10007()
	{
		// Shows the farewell text for both buying and leaving. After the text has shown and the
		// delay has passed, Uninit takes over.
		System.Action EnterMethod = ()
			=> {
				// 経過時間の初期化
				_time = 0f;
				// テキストを流す
				_TextArea.SetText(Singleton<AdventureEventMan>.Ins.ShopTexts[State_to_Id(_stateMachine.CurrentState)]);
				return;
		};
		
		System.Action UpdateMethod = ()
			=> {
				// 次のステートへの遷移確認
				if (_time > NEXT_TIME) {
					// 破棄ステートへ
					_stateMachine.SetState(State.Uninit);
				}
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Func10007, EnterMethod, UpdateMethod, LeaveMethod);
	}

	private void SetupStateCWait()
	{
		System.Action EnterMethod = ()
			=> {
				return;
		};
		
		// Holds the cafeteria flow with empty handlers while the dialog is open. Only the
		// callbacks created in Func10002b move it on.
		System.Action UpdateMethod = ()
			=> {
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.CWait, EnterMethod, UpdateMethod, LeaveMethod);
	}
	
	private void SetupStateFunc20000()
	{
		System.Action EnterMethod = ()
			=> {
				// 経過時間の初期化
				_time = 0f;
				// テキストを流す
				_TextArea.SetText(Singleton<AdventureEventMan>.Ins.ShopTexts[State_to_Id(_stateMachine.CurrentState)]);
				return;
		};
		
		// Uses the same timing as the cafeteria greeting, but builds the general shop list and
		// plays no start sound.
		System.Action UpdateMethod = ()
			=> {
				// 次のステートへの遷移確認
				if (_time > NEXT_TIME) {
					// 商品リスト作成
					Singleton<AdventureSystem>.Ins.CreateGeneralShopUI();
					// 商品リストのステートへ
					_stateMachine.SetState(State.Func20001);
				}
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Func20000, EnterMethod, UpdateMethod, LeaveMethod);
	}
	
	private void SetupStateFunc20001()
	{
		System.Action EnterMethod = ()
			=> {
				// UIのリセット
				Singleton<AdventureSystem>.Ins.ShopUIReset();
				// テキストを空にしておく
				_TextArea.SetText(string.Empty);
				return;
		};
		
		// The general shop has no material check: any selected item goes to confirmation with SE
		// 200. Back goes to the farewell through Func20004.
		System.Action UpdateMethod = ()
			=> {
				// 「商品をやめる」ボタン
				if (Singleton<AdventureSystem>.Ins.IsBackButton) {
					// ボタンSE
					SoundMan.RequestSE(200);
					// フェードの方へ飛ばす
					_stateMachine.SetState(State.Func20004);
				}
				// 商品を決定した
				if (Singleton<AdventureSystem>.Ins.SelectedItem != null) {
					// ボタンSE
					SoundMan.RequestSE(200);
					// 交換へ
					_stateMachine.SetState(State.Func20002);
				}
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Func20001, EnterMethod, UpdateMethod, LeaveMethod);
	}

	private void SetupStateFunc20002()
	{
		System.Action EnterMethod = ()
			=> {
				// 経過時間の初期化
				_time = 0f;
				return;
		};
		
		// As in the cafeteria flow, the dialog opens once and the state becomes GWait in the same
		// update. Here the icon, name and description all come from ItemMan's data for the
		// selected itemid, and only two callbacks are given.
		System.Action UpdateMethod = ()
			=> {
				// 交換確認ダイアログ呼び出しＳＥ
				SoundMan.RequestSE(SoundDefine.SEList.UI_GET);

				// ダイアログを生成
				Singleton<DialogSystem>.Ins.CreateDialog("dia_1300",
					new DialogSystem.ButtonEvents(
						() => {
							// Acts only while the machine is in GWait. The first button goes to
							// the exchange and the second goes back to the list.
							if (_stateMachine.CurrentState == State.GWait) {
								// 交換
								_stateMachine.SetState(State.Func20003);
							}
						},
						() => {
							if (_stateMachine.CurrentState == State.GWait) {
								// キャンセル
								_stateMachine.SetState(State.Func20001);
							}
						}
					),
					Singleton<ItemMan>.Ins.GetItemData(Singleton<AdventureSystem>.Ins.SelectedItem.itemid).IconID,
					new string[]{
						Singleton<ItemMan>.Ins.GetItemData(Singleton<AdventureSystem>.Ins.SelectedItem.itemid).Name,
						Singleton<ItemMan>.Ins.GetItemData(Singleton<AdventureSystem>.Ins.SelectedItem.itemid).Description,
					}
				);
				// 決定またはメニューボタン押下時のSE指定
				Singleton<DialogSystem>.Ins.GetLatestDialogController().SetButtonSE(
					SoundDefine.SEList.UI_OK, SoundDefine.SEList.UI_OK, SoundDefine.SEList.UI_OK, SoundDefine.SEList.UI_MENUBEEP);

				// ダイアログの完了を待つ・・・完了時にステートは進む
				_stateMachine.SetState(State.GWait);
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Func20002, EnterMethod, UpdateMethod, LeaveMethod);
	}

	private void SetupStateFunc20003()
	{
		// Grants one unit of the selected item on entry and removes no material, unlike Func10005.
		System.Action EnterMethod = ()
			=> {
				// Sampleリストと決定項目を非表示
				Singleton<AdventureSystem>.Ins.DispShopUI(false);
				// DBへ商品追加
				Singleton<ItemMan>.Ins.GetItem(Singleton<AdventureSystem>.Ins.SelectedItem.itemid, 1);
				return;
		};
		
		System.Action UpdateMethod = ()
			=> {
				// 終了のステートへ
				_stateMachine.SetState(State.Func20005);
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Func20003, EnterMethod, UpdateMethod, LeaveMethod);
	}
	
	private void SetupStateFunc20004()
	{
		System.Action EnterMethod = ()
			=> {
				return;
		};
		
		// Leaving from the general shop list passes straight through to the farewell.
		System.Action UpdateMethod = ()
			=> {
				// 終了のステートへ
				_stateMachine.SetState(State.Func20005);
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Func20004, EnterMethod, UpdateMethod, LeaveMethod);
	}
	
	private void SetupStateFunc20005()
	{
		System.Action EnterMethod = ()
			=> {
				// 経過時間の初期化
				_time = 0f;
				// テキストを流す
				_TextArea.SetText(Singleton<AdventureEventMan>.Ins.ShopTexts[State_to_Id(_stateMachine.CurrentState)]);
				return;
		};
		
		System.Action UpdateMethod = ()
			=> {
				// 次のステートへの遷移確認
				if (_time > NEXT_TIME) {
					// 破棄ステートへ
					_stateMachine.SetState(State.Uninit);
				}
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Func20005, EnterMethod, UpdateMethod, LeaveMethod);
	}
	
	private void SetupStateGWait()
	{
		// Mirrors CWait for the general shop. Nothing runs until a Func20002 dialog callback
		// changes the state.
		System.Action EnterMethod = ()
			=> {
				return;
		};
		
		System.Action UpdateMethod = ()
			=> {
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.GWait, EnterMethod, UpdateMethod, LeaveMethod);
	}
	private void SetupStateUninit()
	{
		// Hides the text area only if it was found in Start, then requests SE 0 and starts a
		// one-second fade to black.
		System.Action EnterMethod = ()
			=> {
			if (_TextArea != null) {
				// テキストエリアを非表示にしておく
				_TextArea.SetDisp(false);
			}
			// 環境音停止
			SoundMan.RequestSE(0);
			// フェード開始（ブラックアウト）
			FadeManager.setBlackOut(1f);
			return;
		};
		
		// Once the fade ends, ProgressTimeZone(true) runs before TimeZoneNow is read. Afternoon
		// requests AdvMap and any other zone requests MainMenu; the scene then changes and the
		// machine is parked in None so this block does not repeat on later frames.
		System.Action UpdateMethod = ()
			=> {
				// フェードが終わったらシーン切り替え（AdventureMap or MenuScene）
				if (!FadeManager.IsFade) {
					// 時間を進める
					Singleton<MainSystem>.Ins.ProgressTimeZone(true);

					// タイムゾーンが昼過ぎか
					if (Singleton<MainSystem>.Ins.TimeZoneNow == MainSystem.TimeZone.Afternoon) {
						// フェード後に初期化するので移譲連絡
						SABOT_OS.RequestStateChange(SABOT_OS.State.AdvMap);
					} else {
						// フェード後に初期化するので移譲連絡
						SABOT_OS.RequestStateChange(SABOT_OS.State.MainMenu);
					}

					// メインメニューへ移行
					SceneMan.Change(SceneMan.Scene.MainMenu, false, SysDef.InGameStartState.NONE);
					// ステートマシを止める
					_stateMachine.SetState(State.None);
				}
				return;
		};
		
		System.Action LeaveMethod = ()
			=> {
				return;
		};
		
		// ステート登録
		_stateMachine.Add(State.Uninit, EnterMethod, UpdateMethod, LeaveMethod);
	}
	
	
	// ステートから入っているsemaCsv番号への変換
	private string State_to_Id(State state)
	{
		// Maps each state to the key of its ShopTexts entry: for example, Func10002a gives
		// "10002a" and Init gives "START". None and Uninit have no case and get an empty string.
		switch (state) {
		case State.Init:     return "START";
		case State.Func10000: return "10000";
		case State.Func10001: return "10001";
		case State.Func10002a:return "10002a";
		case State.Func10002b:return "10002b";
		case State.Func10003: return "10003";
		case State.Func10004: return "10004";
		case State.Func10005: return "10005";
		case State.Func10006: return "10006";
		case State.Func10007: return "10007";
		case State.CWait:     return "CWait";
		case State.Func20000: return "20000";
		case State.Func20001: return "20001";
		case State.Func20002: return "20002";
		case State.Func20003: return "20003";
		case State.Func20004: return "20004";
		case State.Func20005: return "20005";
		case State.GWait:     return "GWait";
		}
		return string.Empty;
	}
	
	
	/// <summary>
	/// Adds the frame's deltaTime to _time only while IsTextEnd holds, so the delay measured
	/// against NEXT_TIME starts once the text has fully run. Update calls this before UpdateState,
	/// so the current frame's time is included in that frame's checks.
	/// </summary>
	private void TextEndCheck()
	{
		// テキストの末尾まで送り切ったら
		if (_TextArea.IsTextEnd) {
			// タイマーを進める
			_time += Time.deltaTime;
		}
	}
}
