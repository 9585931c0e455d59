/*
 * Displays one visit entry in the gallery list. SetData fills in the name, NEW icon, trend icons,
 * buy icons, animation and button state. It chooses one of four cases by how ShopItemMan lists the
 * entry: not on sale or an Episode; an ExtraVisitation pack; unbought with no local product ID; or
 * the rest. SetupAction sets the tap callback separately.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VisitItem : UIMonoBehaviour
{
    VisitTableMan.VisitTableData _Data;

    UIButton _Button = null;
    Text _VisitNameText = null;
    Image _NewIcon = null;
    GameObject _BuyIcon = null;
    GameObject _BuyVisitIcon = null;
    GameObject _ComingObject = null;
    GameObject _FunnyObj = null;
    GameObject _PureObj = null;
    Animator _Anim = null;

    private void Awake()
    {
        _Button = GetComponent<UIButton>();
        _VisitNameText = GetDeepChildComponent<Text>("Text");
        _NewIcon = GetDeepChildComponent<Image>("Icon_New");
        _BuyIcon = GetDeepChildObject("Icon_Buy/Icon_Buy");
        _BuyVisitIcon = GetDeepChildObject("Icon_Buy/Icon_BuyVisitTime");
        _ComingObject = GetDeepChildObject("Text_ComingSoon");
        _FunnyObj = GetDeepChildObject("CategoryICon/Icon_Funny");
        _PureObj = GetDeepChildObject("CategoryICon/Icon_Pure");
        _Anim = GetComponent<Animator>();
    }

    public void SetupAction(Action act)
    {
        _Button.SetupAction(act);
    }

    public void SetData(VisitTableMan.VisitTableData data)
    {
        CheckFlag(data);
    }

    //フラグを確認して、反映する
    void CheckFlag(VisitTableMan.VisitTableData data)
    {
        _VisitNameText.text = data.Name;

        // A null result means the entry has no shop record, and it then gets the same normal,
        // tappable display as Episode content.
        ShopItemMan.Data itemData = ShopItemMan.Ins.GetDataFromEtcID(data.ID);
        //販売外か改シナリオならNEWを表示
        if (itemData == null || itemData.Content == UIDef.ContentType.Episode)
        {
            _NewIcon.enabled = GalleryVisitMan.Ins.IsNew(data.ID);
            _ComingObject.SetActive(false);
            _Anim.Play("Normal");
            _Button.SetInteractive(true);
            _VisitNameText.text = data.Name;
            _BuyVisitIcon.SetActive(false);
            _BuyIcon.SetActive(false);

            // Only the icon that matches Trend is shown; any other Trend value hides both.
            _FunnyObj.SetActive(data.Trend == VisitTableMan.Trend.Funny);
            _PureObj.SetActive(data.Trend == VisitTableMan.Trend.Pure);
        }
        else
        {
            // The remaining cases depend on isBuy and on whether the product ID is known locally;
            // the ExtraVisitation branch uses only isBuy.
            bool isBuy = ShopItemMan.Ins.IsBuy(itemData);
            bool isExistLocalProductID = Purchase.Purchaser.Ins.IsExistProductIDFromLocal(itemData.ProductID);

            //訪問拡張パック(ビジター)
            if (itemData.Content == UIDef.ContentType.ExtraVisitation)
            {
                _NewIcon.enabled = GalleryVisitMan.Ins.IsNew(data.ID);

                _FunnyObj.SetActive(data.Trend == VisitTableMan.Trend.Funny);
                _PureObj.SetActive(data.Trend == VisitTableMan.Trend.Pure);

                _Anim.Play("Normal");
                _Button.SetInteractive(true);
                // Extension packs stay tappable even when unbought; only the visit-time buy icon
                // marks them.
                _BuyVisitIcon.SetActive(!isBuy);
                _BuyIcon.SetActive(false);
                return;
            }

            //有料コンテンツ
            //未購入かつローカルに情報がない場合
            if (!isBuy && !isExistLocalProductID)
            {
                // Unbought with no local product ID: the cell plays Disabled, hides every icon
                // including NEW, and cannot be tapped.
                _Anim.Play("Disabled");
                _FunnyObj.SetActive(false);
                _PureObj.SetActive(false);

                _Button.SetInteractive(false);
                _BuyVisitIcon.SetActive(false);
                _BuyIcon.SetActive(false);
                _NewIcon.enabled = false;
            }
            else
            {
                _NewIcon.enabled = GalleryVisitMan.Ins.IsNew(data.ID);
                _Anim.Play("Normal");
                _FunnyObj.SetActive(data.Trend == VisitTableMan.Trend.Funny);
                _PureObj.SetActive(data.Trend == VisitTableMan.Trend.Pure);

                _Button.SetInteractive(true);
                _BuyVisitIcon.SetActive(false);
                // A cell that is known locally but unbought is still tappable and shows the
                // regular buy icon; a bought one shows no buy icon.
                _BuyIcon.SetActive(!isBuy);
            }
        }
    }
}
