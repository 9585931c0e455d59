/*
 * Plays queued screen fades one after another by changing the alpha of the child image named
 * FadePanel. Each task first sets the panel colour, then moves alpha from 1 to 0 for In or from 0
 * to 1 for Out over its time. The static request methods enqueue onto the single instance and
 * silently do nothing if it is absent. Callers wait through FadeState or IsFade, as SceneMan does
 * by polling IsFade.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 画面のフェード（黒・白）。頼まれたフェードは順番に実行する
/// In は色から画面へ、Out は画面から色へ
/// </summary>
public class FadeManager : Singleton<FadeManager>
{
    public enum State
    {
        /// <summary>フェードイン済み（画面が見えている）</summary>
        Fadein,
        /// <summary>フェード中</summary>
        Changing,
        /// <summary>フェードアウト済み（色で覆われている）</summary>
        Fadeout,
    }

    private class Task
    {
        public Color Color;
        public bool IsIn;
        public float Time;
        public bool IgnoreTimeScale;
    }

    private readonly Queue<Task> _Tasks = new Queue<Task>();
    private Task _Current;
    private float _Elapsed;
    private Image _Panel;

    public State FadeState { get; private set; }

    /// <summary>
    /// フェード中か、待っているフェードがある
    /// </summary>
    public bool IsFadeActive { get { return _Current != null || _Tasks.Count > 0; } }

    public static bool IsFade { get { return Ins != null && Ins.IsFadeActive; } }

    public static void setBlackIn(float time, bool ignoreTimeScale = false) { Request(Color.black, true, time, ignoreTimeScale); }
    public static void setBlackOut(float time, bool ignoreTimeScale = false) { Request(Color.black, false, time, ignoreTimeScale); }
    public static void setWhiteIn(float time, bool ignoreTimeScale = false) { Request(Color.white, true, time, ignoreTimeScale); }
    public static void setWhiteOut(float time, bool ignoreTimeScale = false) { Request(Color.white, false, time, ignoreTimeScale); }

    /// <summary>
    /// 待っているフェードを捨てる（実行中のものは最後まで行う）
    /// </summary>
    public static void TaskClear()
    {
        if (Ins != null)
        {
            Ins._Tasks.Clear();
        }
    }

    private static void Request(Color color, bool isIn, float time, bool ignoreTimeScale)
    {
        if (Ins == null)
        {
            return;
        }
        Ins._Tasks.Enqueue(new Task { Color = color, IsIn = isIn, Time = time, IgnoreTimeScale = ignoreTimeScale });
    }

    private void Awake()
    {
        // A component that is not the registered instance removes itself, so only one instance
        // ever runs the queue.
        if (this != Ins)
        {
            Destroy(this);
            return;
        }
        _Panel = this.GetDeepChildComponent<Image>("FadePanel");
        FadeState = State.Fadein;
        SetAlpha(0f);
    }

    private void Update()
    {
        if (_Current == null)
        {
            if (_Tasks.Count == 0)
            {
                return;
            }
            // A new task starts only when none is running. It is dequeued with its elapsed time
            // reset, and the panel takes the task's colour.
            _Current = _Tasks.Dequeue();
            _Elapsed = 0f;
            FadeState = State.Changing;
            if (_Panel != null)
            {
                _Panel.color = _Current.Color;
            }
        }

        // Unscaled time lets a fade progress even while Time.timeScale is 0.
        _Elapsed += _Current.IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        // For Time 0.5 and 0.25 s elapsed, rate is 0.5 and alpha is 0.5 in either direction. A
        // Time of 0 or less finishes on the first frame.
        float rate = _Current.Time <= 0f ? 1f : Mathf.Clamp01(_Elapsed / _Current.Time);
        SetAlpha(_Current.IsIn ? 1f - rate : rate);

        // The current task is cleared on the frame that reaches rate 1, so the next queued task
        // begins on the following frame.
        if (rate >= 1f)
        {
            FadeState = _Current.IsIn ? State.Fadein : State.Fadeout;
            _Current = null;
        }
    }

    private void SetAlpha(float alpha)
    {
        if (_Panel == null)
        {
            return;
        }
        Color c = _Panel.color;
        c.a = alpha;
        _Panel.color = c;
        // The image is disabled at alpha 0, so a fully faded-in panel stops drawing.
        _Panel.enabled = alpha > 0f;
    }
}
