/*
 * Runs the dialogue shown after a dream stage. Open shows the text area and enters Normal, which
 * walks the lines of the result sheet chosen by DreamMan and advances on tap. Each line sets text,
 * face, camera, lip sync and sounds through the player controller. At the end of the sheet it may
 * white out into a Special sheet, switch to a tutorial message, or raise IsResultEnd for the
 * caller to poll. Advancing a line re-enters the current state, and the enter handlers check the
 * previous state so their one-time setup runs only on first entry.
 */
using UnityEngine;
using System;

public class DreamResultCtrl : UIMonoBehaviour 
{
	private enum State {
		None,
		Normal,
		Special,
		Tutorial,
	};
	
	[Serializable]
	class StateMachine : global::StateMachine<State> {};
	
	private StateMachine _stateMachine = new StateMachine ();
		
	/// <summary>
	/// Found in Start, not Awake, so it stays null until Start has run.
	/// </summary>
	private DreamPLCtrl _playerCtrl;
	private UIDreamResultTextArea _textArea;
	private DreamTutorialUI _tutorialUI;
	
	private DreamTextMan.SheetType _resultType;
	/// <summary>
	/// Index of the current line in the sheet selected by _resultType; reset to 0 whenever a sheet
	/// starts.
	/// </summary>
	private int _textLine;
	
	private bool _isFinalStage;
	/// <summary>
	/// Set when the end-of-sheet white-out is requested; Normal moves to Special once that fade
	/// completes.
	/// </summary>
	private bool _isFade;
	
	public bool IsResultEnd { get; private set; }
	
	//=====================================================================
	// Unityの処理
	//=====================================================================
	void Awake() {
		
		_textArea = transform.parent.FindChild("DreamModeUI 2/TextAreaPanel")
			.GetComponent<UIDreamResultTextArea> ();
		_tutorialUI = transform.parent.FindChild("TutorialUI_Dream").GetComponent<DreamTutorialUI> ();
		
		SetupStateNone ();
		SetupStateNormal ();
		SetupStateSpecial ();
		SetupStateTutorial ();
		_stateMachine.SetStateMachineName (this);

		_textArea.gameObject.SetActive(false);
		
	}
	void Start() {
		
		_playerCtrl = transform.parent.FindChild("PL").GetComponent<DreamPLCtrl>();
		
	}
	void Update() {
		
		_stateMachine.UpdateState ();
		
	}
	
	
	public void Open(){
		
		IsResultEnd = false;
		_textArea.gameObject.SetActive(true);
		
		// resultBGM再生
		SoundMan.RequestBGM(15);

		_stateMachine.SetState (State.Normal);
		
	}
	public void Close(){
		
		_stateMachine.SetState (State.None);
		_textArea.gameObject.SetActive(false);
		
	}
	
