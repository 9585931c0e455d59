/*
 * Turns pointer press, release and exit into tap and long-press UnityEvents. While the pointer is
 * held, Update adds up the press time; when it reaches LongTapTime, EventBeginLongTap fires once
 * and EventOnLongTap fires on each later frame. Release fires EventEndLongTap if a long press
 * began and EventPointerUp otherwise, and leaving the object counts as a release.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// 長押しイベント
/// </summary>
public class LongTapEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public UnityEvent EventPointerDown;//タップ開始
    public UnityEvent EventPointerUp;//タップ終了
    public UnityEvent EventPointerExit;//範囲外へ
    [Header("長押し開始時")]
    public UnityEvent EventBeginLongTap;//長押し開始
    [Header("長押し中(Update毎)")]
    public UnityEvent EventOnLongTap;//長押し中
    [Header("長押し終了時")]
    public UnityEvent EventEndLongTap;//長押し終了

    [Header("長押し判定となるタップ時間")]
    public float LongTapTime;

    private float _TapTime;
    private bool _isTap;
    private bool _isLongTap;

    void Start()
    {

    }

    void Update()
    {
        if (_isTap)
        {
            _TapTime += Time.deltaTime;

            if (_isLongTap)
            {//長押し中
                // This does not fire on the frame the long press begins because of the else
                // branch, so the first call comes one frame later.
                EventOnLongTap.Invoke();
            }
            else if (_TapTime >= LongTapTime)
            {//指定以上のタップ時間
                _isLongTap = true;
                EventBeginLongTap.Invoke();
            }
        }
    }

    /// <summary>
    /// タップ開始
    /// </summary>
    private void _TapStart()
    {
        _isTap = true;
        _isLongTap = false;
        _TapTime = 0;
    }

    /// <summary>
    /// タップ終了
    /// </summary>
    private void _TapEnd()
    {
        _isTap = false;
        _isLongTap = false;
        _TapTime = 0;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        EventPointerDown.Invoke();
        _TapStart();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (_isLongTap)
        {
            EventEndLongTap.Invoke();
        }
        else
        {
            EventPointerUp.Invoke();
        }
        _TapEnd();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        EventPointerExit.Invoke();
        // Leaving while pressed goes through the release path, so the matching end event fires and
        // the state resets. pointerPress is then cleared so this object is no longer recorded as
        // the pressed target.
        if (_isTap) OnPointerUp(eventData);
        eventData.pointerPress = null;
    }
}
