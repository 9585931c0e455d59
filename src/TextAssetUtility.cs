/*
 * Loads a TextAsset through AB.AssetBundleManager, wraps its bytes in a MemoryStream, unloads the
 * asset and deserializes the result with BinaryFormatter. OpenAsset does this synchronously.
 * OpenAssetAsync runs the deserialization on a worker thread while a coroutine waits, and
 * OpenStream returns the raw stream. SaveAsset writes a .bytes file under a fixed Resources
 * folder, while the two ForEditor methods do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System;
public static class TextAssetUtility
{
    public static T OpenAsset<T>(string path)
    {
        TextAsset ta = AB.AssetBundleManager.LoadAsset(path) as TextAsset;

        if (ta == null)
        {
            Debug.LogWarning("[TextAssetUtility] Load Error => " + path);
            return default(T);
        }

        // The bytes are read into the stream before UnloadAsset runs on the asset.
        Stream stream = new MemoryStream(ta.bytes);

        Resources.UnloadAsset(ta);

        BinaryFormatter bf = new BinaryFormatter();
        return (T)bf.Deserialize(stream);
    }

    /// <summary>
    /// Begin sets _IsEnd only after Deserialize returns. If Deserialize throws on the worker
    /// thread, IsEnd stays false, the waiting coroutine never finishes and onFinished is never
    /// called.
    /// </summary>
    public class BinaryDeserializer<T>
    {
        private bool _IsEnd;
        private Stream _Target;
        private T _Result;

        public BinaryDeserializer(Stream stream)
        {
            _Target = stream;
        }

        public bool IsEnd
        {
            get
            {
                return _IsEnd;
            }
        }

        public T Result
        {
            get
            {
                return _Result;
            }
        }

        public void Begin()
        {
            BinaryFormatter bf = new BinaryFormatter();
            _Result = (T)bf.Deserialize(_Target);
            _IsEnd = true;
        }
    }

    private const int _ASYNC_PRIORITY = 1;
    /// <summary>
    /// When customer or onFinished is null, the method returns without calling anything, and the
    /// error log goes through the project's Debug class. The coroutine is hosted on customer, so
    /// stopping or destroying customer ends the wait.
    /// </summary>
    public static void OpenAssetAsync<T>(MonoBehaviour customer, string path, Action<T> onFinished)
    {
        if (customer == null)
        {
            Debug.LogError("TextAssetUtility OpenAssetAsync<" + typeof(T) + "> : MonoBehaviour is missing!!");
            return;
        }

        if (onFinished == null)
        {
            Debug.LogError("TextAssetUtility OpenAssetAsync<" + typeof(T) + "> : OnFinished callback is missing!!");
            return;
        }

        customer.StartCoroutine(_OpenAssetAsync<T>(path, onFinished));
    }

    private static System.Collections.IEnumerator _OpenAssetAsync<T>(string path, Action<T> onFinished)
    {
        // Everything before the first yield runs inside StartCoroutine. A missing asset therefore
        // calls onFinished(default(T)) before OpenAssetAsync returns.
        TextAsset request = AB.AssetBundleManager.LoadAsset<TextAsset>(path);

        TextAsset asset = request;
        if (asset == null)
        {
            Debug.LogWarning("[TextAssetUtility] Load Error => " + path);
            onFinished(default(T));
            yield break;
        }

        // The stream stays open until onFinished returns, which is after the worker thread has
        // finished reading it.
        using (Stream s = new MemoryStream(asset.bytes))
        {
            Resources.UnloadAsset(asset);

            var deserializer = new BinaryDeserializer<T>(s);

            System.Threading.Thread th = new System.Threading.Thread(deserializer.Begin);
            th.Start();

            yield return new WaitWhile(() => !deserializer.IsEnd);

            onFinished(deserializer.Result);
        }
    }

    public static T OpenAssetForEditor<T>(string path)
    {
        return default(T);
    }

    public static Stream OpenStream(string path)
    {
        TextAsset ta = AB.AssetBundleManager.LoadAsset(path) as TextAsset;

        if (ta == null)
        {
            Debug.LogWarning("[TextAssetUtility] Load Error\n" + path);
            return null;
        }

        // The caller owns the returned stream.
        MemoryStream ms = new MemoryStream(ta.bytes);

        Resources.UnloadAsset(ta);

        return ms;
    }

	public static void SaveAsset<T>(string path, T data)
    {
        // For example, path "Data/Stage" becomes Data/Stage.bytes under the fixed Resources
        // folder. The path is relative to the working directory, and FileStream throws if the
        // folder does not exist.
        string basePath = "Assets/The Lock/Resources/" + path + ".bytes";

        var bf = new BinaryFormatter();
        using (var fs = new FileStream(basePath, FileMode.Create, FileAccess.Write))
        {
            bf.Serialize(fs, data);
            fs.Close();
        }
    }

    public static void SaveAssetForEditor<T>(string path, T data)
    {
    }

}
