/*
 * Slides a RectTransform horizontally between three resting positions (Left, Center and Right)
 * using a state machine that is driven once per frame from Update. Arrow presses and location
 * requests enter MoveLeft or MoveRight, which animate one step along _AnimCurve. A touch while
 * resting enters MoveDrag, which follows the drag, and on release MoveAutoAfterDrag glides to the
 * state chosen in _NextState. Each resting state snaps to its exact position when entered. The
 * move states share _AnimTimer and _MovePos, so only one move can animate at a time.
 */
using System;

using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class UIMapScroll : UIMonoBehaviour
{
    /// <summary>
    /// These are logical positions. SetPos negates them, so Left (-860) puts the content at
    /// anchored x +860 and Right puts it at -860.
    /// </summary>
    private static readonly float LeftPos = -860f;
    private static readonly float CenterPos = 0f;
    private static readonly float RightPos = 860f;
    private static readonly float AnimTime = 0.15f;

    /// <summary>
    /// Maps the normalized time rate to a normalized travel rate for both the arrow moves and the
    /// post-drag glide.
    /// </summary>
    [SerializeField]
    private AnimationCurve _AnimCurve;

    private RectTransform _RectTrans;
    private SwipeEvent _SwipeEvent;

    /// <summary>
    /// Shared by MoveLeft, MoveRight and MoveAutoAfterDrag. Each of them resets it in its awake, so
    /// entering one move restarts the timing from zero.
    /// </summary>
    private GameTimer _AnimTimer = new GameTimer(AnimTime);
    private MovePosInfo _MovePos = new MovePosInfo();

    // ドラッグ移動直後に行くアニメーション先
    private State _NextState;

    // ステートマシン
    [Serializable]
    private class StateMachine : StateMachine<State> { }
    private StateMachine _StateMachine = new StateMachine();

    // Stateの定義
    private enum State
    {
        Init,

        //通常状態
        Center,         // 中央
        Left,           // 左に移動した状態
        Right,          // 右に移動した状態

        MoveRight,      // Leftから右に移動中
        MoveLeft,       // Centerから左に移動中
        MoveDrag,       // ユーザーがドラッグで移動中
        MoveAutoAfterDrag, // ドラックを話した直後の自動移動
    }

    private void Awake()
    {
        _RectTrans = GetComponent<RectTransform>();
        _SwipeEvent = GetComponent<SwipeEvent>();

        SetupState();
    }

    private void OnEnable()
    {

    }

    private void Start()
    {
        _RectTrans = GetComponent<RectTransform>();
    }


    private void Update()
    {
        _StateMachine.UpdateState();
    }

    //-------------------------------
    public UIDef.LocationPos LocationPos
    {
        // Only the three resting states map to a position. While moving, dragging or in Init, the
        // property returns None.
        get
        {
            switch (_StateMachine.CurrentState)
            {
                case State.Left: return UIDef.LocationPos.Left;
                case State.Center: return UIDef.LocationPos.Middle;
                case State.Right: return UIDef.LocationPos.Right;
            }
            return UIDef.LocationPos.None;
        }
    }


    // 中央移動
    public void SetCenter()
    {
        _StateMachine.SetState(State.Center, true, true);
    }

    // 左移動
    public void SetLeft()
    {
        _StateMachine.SetState(State.Left, true, true);
    }

    // 右移動
    public void SetRight()
    {
        _StateMachine.SetState(State.Right, true, true);
    }

    // 右移動に行く
    public void MoveRight()
    {
        _StateMachine.SetState(State.MoveRight, true, true);
    }

    // 左移動に行く
    public void MoveLeft()
    {
        _StateMachine.SetState(State.MoveLeft, true, true);
    }

    public bool IsCenter()
    {
        return _StateMachine.CurrentState == State.Center;
    }

    public bool IsLeft()
    {
        return _StateMachine.CurrentState == State.Left;
    }

    public bool IsRight()
    {
        return _StateMachine.CurrentState == State.Right;
    }
    public bool IsCenterOrLeft()
    {
        return IsCenter() || IsLeft();
    }

    public bool IsCenterOrRight()
    {
        return IsCenter() || IsRight();
    }

    /// <summary>
    /// Only true for the arrow-style moves. MoveDrag and MoveAutoAfterDrag count as not moving
    /// here, although LocationPos is None during them.
    /// </summary>
    public bool IsMove()
    {
        if (_StateMachine.CurrentState == State.MoveLeft)
        {
            return true;
        }
        if (_StateMachine.CurrentState == State.MoveRight)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Places the map instantly, without animation, at the remembered location's side. None also
    /// lands on Center, and any other value leaves the state unchanged.
    /// </summary>
    public void SetPosFromLastLocation()
    {
        UIDef.LocationPos pos = UIDef.ToPos(UIMan.LastLocation);

        switch (pos)
        {
            case UIDef.LocationPos.Left:
                _StateMachine.SetState(State.Left, true, true);
                return;
            case UIDef.LocationPos.Middle:
                _StateMachine.SetState(State.Center, true, true);
                return;
            case UIDef.LocationPos.Right:
                _StateMachine.SetState(State.Right, true, true);
                return;
            case UIDef.LocationPos.None:
                _StateMachine.SetState(State.Center, true, true);
                return;
        }
    }

    /// <summary>
    /// Takes one animated step through ToLeft or ToRight from the current state. A Middle target
    /// when already at Center causes no state change, so IsMove stays false and callers waiting on
    /// it proceed at once.
    /// </summary>
    public void SetPosMoveLocation(UIDef.Location location)
    {
        UIDef.LocationPos pos = UIDef.ToPos(location);

        switch (pos)
        {
            case UIDef.LocationPos.Left:
                _StateMachine.SetState(State.MoveLeft, true, true);
                return;
            case UIDef.LocationPos.Middle:
                if (IsLeft())
                {
                    _StateMachine.SetState(State.MoveRight, true, true);
                }
                else if (IsRight())
                {
                    _StateMachine.SetState(State.MoveLeft, true, true);
                }
                return;
            case UIDef.LocationPos.Right:
                _StateMachine.SetState(State.MoveRight, true, true);
                return;
        }
    }

    //--------------------------------------
    // ステートマシン
    private void SetupState()
    {
        // All states are registered before the first SetState. That call enters Center and snaps
        // the content to position 0.
        _StateMachine.SetStateMachineName(this);
        SetupStateInit();
        SetupStateCenter();
        SetupStateLeft();
        SetupStateRight();
        SetupStateMoveLeft();
        SetupStateMoveRight();
        SetupStateMoveDrag();
        SetupStateMoveAutoAfterDrag();

        // Centerに初期化
        _StateMachine.SetState(State.Center, true, true);
    }

    private void SetupStateInit()
    {
        State state = State.Init;
        Action update = () =>
            {
            };
        Action awake = () =>
            {
            };
        Action end = () =>
            {
            };
        _StateMachine.Add(state, update, awake, end);
    }

    private void SetupStateCenter()
    {
        State state = State.Center;

        // Snapping on entry puts the content on the exact resting position, even if a curve or
        // timer step ended slightly short of it.
        Action awake = () =>
            {
                float pos = ToPos(state);
                SetPos(pos);
            };
        // Outside the tutorial, any touch reported by SwipeEvent starts a drag from this resting
        // state.
        Action update = () =>
            {
                if (!UIMan.IsTutorial)
                {
                    if (_SwipeEvent.IsTouch)
                    {
                        _StateMachine.SetState(State.MoveDrag, true, true);
                    }
                }
            };
        Action end = () =>
            {
            };
        _StateMachine.Add(state, awake, update, end);
    }

    private void SetupStateLeft()
    {
        State state = State.Left;

        Action awake = () =>
            {
                float pos = ToPos(state);
                SetPos(pos);
            };
        Action update = () =>
            {
                if (!UIMan.IsTutorial)
                {
                    if (_SwipeEvent.IsTouch)
                    {
                        _StateMachine.SetState(State.MoveDrag, true, true);
                    }
                }
            };
        Action end = () =>
            {
            };

        _StateMachine.Add(state, awake, update, end);
    }

    private void SetupStateRight()
    {
        State state = State.Right;

        Action awake = () =>
        {
            float pos = ToPos(state);
            SetPos(pos);
        };
        Action update = () =>
        {
            if (!UIMan.IsTutorial)
            {
                if (_SwipeEvent.IsTouch)
                {
                    _StateMachine.SetState(State.MoveDrag, true, true);
                }
            }
        };
        Action end = () =>
        {
        };

        _StateMachine.Add(state, awake, update, end);
    }

    private void SetupStateMoveRight()
    {
        State state = State.MoveRight;
        State nextState = State.Init;

        // Here pre is taken as the starting resting state. From Center the target is Right, and
        // from Left it is Center. Any other start makes ToRight report an error and use Right.
        Action<State> awake = pre =>
            {
                // 移動中に変えていたであっても初期化に戻す
                SoundMan.RequestSE(SoundDefine.SEList.UI_SABOT_SLIDE);

                nextState = ToRight(pre);

                SetOldAndNextPos(pre, nextState);
                _AnimTimer.ResetTime();
            };

        // The timer is advanced before sampling, so the first frame already moves a little. Once
        // time is up, entering the target resting state snaps the position exactly.
        Action update = () =>
            {
                _AnimTimer.Update(1f);
                MovePos(_AnimTimer.TimeRate);

                if (_AnimTimer.IsTimeUp())
                {
                    _StateMachine.SetState(nextState, true, true);
                }
            };

        Action end = () =>
            {
            };
        _StateMachine.Add(state, awake, update, end);
    }

    private void SetupStateMoveLeft()
    {
        State state = State.MoveLeft;
        State nextState = State.Init;

        Action<State> awake = pre =>
            {
                // 移動中に変えていたであっても初期化に戻す
                SoundMan.RequestSE(SoundDefine.SEList.UI_SABOT_SLIDE);

                nextState = ToLeft(pre);

                SetOldAndNextPos(pre, nextState);
                _AnimTimer.ResetTime();
            };

        Action update = () =>
            {
                _AnimTimer.Update(1f);
                MovePos(_AnimTimer.TimeRate);

                if (_AnimTimer.IsTimeUp())
                {
                    _StateMachine.SetState(nextState, true, true);
                }
            };

        Action end = () =>
            {
            };
        _StateMachine.Add(state, awake, update, end);
    }

    private void SetupStateMoveDrag()
    {
        State state = State.MoveDrag;
        State preState = State.Init;

        State nextLeftState = State.Init;
        State nextRightState = State.Init;

        MovePosInfo leftMovePos = new MovePosInfo();
        MovePosInfo rightMovePos = new MovePosInfo();

        // Both possible neighbours are fixed at drag start. From an edge, ToLeft or ToRight
        // reports an error and returns that same edge, so dragging further outward interpolates
        // between equal values and the content does not move.
        Action<State> awake = pre =>
            {
                preState = pre;
                nextLeftState = ToLeft(pre);
                nextRightState = ToRight(pre);

                leftMovePos.Set(ToPos(pre), ToPos(nextLeftState));
                rightMovePos.Set(ToPos(pre), ToPos(nextRightState));
            };

        Action update = () =>
            {
                const float FREE_SPEED = 5f; // px/s

                // The absolute drag distance is used directly as the interpolation rate. For
                // example, from Center with DragDistance 0.25, leftMovePos runs from 0 to -860 and
                // gives -215, which is an anchored x of 215. The clamp keeps larger values within
                // -860 to 860.
                bool isLeftDirection = _SwipeEvent.DragDistance > 0;
                float myPos = Mathf.Abs(_SwipeEvent.DragDistance);

                float movePos = isLeftDirection ? leftMovePos.Get(myPos) : rightMovePos.Get(myPos);
                movePos = Mathf.Clamp(movePos, LeftPos, RightPos);

                SetPos(movePos);

                // --------------------------
                // 指を離した時に自動で移動するようにする
                if (!_SwipeEvent.IsTouch)
                {
                    Vector2 freeForce = new Vector2(_SwipeEvent.Velocity, 0);

                    // The vector magnitude equals the absolute Velocity. In a positive-distance
                    // drag, a fast release with positive velocity commits to nextLeftState and
                    // otherwise returns to preState. In a negative-distance drag, positive
                    // velocity returns to preState and otherwise commits to nextRightState.
                    if (freeForce.magnitude > FREE_SPEED)
                    {
                        // 強制移動の距離いく
                        bool isRight = _SwipeEvent.Velocity > 0;
                        if (isLeftDirection)
                        {
                            _NextState = isRight ? nextLeftState : preState;
                        }
                        else
                        {
                            _NextState = isRight ? preState : nextRightState;
                        }
                    }
                    else
                    {
                        // A slow release commits only when the drag magnitude passes 0.5, which is
                        // halfway by the interpolation above. Otherwise the content returns to the
                        // starting state.
                        if (myPos > 0.5f)
                        {
                            _NextState = isLeftDirection ? nextLeftState : nextRightState;
                        }
                        else
                        {
                            _NextState = preState;
                        }
                    }

                    _StateMachine.SetState(State.MoveAutoAfterDrag, true, true);
                }
            };

        Action end = () =>
            {
            };
        _StateMachine.Add(state, awake, update, end);
    }

    private void SetupStateMoveAutoAfterDrag()
    {
        State state = State.MoveAutoAfterDrag;

        MovePosInfo movePos = new MovePosInfo();

        // The glide starts from wherever the drag left the content and ends at the position of
        // _NextState, which MoveDrag must set before switching here.
        Action awake = () =>
            {
                movePos.Set(GetPos(), ToPos(_NextState));

                _AnimTimer.ResetTime();
            };


        // Here the position is sampled before the timer advances, so the first frame starts at
        // curve rate 0. The resting state's awake then snaps to the exact end position.
        Action update = () =>
            {
                float rate = _AnimCurve.Evaluate(_AnimTimer.TimeRate);
                float pos = movePos.Get(rate);
                SetPos(pos);

                if (_AnimTimer.Update(1f))
                {
                    _StateMachine.SetState(_NextState, true, true);
                }
            };

        Action end = () =>
            {
            };

        _StateMachine.Add(state, awake, update, end);
    }

    //------------------------------------------------------

    private void SetPos(float x)
    {
        // Negating x makes a move to the logical Left shift the content rightward on screen, and a
        // move to Right shift it leftward.
        _RectTrans.anchoredPosition = new Vector2(-x, 0);
    }

    private float GetPos()
    {
        return -_RectTrans.anchoredPosition.x;
    }

    [SerializeField]
    private class MovePosInfo
    {
        private float _Old;
        private float _Next;

        public void Set(float old, float next)
        {
            _Old = old;
            _Next = next;
        }

        /// <summary>
        /// This is linear interpolation. For example, with old 0, next 860 and rate 0.5 it returns
        /// 430. Rates outside 0 to 1 extrapolate past the ends.
        /// </summary>
        public float Get(float rate)
        {
            return _Old + (_Next - _Old) * rate;
        }
    }

    private void SetOldAndNextPos(State old, State next)
    {
        float oldPos = ToPos(old);
        float nextPos = ToPos(next);

        _MovePos.Set(oldPos, nextPos);
    }

    private void MovePos(float timeRate)
    {
        float rate = _AnimCurve.Evaluate(timeRate);
        float pos = _MovePos.Get(rate);

        SetPos(pos);
    }

    /// <summary>
    /// Moves one step leftward. Left has no left neighbour, so it logs an error and yields Left,
    /// which makes the step a move from Left to Left.
    /// </summary>
    private State ToLeft(State state)
    {
        switch (state)
        {
            case State.Center:
                return State.Left;
            case State.Right:
                return State.Center;
        }
        ErrorUI("左はこれ以上いけません.current : {0}", state);
        return State.Left;
    }

    private State ToRight(State state)
    {
        switch (state)
        {
            case State.Center:
                return State.Right;
            case State.Left:
                return State.Center;
        }
        ErrorUI("左はこれ以上いけません.current : {0}", state);
        return State.Right;
    }

    /// <summary>
    /// Any non-resting state logs an error and yields 0, which is the Center position.
    /// </summary>
    private float ToPos(State state)
    {
        switch (state)
        {
            case State.Center:
                return CenterPos;
            case State.Left:
                return LeftPos;
            case State.Right:
                return RightPos;
        }
        ErrorUI("不正な値です");
        return 0;
    }
}
