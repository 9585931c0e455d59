using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 使い方
/// ユーザがステートマシンを実装する場合
/// 進めたい部分のステートマシンには、StateMachine<T>クラスを保持しておき、
/// ユーザが作成したステートマシンが所有することとする。
/// このクラス自体はMonoBehaviourを継承していないため、
/// ライフサイクルはユーザが実装しているステートマシンに依存することになり、
/// Singletonをクラス化したクラスと同じ使い方ができる。
/// また、所有したくない場合は、
/// 
/// public static StateMachine<NextAPIState_1> Ins { get; private set; }としておいて、
/// 下のようにして使うことも可能
/// 
///Ins = new StateMachine<NextAPIState_1>();
///            Ins.Add( NextAPIState_1.Login, Login_Enter, Login_Update, Login_Exit );
///            Ins.Add( NextAPIState_1.Main, Main_Enter, Main_Update, Main_Exit );
///            Ins.SetState( NextAPIState_1.Login );
///            Ins.Update();
/// 
/// Ins.Update()は、
/// （ユーザがステートマシンを所有している場合
/// ユーザが作成したステートマシン内で）Updateで実行することでステートが進む。
/// 
/// public enum NextAPIState_1
/// {
///     Login,
///     Main,
///     Encyclopedia
/// }
/// により、
/// 
/// Add()で
/// 引数に出現系、メインの処理系、消滅系の
/// 関数ポインタ（デレゲート）のメソッドを登録しておく。
/// 
/// ///<param name="key"></param>
///Add( Stateのタグ名 )
///
/// ///<param name="key"></param>
///     ///<param name="enterAct">出現系・進入時に実行するアクション</param>
///Add( Stateのタグ名, void 出現系(deleagte { タグ名 preStateKey } ) )
/// 
/// ///<param name="key"></param>
///     ///<param name="updateAct">ステートがアクティブなフレーム毎に実行するアクション</param>
///Add( Stateのタグ名, void メインの処理系() )
/// 
/// ///<param name="key"></param>
///     ///<param name="exitAct">消滅系・退去時に実行するアクション</param>
///Add( Stateのタグ名, void 消滅系(deleagte { タグ名 nextStateKey } ) )    
/// 
/// private void Login_Enter(NextAPIState_1 old)
/// {            
/// }
/// 
/// private void Login_Update()
/// {
///     // このフレーム分のアクション
///     // なにか処理をしたら・・・
///     // 切り替えたいタイミングで→ステート変更処理。
///     Ins.SetState( NextAPIState_1.Main );
/// }
/// 
/// private void Login_Exit(NextAPIState_1 key)
/// {
///     Debug.Log( "Login_Exit" );
/// }
/// </summary>

[System.Serializable]
public class StateMachine<T>
{
    /// <summary>
    /// ステートマシンのステート型 
    /// </summary>
    [System.Serializable]
    class State
    {
        public static State Empty
        {
            // Returns a fresh state with the default key and no-op actions, so a new machine can
            // exit and update before any SetState call.
            get { return new State( default(T) ); }
        }

        readonly T _Key;                    // ステートのKey
        readonly Action<T> _EnterAct;   // 進入時の処理
        readonly Action _UpdateAct;         // 更新処理
        readonly Action<T> _ExitAct;       // 消滅処理（next）

        public State( T key, Action<T> enterAct = null, Action updateAct = null, Action<T> exitAct = null )
        {
            this._Key = key;
            // Null actions become empty lambdas so calls never need null checks.
            this._EnterAct = enterAct == null ? (arg) => { } : enterAct;
            this._UpdateAct = updateAct == null ? () => { } : updateAct;
            this._ExitAct = exitAct == null ? ( arg ) => { } : exitAct;
        }
                
        public T Key
        { 
            get { return this._Key; }
        }

        /// <summary>
        /// ステートを開始する
        /// </summary>
        /// <param name="preState"></param>
        public void EnterState( T preState )
        {
            this._EnterAct( preState );
        }

