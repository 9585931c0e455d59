/*
 * A tappable screen icon that follows a world position and shows only when the camera and the
 * event state allow. The controller fills it through SetDataID, SetDataPos and SetDataFlag, and
 * pushes camera changes through OnCameraChange. Each frame, Update recomputes visibility,
 * refreshes the world position from the source object or the player joint, and projects it to the
 * screen. A tap reports the topic to MonitoringSystem and asks the controller to remove the
 * balloon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UITalkBalloon : MonoBehaviour
{
    private string _TopicID;
    private string _PLReactionTextID;
    private TopicPosition _CreatingSource;

    private Vector3 _WorldPosition;
    /// <summary>
    /// Bitmask of the cameras that show this balloon; it is ANDed with the current camera bit.
    /// </summary>
    private uint    _VisibleFlags;

    //------------------------
    private Button _Button;
    private Transform _Transform;
    private Camera _CurrentCamera;

    /// <summary>
    /// Starts true, so the balloon counts as camera-visible until the first OnCameraChange.
    /// </summary>
    private bool _IsVisibleAtCamera = true;
    private bool _IsVisibleAtEvent;

    private Image _Image;
    private string SpriteName;
    private bool IsHisMuttered = false;


    void Awake()
    {
        _Transform = transform;

        //----
        _Button = _Transform.GetComponent< Button >();
        _Button.onClick.AddListener( this.OnTap );

        _Image = GetComponent<Image>();
    }

    void Update()
    {
        // When VisibleUpdate deactivates the object, Unity stops calling Update; it shows again
        // only through OnCameraChange, which calls VisibleUpdate.
        VisibleUpdate();

        SyncTopicPosition();

        UpdatePosition();
    }

    public void SetDataID(string topicID , string reactionTextID)
    {
        _TopicID = topicID;
        _PLReactionTextID = reactionTextID;

        SetTopicIcon();
    }

    public void SetDataPos(TopicPosition creatingSource, Vector3 worldPosition)
    {
        _CreatingSource = creatingSource;
        _WorldPosition = worldPosition;
    }

    public void SetDataFlag(uint visibleFlag)
    {
        _VisibleFlags = visibleFlag;
    }

    public void OnCameraChange( uint currentCameraBit, Camera currentCamera )
    {
        _CurrentCamera = currentCamera;
        _IsVisibleAtCamera = IsVisibleCheck( currentCameraBit );

        VisibleUpdate();
    }

    public string TopicID { get { return _TopicID; } }

    public void SetHisMuttered(bool isMuttered)
    {
        IsHisMuttered = isMuttered;
    }

    private void OnTap()
    {
        // GetTopic runs first, because RemoveBalloon destroys this balloon's object.
        Singleton<MonitoringSystem>.Ins.GetTopic(this.gameObject.name, TopicID, _PLReactionTextID);
        Singleton<UITalkBalloonController>.Ins.RemoveBalloon(TopicID);
    }

    private void UpdatePosition()
    {
        if ( _IsVisibleAtCamera == false )
        {
            return;
        }

        if (_CurrentCamera == null)
        {
            return;
        }

        Vector3 pos = _CurrentCamera.WorldToScreenPoint( _WorldPosition );
        _Transform.position = pos;
    }

    private void SyncTopicPosition()
    {
        // With a source object, the position follows its CreatePosition, and the icon is hidden
        // while the source is inactive.
        if (_CreatingSource != null)
        { 
            _WorldPosition = _CreatingSource.CreatePosition;
            _Image.enabled = _CreatingSource.gameObject.activeSelf;
        }
        // A HisMuttered balloon tracks the player's joint and overrides any source position.
        if(IsHisMuttered)
        {
            _WorldPosition = this.GetPlayerBalloonPosition();
        }
    }

    private bool IsVisibleCheck( uint cameraBitFlag )
    {
        // A HisMuttered balloon is always camera-visible, even under the event camera and whatever
        // the flags.
        if(IsHisMuttered)
        {
            return true;
        }
        
        if ( Singleton<CameraChanger>.Ins.IsEventCamera() ) { return false; }

        // Example: flags 0b0101 with camera bit 0b0100 give visible, while camera bit 0b0010 gives
        // hidden.
        if ((_VisibleFlags & cameraBitFlag) == 0)
        {
            return false;
        }

        return true;
    }

    private Vector3 GetPlayerBalloonPosition()
    {
        ModelJointData jointdata = Singleton<MonitoringSystem>.Ins.MonitorPlayer.GetComponent<ModelJointData>();
        Transform target = jointdata.getJoint("_j004");
        // Places the balloon 0.35 units above the joint.
        return target.position + (Vector3.up * 0.35f);
    }

    private void SetTopicIcon()
    {
        var data = Singleton<TopicMan>.Ins.GetTopicData(TopicID);
        SpriteName = ToSpriteName(data.Type);
        
        _Image.sprite = ResourceManager.GetSprite(SpriteName);
        
    }

    private string ToSpriteName( TopicMan.Type t )
    {
        switch( t )
        {
            case TopicMan.Type.Key: return "T_CommentKey";
            case TopicMan.Type.Unique: return "T_CommentKobetsu";
            case TopicMan.Type.Monitor: return "T_CommentQuest";
        }
        // An unexpected type logs a warning and falls back to the same sprite as Unique.
        Debug.LogWarning( @"話題種別が想定外です {0} {1}".Formats( t.ToString(), this.TopicID ) );
        return "T_CommentKobetsu";
    }

    // ----------------------

    private void VisibleUpdate()
    {
        _IsVisibleAtEvent = GetVisibleAtEvent();

        bool isVisible = _IsVisibleAtEvent && _IsVisibleAtCamera;

        // SetActive is called only when the visibility actually changes.
        if ( gameObject.activeSelf == isVisible )
        {
            return;
        }

        gameObject.SetActive( isVisible );
    }


    // ----------------------

    private bool GetVisibleAtEvent()
    {
        if( Singleton<MonitoringSystem>.Ins.IsScenarioEvent() ) { return false; }
        if( Singleton<MonitoringSystem>.Ins.IsBalloonEvent() )  { return false; }

        return true;
    }

}
