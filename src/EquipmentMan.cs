/*
 * Attaches equipment prefabs to a model's joints and routes motion calls to them. Each item is a
 * name and joint pair, and an empty joint sends the call to RoomObject instead of to a body item.
 * StartEquipment spawns any missing controllers into EquipmentList and activates the matching ones
 * into CurrentActiveEquipment. Play, display change and event calls then reach only active
 * controllers, looked up by name and joint. MotionSetEnd deactivates them, clears the active list
 * and destroys every spawned item.
 */
using System.Linq;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using System;

public class EquipmentMan : MonoBehaviour
{
	public List<EquipmentController> EquipmentList = new List<EquipmentController>();
	public List<EquipmentController> CurrentActiveEquipment = new List<EquipmentController>();
	public float HokanValue;
	
	void Awake()
	{
	}
	
	void Update()
	{
	}
	
	/// <summary>
	/// アイテム配置
	/// アクティベートを行う
	/// </summary>
	/// <param name="modelJointPairList"></param>
	public void StartEquipment(params KeyValuePair<string, string>[] modelJointPairList)
	{
		// Spawning runs first so GetEquipment below can find the controllers just created; pairs
		// already present under their joint are reused.
		CreateEquipController(modelJointPairList.ToList());
		
		foreach (var itemData in modelJointPairList)
		{
			// アイテム名は設定されている必要がある
			if (!itemData.Value.HasValue())
			{
				// A pair without a joint is a room item and is started by RoomObject instead.
				Singleton<RoomObject>.Ins.StartEquipment(itemData.Key);
				continue;
			}
			
			EquipmentController targetEquipController = GetEquipment(itemData.Key, itemData.Value);
			if (targetEquipController == null)
				continue;
			
			targetEquipController.Activate();
			CurrentActiveEquipment.Add(targetEquipController);
		}
	}
	
	/// <summary>
	/// モーションを神経担当したアイテムに再生を依頼
	/// </summary>
	/// <param name="name"></param>
	/// <param name="joint"></param>
	/// <param name="mot"></param>
	public void PlayEquipMotion(string name, string joint, string mot)
	{
		if (!joint.HasValue())
		{
			Singleton<RoomObject>.Ins.PlayEquipMotion(name, mot);
			return;
		}
		
		// Only active items are looked up, so calls for items that were spawned but not started
		// are ignored.
		EquipmentController equipmentController = GetCurrentEquipment(name, joint);
		if (equipmentController == null)
			return;
		
		equipmentController.PlayAnimatoin(mot);
	}
	
	/// <summary>
	/// モーションを見て見た目調整中のアイテムに値を設定して表示の切り替えを行う
	/// </summary>
	/// <param name="name"></param>
	/// <param name="joint"></param>
	/// <param name="motion"></param>
	/// <param name="timing"></param>
	/// <param name="onparts"></param>
	/// <param name="offparts"></param>
	public void SetModelChange(string name, string joint, string motion, float timing, string onparts = "", string offparts = "")
	{
		EquipmentController equipmentController = GetCurrentEquipment(name, joint);
		if (equipmentController == null)
			return;
		
		equipmentController.SetDispChangeData(motion, timing, onparts, offparts);
	}
	
	// アニメーションイベントによるSendMessageによるアニメーション開始
	public void StartEquipOnEvent(string name, string joint, string mot)
	{
		if (!joint.HasValue())
		{
			Singleton<RoomObject>.Ins.StartEquipOnEvent(name, mot);
			return;
		}
		
		// 現在のアイテムかどうか
		EquipmentController equipmentController = GetCurrentEquipment(name, joint);
		if (equipmentController == null)
			return;
		
		// 再生
		equipmentController.StartAnimation(mot);
	}
	
	// アニメーションイベントによるSendMessageによるアニメーション終了
	public void EndEquipOnEvent(string name, string joint)
	{
		if (!joint.HasValue())
		{
			Singleton<RoomObject>.Ins.EndEquipOnEvent(name);
			return;
		}
		
		// 現在のアイテムかどうか
		EquipmentController equipmentController = GetCurrentEquipment(name, joint);
		if (equipmentController == null)
			return;
		
		equipmentController.EndAnimation();
	}
	
	// 終了処理前にコールされる。
	public void MotionSetEnd()
	{
		Debug.Log(StringExtensions.Orange("MotionSetEnd"));
		
		// Deactivate runs before ResetEquipment destroys the objects, so each item resets its
		// animation and hides first.
		foreach (EquipmentController equipmentController in CurrentActiveEquipment)
		{
			equipmentController.Deactivate();
		}
		CurrentActiveEquipment.Clear();
		
		ResetEquipment();

		Singleton<RoomObject>.Ins.MotionSetEnd();
	}
	
	// 装備名と関節名から装備を取得
	public EquipmentController GetEquipment(string PrefabName, string JointNo)
	{
		var equipment = EquipmentList.Find(e => e.EquipName == PrefabName && e.JointName == JointNo);
		
		if (equipment == null)
		{
			return null;
		}
		return equipment;
	}
	
