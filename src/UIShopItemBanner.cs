/*
 * Shows one shop banner. Data.Convert turns a ShopItemMan entry into display values, and Setup
 * copies them onto the serialized text, image and object fields. Setup picks a price slot,
 * visit-type markers, an icon and flags, then sets the button to run the entry's action.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UIShopItemBanner : UIMonoBehaviour
{
	[SerializeField] private Text _TitleText;
	[SerializeField] private Text _InfoText;
	[SerializeField] private Text _SaleText;
	[SerializeField] private Text _Yen000Text;
	[SerializeField] private Text _Yen0000Text;
	[SerializeField] private GameObject _FunnyObj;
	[SerializeField] private GameObject _PureObj;
	[SerializeField] private GameObject _SaleObj;
	[SerializeField] private GameObject _BuyRibbon;
	[SerializeField] private UIButton _Button;
	[SerializeField] private Image _NewImage;
	[SerializeField] private Image _NextArrowImage;
	[SerializeField] private Image _IconImage;

	/// <summary>
	/// Plain display values for one banner, filled by Convert or by the caller before Setup.
	/// </summary>
	public class Data
	{
		public UIDef.Chara Chara;
		public UIDef.ContentType ContentType;
		public UIDef.VisitationType VisitType;
		public string Title;
		public string Info;
		public string Yen;
		public bool IsBuy;
		public bool IsEpisodeSale;
		public bool IsNew;
		public Action PushAction;

		public static Data Convert(ShopItemMan.Data data, Action<ShopItemMan.Data> pushAction)
		{
			var d = new Data();
			// Every converted entry gets Haruto here, whatever the source entry holds.
			d.Chara = UIDef.Chara.Haruto;
			d.ContentType = data.Content;
			d.VisitType = data.VisitType;
			d.Title = TextReplace.ReplaceStr(data.ContentName);
			d.Info = data.ContentInfo;
			d.Yen = Purchase.Purchaser.Ins.GetPrice(data.ProductID);
			d.IsEpisodeSale = data.IsFullpack;
			d.IsBuy = ShopItemMan.Ins.IsBuyConsiderFullpack(data);
			d.IsNew = ShopItemMan.Ins.IsNew(data.ID);
			// The closure holds the source entry, so pressing the banner passes that same
			// ShopItemMan.Data back to the caller's handler.
			d.PushAction = () => pushAction(data);
			return d;
		}
	}

	public void Setup(Data data)
	{
		// タイトル、情報
		_TitleText.text = data.Title;
		_InfoText.text = data.Info;

		// 価格表示
		if (data.IsBuy)
		{
			_Yen000Text.transform.parent.gameObject.SetActive(false);
			_Yen0000Text.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			// A price string of exactly four characters goes into the _Yen000Text slot; any other
			// length, shorter or longer, goes into _Yen0000Text.
			if (data.Yen.Length == 4)
			{
				// 000
				_Yen000Text.text = data.Yen;
				_Yen000Text.transform.parent.gameObject.SetActive(true);
				_Yen0000Text.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				// 0000
				_Yen0000Text.text = data.Yen;
				_Yen0000Text.transform.parent.gameObject.SetActive(true);
				_Yen000Text.transform.parent.gameObject.SetActive(false);
			}
		}

		// 表示タイプ
		SetVisitType(data.VisitType);

		// アイコン
		var spriteName = GetIconName(data.ContentType);
		var sprite = ResourceManager.GetSprite(spriteName);
		_IconImage.sprite = sprite;

		// その他
		_NextArrowImage.enabled = !data.IsBuy;
		_BuyRibbon.SetActive(data.IsBuy);
		_SaleObj.SetActive(data.IsEpisodeSale);
		_SaleText.enabled = data.IsEpisodeSale;
		_NewImage.enabled = data.IsNew;

		// ボタン設定
		_Button.SetupAction(data.PushAction);
	}

	/// <summary>
	/// Turns on at most one of the Funny and Pure markers. A value outside the three cases leaves
	/// both markers as they were.
	/// </summary>
	private void SetVisitType(UIDef.VisitationType type)
	{
		switch (type)
		{
			case UIDef.VisitationType.None:
				_FunnyObj.SetActive(false);
				_PureObj.SetActive(false);
				break;
			case UIDef.VisitationType.Funny:
				_FunnyObj.SetActive(true);
				_PureObj.SetActive(false);
				break;
			case UIDef.VisitationType.Pure:
				_FunnyObj.SetActive(false);
				_PureObj.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// Episode and TelephoneEvent have their own icons, and every other content type falls back to
	/// the visit icon.
	/// </summary>
	private string GetIconName(UIDef.ContentType type)
	{
		switch (type)
		{
			case UIDef.ContentType.Episode: return "T_ContentsIcon_EP";
			case UIDef.ContentType.TelephoneEvent: return "T_ContentsIcon_Tel";
		}

		return "T_ContentsIcon_Visit";
	}
}
