/*
 * Keeps the room's instantiated goods prefabs in step with the quest state held by
 * MonitoringObjectList, plays item animations, and decides when talk balloons appear. Start
 * creates and removes objects at once; later changes are found by SetObjectUpdate, queued in
 * _ChangeRequestTask and applied by ExecChangeRequest, either all together on scene start and
 * every second while out of scene, or, with isScene true, only for objects the current camera does
 * not show. _CreatedObjectList is the registry that every lookup, animation call and destruction
 * goes through, and the result of WillCreateTopic is cached until a refresh is requested.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using DarkTonic.MasterAudio;
using AB;


public class RoomObject : Singleton<RoomObject>, ISceneEventHandler, ITimeChangeHandler
{
	// *.明示化- 仕様変更があった時に定義を置き換えるために、定数として定義しておく
	public const string PathPrefab = "Prefabs/goods/";

	[Serializable]
	public struct ObjData
	{
		/// <summary>
		/// Instance name, equal to the prefab ID; lookups by name rely on it being unique, which
		/// the Exists checks before each creation keep.
		/// </summary>
		public string Name;
		public InstallationItem ItemCtrl;
		public TopicPosition TPos;
		public bool IsTempItem;
	}

	/// <summary>
	/// Because ObjData is a struct, Find returns a default value with a null ItemCtrl when no name
	/// matches, which is why callers treat a null ItemCtrl as not found.
	/// </summary>
	List<ObjData> _CreatedObjectList = new List<ObjData>();
	/// <summary>
	/// Filled by StartEquipment and emptied by MotionSetEnd; PlayEquipMotion and StartEquipOnEvent
	/// can only reach items in this list.
	/// </summary>
	List<ObjData> _CurrentUseList = new List<ObjData>();

	[Serializable]
	public struct SetOrderTask
	{
		public bool IsCreate;
		public string PrefabsName;
		/// <summary>
		/// Camera bits of the item; with isScene true the task waits while any of them matches the
		/// current camera.
		/// </summary>
		public uint VisibleFlags;
	}
	List<SetOrderTask> _ChangeRequestTask;
	/// <summary>
	/// Starts true so that the first WillCreateTopic call computes a value instead of returning the
	/// unset cache.
	/// </summary>
	bool _IsRequestRefresh = true;


    bool isSceneOut = true;
	private GameTimer UpdateTimer = new GameTimer(SceneOutUpdateInterval, false);
	private const float SceneOutUpdateInterval = 1.0f;

	bool _WillCreateTopic;

	#region UnityEvents

	private void Awake()
	{
		_ChangeRequestTask = new List<SetOrderTask>();
	}

	private void Start()
	{
		InitSet();
		_IsRequestRefresh = true;
	}

	private void Update()
	{
		// Periodic work runs only while isSceneOut is true; SceneStart clears it and SceneEnd sets
		// it again.
		if (!isSceneOut)
		{
			return;
		}

		if (!UpdateTimer.Update(SceneOutUpdateInterval))
		{
			return;
		}

		SetObjectUpdate();
		// False applies every queued task without testing the current camera.
		ExecChangeRequest(false);
		UpdateTimer.ResetTime();
	}

	#endregion UnityEvents
	#region Create

	public void LoadRoomObject(string[] PrefabID)
	{
		foreach (var name in PrefabID)
		{
			// Names already registered are skipped, so calling this twice with the same IDs
			// creates nothing new.
			if (_CreatedObjectList.Exists(o => o.Name == name))
			{
				continue;
			}

			string path = PathPrefab + name;
			var LoadObj = AssetBundleManager.LoadAsset(path);
			var obj = LoadObj == null ? null : UnityEngine.Object.Instantiate(LoadObj) as GameObject;
			if (obj == null)
			{
				Debug.LogError("RoomObjectCreate is NULL " + path);
				// A failed load still registers an empty object under the name, so later lookups
				// find an entry; CreateOnExecChangeRequest instead registers nothing in this case.
				obj = new GameObject();
			}
			obj.transform.SetParent(transform);
			obj.name = name;
			ObjData Temp;
			Temp = new ObjData();
			Temp.Name = obj.name;
			Temp.ItemCtrl = obj.AddComponent<InstallationItem>();
			Temp.ItemCtrl.SetDefalutTransform(Singleton<ItemMotionInfo>.Ins.GetItemInfo(name));
			Temp.TPos = obj.GetComponent<TopicPosition>();
			Temp.IsTempItem = false;
			_CreatedObjectList.Add(Temp);
		}
	}

	public void DestroyRoomObject(string[] PrefabID)
	{
		foreach (var name in PrefabID)
		{
			var Contents = _CreatedObjectList.Find(o => o.Name == name);
			if (Contents.ItemCtrl == null)
			{
				continue;
			}

			Contents.ItemCtrl.Delete();
			// Remove compares struct values and drops the first entry equal to the one found.
			_CreatedObjectList.Remove(Contents);
		}
	}

	#endregion
	#region Refresh

	/// <summary>
	/// 手動でアイコンの更新をリクエストする
	/// </summary>
	public static void RequestIconRefresh()
	{
		// Returns quietly when no instance exists yet, so it can be called at any time.
		if (RoomObject.Ins == null)
		{
			return;
		}

		Singleton<RoomObject>.Ins._RequestIconRefresh();
	}

	void _RequestIconRefresh()
	{
		_IsRequestRefresh = true;
	}

	/// <summary>
	///　入れ替え可能判定チェック
	/// </summary>
	public void SetObjectUpdate()
	{
		var CreateTaskList = new List<string>();
		var DestroyTaskList = new List<string>();

		//生成・削除するかの判断
		CheckRoomObjectChange(ref CreateTaskList, ref DestroyTaskList);

		//タスクを登録する
		AddCreateTask(CreateTaskList);
		AddDestroyTask(DestroyTaskList);
	}

	/// <summary>
	///　フキダシ情報のチェック
	/// </summary>
	public void CheckCreateTopic()
	{
		foreach (var obj in _CreatedObjectList)
		{
			MonitoringObjectList.ObjectData data = MonitoringObjectList.Ins.GetData(obj.Name);
			// Created objects that have no database entry or no topic get no balloon.
			if (data == null)
			{
				continue;
			}

			if (!data.HasTopic())
			{
				continue;
			}

			if (!CanCreateTopicIcon(data))
			{
				continue;
			}

			//フキダシを作る
			UITalkBalloonController.Ins.CreateTalkBalloonByGiftItem(obj, data);
		}
	}

	public bool WillCreateTopic()
	{
		if (!_IsRequestRefresh)
		{
			return _WillCreateTopic;
		}

		_IsRequestRefresh = false;

		// Unlike CheckCreateTopic, this scans the whole database rather than created objects and
		// also requires IsCreate, so it can report true for an item whose object is not created
		// yet.
		int count = Singleton<MonitoringObjectList>.Ins.ObjectDataBase.Count;
		for (int i = 0; i < count; i++)
		{
			MonitoringObjectList.ObjectData data = MonitoringObjectList.Ins.ObjectDataBase[i];
			if (!data.HasTopic())
			{
				continue;
			}

			if (TopicMan.Ins.GetTopicState(data.TopicID) != TopicMan.TopicState.NotGet)
			{
				continue;
			}

			if (!MonitorQuestMan.Ins.IsComplete(data.TopicTiming))
			{
				continue;
			}

			if (!data.IsCreate())
			{
				continue;
			}

			// Stops at the first qualifying entry; the cached value is reused until a time change
			// or RequestIconRefresh sets the flag again.
			_WillCreateTopic = true;
			return _WillCreateTopic;
		}

		_WillCreateTopic = false;
		return _WillCreateTopic;
	}

	/// <summary>
	/// 変更リクエストの実施
	/// </summary>
	/// <param name="isScene"></param>
	public void ExecChangeRequest(bool isScene = true)
	{
		if (_ChangeRequestTask == null)
		{
			return;
		}

		if (Deque.isEmpty(_ChangeRequestTask))
		{
			return;
		}

		// イベントカメラだったら処理しない
		if (CameraChanger.Ins.IsEventCamera())
		{
			// Nothing is applied here, and all tasks stay queued for a later call.
			return;
		}

		int Camera = 0;
		if (isScene)
		{
			Camera = (int)CameraChanger.Ins.CurrentCamera;
		}

		var Destroy = new List<SetOrderTask>();
		foreach (var item in _ChangeRequestTask)
		{
			// Example: with current camera 2 and VisibleFlags 3, the shared bit 2 keeps the task
			// queued; with VisibleFlags 4 it is applied and removed.
			if (isScene && (0 != (Camera & item.VisibleFlags)))
			{
				continue;
			}

			CreateOrDetroyOnExecChangeRequest(item);
			Destroy.Add(item);
		}

		// Removed after the loop because the list cannot be changed while it is being enumerated.
		foreach (var item in Destroy)
		{
			_ChangeRequestTask.Remove(item);
		}
	}

	#endregion Refresh
	#region ISceneEventHandler

	/// <summary>シーンに入ったタイミング</summary>
	public void SceneStart()
	{
		// Queued changes are applied without the camera test before balloons are checked, so the
		// balloon check sees the updated registry.
		SetObjectUpdate();
		ExecChangeRequest(false);
		CheckCreateTopic();
		// Stops the once-a-second work in Update until SceneEnd.
		isSceneOut = false;
	}
	/// <summary>シーンから出たタイミング</summary>
	public void SceneEnd()
	{
        isSceneOut = true;
	}

	#endregion ISceneEventHandler
	#region 配置されているオブジェクトの取得・呼び出し

	/// <summary>
	/// オブジェクトの表示/非表示の変更を行う
	/// </summary>
	/// <param name="name"></param>
	/// <param name="value"></param>
	public void SetDispLocateObject(string name, bool value)
	{
		var Contents = _CreatedObjectList.Find(o => o.Name == name);
		if (Contents.ItemCtrl== null)
		{
			return;
		}

		Contents.ItemCtrl.SetVisible(value);
	}

	/// <summary>
	/// オブジェクトを取得する
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
	public ObjData GetRoomObject(string name)
	{
		var Contents = _CreatedObjectList.Find(o => o.Name == name);
		return Contents;
	}
	public ObjData GetCurretnRoomObject(string name)
	{
		var Contents = _CurrentUseList.Find(o => o.Name == name);
		return Contents;
	}

	#endregion

	#region アイテム使用時のアニメーション制御

	/// <summary>
	/// アイテムの使用を開始する
	/// </summary>
	/// <param name="name"></param>
	public void StartEquipment(string name)
	{
		var Contents = GetRoomObject(name);
		if (Contents.ItemCtrl == null)
		{
			return;
		}

		//動作モードへ移動
		Contents.ItemCtrl.Activate();
		// Later motion calls find the item only through this list, so StartEquipment has to come
		// first.
		_CurrentUseList.Add(Contents);
	}

	public void PlayEquipMotion(string name, string motion)
	{
		var Contents = GetCurretnRoomObject(name);
		if (Contents.ItemCtrl == null)
		{
			return;
		}

		Contents.ItemCtrl.PlayAnimatoin(motion);
	}


	public void StartEquipOnEvent(string name, string motion)
	{
		var Contents = GetCurretnRoomObject(name);
		if (Contents.ItemCtrl == null)
		{
			return;
		}
		Contents.ItemCtrl.StartAnimation(motion);
	}
	public void EndEquipOnEvent(string name)
	{
		Debug.Log("SetAnimationEndOnEvent");
		// Looks in the full registry, not _CurrentUseList, so it also reaches items that were
		// never started.
		var Contents = GetRoomObject(name);
		if (Contents.ItemCtrl == null)
		{
			return;
		}

		Contents.ItemCtrl.EndAnimation();
	}

	public void MotionSetEnd()
	{
		foreach (var item in _CurrentUseList)
		{
			if (item.ItemCtrl == null)
			{
				continue;
			}

			item.ItemCtrl.Deactivate();
		}
		// Cleared after deactivation, so every new use has to begin again with StartEquipment.
		_CurrentUseList.Clear();
	}
	#endregion アイテム使用時のアニメーション制御

	#region 内部メソッド

	/// <summary>
	/// Roomオブジェクト制御初期化
	/// </summary>
	private void InitSet()
	{
		if (_CreatedObjectList == null)
		{
			_CreatedObjectList = new List<ObjData>();
		}

		var CreateTaskList = new List<string>();
		var DestroyTaskList = new List<string>();

		//初期生成・初期削除のものを抽出
		foreach (var list in MonitoringObjectList.Ins.ObjectDataBase.Where(e => e.type == MonitoringObjectList.ItemType.Quest))
		{
			bool created = IsCreated(list.PrefabID);
			if (created)
			{
				CheckTermRemove(list, ref DestroyTaskList);
			}
			else
			{
				CheckTermCreate(list, ref CreateTaskList);
			}
		}

		//スタンディング
		foreach (var list in MonitoringObjectList.Ins.ObjectDataBase.Where(e => e.type == MonitoringObjectList.ItemType.Standing))
		{
			// Standing items are always created when missing.
			if (!IsCreated(list.PrefabID))
			{
				CreateTaskList.Add(list.PrefabID);
			}
		}

		// Applied directly rather than queued, with removals before creations.
		DestroyRoomObject(DestroyTaskList.ToArray());
		LoadRoomObject(CreateTaskList.ToArray());
	}

	/// <summary>
	/// オブジェクトが生成済みか
	/// </summary>
	/// <param name="PrefabID"></param>
	private bool IsCreated(string PrefabID)
	{
		return _CreatedObjectList.Exists(o => o.Name == PrefabID);
	}

	/// <summary>
	/// 削除する必要があるかどうか
	/// </summary>
	/// <param name="data"></param>
	/// <param name="list"></param>
	private void CheckTermRemove(MonitoringObjectList.ObjectData data, ref List<string> list)
	{
		if (!data.IsDestroy())
		{
			return;
		}
		list.Add(data.PrefabID);
	}

	/// <summary>
	/// 生成する必要があるかどうか
	/// </summary>
	/// <param name="data"></param>
	/// <param name="list"></param>
	void CheckTermCreate(MonitoringObjectList.ObjectData data, ref List<string> list)
	{
		if (!data.IsCreate())
		{
			return;
		}
		list.Add(data.PrefabID);
	}

	void AddCreateTask(List<string> createList)
	{
		AddChangeTask(createList, true);
	}

	void AddDestroyTask(List<string> destroyList)
	{
		AddChangeTask(destroyList, false);
	}

	void AddChangeTask(List<string> list, bool isCreate)
	{
		if (list == null)
		{
			return;
		}

		if (Deque.isEmpty(list))
		{
			return;
		}

		for (int i = 0; i < list.Count; i++)
		{
			var itemData = MonitoringObjectList.Ins.GetData(list[i]);

			// A pending task for the same prefab blocks a new one of either kind, so a queued
			// create holds back a later destroy until it has run.
			if (_ChangeRequestTask.Exists(task => IsContainTask(task, itemData)))
			{
				continue;
			}

			SetOrderTask Temp;
			Temp = new SetOrderTask();
			Temp.PrefabsName = itemData.PrefabID;
			Temp.VisibleFlags = itemData.CameraFlag;
			Temp.IsCreate = isCreate;
			_ChangeRequestTask.Add(Temp);
		}
	}

	bool IsContainTask(SetOrderTask task, MonitoringObjectList.ObjectData itemData)
	{
		return task.PrefabsName == itemData.PrefabID;
	}

	void CheckRoomObjectChange(ref List<string> newCreateList, ref List<string> newDestroyList)
	{
		if (MonitoringObjectList.Ins == null)
		{
			return;
		}

		// Same rule as InitSet, but the results are only collected here; AddChangeTask then queues
		// them.
		foreach (var list in MonitoringObjectList.Ins.ObjectDataBase.Where(e => e.type == MonitoringObjectList.ItemType.Quest))
		{
			bool created = IsCreated(list.PrefabID);
			if (created)
			{
				CheckTermRemove(list, ref newDestroyList);
			}
			else
			{
				CheckTermCreate(list, ref newCreateList);
			}
		}
	}

	private bool CanCreateTopicIcon(MonitoringObjectList.ObjectData itemData)
	{
		if (TopicMan.Ins.GetTopicState(itemData.TopicID) != TopicMan.TopicState.NotGet)
		{
			return false;
		}
		if (!MonitorQuestMan.Ins.IsComplete(itemData.TopicTiming))
		{
			return false;
		}

		return true;
	}
	void CreateOnExecChangeRequest(SetOrderTask item)
	{
		// Already registered names are ignored, so a create task for an existing object simply
		// leaves the queue.
		if (_CreatedObjectList.Exists(o => o.Name == item.PrefabsName))
		{
			return;
		}

		string path = PathPrefab + item.PrefabsName;
		UnityEngine.Object LoadObj = AssetBundleManager.LoadAsset(path);
		if (LoadObj == null)
		{
			return;
		}

		var NewRoomObject = UnityEngine.Object.Instantiate(LoadObj) as GameObject;
		NewRoomObject.transform.SetParent(transform);
		NewRoomObject.name = item.PrefabsName;
		ObjData Temp;
		Temp = new ObjData();
		Temp.Name = NewRoomObject.name;
		Temp.ItemCtrl = NewRoomObject.AddComponent<InstallationItem>();
		var itemInfo = Singleton<ItemMotionInfo>.Ins.GetItemInfo(item.PrefabsName);
		Temp.ItemCtrl.SetDefalutTransform(itemInfo);
		Temp.TPos = NewRoomObject.GetComponent<TopicPosition>();
		Temp.IsTempItem = false;
		_CreatedObjectList.Add(Temp);
	}

	void CreateOrDetroyOnExecChangeRequest(SetOrderTask item)
	{
		if (item.IsCreate)
		{
			CreateOnExecChangeRequest(item);
			return;
		}

		DestroyOnExecChangeRequest(item);
	}

	void DestroyOnExecChangeRequest(SetOrderTask item)
	{
		var RoomObject = _CreatedObjectList.Find(o => o.Name == item.PrefabsName);
		if (RoomObject.ItemCtrl == null)
		{
			return;
		}

		RoomObject.ItemCtrl.Delete();
		_CreatedObjectList.Remove(RoomObject);
	}


	/// <summary>
	/// カメラ切り替え時のオブジェクト制御を行う
	/// </summary>
	void SetVisibleObject()
	{
		foreach (var item in _CreatedObjectList)
		{
			if (item.ItemCtrl == null)
			{
				continue;
			}

			// Each item decides its own visibility through CheckVisible; entries without a
			// controller are skipped.
			item.ItemCtrl.CheckVisible();
		}
	}

	#endregion


	#region ITimeChangeHandler

	public void TimeChange(MainSystem.TimeZone zone)
	{
		// A change of time only marks the topic cache stale; the next WillCreateTopic call
		// recomputes it.
		_IsRequestRefresh = true;
	}

	#endregion ITimeChangeHandler
}
