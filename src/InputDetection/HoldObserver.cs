/*
 * Detects a timed multi-finger hold and flips an on/off flag each time a hold completes. On each
 * Update a four-state machine runs: Wait checks whether every observation point has a touch within
 * a radius, and Inputting keeps checking while a GameTimer runs, falling back to Wait if any point
 * is released. Activation or Inactivation then sets IsActive and returns to Wait on the next
 * update. Changing IsActive runs the toggled listeners, then either the activate or the inactivate
 * listeners, and switch states are rebuilt from the current Input.touches on every check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace InputDetection
{
    /// <summary>
    /// 任意のタップ位置に指が接触しているかを調べるクラスです。
    /// 例えば、HoldObserverの一つ目の引数にVector2[2] { new Vector2(0,0), new(Screen.width, 0) }
    /// を渡しておくことで、左下と右下に指が２本触れている状態を調べることができます。
    /// </summary>
    public class HoldObserver
    {
        /// <summary>
        /// 入力状態
        /// </summary>
        private enum InputState
        {
            /// <summary>入力待機</summary>
            Wait = 0,
            /// <summary>入力中</summary>
            Inputting,
            /// <summary>検知(検知が始まったタイミング)</summary>
            Activation,
            /// <summary>不検知(検知が終わったタイミング)</summary>
            Inactivation,
        }

        /// <summary>発動スイッチ</summary>
        private class ActivatorSwitch
        {
            /// <summary>
            /// Measured in reference units; IsValidPoint scales it through
            /// CustomGUI.ConvertResolutionBasedSize before comparing it with the touch distance.
            /// </summary>
            private const float _RADIUS_THRESHOLD = 200f;

            private Vector2 _ObservationPoint;
            /// <summary>
            /// True once a touch has claimed this switch during the current check; Reset clears it.
            /// </summary>
            private bool _IsActivate;

            public ActivatorSwitch(Vector2 observationPoint)
            {
                _ObservationPoint = observationPoint;
                Reset();
            }

            public bool IsActivate => _IsActivate;

            public void Reset()
            {
                _IsActivate = false;
            }

            /// <summary>
            /// Claims the switch for a touch within the scaled radius and reports whether it did.
            /// An already claimed switch returns false without changing, so one switch is never
            /// counted for two fingers, and a failed distance test leaves it false.
            /// </summary>
            public bool IsValidPoint(Vector2 point)
            {
                if (_IsActivate)
                    return false;

                Vector2 distance = _ObservationPoint - point;
                _IsActivate = distance.magnitude <= CustomGUI.ConvertResolutionBasedSize(_RADIUS_THRESHOLD);
                return _IsActivate;
            }

            public void DrawGizmos()
            {
            }
        }

        /// <summary>
        /// Default duration handed to the GameTimer in Inputting; the constructor can replace it.
        /// </summary>
        private const float _REQUIRED_PRESS_TIME = 3f;//検知状態になるまでに必要な入力時間

        private float _RequiredPressTime = _REQUIRED_PRESS_TIME;
        private StateMachine<InputState> _Activator = new StateMachine<InputState>();
        private List<int> _CurrentInputs = new List<int>();
        /// <summary>
        /// The constructor replaces this array with one switch per point it is given.
        /// </summary>
        private ActivatorSwitch[] _ActivatorSwitches = new ActivatorSwitch[] {
            new ActivatorSwitch(new Vector2(0, Screen.height)),
            new ActivatorSwitch(new Vector2(Screen.width, Screen.height))
        };
        /// <summary>
        /// Starts true, so the first completed hold goes to Inactivation and turns the flag off.
        /// </summary>
        private bool _IsActive = true;

        private List<Action> _OnToggled = new List<Action>();
        private List<Action> _OnActivate = new List<Action>();
        private List<Action> _OnInactivate = new List<Action>();

        /// <summary>
        /// Switches are built before InitializeActivator registers the states and enters Wait; a
        /// null array throws from SetObservationPoints.
        /// </summary>
        public HoldObserver(Vector2[] observationPoints, float requiredPressTime = _REQUIRED_PRESS_TIME)
        {
            _RequiredPressTime = requiredPressTime;
            SetObservationPoints(observationPoints);
            //初期化
            InitializeActivator();
        }

        /// <summary>
        /// 指検知Active有効状態
        /// </summary>
        public bool IsActive
        {
            get => _IsActive;
            private set
            {
                // Listeners run only on a real change; assigning the current value does nothing.
                if (_IsActive == value)
                    return;

                _IsActive = value;
                CallToggledEvents(value);
            }
        }

        //アクティベータ初期化
        private void InitializeActivator()
        {
            // Every state is registered before the final call enters Wait.
            InitializeActivatorWait();
            InitializeActivatorInputting();
            InitializeActivatorActivation();
            InitializeActivatorInactivation();

            //初期ステータスのセット
            _Activator.SetState(InputState.Wait, true, true);
        }

        //待ちステータス初期化
        private void InitializeActivatorWait()
        {
            //開始
            Action start = () =>
            {
                if (_CurrentInputs != null)
                    _CurrentInputs.Clear();
                else
                    _CurrentInputs = new List<int>();
            };
            //更新
            Action update = () =>
            {
                // Advances only when every switch is held by a touch in this check; with an empty
                // point array the check is always true, so Wait moves on at once.
                if (CheckSwitchesActivate())
                    _Activator.SetState(InputState.Inputting, true, true);
            };
            Action end = () => { return; };
            _Activator.Add(InputState.Wait, start, update, end);
        }

        //入力中ステータス初期化
        private void InitializeActivatorInputting()
        {
            // One timer per observer, captured by the Inputting closures; start resets it on every
            // entry, so a broken hold starts counting over.
            GameTimer timer = new GameTimer(_RequiredPressTime, false);

            //開始
            Action start = () =>
            {
                //入力時間を初期化
                timer.ResetTime();
            };
            //更新
            Action update = () =>
            {
                //入力が正当でなければ待機状態へ戻る
                if (CheckSwitchesActivate() == false)
                {
                    // Lifting any finger, or moving it outside its radius, abandons the hold; the
                    // return skips the timer for this update.
                    _Activator.SetState(InputState.Wait, true, true);
                    return;
                }

                // When the timer reports completion the target is the opposite of the current
                // IsActive, so each full hold flips the flag.
                if(timer.Update(1f))
                    _Activator.SetState(IsActive ? InputState.Inactivation : InputState.Activation, true, true);
            };
            Action end = () => { return; };
            _Activator.Add(InputState.Inputting, start, update, end);
        }

        //検知ステータス初期化
        private void InitializeActivatorActivation()
        {
            //開始
            Action start = () =>
            {
                // Fires listeners only if IsActive was false.
                IsActive = true;
            };
            //更新
            Action update = () =>
            {
                //すぐに Wait に戻る
                _Activator.SetState(InputState.Wait, true, true);
                return;
            };
            Action end = () => { return; };
            _Activator.Add(InputState.Activation, start, update, end);
        }

        //不検知ステータス初期化
        private void InitializeActivatorInactivation()
        {
            //開始
            Action start = () =>
            {
                // Fires the toggled and inactivate listeners only if IsActive was true.
                IsActive = false;
            };
            //更新
            Action update = () =>
            {
                //すぐに Wait に戻る
                _Activator.SetState(InputState.Wait, true, true);
                return;
            };
            Action end = () => { return; };
            _Activator.Add(InputState.Inactivation, start, update, end);
        }

        //引数から観測点を登録する
        private void SetObservationPoints(Vector2[] observationPoints)
        {
            // An empty array gives no switches, which CheckSwitchesAllActivated then treats as all
            // held.
            if (observationPoints == null)
                throw new NullReferenceException(nameof(HoldObserver) + " SetObservationPoints : ObservationPoints is null!!");

            List<ActivatorSwitch> activatorSwitches = new List<ActivatorSwitch>();

            // Each point becomes its own switch in order; duplicate points give separate switches
            // that need separate fingers.
            foreach(Vector2 point in observationPoints)
            {
                var s = new ActivatorSwitch(point);
                activatorSwitches.Add(s);
            }

            _ActivatorSwitches = activatorSwitches.ToArray();
        }

        //発動スイッチ全体を初期状態に戻す
        private void ResetSwitches()
        {
            foreach (var s in _ActivatorSwitches)
                s.Reset();
        }

        //発動スイッチ全体での押下状態をチェックする
        //条件を満たしていなければfalseを返す
        private bool CheckSwitchesAllActivated()
        {
            // Compares claimed switches with the total, e.g. with two switches and one claimed, 1
            // against 2 gives false.
            return _ActivatorSwitches.Where(x => x.IsActivate).Count() == _ActivatorSwitches.Count();
        }

        //発動スイッチ全体の状態が押下状態かをチェックする
        //条件を満たしていなければfalseを返す
        private bool CheckSwitchesActivate()
        {
            // Clearing first makes the result depend only on the touches read now, not on earlier
            // checks.
            ResetSwitches();

            var touches = Input.touches;

            // Touches are tried in Input.touches order, and each claims at most one switch.
            foreach (var t in touches)
                IsValidFinger(t);

            return CheckSwitchesAllActivated();
        }

        //有効な検知対象かどうかをチェックする
        private bool IsValidFinger(Touch t)
        {
            //検知対象じゃない状態
            if (t.phase != TouchPhase.Began && t.phase != TouchPhase.Stationary && t.phase != TouchPhase.Moved)
                return false;

            //検知済みスイッチは除外して検出
            var switches = _ActivatorSwitches.Where(x => !x.IsActivate);
            // Ended and Canceled touches were skipped above. The first unclaimed switch in range
            // wins, e.g. two fingers near switch 0 claim it once and leave switch 1 unclaimed, so
            // the check fails.
            foreach (var s in switches)
                if (s.IsValidPoint(t.position))
                    return true;

            return false;
        }

        //Toggled系のイベントを呼び出す
        private void CallToggledEvents(bool toggle)
        {
            // Toggled listeners run first on every change, then only the list matching the new
            // value.
            foreach (var callback in _OnToggled)
                callback?.Invoke();

            foreach (var callback in toggle ? _OnActivate : _OnInactivate)
                callback?.Invoke();
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update()
        {
            // Nothing advances unless the owner calls this; each call hands control to the state
            // machine.
            _Activator.UpdateState();
        }

        /// <summary>
        /// 強制的に切り替える
        /// </summary>
        public void ForceToggle()
        {
            // Skips the hold and the timer, choosing the target exactly as a completed hold does.
            _Activator.SetState(IsActive ? InputState.Inactivation : InputState.Activation, true, true);
        }

        /// <summary>反転時のリスナーを追加</summary>
        public void AddListenerOnHoldDetected(Action callback)
        {
            // Null and already registered callbacks are ignored, so each delegate sits in a list
            // at most once.
            if (callback == null || _OnToggled.Contains(callback))
                return;

            _OnToggled.Add(callback);
        }

        /// <summary>検知時のリスナーを追加(On/OffのOn時)</summary>
        public void AddListenerOnActivate(Action callback)
        {
            if (callback == null || _OnActivate.Contains(callback))
                return;

            _OnActivate.Add(callback);
        }

        /// <summary>不検知時のリスナーを追加(On/OffのOff時)</summary>
        public void AddListenerOnInactivate(Action callback)
        {
            if (callback == null || _OnInactivate.Contains(callback))
                return;

            _OnInactivate.Add(callback);
        }

        /// <summary>反転時のリスナーを削除</summary>
        public void RemoveListenerOnHoldDetected(Action callback)
        {
            // Removing a callback that is not registered does nothing.
            if (callback == null || _OnToggled.Contains(callback) == false)
                return;

            _OnToggled.Remove(callback);
        }

        /// <summary>検知時のリスナーを削除(On/OffのOn時)</summary>
        public void RemoveListenerOnActivate(Action callback)
        {
            if (callback == null || _OnActivate.Contains(callback) == false)
                return;

            _OnActivate.Remove(callback);
        }

        /// <summary>不検知時のリスナーを削除(On/OffのOff時)</summary>
        public void RemoveListenerOnInactivate(Action callback)
        {
            if (callback == null || _OnInactivate.Contains(callback) == false)
                return;

            _OnInactivate.Remove(callback);
        }

        /// <summary>すべてのリスナーを削除</summary>
        public void RemoveAllListeners()
        {
            _OnToggled.Clear();
            _OnActivate.Clear();
            _OnInactivate.Clear();
        }
    }
}
