/*
 * Drives one placed equipment object on the monitoring screen. On Awake it looks up its motion row
 * by object name, builds a four-state machine and caches its renderers, animator and pinning
 * joint. Outside callers move it between a non-active state, which rewinds to the idle clip and
 * pins the joint, and one of two active states chosen by the row's motion type. StartAnimation and
 * PlayAnimatoin release the pin and cross-fade to a named clip. Each Update runs the state machine
 * and recomputes renderer visibility, and LateUpdate rewrites the joint pose while pinning is on
 * and idle data was given through SetDefalutTransform.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 
/// モニタリング_備品画面のアイテムロジック制御を行うクラス。
/// 
/// </summary>
public class InstallationItem : MonoBehaviour, ISceneEventHandler
{
    #region 定数

    /// <summary>
    /// 待機アニメーション名
    /// </summary>
    private const string DefaultAnimation = "DefalutState";

    #endregion

    #region インナークラス

    /// <summary>
    /// ステートマシン
    /// </summary>
    [System.Serializable]
    class StateMachine : global::StateMachine<State> { }

    /// <summary>
    /// ステート一覧
    /// </summary>
    enum State
    {
        /// <summary>
        /// 初期化
        /// </summary>
        Init = 0,

        /// <summary>
        /// 非アクティブ
        /// </summary>
        NonActive,

        /// <summary>
        /// アクティブ(ワールド座標)
        /// </summary>
        Active_WorldMotion,

        /// <summary>
        /// アクティブ(ワールドイベント座標)
        /// </summary>
        Active_WorldEvent,
    }

    #endregion

    //------------------<< 起動ステートメソッド>>----------------//

    #region プロパティ
    
    /// <summary>アイテム名</summary>
    public string EquipName { get; private set; }

    /// <summary>アニメーション中の表示非表示フラグ</summary>
    public bool IsVisibleAtAnimation { get; private set; }

    /// <summary>表示/非表示のフラグ</summary>
    public bool IsVisible { get; private set; }

    #endregion

    #region メンバ

    // ステートマシン
    private StateMachine _StateMachine;

    // モデルレンダラー
    Renderer[] ModelRenderers;

    // 自身のアイテム情報
    ItemMotionInfo.ItemInfo CurrentItemInfo;

    // 待機モーションを設定しているか
    bool IsDataSet = false;

    // ジョイントに固定する座標
    Vector3 _Position;

    // ジョイントに固定する回転
    Vector3 _Rotation;

    // 固定するオブジェクトのジョイント
    Transform _J00;

    // 自身のオブジェクトのアニメーター
    Animator _Animator;

    // 座標を固定するか
    bool IsFixed = false;

    // 現在のモーション名
    string motionname = string.Empty;

    #endregion

    #region Unityイベント

    /// <summary>
    /// 初期化処理を行います。
    /// </summary>
    private void Awake()
    {
        // 初期化
        motionname = DefaultAnimation;
        // Starts as the GameObject name; GetItemInfo later strips a trailing "(Clone)" so that
        // instantiated copies match the database key.
        EquipName = gameObject.name;
        // This is the joint that FixedPosition pins; if the path is absent it stays null and
        // pinning silently does nothing.
        _J00 = transform.FindChild("null/_j00");
        _Animator = GetComponent<Animator>();
        // Passing true also collects renderers on inactive children, so CheckVisible switches
        // those as well.
        ModelRenderers = GetComponentsInChildren<Renderer>(true);

        // Animator反映
        if(_Animator != null)
        {
            // AlwaysAnimate keeps the animator evaluating while CheckVisible has every renderer
            // switched off.
            _Animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            _Animator.Rebind();
        }

        // アイテム情報検出
        GetItemInfo();

        // ステートマシンの初期化
        SetupStateMachine();

        // 可視フラグ
        IsVisibleAtAnimation = true;
        IsVisible = true;
    }

    /// <summary>
    /// 更新処理を行います。
    /// </summary>
    private void Update()
    {
        // ステートマシン更新
        _StateMachine.UpdateState();

        // 表示判定
        CheckVisible();
    }

    /// <summary>
    /// 遅延更新処理を行います。
    /// </summary>
    private void LateUpdate()
    {
        // 座標を固定する
        if(IsFixed)
        {
            // LateUpdate runs after the Animator has written this frame's pose, so the pinned pose
            // overrides whatever the current clip put on the joint.
            FixedPosition();
        }
    }

    #endregion

    #region プライベートメソッド

    #region ステートマシン関連
    /// <summary>
    /// ステートマシン設定
    /// </summary>
    void SetupStateMachine()
    {
        // Each Setup call registers one state with three callbacks (the first runs on entering,
        // the second while in the state), so all four must be added before SetState picks Init as
        // the start state.
        _StateMachine = new StateMachine();
        _StateMachine.SetStateMachineName(this, string.Empty, true);

        // ステート振り分け
        SetupStateInit();
        SetupStateNonActive();
        SetupStateActive_WorldMotion();
        SetupStateActive_WorldEvent();

        // ステート初期化
        _StateMachine.SetState(State.Init, true, true);
    }

    /// <summary>
    /// ステート初期の振り分け
    /// </summary>
    void SetupStateInit()
    {
        // Init only turns pinning on, and its second callback hands over to NonActive at once, so
        // Init lasts only until the machine first runs that callback.
        _StateMachine.Add(
            State.Init,
           ()=>
           {
               IsFixed = true;
           },
            ()=>
            {
                _StateMachine.SetState(State.NonActive, true, true);
            },
            ()=>
            {

            });
    }

    /// <summary>
    /// ステート非アクティブの振り分け
    /// </summary>
    void SetupStateNonActive()
    {
        // Entering NonActive snaps the animator back to the idle clip, re-pins the joint and
        // refreshes visibility, so an item stopped mid-motion returns to its idle pose; Deactivate
        // leads here.
        _StateMachine.Add(
            State.NonActive,
           ()=>
           {
               // アニメーションを巻き戻す
               ResetAnimation();

               // 座標を固定
               IsFixed = true;

               // 表示判定
               CheckVisible();
           },
            ()=>
            {

            },  
            ()=>
            {
            });
    }

    /// <summary>
    /// ステートワールド座標の振り分け
    /// </summary>
    void SetupStateActive_WorldMotion()
    {
        // Pinned on entry and again in the third callback; in this state only PlayAnimatoin clears
        // the pin so that a clip can move the joint.
        _StateMachine.Add(
            State.Active_WorldMotion,
            ()=>
            {
                // 座標を固定
                IsFixed = true;
            },
            ()=>
            {
            },
            ()=>
            {
                // 座標を固定
                IsFixed = true;
            });
    }

    /// <summary>
    /// ステートワールドイベント座標の振り分け
    /// </summary>
    void SetupStateActive_WorldEvent()
    {
        // Pinned on entry; only StartAnimation clears the pin here, and until it does
        // CanPlayMotion rejects PlayAnimatoin.
        _StateMachine.Add(
            State.Active_WorldEvent,
            ()=>
            {
                // 座標を固定
                IsFixed = true;
            },
            ()=>
            {
            },
            ()=>
            {
                // 座標を固定
                IsFixed = true;
            });
    }
    #endregion

    /// <summary>
    /// 表示判定
    /// </summary>
    public void CheckVisible()
    {   
        // Runs every frame from Update and also on demand from SetVisible and the scene start and
        // end hooks.
        bool result = GetVisibleFlag();
        
        // レンダラースイッチ
        foreach(var mr in ModelRenderers)
        {
            // Every renderer gets the same flag, so enabling here also re-enables any renderer
            // that other code had switched off.
            mr.enabled = result;
        }
    }   

    /// <summary>
    /// 初期待機モーションを設定する
    /// </summary>
    public void SetDefalutTransform(ItemMotionInfo.ItemInfo info)
    {
        // A lookup that found no row has an empty prefab name; returning here leaves the previous
        // idle pose and IsDataSet untouched.
        if(!info.PrefabName.HasValue())
        {
            return;
        }

        // IsDataSet gates FixedPosition; when all six idle columns were blank, pinning becomes a
        // no-op even while IsFixed is true.
        IsDataSet = !info.IsNotIdleData;

        if(IsDataSet)
        {
            // These are world-space values, because FixedPosition writes them to _J00.position and
            // _J00.rotation rather than the local ones.
            _Position = info.IdlePosition;
            _Rotation = info.IdleRotationEuler;
        }
    }

    #region ステート状態変化

    /// <summary>
    /// モーション開始準備
    /// </summary>
    public void Activate()
    {
        // An active item returns without re-entering its state, so a repeated call does not rerun
        // the entry callback and re-pin a joint a clip is moving.
        if(_StateMachine.CurrentState == State.Active_WorldMotion)
        {
            return;
        }
        if(_StateMachine.CurrentState == State.Active_WorldEvent)
        {
            return;
        }

        // _InVaild, DispChange and AnimEvent all leave the state as it is, so for example a
        // NonActive item with an AnimEvent row stays NonActive.
        switch(CurrentItemInfo._MotionType)
        {
            // 使用しない
            case ItemMotionInfo.MotionType._InVaild:
                break;

            // ワールド
            case ItemMotionInfo.MotionType.World:
                _StateMachine.SetState(State.Active_WorldMotion, true, true);
                break;

            // ワールドイベント
            case ItemMotionInfo.MotionType.WorldEvent:
                _StateMachine.SetState(State.Active_WorldEvent, true, true);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// モーション終了
    /// </summary>
    public void Deactivate()
    {
        // 非アクティブ状態に移行
        _StateMachine.SetState(State.NonActive, true, true);
    }

    /// <summary>
    /// モーション開始
    /// </summary>
    /// <param name="motion">In 開始するモーション名</param>
    public void StartAnimation(string motion)
    {
        // Only world-event items accept this call, and it is the only place that clears IsFixed in
        // that state, which CanPlayMotion then checks.
        if(_StateMachine.CurrentState != State.Active_WorldEvent)
        {
            return;
        }

        // 座標の固定を解除
        IsFixed = false;
        
        // アニメーション設定
        _Animator.CrossFade(motion, 0f, 0);
        motionname = motion;
    }

    /// <summary>
    /// モーション終了
    /// </summary>
    public void EndAnimation()
    {
        // モーション状態リロード
        _StateMachine.ReloadState(true);
    }

    /// <summary>
    /// モーション再生
    /// </summary>
    /// <param name="motion">In 再生するモーション名</param>
    public void PlayAnimatoin(string motion)
    {
        if(_Animator == null)
        {
            return;
        }

        // For example, in Active_WorldEvent before StartAnimation, IsFixed is true and playback is
        // refused; in NonActive it is allowed.
        if(!CanPlayMotion())
        {
            return;
        }

        // ワールドの時は座標の固定を解除
        if(_StateMachine.CurrentState == State.Active_WorldMotion)
        {
            // In NonActive the pin stays on, so the clip plays but LateUpdate keeps overwriting
            // the joint pose every frame.
            IsFixed = false;
        }

        // モーションの設定
        _Animator.CrossFade(motion, 0f, 0, 0f);
        motionname = motion;
    }

    /// <summary>
    /// オブジェクトの破棄
    /// </summary>
    public void Delete()
    {
        // オブジェクトを削除
        DestroyImmediate(gameObject);
    }

    #endregion

    /// <summary>
    /// 可視フラグを設定する
    /// </summary>
    public void SetVisible(bool isVisible)
    {
        // The stored flag only decides visibility when the scene has focus and the monitor player
        // is visible; CheckVisible is rerun even when the flag did not change.
        if(IsVisibleAtAnimation != isVisible)
        {
            IsVisibleAtAnimation = isVisible;
        }

        // 表示判定
        CheckVisible();
    }

    #region プライベートメソッド

    #region 可視判定

    /// <summary>
    /// アイテム情報を取得する
    /// </summary>
    void GetItemInfo()
    {
        const string cloneString = "(Clone)";

        // For example, "Desk(Clone)" has 11 characters, so Substring(0, 11 - 7) gives "Desk".
        if (EquipName.EndsWith(cloneString))
        {
            EquipName = EquipName.Substring(0, EquipName.Length - cloneString.Length);
        }

        // Looks up by prefab name alone; a missing row yields a default struct whose motion type
        // is the first enum member _InVaild, so Activate then does nothing.
        CurrentItemInfo = Singleton<ItemMotionInfo>.Ins.GetItemInfo(EquipName);
    }

    /// <summary>
    /// モーションを再生できるか
    /// </summary>
    /// <returns> true ... 可能／false ... 不可能</returns>
    bool CanPlayMotion()
    {
        // 初期化の時
        if(_StateMachine.CurrentState == State.Init)
        {
            // Init has not handed over to NonActive yet, so no clip may start.
            return false;
        }

        // ワールドイベントの時
        if(_StateMachine.CurrentState == State.Active_WorldEvent)
        {
            // 固定中の時は、再生不可能
            return (!IsFixed);
        }

        // NonActive and Active_WorldMotion always allow playback.
        return true;
    }

    /// <summary>
    /// 座標を固定する
    /// </summary>
    void FixedPosition()
    {
        // 初期座標を設定していない場合は、続行しない
        if(!IsDataSet)
        {
            return;
        }
        
        // ジョイントが存在しない場合は、続行しない
        if(_J00 == null)
        {
            return;
        }

        // 指定した座標に固定する
        _J00.position = _Position;
        // The stored Euler angles in degrees are converted to a quaternion on every call.
        _J00.rotation = Quaternion.Euler(_Rotation);
    }

    /// <summary>
    /// アニメーションをリセットする
    /// </summary>
    void ResetAnimation()
    {
        if(_Animator == null)
        {
            return;
        }

        // A zero fade on layer 0 switches to the idle clip at once instead of blending.
        _Animator.CrossFade(DefaultAnimation, 0f, 0);
        motionname = DefaultAnimation;
    }

    /// <summary>
    /// 表示状態にするか判定する
    /// </summary>
    /// <returns> true ... 表示／false ... 非表示 </returns>
    bool GetVisibleFlag()
    {
        // フォーカスでない時
        if(!Singleton<MonitoringSystem>.Ins.MonitoringSceneController.IsFocus)
        {
            // An unfocused monitoring scene hides every item, whatever the other flags say.
            return false;
        }

        // プレイヤーが表示状態でないとき
        if(!Singleton<MonitoringSystem>.Ins.MonitorPlayer.IsVisible)
        {
            // With the player hidden, items in either active state are hidden and NonActive items
            // are shown, ignoring the SetVisible flag.
            return (!IsAnimation());
        }

        // Otherwise the flag last passed to SetVisible decides.
        return IsVisibleAtAnimation;
    }

    /// <summary>
    /// アニメーションしているステートか?
    /// </summary>
    bool IsAnimation()
    {
        // ワールドイベント
        if(_StateMachine.CurrentState == State.Active_WorldEvent)
        {
            return true;
        }

        // ワールド
        if(_StateMachine.CurrentState == State.Active_WorldMotion)
        {
            return true;
        }

        return false;
    }

    #endregion
    #endregion

    #region パブリックメソッド

    /// <summary>
    /// シーン開始
    /// </summary>
    public void SceneStart()
    {
        // Scene transitions refresh the renderers at once instead of waiting for the next Update.
        CheckVisible();
    }

    /// <summary>
    /// シーン終了
    /// </summary>
    public void SceneEnd()
    {
        CheckVisible();
    }

    #endregion

    #endregion
}
