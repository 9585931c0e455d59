/*
 * Drives a Unity UI header that shows either a time display or a category title, optionally with a
 * single tab, and turns a frame image on or off to match. Child parts are looked up by name the
 * first time Init runs, and a flag keeps later calls from repeating the lookups. Every public
 * method that shows or hides a part calls Init first, so it works even before Start has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISabotOsHeader : UIMonoBehaviour 
{
    private UISaboHeaderTab         _Tab;

    public UISaboHeaderTab Tab { get { return _Tab; } }

    private UIHeaderTime            _TimeZone;

    public UIHeaderTime TimeZone { get { return _TimeZone; } }
    
    private CategoryName            _CategoryName;

    private Image                   _ImageFrame;

    /// <summary>
    /// Becomes true at the end of Init, after which Init returns immediately.
    /// </summary>
    private bool _IsInitEnd;

    #region MonoBehaviour functions

    private void Start()
    {
        Init();
    }

    #endregion MonoBehaviour functions

    /// <summary>
    /// Only activates this GameObject; Close hides the parts but never deactivates it.
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void OpenTimeZone()
    {
        Init();
        _TimeZone.Open();
        Tab.Close();
        _CategoryName.Close();
        _ImageFrame.enabled = true;
    }

    public void OpenCategoryName(string name, bool isRectangle)
    {
        Init();
        _TimeZone.Close();
        Tab.Close();
        _CategoryName.Open(name, isRectangle);
        // The category background and this frame are exclusive: isRectangle true shows the
        // background and hides the frame, and false does the reverse.
        _ImageFrame.enabled = !isRectangle;
    }

    public void OpenTimeZoneAndOneTab(string oneTabName)
    {
        Init();
        _TimeZone.Open();
        Tab.Open();
        Tab.ClearAndCreatePanel(oneTabName);
        _CategoryName.Close();
        _ImageFrame.enabled = true;
    }

    public void OpenCategoryNameAndOneTab(string categoryName, string oneTabName)
    {
        Init();
        _TimeZone.Close();
        Tab.Open();
        Tab.ClearAndCreatePanel(oneTabName);
        _CategoryName.Open(categoryName, false);
        _ImageFrame.enabled = true;
    }

    public void Close()
    {
        Init();
        _TimeZone.Close();
        Tab.Close();
        _CategoryName.Close();
        _ImageFrame.enabled = false;
    }

    private void Init()
    {
        if (_IsInitEnd)
        {
            return;
        }

        // The tab and the time display start closed, so nothing appears until one of the Open
        // methods runs.
        _Tab = this.GetDeepChildComponent<UISaboHeaderTab>("Tab_00");
        _Tab.Close();
        _TimeZone = this.GetDeepChildComponent<UIHeaderTime>("Time_mask");
        _TimeZone.Close();
        _ImageFrame = this.GetDeepChildComponent<Image>("ImageFrame_T");

        var go = this.GetDeepChildObject("CategoryName");
        _CategoryName = new CategoryName(go);
        _CategoryName.Close();

        _IsInitEnd = true;
    }

    /// <summary>
    /// Wraps the CategoryName child object, setting its label and showing or hiding it as a whole.
    /// </summary>
    class CategoryName 
    {
        private GameObject _Obj;

        private Text _Text;

        private Image _BgImage;

        public CategoryName(GameObject obj)
        {
            _Obj = obj;
            _Text = obj.GetDeepChildComponent<Text>("Text");
            _BgImage = obj.GetDeepChildComponent<Image>("Header");
        }

        public void Open(string categoryName, bool isRectangle)
        {
            _Text.text = categoryName;
            _Obj.SetActive(true);
            _BgImage.enabled = isRectangle;
        }

        public void Close()
        {
            _Obj.SetActive(false);
        }
    }
}