	void SetText(){
		
		// Each line supplies text, face motion, camera, texture blend, lip sync and sound IDs; an
		// SE or BGM ID of -1 leaves that sound unchanged.
		var texts = Singleton<DreamTextMan>.Ins.LoadResultText[(int)_resultType][_textLine];
		var text = texts.Text;
		_textArea.Setup(text);
		_playerCtrl.PlayFaceMotion(texts.FaceMotID);
		_playerCtrl.CameraCtrl.PlayCamera(texts.CameraID);
		
		// Camera ID "61" also starts the result move motion, and tapping stays blocked until it
		// ends unless the line allows skipping.
		if(texts.CameraID == "61") {
			_playerCtrl.PlayResultMoveMotion();
		}
		
        // 顔テクスチャブレンド開始
        _playerCtrl.StartFaceTexBlend (texts.FaceTexBaseID,
		                               texts.FaceTexSecondID,
		                               texts.FaceTexBlendTiming,
		                               texts.FaceMotID,
		                               texts.IsOnRimOutline);

		// リップシンク再生
		_playerCtrl.StartLipMotion(texts.RipMotSetID, texts.RipMotVowel);

		// SE再生
        if (texts.SEID != -1)
        {
            SoundMan.RequestSE(texts.SEID);
        }

        // BGM再生
        if(texts.BGMID != -1)
        {
            SoundMan.RequestBGM(texts.BGMID);
        }

        // ボイス再生
        SoundMan.RequestVoice(texts.VoiceIDs);
		
	}
	
	
	//=====================================================================
	// プライベート関数 : ステートマシン
	//=====================================================================
	void SetupStateNone(){
		
		State state = State.None;
		
		Action enter = () => _playerCtrl.ChangeStateInit ();
		Action proc = () => {};
		Action exit = ()=>
		{};
		
		_stateMachine.Add (state, enter, proc, exit);
	}
	void SetupStateNormal(){
		
		State state = State.Normal;
		
		Action<State> enter = (pre)=>
		{
			if(pre != State.Normal){
				_isFinalStage = Singleton<DreamMan>.Ins.IsFinalStage(Singleton<DreamMan>.Ins.NowStageData.ID);
				bool isBadClear = (Singleton<DreamMan>.Ins.NowResultType == DreamMan.ResultType.BadClear);
				_playerCtrl.ChangeStateResult(isBadClear);

                // The result type is cast directly to a sheet type, so both enums must share
                // values.
                _resultType = (DreamTextMan.SheetType)Singleton<DreamMan>.Ins.NowResultType;

                _textLine = 0;

                // 戻るボタンへの処理設定
                Singleton<CornerButton>.Ins.SetAction();
            }
			SetText();
			_isFade = false;
		};
		Action proc = ()=>
		{
			// Checked before the fade skip so that the switch to Special happens on the first
			// frame after the white-out ends.
			if(!FadeManager.IsFade && _isFade == true){
				_stateMachine.SetState(State.Special);
			}
			
			// フェード中はスキップ
			if(FadeManager.IsFade){
				return;
			}
			
			// 静止状態でない時は何もしない
			if(!Singleton<DreamTextMan>.Ins.LoadResultText[(int)_resultType][_textLine].IsCanMotSkip &&
			   !_playerCtrl.IsEndResultMoveMotion()){
				return;
			}
			
			// A tap advances only when the line allows skipping or the move motion has finished.
			if(_textArea.IsTapWindow){
				
				// 行を進める
				if(Singleton<DreamTextMan>.Ins.LoadResultText[(int)_resultType].Count <= _textLine + 1){
					// 終わりなら
					if(_isFinalStage && _resultType != DreamTextMan.SheetType.Bad){
						// 最終ステージで悪条件でないならホワイトアウト
						if(!_isFade){
							// _isFade keeps later taps from requesting the white-out a second
							// time.
							FadeManager.setWhiteOut(1.5f, false);
							_isFade = true;
						}
					} else if(Singleton<DreamMan>.Ins.IsTutorial){
						// チュートリアルなら説明に移行
						_stateMachine.SetState(State.Tutorial);
					} else {
						
						// 終わりなら
						if(Singleton<SoundMan>.Ins.IsPlayVoice){
							SoundMan.StopVoice();
						}
						// 結果終了を指示する
						IsResultEnd = true;
					}
				} else {
					// 次のセリフにもっていく
					++_textLine;
					// Re-entering the state runs enter again, which shows the new line and clears
					// _isFade.
					_stateMachine.ReloadState(true);
				}
			}
		};
		Action exit = ()=>
		{};
		
		_stateMachine.Add (state, enter, proc, exit);
	}
	void SetupStateSpecial(){
		
		State state = State.Special;
		
		Action<State> enter = (pre)=>
		{
			if(pre != State.Special){
				// The Special sheet is reached only from Normal after the white-out; the white-in
				// starts after its first line is set.
				_resultType = DreamTextMan.SheetType.Special;
				_textLine = 0;
			}
			SetText();
			// Called only on the first line entry, not on reloads.
			if(pre != State.Special){
				FadeManager.setWhiteIn(1.5f, false);
			}
		};
		Action proc = ()=>
		{
			// フェード中はスキップ
			if(FadeManager.IsFade){
				return;
			}
			
			// 静止状態でない時は何もしない
			if(!Singleton<DreamTextMan>.Ins.LoadResultText[(int)_resultType][_textLine].IsCanMotSkip &&
			   !_playerCtrl.IsEndResultMoveMotion()){
				return;
			}
			
			if(_textArea.IsTapWindow){
				
				// 行を進める
				if(Singleton<DreamTextMan>.Ins.LoadResultText[(int)_resultType].Count <= _textLine + 1){
						// 終わりなら
					if(Singleton<SoundMan>.Ins.IsPlayVoice){
						SoundMan.StopVoice();
					}
					// 結果終了を指示する
					IsResultEnd = true;
				} else {
					// 次のセリフにもっていく
					++_textLine;
					_stateMachine.ReloadState(true);
				}
			}
		};
		Action exit = ()=>
		{};
		
		_stateMachine.Add (state, enter, proc, exit);
	}
	void SetupStateTutorial(){
		
		State state = State.Tutorial;
		
		Action enter = ()=>
		{
			_tutorialUI.SetText("mini_0008");
			// ボイスを停止する
			if(Singleton<SoundMan>.Ins.IsPlayVoice){
				SoundMan.StopVoice();
			}
		};
		Action proc = ()=>
		{			
			// txtが終了したらクリアシーンへ
			if(_tutorialUI.IsEnd()){
				// IsResultEnd stays true until Open clears it.
				IsResultEnd = true;
			}
		};
		Action exit = ()=>
		{
			// Hides the tutorial UI on leaving this state, for example through Close.
			_tutorialUI.gameObject.SetActive(false);
		};
		
		_stateMachine.Add (state, enter, proc, exit);
	}
}
