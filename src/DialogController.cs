/*
 * Drives one on-screen dialog of a fixed, Inspector-chosen type. It finds that type's text, image
 * and button widgets by hierarchy path, fills them from a message data record, and routes each
 * button press to a caller-supplied callback before closing itself. InitGetComponent must run once
 * before anything else, because it caches the widgets and attaches the click listeners. After
 * that, SetData fills the dialog and Open shows it. Close clears the callbacks, hides the object,
 * unregisters it from DialogSystem and destroys it if it is a clone. While the dialog is open and
 * its animation has finished, Update maps the Escape key onto a matching button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// DialogControllerの呼び出し用管理クラス
/// </summary>
public class DialogController : MonoBehaviour, IEventSystemHandler, INonPause
{
    /// <summary>
    /// Set true by Open and false by Close. Update ignores all input while this is false.
    /// </summary>
    [Header("現在使用されているか")]
    public bool isActive = false;
    /// <summary>
    /// When true, Close destroys the whole GameObject 0.1 seconds after hiding it, instead of
    /// keeping it for reuse.
    /// </summary>
    [Header("複製されたものかどうか")]
    public bool isClone = false;

    /// <summary>
    /// Set in the Inspector. It picks which Init method and widget paths InitGetComponent uses, and
    /// SetData rejects any data whose useType differs from it.
    /// </summary>
    [Header("自身のダイアログ種類")]
    [SerializeField]
    DialogSystem.DialogType _curretType;
    public DialogSystem.DialogType currentType
    {
        get { return _curretType; }
    }

    /// <summary>
    /// Callbacks from the latest SetData. SetData replaces them wholesale, and Close nulls all
    /// four, so a click arriving after Close finds no callback to run.
    /// </summary>
    DialogSystem.ButtonEvents _events = new DialogSystem.ButtonEvents();

    // UI Parts
    Button btn0Cache;
    /// <summary>
    /// These widget references, along with btn0Cache, are filled only by the Init method for this
    /// dialog's type. Widgets that type does not use stay null, and null buttons get no click
    /// listener.
    /// </summary>
    Button btn1Cache;
    Button btn2Cache;
    Button btnCCache;
    Button btnBGCache;
    Text btn0tCache;
    Text btn1tCache;
    Text btn2tCache;
    Text titleTextCache;
    Text mainTextCache;
    Image imageCache;
    Image imageLargeIcon;
    Image imageKeyIcon;

    /// <summary>
    /// Only Type30 and Type31 set this scrolling list view.
    /// </summary>
    ScrollRect scrollRectCache;

    /// <summary>
    /// Sound effect played for each button. SetData resets all four to these defaults, so values
    /// from SetButtonSE last only until the next SetData.
    /// </summary>
    SoundDefine.SEList _btn0SE = SoundDefine.SEList.UI_OK;
    SoundDefine.SEList _btn1SE = SoundDefine.SEList.UI_OK;
    SoundDefine.SEList _btn2SE = SoundDefine.SEList.UI_OK;
    SoundDefine.SEList _btnCSE = SoundDefine.SEList.UI_MENUBEEP;

    Animator _animator;

    public Animator animator
    {
        get
        {
            // Looks up the Animator on the "Window" child on first access and reuses the cached
            // one afterwards.
            _animator = _animator ?? this.FindGameObject("Window").GetComponent<Animator>();
            return _animator;
        }
    }

    // パラメータをセットしてダイアログを生成する(ExcelDataでデータを使用する)
    public void SetData(DialogSystem.ExcelMessageData data, DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents(), string[] textargs = null, string imageID = "")
    {
        // On a type mismatch, the error is logged and button0event runs at once. The caller's
        // first-button continuation still happens, but no widget is touched and the new events are
        // not stored.
        if (data.useType != _curretType)
        {
            // データの形式が一致しない場合実行し即終了する
            Debug.LogError(string.Format("DialogController 形式が一致しません current {0} , data {1}", _curretType.ToString(), data.useType.ToString()));
            if (events.button0event != null) events.button0event();
            return;
        }

        // Stored before any widget work, so the click handlers use these callbacks from now on.
        _events = events;

        // 各テキスト類をひとつずつ処理
        if (titleTextCache != null) titleTextCache.text = TextReplace.ReplaceStr(data.titleText);
        // The main text is a format string filled from textargs before ReplaceStr runs. For
        // example, mainText "Got {0} x{1}" with textargs {"Key","2"} becomes "Got Key x2".
        if (mainTextCache != null) mainTextCache.text = TextReplace.ReplaceStr(string.Format(data.mainText, textargs));

        // The image changes only when the data asks for one. A non-empty orderImage in the data
        // wins over the imageID argument.
        if (imageCache != null && data.isUseImage)
        {
            if (data.orderImage.HasValue())
            {
                imageCache.sprite = ResourceManager.GetSprite(data.orderImage);
            }
            else
            {
                imageCache.sprite = ResourceManager.GetSprite(imageID);
            }
        }
        // Key badge visibility follows the data; SetKey can change it afterwards without a new
        // SetData.
        if (imageKeyIcon) imageKeyIcon.enabled = data.isKey;

        // Loupe mode makes the image tappable. It shows the large icon, enables the image's
        // Button, and reuses an existing UIButton or adds one the first time.
        if (data.isLoupe)
        {
            imageLargeIcon.gameObject.SetActive(true);
            var btn = imageCache.GetComponent<Button>();
            btn.enabled = true;
            var btnUI = imageCache.gameObject.GetComponent<UIButton>();
            if (btnUI == null)
            {
                btnUI = imageCache.gameObject.AddComponent<UIButton>();
            }
            // Runs on image tap. It turns off DialogSystem's raycaster, finds the item whose
            // IconID equals the imageID captured at this SetData call, then the gallery entry with
            // that item's ID. Still entries open a still, CutIn entries open an item by the
            // gallery ImageID, and anything else opens an item by imageID. The dialog itself is
            // not closed here.
            Action action = () =>
            {
                Singleton<DialogSystem>.Ins.SetActiveRaycaster(false);
                var itemData   = Singleton<ItemMan>.Ins.DataList.FirstOrDefault(d => d.IconID == imageID);
                var galleryData = Singleton<ItemMan>.Ins.GalleryDataList.FirstOrDefault(d => d.ID == itemData.ID);
                if(galleryData.GalleryType == ItemMan.ItemGalleryType.Still)
                {
                    Singleton<StillController>.Ins.OpenStill(galleryData.ImageID);
                }else if(galleryData.GalleryType == ItemMan.ItemGalleryType.CutIn)
                {
                    Singleton<StillController>.Ins.OpenItem(galleryData.ImageID);
                }
                else
                {
                    Singleton<StillController>.Ins.OpenItem(imageID);
                }
            };
            btnUI.SetupAction(action);
       }
        else
        {
            // Without loupe, the large icon is hidden and the image's Button disabled, so taps on
            // the image do nothing.
            if (imageLargeIcon != null)
            {
                imageLargeIcon.gameObject.SetActive(false);
            }
            if (imageCache != null)
            {
                var btn = imageCache.GetComponent<Button>();
                if( btn != null)
                {
                    btn.enabled = false;
                }
            }
        }

        // A label is overwritten only when the data supplies text for it; otherwise the previous
        // label stays. This matters because Escape handling matches on the displayed label.
        if (btn0tCache != null && data.buttonText1.HasValue()) btn0tCache.text = TextReplace.ReplaceStr(data.buttonText1);
        if (btn1tCache != null && data.buttonText2.HasValue()) btn1tCache.text = TextReplace.ReplaceStr(data.buttonText2);
        if (btn2tCache != null && data.buttonText3.HasValue()) btn2tCache.text = TextReplace.ReplaceStr(data.buttonText3);

        // The background panel acts as a cancel button only for the types IsBackCancel allows.
        if (btnBGCache != null) btnBGCache.enabled = IsBackCancel(data);

        // In a Unity ScrollRect, 0 is the bottom of the vertical range.
        if (scrollRectCache != null) scrollRectCache.verticalNormalizedPosition = 0;

        // Reset after every SetData, so SetButtonSE has to be called after SetData to take effect.
        _btn0SE = SoundDefine.SEList.UI_OK;
        _btn1SE = SoundDefine.SEList.UI_OK;
        _btn2SE = SoundDefine.SEList.UI_OK;
        _btnCSE = SoundDefine.SEList.UI_MENUBEEP;
    }

    /// <summary>
    /// ダイアログの背景タッチでキャンセルできるかどうかの判定
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    bool IsBackCancel(DialogSystem.ExcelMessageData data)
    {
        // Only Type20, Type41, Type51 and Type53 return true. These are exactly the types whose
        // Init methods cache the CloseBtn. Type60 and any unlisted value fall through to false.
        switch (data.useType)
        {
            case DialogSystem.DialogType._invaild:
               return false;
            case DialogSystem.DialogType.Type00:
                return false;
            case DialogSystem.DialogType.Type01:
                return false;
            case DialogSystem.DialogType.Type02:
                return false;
            case DialogSystem.DialogType.Type03:
                return false;
            case DialogSystem.DialogType.Type10:
                return false;
            case DialogSystem.DialogType.Type11:
                return false;
            case DialogSystem.DialogType.Type12:
                return false;
            case DialogSystem.DialogType.Type13:
                return false;
            case DialogSystem.DialogType.Type20:
                return true;
            case DialogSystem.DialogType.Type30:
                return false;
            case DialogSystem.DialogType.Type31:
                return false;
            case DialogSystem.DialogType.Type40:
                return false;
            case DialogSystem.DialogType.Type41:
                return true;
            case DialogSystem.DialogType.Type50:
                return false;
            case DialogSystem.DialogType.Type51:
                return true;
            case DialogSystem.DialogType.Type52:
                return false;
            case DialogSystem.DialogType.Type53:
                return true;
        }

        return false;
    }


    /// <summary>
    /// The object is activated and marked active before the open trigger is set, so Update starts
    /// watching input from the next frame.
    /// </summary>
    public void Open()
    {
        gameObject.SetActive(true);
        isActive = true;
        
        animator.SetTrigger(AnimState_CheckDialog.OpenTriggerHash);
    }

    public void Close()
    {
        // The close trigger is set, but the object is deactivated in the same call. Because the
        // click handlers call this after running a callback, a callback that calls SetData and
        // Open on this same controller is undone by the Close that follows.
        animator.SetTrigger(AnimState_CheckDialog.CloseTriggerHash);
        _events.button0event = null;
        _events.button1event = null;
        _events.button2event = null;
        _events.buttonCancel = null;
        gameObject.SetActive(false);
        isActive = false;
        // Unregistering from DialogSystem happens for every close, clone or not.
        Singleton<DialogSystem>.Ins.RemoveActive(this);
        if (isClone)
        {
            Destroy(gameObject, 0.1f);
        }
    }

    /// <summary>
    /// Overrides only until the next SetData, which resets all four sounds.
    /// </summary>
    public void SetButtonSE(
        SoundDefine.SEList btn0 = SoundDefine.SEList.UI_OK,
        SoundDefine.SEList btn1 = SoundDefine.SEList.UI_OK,
        SoundDefine.SEList btn2 = SoundDefine.SEList.UI_OK,
        SoundDefine.SEList btnC = SoundDefine.SEList.UI_MENUBEEP)
    {
        _btn0SE = btn0;
        _btn1SE = btn1;
        _btn2SE = btn2;
        _btnCSE = btnC;
    }

    public void SetKey(bool isKey)
    {
        if (imageKeyIcon) imageKeyIcon.enabled = isKey;
    }

    void Start()
    {
    }

    /// <summary>
    /// Call exactly once per instance before SetData. Each call adds the click listeners again, so
    /// calling it twice makes one click run its handler twice. The title is looked up for every
    /// type. For _invaild and any unlisted type, only the title gets cached.
    /// </summary>
    public void InitGetComponent()
    {
        // タイトルは共用
        titleTextCache = this.FindGameObject("Window/Title/Text00").GetComponent<Text>();

        switch (_curretType)
        {
            case DialogSystem.DialogType._invaild:
                break;
            case DialogSystem.DialogType.Type00:
                InitType00();
                break;
            case DialogSystem.DialogType.Type01:
                InitType01();
                break;
            case DialogSystem.DialogType.Type02:
                InitType02();
                break;
            case DialogSystem.DialogType.Type03:
                InitType03();
                break;
            case DialogSystem.DialogType.Type10:
                InitType10();
                break;
            case DialogSystem.DialogType.Type11:
                InitType11();
                break;
            case DialogSystem.DialogType.Type12:
                InitType12();
                break;
            case DialogSystem.DialogType.Type13:
                InitType13();
                break;
            case DialogSystem.DialogType.Type20:
                InitType20();
                break;
            case DialogSystem.DialogType.Type30:
                InitType30();
                break;
            case DialogSystem.DialogType.Type31:
                InitType31();
                break;
            case DialogSystem.DialogType.Type40:
                // Type40/41, Type50/51 and Type52/53 share one Init each. The true argument
                // additionally caches the CloseBtn.
                InitType401();
                break;
            case DialogSystem.DialogType.Type41:
                InitType401(true);
                break;
            case DialogSystem.DialogType.Type50:
                InitType501();
                break;
            case DialogSystem.DialogType.Type51:
                InitType501(true);
                break;
            case DialogSystem.DialogType.Type52:
                InitType523();
                break;
            case DialogSystem.DialogType.Type53:
                InitType523(true);
                break;
            case DialogSystem.DialogType.Type60:
                InitType60();
                break;
            default:
                break;

        }

        // ボタンにイベントを追加
        if (btn0Cache != null) btn0Cache.onClick.AddListener(OnClickBtn0);
        if (btn1Cache != null) btn1Cache.onClick.AddListener(OnClickBtn1);
        if (btn2Cache != null) btn2Cache.onClick.AddListener(OnClickBtn2);
        if (btnCCache != null) btnCCache.onClick.AddListener(OnClickCancel);
        // The background panel and the close button both go to OnClickCancel, so a background tap
        // runs buttonCancel. SetData enables the panel's Button only when IsBackCancel allows it.
        if (btnBGCache != null) btnBGCache.onClick.AddListener(OnClickCancel);
    }

    /// <summary>
    /// Image text area with a key badge and a two-button row. No large icon is cached for this
    /// type.
    /// </summary>
    void InitType00()
    {
        mainTextCache = this.FindGameObject("Window/TextAreaSet_0/Text_0").GetComponent<Text>();
        imageCache = this.FindGameObject("Window/TextAreaSet_0/Image").GetComponent<Image>();
        btn0Cache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_OK").GetComponent<Button>();

        btn1Cache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_Cancel").GetComponent<Button>();
        btnBGCache = this.FindGameObject("BlackPanel").GetComponent<Button>();

        imageKeyIcon = this.FindGameObject("Window/TextAreaSet_0/Image/Icon_Ex").GetComponent<Image>();


        btn0tCache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_OK/Text").GetComponent<Text>();
        btn1tCache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_Cancel/Text").GetComponent<Text>();
    }

    /// <summary>
    /// Same text area as Type00 with a single button, plus the large icon used in loupe mode.
    /// </summary>
    void InitType01()
    {
        mainTextCache = this.FindGameObject("Window/TextAreaSet_0/Text_0").GetComponent<Text>();
        imageCache = this.FindGameObject("Window/TextAreaSet_0/Image").GetComponent<Image>();
        btn0Cache = this.FindGameObject("Window/ButtonSet_1/DialogButton1_OK").GetComponent<Button>();

        btnBGCache = this.FindGameObject("BlackPanel").GetComponent<Button>();
        imageLargeIcon = this.FindGameObject("Window/TextAreaSet_0/Image/IconBG").GetComponent<Image>();
        imageKeyIcon = this.FindGameObject("Window/TextAreaSet_0/Image/Icon_Ex").GetComponent<Image>();

        btn0tCache = this.FindGameObject("Window/ButtonSet_1/DialogButton1_OK/Text").GetComponent<Text>();
    }

    /// <summary>
    /// Second image text area with two buttons; Type03 is the one-button variant.
    /// </summary>
    void InitType02()
    {
        mainTextCache = this.FindGameObject("Window/TextAreaSet_2/Text_0").GetComponent<Text>();
        imageCache = this.FindGameObject("Window/TextAreaSet_2/Image").GetComponent<Image>();
        btn0Cache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_OK").GetComponent<Button>();

        btn1Cache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_Cancel").GetComponent<Button>();
        btnBGCache = this.FindGameObject("BlackPanel").GetComponent<Button>();

        btn0tCache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_OK/Text").GetComponent<Text>();
        btn1tCache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_Cancel/Text").GetComponent<Text>();
    }

    void InitType03()
    {
        mainTextCache = this.FindGameObject("Window/TextAreaSet_2/Text_0").GetComponent<Text>();
        imageCache = this.FindGameObject("Window/TextAreaSet_2/Image").GetComponent<Image>();
        btn0Cache = this.FindGameObject("Window/ButtonSet_1/DialogButton1_OK").GetComponent<Button>();

        btnBGCache = this.FindGameObject("BlackPanel").GetComponent<Button>();

        btn0tCache = this.FindGameObject("Window/ButtonSet_1/DialogButton1_OK/Text").GetComponent<Text>();
    }

    /// <summary>
    /// Text-only area with two buttons; Type12 uses the same paths, and Type11 and Type13 are the
    /// one-button variants.
    /// </summary>
    void InitType10()
    {
        mainTextCache = this.FindGameObject("Window/TextAreaSet_1/Text_1").GetComponent<Text>();
        btn0Cache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_OK").GetComponent<Button>();

        btn1Cache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_Cancel").GetComponent<Button>();
        btnBGCache = this.FindGameObject("BlackPanel").GetComponent<Button>();

        btn0tCache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_OK/Text").GetComponent<Text>();
        btn1tCache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_Cancel/Text").GetComponent<Text>();
    }

    void InitType11()
    {
        mainTextCache = this.FindGameObject("Window/TextAreaSet_1/Text_1").GetComponent<Text>();
        btn0Cache = this.FindGameObject("Window/ButtonSet_1/DialogButton1_OK").GetComponent<Button>();

        btnBGCache = this.FindGameObject("BlackPanel").GetComponent<Button>();

        btn0tCache = this.FindGameObject("Window/ButtonSet_1/DialogButton1_OK/Text").GetComponent<Text>();
    }

    void InitType12()
    {
        mainTextCache = this.FindGameObject("Window/TextAreaSet_1/Text_1").GetComponent<Text>();
        btn0Cache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_OK").GetComponent<Button>();

        btn1Cache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_Cancel").GetComponent<Button>();
        btnBGCache = this.FindGameObject("BlackPanel").GetComponent<Button>();

        btn0tCache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_OK/Text").GetComponent<Text>();
        btn1tCache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_Cancel/Text").GetComponent<Text>();
    }

    void InitType13()
    {
        mainTextCache = this.FindGameObject("Window/TextAreaSet_1/Text_1").GetComponent<Text>();
        btn0Cache = this.FindGameObject("Window/ButtonSet_1/DialogButton1_OK").GetComponent<Button>();

        btnBGCache = this.FindGameObject("BlackPanel").GetComponent<Button>();

        btn0tCache = this.FindGameObject("Window/ButtonSet_1/DialogButton1_OK/Text").GetComponent<Text>();
    }

    /// <summary>
    /// No OK button; this type closes only through the close button, the background panel or the
    /// Escape key.
    /// </summary>
    void InitType20()
    {
        mainTextCache = this.FindGameObject("Window/TextAreaSet_3/Text_3").GetComponent<Text>();
        btnCCache = this.FindGameObject("Window/CloseBtn").GetComponent<Button>();
        btnBGCache = this.FindGameObject("BlackPanel").GetComponent<Button>();
    }

    /// <summary>
    /// Scrolling list text with two buttons; Type31 is the one-button variant.
    /// </summary>
    void InitType30()
    {
        mainTextCache = this.FindGameObject("Window/TextAreaSet_4/List/Text_4").GetComponent<Text>();
        scrollRectCache = this.FindGameObject("Window/TextAreaSet_4").GetComponent<ScrollRect>();
        btn0Cache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_OK").GetComponent<Button>();

        btn1Cache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_Cancel").GetComponent<Button>();
        btnBGCache = this.FindGameObject("BlackPanel").GetComponent<Button>();

        btn0tCache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_OK/Text").GetComponent<Text>();
        btn1tCache = this.FindGameObject("Window/ButtonSet_0/DialogButton0_Cancel/Text").GetComponent<Text>();
    }

    void InitType31()
    {
        mainTextCache = this.FindGameObject("Window/TextAreaSet_4/List/Text_4").GetComponent<Text>();
        scrollRectCache = this.FindGameObject("Window/TextAreaSet_4").GetComponent<ScrollRect>();
        btn0Cache = this.FindGameObject("Window/ButtonSet_1/DialogButton1_OK").GetComponent<Button>();

        btnBGCache = this.FindGameObject("BlackPanel").GetComponent<Button>();

        btn0tCache = this.FindGameObject("Window/ButtonSet_1/DialogButton1_OK/Text").GetComponent<Text>();
    }

    /// <summary>
    /// Two choice buttons from ButtonSet_2 with main text. Cancelable types also get the close
    /// button.
    /// </summary>
    void InitType401(bool isCancelable = false)
    {
        mainTextCache = this.FindGameObject("Window/TextAreaSet_5/Text_5").GetComponent<Text>();
        btn0Cache = this.FindGameObject("Window/ButtonSet_2/DialogButton2_T0").GetComponent<Button>();
        btn0tCache = this.FindGameObject("Window/ButtonSet_2/DialogButton2_T0/Text").GetComponent<Text>();
        btn1Cache = this.FindGameObject("Window/ButtonSet_2/DialogButton2_T1").GetComponent<Button>();
        btn1tCache = this.FindGameObject("Window/ButtonSet_2/DialogButton2_T1/Text").GetComponent<Text>();

        btnBGCache = this.FindGameObject("BlackPanel").GetComponent<Button>();

        if (isCancelable)
        {
            btnCCache = this.FindGameObject("Window/CloseBtn").GetComponent<Button>();
        }
    }

    /// <summary>
    /// No main text is cached, so SetData sets only the title, image settings and button labels for
    /// these types.
    /// </summary>
    void InitType501(bool isCancelable = false)
    {
        btn0Cache = this.FindGameObject("Window/ButtonSet_3/DialogButton3_T0").GetComponent<Button>();
        btn0tCache = this.FindGameObject("Window/ButtonSet_3/DialogButton3_T0/Text").GetComponent<Text>();
        btn1Cache = this.FindGameObject("Window/ButtonSet_3/DialogButton3_T1").GetComponent<Button>();
        btn1tCache = this.FindGameObject("Window/ButtonSet_3/DialogButton3_T1/Text").GetComponent<Text>();

        btnBGCache = this.FindGameObject("BlackPanel").GetComponent<Button>();

        if (isCancelable)
        {
            btnCCache = this.FindGameObject("Window/CloseBtn").GetComponent<Button>();
        }
    }

    /// <summary>
    /// Three choice buttons. The third, in slot 2, is the object named DialogButton4_T3.
    /// </summary>
    void InitType523(bool isCancelable = false)
    {
        btn0Cache = this.FindGameObject("Window/ButtonSet_4/DialogButton4_T0").GetComponent<Button>();
        btn0tCache = this.FindGameObject("Window/ButtonSet_4/DialogButton4_T0/Text").GetComponent<Text>();
        btn1Cache = this.FindGameObject("Window/ButtonSet_4/DialogButton4_T1").GetComponent<Button>();
        btn1tCache = this.FindGameObject("Window/ButtonSet_4/DialogButton4_T1/Text").GetComponent<Text>();

        btn2Cache = this.FindGameObject("Window/ButtonSet_4/DialogButton4_T3").GetComponent<Button>();
        btn2tCache = this.FindGameObject("Window/ButtonSet_4/DialogButton4_T3/Text").GetComponent<Text>();

        btnBGCache = this.FindGameObject("BlackPanel").GetComponent<Button>();

        if (isCancelable)
        {
            btnCCache = this.FindGameObject("Window/CloseBtn").GetComponent<Button>();
        }
    }
    /// <summary>
    /// No buttons or background panel are cached, so neither clicks nor Escape close this type; it
    /// closes only when Close is called directly.
    /// </summary>
    void InitType60()
    {
        mainTextCache = this.FindGameObject("Window/TextAreaSet_6/Text_6").GetComponent<Text>();
    }

    /// <summary>
    /// Every button handler follows the same order: play that button's sound, run its callback if
    /// set, then Close.
    /// </summary>
    void OnClickBtn0()
    {
        SoundMan.RequestSE(_btn0SE);

        if (_events.button0event != null)
        {
            _events.button0event();
        }
        Close();

    }

    void OnClickBtn1()
    {
        SoundMan.RequestSE(_btn1SE);

        if (_events.button1event != null)
        {
            _events.button1event();
        }
        Close();

    }

    void OnClickBtn2()
    {
        SoundMan.RequestSE(_btn2SE);

        if (_events.button2event != null)
        {
            _events.button2event();
        }
        Close();

    }

    void OnClickCancel()
    {
        SoundMan.RequestSE(_btnCSE);

        if (_events.buttonCancel != null)
        {
            _events.buttonCancel();
        }
        Close();

    }

    /// <summary>
    /// Escape is handled only while the dialog is active and after the animator reports the
    /// "CheckDialog" animation has ended. Presses during the open animation are ignored.
    /// </summary>
    void Update()
    {
        if (!isActive)
        {
            return;
        }


        if (!animator.IsEndAnimation("CheckDialog"))
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            //ボタンのテキストで判定
            if (CheckButtonText("Cancel"))
            {
                return;
            }           


            // キャンセルボタンが存在していて有効ならタッチ判定と同じ処理へ飛ばす
            if (btnCCache != null && btnCCache.interactable)
            {
                OnClickCancel();
            }
            else
            {
                // 適当に次回のダイアログなど自動で出すことも可能
            }
            
        }
    }

    /// <summary>
    /// Compares the displayed label exactly and case-sensitively, checking slots 0, 1, 2 in order
    /// and pressing the first match whose Button is interactable. For example, Type00 with
    /// buttonText2 "Cancel" makes Escape press btn1 and run button1event. Returns true only when a
    /// button was pressed.
    /// </summary>
    bool CheckButtonText(string text)
    {
        if (btn0tCache != null && btn0tCache.text == text && btn0Cache.interactable)
        {
            OnClickBtn0();
            return true;
        }
        else if (btn1tCache != null && btn1tCache.text == text && btn1Cache.interactable)
        {
            OnClickBtn1();
            return true;
        }
        else if (btn2tCache != null && btn2tCache.text == text && btn2Cache.interactable)
        {
            OnClickBtn2();
            return true;
        }

        return false;
    }

}