	/// <summary>
	/// 装備名と関節名から装備を取得
	/// </summary>
	/// <param name="PrefabName"></param>
	/// <param name="JointNo"></param>
	/// <returns></returns>
	private EquipmentController GetCurrentEquipment(string PrefabName, string JointNo)
	{
		var equipment = CurrentActiveEquipment.Find(e => e.EquipName == PrefabName && e.JointName == JointNo);
		
		if (equipment == null)
		{
			return null;
		}
		return equipment;
	}
	
	/// <summary>
	/// 装着中の装備をすべて削除
	/// </summary>
	private void ResetEquipment()
	{
		// A destroyed controller compares equal to null in Unity and is skipped.
		foreach (var equipment in EquipmentList)
		{
			if (equipment == null)
			{
				continue;
			}
			equipment.Delete();
		}
		
		EquipmentList.Clear();
	}
	
	/// <summary>
	/// モーションに関連するアイテムをモデルから削除
	/// </summary>
	/// <param name="motionSetID"></param>
	private void RemoveEquipment(string[] motionSetID)
	{
		var itemDataList = GetItemData(motionSetID);
		
		foreach (var item in itemDataList)
		{
			var equipment = EquipmentList.Find(e => e.EquipName == item.Key && e.JointName == item.Value);
			if (equipment == null)
			{
				continue;
			}
			equipment.Delete();
		}
		
		// Delete destroys at once, and a destroyed component compares equal to null, so this drops
		// the deleted entries from the list.
		EquipmentList = EquipmentList.Where(e => e != null).ToList();
	}
	
	/// <summary>
	/// 装備の装着
	/// </summary>
	/// <param name="motionSetID"></param>
	private void SetEquipment(string[] motionSetID)
	{
		var itemDataList = GetItemData(motionSetID);
		CreateEquipController(itemDataList);
	}
	
	/// <summary>
	/// 指定モーションセットからアイテム情報を取得
	/// </summary>
	/// <param name="motionSetID"></param>
	/// <returns></returns>
	private List<KeyValuePair<string, string>> GetItemData(string[] motionSetID)
	{
		var itemDataList = new List<KeyValuePair<string, string>>();
		
		// The motion set CSV is read line by line; column 0 is the set ID, which is matched
		// against motionSetID through IsAny.
		using (var reader = new StreamReader(TextAssetUtility.OpenStream(Singleton<MonitoringExcelData>.Ins.GetMotionSetPath())))
		{
			while (!reader.EndOfStream)
			{
				string line = reader.ReadLine();
				string[] values = line.Split(',');
				
				bool viewFlag = false;
				string id = values[0];
				if (id.HasValue())
				{
					viewFlag = id.IsAny(motionSetID);
				}
				if (!viewFlag)
					continue;
				
				// A line holds up to three items, in columns 15 and 17, 22 and 24, and 26 and 28,
				// each as a prefab name and joint name; KeyValuePair compares both values, so two
				// lines naming Shirt01 on j_clavicle_l give one entry.
				if (values[15].HasValue() && values[17].HasValue())
				{
					var item = new KeyValuePair<string, string>(values[15], values[17]);
					if (!itemDataList.Contains(item))
						itemDataList.Add(item);
				}
				if (values[22].HasValue() && values[24].HasValue())
				{
					var item = new KeyValuePair<string, string>(values[22], values[24]);
					if (!itemDataList.Contains(item))
						itemDataList.Add(item);
				}
				if (values[26].HasValue() && values[28].HasValue())
				{
					var item = new KeyValuePair<string, string>(values[26], values[28]);
					if (!itemDataList.Contains(item))
						itemDataList.Add(item);
				}
			}
		}
		return itemDataList;
	}
	
	/// <summary>
	/// 指定されたデータに従って、装備をつける
	/// </summary>
	/// <param name="itemDataList"></param>
	private void CreateEquipController(List<KeyValuePair<string, string>> itemDataList)
	{
		var jointData = GetComponent<ModelJointData>();
		foreach (var itemData in itemDataList)
		{
			// Pairs without a joint are room items and are never spawned here.
			if (!itemData.Value.HasValue())
				continue;
			
			var JointTransform = jointData.getJoint(itemData.Value);
			// A child of that name already under the joint means the item is in place, so it is
			// not spawned again.
			if (JointTransform.FindChild(itemData.Key) != null)
				continue;
			
			var goods = AB.AssetBundleManager.LoadAsset("Prefabs/goods/" + itemData.Key);
			var go = goods == null ? null : Instantiate(goods) as GameObject;
			if (go == null)
			{
				Debug.LogWarning("オブジェクト生成に失敗しました。 " + "Prefabs/goods/" + itemData.Key);
				// An empty GameObject still gets a controller, so the item is tracked and answers
				// calls even without a model.
				go = new GameObject();                      // 生成失敗すんだったらからのやつ
			}
			
			// AddComponent below runs the controller's Awake at once, and Awake reads this name
			// and the parent joint's name, so both must be set before it.
			go.name = itemData.Key;
			// Passing false keeps the prefab's local position, rotation and scale relative to the
			// joint.
			go.transform.SetParent(JointTransform, false);
			
			EquipmentController equipmentController = go.AddComponent<EquipmentController>();
			EquipmentList.Add(equipmentController);
		}
	}
}
