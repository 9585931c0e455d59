/*
 * Base class for the UI components. The path lookups forward to GameObject extension methods.
 * Creation loads a prefab through AB.AssetBundleManager or takes one directly, instantiates it
 * under a transform and renames it. Failures are logged through ErrorUI, with the concrete class
 * name as prefix, and reported as null rather than thrown.
 */
using UnityEngine;

/// <summary>
/// UI部品の基底クラス
/// 子オブジェクトをパスで探す処理と、Resources からの生成をまとめる
/// </summary>
public class UIMonoBehaviour : MonoBehaviour
{
    /// <summary>
    /// パスで子孫の GameObject を取得する（"../" で親へ、先頭の名前は深い階層も探す）。無ければ null
    /// </summary>
    public GameObject GetDeepChildObject(string path)
    {
        return gameObject.GetDeepChildObject(path);
    }

    /// <summary>
    /// パスで子孫のコンポーネントを取得する。無ければ null
    /// </summary>
    public T GetDeepChildComponent<T>(string path)
    {
        return gameObject.GetDeepChildComponent<T>(path);
    }

    /// <summary>
    /// 子孫のコンポーネントを取得する。無ければエラーを出して null
    /// </summary>
    public T GetSafeDeepChildComponent<T>(string path)
    {
        T component = GetDeepChildComponent<T>(path);
        if (component == null)
        {
            // Logs the failure but still returns null, so the caller must handle it.
            ErrorUI("{0} に {1} がありません", path, typeof(T).Name);
        }
        return component;
    }

    /// <summary>
    /// 子孫のコンポーネントを取得し、無ければ追加する。子孫が無ければ null
    /// </summary>
    public T AddDeepChildComponent<T>(string path) where T : Component
    {
        GameObject child = GetDeepChildObject(path);
        if (child == null)
        {
            return null;
        }
        T component = child.GetComponent<T>();
        // Reuses an existing component so the same component is never added twice.
        return component != null ? component : child.AddComponent<T>();
    }

    /// <summary>
    /// Resources のプレハブを parent の下に生成する
    /// </summary>
    public GameObject CreateFromResources(string resourcesPath, Transform parent)
    {
        return CreateFromResources(resourcesPath, parent, false);
    }

    /// <summary>
    /// Resources のプレハブを parent の下に生成し、そのコンポーネントを返す
    /// </summary>
    public T CreateFromResources<T>(string resourcesPath, Transform parent, bool worldPositionStays = false) where T : Component
    {
        GameObject obj = CreateFromResources(resourcesPath, parent, worldPositionStays);
        // Looks on the root first, then in children, including inactive ones.
        return obj == null ? null : obj.GetComponent<T>() ?? obj.GetComponentInChildren<T>(true);
    }

    private GameObject CreateFromResources(string resourcesPath, Transform parent, bool worldPositionStays)
    {
        // The prefab is loaded through AB.AssetBundleManager.LoadAsset with the given path.
        Object prefab = AB.AssetBundleManager.LoadAsset(resourcesPath);
        if (prefab == null)
        {
            ErrorUI("{0} がありません", resourcesPath);
            return null;
        }
        GameObject obj = Instantiate(prefab, parent, worldPositionStays) as GameObject;
        // Restores the prefab's name in place of the "(Clone)" suffix Unity adds on instantiation.
        obj.name = prefab.name;
        return obj;
    }

    /// <summary>
    /// プレハブを自分の下に name という名前で生成し、そのコンポーネントを返す
    /// </summary>
    public T CreateFromPrefab<T>(GameObject prefab, string name, bool worldPositionStays) where T : Component
    {
        if (prefab == null)
        {
            ErrorUI("{0} のプレハブがありません", typeof(T).Name);
            return null;
        }
        GameObject obj = Instantiate(prefab, transform, worldPositionStays);
        obj.name = name;
        // Same lookup order as CreateFromResources<T>: the root first, then children including
        // inactive ones.
        return obj.GetComponent<T>() ?? obj.GetComponentInChildren<T>(true);
    }

    /// <summary>
    /// 自分の GameObject にコンポーネントを追加する
    /// </summary>
    public T AddComponent<T>() where T : Component
    {
        return gameObject.AddComponent<T>();
    }

    /// <summary>
    /// 子オブジェクトをまとめて表示・非表示にする
    /// </summary>
    public void SetActiveChildren(bool active)
    {
        // Only direct children are touched; deeper descendants keep their own active state.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(active);
        }
    }

    public void LogUI(string format, params object[] args)
    {
        Debug.Log("[" + GetType().Name + "]" + Format(format, args));
    }

    public void ErrorUI(string format, params object[] args)
    {
        Debug.LogError("[" + GetType().Name + "]" + Format(format, args));
    }

    private static string Format(string format, object[] args)
    {
        // With no arguments, the message is used as-is, so braces in it are not taken as
        // string.Format placeholders.
        return (args == null || args.Length == 0) ? format : string.Format(format, args);
    }
}
