/*
 * Drives a map location icon used in two modes. Setup with a location and callback makes it a
 * clickable event location with a button, status and new badges and an Animator. The parameterless
 * Setup binds only the map texture and status images for the endless labyrinth view. Open,
 * NewOpen, UnUsed and SetInteractable rely on the first Setup, while SetIconAndEventIcon fills the
 * map texture and so relies on the second. Event status is looked up from UIMan by the stored
 * location.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMapICon : UIMonoBehaviour
{
    UIButton _Button;
    Image _MapIconImage;
    Image _EventIconImage;
    Image _NewIconImage;
    UIDef.Location _Location;
    Animator _animator;

    public UIDef.Location Location {
        get { return _Location; }
    }

    /// <summary>
    /// イベント場所として使われている時
    /// </summary>
    public void Setup(UIDef.Location location, Action<UIDef.Location> action)
    {
        _Location = location;


        _Button = this.AddComponent<UIButton>();
        // The lambda reads _Location at click time, so a later SetIconAndEventIcon changes the
        // location the callback receives.
        _Button.SetupAction(() => { action.Invoke(_Location); });

        _EventIconImage = this.GetDeepChildComponent<Image>("Status");
        _NewIconImage = this.GetDeepChildComponent<Image>("LockorNew");

        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// 無限迷宮で使われる時
    /// </summary>
    public void Setup()
    {
        _MapIconImage = this.GetDeepChildComponent<Image>("MapTexture");
        _EventIconImage = this.GetDeepChildComponent<Image>("Status");

    }


    /// <summary>
    /// 外部から開く
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);

        // Play runs only when the IsName check fails, restarting Normal from time zero; otherwise
        // the running state is left alone.
        if (_animator.IsName("Normal") == false)
        {
            _animator.Play("Normal", 0, 0.0f);
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void NewOpen()
    {
        gameObject.SetActive(true);
        if (_animator.IsName("Open") == false)
        {
            _animator.Play("Open");
        }
    }

    public void UnUsed()
    {
        gameObject.SetActive(true);
        if (_animator.IsName("Disabled") == false)
        {
            _animator.Play("Disabled", 0, 0.0f);
        }
    }

    /// <summary>
    /// マップアイコンとイベントアイコンをセットする
    /// </summary>
    public void SetIconAndEventIcon(UIDef.Location location)
    {
        _Location = location;
        SetMapIcon(location);
        SetEventIconSelf();
        SetNewIcon(isNew: false);
    }

    /// <summary>
    /// イベントアイコンをセットする
    /// </summary>
    public void SetEventIcon(bool isMainEvent, bool isSubEvent)
    {
        // Main event wins when both flags are set; with neither, the status image is hidden.
        if (isMainEvent)
        {
            _EventIconImage.sprite = ResourceManager.GetSprite("T_Mapparts_status00");
            _EventIconImage.enabled = true;
        }
        else if (isSubEvent)
        {
            _EventIconImage.sprite = ResourceManager.GetSprite("T_Mapparts_status01");
            _EventIconImage.enabled = true;
        }
        else
        {
            _EventIconImage.enabled = false;
        }
    }

    public void SetNewIcon(bool isNew)
    {
        // The parameterless Setup never assigns this image, so in that mode the call does nothing.
        if (_NewIconImage == null)
        {
            return;
        }

        _NewIconImage.enabled = isNew;
    }

    public bool isEndOpenAnim()
    {
        // Uses the same Normal check as Open.
        return _animator.IsName("Normal");
    }

    public void SetInteractable(bool flag)
    {
        _Button.SetInteractive(flag);
    }

    void SetMapIcon(UIDef.Location location)
    {
        var spriteName = GetSpriteName(location);
        _MapIconImage.sprite = ResourceManager.GetSprite(spriteName);
    }

    string GetSpriteName(UIDef.Location location)
    {
        var number = (int)location;
        // Pads to two digits: location value 3 gives T_Mapicon03, and 12 gives T_Mapicon12.
        return "T_Mapicon" + number.ToString("00");
    }

    void SetEventIconSelf()
    {
        var isMainEvent = UIMan.IsMainEvent(Location);
        var isSubEvent = UIMan.IsSubEvent(Location);
        SetEventIcon(isMainEvent, isSubEvent);
    }
}
