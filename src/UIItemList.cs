/*
 * Keeps a scrollable list of item panels. CreateItemList first destroys the previous clones. It
 * then clones a hidden template once per UIItemParam, hands each param to the clone's UIItemPanel,
 * and keeps every panel in _ItemPanelList. ClearNew looks panels up by ID in that list, and
 * DestroyItemList and Close remove them. The vertical scroll position can be saved into
 * UIMan.ScrollRectVerticalRate and restored later with SetScrollVertical(true). Awake must run
 * before any other member is used, because it finds the scroll rect, background, locked-item
 * object and template.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

// アイテムリストを一括管理
public class UIItemList : UIMonoBehaviour
{

    /// <summary>
    /// Template panel. It is active only while CreateItemList is cloning, so it never shows as a
    /// list entry itself.
    /// </summary>
    private GameObject _ItemPanelOriginal;                   // 複製元
    private GameObject _LockedItemObj;
    private ScrollRect _ScrollRect;

    private Image _BgImage;

    /// <summary>
    /// Panels cloned by CreateItemList. This class owns them and destroys them in DestroyItemList.
    /// </summary>
    private List<UIItemPanel> _ItemPanelList = new List<UIItemPanel>();

    // ----------------------------------------------------

    private void Awake()
    {
        _ScrollRect       = this.GetDeepChildComponent<ScrollRect>( "ItemList" );
        _BgImage          = this.GetDeepChildComponent<Image>     ( "BG" );
        _LockedItemObj    = this.GetDeepChildObject               ( "LockedItem");
        _ItemPanelOriginal= this.GetDeepChildObject               ("ItemList/panel/ListPanel00/ItemIcon");
        _ItemPanelOriginal.SetActive(false);
    }

    private void Update()
    {
        // Runs every frame, so dragging the list stays disabled for as long as a still image is
        // displayed.
        _ScrollRect.enabled = !Singleton<StillController>.Ins.IsDispStill;
    }

    // ------------------------------------

    public void Open( bool isBgDisp = false )
    {
        this.gameObject.SetActive( true );

        _BgImage.enabled = isBgDisp;
    }

    public void Close()
    {
        // Clones are destroyed before the object is hidden, so a reopened list is empty until
        // CreateItemList runs again.
        DestroyItemList();
        this.gameObject.SetActive(false);
    }

    // ------------------------------------

    // 現在のスクロールを保持する
    public void SetScrollTemporarily()
    {
        if(_ScrollRect == null) return;
        // The rate is stored on UIMan rather than here, so it outlives the destroyed panels and
        // can be read back by SetScrollVertical(true).
        UIMan.ScrollRectVerticalRate = _ScrollRect.verticalNormalizedPosition;
    }

    // ------------------------------------

    // アイテム生成
    public void CreateItemList(List<UIItemParam> paramList)
    {
        // すでに生成されているなら一度破棄
        DestroyItemList();

        // チャプター０に戻った時のリストのために
        // ロックアイテムのセット
        if(_LockedItemObj != null)
        {
            // This applies only when a LockedItem child exists. An empty list shows that child and
            // returns early, skipping the template toggle and the scroll reset. Without the child,
            // an empty list runs the loop zero times and still resets the scroll.
            bool isCreate = paramList.Count == 0;
            _LockedItemObj.SetActive( isCreate );
            if( isCreate ) return;
        }

        _ItemPanelOriginal.SetActive(true);

        // Each clone is named after paramList[i].ObjName, so equal ObjName values give clones with
        // the same name.
        for( int i=0; i<paramList.Count; ++i )
        {
            // 生成
            GameObject obj = _ItemPanelOriginal.Clone( paramList[i].ObjName );

            // 表示
            UIItemPanel panel = obj.GetComponent<UIItemPanel>();
            panel.SetParam(paramList[i]);

            _ItemPanelList.Add(panel);
        }

        // 複製元消す
        _ItemPanelOriginal.SetActive(false);

        // 初期位置
        _ScrollRect.verticalNormalizedPosition = 1f;
    }

    // ------------------------------------

    // パネル一つのニューマークを消す
    public void ClearNew( string id )
    {
        // 探して
        UIItemPanel panel = _ItemPanelList.FirstOrDefault( (UIItemPanel d) => d.ID == id );

        // 有るか調べて
        if( panel == null ) return;

        // 見つかったら消す
        panel.ClearNew();
    }

    // ------------------------------------

    public bool IsChangeScroll
    {
        // Vertical speeds at or below 0.005 count as not scrolling. For example, a velocity.y of
        // -0.004 returns false.
        get{ return Mathf.Abs(_ScrollRect.velocity.y) > 0.005f; } // うまくすり抜けないから
    }

    // ------------------------------------

    // スクロール位置を記憶した位置か、初期位置にセットする
    public void SetScrollVertical( bool isTmpPos )
    {
        // 記憶位置
        float vertical = isTmpPos ? UIMan.ScrollRectVerticalRate : 1f;

        // 初期位置
        _ScrollRect.verticalNormalizedPosition = vertical;
    }

    // ------------------------------------

    // 複製物を破棄
    private void DestroyItemList()
    {
        for( int i=0; i<_ItemPanelList.Count; ++i )
        {
            // Unity's Destroy removes the object at the end of the frame, not immediately.
            UnityEngine.Object.Destroy( _ItemPanelList[i].gameObject );
        }
        // Clearing the list here stops ClearNew from finding panels that are about to be
        // destroyed.
        _ItemPanelList.Clear();
    }

    // ------------------------------------
}
