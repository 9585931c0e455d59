/*
 * Sends an EventSystems event depth-first through a GameObject and all of its descendants.
 * ExecuteEvents runs the callback on each object that has a handler for T.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public static class ExecuteEventsEx
{
    /// <summary>
    /// 子オブジェクト以下全てのオブジェクトにイベントを送信する
    /// </summary>
    public static void ExecuteChildrens<T>(this GameObject root, BaseEventData eventData, ExecuteEvents.EventFunction<T> callbackFunction)
        where T : IEventSystemHandler
    {
        if (root == null) return;

        // 自分にメッセージを送る
        if (ExecuteEvents.CanHandleEvent<T>(root))
        {
            // The parent is handled before its children, and the recursion goes as deep as the
            // hierarchy does.
            ExecuteEvents.Execute<T>(root, eventData, callbackFunction);
        }

        // 子供達にメッセージを送る
        for (var i = 0; i < root.transform.childCount; i++)
        {
            var child = root.transform.GetChild(i).gameObject;
            if (child == null) continue;
            ExecuteChildrens(child, eventData, callbackFunction);
        }
    }
}
