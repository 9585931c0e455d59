/*
 * Manages the twelve location icons of the map dialog. Setup attaches a UIMapICon to each named
 * child button and registers it with its location and the caller's callback. CheckNoticeAndExist
 * sets event markers, decides visibility through CheckExist and makes every icon tappable. The
 * tutorial path uses AllIconMask to clear markers and disable taps, and CheckIconTutorial to set
 * markers and enable at most one icon, chosen from the current tutorial ID. Visit state comes from
 * AdventureMan.AreaVisitNum, indexed by area.
 */
using UnityEngine;
using System.Collections.Generic;

// マップ開いたときに出るダイアログ
public class UIMapContent : UIMonoBehaviour
{
	/// <summary>
	/// Filled in Setup's order. OpenAreaIcon and IsEndOpenAnim index it by (int)location, so that
	/// order has to match the Location enum values.
	/// </summary>
	private List<UIMapICon> 	_IconList			= new List<UIMapICon>();

	/// <summary>
	/// Each call appends twelve more icons, so call it once before any other method.
	/// </summary>
	public void Setup( System.Action<UIDef.Location> action )
    {
        AddMapIcon( "Btn_MapIcon00", UIDef.Location.MyRoom____, action );
        AddMapIcon( "Btn_MapIcon01", UIDef.Location.Shop______, action );
        AddMapIcon( "Btn_MapIcon02", UIDef.Location.Park______, action );
        AddMapIcon( "Btn_MapIcon03", UIDef.Location.Cafe______, action );
        AddMapIcon( "Btn_MapIcon04", UIDef.Location.Cafeteria_, action );
        AddMapIcon( "Btn_MapIcon05", UIDef.Location.Farm______, action );
        AddMapIcon( "Btn_MapIcon06", UIDef.Location.Library___, action );
        AddMapIcon( "Btn_MapIcon07", UIDef.Location.LoadMaster, action );
        AddMapIcon( "Btn_MapIcon08", UIDef.Location.Beach_____, action );
        AddMapIcon( "Btn_MapIcon09", UIDef.Location.WoodArea__, action );
        AddMapIcon( "Btn_MapIcon10", UIDef.Location.Landfills_, action );
        AddMapIcon( "Btn_MapIcon11", UIDef.Location.WindCape__, action );
    }

	public void CheckNoticeAndExist()
	{
        // 全マップアイコンを調査する
        foreach( UIMapICon icon in _IconList )
        {
			// このアイコンがイベントか調べる
            bool isMainEvent = UIMan.IsMainEvent( icon.Location );
            // The main and sub event flags are passed separately, so the icon can show which kind
            // of event applies.
            bool isSubEvent  = UIMan.IsSubEvent ( icon.Location );

            // アイコンにイベントか通知かをセット
            icon.SetEventIcon( isMainEvent, isSubEvent );

            // イベントがある場合は、アイコンを見えるようにしておく
            bool isEvent = isSubEvent || isMainEvent;
            // Either kind of event counts, but only the WindCape branch of CheckExist uses this
            // flag.
            CheckExist( icon, isEvent );

            // タップ可能にする
            icon.SetInteractable( true );
        }
	}

	/// <summary>
	/// Every icon loses its event markers and taps. MyRoom and any area not in Lock state are
	/// marked UnUsed, and locked areas are closed.
	/// </summary>
	public void AllIconMask()
    {
        foreach( UIMapICon icon in _IconList )
        {
            icon.SetEventIcon( false, false );
            CheckExistTutorial(icon);
            icon.SetInteractable(false);
        }
    }

    /// <summary>
    /// Sets event markers on all icons but changes interactability only for the three listed
    /// tutorial steps.
    /// </summary>
    public void CheckIconTutorial()
    {
        // マップアイコンイベントアイコン追加
        foreach (UIMapICon icon in _IconList)
        {
            bool isMainEvent = UIMan.IsMainEvent(icon.Location);
            bool isSubEvent = UIMan.IsSubEvent(icon.Location);

            icon.SetEventIcon(isMainEvent, isSubEvent);
        }


        // Applies SubStringLast with 3 to the tutorial data ID and converts the result with ToInt.
        // A result of 101, 131 or 141 enables Cafe, Park or Shop respectively. Any other value
        // enables none.
        int id = StringExtensions.ToInt(StringExtensions.SubStringLast(TutorialController.Ins.TutorialData.ID, 3));

        switch(id)
        {
            case 101:
                GetIcon(UIDef.Location.Cafe______).SetInteractable(true);
                break;
            case 131:
                GetIcon(UIDef.Location.Park______).SetInteractable(true);
                break;
            case 141:
                GetIcon(UIDef.Location.Shop______).SetInteractable(true);
                break;
        }
    }

