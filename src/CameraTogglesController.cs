/*
 * Binds three UI toggles to CameraChanger's three normal cameras. Start finds each toggle by its
 * child path and wires it to OnTogglePressed, and Update re-syncs every toggle's on state from the
 * current camera each frame.
 */
using UnityEngine;

public class CameraTogglesController : UIMonoBehaviour
{

	private UIToggle _ToggleA;
	private UIToggle _ToggleB;
	private UIToggle _ToggleC;

	// Use this for initialization
	void Start()
	{
		SetupToggles();
	}

	// Update is called once per frame
	void Update()
	{
		UpdateToggle();
	}

	void UpdateToggle()
	{
		_ToggleA.SetOnOff( isToggleOn( CameraChanger.MonitoringCameraType.CameraA ) );
		_ToggleB.SetOnOff( isToggleOn( CameraChanger.MonitoringCameraType.CameraB ) );
		_ToggleC.SetOnOff( isToggleOn( CameraChanger.MonitoringCameraType.CameraC ) );
	}

	/// <summary>
	/// A toggle is on only for the current camera and never in lock mode, so all three show off
	/// while locked or while the event camera is current.
	/// </summary>
	bool isToggleOn( CameraChanger.MonitoringCameraType camaraType )
	{
		if ( Singleton<CameraChanger>.Ins.IsCameraLockMode )
		{
			return false ;
		}

		return Singleton<CameraChanger>.Ins.CurrentCamera == camaraType ;
	}

	private void SetupToggles()
	{
		SetupToggleA();
		SetupToggleB();
		SetupToggleC();
	}

	private void SetupToggleA()
	{
		_ToggleA = this.GetDeepChildComponent<UIToggle>( "Btn_Panel01/Btn01" );

		System.Action oAction = () => 
		{ 
			OnTogglePressed( CameraChanger.MonitoringCameraType.CameraA ); 
		};
		_ToggleA.SetupAction( oAction );
	}

	private void SetupToggleB()
	{
		_ToggleB = this.GetDeepChildComponent<UIToggle>( "Btn_Panel02/Btn02" );

		System.Action oAction = () => 
		{ 
			OnTogglePressed( CameraChanger.MonitoringCameraType.CameraB ); 
		};
		_ToggleB.SetupAction( oAction );
	}
	private void SetupToggleC()
	{
		_ToggleC = this.GetDeepChildComponent<UIToggle>( "Btn_Panel03/Btn03" );

		System.Action oAction = () => 
		{ 
			OnTogglePressed( CameraChanger.MonitoringCameraType.CameraC ); 
		};
		_ToggleC.SetupAction( oAction );
	}

	// Event after toggle is pressed.
	private void OnTogglePressed( CameraChanger.MonitoringCameraType cameraType )
	{
		// A press in lock mode is dropped before any sound plays; otherwise both sound effects are
		// requested and the switch goes through Change.
		if ( Singleton<CameraChanger>.Ins.IsCameraLockMode )
		{
			return ;
		}

		SoundMan.RequestSE( SoundDefine.SEList.UI_MONITOR_CAMERA ) ;
		SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP ) ;

		Singleton<CameraChanger>.Ins.Change( cameraType );
	}
}
