using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Cryptgraphy;

#pragma warning disable 0219

namespace Preference
{
	public class FastPrefs
	{
        protected string _AndroidSavePath = string.Empty;

		protected string _SecurityPass;
		protected string _PreferenceName = "Data";

		protected static readonly string PARAM_SEPARATOR=" / ";
		protected static readonly string K_V_SEPARATOR=" , ";

		protected const string _BASE_FILEPATH = "/storage";
		protected const string _FILE_EXTENSION = "dat";
		protected const string _DICTIONARY_KEY_PREFIX = "JSON_DICT_";

		protected Hashtable _PrefsTable = new Hashtable();
		protected bool _IsChanged=true;
		protected string _Path {
			get {
				return SavePath() + _BASE_FILEPATH;
			}
		}

		private string SavePath()
		{
			string result = string.Empty;
			//レガシーのパスを使うため、変更不可
			if (!string.IsNullOrEmpty(_AndroidSavePath))
			{
				result = _AndroidSavePath;
			}
			else
			{
	#if UNITY_ANDROID && !UNITY_EDITOR
				try
				{
                    IntPtr context = AndroidJNI.FindClass("android/content/ContextWrapper");
                    IntPtr context_getResources = AndroidJNIHelper.GetMethodID(context, "getFilesDir", "()Ljava/io/File;");
                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        IntPtr resources = AndroidJNI.CallObjectMethod(activity.GetRawObject(), context_getResources, new jvalue[0]);
                        IntPtr resources_class = AndroidJNI.FindClass("java/io/File");
                        IntPtr resources_getResourcePath = AndroidJNIHelper.GetMethodID(resources_class, "getAbsolutePath", "()Ljava/lang/String;");
                        result = AndroidJNI.CallStringMethod(resources, resources_getResourcePath, new jvalue[0]);

                        if (result == null)
						{
                            Debug.Log("FastPrefs SavePath is Using fallback path!!".Red());
                            result = Application.persistentDataPath;
						}
						else
						{
                            Debug.Log("SavePath Decision:"+result);
                            _AndroidSavePath = result;
						}
                    }
                }
				catch (Exception e)
				{
                    Debug.Log("FastPrefs is Exception:".Red() + e.ToString());
                    result = Application.persistentDataPath;
				}
	#else
            result = Application.persistentDataPath;
	#endif				
			}
            return result;
		}
		
		//ファイル名の取得
		protected string _PreferenceNameWithExtension
		{
			get
			{
				return _PreferenceName + "." + _FILE_EXTENSION;
			}
		}

		//コンストラクタ
		public FastPrefs()
		{
			Initialize(null,null,_Version);
		}

		//コンストラクタ
		public FastPrefs(int version, Action<int, FastPrefs> versionUnmatchEvent=null)
		{
			Initialize(null, null, version);
			CheckValidVersion(version, versionUnmatchEvent);
		}

		//コンストラクタ
		public FastPrefs(string name)
		{
			Initialize(name,null, _Version);
		}

		//コンストラクタ
		public FastPrefs(string name, int version, Action<int, FastPrefs> versionUnmatchEvent = null)
		{
			Initialize(name, null, version);
			CheckValidVersion(version, versionUnmatchEvent);
		}

		//コンストラクタ
		public FastPrefs(string name, string pass)
		{
			Initialize(name,pass, _Version);
		}

		//コンストラクタ
		public FastPrefs(string name, string pass, int version, Action<int, FastPrefs> versionUnmatchEvent = null)
		{
			Initialize(name, pass, version);
			CheckValidVersion(version, versionUnmatchEvent);
		}

		//初期化
		protected void Initialize(string name,string pass, int version)
		{
			if(name!=null)
				_PreferenceName = name;
			if(pass!=null)
				_SecurityPass=pass;
			
			StreamReader sr = null;

			if(File.Exists(_Path+"/"+_PreferenceNameWithExtension))
			{
				sr = new StreamReader(_Path+"/"+_PreferenceNameWithExtension);
				Deserialize(sr.ReadLine ());
				sr.Close ();
			}
			else
			{
				_Version = version;
			}
		}

        
        //MutableDataをすべてシリアライズ
		protected string Serialize()
		{
			IDictionaryEnumerator enumerator = _PrefsTable.GetEnumerator ();
			string stream = string.Empty;

			while(enumerator.MoveNext())
			{
				if(stream!=string.Empty)
					stream+=PARAM_SEPARATOR;

				stream+=Escape(enumerator.Key.ToString())+K_V_SEPARATOR+Escape(enumerator.Value.ToString())+K_V_SEPARATOR+enumerator.Value.GetType();
			}
              
			stream=Cipher.Encode(stream,_SecurityPass);
			stream = WriteVersion(stream);

			return stream;
		}

