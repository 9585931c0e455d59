/*
 * Controls the optional parts of a shop info panel: a scrolling attention text, a to-shop button
 * with its caption, a pair of purchase-state icons and an item detail block. Awake looks up each
 * part by child path once. Each Setup method then toggles only its own parts, so callers can
 * combine them as needed. SetupSubText and SetupAttention both write the attention text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShopInfoSubText : UIMonoBehaviour {
	GameObject _attentionTextObj = null;
	Text _attentionText = null;
	GameObject _nonBuyerTextObj = null;
	Button _toShopButton = null;
	GameObject _extendNonBuyIconObj = null;
	GameObject _extendHadBuyIconObj = null;
	GameObject _detailObj = null;
	Text _detailTitleText = null;
	Text _detailText = null;

	ScrollRect _scrollRect = null;

	void Awake() {
		_attentionTextObj = this.GetDeepChildObject("AttentionText");
		_attentionText = this.GetDeepChildComponent<Text>("AttentionText/AttentionText");
		_nonBuyerTextObj = this.GetDeepChildObject("NonBuyerText");
		_toShopButton = this.GetDeepChildComponent<Button>("Button/DialogButton00");
		_extendNonBuyIconObj = this.GetDeepChildObject("Icon_Buys/Icon_BuyVisitTime0");
		_extendHadBuyIconObj = this.GetDeepChildObject("Icon_Buys/Icon_BuyVisitTime1");
		_detailObj = this.GetDeepChildObject("ItemDetailText");
		_detailTitleText = this.GetDeepChildComponent<Text>("ItemDetailText/Title/Text");
		_detailText = this.GetDeepChildComponent<Text>("ItemDetailText/Text");
		_scrollRect = this.GetDeepChildComponent<ScrollRect>("AttentionText");
	}

	public enum Type {
		TELEPHONE_PLAY = 0,
		TELEPHONE_BUY = 1,
		VISIT_PLAY = 2,
		VISIT_BUY = 3,
		VITIT_BUY_EXTENSION = 4,
		NONE = 5
	}

	/// <summary>
	/// 表示
	/// </summary>
	public new void Open() {
		gameObject.SetActive(true);
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public new void Close() {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Visibility comes from the type, while the text is always fetched from ShopItemMan by id,
	/// even when hidden; the default empty id is passed on as is.
	/// </summary>
	public void SetupSubText(Type type, string id ="") {
		bool isDisp = IsDispSubText(type);
		_attentionTextObj.SetActive(isDisp);
		string text = Singleton<ShopItemMan>.Ins.GetWarningMes(id);
		_attentionText.text = text;
	}

	/// <summary>
	/// 永訣後表示
	/// </summary>
	/// <param name="IsNotBuy"></param>
	public void SetupExtend(bool IsNotBuy, bool isHadBuy) {
		//課金有無の確認
		if (!IsNotBuy && !isHadBuy) {
			// Neither flag set hides both icons.
			_extendNonBuyIconObj.SetActive(false);
			_extendHadBuyIconObj.SetActive(false);
			return;
		}

		//課金有無の確認
		if (IsNotBuy) {
			// IsNotBuy is checked first, so when both flags are true the not-bought icon is the
			// one shown.
			_extendNonBuyIconObj.SetActive(true);
			_extendHadBuyIconObj.SetActive(false);
			return;
		}

		if (isHadBuy) {
			_extendHadBuyIconObj.SetActive(true);
			_extendNonBuyIconObj.SetActive(false);
			return;
		}

	}

	/// <summary>
	/// 注意テキスト表示
	/// </summary>
	/// <param name="isAtention"></param>
	/// <param name="text"></param>
	public void SetupAttention(bool isAtention, string text ="") {
		//スクロールを最初にもどす
		_scrollRect.verticalNormalizedPosition = 1;

		//テキスト表示
		_attentionTextObj.SetActive(isAtention);
		// Text is only replaced when shown, so hiding keeps the previous string in the label.
		if (isAtention) {
			_attentionText.text = text;
		}
	}

	/// <summary>
	/// ショップに行くボタン表示
	/// </summary>
	/// <param name="isToShop"></param>
	public void SetupToShop(bool isToShop, System.Action buttonAction = null) {
		//ボタン表示
		if (isToShop == false) {
			_nonBuyerTextObj.SetActive(false);
			_toShopButton.gameObject.SetActive(false);
		}else {
			_nonBuyerTextObj.SetActive(true);
			_toShopButton.gameObject.SetActive(true);

			// Old listeners are cleared first so repeated calls leave a single handler; the given
			// buttonAction is invoked only when the button is clicked.
			_toShopButton.onClick.RemoveAllListeners();
			_toShopButton.onClick.AddListener(() => {
				buttonAction();
			});
		}
	}

	/// <summary>
	/// アイテム詳細
	/// </summary>
	/// <param name="isItemDetail"></param>
	/// <param name="title"></param>
	/// <param name="text"></param>
	public void SetupItemDetail(bool isItemDetail, string title, string text) {
		// Title and body are only written when shown; hiding leaves their last values.
		if (isItemDetail == false) {
			_detailObj.SetActive(false);
		} else {
			_detailObj.SetActive(true);

			_detailTitleText.text = title;
			_detailText.text = text;
		}
	}

	/// <summary>
	/// サブテキストを表示できるかどうか判別
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	bool IsDispSubText(Type type) {
		// Only the two PLAY types hide the sub text; every BUY type and NONE show it.
		if (type == Type.TELEPHONE_PLAY) {
			return false;
		}

		if (type == Type.VISIT_PLAY) {
			return false;
		}

		return true;
	}
}
