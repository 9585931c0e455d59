/*
 * Sets up one entry of the telephone gallery list from a table row. The title comes from the shop
 * item whose EtcID matches the row's ID, and the button stores that ID as the current selection.
 * How the entry looks and whether it can be pressed depend on the shop data: unsold entries unlock
 * by progress, bought ones are playable, products not found locally are disabled, and the rest
 * show a buy icon.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Purchase;


public class UIGalleryTelephoneMenuItem : UIMonoBehaviour
{

   private TelephoneTableMan.TelephoneTableData _data;
    private UIButton _button  = null;
    private GameObject _buyIcon = null;
    private Text _title = null;
   private Image _newIcon = null;
   private Animator _animator = null;
   private Text _lockText = null;


   void Awake()
    {
      this._button = this.GetComponent<UIButton>();
      this._buyIcon = this.transform.FindChild("Icon_Buy").gameObject;
      this._title = this.GetDeepChildComponent<Text>("Text");
      this._newIcon = this.GetDeepChildComponent<Image>("Icon_New");
      this._animator = this.GetComponent<Animator>();
      this._lockText = this.GetDeepChildComponent<Text>("Lock/Text");
   }


    /// <summary>
    /// 用意するデータ
    /// 
    /// ロック済みならアイコンを表示
    /// 題名
    /// New
    /// 
    /// アーカイブの説明
    /// 
    /// タッチで内容
    /// </summary>
    /// <param name="data"></param>
    public void SetTelephoneData(TelephoneTableMan.TelephoneTableData data)
   {
      // Both icons start hidden, so a reused item shows neither unless a branch below turns it on.
      this._newIcon.enabled = false;
      this._buyIcon.SetActive(false);

      this._title.text = TextReplace.ReplaceStr(Singleton<ShopItemMan>.Ins.AllDataList
      .Find(i => i.EtcID == data.ID).ContentName);

      this._data = data;


      Action call = () =>
      {
         if (Singleton<FadeManager>.Ins.IsFadeActive) return;

         Singleton<TelephoneEventMan>.Ins.SelectID = this._data.ID;
         SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
      };

      this._button.SetupAction(call);

      var data2 = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(data.ID);
      var isNew = Singleton<TelephoneTableMan>.Ins.IsNew(_data.ID);

      // A ProductID of "none" marks an entry that is not sold; only the have list unlocks it, and
      // this branch returns before any purchase check.
      if (data2.ProductID == "none")
      {
         bool isUnLocked = Singleton<TelephoneTableMan>.Ins.HaveList[_data.ID];

         if (!isUnLocked)
         {
            this._animator.Play("Lock");
            this._button.SetInteractive(false);
            // The character at index 5 of EtcID picks the label: "0" gives the prologue text, and
            // any other digit gives the episode text with that digit made full-width, so "3"
            // becomes "３".
            var num = data2.EtcID.Substring(5, 1);
            var epName = (num == "0") ? "プロローグ" : "エピソード" + ConvNoStr(num);
            this._lockText.text = epName + "クリアで解放";
         }

         else
         {
            this._newIcon.enabled = isNew;
            this._button.SetInteractive(true);
         }
         return;
      }

      var isBuy = Singleton<ShopItemMan>.Ins.IsBuy(data2);

      if (isBuy)
      {
         this._button.SetInteractive(true);
         this._newIcon.enabled = isNew;
         this._animator.Play("Normal");
         return;
      }

      var isExist = Singleton<Purchaser>.Ins.IsExistProductIDFromLocal(data2.ProductID);

      if (!isExist)
      {
         this._animator.Play("Disabled");
         this._button.SetInteractive(false);
         return;
      }

      // Reached only when the product is not bought but exists locally, so the buy icon is shown.
      this._newIcon.enabled = isNew;
      this._buyIcon.SetActive(!isBuy);
      this._animator.Play("Normal");
      this._button.SetInteractive(true);
      
   }
   /// <summary>
   /// Replaces each ASCII digit with its full-width form, so "12" becomes "１２"; other characters
   /// pass through unchanged.
   /// </summary>
   private string ConvNoStr(string str)
   {
      StringBuilder sb = new StringBuilder(str);
      sb.Replace("0", "０");
      sb.Replace("1", "１");
      sb.Replace("2", "２");
      sb.Replace("3", "３");
      sb.Replace("4", "４");
      sb.Replace("5", "５");
      sb.Replace("6", "６");
      sb.Replace("7", "７");
      sb.Replace("8", "８");
      sb.Replace("9", "９");
      return(sb.ToString());
   }
}