        /// <summary>
        /// ステートアップデートする
        /// </summary>
        public void UpdateState()
        {
            this._UpdateAct();
        }

        /// <summary>
        /// ステートに
        /// おさらばする
        /// </summary>
        /// <param name="nextState"></param>
        public void ExitState( T nextState )
        {
            this._ExitAct( nextState );
        }
    }

    /// <summary>
    /// ステートテーブル
    /// </summary>
    Dictionary<T, State> _StateTable = new Dictionary<T, State>();

    /// <summary>
    /// 現在のステート状態
    /// </summary>
    State _CurrentState = State.Empty;
    public T CurrentState { get { return this._CurrentState.Key; } }

    /// <summary>
    /// ステートマシン名を初期化した時の名前で再設定する
    /// </summary>
    /// <param name="stateMachineName"></param>
    void SetStateMachineName( string stateMachineName )
    {
    }

    /// <param name="component">（通常thisが入力される）自身のステートを定義している本人クラスのインスタンス</param>
    /// <param name="info">付加情報</param>
    /// <param name="isNotDebugLog">いつでもデバグログを表示する場合はfalse、デフォルト値でログ非表示の場合は、trueを設定する</param>
    public void SetStateMachineName<U>( U component, string info = "", bool isNotDebugLog = true ) where U : MonoBehaviour
    {
        // Needs component to be non-null; the name built here is passed to a method with an empty
        // body.
        string stateMachineName = typeof( U ).Name + " : " + component.gameObject.name.Cyan();

        if( info != string.Empty )
        {
            stateMachineName += " : " + info.Yellow();
        }

        SetStateMachineName( stateMachineName );
    }

    /// <summary>
    /// 指定したステートのキーまで到達しているかどうか
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public bool IsEndSetupState( T val )
    {
        // ステートテーブルに指定した値のキー名がステートテーブルに存在するか
        return this._StateTable.ContainsKey( val );
    }

    /// <summary>
    /// ステートを追加する
    /// </summary>
    /// <param name="key">ステートのキー</param>
    /// <param name="enterAct">進入時の処理</param>
    /// <param name="updateAct">アクション中かつフレーム毎に呼ばれる処理</param>
    /// <param name="exitAct">退場時の処理</param>
    public void Add( T key, Action<T> enterAct = null, Action updateAct = null, Action<T> exitAct = null )
    {
        // 入力されたキーを持ったステートがステートテーブルに存在するかをチェックする
        if( this._StateTable.ContainsKey( key ) )
        {
            // A repeated key is silently ignored here, unlike the other Add overloads, where
            // Dictionary.Add throws on a repeated key.
            return;
        }

        this._StateTable.Add( key, new State( key, enterAct, updateAct, exitAct ) );
    }
    
    /// <summary>
    /// 進入時、アクション、退場時の処理を引数なし（デレゲート（Action）版）で定義できるAddメソッド
    /// </summary>
    /// <param name="key">ステート名（string型等）</param>
    /// <param name="enterAct">ステート進入時に1回だけ実行するメソッド名</param>
    /// <param name="updateAct">フレーム更新時に実行するメソッド名</param>
    /// <param name="exitAct">ステート退場時に1回だけ実行するメソッド名</param>
    public void Add( T key, Action enterAct, Action updateAct, Action exitAct )
    {
        // The wrappers drop the state argument; a null enterAct or exitAct passed here throws only
        // when the state is entered or exited.
        Action<T> enterActInArg = ( arg ) => { enterAct(); };
        Action<T> exitActInArg = ( arg ) => { exitAct(); };
        this._StateTable.Add( key, new State( key, enterActInArg, updateAct, exitActInArg ) );
    }

