/*
 * Hierarchy helpers. GetDeepChildObject climbs "../" prefixes, tries Transform.Find on the rest of
 * the path, and otherwise finds the first segment anywhere below by breadth-first search before
 * resolving the remainder under it. The component-based lookups build on it, and Clone and
 * CreateChild instantiate copies under a parent.
 */
using UnityEngine;

/// <summary>
/// GameObject の拡張メソッド
/// </summary>
public static class GameObjectExtensions
{
    /// <summary>
    /// パスで子孫の GameObject を取得する。
    /// "../" で親へ上がり、残りのパスをたどる。先頭の名前がすぐ下に無ければ深い階層から探す。無ければ null
    /// </summary>
    public static GameObject GetDeepChildObject(this GameObject self, string path)
    {
        if (self == null || path == null)
        {
            return null;
        }

        Transform current = self.transform;
        // Each "../" moves up one level. Climbing above the root returns null.
        while (path.StartsWith("../"))
        {
            current = current.parent;
            if (current == null)
            {
                return null;
            }
            path = path.Substring(3);
        }

        // A path made only of "../" steps returns that ancestor itself.
        if (path.Length == 0)
        {
            return current.gameObject;
        }

        Transform found = current.Find(path);
        if (found == null)
        {
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            Transform top = FindDeep(current, first);
            // For example, "List/Choice" with no direct match finds the nearest descendant named
            // "List", then looks for "Choice" under it. Only that first match is tried.
            found = (top == null || slash < 0) ? top : top.Find(path.Substring(slash + 1));
        }

        return found != null ? found.gameObject : null;
    }

    /// <summary>
    /// 名前で子孫を幅優先で探す
    /// </summary>
    private static Transform FindDeep(Transform parent, string name)
    {
        var queue = new System.Collections.Generic.Queue<Transform>();
        queue.Enqueue(parent);
        while (queue.Count > 0)
        {
            Transform t = queue.Dequeue();
            // The breadth-first search returns shallower matches before deeper ones, and among
            // siblings it follows child order.
            foreach (Transform child in t)
            {
                if (child.name == name)
                {
                    return child;
                }
                queue.Enqueue(child);
            }
        }
        return null;
    }

    /// <summary>
    /// パスで子孫のコンポーネントを取得する。無ければ null
    /// </summary>
    public static T GetDeepChildComponent<T>(this GameObject self, string path)
    {
        GameObject child = GetDeepChildObject(self, path);
        return child != null ? child.GetComponent<T>() : default(T);
    }

    /// <summary>
    /// コンポーネントの GameObject から子孫の GameObject を取得する
    /// </summary>
    public static GameObject FindGameObject(this Component self, string path)
    {
        return self != null ? GetDeepChildObject(self.gameObject, path) : null;
    }

    /// <summary>
    /// 同じ親の下に複製を作る
    /// </summary>
    public static GameObject Clone(this GameObject original, string name = null)
    {
        return CreateChild(original, original.transform.parent, name);
    }

    /// <summary>
    /// parent の下に複製を作る。name が無ければ元の名前
    /// </summary>
    public static GameObject CreateChild(this GameObject original, Transform parent, string name = null)
    {
        // Passing false keeps the copy's local position, rotation and scale relative to the new
        // parent.
        GameObject obj = Object.Instantiate(original, parent, false);
        obj.name = string.IsNullOrEmpty(name) ? original.name : name;
        return obj;
    }
}
