/*
 * Serves as a persistent singleton component that fronts asset loading, with every public load
 * call resolved through Unity's Resources folder. Awake registers the first instance and removes
 * later duplicates, Start then builds the AssetMediator index, and OnDestroy frees the static
 * slot. The path helpers strip a file extension, so callers may pass names such as "Sound/a.wav"
 * while Resources.Load receives "Sound/a". The overloads that take a bundle name load from the
 * same Resources path as the single-argument ones.
 */
using System.Linq;
using UnityEngine;
using System.IO;

namespace AB
{
    /// <summary>
    /// アセットバンドルロードの指揮系.
    /// </summary>
    public class AssetBundleManager : MonoBehaviour
    {
        private const string _BUNDLE_STORAGE_PATH = "DLC";

        private static AssetBundleManager _Instance = null;
        private static bool _IsSetup = false;
        /// <summary>
        /// GetExtension reports these extensions as empty. A name ending in ".5sec" therefore keeps
        /// that suffix through RemoveExtension and is matched as if it had no extension.
        /// </summary>
        private static readonly string[] _EXCEPT_EXTENSIONS = new string[] { ".5sec" };

        /// <summary>UNITY にプラットフォームを指定する単語 </summary>
        public static string Platform { get { return "Android"; } }
        /// <summary>singleton </summary>
        public static AssetBundleManager Instance { get { return _Instance; } }

        /// <summary>
        /// True from the moment Awake registers an instance until that instance's OnDestroy clears
        /// it; it does not wait for Start to build the index.
        /// </summary>
        public static bool IsReady
        {
            get
            {
                if (AssetBundleManager.Instance == null) { return false; }
                return true;
            }
        }

        /// <summary>
        /// The static flag, not the instance field, decides which component survives. A second
        /// component finds _IsSetup set and destroys only itself (the component, not its
        /// GameObject), so the first one stays registered.
        /// </summary>
        private void Awake()
        {
            if (_IsSetup)
            {
                UnityEngine.Object.Destroy(this);
                return;
            }

            _IsSetup = true;

            _Instance = this;
            // Keeps the registered manager alive across scene loads so Instance stays valid.
            DontDestroyOnLoad(this);
        }

        private void Start()
        {
            // Initialize builds the index only when none exists, so any later call elsewhere
            // reuses the same index.
            AssetMediator.Initialize();
        }

        /// <summary>
        /// Only the registered instance resets the statics, so destroying a rejected duplicate
        /// leaves the live singleton intact; an override must call base to keep this.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (_Instance == this)
            {
                _IsSetup = false;
                _Instance = null;
            }
        }

        /// <summary>
        /// バンドルのローカルストレージのパスを返す
        /// </summary>
        private static string BundleStoragePath { get { return Application.dataPath + "/Library/" + _BUNDLE_STORAGE_PATH; } }

        /// <summary>
        /// アセットバンドルからアセットをロードする
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="bundle">ロード先アセットバンドル</param>
        /// <param name="assetName">アセットの拡張子付き名</param>
        /// <returns></returns>
        private static T LoadAssetFromBundle<T>(AssetBundle bundle, string assetName) where T : Object
        {
            if (bundle == null) { return null; }
            
            // A Sprite is a sub-asset of its texture, so it is fetched with LoadAssetWithSubAssets
            // and the first match is taken; an empty result gives null.
            if(typeof(T) == typeof(Sprite))
            {
                var loaded = bundle.LoadAssetWithSubAssets<T>(Path.GetFileName(assetName));
                return 0 < loaded.Length ? loaded[0] : null;
            }

            // Only the file name is used as the key, e.g. "UI/icon.png" looks up "icon.png"; an
            // asset of another type becomes null through the as cast.
            var obj = bundle.LoadAsset(Path.GetFileName(assetName));
            return obj as T;
        }
        
        /// <summary>
        /// アセットバンドルからアセットをロードする
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="bundle">ロード先アセットバンドル</param>
        /// <param name="assetName">アセットの拡張子付き名</param>
        /// <returns></returns>
        private static T[] LoadAllAssetFromBundle<T>(AssetBundle bundle, string assetName) where T : Object
        {
            if (bundle == null) { return null; }

            return bundle.LoadAssetWithSubAssets<T>(Path.GetFileName(assetName));
        }

