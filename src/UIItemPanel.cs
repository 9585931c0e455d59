/*
 * Shows one shop or inventory item. Awake looks up the child objects: new badge, bought ribbon,
 * count, price, icon, name, optional key image and buy icon. It also gets the UIButton on the same
 * object. SetParam copies a UIItemParam onto those children and replaces the button's action. The
 * nested Num and Yen classes each wrap one child object and either hide it or show it with the
 * given values. ClearNew hides only the badge, and the next SetParam can show it again.
 */
using UnityEngine;
using UnityEngine.UI;

// ショップや、インベントリの中で使用する
// アイテムの情報を表示するパネル
public class UIItemPanel : UIMonoBehaviour
{
    /// <summary>
    /// Stays null until SetParam runs, and is overwritten on each later call.
    /// </summary>
    private string      _ID;

    private UIButton    _Button;

    private GameObject  _NewImage;                              // New表記
    private GameObject  _BuyRibbon;                             // 購入済リボン用意

    /// <summary>
    /// SetParam skips this when it is null, so a prefab without an Icon_Buy child still works.
    /// </summary>
    private GameObject  _NotBuyIcon;                            // アイテムが欠けたりして体験版で買えなくなる時用

    private Image       _ItemImage;                             // アイコンの絵
    private Text        _ItemName;                              // アイテムの名前

    private Num         _Num    = new Num();                    // 数表示
    private Yen         _Yen    = new Yen();                    // 値段表示

    /// <summary>
    /// Found with the Safe lookup and null-checked in SetParam. Its enabled flag marks key items.
    /// </summary>
    private Image       _KeyImage;                              // 色を変えるので

    // ----------------------------------------

    public string ID
    {
        get{ return _ID; }
        private set{ _ID = value; }
    }

    // ----------------------------------------

    private class Num
    {
        private GameObject _Obj;
        private Text _ChildNum;
        /// <summary>
        /// Holds the maximum, shown in a separate Text from the current count. For example, num 3
        /// and max 5 set "3" in NumChild and "5" in NumMom.
        /// </summary>
        private Text _MomNum;

        public void Setup(GameObject obj)
        {
            _Obj        = obj;
            _ChildNum   = obj.GetDeepChildComponent<Text>("NumChild");
            _MomNum     = obj.GetDeepChildComponent<Text>("NumMom");
        }

        /// <summary>
        /// When inactive, only the object is hidden and the old texts stay in place.
        /// </summary>
        public void SetActive(bool active, int num = 0, int max = 0)
        {
            if( !active )
            {
                _Obj.SetActive( false );
                return;
            }

            _Obj.SetActive( true );

            _ChildNum.text = num.ToString();
            _MomNum.text   = max.ToString();
        }
    }

    // ----------------------------------------

    private class Yen
    {
        private GameObject _Obj;
        private Text _NumText;

        public void Setup(GameObject obj)
        {
            _Obj        = obj;
            _NumText    = obj.GetDeepChildComponent<Text>("Text");
        }

        /// <summary>
        /// The price arrives already as a string and is shown unchanged.
        /// </summary>
        public void SetActive(bool active, string yen = "")
        {
            if( !active )
            {
                _Obj.SetActive( false );
                return;
            }

            _Obj.SetActive( true );

            _NumText.text = yen;
        }
    }

    // ----------------------------------------

    private void Awake()
    {
        _NewImage       = this.GetDeepChildObject( "IconImage/Icon_New" );
        _BuyRibbon      = this.GetDeepChildObject( "IconImage/Icon_BuyRibbon" );
        // Setup must run before SetActive, because it fills the Text references that SetActive
        // writes to.
        GameObject obj  = this.GetDeepChildObject( "IconImage/Num" );  _Num.Setup( obj );
        _ItemImage      = this.GetDeepChildComponent<Image>( "IconImage" );
        _ItemName       = this.GetDeepChildComponent<Text> ( "Title/Text" );
        GameObject yen  = this.GetDeepChildObject( "Yen" );  _Yen.Setup( yen );

        _Button = GetComponent<UIButton>();

        // May return null, which is why SetParam checks it.
        _KeyImage     = GetSafeDeepChildComponent<Image>("IconImage/Icon_Ex");

        _NotBuyIcon     = GetDeepChildObject("Icon_Buy");
    }

    // ----------------------------------------

    // パラメータセット
    public void SetParam( UIItemParam param )
    {
        // Written straight to the backing field. UIItemList.ClearNew matches panels against this
        // value.
        _ID       = param.ID;

        _ItemName.text   = param.Name;
        _ItemImage.sprite= param.Sprite;

        // Each call replaces the button's action with the new param's PushAction.
        _Button.SetupAction( param.PushAction );

        _NewImage  .SetActive( param.IsNew   );
        _BuyRibbon .SetActive( param.IsBuy   );
        // When IsNum or IsYen is false, the values passed with it are ignored and the object is
        // just hidden.
        _Num.SetActive       ( param.IsNum, param.Num, param.Max );
        _Yen.SetActive     ( param.IsYen, param.Yen );

        if (_KeyImage != null)
        {
            _KeyImage.enabled = param.IsKey;
        }

        if(_NotBuyIcon != null)
        {
            _NotBuyIcon.SetActive(param.IsNotBuy);
        }
    }

    // NEWを消す
    public void ClearNew()
    {
        // Hides only the badge. The underlying item data is not changed here.
        _NewImage.SetActive( false );
    }
}
