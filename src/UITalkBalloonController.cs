/*
 * A singleton that spawns talk balloons from a cached prefab. There is one balloon per gift-item
 * topic, kept in a list, and a single HisMuttered balloon that replaces any earlier one with a
 * different topic. No balloon is created during a scenario or balloon event. BalloonDrawUpdate
 * passes the current camera bit and camera to every balloon; it runs after each creation and on
 * SceneStart and SceneEnd.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UITalkBalloonController : Singleton<UITalkBalloonController>, ISceneEventHandler
{
	public const string IconResourcePath = @"Prefabs/UI/talkBtnCtrl";
	public const string HisMutteredObjectName = "HisMuttered";

	private UITalkBalloon _CreatedBalloonByHisMuttered;
	private List<UITalkBalloon> _CreatedBalloonByGiftItemList = new List<UITalkBalloon>();

	private EventCamera _EventCamera;

	// ------------------------------------------------------------

	private GameObject _IconPrefabCache;

	void Awake()
	{
		// Any instance other than the registered singleton destroys its own object and skips
		// setup.
		if( this != Singleton<UITalkBalloonController>.Ins )
		{
			Destroy( this.gameObject );
			return;
		}

		_EventCamera = Singleton<CameraChanger>.Ins.GetComponent< EventCamera >();


		// The prefab is loaded once and reused for every balloon.
		_IconPrefabCache = AB.AssetBundleManager.LoadAsset( IconResourcePath ) as GameObject;
	}

	// ------------------------------------------------------------

	public void BalloonDrawUpdate()
	{
		uint cameraBit = ( uint )Singleton<CameraChanger>.Ins.CurrentCamera;
		Camera currentCamera = Singleton<CameraChanger>.Ins.GetCurrentCamera();

		foreach( UITalkBalloon balloon in _CreatedBalloonByGiftItemList )
		{
			balloon.OnCameraChange( cameraBit, currentCamera );
		}

		if( _CreatedBalloonByHisMuttered == null ) { return; }

		_CreatedBalloonByHisMuttered.OnCameraChange( cameraBit, currentCamera );
	}

	// ------------------------------------------------------------

	// アイテムの追加時話題生成
	public void CreateTalkBalloonByGiftItem( RoomObject.ObjData item, MonitoringObjectList.ObjectData data )
	{
		if( IsNewCreate() == false )
		{
			return;
		}

		// A topic that already has a gift balloon is not created again.
		if( _CreatedBalloonByGiftItemList.Exists( ( e ) => e.TopicID == data.TopicID ) )
		{
			return;
		}

		// The object takes the item's name, and UITalkBalloon.OnTap later passes that name to
		// GetTopic.
		GameObject _Instance = _IconPrefabCache.CreateChild( this.transform, item.Name );
		UITalkBalloon uITalkBalloon = _Instance.GetComponent< UITalkBalloon >();

		uITalkBalloon.SetDataID( data.TopicID, data.TopicGetTweet );

		// When TPos is null, the balloon gets no source and keeps the item's position from
		// creation time.
		uITalkBalloon.SetDataPos( item.TPos, GetTopicPosition( item ) );
		uITalkBalloon.SetDataFlag( data.CameraFlag );

		_CreatedBalloonByGiftItemList.Add( uITalkBalloon );

		// Pushes the current camera at once, so the new balloon's visibility and screen position
		// are set.
		BalloonDrawUpdate();
	}

	// 「聞こえた」選択時話題生成
	public void CreateTalkBalloonByHisMuttered( string topicID, string PLReactionID )
	{
		if ( IsNewCreate() == false )
		{ 
			return; 
		}
		// すでに同じIDの話題が存在していたら生成しない
		if ( _CreatedBalloonByHisMuttered != null )
		{
			// The same topic keeps the existing balloon. A different topic removes the old one
			// before creating the new one.
			if ( _CreatedBalloonByHisMuttered.TopicID == topicID )
			{
				return; 
			}
			else
			{
				// 古いのを削除
				RemoveBalloon( _CreatedBalloonByHisMuttered.TopicID );
			}
		}

		GameObject _Instance = _IconPrefabCache.CreateChild( this.transform, HisMutteredObjectName );
		_CreatedBalloonByHisMuttered = _Instance.GetComponent< UITalkBalloon >();

		_CreatedBalloonByHisMuttered.SetDataID(topicID , PLReactionID);
		_CreatedBalloonByHisMuttered.SetHisMuttered(true);

		BalloonDrawUpdate();
	}

	// 話題を消すのに使う
	public void RemoveBalloon( string topicID )
	{
		// An ID without a value is ignored.
		if ( topicID.HasValue() == false )
		{
			return;
		}

		// 「聞こえた」選択で生成した外部発話の話題だったら
		if ( _CreatedBalloonByHisMuttered != null && _CreatedBalloonByHisMuttered.TopicID == topicID )
		{
			Destroy( _CreatedBalloonByHisMuttered.gameObject);
			return;
		}

		// 指定IDの話題がアイテムで生成されたものだったら
		if ( _CreatedBalloonByGiftItemList.Exists( ( e ) => e.TopicID == topicID ) )
		{
			UITalkBalloon giftBalloon = _CreatedBalloonByGiftItemList.Find( ( e ) => e.TopicID == topicID );
			_CreatedBalloonByGiftItemList.Remove(giftBalloon);
			Destroy( giftBalloon.gameObject );
		}
	}

	public bool HasTopicIcon()
	{
		// Counts only gift-item balloons; the HisMuttered balloon is not included.
		return !Deque.isEmpty( _CreatedBalloonByGiftItemList );
	}

	// ------------------------------------------------------------

	private Vector3 GetTopicPosition( RoomObject.ObjData item )
	{
		if ( item.TPos == null )
		{
			return item.ItemCtrl.transform.position;
		}

		return item.TPos.CreatePosition;
	}

	private bool IsNewCreate()
	{
		if( Singleton<MonitoringSystem>.Ins.IsScenarioEvent() ) { return false; }
		if( Singleton<MonitoringSystem>.Ins.IsBalloonEvent() )  { return false; }

		return true;
	}

	// --

	public void SceneStart()
	{
		this.BalloonDrawUpdate();
	}
	public void SceneEnd()
	{
		this.BalloonDrawUpdate();
	}
}
