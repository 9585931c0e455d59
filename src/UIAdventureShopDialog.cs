/*
 * Drives a shop dialog that lists items and records the one the player clicks. Awake caches the
 * child parts and wires the close button to deactivate the object. CreateGeneralShopUI or
 * CreateCafeteriaShopUI then clears the list, builds one node per item from AdventureMan's data,
 * and fires the Window animator's OpenTrigger. A node click stores that node in SelectItem only
 * while SelectItem is null, and SetButtonEnabled clears it again. Escape closes the dialog only
 * while the close button is interactable and nothing is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using AB;

/// <summary>
/// UIAdventureShopDialog.cs
/// アドベンチャー用のショップ画面UI
/// 作成日: 2016/05/27
/// </summary>
public class UIAdventureShopDialog : UIMonoBehaviour
{

    /// <summary>
    /// アイテムリスト
    /// </summary>
    [System.Serializable]
    public class Item
    {

        public Button button = null;

        public Text itemName = null;

        public Text isNeedItem = null;

        public Text needItem = null;

        public Image icon = null;

        public string itemid = null;

        /// <summary>
        /// Id of the material item whose name is shown on the node; it is empty when the node has
        /// no material.
        /// </summary>
        public string matid = null;

        /// <summary>
        /// When false, the name is drawn in red; the flag does not by itself block clicks.
        /// </summary>
        public bool isEnable = false;

    }

    private Text _title = null;

    private Button _button = null;

    private Transform _listParent;

    private Animator _animator;

    private List<Item> _itemList;

    /// <summary>
    /// Must run before either Create method, because _itemList is only allocated here.
    /// </summary>
    void Awake()
    {

        //パーツ取得
        _title = GetDeepChildComponent<Text>("Window/Title/Text00");
        _button = GetDeepChildComponent<Button>("Window/CloseBtn");
        _listParent = transform.FindChild("Window/ItemListPanel/List");
        _animator = GetDeepChildComponent<Animator>("Window");

        //押された時の処理を登録
        _button.onClick.RemoveAllListeners();
        // Closing only deactivates the object; the nodes and SelectItem are left as they are.
        _button.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });

        //リストを作る
        _itemList = new List<Item>();

        SelectItem = null;

    }

    void Update()
    {

        if (_button.interactable == false) return;

        //アイテムを選択したとき無効
        if (SelectItem != null) return;

        //×ボタン
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            _button.onClick.Invoke();
        }

    }

    public Item SelectItem
    {

        get;

        private set;

    }

    /// <summary>
    /// 一般商店のUI作成
    /// </summary>
    public void CreateGeneralShopUI()
    {

        _title.text = "本日の商品";

        DeleteItemList();

        //選択された商品のノードを作成
        foreach (string item in Singleton<AdventureMan>.Ins.SelectShopList)
        {

            CreateSelNode(item);

        }

        SetButtonEnabled(true);

        _animator.SetTrigger("OpenTrigger");

    }

    /// <summary>
    /// 食堂のUI作成
    /// </summary>
    public void CreateCafeteriaShopUI()
    {

        _title.text = "本日の商品";

        DeleteItemList();

        // The sheet enum is cast to an int and used as an index into TableDataList.
        int table = (int)Singleton<AdventureMan>.Ins.ConvAreaSheetName(AdventureMan.Area.Cafeteria, false, false);
        // Each cafe entry pairs an item id with its enabled flag. The first table row with the
        // same id supplies the material, and an entry with no matching row gets no node.
        foreach (KeyValuePair<string, bool> item in Singleton<AdventureMan>.Ins.SelectCafeList)
        {
            foreach (AdventureMan.AdventureTableData scvalue in Singleton<AdventureMan>.Ins.TableDataList[table])
            {
                if (scvalue.GetItemID == item.Key)
                {
                    CreateSelNode(item.Key, scvalue.GetTermItemID, item.Value);
                     break;
                }
            }
        }

        // Cafeteria nodes start with their Button components switched off, so nothing can be
        // picked until SetButtonEnabled(true) is called.
        SetButtonEnabled(false);   

        _animator.SetTrigger("OpenTrigger");

    }

    /// <summary>
    /// Toggles Button.enabled rather than interactable, and always clears SelectItem, so every call
    /// also reopens selection and Escape handling.
    /// </summary>
    public void SetButtonEnabled(bool flag)
    {
        foreach (Item item in _itemList)
        {

            item.button.enabled = flag;

        }

        SelectItem = null;
    }


    /// <summary>
    /// アイテムノード削除
    /// </summary>
    private void DeleteItemList()
    {

        foreach (Transform tran in _listParent)
        {

            // Destruction is deferred to the end of the frame, so the children stay in place while
            // the loop walks over them.
            DestroyObject(tran.gameObject);

        }

        _itemList.Clear();

    }

    private void CreateSelNode(string item_id, string matid = "", bool value = true)
    {

        ItemMan.ItemData item = Singleton<ItemMan>.Ins.GetItemData(item_id);
        //アイテムノードにアイテムの情報を設定、表示
        Item node = new Item();

        // Text00 receives the item name, Text01 the material name and Text02 the material label.
        GameObject obj = Instantiate(AssetBundleManager.LoadAsset("Prefabs/UI/SelectItemNode")) as GameObject;
        node.itemName = obj.transform.FindChild("Text00").GetComponent<Text>();
        node.isNeedItem = obj.transform.FindChild("Text02").GetComponent<Text>();
        node.needItem = obj.transform.FindChild("Text01").GetComponent<Text>();
        node.icon = obj.transform.FindChild("Image").GetComponent<Image>();
        node.button = obj.GetComponent<Button>();

        // Passing worldPositionStays false keeps the prefab's local layout under the list.
        obj.transform.SetParent(_listParent, false);

        obj.name = "Node_" + item.ID;

        // When there is a material, only needItem is written, and isNeedItem keeps whatever text
        // the prefab had.
        if (matid == string.Empty)
        {
            node.isNeedItem.text = string.Empty;
            node.needItem.text = string.Empty;
        }
        else
        {
            Debug.Log(matid);
            node.needItem.text = Singleton<ItemMan>.Ins.GetName(matid);
        }
        node.matid = matid;
        node.icon.sprite = ResourceManager.GetSprite(item.IconID);
        node.itemid = item.ID;
        node.isEnable = value;
        if (node.isEnable == false)
        {
            node.itemName.text = item.Name.Red();
        }
        else
        {
            node.itemName.text = item.Name;
        }
        //押された時に処理を登録
        node.button.onClick.RemoveAllListeners();
        node.button.onClick.AddListener(() =>
        {
            if (SelectItem == null)
            {
                SelectItem = node;
            }
        });

        _itemList.Add(node);

    }


}