        /// <summary>
        /// パスから拡張子を取得する
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetExtension(string path)
        {
            // Path.GetExtension returns the dot and suffix, e.g. ".wav" for "vo1.wav", or an empty
            // string when there is none.
            var extension = Path.GetExtension(path);
            if (_EXCEPT_EXTENSIONS.Contains(extension)) { return string.Empty; }

            return extension;
        }

        public static string RemoveExtension(string path)
        {
            var extension = GetExtension(path);
            if (string.IsNullOrEmpty(extension) == false)
            {
                // Replace removes the extension text, e.g. "Sound/VO/01/vo1_tel00_009.wav" becomes
                // "Sound/VO/01/vo1_tel00_009".
                return path.Replace(extension, string.Empty);
            }
            return path;
        }

        /// <summary>
        /// リソースフォルダからアセットをロードする
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">ロード先パス</param>
        /// <returns></returns>
        public static T LoadFromResources<T>(string path) where T : Object
        {
            // Resources.Load expects a path relative to a Resources folder with no extension,
            // hence the strip; a miss is logged and returns null.
            path = RemoveExtension(path);
            var asset = Resources.Load<T>(path);
            if (asset != null) { return asset; }

            Debug.Log("AssetBundleManager LoadFromResources : " + path + " is not found in storage!!");

            return null;
        }

        /// <summary>
        /// リソースフォルダから指定パス下の全アセットをロードする
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">ロード先パス</param>
        /// <returns></returns>
        public static T[] LoadAllFromResources<T>(string path) where T : Object
        {
            path = RemoveExtension(path);
            var asset = Resources.LoadAll<T>(path);
            if (asset != null) { return asset; }

            Debug.Log("AssetBundleManager LoadAllFromResources : " + path + " is not found in storage!!");

            return null;
        }

        private static AssetBundle LoadBundle(string bundleName, string path)
        {
            return null;
        }

        /// <summary>
        /// 指定のアセットを名前(拡張子付きでOK)から取得する.
        /// 該当するアセットがなければ, nullが返る.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Object LoadAsset(string path)
        {
            return LoadAsset<Object>(path);
        }

        /// <summary>
        /// 指定のアセットを名前(拡張子付きでOK)から取得する.
        /// 該当するアセットがなければ, nullが返る.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <returns></returns>
        public static T LoadAsset<T>(string path) where T : Object
        {
            // Goes straight to the Resources folder, so "Sound/a.wav" loads the Resources asset
            // "Sound/a".
            return LoadFromResources<T>(path);
        }

        /// <summary>
        /// 指定のアセットを名前(拡張子付きでOK)から取得する
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Object[] LoadAllAsset(string path)
        {
            return LoadAllAsset<Object>(path);
        }

        /// <summary>
        /// 指定のアセットを名前(拡張子付きでOK)から取得する.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <returns></returns>
        public static T[] LoadAllAsset<T>(string path) where T : Object
        {
            return LoadAllFromResources<T>(path);
        }

        /// <summary>
        /// 指定のアセットを名前(拡張子付きでOK)から取得する
        /// </summary>
        /// <param name="bundleName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Object LoadAsset(string bundleName, string path)
        {
            return LoadAsset<Object>(bundleName, path);
        }

        /// <summary>
        /// 指定のアセットを名前(拡張子付きでOK)から取得する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="bundleName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static T LoadAsset<T>(string bundleName, string path) where T : Object
        {
            return LoadFromResources<T>(path);
        }

        /// <summary>
        /// 指定のアセットを名前(拡張子付きでOK)から取得する.
        /// </summary>
        /// <param name="bundleName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Object[] LoadAllAsset(string bundleName, string path)
        {
            return LoadAllAsset<Object>(bundleName, path);
        }

        /// <summary>
        /// 指定のアセットを名前(拡張子付きでOK)から取得する.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="bundleName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static T[] LoadAllAsset<T>(string bundleName, string path) where T : Object
        {
            return LoadAllFromResources<T>(path);
        }

        /// <summary>
        /// 名前からバンドルがあるか確認する.
        /// </summary>
        /// <param name="bundleName"></param>
        /// <returns></returns>
        public static bool IsExistBundle(string bundleName)
        {
            try
            {
                return true;
            }
            catch (System.Exception e)
            {
                Debug.Log("AssetBundleManager IsExistBundle : " + e.Message);
            }

            return false;
        }

    }
}
