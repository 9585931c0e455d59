/*
 * Top shop menu with four buttons, each given an action and a new-item marker. SetupButtonAction
 * finds the buttons by path and must run before Open, since Open calls SetNew, which uses those
 * button fields.
 */
using UnityEngine;

public class UIShopTop : UIMonoBehaviour {

	UIShopTopButton _EpisodeButton = null;
	UIShopTopButton _VisitationButton = null;
	UIShopTopButton _AccessoriesButton = null;
	UIShopTopButton _TelephoneEventButton = null;

	/// <summary>
	/// 表示
	/// </summary>
	public new void Open() {
		SetNew();

		gameObject.SetActive(true);
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public new void Close() {
		gameObject.SetActive(false);
	}

	public void SetupButtonAction(
		System.Action episode,
		System.Action visitation,
		System.Action accessories,
		System.Action telephone
		) {
		// Buttons are looked up on every call, so calling again fetches them anew and sets the new
		// actions.
		_EpisodeButton = this.GetDeepChildComponent<UIShopTopButton>("panel/Button00");
		_VisitationButton = this.GetDeepChildComponent<UIShopTopButton>("panel/Button01");
		_AccessoriesButton = this.GetDeepChildComponent<UIShopTopButton>("panel/Button02");
		_TelephoneEventButton = this.GetDeepChildComponent<UIShopTopButton>("panel/Button03");


		_EpisodeButton.SetupAction(episode);
		_VisitationButton.SetupAction(visitation);
		_AccessoriesButton.SetupAction(accessories);
		_TelephoneEventButton.SetupAction(telephone);
	}



	void SetNew() {

		// CheckAndSetHave on ShopItemMan is called before the four IsNew queries. Each result sets
		// the marker on one button, in episode, visitation, accessory, telephone order.
		Singleton<ShopItemMan>.Ins.CheckAndSetHave();

		bool isNewEpisode = Singleton<ShopItemMan>.Ins.IsNewEpisode();
		_EpisodeButton.SetNew(isNewEpisode);

		bool isNewVistation = Singleton<ShopItemMan>.Ins.IsNewVisitation();
		_VisitationButton.SetNew(isNewVistation);

		bool isNewAccessory = Singleton<ShopItemMan>.Ins.IsNewAccessory();
		_AccessoriesButton.SetNew(isNewAccessory);

		bool isNewTel = Singleton<ShopItemMan>.Ins.IsNewTel();
		_TelephoneEventButton.SetNew(isNewTel);
	}
}
