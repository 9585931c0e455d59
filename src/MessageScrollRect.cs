/*
 * A ScrollRect that also reports taps: a pointer release that did not end a drag calls the tap
 * action, which does nothing by default.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class MessageScrollRect : ScrollRect,
    IPointerDownHandler,
    IPointerUpHandler
{
    Action _TapAction = () => {};
    public void SetupTapAction( Action tapAction )
    {
        _TapAction = tapAction;
    }
    public override void OnBeginDrag( PointerEventData eventData )
    {
        base.OnBeginDrag( eventData );
    }
    public override void OnEndDrag( PointerEventData eventData )
    {
        base.OnEndDrag( eventData );
    }
    public void OnPointerUp( PointerEventData eventData )
    {
        // Releases after a drag are ignored, so scrolling never counts as a tap.
        if( eventData.dragging )
        {
        }
        else
        {
            //ドラッグ中以外ならイベント発火
            _TapAction();
        }
    }

    public void OnPointerDown( PointerEventData eventData )
    {
    }
}
