/*
 * Drives one accessory entry in a menu list. SetData links the entry to its shop item, shows the
 * lock image while the item is unbought, and highlights the entry if it is the current accessory.
 * SetAction wires the click handler. A tap on an unbought item passes its EtcID to the buy
 * callback. A tap on a bought item opens a dialog to equip or unequip it. Awake must run before
 * SetData, because SetData uses the cached components.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIDreamMenuAcceToggle : UIMonoBehaviour
{
    private Button _button;
    private Text _text;
    private Image _image;
    private Image _lockImage;
    private Animator _animator;

    private DreamMan.AcceTableData _acceData;
    private ShopItemMan.Data _contentData;
    private bool _isOn;

    private void Awake()
    {
        _button = GetComponent<Button>();
        _text = GetDeepChildComponent<Text>("Label");
        _image = GetDeepChildComponent<Image>("Image00");
        _lockImage = GetDeepChildComponent<Image>("Image01");
        _animator = GetComponent<Animator>();
    }

    public void SetData(DreamMan.AcceTableData data)
    {
        // The highlight is set before _acceData is assigned, so it compares the incoming data
        // directly.
        IsOn = (data.ID == Singleton<DreamMan>.Ins.NowAcceData.ID);
        _acceData = data;
        // Find returns the first shop item whose EtcID equals the accessory's ID.
        _contentData = Singleton<ShopItemMan>.Ins.AllDataList.Find(i => i.EtcID == _acceData.ID);
        _text.text = _contentData.ContentName;

        ResourceManager.SetSprite(ref _image, _acceData.ImageID);

        var flag = false;
        if (!Singleton<ShopItemMan>.Ins.IsBuy(_contentData))
        {
            flag = true;
        }
        _lockImage.gameObject.SetActive(flag);
    }

    public void SetAction(Action select, Action<string> buy)
    {
        // Removing all listeners first keeps repeated SetAction calls from stacking click
        // handlers.
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(() =>
        {
            if (FadeManager.IsFade)
                return;

            SoundMan.RequestSE(SoundDefine.SEList.UI_MINIGAME_BEEP);

            // Purchase state is checked on each click, so a purchase made after setup changes what
            // the next tap does.
            if (!Singleton<ShopItemMan>.Ins.IsBuy(_contentData))
            {
                buy(_contentData.EtcID);
                return;
            }

            if (!IsOn)
            {
                UseDialog(_acceData.ImageID, _contentData, select);
            }
            else
            {
                UnuseDialog(_acceData.ImageID, _contentData);
            }
        });
    }

    public bool IsOn
    {
        get { return _isOn; }
        set { SetOnOff(value); }
    }

    private void SetOnOff(bool flag)
    {
        if (flag)
        {
            // Playing from normalized time 0 on layer 0 restarts the state even if it is already
            // playing.
            _animator.Play("Highlighted", 0, 0f);
        }
        else
        {
            _animator.Play("Normal", 0, 0f);
        }

        _isOn = flag;
    }

    private void UseDialog(string imageID, ShopItemMan.Data data, Action action)
    {
        var events = new DialogSystem.ButtonEvents(() =>
        {
            // Confirming runs the caller's select callback first, then highlights this entry and
            // stores it as the current accessory; this code does not un-highlight any other entry.
            action();
            IsOn = true;
            Singleton<DreamMan>.Ins.NowAcceData = _acceData;
        });

        Singleton<DialogSystem>.Ins.CreateDialog(
            "dia_1704",
            events,
            imageID,
            new string[] { data.ContentName, data.ContentInfo });
    }

    private void UnuseDialog(string imageID, ShopItemMan.Data data)
    {
        var events = new DialogSystem.ButtonEvents(() =>
        {
            IsOn = false;
            // Unequipping falls back to the last entry of AcceDataList as the current accessory.
            Singleton<DreamMan>.Ins.NowAcceData =
            Singleton<DreamMan>.Ins.AcceDataList[Singleton<DreamMan>.Ins.AcceDataList.Count - 1];
        });

        Singleton<DialogSystem>.Ins.CreateDialog(
            "dia_1705",
            events,
            imageID,
            new string[] { data.ContentName, data.ContentInfo });
    }
}
