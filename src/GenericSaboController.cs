/*
 * Drives a speech-bubble character through Normal, Sabo and Tutorial states on a per-frame state
 * machine. Messages come from SaboMan's speak list, but UpdateSaboText only acts in Normal, so the
 * other states keep their own text. A periodic timer, the bubble button, enabling and time-zone
 * changes all lead to UpdateSaboText. Tapping the character plays a reaction animation, then
 * returns to whichever state it came from.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GenericSaboController : UIMonoBehaviour, ITimeChangeHandler
{
	[Serializable]
	private class StateMachine : StateMachine<State> { }
	enum State
	{
		Init,
		Normal,
		Sabo,
		Tutorial,
	}


	//!ステートマシーン
	private StateMachine _StateMachine = new StateMachine();
	//!アニメーション
	private Animator _Anim;
	//!サボちゃんボタン
	private UIButton _SaboButton;
	//!吹き出しボタン
	private UIButton _TextButton;
	//!テキスト
	private Text _MsgText;
	//!定期更新用のタイマー
	private GameTimer _MsgRefreshTimer = new GameTimer(10.0f , false);
	//!チュートリアルサボテキスト
	private string _TutorialText = string.Empty;

	void Awake()
	{
		_SaboButton = this.AddDeepChildComponent<UIButton>("SABOTChara");
		_TextButton = this.AddDeepChildComponent<UIButton>("T_Area/Button");
		_Anim = this.GetDeepChildComponent<Animator>("SABOTChara");
		_MsgText = this.GetDeepChildComponent<Text>("T_Area/Text");

		//ボタンアクションセットアップ
		SetupButtonAction();

		//ステートアクションセットアップ
		SetupState();
	}

	void Update()
	{
		_StateMachine.UpdateState();
	}

	public void OnEnable()
	{
		UpdateSaboText();
	}

	public void SetNormalState()
	{
		_StateMachine.SetState(State.Normal); 
	}

	//! チュートリアルのステートに
	public void SetTutorialState()
	{
		// Leaves the state unchanged unless the state machine reports Tutorial's setup as
		// finished.
		if( !_StateMachine.IsEndSetupState(State.Tutorial)) return;
		_StateMachine.SetState(State.Tutorial); 
	}

	//!チュートリアルテキスト成形
	public void SetTutorialData()
	{
		//まだチュートリアルを受けていない場合設定しない
		if( Singleton<TutorialMan>.Ins.TextDataList.Count == 0 ) return;
		// Takes the last entry of the list; an empty list returns above and keeps the previous
		// _TutorialText.
		TutorialMan.TutorialTextData tData = Singleton<TutorialMan>.Ins.TextDataList[Singleton<TutorialMan>.Ins.TextDataList.Count - 1];
		
		_TutorialText = TextReplace.ReplaceStr(tData.Text);
	}
	
	//時間変更通知
	public void TimeChange( MainSystem.TimeZone zone )
	{
		//時間更新時にはテキストを更新する
		UpdateSaboText();
	}

	private void SetupState()
	{
		//名前設定
		_StateMachine.SetStateMachineName<GenericSaboController>(this);

		//初期化状態
		SetupStateInit();

		//通常状態
		SetupStateNormal();

		//サボ状態
		SetupStateSabo();

		//チュートリアル状態
		SetupStateTutorial();

		//初期ステート
		_StateMachine.SetState( State.Normal );
	}

	//初期化状態
	private void SetupStateInit()
	{
		// Init is registered with empty actions, and SetupState never enters it.
		State state = State.Init;
		Action enter = () => {
		};
		Action update = () => {
		};
		Action exit = () => {
		};
	
		_StateMachine.Add(state , enter, update, exit);
	}

	//通常ステート.
	private void SetupStateNormal()
	{
		State state = State.Normal;
		Action enter = () => {
			
		};
		Action update = () => {
			// Advances the refresh timer by 1.0 each frame. UpdateSaboText resets it, so a button
			// press or a time change restarts the wait.
			if ( _MsgRefreshTimer.Update(1.0f) == true )
			{
				UpdateSaboText();
			}
			
		};
		Action exit = () => {
		};
	
		_StateMachine.Add(state , enter, update, exit);
	}

	//サボ状態
	private void SetupStateSabo()
	{
		State state = State.Sabo;
		// These locals are captured by the Sabo lambdas and live across visits to the state.
		GameTimer animWaitTimer = new GameTimer(0.8f , false);
		string tmpText = string.Empty;
		State preState = State.Init;
		
		Action<State> enter = ( State pre ) => {
			//サボ効果音再生
			SoundMan.RequestSE((int)SoundDefine.SEList.UI_SABOCHAN_BOYOYON, null);
			
			//アニメーションの終了タイミング取得
			animWaitTimer.ResetTime();
					
			//アニメーション開始
			_Anim.SetTrigger("onTap");
					
			//テキスト変更
			tmpText = _MsgText.text;
			_MsgText.text = "ぶん！ぶん！ぶん！\nサボボーーーーーン！！";
			
			//どの状態から来たかを保持する
			preState = pre;
		};
		Action update = () => {
			//アニメーション終了待ち
			if ( animWaitTimer.Update(1.0f) == false ) return;
			//アニメーションが終わったかを判定
			AnimState_SABOTChara.States stat = AnimState_SABOTChara.GetCurrentState(_Anim);
			// The state waits past the 0.8 timer, then until the animator leaves the SaboHead
			// state, before it can leave Sabo.
			if( stat == AnimState_SABOTChara.States.Base_Layer_SaboHead) return;
			
			// A tap during the tutorial returns to Tutorial, whose enter shows _TutorialText
			// again. A tap from any other state returns to Normal.
			if( preState == State.Tutorial ){
				_StateMachine.SetState(State.Tutorial);
			} else {
				_StateMachine.SetState(State.Normal);
			}
			
		};
		Action<State> exit = ( State next ) => {
			//再生前のテキストに戻す
			_MsgText.text = tmpText;
		};

		_StateMachine.Add(state , enter, update, exit);
	}

	//チュートリアル状態
	private void SetupStateTutorial()
	{
		State state = State.Tutorial;
		Action enter = () => {
			SetTutorialText();
		};
		Action update = () => {
		};
		Action exit = () => {
			// Refreshes the message on leaving Tutorial. UpdateSaboText still returns early unless
			// CurrentState reads Normal.
			UpdateSaboText();
		};
	
		_StateMachine.Add(state , enter, update, exit);
	}

	//各ボタンのアクションをセットアップする
	private void SetupButtonAction()
	{
		SetupTextButtonAction();
		SetupSabochanTapAction();
	}

	//吹き出しボタン
	private void SetupTextButtonAction()
	{
		Action action = () => {
			//吹き出しボタンを押したときの音
			SoundMan.RequestSE(SoundDefine.SEList.UI_SABOCHAN_VOICELOW);
					
			UpdateSaboText();
		};
		_TextButton.SetupAction(action);
	}

	//サボちゃんの画像をタップしたときのアクション
	//サボちゃんをタップしたら、アニメーションを開始する
	private void SetupSabochanTapAction()
	{
		Action action = () => {

			//連続で押されないように
			if( _StateMachine.CurrentState == State.Sabo) return;
			_StateMachine.SetState(State.Sabo);
		};
		_SaboButton.SetupAction (action);
	}
		
	//テキスト更新処理
	private void UpdateSaboText()
	{
		//通常状態以外のときは処理を抜ける
		if( _StateMachine.CurrentState != State.Normal ) return;
	
		//メッセージ更新タイマーをリセット
		_MsgRefreshTimer.ResetTime();

		//吐出リストの更新
		Singleton<SaboMan>.Ins.UpdateSpeakList();

		//テキストを取得し、更新をする
		SetNextText();

		//通知があるかを教える
		_Anim.SetBool("isNew", Singleton<SaboMan>.Ins.IsNotice);
	}

	//吐出テキストのリストからランダムで１つ選んで、次の発言にするという処理
	private void SetNextText()
	{
		if( Deque.isEmpty(Singleton<SaboMan>.Ins.SpeakList) )
		{
			// An empty speak list blanks the bubble instead of keeping the old message.
			_MsgText.text = string.Empty;
			return;
		};
		
		string text = ListEx.pop_random(Singleton<SaboMan>.Ins.SpeakList);
		_MsgText.text = TextReplace.ReplaceStr(text);
	}

	//チュートリアル状態に入ったときにサボテキストを表示する
	private void SetTutorialText()
	{
		_MsgText.text = _TutorialText;
	}
}
