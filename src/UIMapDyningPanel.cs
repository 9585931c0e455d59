/*
 * Cafeteria confirmation dialog. It lists each food in AdventureMan.SelectCafeList, marking items
 * not held in red, and offers OK and Cancel buttons. Init runs once, from Awake or SetupAction; it
 * finds the children and registers five states. Update drives the state machine. Open rebuilds the
 * list and enters Open_, which waits for the animator and then moves to Wait_. Wait_ enables the
 * buttons and maps Escape to cancel. Close plays the close animation and then returns to None_,
 * which hides the children. OnEnable forces None_ on every activation. The corner buttons stay
 * locked from Open until Close.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;


// 食堂に行く前に選んだ食べ物リストを表示する
public class UIMapDyningPanel : UIMonoBehaviour
{
    private UIMapICon           _MapIcon;               // アイコン
    private UIButton            _OKButton;               // ボタン
    private UIButton            _CancelButton;           // ボタン
    private Animator            _Anim;
    private Transform           _ListParent;            // リスト表示欄

    /// <summary>
    /// Hidden template. CreateTopicPanel instantiates one copy per list entry.
    /// </summary>
    private GameObject          _TopicPrefab;           // 台詞

    /// <summary>
    /// Clones from the last Open, destroyed at the start of the next UpdateTopicPanel.
    /// </summary>
    private List<GameObject>    _TopicList = new List<GameObject>();
    private StateMachine        _StateMachine = new StateMachine();

    /// <summary>
    /// Init_ is registered with empty callbacks, and nothing in this class enters it.
    /// </summary>
    private enum State
    {
        Init_,
        None_,
        Open_,
        Wait_,
        Close,
    }

    [Serializable]
    class StateMachine : global::StateMachine<State> { }

    // ---------------------------------------------------

    private static readonly UIDef.Location Location = UIDef.Location.Cafeteria_;

    // ---------------------------------------------------

    private bool                _IsEndInit;

    // ---------------------------------------------------

    private void Awake()
    {
        Init();
    }

    // アクティベートを使うために、Startを使いたくないのよ
    private void Init()
    {
        // SetupAction can run before Awake, for example while the object has never been active.
        // Both paths call Init, and this flag makes the second call return.
        if(_IsEndInit)
        {
            return;
        }
        _IsEndInit = true;

        _OKButton       = AddDeepChildComponent<UIButton>   ( "panel/ButtonSet_0/DialogButton0_OK" );
        _CancelButton   = AddDeepChildComponent<UIButton>   ( "panel/ButtonSet_0/DialogButton0_Cancel" );
        // The MapIcon is set up with no arguments. Open later gives it the Cafeteria location.
        _MapIcon        = AddDeepChildComponent<UIMapICon>  ( "panel/MapIcon" );          _MapIcon.Setup();
        _Anim           = GetComponent<Animator>            ();
        _ListParent     = GetDeepChildComponent<Transform>  ( "panel/List/ListPanel" );
        // Deactivated straight away so the template never shows as a list row.
        _TopicPrefab    = GetDeepChildObject                ( "panel/List/ListPanel/Topic" );             _TopicPrefab.SetActive( false );

        // Must come after the lookups above, because the state callbacks use _Anim and the
        // buttons.
        SetupState();
    }

    // ---------------------------------------------------
    //  Main
    // ---------------------------------------------------

    private void Update()
    {
        // No state work happens unless the component is updating, so transitions stop while the
        // object is inactive.
        _StateMachine.UpdateState();
    }

    // ---------------------------------------------------

    void OnEnable()
    {
        // アニメがアクティベートと同時にNormalになるので
        // アニメを制御するために作成した
        _StateMachine.SetState( State.None_, true, true );
    }

    // ---------------------------------------------------
    //  Main ここまで
    // ---------------------------------------------------

    public void Open()
    {
        // Clears triggers left from an earlier Open or Close, so a stale trigger cannot play after
        // this Open.
        ResetAnimTrigger();

        // 回避用
        SetActiveChildren( true );

        // Rebuilt on every Open, so changes to SelectCafeList since the last Open appear.
        UpdateTopicPanel();

        // アイコンをセットする
        _MapIcon.SetIconAndEventIcon( Location );

        // The buttons stay disabled until Open_ sees the animation end and moves to Wait_.
        _StateMachine.SetState( State.Open_, true, true );

        // 下コーナー用
        Singleton<CornerButton>.Ins.setButtonsLock(true);
    }

    // ---------------------------------------------------

    public void Close()
    {
        _StateMachine.SetState( State.Close, true, true );

        // 下コーナー用
        Singleton<CornerButton>.Ins.setButtonsLock(false);
    }

    // ---------------------------------------------------

    // ボタンアクションのセット
    public void SetupAction( Action ok, Action cancel )
    {
        // Init ensures both buttons exist even if Awake has not run yet.
        Init();

        _OKButton.SetupAction   ( ok );
        _CancelButton.SetupAction( cancel );
    }

    // ---------------------------------------------------
    #region ステートマシン
    // ---------------------------------------------------

    // ステートマシーンのセットアップ
    private void SetupState()
    {
        // ステートマシン初期化
        _StateMachine.SetStateMachineName<UIMapDyningPanel>( this, string.Empty, true );

        // 各ステートのセットアップ
        SetupStateInit();
        SetupStateNone();
        SetupStateOpen();
        SetupStateWait();
        SetupStateClose();
    }

    // ---------------------------------------------------

    // 初期化
    private void SetupStateInit()
    {
        _StateMachine.Add( State.Init_,
                           SetupStateInit_Enter,
                           SetupStateInit_Update,
                           SetupStateInit_Exit );
    }
    private void SetupStateInit_Enter()
    {
    }
    private void SetupStateInit_Update()
    {
    }
    private void SetupStateInit_Exit()
    {
    }

    // ---------------------------------------------------

    // 非表示
    private void SetupStateNone()
    {
        _StateMachine.Add( State.None_,
                           SetupStateNone_Enter,
                           SetupStateNone_Update,
                           SetupStateNone_Exit );
    }
    private void SetupStateNone_Enter()
    {
        // 子を非表示にする
        SetActiveChildren( false );

        // Hides the children and sets the None trigger. The panel's own GameObject stays active.
        _Anim.SetTrigger( "MapDialogNone" );
    }
    private void SetupStateNone_Update()
    {
    }
    private void SetupStateNone_Exit()
    {
    }

    // ---------------------------------------------------

    // 表示
    private void SetupStateOpen()
    {
        _StateMachine.Add( State.Open_,
                           SetupStateOpen_Enter,
                           SetupStateOpen_Update,
                           SetupStateOpen_Exit );
    }
    private void SetupStateOpen_Enter()
    {
        _Anim.SetTrigger( "MapDialogOpen" );

        // Both buttons refuse presses while the open animation plays.
        _OKButton.SetCanPush    ( false );
        _CancelButton.SetCanPush( false );
    }
    private void SetupStateOpen_Update()
    {
        // Moves on once IsEndState(0) on the animator reports true.
        if( _Anim.IsEndState( 0 ) )
        {
            _StateMachine.SetState( State.Wait_, true, true );
        }
    }
    private void SetupStateOpen_Exit()
    {
    }

    // ---------------------------------------------------

    // 待機
    private void SetupStateWait()
    {
        _StateMachine.Add( State.Wait_,
                           SetupStateWait_Enter,
                           SetupStateWait_Update,
                           SetupStateWait_Exit );
    }
    private void SetupStateWait_Enter()
    {
        // Clears any pending MapDialogNormal trigger when the dialog becomes usable.
        _Anim.ResetTrigger( "MapDialogNormal" );

        _OKButton.SetCanPush    ( true );
        _CancelButton.SetCanPush( true );
    }
    private void SetupStateWait_Update()
    {
        // 押せなかったら
        if( !_CancelButton.IsInteractive() ) return;


        // キャンセル
        if( Input.GetKeyDown( KeyCode.Escape ) )
        {
            _CancelButton.Action();
        }
    }
    private void SetupStateWait_Exit()
    {
    }

    // ---------------------------------------------------

    // 閉じる
    private void SetupStateClose()
    {
        _StateMachine.Add( State.Close,
                           SetupStateClose_Enter,
                           SetupStateClose_Update,
                           SetupStateClose_Exit );
    }
    private void SetupStateClose_Enter()
    {
        // Only the animation starts here. Close_Update waits for it to finish before hiding
        // anything.
        _Anim.SetTrigger( "MapDialogClose" );
    }
    private void SetupStateClose_Update()
    {
        // アクティベートにして
        // ステートを無し状態に戻すまで処理を送らせる
        if( _Anim.IsEndState( 0 ) )
        {
            // Going back to None_ hides the children and fires the None trigger.
            _StateMachine.SetState( State.None_, true, true );
        }
    }
    private void SetupStateClose_Exit()
    {
    }

    // ---------------------------------------------------
    #endregion
    // ---------------------------------------------------

    // Listを更新する
    private void UpdateTopicPanel()
    {
        // 前に生成したものを破棄する
        DestroyTopicPanel();

        // Each key is an item ID. Each value is false when the item is not held, and that entry is
        // shown in red.
        foreach( var item in Singleton<AdventureMan>.Ins.SelectCafeList )
        {
            string itemID   = item.Key;
            string name     = Singleton<ItemMan>.Ins.GetName( itemID );
            string msg      = "・" + name;
            // The red styling is applied through a string extension after the bullet and name are
            // joined.
            if( item.Value == false ) msg = msg.Red();  // 持っていない時は赤く

            GameObject topic = CreateTopicPanel( msg );
            _TopicList.Add( topic );
        }
    }
    private GameObject CreateTopicPanel( string msg )
    {
        // プレハブ生成
        GameObject panel = Instantiate( _TopicPrefab );

        // コンテントサイズに弄られたら困るので
        // 親の直下の要素に入れる

        panel.                  transform.SetParent     ( _ListParent, false );
        // Parented with worldPositionStays false, so the clone keeps its local layout under
        // _ListParent.
        panel.                  SetActive               ( true );
        Text text = panel.      GetComponentInChildren  <Text>();
        // An empty message, or a clone with no Text child, leaves the template's text unchanged.
        if( msg == string.Empty ) return panel;
        if( text == null ) return panel;
        text.text = msg;


        return panel;
    }
    // 前に生成したものを破棄する
    private void DestroyTopicPanel()
    {
        foreach( var item in _TopicList )
        {
            // Unity destroys these at the end of the frame, so they remain visible until then.
            Destroy( item );
        }

        _TopicList.Clear();
    }

    // 多重開放が出来ないようにするた為に
    private void ResetAnimTrigger()
    {
        // All four dialog triggers are reset, so none of them stays queued across an Open.
        _Anim.ResetTrigger( "MapDialogOpen" );
        _Anim.ResetTrigger( "MapDialogClose" );
        _Anim.ResetTrigger( "MapDialogNone" );
        _Anim.ResetTrigger( "MapDialogNormal" );
    }
}
