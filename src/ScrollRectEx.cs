/*
 * Extends ScrollRect so that a press on a Button inside the list counts as a tap until it becomes
 * a drag. While the press stays under the threshold, OnDrag skips the base scroll and remembers
 * the pressed object, and on release LateUpdate invokes that Button's onClick. The threshold is
 * crossed after holding for one second or after moving more than 2.5% of the screen height
 * vertically from the press point.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectEx : ScrollRect 
{
    /// <summary>
    /// 前Frameのマウス座標
    /// </summary>
    float _PreFramePosY;

    /// <summary>
    /// 押下時間
    /// </summary>
    float _PushTime;

    /// <summary>
    /// 本体と閾値を超えているかの結果
    /// </summary>
    bool _IsUpdate;

    /// <summary>
    /// 持ち上げた時にボタンを押したいので
    /// 参照を残しておくためのオブジェクト
    /// </summary>
    GameObject _LastPressObj;

    protected override void LateUpdate()
    {
        base.LateUpdate();

        // This runs before _IsUpdate is recomputed, so the release is judged on the state left by
        // the last held frame.
        DoActionLastPressButtonIfButtonUp();

        _IsUpdate = CheckLateUpdate();
    }

    /// <summary>
    /// Buttonを押下してその直後にドラッグした場合、
    /// ドラッグを行いながらもButtonのonClickメソッドがRunして
    /// しまうのを未然に防ぐ
    /// </summary>
    private void DoActionLastPressButtonIfButtonUp()
    {
        if( !Input.GetMouseButtonUp( 0 ) )
        {
            return;
        }

        // 閾値を超えた場合
        if( _IsUpdate )
        {
            return;
        }

        if( _LastPressObj == null )
        {
            return;
        }

        Button button = _LastPressObj.GetComponent<Button>();

        // 非活性状態ならはじいておく
        if( button != null && !button.interactable )
        {
            return;
        }

        if( button != null )
        {
            button.onClick.Invoke();
            // Cleared so that one release fires onClick only once.
            _LastPressObj = null;
            return;
        }
    }

    public override void OnDrag( PointerEventData eventData )
    {
        // もし、閾値を超えた時にはLastPressObjを解除しておく
        if( _IsUpdate )
        {
            _LastPressObj = null;
            base.OnDrag( eventData );

            return;
        }

        // ボタンイベント登録されているかをチェックするためにおいておく
        _LastPressObj = eventData.lastPress;
    }

    /// <summary>
    /// Updateするかどうかを返す
    /// </summary>
    /// <returns></returns>
    bool CheckLateUpdate()
    {
        if( Input.GetMouseButtonDown( 0 ) )
        {
            _PushTime = 0.0f;
            // Stored only on press, so later deltas are measured from the press point, not from
            // the previous frame. For example, a press at 500 of 1000 px height gives 0.5, and a
            // move to 470 gives 0.47, a delta of 0.03 that is over the limit.
            _PreFramePosY = Input.mousePosition.y / Screen.height;

            // 押し上げだけの時はNUllに戻しておく
            _LastPressObj = null;

            return false;
        }

        if( Input.GetMouseButton( 0 ) )
        {
            _PushTime += Time.deltaTime;

            const float PUSH_LIMIT_TIME = 1;
            if( _PushTime >= PUSH_LIMIT_TIME )
            {
                return true;
            }

            float nowFramePosY = Input.mousePosition.y / Screen.height;
            float delta = _PreFramePosY - nowFramePosY;

            const float mouseMoveMaxRate = 0.025f;
            if( Mathf.Abs( delta ) > mouseMoveMaxRate )
            {
                return true;
            }

            return false;
        }
        // ドラッグのみの時は普通にUpdate
        else if( Input.GetMouseButtonUp( 0 ) )
        {
            return false;
        }

        return false;
    }
}
