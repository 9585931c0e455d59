/*
 * Owns three UIMntTextWindow children, one for each WindowType. In Awake it finds each one by
 * child name, activates it if it is inactive, and initialises it with its type. SetTextArea and
 * TextCancel route a call to the window of the given type, and IsHisTweetActive reports whether
 * the HisTweet window is out of its Hide state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIMntTextWindowController : UIMonoBehaviour
{
    /// <summary>
    /// The window reads this type: HisTweet advances on a timer and voice with no speaker label or
    /// back panel, PLTweet plays no voice, and Event writes to the backlog.
    /// </summary>
    public enum WindowType
    {
        HisTweet,
        PLTweet,
        Event,
    }

    private UIMntTextWindow _HisTextWindow;
    private UIMntTextWindow _PLTextWindow;
    private UIMntTextWindow _EventTextWindow;

    private void Awake()
    {
        SetupUIMntTextWindow();
    }

    public void SetTextArea( WindowType windowType, MonitoringExcelData.TextType textType, string textGroup, Action endFunction = null )
    {
        switch( windowType )
        {
        case WindowType.HisTweet:
            _HisTextWindow.SetText( textType, textGroup, endFunction );
            break;
        case WindowType.PLTweet:
            _PLTextWindow.SetText( textType, textGroup, endFunction );
            break;
        case WindowType.Event:
            _EventTextWindow.SetText( textType, textGroup, endFunction );
            break;
        }
    }

    /// <summary>
    /// With the default false, the window hides without running its end callback.
    /// </summary>
    public void TextCancel( WindowType windowType, bool invokeMethod = false )
    {
        switch( windowType )
        {
        case WindowType.HisTweet:
            _HisTextWindow.TextCansel( invokeMethod );
            break;
        case WindowType.PLTweet:
            _PLTextWindow.TextCansel( invokeMethod );
            break;
        case WindowType.Event:
            _EventTextWindow.TextCansel( invokeMethod );
            break;
        }
    }

    public bool IsHisTweetActive()
    {
        return _HisTextWindow.IsDiplaying();
    }
    //------------------------------------------------

    private void SetupUIMntTextWindow()
    {
        SetUpHisTextWindow();
        SetUpPLTextWindow();
        SetUpEventTextWindow();
    }

    private void SetUpHisTextWindow()
    {
        _HisTextWindow = transform.FindChild("TextAreaPanel").GetComponent<UIMntTextWindow>();
        // Unity runs a component's Awake when its object becomes active, so activating the window
        // first sets up its state machine before WindowInit names it.
        if (!_HisTextWindow.gameObject.activeSelf)
        {
            _HisTextWindow.gameObject.SetActive(true);
        }

        _HisTextWindow.WindowInit(WindowType.HisTweet);
    }

    private void SetUpPLTextWindow()
    {
        _PLTextWindow = transform.FindChild("PLTextArea").GetComponent<UIMntTextWindow>();
        if (!_PLTextWindow.gameObject.activeSelf)
        {
            _PLTextWindow.gameObject.SetActive(true);
        }

        _PLTextWindow.WindowInit(WindowType.PLTweet );
    }

    private void SetUpEventTextWindow()
    {
        _EventTextWindow = transform.FindChild("EventTextArea").GetComponent<UIMntTextWindow>();
        if (!_EventTextWindow.gameObject.activeSelf)
        {
            _EventTextWindow.gameObject.SetActive(true);
        }

        _EventTextWindow.WindowInit(WindowType.Event );
    }
}
