/*
 * Activates at most one of four child cameras, three normal monitoring cameras and one event
 * camera, chosen by _CurrentCamera. Change is the entry point for switching: it is ignored in lock
 * mode, remembers the last normal camera, reactivates the cameras through Refresh, then updates
 * the room and talk balloon singletons. ChangeNormalCamera uses the remembered camera to leave the
 * event camera. It runs in edit mode, where OnValidate refreshes after Inspector edits.
 */
using UnityEngine;


/// <summary>
/// ノーマルカメラ制御
/// </summary>
[ExecuteInEditMode]
public class CameraChanger : Singleton<CameraChanger> 
{
	[SerializeField]
    private MonitoringCameraType _CurrentCamera = MonitoringCameraType.None;

	private Camera _CameraA;
	private Camera _CameraB;
	private Camera _CameraC;
	private Camera _CameraEvent;

	/// <summary>
	/// Holds the last normal camera before the event camera took over, and is reset to None once
	/// ChangeNormalCamera has used it.
	/// </summary>
	private MonitoringCameraType _BeforeNormalCamera = MonitoringCameraType.None ;

	public EventCamera EventCameraInstance;

	public MonitoringCameraType CurrentCamera
	{
		get { return _CurrentCamera ; }
		private set { _CurrentCamera = value ; }
	}

	public bool IsCameraLockMode { get; private set ; }

	/// <summary>
	/// The values are single bits, but the code only compares them with ==, so one camera is
	/// current at a time, and None deactivates all four.
	/// </summary>
	public enum MonitoringCameraType
	{
		None = 0,
		CameraA = 1 << 0 ,
		CameraB = 1 << 1 ,
		CameraC = 1 << 2 ,
		CameraEvent = 1 << 3,
	}

	void Awake()
	{
		// Re-running Awake, as Refresh does, also clears the lock and switches back to CameraA.
		IsCameraLockMode = false ;
		
		_CameraA = transform.FindChild( "MainCameraA" ).GetComponent<Camera>();
		_CameraB = transform.FindChild( "MainCameraB" ).GetComponent<Camera>();
		_CameraC = transform.FindChild( "MainCameraC" ).GetComponent<Camera>();
		_CameraEvent = transform.FindChild( "EventCamera" ).GetComponent<Camera>();

		EventCameraInstance = GetComponent<EventCamera>();

		Change( CameraChanger.MonitoringCameraType.CameraA );
	}

	void OnValidate()
	{
		Refresh();
	}

    public void SetCameraLock(bool isLock)
    {
		IsCameraLockMode = isLock ;
    }

    /// <summary>
	/// カメラ切替え
    /// </summary>
    public void Change( MonitoringCameraType monitoringCameraType )
    {
		// カメラロックの場合は切り替えしない
		if ( IsCameraLockMode)
		{
			return ;
		}

		//切替前に切替前のカメラを登録
		ResisterBeforeCameraType( monitoringCameraType );

        _CurrentCamera = monitoringCameraType;
        Refresh();
		OnCameraChange();
    }

	/// <summary>
	/// ノーマルカメラ切替え
	/// 
	/// イベントカメラ中に呼ぶと、内部で保持していた直前のノーマルカメラに戻る
	/// </summary>
	public void ChangeNormalCamera()
	{
		// Does nothing unless the event camera is current and a normal camera was remembered. For
		// example, A then event then ChangeNormalCamera returns to A, and a second call stops
		// because the event camera is no longer current.
		if ( !IsEventCamera() )
		{
			return ;
		}

		if ( !CanBeforeReturn() )
		{
			return ;
		}

		Change( _BeforeNormalCamera );

		_BeforeNormalCamera = MonitoringCameraType.None ;
    }

	public Camera GetCurrentCamera()
    {
		switch ( _CurrentCamera )
		{
			case MonitoringCameraType.CameraA: return _CameraA ;
			case MonitoringCameraType.CameraB: return _CameraB ;
			case MonitoringCameraType.CameraC: return _CameraC ;
			case MonitoringCameraType.CameraEvent: return _CameraEvent ;
		}

		return null ;
    }

	public bool IsEventCamera()
	{
		return _CurrentCamera == MonitoringCameraType.CameraEvent ;
	}


	private void ResisterBeforeCameraType( MonitoringCameraType monitoringCameraType )
	{
		//今のカメラがイベントカメラだったら登録しない
		if ( this._CurrentCamera == MonitoringCameraType.CameraEvent )
		{
			return ;
		}

		this._BeforeNormalCamera = this._CurrentCamera ;
	}


	/// <summary>
	/// カメラ更新
	/// </summary>
	private void Refresh()
	{
		// A missing camera reference re-runs Awake, which finds the cameras and, through Change,
		// makes CameraA current before the lines below apply it.
		if ( IsCameraNull() )
		{
			Awake() ;
		}

		_CameraA.gameObject.SetActive( _CurrentCamera == MonitoringCameraType.CameraA );
		_CameraB.gameObject.SetActive( _CurrentCamera == MonitoringCameraType.CameraB );
		_CameraC.gameObject.SetActive( _CurrentCamera == MonitoringCameraType.CameraC );
		_CameraEvent.gameObject.SetActive( _CurrentCamera == MonitoringCameraType.CameraEvent );
	}

	/// <summary>
	/// カメラがnullか
	/// </summary>
	private bool IsCameraNull()
	{
		if ( _CameraA == null )
		{
			return true ;
		}

		if ( _CameraB == null )
		{
			return true ;
		}

		if ( _CameraC == null )
		{
			return true ;
		}

		if ( _CameraEvent == null )
		{
			return true ;
		}

		return false ;
	}

	/// <summary>
	/// 戻り先が設定されているか
	/// </summary>
	private bool CanBeforeReturn()
	{
		if ( _BeforeNormalCamera == MonitoringCameraType.CameraA )
		{
			return true ;
		}

		if ( _BeforeNormalCamera == MonitoringCameraType.CameraB )
		{
			return true ;
		}

		if ( _BeforeNormalCamera == MonitoringCameraType.CameraC )
		{
			return true ;
		}

		return false ;
	}

	/// <summary>
	/// カメラ切り替え時にRoomObjectを見てあげる
	/// </summary>
	private void OnCameraChange()
	{
		// Without a RoomObject neither the room nor the talk balloons are updated, and the balloon
		// update also needs its own singleton to exist.
		if ( Singleton<RoomObject>.Ins == null )
		{
			return ;
		}
		
		Singleton<RoomObject>.Ins.SetObjectUpdate() ;
		Singleton<RoomObject>.Ins.ExecChangeRequest( true );
		Singleton<RoomObject>.Ins.CheckCreateTopic();

		//統合対応暫定処置
		if ( Singleton<UITalkBalloonController>.Ins == null )
		{
			return ;
		}

		Singleton<UITalkBalloonController>.Ins.BalloonDrawUpdate() ;
	}

}
