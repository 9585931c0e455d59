/*
 * Keeps one main menu button's look in step with its State and badge. Each frame, Update compares
 * State and the badge with the last applied values and redraws on any change. BadgeUpdate then
 * works out the badge again from two flag callbacks. Owners set it up with SetButtonAction and the
 * flag setters, and then move it between states with Reset, UnUse or CheckAndLock.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MainMenuButton : MonoBehaviour
{
    public enum State
    {
        _Invalid,
        Normal,
        Lock,
        UnUse,
    }

    /// <summary>
    /// Starts as _Invalid, the enum's zero value, until Reset, UnUse or CheckAndLock sets it. That
    /// differs from _OldState's Normal, so the first Update redraws.
    /// </summary>
    public State _State { get; set; }

    public enum BadgeType
    {
        _Invalid = -1,
        None,
        New,
        Scenario,
        Etc,
    }
    /// <summary>
    /// Starts as None, because None is the zero value here and _Invalid is -1.
    /// </summary>
    public BadgeType _InfoIcon { get; set; }

    private MainMenuSystem.Menu _Type;
    private State _OldState = State.Normal;
    private BadgeType _OldInfoIcon = BadgeType.None;
    private List<GameObject> _BadgeList = new List<GameObject>();

    private Button _Button;
    private Text _Text;
    private Image _IconImage;

    /// <summary>
    /// Both callbacks report false until replaced, so by default no Etc or Scenario badge appears.
    /// </summary>
    private System.Func<bool> _IsEtcFunc = () => false;
    private System.Func<bool> _IsScenarioFunc = () => false;
    private bool _IsPriorityScenario;
    
    void Awake()
    {
        _Text = transform.FindChild("Text").GetComponent<Text>();
        _IconImage = transform.FindChild("Image00").GetComponent<Image>();
        _Button = GetComponent<Button>();

        var badgeFolder = transform.FindChild("Badge");
        // Collects every child of Badge in order. ChangeApply later finds the one to show by name.
        for( int i = 0 ; i < badgeFolder.childCount ; ++i )
            _BadgeList.Add(badgeFolder.GetChild(i).gameObject);
        
        // The initial apply runs with _State still _Invalid, which matches no case in ChangeApply,
        // so only the badges are hidden.
        ChangeApply();
    }

    void Update()
    {
        if (_InfoIcon != _OldInfoIcon || _State != _OldState)
        {
            _OldInfoIcon = _InfoIcon;
            _OldState = _State;
            ChangeApply();
        }

        // Runs after the comparison, so a badge worked out here is drawn on the next frame's
        // Update.
        BadgeUpdate();
    }

    void BadgeUpdate()
    {
        //もしロック状態だったら、バッヂに何も入れない
        if (_State == State.Lock)
        {
            _InfoIcon = BadgeType.None;
            return;
        }

        // The priority flag decides which callback is checked first when both report true. For
        // example, with both true and priority set, the badge is Scenario; without priority it is
        // Etc.
        if (_IsPriorityScenario)
        {
            if (SetScenarioIfIsScenario()) return;
            if (SetEtcIfIsEtc()) return;
            _InfoIcon = BadgeType.None;
        }
        else
        {
            if (SetEtcIfIsEtc()) return;
            if (SetScenarioIfIsScenario()) return;
            _InfoIcon = BadgeType.None;
        }
    }

    bool SetEtcIfIsEtc()
    {
        if (_IsEtcFunc())
        {
            _InfoIcon = BadgeType.Etc;
            return true;
        }
        return false;
    }

    bool SetScenarioIfIsScenario()
    {
        if (_IsScenarioFunc())
        {
            _InfoIcon = BadgeType.Scenario;
            return true;
        }
        return false;
    }

    public void SetButtonAction(MainMenuSystem.Menu type, System.Action action, bool isPriorityScenario = false )
    {
        this._Type = type;
        this._IsPriorityScenario = isPriorityScenario;

        _Button = GetComponent<Button>();
        // Each call adds a further listener rather than replacing earlier ones.
        _Button.onClick.AddListener
        (
            () =>
            {
                // Clicks are ignored while SceneMan reports a scene change, and no sound is
                // played.
                if (Singleton<SceneMan>.Ins.IsSceneChange) return;
                SoundMan.RequestSE((int)SoundDefine.SEList.UI_MENUBEEP);
                action();
            }
        );
    }

    public void SetEtcFlagFunc( System.Func<bool> func )
    {
        this._IsEtcFunc = func;
    }

    public void SetScenarioFlagFunc( System.Func<bool> func )
    {
        this._IsScenarioFunc = func;
    }

    public void Reset()
    {
        _State = State.Normal;
        _InfoIcon = BadgeType.None;
    }

    public void UnUse()
    {
        _State = State.UnUse;
        _InfoIcon = BadgeType.None;
    }

    public void CheckAndLock()
    {
        var funcState = ToMenuFuncState(_Type);
        // Only ever moves to Lock, and unlocking goes through Reset. The badge is cleared at once,
        // not on the next frame.
        if ( Singleton<MenuFuncMan>.Ins.MenuFuncFlags[(int)funcState] == MenuFuncMan.FuncState.Locked )
        {
            _State = State.Lock;
            BadgeUpdate();
        }
    }
    
    void ChangeApply()
    {
        // Normal gives an interactable button with its text. Lock disables it, swaps in the lock
        // sprite and hides the text. UnUse disables it but keeps the text. _Invalid changes
        // nothing.
        switch (_State)
        {
        case State.Normal:
            SetButton(true, false, true);
            break;
        case State.Lock:
            SetButton(false, true, false);
            break;
        case State.UnUse:
            SetButton(false, false, true);
            break;
        }

        //バッヂ画像をすべて消す
        _BadgeList.ForEach(item => item.SetActive(false));

        //通常状態だったらバッヂを写す
        if (_State == State.Normal
        &&  _InfoIcon != BadgeType.None)
        {
            // New maps to Badge01, Scenario to Badge00 and Etc to Badge02.
            string findName = 
                _InfoIcon == BadgeType.New ? "Badge01" :
                _InfoIcon == BadgeType.Scenario ? "Badge00" :
                _InfoIcon == BadgeType.Etc ? "Badge02" : string.Empty;

            var badge = _BadgeList.Find(o => o.name == findName);
            badge.SetActive(true);
        }
    }

    void SetButton(bool interactable, bool isLockSprite, bool isText)
    {
        _Button.interactable = interactable;
        _IconImage.overrideSprite = isLockSprite ? ResourceManager.GetSprite("T_MenuRock") : null;
        _Text.enabled = isText;
    }

    MenuFuncMan.MenuFunction ToMenuFuncState(MainMenuSystem.Menu menu)
    {
        switch (menu)
        {
        case MainMenuSystem.Menu.Monitoring : return MenuFuncMan.MenuFunction.Monitor;
        case MainMenuSystem.Menu.Messenger : return MenuFuncMan.MenuFunction.Message;
        case MainMenuSystem.Menu.AdventureMap : return MenuFuncMan.MenuFunction.Adventure;
        case MainMenuSystem.Menu.TimeWarp : return MenuFuncMan.MenuFunction.TimeNoGift;
        case MainMenuSystem.Menu.Visitation : return MenuFuncMan.MenuFunction.Visit;
        case MainMenuSystem.Menu.Dream : return MenuFuncMan.MenuFunction.Dream;
        }
        // Menus without a case fall back to Monitor's lock flag.
        return MenuFuncMan.MenuFunction.Monitor;
    }
}
