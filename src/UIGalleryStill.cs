/*
 * Fills a scrollable gallery with one item per row of the StillMan table, cloning a hidden
 * template under one of two list panels. Open clears earlier items, rebuilds the list, scrolls to
 * the top and raises a flag so the next Update resizes the panel. Unlocked stills show their image
 * and new mark, while locked ones show a blank. Update also freezes scrolling while
 * StillController is displaying a still.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIGalleryStill : UIMonoBehaviour
{
    private GameObject _StillObj;
    private Transform _ListTopStroy;
    private Transform _ListTopQuest;
    /// <summary>
    /// Set by Open and consumed once by Update, so the resize runs on the following Update call
    /// rather than inside Open.
    /// </summary>
    private bool _IsUpdatePanel;
    private ScrollRect _ScrollRect;
    private List<GameObject> _ItemList = new List<GameObject>();

    public UIGalleryStill()
    {
    }

    private void Awake()
    {
        this._StillObj = this.GetDeepChildObject("StillList/Panel/ListPanel00/StillItem");
        this._ListTopStroy = this.GetDeepChildComponent<Transform>("StillList/Panel/ListPanel00");
        this._ListTopQuest = this.GetDeepChildComponent<Transform>("StillList/Panel/ListPanel01");
        // The template stays inactive so it never appears itself; each clone is activated in
        // CreateStill.
        this._StillObj.SetActive(false);
        this._ScrollRect = this.GetDeepChildComponent<ScrollRect>("StillList");
    }

    private void Update()
    {
        if (this._IsUpdatePanel)
        {
            this._IsUpdatePanel = false;
            this.RefreshSizeDelta();
        }
        this._ScrollRect.enabled = !Singleton<StillController>.Ins.IsDispStill;
    }

    public void Open()
    {
        base.gameObject.SetActive(true);
        this.DestroyStillList();
        this.CreateStillList();
        this._IsUpdatePanel = true;
        // In a ScrollRect, a vertical normalized position of 1 is the top.
        this._ScrollRect.verticalNormalizedPosition = 1f;
    }

    public void Close()
    {
        base.gameObject.SetActive(false);
    }

    private void CreateStillList()
    {
        List<StillMan.StillTableData> tableDataList = Singleton<StillMan>.Ins.TableDataList;
        using (List<StillMan.StillTableData>.Enumerator enumerator = tableDataList.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                StillMan.StillTableData current = enumerator.Current;
                GameObject gameObject = this.CreateStill(current);
                this._ItemList.Add(gameObject);
            }
        }
    }

    private GameObject CreateStill(StillMan.StillTableData data)
    {
        GameObject item = Object.Instantiate<GameObject>(this._StillObj);
        item.name = data.ID;
        item.SetActive(true);
        Transform parent = this.GetParent(data.Path);
        // Passing false keeps the template's local layout values instead of preserving its world
        // position.
        item.transform.SetParent(parent, false);
        StillItem component = item.GetComponent<StillItem>();
        bool isNew = Singleton<StillMan>.Ins.IsNew(data.ID);
        if (Singleton<StillMan>.Ins.StillFlags[data.ID])
        {
            component.SetStill(data.ID, isNew);
        }
        else
        {
            component.SetBlank();
        }
        return item;
    }

    private Transform GetParent(string path)
    {
        // A path such as "ses01" goes to the story panel; any other path goes to the quest panel.
        if (path.StartsWith("ses"))
        {
            return this._ListTopStroy;
        }
        return this._ListTopQuest;
    }

    private void DestroyStillList()
    {
        // The null filter skips entries whose objects were already destroyed elsewhere.
        this._ItemList.Where((obj) => obj != null).ToList().ForEach((obj) => Object.Destroy(obj));
        this._ItemList.Clear();
    }

    private void RefreshSizeDelta()
    {
        RectTransform rectTransform = base.transform.FindChild("StillList/Panel").GetComponent<RectTransform>();
        Rect rect = base.transform.FindChild("StillList").GetComponent<RectTransform>().rect;
        float totalHeight = 0f;
        foreach (object child in rectTransform.transform)
        {
            RectTransform childRect = child as RectTransform;
            if (!(childRect == null))
            {
                totalHeight += childRect.sizeDelta.y;
            }
        }
        Vector2 sizeDelta = rectTransform.sizeDelta;
        // Children of height 600 and 400 with a viewport of 700 give 1000 - 700 = 300.
        sizeDelta.y = totalHeight - rect.height;
        rectTransform.sizeDelta = sizeDelta;
    }
}