    /// <summary>
    /// 進入時、アクション、退場時の処理を混在させて定義できるAddメソッド
    /// </summary>
    /// <param name="key">ステート名（string型等）</param>
    /// <param name="enterAct">ステート進入時に1回だけ実行するメソッド名</param>
    /// <param name="updateAct">フレーム更新時に実行するメソッド名</param>
    /// <param name="exitAct">ステート退場時に1回だけ実行するメソッド名</param>
    public void Add( T key, Action<T> enterAct, Action updateAct, Action exitAct )
    {
        Action<T> exitActInArg = ( arg ) => { exitAct(); };
        this._StateTable.Add( key, new State( key, enterAct, updateAct, exitActInArg ) );
    }

    /// <summary>
    /// 進入時、アクション、退場時の処理を混在させて定義できるAddメソッド
    /// </summary>
    /// <param name="key">ステート名（string型等）</param>
    /// <param name="enterAct">ステート進入時に1回だけ実行するメソッド名</param>
    /// <param name="updateAct">フレーム更新時に実行するメソッド名</param>
    /// <param name="exitAct">ステート退場時に1回だけ実行するメソッド名</param>
    public void Add( T key, Action enterAct, Action updateAct, Action<T> exitAct )
    {
        Action<T> enterActInArg = ( arg ) => { enterAct(); };
        this._StateTable.Add( key, new State( key, enterActInArg, updateAct, exitAct ) );
    }

    /// <summary>
    /// ステート進入前に今のステートを退場処理を行い、ステートを変更する
    /// </summary>
    /// <param name="key"></param>
    /// <param name="callEnter">終了時に開始するステート側の開始処理を
    /// 呼ばない場合はfalseを渡す
    /// 遷移先ステートの開始処理を呼びたいのでデフォルト値はtrue</param>
    /// <param name="logging">遷移をログに出す（systemLogging も同じ）。IsForceInit・stopCurrent・force は
    /// 退場と開始を必ず呼ぶ指定で、既定の動きと同じ</param>
    public void SetState( T key, bool callEnter = true, bool callExit = true, bool IsForceInit = false, bool logging = false, bool systemLogging = false, bool stopCurrent = false, bool force = false )
    {
        if( !this._StateTable.ContainsKey( key ) )
        {
            // An unregistered key is ignored and the current state stays as it was.
            return;
        }
        
        State preState = this._CurrentState;        // 退場する前のステートをバックアップ

        // The current state is switched before the exit action runs, so code inside ExitState
        // already sees the new CurrentState; the next key is passed as its argument.
        this._CurrentState = this._StateTable[ key ];

        if( logging || systemLogging )
        {
            DebugLog( preState.Key + " => " + key );
        }

        // 終了処理を呼ぶかどうか
        if( callExit )
        {
            preState.ExitState( this._CurrentState.Key );    // 状態の変更前に前のステートの退場処理を呼ぶ
        }

        // 開始処理を呼ぶかどうか
        if( callEnter )
        {            
            // Enter receives the previous key. On the first transition this is default(T) from the
            // empty state.
            this._CurrentState.EnterState( preState.Key );    // 前の状態をパラメータ指定して呼ぶ
        }
    }

    /// <summary>
    /// 同じステートをもう一度実行したい場合に使用する
    /// </summary>
    /// <param name="callEnter"></param>
    public void ReloadState( bool callEnter = true )
    {
        // Goes through the key lookup, so exit and then enter both run for the same state, with
        // the same key as previous and next. Exit cannot be turned off here.
        SetState( this._CurrentState, callEnter );
    }

    /// <summary>
    /// ステートの更新
    /// </summary>
    public void UpdateState()
    {
        this._CurrentState.UpdateState();
    }

    void SetState( State state, bool callEnter = true )
    {
        SetState( state.Key, callEnter );
    }

    void DebugLog(string log)
    {
        Debug.Log( log );
    }

    void DebugWarningLog(string warning)
    {
        Debug.LogWarning( warning );
    }

    void DebugErrorLog(string error)
    {
        Debug.LogError( error );
    }
}
