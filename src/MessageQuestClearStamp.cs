/*
 * Runs the quest-clear stamp: SetUp fills the title and the button label from whether the reward
 * still is already owned, and wires the button to OnTap. A state machine built in Awake drives the
 * stamp animation. Each OnEnable rereads ownership and enters Wait, which waits one update and
 * then goes to Stay if the still is owned or Enter if not. Enter plays the entry animation and
 * then moves to Stay. OnTap obtains and opens the still and marks it owned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class MessageQuestClearStamp : MonoBehaviour
{
    const string ClearText = "監視クエスト\n「{0}」\n終了記念";
    const string StillGet  = "スチル取得";
    const string StillShow = "スチル確認";
    //=====================================================
    //クエスト名
    string _QuestName;
    //開放スチルID
    string _StillID;
    //取得済みか
    bool _IsHave;
    //状態更新を行うか
    bool _IsUpdateState;
    //=====================================================
    StateMachine _StateMachine = new StateMachine();
    //=====================================================
    Text _mainText;
    public Text mainText
    {
        get
        {
            // Lazy lookup: the child is searched for only while the cached field is null.
            _mainText = _mainText ?? (_mainText = transform.FindChild( "Text" ).GetComponent< Text >());
            return _mainText;
        }
    }
    Button _button;
    public Button button
    {
        get
        {
            _button = _button ?? (_button = transform.FindChild( "Button" ).GetComponent< Button >());
            return _button;
        }
    }
    Text _buttonText;
    public Text buttonText
    {
        get
        {
            _buttonText = _buttonText ?? (_buttonText = transform.FindChild( "Button/Image00/Text" ).GetComponent< Text >());
            return _buttonText;
        }
    }
    Animator _animator;
    Animator animator
    {
        get
        {
            _animator = _animator ?? (_animator = transform.FindChild( "Button/Image01" ).GetComponent< Animator >());
            return _animator;
        }
    }
    //=====================================================
    void Awake()
    {
        SetupState();
    }
    void Update()
    {
        if( _IsUpdateState )
        {
            _StateMachine.UpdateState();
        }
    }
    void OnEnable()
    {
        // Ownership is reread on every enable. Without an ID yet, the previous value is kept.
        if( _StillID.HasValue() )
        {
            _IsHave = Singleton< StillMan>.Ins.StillFlags[ _StillID ];
        }
        _IsUpdateState = true;
        // Restarts from Wait on each enable, so the stamp animation is chosen again.
        _StateMachine.SetState( State.Wait, true, true );
    }
    void SetupState()
    {
        _StateMachine.SetStateMachineName< MessageQuestClearStamp >( this );
        SetupStateInit();
        SetupStateWait();
        SetupStateStay();
        SetupStateEnter();
    }
    void SetupStateInit()
    {
        State state = State.Init;
        Action onEnter = () =>
        {
        };
        Action onUpdate = () =>
        {
        };
        Action onExit = () =>
        {
        };
        _StateMachine.Add( state, onEnter, onUpdate, onExit );
    }
    void SetupStateWait()
    {
        State state = State.Wait;
        // isFirst and next are captured by the lambdas and shared between this state's enter and
        // update.
        bool isFirst = false;
        State next = State.Init;
        Action onEnter = () =>
        {
            isFirst = true;
            // next is fixed at entry from _IsHave; a later change takes effect only on the next
            // entry into Wait.
            next = _IsHave == true ? State.Stay : State.Enter;
        };
        Action onUpdate = () =>
        {
            // The first update after entering is skipped, so the switch happens on the second
            // update.
            if( isFirst )
            {
                isFirst = false;
                return;
            }

            _StateMachine.SetState( next, true, true );
        };
        Action onExit = () =>
        {
        };
        _StateMachine.Add( state, onEnter, onUpdate, onExit );
    }
    void SetupStateStay()
    {
        State state = State.Stay;
        Action onEnter = () =>
        {
            animator.Play( "messageSabotStay" );
        };
        Action onUpdate = () =>
        {
        };
        Action onExit = () =>
        {
        };
        _StateMachine.Add( state, onEnter, onUpdate, onExit );
    }
    void SetupStateEnter()
    {
        State state = State.Enter;
        Action onEnter = () =>
        {
            animator.Play( "messageSabotEnter" );
        };
        Action onUpdate = () =>
        {
            // Stay is entered only once the entry animation reports it has ended.
            if( animator.IsEndAnimation( "messageSabotEnter" ) )
            {
                _StateMachine.SetState( State.Stay, true, true );
            }
        };
        Action onExit = () =>
        {
        };
        _StateMachine.Add( state, onEnter, onUpdate, onExit );
    }
    public void SetUp( MessageData input )
    {
        gameObject.SetActive( true );
        _QuestName = input.Text;
        _StillID = input.ID;
        _IsHave = Singleton< StillMan>.Ins.StillFlags[ _StillID ];
        mainText.text = ClearText.Formats( _QuestName );
        buttonText.text = _IsHave == true ? StillShow : StillGet;
        // Clearing listeners first keeps repeated SetUp calls from adding OnTap more than once.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener( OnTap );
    }
    void OnTap()
    {
        // Ignored while a still is already being shown.
        if( Singleton< StillController>.Ins.IsDispStill ) { return; }
        SoundMan.RequestSE( SoundDefine.SEList.UI_CLEARJINGLE );
        Singleton< StillMan>.Ins.GetStill( _StillID );
        buttonText.text = StillShow;
        // TableDataListIdx maps the still ID to its index in TableDataList.
        StillMan.StillTableData data = Singleton< StillMan>.Ins.TableDataList[ Singleton< StillMan>.Ins.TableDataListIdx[ _StillID ] ];
        // The second argument is true only when this tap first obtains the still, because _IsHave
        // is updated afterwards.
        Singleton< StillController>.Ins.OpenStill( data , !_IsHave );
        _IsHave = true;
    }
    //=====================================================
    class StateMachine : global::StateMachine< State > { }
    enum State
    {
        Init,
        Wait,
        Stay,
        Enter,
    }
}