	public void OpenAreaIcon( UIDef.Location location )
	{
		// Indexed by the enum value, not found by search, and followed by the visit-complete sound
		// effect.
		this._IconList[ (int)location ].NewOpen();
		SoundMan.RequestSE( SoundDefine.SEList.UI_VISIT_COMP );
	}

	public bool IsEndOpenAnim( UIDef.Location location )
	{
		// Uses the same index-by-enum lookup as OpenAreaIcon.
		return _IconList[ (int)location ].isEndOpenAnim();
	}
	
	//---------------------------------------------------------------

	// マップアイコンの追加

	private void AddMapIcon( string path, UIDef.Location location, System.Action<UIDef.Location> action )
	{
		// Adds the component to the child found at the given path, then registers that icon with
		// its location and callback.
		UIMapICon icon = this.AddDeepChildComponent<UIMapICon>( path );
		icon.Setup( location, action );
		_IconList.Add( icon );
	}

    /// <summary>
    /// Checks run in order, and the first match wins. MyRoom is always open. WindCape opens only
    /// when it has an event, and its visit state is never read. A location in Lock state is closed.
    /// A location listed in AdventureMan.NewAreaList is closed. Everything else is open.
    /// </summary>
    private void CheckExist(UIMapICon icon, bool isEvent)
    {

        // なきゃいけないやつは生存
        if (icon.Location == UIDef.Location.MyRoom____)
        {
            icon.Open();
            return;
        }


        // 暗灰の地は通知やイベントが発生すれば表示
        if (icon.Location == UIDef.Location.WindCape__)
        {
            if (isEvent)
            {
                icon.Open();
            }
            else
            {
                icon.Close();
            }

            return;
        }

        AdventureMan.AreaVisitState visited = GetVisitState(icon.Location);

        // 訪れていないのは表示しない
        if (visited == AdventureMan.AreaVisitState.Lock)
        {
            icon.Close();
            return;
        }

        // 新開放のやつは表示しない
        bool isCheck = false;

        // A linear scan that converts each new Area to a Location and compares it with this icon's
        // location.
        foreach (AdventureMan.Area area in Singleton<AdventureMan>.Ins.NewAreaList)
        {
            if (icon.Location == UIDef.ToLocation(area))
            {
                isCheck = true;
                break;
            }
        }

        if (isCheck)
        {
            icon.Close();
            return;
        }

        // それ以外は表示
        icon.Open();

    }

    private void CheckExistTutorial(UIMapICon icon)
    {
        if(icon.Location == UIDef.Location.MyRoom____)
        {
            // 自室はずっと表示
            icon.UnUsed();
            return;
        }

        AdventureMan.AreaVisitState visited = GetVisitState(icon.Location);

        // 訪れていないのは表示しない
        if(visited == AdventureMan.AreaVisitState.Lock)
        {
            icon.Close();
            return;
        }

        icon.UnUsed();
    }



	/// <summary>
	/// AreaVisitNum stores raw ints indexed by (int)Area. Each value is cast to AreaVisitState, so
	/// Lock is only whatever integer that enum assigns it.
	/// </summary>
	private AdventureMan.AreaVisitState GetVisitState( UIDef.Location location )
	{
		AdventureMan.Area area      = UIDef.ToArea( location );
        int arrayIndex              = (int)area;
		int areaVisitState					        = Singleton<AdventureMan>.Ins.AreaVisitNum[ arrayIndex ];
        AdventureMan.AreaVisitState visitState      = (AdventureMan.AreaVisitState)areaVisitState;
        return visitState;
	}

    private UIMapICon GetIcon(UIDef.Location location)
    {
        // Searches by Location rather than by index, unlike OpenAreaIcon.
        for(int i = 0; i < _IconList.Count; i++)
        {
            if (_IconList[i].Location == location)
            {
                return _IconList[i];
            }
        }
        return new UIMapICon();
    }
}
