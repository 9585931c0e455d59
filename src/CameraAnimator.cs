/*
 * Queues animator state names and plays them one at a time from Update. A name is dequeued only
 * after the current state reports that it has ended, and each one is played from its start on
 * layer 0. Without an Animator on this object, the queue is emptied every frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 面会カメラの動きを、頼まれた順に一つずつ再生する
/// </summary>
public class CameraAnimator : MonoBehaviour
{
    private readonly Queue<string> _Tasks = new Queue<string>();
    private Animator _Animator;
    private string _Current = string.Empty;

    private void Awake()
    {
        _Animator = GetComponent<Animator>();
    }

    /// <summary>
    /// カメラの動き（アニメーターのステート名）を順番待ちに入れる
    /// </summary>
    public void AddTask(string cameraName)
    {
        _Tasks.Enqueue(cameraName);
    }

    private void Update()
    {
        if (_Animator == null)
        {
            _Tasks.Clear();
            return;
        }

        // 再生中の動きが終わってから次へ
        if (_Current.HasValue() && !_Animator.IsEndAnimation(_Current))
        {
            return;
        }

        // When the queue is empty, _Current becomes empty, and the next request then starts
        // without waiting.
        _Current = _Tasks.Count > 0 ? _Tasks.Dequeue() : string.Empty;
        if (_Current.HasValue())
        {
            _Animator.Play(_Current, 0, 0f);
        }
    }
}
