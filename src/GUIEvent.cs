/*
 * Forwards pointer-down and pointer-up on this UI object to two public UnityEvents, so listeners
 * can be attached from the inspector or from code.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// ボタンの押し下げ・離しをイベントとして通知する
/// </summary>
public class GUIEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public UnityEvent EventPointerDown = new UnityEvent();
    public UnityEvent EventPointerUp = new UnityEvent();

    public void OnPointerDown(PointerEventData eventData)
    {
        EventPointerDown.Invoke();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        EventPointerUp.Invoke();
    }
}