		private string WriteVersion(string stream)
		{
			if (string.IsNullOrEmpty(stream))
				return stream;

			string versionString = _Version.ToString(_VERSION_FORMAT);
			stream = _PREFERENCE_IDENTIFIER + versionString + stream;
			return stream;
		}

		//シリアライズされたdataをデシリアライズ
				protected void Deserialize ( string data )
		{
			string readData = ReadVersion(data);
			if (string.IsNullOrEmpty(readData))
				return;

            
            readData = Cipher.Decode(readData, _SecurityPass);
		    var paramsArray = readData.Split(new string [] { PARAM_SEPARATOR }, StringSplitOptions.None);

            foreach ( string param in paramsArray )
            {

                var elementArray = param.Split(new string [] { K_V_SEPARATOR }, StringSplitOptions.None);
				if (elementArray.Length != 3)
				{
					Debug.LogWarning($"FastPrefs Deserialize : Invalid elements length - skipped reading ; {param}");
					continue;
				}

                _PrefsTable.Add(Capture(elementArray [ 0 ]), ConvertType(elementArray [ 2 ], Capture(elementArray [ 1 ])));
            }
        }
		
		//バージョンナンバーを読み込んでその後の文字列を返す
		private string ReadVersion(string data)
		{
			int headerEnd = (_PREFERENCE_IDENTIFIER+_VERSION_FORMAT).Length;

			if (string.IsNullOrEmpty(data) || data.Length < headerEnd)
				return string.Empty;

			string headerIdentifier = data.Substring(0, _PREFERENCE_IDENTIFIER.Length);
			if (headerIdentifier != _PREFERENCE_IDENTIFIER)
			{
				return string.Empty;
			}

			string version = data.Substring(_PREFERENCE_IDENTIFIER.Length, _VERSION_FORMAT.Length);

			int idVersion = 0;
			if (!int.TryParse(version, out idVersion))
				return string.Empty;

			_Version = idVersion;

			return data.Substring(headerEnd);
		}
		
		//文字列に「区切り文字」が含まれていてもデータのやり取りができるようエスケープ
		protected static string Escape(string s)
		{
			return s.Replace(K_V_SEPARATOR,"\\,").Replace(PARAM_SEPARATOR,"\\/");
		}
		
		//エスケープされたデータを元に戻す
		protected static string Capture(string s)
		{
			return s.Replace("\\,",K_V_SEPARATOR).Replace("\\/", PARAM_SEPARATOR);
		}

		//保存データを文字列から変換
		protected static object ConvertType(string typeName, string value)
		{
			switch (typeName)
			{
				case "System.String":
					return value.ToString();
				case "System.Int32":
					return Convert.ToInt32(value);
				case "System.Boolean":
					return Convert.ToBoolean(value);
				case "System.Single":
					return Convert.ToSingle(value);
				default:
					Debug.LogError($"FastPrefs ConvertType : Undefined type detected!! -> {typeName}");
					return null;
			}
		}

		//data Dataの値をstringで登録
		public void SetString(string key,string value){
			if (HasKey(key))
				_PrefsTable [key] = value;
			else
				_PrefsTable.Add(key,value);

			_IsChanged = true;
		}
		
		//data Dataの値をintで登録
		public void SetInt(string key,int value){
			if (HasKey(key))
				_PrefsTable [key] = value;
			else
				_PrefsTable.Add(key,value);

			_IsChanged = true;
		}

		public void SetFloat(string key,float value){
			if (HasKey(key))
				_PrefsTable [key] = value;
			else
				_PrefsTable.Add(key,value);

			_IsChanged = true;
		}

		public void SetBool(string key,bool value){
			if (HasKey(key))
				_PrefsTable [key] = value;
			else
				_PrefsTable.Add(key,value);
		
			_IsChanged = true;
		}

        public void SetDictionary<TKey, TValue> ( string key, JsonDictionary<TKey, TValue> dictionary )
		{
			//辞書型の場合はprefix追加
			key = _DICTIONARY_KEY_PREFIX + key;
            string jsonText = string.Empty;

            if (dictionary != null)
                jsonText = JsonUtility.ToJson(dictionary);

            if (HasKey(key))
                _PrefsTable [ key ] = jsonText;
            else
                _PrefsTable.Add(key, jsonText);

            _IsChanged = true;
        }

