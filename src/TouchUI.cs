/*
 * Plays Animator states for tap, swipe and success on the same object.
 */
using UnityEngine;

/// <summary>
/// 面会の直接アプローチで、タッチに応じた演出を再生する
/// </summary>
public class TouchUI : UIMonoBehaviour
{
    private Animator _Animator;

    private void Awake()
    {
        _Animator = GetComponent<Animator>();
    }

    public void Tap()
    {
        Play("Tap");
    }

    /// <summary>
    /// isRight: 右向きのスワイプ
    /// </summary>
    public void Swipe(bool isRight)
    {
        Play(isRight ? "SwipeRight" : "SwipeLeft");
    }

    public void Success()
    {
        Play("Success");
    }

    private void Play(string state)
    {
        if (_Animator != null)
        {
            // Restarts the named state from its beginning on layer 0, so repeated taps replay the
            // effect. Without an Animator, nothing happens.
            _Animator.Play(state, 0, 0f);
        }
    }
}
