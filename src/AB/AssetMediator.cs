using UnityEngine;

using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AB
{
    //ダウンロード方式とファイル配置の母島ロードのリンクすり合わせ
    public class AssetMediator
    {
        /// <summary>
        /// アセットリストのパス.
        /// </summary>
        private const string _ASSET_DATABASE_PATH = "Data/AssetIndex.byte";

        /// <summary>
        /// アセットリストのセパレータ
        /// </summary>
        private const char _DATABASE_SEPARATOR = ',';
        /// <summary>
        /// Created once by Initialize; GetResourceList and ResetResourceList read it directly
        /// rather than through I, so Initialize must have run before them.
        /// </summary>
        private static AssetMediator _Instance;

        /// <summary>
        /// アセットリスト.
        /// </summary>
        private List<AssetInfo> _Database;

        /// <summary>
        /// リソースリスト.
        /// </summary>
        private ResourceList _ResourceList;

        public AssetMediator()
        {
            //ファイルとのリンクを張る
            InitializeDatabase();
        }

        private static AssetMediator I
        {
            get
            {
                Initialize();
                return _Instance;
            }
        }

        /// <summary>
        /// テキストアセットをメモリストリームに読み込む.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private MemoryStream LoadTextAsset(string path)
        {
            // LoadFromResources strips the extension, so "Data/AssetIndex.byte" is loaded as the
            // Resources asset "Data/AssetIndex"; a missing asset yields null.
            UnityEngine.TextAsset textAsset = AssetBundleManager.LoadFromResources<TextAsset>(path);
            if (textAsset == null)
            {
                Debug.LogError("AssetMediator : Database is not found!! -> " + path);
                return null;
            }
            
            // The stream must be built from the bytes before the asset is unloaded below.
            var ret = new MemoryStream(textAsset.bytes);
            //参照は無いので即時開放する.
            Resources.UnloadAsset(textAsset);
            
            return ret;
        }

        /// <summary>
        /// アセットリストとのリンクを張る.
        /// </summary>
        private void InitializeDatabase()
        {
            MemoryStream stream = LoadTextAsset(_ASSET_DATABASE_PATH);
            if (stream == null)
            {
                Debug.LogWarning("AssetMediator InitializeDatabase : Referenced database is missing!!");
                return;
            }
            
            //一行づつ読み込ませる.
            using (StreamReader reader = new StreamReader(stream))
            {
                // The list is created only after the stream is found, so a missing index leaves
                // _Database null rather than empty, and the lookups below rely on this load having
                // succeeded.
                _Database = new List<AssetInfo>();

                while (reader.EndOfStream == false)
                {
                    var text = reader.ReadLine();
                    // Each line is a name followed by numeric ids, e.g. "Sound/a.wav,3"; all split
                    // fields go to AssetInfo.
                    var datas = text.Split(_DATABASE_SEPARATOR);
                    if(datas.Length <= 0)
                    {
                        continue;
                    }

                    var info = new AssetInfo(datas);
                    _Database.Add(info);
                }
            }
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        public static void Initialize()
        {
            if (_Instance == null)
            {
                _Instance = new AssetMediator();
            }
        }

        /// <summary>
        /// 文字列からアセット情報を取得する.
        /// </summary>
        /// <param name="assetName"></param>
        /// <returns></returns>
        public static AssetInfo GetAssetInfo(string assetName)
        {
            // Returns the first matching entry in file order, or null when none matches; an entry
            // that repeats an earlier match is never returned.
            return I._Database.FirstOrDefault(x => x.IsMatch(assetName));
        }

        /// <summary>
        /// リソースリストを取得する. データベースから作る.
        /// </summary>
        /// <returns></returns>
        public static ResourceList GetResourceList()
        {
            // Built on the first call and cached; the cached list is returned until
            // ResetResourceList sets it to null.
            if (_Instance._ResourceList != null) { return _Instance._ResourceList; }

            //構築.
            _Instance._ResourceList = _Instance.GetResourceListFromDataBase();
            return _Instance._ResourceList;
        }

        /// <summary>
        /// リソースリストをリセットする...
        /// </summary>
        public static void ResetResourceList()
        {
            _Instance._ResourceList = null;
        }

        /// <summary>
        /// データベースからリソースリストを作る.
        /// </summary>
        /// <returns></returns>
        private ResourceList GetResourceListFromDataBase()
        {
            var ret = new ResourceList();

            var count = _Database.Count;
            for (int i = 0; i < count; i++)
            {
                var name = _Database[i].Name;
                // Entries flagged IsNoUse, those carrying id 2, are left out of every list.
                if(_Database[i].IsNoUse) { continue; }
                
                // The checks use Contains rather than the name's ending, and they strip the
                // extension text. For example, "Chara/npc_a.tga" goes to NpcTexList as
                // "Chara/npc_a", while "Chara/hero.tga" goes to TexList; other file types are not
                // listed.
                if(name.Contains(".anim"))
                {
                    ret.AnimList.Add(name.Replace(".anim", string.Empty));
                }
                else if(name.Contains(".tga"))
                {
                    if(name.Contains("npc"))
                    {
                        ret.NpcTexList.Add(name.Replace(".tga", string.Empty));
                    }
                    else
                    {
                        ret.TexList.Add(name.Replace(".tga", string.Empty));
                    }
                }
            }
            
            return ret;
        }

        public class AssetInfo
        {
            private List<string> _Bundles = new List<string>();

            private bool _IsVersatile;
            private bool _IsNoUse;

            private string _Name = string.Empty;

            /// <summary>
            /// Field 0 is the name; every later field is an integer id read in order.
            /// </summary>
            public AssetInfo(string[] data)
            {
                if (0 >= data.Length)
                {
                    Debug.LogError("AssetMediator::AssetInfo ctor : Invalid data recieved!!");
                    return;
                }

                var length = data.Length;
                _Name = data[0];

                //長さ1以上ならば, どっかしらのバンドルに引っ付いているので全部並べて行って新パス生成
                for (int i = 1; i < length; i++)
                {
                    // Blank fields from trailing or doubled commas are skipped.
                    if (string.IsNullOrEmpty(data[i])) { continue; }
                    var n = 0;

                    if (int.TryParse(data[i], out n) == false)
                    {
                        Debug.LogError("AssetMediator::AssetInfo ctor : Parsing to int failed -> " + data[i]);
                        continue;
                    }

                    // Any id of 4 or less, zero and negatives included, marks a general-purpose
                    // asset: its bundle list is emptied and later ids on the line are ignored. For
                    // example, "a.wav,,164,3" skips the blank field and 164, then stops at 3 with
                    // no bundles.
                    if (n <= 4)
                    {
                        //NGUIとか支配下外ってことだから参照されない
                        if(n == 2)
                        {
                            _IsNoUse = true;
                        }

                        //汎用ファイルなので記録は消す
                        _IsVersatile = true;
                        _Bundles.Clear();
                        //数値 2 とか, 3 とか... サウンドとかどうみても汎用ファイルで設定ファイルに乗ってるやつ
                        //NGUIとか支配下外ってことだから参照されない
                        break;
                    }

                    // Id 164 is passed over without adding a bundle; any other id must name a
                    // ContentsIDList.Contents member, or it is logged and skipped.
                    if (n != 164)
                    {
                        if (false == System.Enum.IsDefined(typeof(ContentsIDList.Contents), n))
                        {
                            Debug.LogError("AssetMediator::AssetInfo ctor : Casting to contents id list failed -> " + data[i]);
                            continue;
                        }

                        //バンドルネーム(小文字で登録)
                        _Bundles.Add(((ContentsIDList.Contents)n).ToString().ToLower());
                    }                    
                }
            }

            public string Name { get { return _Name; } }

            public bool IsVersatile { get { return _IsVersatile; } }
            public bool IsNoUse { get { return _IsNoUse; } }
            
            /// <summary>
            /// 名前比較関数.
            /// </summary>
            /// <param name="assetName"></param>
            /// <returns></returns>
            public bool IsMatch(string assetName)
            {
                //拡張子がない場合.
                if (AssetBundleManager.GetExtension(assetName) == string.Empty)
                {
                    // A query without an extension matches the stored name with its extension
                    // removed, e.g. "Sound/a" matches "Sound/a.wav"; a query with an extension
                    // must match exactly.
                    return AssetBundleManager.RemoveExtension(_Name) == assetName;
                }
                else
                {
                    return _Name == assetName;
                }
            }

            /// <summary>
            /// アセットの所属している, バンドル名を全て返す.
            /// </summary>
            /// <returns></returns>
            public string[] GetBundleNames()
            {
                // ToArray returns a new array, so callers cannot change the entry's own list.
                return _Bundles.ToArray();
            }

            public override string ToString()
            {
                if(_Bundles == null) { return "###NotInitialized###"; }

                string ret = string.Empty;
                foreach (var i in _Bundles)
                {
                    // Every bundle name is followed by ", ", including the last one.
                    ret += i + ", ";
                }
                return ret;
            }
        }

        public class ResourceList
        {           
            public List<string> AnimList = new List<string>();
            public List<string> TexList = new List<string>();
            public List<string> NpcTexList = new List<string>();
        }
    }
}
