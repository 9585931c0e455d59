/*
 * Wraps a Dictionary so JsonUtility can serialize it, since only the two [SerializeField] lists
 * are written. Before serialization OnBeforeSerialize copies keys and values into the lists. After
 * deserialization OnAfterDeserialize adds the paired entries back into the dictionary and empties
 * the lists, so between calls the dictionary holds the data and the lists stay empty. The
 * constructors reuse OnAfterDeserialize to load their initial pairs, and the other members forward
 * to the inner dictionary.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace System.Collections.Generic
{
    /// <summary>
    /// キーによるアクセスが可能な汎用コレクションであり、Jsonのシリアライズ・デシリアライズが可能
    /// </summary>
    [Serializable]
    public class JsonDictionary<TKey, TValue> : ISerializationCallbackReceiver
    {
        //JsonUtility.ToJsonでは、ディクショナリ型はシリアライズ できない。そのためラップして使う
        private Dictionary<TKey, TValue> _Dictionary;
        /// <summary>
        /// The key at index i pairs with the value at index i; outside serialization both lists
        /// stay empty.
        /// </summary>
        [SerializeField] private List<TKey> _KeyList;
        [SerializeField] private List<TValue> _ValueList;
        public JsonDictionary()
        {
            Initialize();
            OnAfterDeserialize();
        }

        public JsonDictionary(KeyValuePair<TKey, TValue>[] pairs)
        {
            // Initialize must run first because the lists start null here.
            Initialize();

            // A null array throws on foreach, and duplicate keys throw later in OnAfterDeserialize
            // from Dictionary.Add.
            foreach(KeyValuePair<TKey, TValue> pair in pairs)
            {
                _KeyList.Add(pair.Key);
                _ValueList.Add(pair.Value);
            }

            OnAfterDeserialize();
        }

        /// <summary>辞書型の内容を返す</summary>
        public Dictionary<TKey, TValue>  Data => _Dictionary;

        /// <summary>デフォルトの変数値を設定</summary>
        /// <remarks>JsonUtility.FromJsonでインスタンス化された際は実行されません。コンストラクタで初期化を行ってください。</remarks>
        void Initialize()
        {
            if (_Dictionary == null)
                _Dictionary = new Dictionary<TKey, TValue>();

            if (_KeyList == null)
                _KeyList = new List<TKey>();

            if (_ValueList == null)
                _ValueList = new List<TValue>();

            //キーと値の要素数が違う状態にならないよう 小さい方に合わせて削除
            int kc = _KeyList.Count;
            int vc = _ValueList.Count;

            // Trims the longer list from its end until the counts match, e.g. 3 keys and 2 values
            // drop the last key.
            while (kc > vc)
            {
                kc--;
                _KeyList.RemoveAt(kc);
            }
               
            while (kc < vc)
            {
                vc--;
                _ValueList.RemoveAt(vc);
            }
        }

        //シリアライズ直前
		public void OnBeforeSerialize ()
		{
            if (_Dictionary == null)
                return;

			// Keys and Values enumerate in matching order, so index i in each list forms one pair.
			_KeyList = new List<TKey> (_Dictionary.Keys);
			_ValueList = new List<TValue> (_Dictionary.Values);
		}

        //デシリアライズ直後
		public void OnAfterDeserialize ()
		{
			//インスタンス化直後はnull
			if (_Dictionary == null) 
			{
				_Dictionary = new Dictionary<TKey, TValue> ();
			}

			// Only the shorter count is used, so an unpaired trailing key or value is dropped,
			// e.g. 3 keys with 2 values load 2 entries.
			int count = (_KeyList.Count > _ValueList.Count) ? _ValueList.Count : _KeyList.Count;

			for (var i = 0; i < count; i++) {
				// Add throws on a repeated key, and entries are added to whatever the dictionary
				// already holds rather than replacing it.
				_Dictionary.Add (_KeyList [i], _ValueList [i]);
			}

			//_Dictionaryに代入したのでクリア
			_KeyList.Clear ();
			_ValueList.Clear ();
		}

        //====================================================================================================================================
        // Dictionary型の関数ラッピング

        /// <summary>要素数</summary>
        public int Count => _Dictionary.Count;

        /// <summary>キーから値にアクセスする際に使用するインデクサ</summary>
        public TValue this[TKey key]
        {
            get { return _Dictionary[key]; }
            set { _Dictionary[key] = value; }
        }

        /// <summary>キーのコレクション</summary>
        public Dictionary<TKey,TValue>.KeyCollection Keys => _Dictionary.Keys;

        /// <summary>値のコレクション</summary>
        public Dictionary<TKey, TValue>.ValueCollection Values => _Dictionary.Values;

        /// <summary>キー比較するときに使用すべきIEqualityComparer</summary>
        public IEqualityComparer<TKey> Comparer => _Dictionary.Comparer;

        /// <summary>指定したキーと値を持つ要素を追加</summary>
        public void Add(TKey key, TValue value)
        {
            _Dictionary.Add(key, value);
        }

        /// <summary>
        /// 指定したキーと値を持つ要素を追加
        /// 既存キーだった場合は、上書き
        /// </summary>
        public void AddOrUpdate(TKey key, TValue value)
        {
            // Checking first lets an existing key be overwritten instead of making Add throw.
            if (ContainsKey(key))
                //上書き
                _Dictionary[key] = value;
            else
                //追加
                Add(key, value);
        }

        /// <summary>すべてのキーと値を持つ要素を削除</summary>
        public void Clear()
        {
            _Dictionary.Clear();
        }

        /// <summary>キーを持つ要素が Dictionary に含まれているかどうかを判断</summary>
        public bool ContainsKey(TKey key)
        {
            return _Dictionary.ContainsKey(key);
        }

        /// <summary>値を持つ要素が Dictionary に含まれているかどうかを判断</summary>
        public bool ContainsValue(TValue value)
        {
            return _Dictionary.ContainsValue(value);
        }

        /// <summary>指定した Object が現在の Object と等しいかどうかを判断</summary>
        public bool Equals(Dictionary<TKey, TValue> obj)
        {
            // Compares the inner dictionary by reference, not by contents, so a separate
            // Dictionary with the same pairs gives false.
            return _Dictionary.Equals(obj);
        }
        
        /// <summary>Dictionary を反復処理する列挙子を取得</summary>
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
        {
            return _Dictionary.GetEnumerator();
        }

        /// <summary>指定したキーと値を持つ要素を削除</summary>
        public bool Remove(TKey key)
        {
            return _Dictionary.Remove(key);
        }

        /// <summary>現在のオブジェクトを表す文字列を返す</summary>
        public override string ToString()
        {
            // Gives the inner dictionary's type name, not its contents.
            return _Dictionary.ToString();
        }

        /// <summary>指定したキーを持つ値を取得</summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            return _Dictionary.TryGetValue(key, out value);
        }
    }
}