		public string GetString(string key,string defaultValue="")
		{
			if(HasKey(key))
				return _PrefsTable[key].ToString();
			else
				return defaultValue;
		}
		
		public int GetInt(string key,int defaultValue=0)
		{
			if(HasKey(key))
				return (int)_PrefsTable[key];
			else
				return defaultValue;
		}

		public float GetFloat(string key,float defaultValue=0f)
		{
			if(HasKey(key))
				return (float)_PrefsTable[key];
			else
				return defaultValue;
		}

		public bool GetBool(string key,bool defaultValue=true)
		{
			if(HasKey(key))
				return (bool)_PrefsTable[key];
			else
				return defaultValue;
		}

        public JsonDictionary<TKey, TValue> GetDictionary<TKey, TValue> ( string key, JsonDictionary<TKey, TValue> defaultValue = null )
		{
			key = _DICTIONARY_KEY_PREFIX + key;
            if (HasKey(key) == true)
            {
                string jsonText = _PrefsTable [ key ].ToString();
                return JsonUtility.FromJson<JsonDictionary<TKey, TValue>>(jsonText);
            }

            return defaultValue ?? new JsonDictionary<TKey, TValue>();
        }

		public void UpdateVersion(int requiredVersion)
		{
			_Version = requiredVersion;
		}

		/// <summary>
		/// 入力値よりセーブバージョンが低い場合は True
		/// </summary>
		public bool IsObsoleteVersion(int requiredVersion)
		{
			return _Version < requiredVersion;
		}

		/// <summary>
		/// 要求バージョンよりも現在バージョンの方が低かった場合はfalseを返します。
		/// その場合、第二引数にイベントが登録されていれば必ず通知されます。
		/// </summary>
		public bool CheckValidVersion(int requiredVersion, Action<int,FastPrefs> versionUnmatchEvent=null)
		{
			if (IsObsoleteVersion(requiredVersion))
			{
				if (versionUnmatchEvent != null)
					versionUnmatchEvent(_Version, this);

				return false;
			}

			return true;
		}

		//正規表現に一致したキーを返す
		public string[] GetMatchesKeys(string regex)
		{
			Regex rx = new Regex(regex);

			var matchedKeys = _PrefsTable.Keys.Cast<string>().Where(k => rx.IsMatch(k));
			return matchedKeys.ToArray();
		}

		//指定の文字から始まる文字列を消す
		public int DeleteKeyStartsWith(string key)
		{
			var keys = GetMatchesKeys("^" + key + ".*");
			int count = keys.Length;

			foreach (var k in keys)
				DeleteKey(k);

			return count;
		}

		//指定の文字を含む文字列を消す
		public int DeleteKeyContains(string key)
		{
			//keyを含む文字列のすべてのマッチする文字列
			var keys = GetMatchesKeys(".*" + key + ".*");
			int count = keys.Length;

			foreach (var k in keys)
				DeleteKey(k);

			return count;
		}

		//指定の文字で終わる文字列を消す
		public int DeleteKeyEndsWith(string key)
		{
			var keys = GetMatchesKeys(".*" + key + "$");
			int count = keys.Length;

			foreach (var k in keys)
				DeleteKey(k);

			return count;
		}

		//指定されたキーをPrefsが保持しているかどうか
		public bool HasKey(string key)
		{
			return _PrefsTable.ContainsKey(key);
		}

		//data Dataを消去
		public void DeleteKey(string key){
			_PrefsTable.Remove(key);
			_IsChanged = true;
		}

		//data Dataをすべて消去
		public void DeleteAll(){
			_PrefsTable.Clear();
			_IsChanged = true;
		}

		//何かしらデータの変更があった時にファイルに書き込む
		public void Flush()
		{
			if(_IsChanged)
			{
				string writeText =Serialize();

				if(!Directory.Exists(_Path)){
					Directory.CreateDirectory(_Path);
				}

				StreamWriter sw =null;

                sw = File.CreateText(_Path + "/" + _PreferenceNameWithExtension);

				if (sw == null) {
					Debug.LogError("FastPrefs Flush : File creation failed!!");
					return;
				}

				sw.WriteLine(writeText);
				sw.Close();

                Debug.Log("SavePath:" + _Path + "/" + _PreferenceNameWithExtension);
			}
		}

        protected const string _PREFERENCE_IDENTIFIER = "FP";
        protected const string _VERSION_FORMAT        = "00";

        /// <summary>
        /// バージョン番号
        /// </summary>
        protected int _Version;
	}
}
