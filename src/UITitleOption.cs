/*
 * Runs the title screen's option menu as a state machine. Awake finds and hides the sub-panels,
 * registers begin, update and leave callbacks for each State, wires the menu buttons and then
 * deactivates the object, so nothing updates until Open enters Menu. Buttons and dialog callbacks
 * only request states through SetState; the registered callbacks show and hide panels, swap the
 * corner button's action and open dialogs. Restore runs through Restore, then RestoreAndroid, then
 * either RestoreOk or TimeOutDialog, and TimeOutDialog can retry RestoreAndroid. RestoreDownload
 * and RestoreResourceLoad fill one loading gauge, 0 to 0.8 for the download and 0.8 to 1.0 for
 * resource loading.
 */
using Purchase;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UITitleOption : UIMonoBehaviour
{
	/// <summary>
	/// ステートマシン
	/// </summary>
	[System.Serializable]
	private class StateMachine : StateMachine<State> { }

	
	/// <summary>
	/// 状態
	/// </summary>
	private enum State : int
	{
		Init,					// 初期化中
		Menu,					// メニュー
		Setting,				// 設定
		TermsOfUse,				// 利用規約
		TradingLaw,				// 特定商取引法に基づく表記
		RightsNotation,			// 権利表記
		RestoreFirstDialog,		// 再リストア確認ダイアログ
		Restore,				// 再リストア
		RestoreWaitCanUseIsContentDownload,	//	ContentDownloadで使えるのか確認
		RestoreAndroid,			//	再リストア中android
		RestoreDownload,		// リストア中IOS
		TimeOutDialog,			// タイムアウトダイアログ
		RestoreResourceLoad,	// リストア中リソースのロード
		RestoreOk,				// 再リストア完了
		/// <summary>
		/// Open an external page, then fall back to Menu on the next update.
		/// </summary>
		ContactUs,
		HomePage,
	}

	/// <summary>
	/// ステートマシン
	/// </summary>
	private StateMachine _StateMachine = new StateMachine();


	/// <summary>
	/// Panels are found in Awake by child name; each is shown in its state's begin and hidden in
	/// its leave.
	/// </summary>
	private SettingUI _Settings;
	/// <summary>設定UIプレハブ</summary>
	[SerializeField]
	private GameObject _SettingPrefab = null;
	
	private UITitleUserPolicy _UserPolicy;
	private UITitleTradingLaw _TradingLaw;
	private UITitleRights _Rights  ;

	/// <summary>
	/// Filled by SetupButton in the order SetupButtons calls it; SetInteractiveButtons switches
	/// every entry at once.
	/// </summary>
	private List<UIButton> _ButtonList = new List<UIButton>();
	private UIButton _SettingButton;
	private UIButton _TermsOfUseButton;
	private UIButton _TraidingLawButton;
	private UIButton _RightNotationButton;
	private UIButton _RestoreButton;
	private UIButton _ContactUsButton;
	private UIButton _HomePageButton;
	private GameObject _Header;
	/// <summary>
	/// Shared back button: Menu gives it the close-screen action, and the panel states replace that
	/// with a return to Menu.
	/// </summary>
	private CornerButton _CornerButton;

	//	演出用
	private Animator _FadeAnimator;

	//	リソースロードの準備用
	private float _LoadRate = 0.0f;
	/// <summary>
	/// _LoadRate and _IsEndLoad are written by the LoadData coroutine and polled by
	/// RestoreResourceLoad's update each frame.
	/// </summary>
	private bool _IsEndLoad = false;

	/// <summary>
	/// 起こす処理
	/// </summary>
	void Awake()
	{
		// Each panel is disabled right after lookup, so all panels start hidden until a state's
		// begin shows one.
		_Settings = this.GetDeepChildComponent<SettingUI>("SettingsUI");
		_Settings.gameObject.SetActive(false);

		_UserPolicy = this.GetDeepChildComponent<UITitleUserPolicy>("UserPolicy");
		_UserPolicy.gameObject.SetActive(false);
		_TradingLaw = this.GetDeepChildComponent<UITitleTradingLaw>("Tokutei");
		_TradingLaw.gameObject.SetActive(false);
		_Rights = this.GetDeepChildComponent<UITitleRights>("Rights");
		_Rights.gameObject.SetActive(false);

		_Header = this.GetDeepChildObject("Header");

		//	アニメータの取得
		_FadeAnimator = this.GetDeepChildComponent<Animator>("../Fade");

		//	CornerButtonのセットアップ
		SetupCornerButton();

		SetupState();
		SetupButtons();

		// Deactivated so Update, and with it the state machine, stays idle until Open reactivates
		// the object.
		gameObject.SetActive(false);
	}



	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		_StateMachine.UpdateState();
	}



	/// <summary>
	/// 開く処理
	/// </summary>
	public void Open()
	{
		// Opening is skipped unless AnimatorExtension.IsName reports the fade Animator at
		// FadeDefault on layer 0.
		if (AnimatorExtension.IsName(_FadeAnimator, "FadeDefault", 0) == false)
		{
			return;
		}
		gameObject.SetActive(true);
		// Entering Menu runs its begin, which rewires the corner button and re-enables the menu
		// buttons.
		_StateMachine.SetState(State.Menu, true, true);

		//	SE再生
		SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
	}



	/// <summary>
	/// ステートのセットアップ
	/// </summary>
	private void SetupState()
	{
		_StateMachine.SetStateMachineName(this);

		SetupStateInit();
		SetupStateMenu();
		SetupStateSetting();
		SetupStateTermsOfUse();
		SetupStateTradingLaw();
		SetupStateRightsNotation();
		SetupStateRestore();
		SetupStateRestoreWaitCanUseIsContentDownload();
		SetupStateRestoreDownload();
		SetupStateRestoreAndroid();
		SetupStateRestoreFirstDialog();
		SetupStateRestoreTimeOutDialog();
		SetupStateRestoreResourceLoad();
		SetupStateRestoreOk();
		SetupStateContactUs();
		SetupStateHomePage();
	}



	/// <summary>
	/// 初期化中ステートのセットアップ
	/// </summary>
	private void SetupStateInit()
	{
		// Init has no callbacks; the corner button's close action enters it so that Menu's leave
		// locks the buttons before the screen is hidden.
		var state = State.Init;
		System.Action begine = () => { };
		System.Action update = () => { };
		System.Action leave  = () => { };
		_StateMachine.Add(state, begine, update, leave);
	}



	/// <summary>
	/// メニューステートのセットアップ
	/// </summary>
	private void SetupStateMenu()
	{
		var state = State.Menu;
		// Menu's begin restores the close action on the corner button, because every panel state
		// overwrites it with a return-to-Menu action.
		System.Action begine = () => {
			//	ボタンを有効化
			SetupCornerButton();
			SetInteractiveButtons(true);
			_Header.SetActive(true);
		};
		System.Action update = () => { };
		// Leaving Menu for any state, including the restore dialogs and the link states, locks the
		// menu buttons until Menu is entered again.
		System.Action leave  = () => {
			//	ボタンを無効化
			SetInteractiveButtons(false);
		};
		_StateMachine.Add(state, begine, update, leave);
	}



	/// <summary>
	/// 環境設定ステートのセットアップ
	/// </summary>
	private void SetupStateSetting()
	{
		var state = State.Setting;
		// Panel states share one pattern: begin shows the panel, points the corner button back to
		// Menu and hides the header; leave hides the panel, and Menu's begin shows the header
		// again.
		System.Action begine = () => {
			//	設定UIを有効化
			_Settings.gameObject.SetActive(true);

			//	メニューに戻るボタンのセットアップ
			_CornerButton.SetAction(() => { _StateMachine.SetState(State.Menu, true, true); });
			//	ヘッダー情報の無効化
			_Header.SetActive(false);
		};
		System.Action update = () => { };
		System.Action leave  = () => {
			//	設定UIを無効化
			_Settings.gameObject.SetActive(false);
		};
		_StateMachine.Add(state, begine, update, leave);
	}



	/// <summary>
	/// 利用規約ステートのセットアップ
	/// </summary>
	private void SetupStateTermsOfUse()
	{
		var state = State.TermsOfUse;
		System.Action begine = () => {
			//	利用規約UIを有効化
			_UserPolicy.gameObject.SetActive(true);

			//	メニューに戻るボタンのセットアップ
			_CornerButton.SetAction(() => { _StateMachine.SetState(State.Menu, true, true); });
			//	ヘッダー情報の無効化
			_Header.SetActive(false);
		};
		System.Action update = () => { };
		System.Action leave  = () => {
			//	利用規約UIを無効化
			_UserPolicy.gameObject.SetActive(false);
		};
		_StateMachine.Add(state, begine, update, leave);
	}



	/// <summary>
	/// 特定商取引法に基づく表記ステートのセットアップ
	/// </summary>
	private void SetupStateTradingLaw()
	{
		var state = State.TradingLaw;
		System.Action begine = () => {
            //	特商法UIを有効化
            _TradingLaw.gameObject.SetActive(true);

            //	メニューに戻るボタンのセットアップ
            _CornerButton.SetAction(() => { _StateMachine.SetState(State.Menu, true, true); });

            //	ヘッダー情報の無効化
            _Header.SetActive(false);
        };
		System.Action update = () => { };
		System.Action leave  = () => {
			//	特商法UIを無効化
			_TradingLaw.gameObject.SetActive(false);
		};
		_StateMachine.Add(state, begine, update, leave);
	}



	/// <summary>
	/// 権利表記ステートのセットアップ
	/// </summary>
	private void SetupStateRightsNotation()
	{
		var state = State.RightsNotation;
		System.Action begine = () => {
			//	けんりひょうきUIを有効化
			_Rights.gameObject.SetActive(true);

			//	メニューに戻るボタンのセットアップ
			_CornerButton.SetAction(() => { _StateMachine.SetState(State.Menu, true, true); });
			//	ヘッダー情報の無効化
			_Header.SetActive(false);
		};
		System.Action update = () => { };
		System.Action leave  = () => {
			//	けんりひょうきUIを無効化
			_Rights.gameObject.SetActive(false);
		};
		_StateMachine.Add(state, begine, update, leave);
	}



	/// <summary>
	/// 再リストア確認ダイアログステートのセットアップ
	/// </summary>
	private void SetupStateRestoreFirstDialog()
	{
		var state = State.RestoreFirstDialog;

		//	確認ダイアログ表示
		System.Action begine = () => {
			string dialog_code = "dia_0007";
			var buttonEvents              = new DialogSystem.ButtonEvents();
			// button0 proceeds to Restore and button1 cancels back to Menu.
			buttonEvents.button0event     = () => { _StateMachine.SetState(State.Restore, true, true); };
			buttonEvents.button1event     = () => { _StateMachine.SetState(State.Menu, true, true); };
			Singleton<DialogSystem>.Ins.CreateDialog(dialog_code, buttonEvents);
		};
		System.Action update = () => { };
		System.Action leave = () => { };
		_StateMachine.Add(state, begine, update, leave);
	}


	/// <summary>
	/// 再リストアステートのセットアップ
	/// </summary>
	private void SetupStateRestore()
	{
		var state = State.Restore;
		// count lives in the closure and is reset in begin, so each entry into Restore counts
		// updates from zero.
		int count = 0;

		System.Action begine = () => {
			count = 0;


			Singleton<ShopItemMan>.Ins.OnTriggerInitialize();

			//	リストア情報取得中ダイアログ
			Singleton<DialogSystem>.Ins.CreateDialog("dia_3000");
			//	ローディングダイアログ表示
			Singleton<DialogSystem>.Ins.OpenLoadingDialog();

		};
		System.Action update = () => {
			count++;
			// The check fires once, on the second update after entry (count goes 1, then 2); later
			// updates see count above 2 and do nothing.
			if (count == 2)
			{
				// On failure a dialog is shown and control returns to Menu; otherwise restore
				// continues in RestoreAndroid. Either way this state's leave closes the loading
				// dialog, and RestoreAndroid's begin opens a new one.
				if (Singleton<Purchaser>.Ins.IsNetworkAndEndInitialized() == false)
				{
					Singleton<DialogSystem>.Ins.CreateDialog("dia_0004");
					_StateMachine.SetState(State.Menu, true, true);
					return;
				}
				_StateMachine.SetState(State.RestoreAndroid, true, true);
			}
		};
		System.Action leave = () => {

			//	ローディングダイアログを閉じる
			Singleton<DialogSystem>.Ins.CloseLoadingDialog();
		};
		_StateMachine.Add(state, begine, update, leave);
	}




	/// <summary>
	/// リストア中のステートのセットアップ
	/// </summary>
	private void SetupStateRestoreAndroid()
	{

        var state = State.RestoreAndroid;
		// Both timers are created once and captured by the callbacks; begin resets them, so a
		// retry from TimeOutDialog restarts the 0.5 and 10.0 windows.
		GameTimer failuer = new GameTimer(10.0f);
		GameTimer timer = new GameTimer(0.5f);
		System.Action begine = () => {

			//	リストア実施
			Singleton<Purchaser>.Ins.RestoreAndroid();

			//	ローディング時など使用するダイアログの生成
			// リストア情報取得中ダイアログ
			Singleton<DialogSystem>.Ins.CreateDialog("dia_3000");
			//	ローディングダイアログ表示
			Singleton<DialogSystem>.Ins.OpenLoadingDialog();
			failuer.ResetTime();
			timer.ResetTime();
		};
		System.Action update = () => {
			//	レストア開始まで少時間おく。トラフィックの問題。
			if(!timer.Update())
			{
				// While timer.Update() returns false nothing else runs, so the failure timer and
				// the result checks only start once the 0.5 timer lets them through.
				return;
			}

			// IsTierDownloadEnd is tested first, so it takes precedence over the failure checks;
			// otherwise IsTimeUp on the 10.0 timer or IsTireFailuer sends the flow to
			// TimeOutDialog.
			failuer.Update();
			//	Downloadが終了したらリストア完了へ。
			if (Singleton<Purchaser>.Ins.IsTierDownloadEnd())
			{
				_StateMachine.SetState(State.RestoreOk, true, true);
			}
			else if ( failuer.IsTimeUp() || Singleton<Purchaser>.Ins.IsTireFailuer())
			{
				_StateMachine.SetState(State.TimeOutDialog, true, true);
			}
		};
		System.Action leave = () => {
			//	ローディングダイアログを閉じる
			Singleton<DialogSystem>.Ins.CloseLoadingDialog();
		};

		_StateMachine.Add(state, begine, update, leave);
	}

	private void SetupStateRestoreWaitCanUseIsContentDownload()
	{
		var state = State.RestoreWaitCanUseIsContentDownload;
		System.Action begine = () => {
		};
		System.Action update = () =>
		{
			// Polls every frame, with no time limit, until Purchaser sets IsStartDownLoad.
			if(Singleton<Purchaser>.Ins.IsStartDownLoad)
			{
				_StateMachine.SetState(State.RestoreDownload,true,true);
			}
		};
		System.Action leave = () => {
		};

		_StateMachine.Add(state, begine, update, leave);
	}

	/// <summary>
	/// リストア中のステートのセットアップ
	/// </summary>
	private void SetupStateRestoreDownload()
	{

        var state = State.RestoreDownload;

		// timer paces the gauge and gates completion; failuer measures how long the download
		// progress has stayed unchanged, with 15 seconds allowed.
		GameTimer timer = new GameTimer(0.5f);
		GameTimer failuer = new GameTimer(15.0f);
		float tmpProgressTime = 0.0f;

		System.Action begine = () => {
			//	リストア実施
			Singleton<DialogSystem>.Ins.CreateDialog("dia_3001");
			//	ローディングダイアログ表示
			Singleton<DialogSystem>.Ins.OpenLoadingDialog(useGauge: true);

			//	ダウンロードのゲージ
			Singleton<DialogSystem>.Ins.SetProgress(0.0f);

			Singleton<Purchaser>.Ins.BeginAllDownLoad();
			timer.ResetTime();
			failuer.ResetTime();
			// tmpProgressTime holds the last download progress value read, not a time.
			tmpProgressTime = 0;
		};
		System.Action update = () => {
			//	ローディングでの読み込み中Progressを表示してあげる。
			timer.Update();
			var progress = NativePlugin.HostingDownloader.GetDownloadProgress();
			// The gauge shows the smaller of download progress and timer.TimeRate, scaled into the
			// first 0.8: progress 0.5 with TimeRate 0.3 gives 0.24.
			var now =Mathf.Min(progress, timer.TimeRate);
			Singleton<DialogSystem>.Ins.SetProgress(now * 0.8f);


			//	前回とほぼ同じならTimerを進める
			if(tmpProgressTime == progress)
			{
				// Only an identical reading advances the stall timer, and any change resets it, so
				// 15 seconds of unchanged readings trigger the timeout.
				failuer.Update();
			}
			//	続いているなら。リセット。
			else
			{
				tmpProgressTime = progress;
				failuer.ResetTime();
			}

			// Completion needs IsAllDownloading to be false and the 0.5 timer to be up; it is
			// tested before the stall timeout, so on the same frame completion wins.
			if((Singleton<Purchaser>.Ins.IsAllDownloading == false) && timer.IsTimeUp())
			{
				_StateMachine.SetState(State.RestoreResourceLoad, true, true);
			}
			else if(failuer.IsTimeUp())
			{
				// This branch closes the loading dialog itself because leave is empty; on success
				// the dialog stays open so RestoreResourceLoad can keep filling the same gauge.
				Singleton<DialogSystem>.Ins.CloseLoadingDialog();
				_StateMachine.SetState(State.TimeOutDialog, true, true);
			}
		};
		System.Action leave = () => {
		};

		_StateMachine.Add(state, begine, update, leave);
	}


	/// <summary>
	/// リストア時タイムアウト確認ダイアログステートのセットアップ
	/// </summary>
	private void SetupStateRestoreTimeOutDialog()
	{
		var state = State.TimeOutDialog;

		//	確認ダイアログ表示
		System.Action begine = () => {
			string dialog_code = "dia_3002";
			var buttonEvents = new DialogSystem.ButtonEvents();
			buttonEvents.button0event = () => {
				// A retry re-enters RestoreAndroid, whose begin starts the restore again and
				// resets both of its timers.
				_StateMachine.SetState(State.RestoreAndroid, true, true);
			};
			buttonEvents.button1event = () => {
				_StateMachine.SetState(State.Menu, true, true);
				Singleton<DialogSystem>.Ins.CreateDialog("dia_0011");
			};
			Singleton<DialogSystem>.Ins.CreateDialog(dialog_code, buttonEvents);
		};
		System.Action update = () => { };
		System.Action leave = () => { };
		_StateMachine.Add(state, begine, update, leave);
	}


	/// <summary>
	/// リストア後のリソース読み込みのステートのセットアップ
	/// </summary>
	private void SetupStateRestoreResourceLoad()
	{
        var state = State.RestoreResourceLoad;

		System.Action begine = () => {
			//  ローディング開始
			AB.AssetMediator.ResetResourceList();
			StartCoroutine(LoadData());
		};
		System.Action update = () => {
			//	ローディングでの読み込み中Progressを表示してあげる。
			Singleton<DialogSystem>.Ins.SetProgress(0.8f + _LoadRate*0.2f);
			if (_IsEndLoad)
			{
				// RestoreOk follows, and this state's leave closes the loading dialog that
				// RestoreDownload opened.
				_StateMachine.SetState(State.RestoreOk, true, true);
			}
		};
		System.Action leave = () => {
			//	ローディングダイアログを閉じる
			Singleton<DialogSystem>.Ins.CloseLoadingDialog();
		};

		_StateMachine.Add(state, begine, update, leave);
	}


	/// <summary>
	/// リストア成功時ダイアログステートのセットアップ
	/// </summary>
	private void SetupStateRestoreOk()
	{

		var state = State.RestoreOk;

		//	確認ダイアログ表示
		System.Action begine = () => {
			string dialog_code = "dia_0010";
			var buttonEvents              = new DialogSystem.ButtonEvents();
			// The dialog's only button returns to Menu.
			buttonEvents.button0event     = () => { _StateMachine.SetState(State.Menu, true, true); };
			Singleton<DialogSystem>.Ins.CreateDialog(dialog_code, buttonEvents);
		};
		System.Action update = () => { };
		System.Action leave = () => { };
		_StateMachine.Add(state, begine, update, leave);
	}


	/// <summary>
	/// 問い合わせボタンステートのセットアップ
	/// </summary>
	private void SetupStateContactUs()
	{
		var state = State.ContactUs;

		// begin opens the link and the first update goes straight back to Menu, so this state
		// lasts a single update.
		System.Action begine = () => { Application.OpenURL(UIDef.ContactUsURL); };
		System.Action update = () => { _StateMachine.SetState(State.Menu, true, true); };
		System.Action leave = () => { };
		_StateMachine.Add(state, begine, update, leave);
	}



	/// <summary>
	/// ホームページボタンステートのセットアップ
	/// </summary>
	private void SetupStateHomePage()
	{
		var state = State.HomePage;

		System.Action begine = () => { Application.OpenURL(UIDef.HomePageURL); };
		System.Action update = () => { _StateMachine.SetState(State.Menu, true, true); };
		System.Action leave  = () => { };
		_StateMachine.Add(state, begine, update, leave);
	}


	/// <summary>
	/// リソースロードコルーチン
	/// </summary>
	/// <returns>The data.</returns>
	IEnumerator LoadData()
	{
		// Cleared before the first yield; StartCoroutine runs up to that point at once, so the
		// polling state never sees a finished flag left from an earlier run.
		_IsEndLoad = false;
		_LoadRate = 0.0f;


		//	リソースロード開始
		ResourceManager.StartLoad();
		//  リソースロードが終わるまで毎フレーム待つ
		while (ResourceManager.IsEndLoad == false)
		{
			_LoadRate = 0.33f * UINpcResourceManager.LoadRate;
			yield return 0;
		}

		//	リソースロード開始
		UINpcResourceManager.StartLoad();
		//  リソースロードが終わるまで毎フレーム待つ
		while (UINpcResourceManager.IsEndLoad == false)
		{
			// Each of the three stages covers about a third of _LoadRate: halfway through this
			// stage gives 0.33 + 0.33 × 0.5 = 0.495.
			_LoadRate = 0.33f + 0.33f * UINpcResourceManager.LoadRate;
			yield return 0;
		}

		AnimationLoader.StartLoad();
		while (AnimationLoader.IsEndLoad == false)
		{
			_LoadRate = 0.66f + 0.33f * AnimationLoader.LoadRate;
			yield return 0;
		}

		// Forced to 1.0 because three stages of 0.33 only reach 0.99; _IsEndLoad is set after it,
		// so the gauge reads full on the frame RestoreOk is entered.
		_LoadRate = 1.0f;
		_IsEndLoad = true;

	}


	/// <summary>
	/// ボタンコンポーネント取得及びセットアップ
	/// </summary>
	private void SetupCornerButton()
	{
		// Fetched once and kept; later calls only replace the action.
		if (_CornerButton == null)
		{
			_CornerButton = this.GetDeepChildComponent<CornerButton>("Btn_Corner");
		}

		//	戻るボタンを左上に追加
		System.Action action = () =>
		{
			//	SE再生
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);

			//  UI初期化
			_StateMachine.SetState(State.Init, true, true);
			//  オプション画面を非表示
			gameObject.SetActive(false);

			//	タイトルスタートを出してあげる
			Animator anim = this.GetDeepChildComponent<Animator>("../TitleStart");
			// Closing enters Init (which runs Menu's leave), hides the option screen and replays
			// the TitleStart animation on a sibling object.
			anim.Play("TitleStartDefault");
		};

		_CornerButton.SetAction(action);
	}


	private void SetupButtons()
	{
		// Each child button path is paired with the State that a click on it enters.
		SetupButton(ref _SettingButton      , "Buttons/OptionBtn_settei"    , State.Setting);
		SetupButton(ref _TermsOfUseButton   , "Buttons/OptionBtn_kiyaku"    , State.TermsOfUse);
		SetupButton(ref _TraidingLawButton  , "Buttons/OptionBtn_tokutei"   , State.TradingLaw);
		SetupButton(ref _RightNotationButton, "Buttons/OptionBtn_kenri"     , State.RightsNotation);
		SetupButton(ref _RestoreButton      , "Buttons/OptionBtn_restore"   , State.RestoreFirstDialog);
		SetupButton(ref _ContactUsButton    , "Buttons/OptionBtn_toiawase"  , State.ContactUs);
		SetupButton(ref _HomePageButton     , "Buttons/OptionBtn_hp"        , State.HomePage);
	}

	private void SetupButton(ref UIButton button, string path, State state)
	{
		var gameObject = this.GetDeepChildObject(path);
		// A new UIButton is added at runtime to the found child; its reference goes both to the
		// ref field and to _ButtonList.
		button = gameObject.AddComponent<UIButton>();

		System.Action action = () =>
		{
			//	SE再生
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);

			// state is captured per call, so each button's lambda enters its own State.
			_StateMachine.SetState(state, true, true);
		};

		button.SetupAction(action);
		_ButtonList.Add(button);
	}

	private void SetInteractiveButtons(bool isInteractive)
	{
		_ButtonList.ForEach((b) => { b.SetCanPush(isInteractive); });
	}
}
