/*
 * Runs the shop's item list as a single shared instance. Awake finds the scroll view, locked-item
 * notice, header images and template banner, then makes a fixed pool of banner clones and hides
 * the list. UpdateItemList fills the pool from the caller's data, and Close saves the scroll
 * position in UIMan so SetScrollVertical can put it back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class UIShopItemList : Singleton<UIShopItemList>
{
	// アイテムの最大数
	private const int MaxItemNum = 40;

	private GameObject			_ItemPanelOriginal;				// 生成元オブジェクト
	private List<UIShopItemBanner> _ItemPanelList = new List<UIShopItemBanner>();
	private GameObject			_LockedItemObj;
	private ScrollRect			_ScrollRect;
	private Image				_EpisodeImage;
	private Image				_TitleImage;

	void Awake()
	{
		_ScrollRect = this.GetDeepChildComponent<ScrollRect>("BannerList");
		_LockedItemObj = this.GetDeepChildObject("LockedItem");
		_EpisodeImage = this.GetDeepChildComponent<Image>("BannerList/Panel/BannerContainer/BannerImage0");
		_TitleImage = this.GetDeepChildComponent<Image>("BannerList/Panel/BannerContainer/BannerImage1");
		_ItemPanelOriginal = this.GetDeepChildObject("BannerList/Panel/Banner");
		_ItemPanelOriginal.SetActive(false);

		// アイテムパネルを記憶しておく
		CreateItemList(MaxItemNum);

		// Close also writes the current scroll position to UIMan, so the saved value is replaced
		// each time this object wakes.
		Close();
	}

	/// <summary>
	/// Works through the singleton, so Awake must have run before the list is opened.
	/// </summary>
	public static void Open()
	{
		Ins.gameObject.SetActive(true);
	}

	public static void Close()
	{
		// スクロールを記憶する
		UIMan.ScrollRectVerticalRate = Ins._ScrollRect.verticalNormalizedPosition;
		Ins.gameObject.SetActive(false);
	}

	/// <summary>
	/// アイテムリストの生成
	/// </summary>
	private void CreateItemList(int num)
	{
		// もとを削除
		DestroyItemList();

		// オブジェクトを見えるようにして生成するためONにしておく
		_ItemPanelOriginal.SetActive(true);

		// クローンしていく
		for (int i = 0; i < num; i++)
		{
			var item = GameObjectExtensions.Clone(_ItemPanelOriginal, "item_" + i);
			var banner = item.GetComponent<UIShopItemBanner>();
			_ItemPanelList.Add(banner);
		}

		// オリジナル消す
		_ItemPanelOriginal.SetActive(false);
	}

	/// <summary>
	/// アイテムリストの更新
	/// </summary>
	public static void UpdateItemList(List<UIShopItemBanner.Data> paramList, UIDef.ContentType content)
	{
		// 空？
		bool isEmpty = (paramList.Count == 0);

		// バナー更新
		Ins.SetBanner((UIDef.Chara)MainSystem.Ins.CharacterNoNow, content, isEmpty);

		// An empty list shows the locked-item notice instead of banners, and SetBanner has already
		// hidden both header images.
		if (isEmpty)
		{
			// 表示
			Ins._LockedItemObj.SetActive(true);

			// 非表示
			Ins._ItemPanelList.ForEach(panel =>
			{
				panel.gameObject.SetActive(false);
			});

			// 空なのでここまで
			return;
		}

		// 表示
		Ins._LockedItemObj.SetActive(false);

		// 更新
		for (int i = 0; i < MaxItemNum; ++i)
		{
			// もうなければ非表示
			if (paramList.Count <= i)
			{
				Ins._ItemPanelList[i].gameObject.SetActive(false);
			}
			else
			{
				Ins._ItemPanelList[i].gameObject.SetActive(true);
				Ins._ItemPanelList[i].Setup(paramList[i]);
			}
		}
	}

	/// <summary>
	/// True while the list still moves vertically faster than 0.005.
	/// </summary>
	public bool IsChangeScroll { get { return Mathf.Abs(_ScrollRect.velocity.y) > 0.005f; } }

	/// <summary>
	/// Passing true restores the position saved by Close. Passing false uses 1, the top of a
	/// ScrollRect.
	/// </summary>
	public void SetScrollVertical(bool isTmpPos)
	{
		float v = isTmpPos ? UIMan.ScrollRectVerticalRate : 1f;
		Ins._ScrollRect.verticalNormalizedPosition = v;
	}

	/// <summary>
	/// アイテムリストの削除
	/// </summary>
	private void DestroyItemList()
	{
		// 全部削除
		_ItemPanelList.ForEach(item =>
		{
			Destroy(item.gameObject);
		});
		_ItemPanelList.Clear();
	}

	/// <summary>
	/// バナー画像の差し替え
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="content"></param>
	/// <param name="isEmptyItem"></param>
	private void SetBanner(UIDef.Chara chara, UIDef.ContentType content, bool isEmptyItem)
	{
		if(isEmptyItem)
		{
			_TitleImage.enabled = false;
			_EpisodeImage.enabled = false;
			return;
		}

		if (content == UIDef.ContentType.Episode)
		{
			_TitleImage.enabled = false;
			_EpisodeImage.enabled = true;

			// 差し替え
			var spriteName = (chara == UIDef.Chara.Haruto) ? "T_Shop_banner1_Ep" : "T_Shop_banner2_Ep";
			_EpisodeImage.sprite = ResourceManager.GetSprite(spriteName);
		}
		else
		{
			_TitleImage.enabled = true;
			_EpisodeImage.enabled = false;

			if(content == UIDef.ContentType.ExtraVisitation)
			{
				// 差し替え
				var spriteName = (chara == UIDef.Chara.Haruto) ? "T_Shop_Banner1_01_0" : "T_Shop_Banner2_01_0";
				_TitleImage.sprite = ResourceManager.GetSprite(spriteName);
			}
			else if(content == UIDef.ContentType.MemorialVisitation)
			{
				// 差し替え
				var spriteName = (chara == UIDef.Chara.Haruto) ? "T_Shop_Banner1_01_1" : "T_Shop_Banner2_01_1";
				_TitleImage.sprite = ResourceManager.GetSprite(spriteName);
			}
			else if(content == UIDef.ContentType.SpecialVisitation)
			{
				// 差し替え
				var spriteName = (chara == UIDef.Chara.Haruto) ? "T_Shop_Banner1_01_2" : "T_Shop_Banner2_01_2";
				_TitleImage.sprite = ResourceManager.GetSprite(spriteName);
			}
			else if(content == UIDef.ContentType.TelephoneEvent)
			{
				// 差し替え
				var spriteName = (chara == UIDef.Chara.Haruto) ? "T_Shop_Banner1_Tel" : "T_Shop_Banner2_Tel";
				_TitleImage.sprite = ResourceManager.GetSprite(spriteName);
			}
		}
	}
}
