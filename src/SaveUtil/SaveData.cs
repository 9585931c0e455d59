#define DEFINE_RELEASE
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SaveUtil
{
	/// <summary>
	/// セーブデータ基底
	/// </summary>
	[Serializable]
	public class SaveDataBase : ICloneable
	{
		/// <summary>
		/// Set when the record changes and cleared by SaveSet.Save; while false, SaveSet.Save
		/// writes nothing.
		/// </summary>
		public bool IsUpdate { get; set; }
		/// <summary>
		/// Returns a shallow copy, so lists, arrays and nested objects are still shared with the
		/// stored record.
		/// </summary>
		public virtual object Clone()
		{
			return MemberwiseClone();
		}
	}

	/// <summary>
	/// セーブデータ：1ビットを1フラグとして使用するもの
	/// </summary>
	[Serializable]
	public class SaveBitFlag
	{
		/// <summary>
		/// 1つのintの最大保持ビット
		/// </summary>
		public const int MAX_BIT = 32;

		// 内部用変数
		private bool _ActivateAllFlag = false;
		/// <summary>
		/// Each int holds 32 flags; flag idx sits in element idx / 32 at bit idx % 32.
		/// </summary>
		public List<int> FlagList = new List<int>();

		// 必要なフラグは先に決めていること
		// 追加になったときは新しい配列に入れること
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SaveBitFlag()
		{
			// デフォルトコンストラクタ：falseが入るデータにしておく
			Init(false);
		}
		/// <summary>
		/// コンストラクタ(全部trueがデフォの項目があるとき)
		/// </summary>
		public SaveBitFlag(bool flag)
		{
			// 全部trueのデータが入るようにしておく
			Init(flag);
		}
		/// <summary>
		/// 初期化
		/// </summary>
		private void Init(bool flag)
		{
			// Only decides the fill for elements added later; elements already in FlagList keep
			// their bits.
			_ActivateAllFlag = flag;
		}
		/// <summary>
		/// ビットをセットする
		/// </summary>
		public void SetFlag(int idx, bool flag)
		{
			// フラグの位置を計算する
			int bit = idx % MAX_BIT;
			// Example: idx 37 gives element 1, bit 5.
			int arrayOffset = idx / MAX_BIT;

			// 要素がなければ補填する
			while (arrayOffset >= FlagList.Count)
			{
				// Missing elements are added on demand, so any non-negative idx works on an empty
				// list.
				int num = 0;
				if (_ActivateAllFlag)
				{
					// With the all-true default, a new element reads as 32 set flags.
					num = ~num;
				}
				FlagList.Add(num);
			}

			// ビットセットする
			int oneBitData = FlagList[arrayOffset];
			if (flag)
			{
				// フラグを立てる(全体idxだとすると)
				int tempNum = 0x00000000 | (0x01 << bit);
				// Only the chosen bit changes; the other 31 flags in the int stay as they were.
				oneBitData |= tempNum;
			}
			else
			{
				// フラグを降ろす
				int tempNum = 0x00000000 | (0x01 << bit);
				// The inverted mask keeps every bit except the chosen one.
				tempNum = ~tempNum;
				oneBitData &= tempNum;
			}
			FlagList[arrayOffset] = oneBitData;
		}
		/// <summary>
		/// ビットを取得する
		/// </summary>
		public bool GetFlag(int idx)
		{
			// フラグの位置を計算する
			int bit = idx % MAX_BIT;
			// Uses the same layout as SetFlag, so get and set must agree on idx.
			int arrayOffset = idx / MAX_BIT;

			// 要素がなければ補填する
			while (arrayOffset >= FlagList.Count)
			{
				// Reading an unset flag also grows the list, so a read can change the saved data.
				int num = 0;
				if (_ActivateAllFlag)
				{
					num = ~num;
				}
				FlagList.Add(num);
			}

			// ビットを取り出す
			int oneBitData = FlagList[arrayOffset];
			// Bit 31 comes back through an arithmetic shift, but the & 0x01 keeps the result
			// correct.
			return ((oneBitData >> bit) & 0x01) == 0x01 ? true : false;
		}
	}
	/// <summary>
	/// セーブデータ：1ビットを複数ビット1回数を数えるフラグとして使用するもの
	/// </summary>
	[Serializable]
	public class SaveBitCount
	{
		/// <summary>
		/// 1つのintの最大保持ビット
		/// </summary>
		public const int MAX_BIT = 32;
		/// <summary>
		/// 1つのintの持ちビット
		/// </summary>
		public readonly int COUNT_BIT = 4;
		/// <summary>
		/// 最大入力値
		/// </summary>
		public readonly int MAX_COUNT = 15;

		// 内部用変数
		public List<int> CountList = new List<int>();

		// 必要なフラグは先に決めていること
		// 4ビット4種
		/// <summary>
		/// コンストラクタ(4bit4種類)
		/// </summary>
		public SaveBitCount()
		{
			// Default layout: 4 bits per counter, 8 counters per int, values 0 to 15.
			COUNT_BIT = 4;
			MAX_COUNT = 15;
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="num">1~32</param>
		public SaveBitCount(int num)
		{
			// 2^num - 1個を表現できる
			COUNT_BIT = num;
			// Example: num 3 gives MAX_COUNT 7 and 3 bits per counter.
			MAX_COUNT = (int)Mathf.Pow(2, num) - 1;
		}
		/// <summary>
		/// カウントをセットする
		/// </summary>
		public void SetCount(int idx, int value)
		{
			// Values outside 0..MAX_COUNT are clamped, not rejected.
			value = Mathf.Clamp(value, 0, MAX_COUNT);

			// フラグの位置を計算する
			int bit = (idx * COUNT_BIT) % MAX_BIT;
			// Example with 4 bits: idx 9 gives offset 36, so element 1, bit 4.
			int arrayOffset = (idx * COUNT_BIT) / MAX_BIT;
			// A counter that crosses bit 31 has its upper rest bits at the bottom of the next element.
			int rest = bit + COUNT_BIT - MAX_BIT;

			// 要素がなければ補填する
			while (arrayOffset + (rest > 0 ? 1 : 0) >= CountList.Count)
			{
				// New elements start at 0, so unset counters read as 0.
				CountList.Add(0);
			}

			// カウントをセットする
			int oneData = CountList[arrayOffset];
			// MAX_COUNT doubles as the field mask, since it is all ones for COUNT_BIT bits.
			int nowMask = MAX_COUNT << bit;
			nowMask = ~nowMask;
			// Clears the old value first so the OR below cannot mix old and new bits.
			oneData &= nowMask;
			int addData = value << bit;
			oneData |= addData;
			CountList[arrayOffset] = oneData;
			if (rest > 0)
			{
				int shift = COUNT_BIT - rest;
				int highMask = MAX_COUNT >> shift;
				CountList[arrayOffset + 1] = (CountList[arrayOffset + 1] & ~highMask) | ((value >> shift) & highMask);
			}
		}
		/// <summary>
		/// カウントを取得する
		/// </summary>
		public int GetCount(int idx)
		{
			// フラグの位置を計算する
			int bit = (idx * COUNT_BIT) % MAX_BIT;
			int arrayOffset = (idx * COUNT_BIT) / MAX_BIT;
			// A counter that crosses bit 31 has its upper rest bits at the bottom of the next element.
			int rest = bit + COUNT_BIT - MAX_BIT;

			// 要素がなければ補填する
			while (arrayOffset + (rest > 0 ? 1 : 0) >= CountList.Count)
			{
				CountList.Add(0);
			}

			// カウントを取り出す
			int oneData = CountList[arrayOffset];
			// The mask drops both higher counters and sign bits carried in by the shift.
			int result = (oneData >> bit) & MAX_COUNT;
			if (rest > 0)
			{
				int shift = COUNT_BIT - rest;
				result = (result & (MAX_COUNT >> rest)) | ((CountList[arrayOffset + 1] & (MAX_COUNT >> shift)) << shift);
			}
			return result;
		}
	}
	/// <summary>
	/// セーブセット:セーブデータ、保存先を持ったデータ
	/// 別に拡張してもいいかも
	/// </summary>
	[System.Serializable]
	public class SaveSet
	{
		/// <summary>
		/// 値
		/// </summary>
		public SaveDataBase SaveData;
		/// <summary>
		/// 保存先
		/// </summary>
		public Preference.FastPrefs Prefs;

		// コンストラクタ
		public SaveSet(SaveDataBase data, Preference.FastPrefs prefs)
		{
			// The SaveSet holds this instance itself; later changes to it are what gets saved.
			SaveData = data;
			Prefs = prefs;
		}

		// セーブ
		public void Save()
		{
			if (!SaveData.IsUpdate)
			{
				// アップデートしていないのでセーブしない
				return;
			}

			// json化
			string sJson = JsonUtility.ToJson(SaveData, false);
			// The key is the full type name, so each record type has one slot per FastPrefs store.
			Prefs.SetString(SaveData.GetType().ToString(), sJson);

			// Writes the version check along with the data, so a later Load finds a matching
			// version.
			Prefs.CheckValidVersion(1, OnDifferentVersion);
			Prefs.Flush();
			// セーブしたので変更フラグをさげる
			SaveData.IsUpdate = false;
		}
		// ロード
		public void Load()
		{
			// セーブバージョンを確認して。。。
			if (!Prefs.CheckValidVersion(1, OnDifferentVersion))
			{
				// 問題があったときは戻る
				return;
			}

			// Must match the key built in Save, or stored data is never found.
			string dataKey = SaveData.GetType().ToString();
			// なければなにもしない
			if (!Prefs.HasKey(dataKey))
			{
				// With no stored entry, the record keeps its constructor defaults.
				return;
			}
			// あるときはデータに未を代入
			string sValue = Prefs.GetString(dataKey, string.Empty);
			// Overwrites fields in place, so fields missing from the JSON keep their current
			// values.
			JsonUtility.FromJsonOverwrite(sValue, SaveData);
		}

		/// <summary>
		/// セーブデータのバージョンが違う
		/// </summary>
		public void OnDifferentVersion(int ver, Preference.FastPrefs prefs)
		{
			// 書き換えてしまったほうがいい
			prefs.UpdateVersion(1);

			// Loading still stops after this, so the caller gets defaults for this pass.
			Debug.Log("SaveData.cs:セーブデータと現在のアプリのバージョンが違います.file:" + ver);
		}

	}
}
