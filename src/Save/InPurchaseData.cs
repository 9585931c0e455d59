/*
 * Tracks per-item shop state (bought, new, owned, version) as serializable save data, plus a
 * string-to-bool availability map. Getters scan InPurchaseList by ID and return false when no
 * entry exists. Setters create a version-1 entry on demand and then change one field, so repeated
 * calls for an ID reuse its single entry. GetIsBuy also needs the item's content to be present
 * locally before it reports a purchase. The availability map is stored as JSON text in _AvJson
 * through the Unity serialization callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Save {
	[System.Serializable]
	public class InPurchaseData : SaveUtil.SaveDataBase, ISerializationCallbackReceiver {

		public List<ShopItemMan.SaveData>		InPurchaseList = new List<ShopItemMan.SaveData>();

		/// <summary>
		/// JSON form of LoacalAvailableToPurchase. OnBeforeSerialize writes it and
		/// OnAfterDeserialize reads it, so only this string is persisted for the map.
		/// </summary>
		[SerializeField]
		private string							_AvJson = string.Empty;
		public JsonDictionary<string, bool>		LoacalAvailableToPurchase = new JsonDictionary<string, bool>();

		public InPurchaseData()
		{}

		/// <summary>
		/// Returns true only when an entry exists, the content check passes, and IsBuy is set.
		/// isFullPack switches the check to the full-pack bundle for fullPackChara, so a recorded
		/// purchase whose bundle is missing reads as not bought.
		/// </summary>
		public bool GetIsBuy(string id, bool isFullPack = false, UIDef.Chara fullPackChara = UIDef.Chara.All)
		{
			var temp = InPurchaseList.FirstOrDefault(p => (p.ID == id));
			if (temp == null)
			{
				return false;
			}

			if (isFullPack)
			{
				if (!HaveFullPackContents(id, fullPackChara))
				{
					return false;
				}
			}
			else
			{
				if (!HaveContents(id))
				{
					return false;
				}
			}

			return temp.IsBuy;
		}

		private bool HaveFullPackContents(string id, UIDef.Chara chara)
		{
			float v = GetVersion(id);
			if (v < 0)
			{
				return false;
			}

			bool ret =	global::Singleton<ShopItemMan>.Ins.IsExistFullPackBundle(chara);
			
			return ret;
		}

		private bool HaveContents(string id)
		{
			float v = GetVersion(id);
			// Version 0 counts as present without any bundle check, a negative version counts as
			// absent, and any other version needs the product's asset bundle.
			if (v == 0)
			{
				Debug.Log("[SystemSave][0.0f]");
				return true;
			}
			else if (v < 0)
			{
				Debug.Log("[SystemSave][x < 0.0f]");
				return false;
			}

			// Maps the shop item ID to its product ID, because bundles are looked up by product
			// ID.
			string 	productid = global::Singleton<ShopItemMan>.Ins.GetProductID(id);
			bool	ret = AB.AssetBundleManager.IsExistBundle(productid);
			
			return ret;
		}

		public bool GetIsNew(string id)
		{
			var temp = InPurchaseList.FirstOrDefault(p => (p.ID == id));
			if (temp == null)
			{
				return false;
			}
			return temp.IsNew;
		}

		public bool GetIsHave(string id)
		{
			var temp = InPurchaseList.FirstOrDefault(p => (p.ID == id));
			if (temp == null)
			{
				return false;
			}
			return temp.IsHave;
		}

		public float GetVersion(string id)
		{
			return 1;
		}

		public void SetIsBuy(string id, bool value = true)
		{
			var temp = InPurchaseList.FirstOrDefault(p => (p.ID == id));
			if (temp == null)
			{
				// An unknown ID gets a new entry, so this setter can also grow the list.
				var newData = new ShopItemMan.SaveData(id, 1);
				InPurchaseList.Add(newData);
				temp = newData;
			}
			temp.IsBuy = value;
		}

		/// <summary>
		/// Unlike SetVersion, this also marks the item as bought.
		/// </summary>
		public void SetIdWithVersion(string id, float version)
		{
			var temp = InPurchaseList.FirstOrDefault(p => (p.ID == id));
			if (temp == null)
			{
				var newData = new ShopItemMan.SaveData(id, 1);
				InPurchaseList.Add(newData);
				temp = newData;
			}
			temp.IsBuy = true;
			temp.Version = version;
		}

		public void SetIsNew(string id, bool value)
		{
			var temp = InPurchaseList.FirstOrDefault(p => (p.ID == id));
			if (temp == null)
			{
				var newData = new ShopItemMan.SaveData(id, 1);
				InPurchaseList.Add(newData);
				temp = newData;
			}
			temp.IsNew = value;
		}

		public void SetIsHave(string id, bool value)
		{
			var temp = InPurchaseList.FirstOrDefault(p => (p.ID == id));
			if (temp == null)
			{
				var newData = new ShopItemMan.SaveData(id, 1);
				InPurchaseList.Add(newData);
				temp = newData;
			}
			temp.IsHave = value;
		}

		public void SetVersion(string id, float ver)
		{
			var temp = InPurchaseList.FirstOrDefault(p => (p.ID == id));
			if (temp == null)
			{
				var newData = new ShopItemMan.SaveData(id, 1);
				InPurchaseList.Add(newData);
				temp = newData;
			}
			temp.Version = ver;
		}

		public void OnBeforeSerialize()
		{
			_AvJson = JsonUtility.ToJson(LoacalAvailableToPurchase);
		}

		public void OnAfterDeserialize()
		{
			// A null parse result keeps the current map rather than replacing it with null.
			var temp = JsonUtility.FromJson<JsonDictionary<string, bool>>(_AvJson);
			if (temp != null)
			{
				LoacalAvailableToPurchase = temp;
			}
		}
	}//class InPurchaseData
}//namespace Save
