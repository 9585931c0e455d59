/*
 * Drives the title screen: character selection, the detail panel, the New Game and Continue
 * buttons, and the back and Escape keys. Starting a game can branch into waits that run over
 * several frames. These are a content download, a resource-loading coroutine and a purchase check
 * for the next episode. Each wait is tracked by a boolean flag that Update polls every frame, and
 * each one ends by resuming the branch it interrupted. Dialogs and shop screens are chained
 * through callbacks, and every path ends in StartNewGame or StartGameContinue, which change scene
 * and lock further start input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// タイトル画面のコントローラ
/// </summary>
public class TitleSystem : UIMonoBehaviour , ISceneEventHandler
{
	string Version = string.Empty;
	/// <summary>
	/// updateCharaSelect shows the arrow buttons and the page control only while this is above
	/// zero.
	/// </summary>
	int CharacterNum = 1;

	[SerializeField]
	private UIDef.Chara SelectedCharacter;
	
	private Button _newGameBtn;
	private Button _continueBtn;

	private Text _headerText;

	private Animator _titleStartAnim;
	private Animator _charaSelectAnim;
	private Animator _fadeAnimator;

	// 独自のBackKeyBlock
	private class TitleButton
	{
		private Button _button = null ;
		/// <summary>
		/// Gates both the on-screen tap and the Escape key; while false, neither runs the stored
		/// action.
		/// </summary>
		private bool _isUseAndroidBackBtn = false ;
		private Action _tapAction = null ;

		public void Init( GameObject obj, string path ) 
		{
			_button = obj.GetDeepChildComponent<Button>( path );
      _isUseAndroidBackBtn = false; 
		}

		public void AddTapAction( Action action ) 
		{
			_tapAction = action ;
			_button.onClick.AddListener( () =>
			{
				if( false == _isUseAndroidBackBtn ) 
				{
					return ;
				}

				_tapAction() ;
			} ) ;
		}

		/// <summary>
		/// Escape runs the action only when back input is enabled, no scene change or fade is
		/// active, and the newest dialog is not active.
		/// </summary>
		public void CheckAndroidBackButton() 
		{
			if( false == _isUseAndroidBackBtn ) 
			{
				return;
			}
			if( Singleton<SceneMan>.Ins.IsSceneChange ) 
			{
				return;
			}
			if( Singleton<FadeManager>.Ins.IsFadeActive ) 
			{
				return;
			}

			var controller = Singleton<DialogSystem>.Ins.GetLatestDialogController();
			if( controller != null && controller.isActive )
			{
				return;
			}

			if( Input.GetKeyDown( KeyCode.Escape ) )
			{
				_tapAction();
			}
		}

		public void SetUseAndroidBackButton( bool value ) 
		{
			_isUseAndroidBackBtn = value ;
		}
	}	
  
	void Awake()
	{
		Version = "Version 1.00.00";
		// Both buttons are created in Awake because Update calls them every frame from the first
		// frame.
		_titleBtn = new TitleButton();
		_titleBtn.Init( this.gameObject, "CharaSelect/UI/Btn_Back" ) ;
		_titleBtn.AddTapAction( BackTitleTop ) ;

		_harutoBtn = new TitleButton();
		_harutoBtn.Init( this.gameObject, "CharaDetailHaruto/Detail/Btn_Back" ) ;
		_harutoBtn.AddTapAction( () =>
		{
			closeCharacterDetail() ;
			SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP ) ;
		} ) ;

		_titleStartAnim = this.GetDeepChildComponent<Animator>("TitleStart");
		_charaSelectAnim = getCharaSelAnim();
		_fadeAnimator = this.GetDeepChildComponent<Animator>("Fade");

		_newGameBtn = this.GetDeepChildComponent<Button>("CharaSelect/UI/ButtonNewGame");
		_continueBtn = this.GetDeepChildComponent<Button>("CharaSelect/UI/ButtonContinue");
		_headerText = this.GetDeepChildComponent<Text>("CharaSelect/Header/HeaderText");

		//デバッグ時、メインを呼び出す
		if( Singleton<MainSystemCreater>.Ins == null )
		{
			Debug.LogError( "TitleSystem.cs: MainSystemCreater not found" ) ;
			return ;
		}
		
		Singleton<MainSystemCreater>.Ins.CreateMainSystem() ;
	}
	
	void Start()
	{
		// メインカメラから CameraComp を引っ張ってくる
		var mainCameraObj = GameObject.Find( "/Common/DepthClearCamera") ;
		var mainCamera = mainCameraObj.GetComponent<Camera>() ;
		var canvasComp = GetComponent<Canvas>() ;
		Debug.Log( mainCamera ) ;
    Debug.Log( canvasComp ) ;
		// Points the canvas at the camera found at /Common/DepthClearCamera, so the UI renders
		// through that camera.
		canvasComp.worldCamera = mainCamera ;

		// BGMとボイス再生
		SoundMan.RequestBGM( 9, null ) ;
		SoundMan.RequestBGM( 5, null ) ;

		updateVersionText();
		SceneStart();

		var detail = this.GetDeepChildComponent<TitleCharaDetail>("CharaDetailHaruto");
		// Only the Haruto detail panel is set up, matching getCharacterDetailGameObject.
		detail.Setup( UIDef.Chara.Haruto ) ;
	}

  private void Update() 
	{
		// The download poll can start the loading coroutine, whose first statements run at once
		// and reset _IsEndLoad. UpdateResourceLoad, which runs after it in the same frame,
		// therefore never sees a stale finished flag.
		UpdateTierCheck() ;

		_titleBtn.CheckAndroidBackButton() ;
		_harutoBtn.CheckAndroidBackButton() ;
		CheckBackTopAndroid();

		UpdateHostingDownload() ;
		UpdateResourceLoad() ;
	}

	/// <summary>
	/// シーン開始
	/// </summary>
	public void SceneStart()
	{
		// FullBackの解除処理
		Singleton<CornerButton>.Ins.ClearAction() ;

		// The info dialog is shown at most once: only when UIMan.IsAoiFlag is set and the saved
		// IsUpdateDialog is still false.
		if( false == UIMan.IsAoiFlag )
		{
			return ;
		}

		var sys = SaveDataManager.I.GetSaveData<Save.SystemData>() ;
		if( sys.IsUpdateDialog )
		{
			return ;
		}
		
		CreateInfoAoiDialog() ;

		// The flag is saved as soon as the dialog opens, whatever button the user later picks.
		sys.IsUpdateDialog = true ;
		SaveDataManager.I.SetSaveData( sys );
		SaveDataManager.I.Save<Save.SystemData>() ;
	}

	/// <summary>
	/// シーン終了処理。
	/// タイトルシーン側のシーン終了処理のみ呼ばれておりメインシーン側のシーン終了処理は
	/// SceneSequencer.DeleteScene()で呼ばれている。
	/// </summary>
	public void SceneEnd()
	{
		SceneController sceneCon = GetComponentInParent<SceneController>();

		if (sceneCon != null)
		{
			sceneCon.SceneDelete();
		}
	}

	#region button event
	/// <summary>
	/// ハルトが選択された時の処理
	/// </summary>
	public void setSelectedCharacterHaruto()
	{
		SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP ) ;
		SelectedCharacter = UIDef.Chara.Haruto;
	}

	/// <summary>
	/// アオイが選択された時の処理
	/// </summary>
	public void setSelectedCharacterAoi()
	{
	}

	/// <summary>
	/// キャライラストを表示する処理
	/// </summary>
	public void openCharacterDetail()
	{
		var go = getCharacterDetailGameObject() ;
		if( go == null )
		{
			return ;
		}
		
    go.SetActive( true ) ;

		var anim = go.GetComponent<Animator>();
		// The object is activated before this check, so a repeat tap during the in-animation only
		// returns early and does not restart it.
		if( anim.IsName( "CharaDetailIn" ) == true ) 
		{
      return ;
		}

		anim.Play( "CharaDetailIn" );
		// New Game and Continue stay disabled while the panel is open; closeCharacterDetail turns
		// them back on.
		_newGameBtn.enabled = false;
		_continueBtn.enabled = false;

		SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP ) ;

		// Passing false hands the back key to the panel's back button and takes it from the
		// character select one.
		SetTitleCornerButton( false ) ;
	}

	/// <summary>
	/// キャライラストを非表示にする処理
	/// </summary>
	public void closeCharacterDetail()
	{
		var go = getCharacterDetailGameObject() ;
		if( go == null )
		{
			return ;
		}

		var anim = go.GetComponent<Animator>();
		// The out-animation plays without checking the current state, so updateCharaSelect can
		// call this even when the panel is already closed.
		anim.Play( "CharaDetailOut" );
		_newGameBtn.enabled = true;
		_continueBtn.enabled = true;

		// ボイスが再生中なら停止させる
		if( Singleton<SoundMan>.Ins.IsPlayVoice )
		{
			SoundMan.StopVoice() ;
		}

		SetTitleCornerButton( true ) ;
	}

	/// <summary>
	///New Gameボタンが押された時のイベント
	/// </summary>
	public void OnNewGame()
	{
		// フェード中なら入力受け付けない
		if( _fadeAnimator.IsName( "FadeDefault" ) == false ) 
		{
			return ;
		}
		if( IsPushedStartOrContinue )
		{
			return;
		}

		SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP ) ;

		// While content is still downloading, the New Game choice is stored, and
		// UpdateResourceLoad resumes it through ToDialogOrNewGame once loading finishes.
		if( NativePlugin.HostingDownloader.IsDownloadingContents )
		{
			CreateDialogHostingDownload( true ) ;
			return ;
		}

		ToDialogOrNewGame() ;
	}

	private void ToDialogOrNewGame()
	{
		// With existing save data the user must confirm in a dialog first; otherwise the new game
		// starts at once.
		if( UIMan.IsHaveSaveData_Haruto )
		{
			CreateNewGameDialog();
			return;
		}

		StartNewGame();
	}

	/// <summary>
	/// Continueボタンが押された時のイベント
	/// </summary>
	public void OnContinue()
	{
		// フェード中なら入力受け付けない
		if( _fadeAnimator.IsName( "FadeDefault" ) == false ) 
		{
			return ;
		}

		// 二重防止
		if( IsPushedStartOrContinue ) 
		{
			return;
		}

		SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP ) ;

		if( NativePlugin.HostingDownloader.IsDownloadingContents )
		{
			CreateDialogHostingDownload( false ) ;
			return ;
		}

		ToWaitModeOrStartGameContinue() ;
	}

	private void ToWaitModeOrStartGameContinue()
	{
		// In waiting mode the character is switched and shop triggers are initialised before the
		// purchase check for the next episode starts. Otherwise the game continues directly.
		if( UIMan.IsWaitngMode( SelectedCharacter ) )
		{
			SwitchChara( SelectedCharacter ) ;
			Singleton<ShopItemMan>.Ins.OnTriggerInitialize() ;

			CreateTierCheckDialog() ;
			return ;
		}

		StartGameContinue();
	}

	#region ダウンロード確認
	private void CreateDialogHostingDownload( bool isNewGame )
	{
		// Records which branch to resume after the download and load finish.
		_IsNewGame = isNewGame ;

		var buttons = default( DialogSystem.ButtonEvents ) ;
		Singleton<DialogSystem>.Ins.CreateDialog( "dia_3000", buttons );
		Singleton<DialogSystem>.Ins.OpenLoadingDialog( true ) ;

		Singleton<Purchase.Purchaser>.Ins.BeginAllDownLoad() ;
		_IsHostingDownload = true ;

		// Both timers restart. Completion needs at least the 1.0 _Timer span to pass, and failure
		// needs progress to stall for the 10.0 _FailuerTimer span.
		_FailuerTimer.ResetTime() ;
		_Timer.ResetTime() ;
	}

	private void UpdateHostingDownload()
	{
		if( false == _IsHostingDownload )
		{
			return ;
		}

		_Timer.Update( 1.0f ) ;

		// プログレス更新
		float rate = NativePlugin.HostingDownloader.GetDownloadProgress() ;
		// The download fills the first 80% of the bar; for example, a rate of 0.5 shows 0.4.
		Singleton<DialogSystem>.Ins.SetProgress( 0.8f * rate );

		// 進捗を確認
		if( _TmpProgressTime == rate ) 
		{
			_FailuerTimer.Update( 1.0f ) ;
		}
		else 
		{
			_TmpProgressTime = rate ;
			_FailuerTimer.ResetTime();
		}

		// 終了
		if( false == Singleton<Purchase.Purchaser>.Ins.IsAllDownloading 
			&& _Timer.IsTimeUp())
		{
			_IsHostingDownload = false; 
			_IsResourceLoading = true ;
      StartCoroutine( LoadData() ) ;
      return ;
		}
		// 失敗
		if( _FailuerTimer.IsTimeUp() ) 
		{
			// Failure sets no resume flag, so the user has to press New Game or Continue again.
			Singleton<DialogSystem>.Ins.CloseLoadingDialog() ;

      _IsHostingDownload = false ;
			CreateReDownload() ;
      return ;
		}

	}

	private void CreateReDownload()
	{
		var buttons = default( DialogSystem.ButtonEvents ) ;
		Singleton<DialogSystem>.Ins.CreateDialog( "dia_0004", buttons );
	}
	#endregion
	#region 読み込み待機
	private void UpdateResourceLoad()
	{
		if( false == _IsResourceLoading )
		{
			return ;
		}

		// Resource loading fills the last 20%; for example, a _LoadRate of 0.5 shows 0.8 + 0.1 =
		// 0.9.
		Singleton<DialogSystem>.Ins.SetProgress( 0.8f + _LoadRate * 0.2f );

		// 終了
		if( _IsEndLoad )
		{
			_IsResourceLoading = false ;
			Singleton<DialogSystem>.Ins.CloseLoadingDialog() ;

			if( _IsNewGame )
			{
				ToDialogOrNewGame() ;
			}
			else 
			{
				ToWaitModeOrStartGameContinue() ;
			}
		}
	}
  #endregion
	#region 追加エピソード購入確認
  private void CreateTierCheckDialog()
  {
		var sys = SaveDataManager.I.GetSaveData<Save.SystemData>() ;
		UIDef.Episode now = UIDef.ToEpisode(sys.ScenarioData(SelectedCharacter).ScenarioID ) ;
		// The episode checked is the one after the save's current scenario episode.
		UIDef.Episode next = now + 1 ;

		// 購入済みならスキップ
		bool isBuy = Singleton<ShopItemMan>.Ins.IsBuyEpisode( next ) ;
		if( isBuy )
		{
			StartGameContinue() ;
			return ;
		}

		// ロード画面
		var buttons = default( DialogSystem.ButtonEvents ) ;
		Singleton<DialogSystem>.Ins.CreateDialog( "dia_3000", buttons );
		Singleton<DialogSystem>.Ins.OpenLoadingDialog( false ) ;

		var data = Singleton<ShopItemMan>.Ins.GetData( next ) ;
		List<string> productList = new List<string>()
		{
			data.ProductID,
		};

		// 2章なら『1章』+『HAT』もダウンロードしておく
		if( next == UIDef.Episode.EP2 ) 
		{
			var full = Singleton<ShopItemMan>.Ins.GetFullPackData();
			productList.Add( full.ProductID ) ;
		}

    // Tire確認開始
		Singleton<Purchase.Purchaser>.Ins.StartTierDownload( productList, null ) ;

		// 確認セットアップ
		_NextEpisodeShopItemData = data ;
		isUpdateTierCheck = true ;
		_TierTimer.ResetTime() ;
  }

	// Tire確認
	private void UpdateTierCheck()
	{
		if( false == isUpdateTierCheck ) 
		{
			return ;
		}

		// 終了
		if( Singleton<Purchase.Purchaser>.Ins.IsTierDownloadEnd() ) 
		{
			isUpdateTierCheck = false ;

			Singleton<DialogSystem>.Ins.CloseLoadingDialog() ;
			CreateDialogOrContinue() ;
		}
		// タイムアウト
		else if( _TierTimer.Update( 1.0f ) || Singleton<Purchase.Purchaser>.Ins.IsTireFailuer())
		{
			isUpdateTierCheck = false ;

			Singleton<DialogSystem>.Ins.CloseLoadingDialog() ;
			StartGameContinue() ;
		}
	}

	private void CreateDialogOrContinue()
	{
		// The dialog appears only if the store results contain the next episode's product;
		// otherwise play continues.
		bool isExist = Singleton<Purchase.Purchaser>.Ins.IsExistProductID( _NextEpisodeShopItemData.ProductID ) ;
		if( isExist ) 
		{
			CreateContinueDialog() ;
		}
		else 
		{
			StartGameContinue() ;
		}
	}

	private void CreateShopListOrShopInfo()
	{
		// 次ステップがpack_hatならリスト表示
    bool isForList = Singleton<Purchase.Purchaser>.Ins.CurrentProductList.Count == 2 ;

    if( isForList ) 
		{
			CreateShopList() ;
		}
		else 
		{
			CreateShopInfo( _NextEpisodeShopItemData, false ) ;
		}
	}

	private void CreateContinueDialog()
	{
		var list = new DialogSystem.ButtonEvents() ;
		// The first button checks the product again before opening the shop, the second continues
		// the game, and the third does nothing and leaves the title screen as it is.
		list.button0event = () =>
		{
			if( Singleton<Purchase.Purchaser>.Ins.IsExistProductID( _NextEpisodeShopItemData.ProductID ) ) 
			{
				CreateShopListOrShopInfo() ;
			}else 
			{
				StartGameContinue() ;
			}
		};
		list.button1event = () =>
		{
			StartGameContinue() ;
		};
		list.button2event = () =>
		{
		};

		Singleton<DialogSystem>.Ins.CreateDialog( "dia_1001", list );
	}

	private void CreateShopList()
	{
		// UI表示
		UIShopItemList.Open() ;

		Singleton<ShopItemMan>.Ins.CheckAndSetHave() ;

		// アイテムリストを作成
		var okEvent = new Action<ShopItemMan.Data>( ( data )=>
		{
			CloseShopList();
			CreateShopInfo( data, true ) ;
			Singleton<ShopItemMan>.Ins.ClearNew( data.ID ) ;
		} ) ;
		var list = Singleton<ShopItemMan>.Ins.GetDataListFromEtcID(_NextEpisodeShopItemData.EtcID)
			.Select( d => UIShopItemBanner.Data.Convert( d, okEvent )).ToList();
		UIShopItemList.UpdateItemList( list, UIDef.ContentType.Episode ) ;

		// ヘッダー
		UISabotStatusBar.OpenOnlyHeader( "エピソード購入" ) ;
		UISabotStatusBar.Header.OpenCategoryNameAndOneTab( "ショップ", "エピソード購入" );

		// cornerボタン
		var backEvent = new Action( () =>
		{
			CloseShopList() ;
			CreateContinueDialog();
		}) ;
		Singleton<CornerButton>.Ins.SetAction( backEvent ) ;
	}
	private void CloseShopList()
	{
		UIShopItemList.Close() ;
		UISabotStatusBar.Close() ;
		Singleton<CornerButton>.Ins.ClearAction() ;
	}

	private void CreateShopInfo( ShopItemMan.Data data, bool isReturnShopList )
	{
		// はいボタン
		var okEvent = new Action( ()=>
		{
			CloseShopInfo();
			if( isReturnShopList ) 
			{
				CreateShopList();
			}else
			{
				CreateContinueDialog();
			}
		} );
		// Ending the info screen always continues the game. okEvent returns to the list or to the
		// continue dialog, depending on where the info was opened from.
		var endEvent = new Action( () =>
		{
			CloseShopInfo();
			StartGameContinue();
		} ) ;
		UIShopInfo.OpenShopNoCheckTier( data, endEvent, okEvent ) ;

		UISabotStatusBar.OpenOnlyHeader( "エピソード購入" ) ;

	}
	private void CloseShopInfo()
	{
		UIShopInfo.Close() ;
		UISabotStatusBar.Close() ;
		Singleton<CornerButton>.Ins.ClearAction() ;
	}
	#endregion

	private void StartNewGame()
	{
		InitMainGame();
		SwitchChara( SelectedCharacter );
		SceneMan.Change( SceneMan.Scene.MainMenu, false, SysDef.InGameStartState.NEW_GAME ) ;
		// Set after the scene change request; OnNewGame and OnContinue ignore input from then on.
		IsPushedStartOrContinue = true;
	}

	private void StartGameContinue()
	{
		InitMainGame();
		SwitchChara( SelectedCharacter );
		SceneMan.Change( SceneMan.Scene.MainMenu, false, SysDef.InGameStartState.CONTINUE ) ;
		IsPushedStartOrContinue = true;
	}
	#endregion

	/// <summary>
	/// キャライラストのゲームオブジェクト取得
	/// </summary>
	/// <returns></returns>
	private GameObject getCharacterDetailGameObject()
	{
		switch ( SelectedCharacter)
		{
			case UIDef.Chara.Haruto:
        {
          // The "G" format gives the enum name, so Haruto looks up "CharaDetailHaruto". Any other
          // character returns null, which makes open and close do nothing.
          var name = "CharaDetail" + SelectedCharacter.ToString("G") ;
          var obj = this.GetDeepChildObject( name ) ;
          return obj ;
        }

      default:
      {
        return null ;
      }

		}
	}

	/// <summary>
	/// メインゲームの初期化
	/// </summary>
	private void InitMainGame()
	{
		SoundMan.RequestBGM( 9, null ) ;
	}

	/// <summary>
	/// versionの文字を更新する処理
	/// </summary>
	public void updateVersionText()
	{
		string path = "/Title/Canvas/TitleStart/UI/Version";
		GameObject go = GameObject.Find( path ) ;
		if( go == null )
		{
			return ;
		}

		var text = go.GetComponent<Text>();
		text.text = Version;
	}

	//SetActiveを下の漢字にまとめて引数にパスとSetActiveの値を渡すだけで立ち上がる様にする。
	public void SetActiveFromPath( string path, bool value )
	{
		GameObject go = GameObject.Find( path ) ;
		if( go == null )
		{
			return ;
		}

		go.SetActive( value ) ;
	}

	/// <summary>
	/// キャラ選択画面の表示を更新する処理
	/// </summary>
	public void updateCharaSelect()
	{
		bool isActive = CharacterNum > 0;

		string pathR = "/Title/Canvas/CharaSelect/UI/ButtonR";
		string pathL = "/Title/Canvas/CharaSelect/UI/ButtonL";
		string pathPage = "/Title/Canvas/CharaSelect/PageControl";

		SetActiveFromPath( pathR, isActive );
		SetActiveFromPath( pathL, isActive );
		SetActiveFromPath( pathPage, isActive );

		var anim = _charaSelectAnim;
		// The animator receives the selection and the character count as integer parameters before
		// it restarts at "CharaSelectDefault".
		anim.SetInteger( "SelectedCharacter", (int)SelectedCharacter );
		anim.SetInteger( "CharacterNum", CharacterNum );
		anim.Play( "CharaSelectDefault" );

		UpdateContinueButton();
		closeCharacterDetail();
	}

	/// <summary>
	/// タイトル開始画面へのボタンが押された時の処理
	/// </summary>
	public void PushTitleTop()
	{
		// フェード中なら無視
		if( _fadeAnimator.IsName( "FadeDefault" ) == false ) 
		{
			return ;
		}

		SoundMan.RequestSE( SoundDefine.SEList.UI_OK ) ;
	}

	/// <summary>
	/// キャラ選択のアニメーター取得
	/// </summary>
	/// <returns></returns>
	private static Animator getCharaSelAnim()
	{
		GameObject go = GameObject.Find( "/Title/Canvas/CharaSelect");
		return go.GetComponent<Animator>() ;
	}

	/// <summary>
	/// Newgame確認ダイアログ
	/// </summary>
	private void CreateNewGameDialog()
	{
		var events = new DialogSystem.ButtonEvents() ;
		events.button0event = () =>
		{
			StartNewGame();
		};
		events.button1event = () =>
		{
		};
		Singleton<DialogSystem>.Ins.CreateDialog( "dia_1000", events );
	}

	/// <summary>
	/// アプリケーション配布先更新確認ダイアログ
	/// </summary>
	private void CreateInfoAoiDialog()
	{
		var events = new DialogSystem.ButtonEvents() ;
		events.button0event = () =>
		{
			Application.OpenURL(
				UIDef.ApplieURL
			) ;
		};
		Singleton<DialogSystem>.Ins.CreateDialog( "dia_1003", events );
	}

	/// <summary>
	/// キャラ切り替え
	/// </summary>
	private void SwitchChara( UIDef.Chara character )
	{
		var sys = SaveDataManager.I.GetSaveData<Save.SystemData>() ;
		// MainSystem is updated only when there is no save or the saved character differs. The
		// save is written only when it exists.
		if( sys == null || sys.CharacterNoNow != (int)character ) 
		{
			Singleton<MainSystem>.Ins.CharacterNoNow = (int)character  ;

			if( sys != null )
			{
				sys.CharacterNoNow = (int)character ;
				SaveDataManager.I.SetSaveData( sys );
				SaveDataManager.I.Save<Save.SystemData>() ;
			}
		}
	}

	/// <summary>
	/// 続きからボタンの更新
	/// セーブデータがなければ消す
	/// </summary>
	private void UpdateContinueButton()
	{
		var exist = UIMan.IsHaveSaveData_Haruto ;
		_continueBtn.gameObject.SetActive(exist);
	}

	private TitleButton _titleBtn ;
	private TitleButton _harutoBtn ;

	// cornerボタンのロック
	private void SetTitleCornerButton( bool flag )
	{
		// Exactly one of the two back buttons takes back input: true enables the character select
		// one, false enables the detail panel one.
		_titleBtn.SetUseAndroidBackButton( flag ) ;
		_harutoBtn.SetUseAndroidBackButton( ! flag ) ;
	}

	// トップへ戻る
	private void BackTitleTop()
	{
		// フェード中なら無視
		if( _fadeAnimator.IsName( "FadeDefault" ) == false ) 
		{
			return ;
		}

		// Back input is disabled before the fade starts, so a second press cannot fire during the
		// transition.
		_titleBtn.SetUseAndroidBackButton( false ) ;
		_fadeAnimator.Play( "FadeCharasel2Title" );
		SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP ) ;
	}

	// 開始画面での戻る処理
	private void CheckBackTopAndroid() 
	{
		// On the start screen, Escape quits the application, but only in the "TitleStartIn" or
		// "TitleStartDefault" state and with no active dialog.
		if( false == ( _titleStartAnim.IsName( "TitleStartIn" ) || _titleStartAnim.IsName( "TitleStartDefault" ) ) )
		{
			return;
		}

		var controller = Singleton<DialogSystem>.Ins.GetLatestDialogController() ;
		if( controller != null && controller.isActive )
		{
      return ;
    }

		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			Application.Quit();
		}
	}

	// ロード処理
	private IEnumerator LoadData()
	{
		// The three loaders run in turn, each taking about a third of _LoadRate; for example,
		// AnimationLoader at 0.5 gives 0.66 + 0.165 = 0.825.
		_IsEndLoad = false ;
		_LoadRate = 0.0f ;

		ResourceManager.StartLoad() ;

		// リソース読み込み待機
		while( ! ResourceManager.IsEndLoad )
		{
			_LoadRate = 0.33f * UINpcResourceManager.LoadRate ;
			yield return null ;
		}

		// アイコン読み込み開始
		UINpcResourceManager.StartLoad() ;

		// アイコン読み込み待機
		while( ! UINpcResourceManager.IsEndLoad )
		{
			_LoadRate = 0.33f + 0.33f * UINpcResourceManager.LoadRate ;
			yield return null ;
		}

		// アニメーション読み込み
		AnimationLoader.StartLoad() ;

		// アニメーション読み込み待機
		while( ! AnimationLoader.IsEndLoad )
		{
			_LoadRate = 0.66f + 0.33f * AnimationLoader.LoadRate ;
			yield return null ;
		}

		_LoadRate = 1.0f ;
    _IsEndLoad = true ;
	}

	/// <summary>
	/// Each timer is advanced by 1.0 per call in Update, so these lengths are counted in such
	/// calls.
	/// </summary>
	private GameTimer _FailuerTimer = new GameTimer( 10.0f, false ) ;
	private GameTimer _Timer = new GameTimer( 1.0f, false ) ;
	private GameTimer _TierTimer = new GameTimer( 3.0f, false ) ;

	/// <summary>
	/// Never cleared in this class, so once a game starts, New Game and Continue stay locked for
	/// the rest of this scene.
	/// </summary>
	private bool IsPushedStartOrContinue ;

	private bool _IsNewGame ;

	private bool _IsHostingDownload ;
	private float _TmpProgressTime ;

	private bool _IsResourceLoading ;

	// 追加エピソード購入確認
	private bool isUpdateTierCheck ;
	/// <summary>
	/// Stored by CreateTierCheckDialog and read later by the dialog and shop callbacks.
	/// </summary>
	private ShopItemMan.Data _NextEpisodeShopItemData ;

	// リソースロード
	private bool _IsEndLoad ;
	private float _LoadRate ;
}
