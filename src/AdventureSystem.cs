/*
 * Drives the adventure scene's UI parts, which Awake looks up by path under this object:
 * backgrounds with cross-fade, NPC images through the text area, a mini window, a choice list, a
 * name dialog and the shop dialog. Choices are built by cloning a hidden template once per item. A
 * tap stores the item's idx in LastChoice and sets IsChoiceComplete, which callers poll. Shop
 * results are read back through SelectedItem and IsBackButton, and the latter depends on the flag
 * DispShopUI keeps. Sprites come from ResourceManager first, with the asset bundle as a fallback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AB;

/// <summary>
/// 冒険シーンのまとめ役
/// 背景・NPC・ミニウィンドウ・選択肢・名前入力・ショップ画面を、イベントとショップの進行役から受け持つ
/// </summary>
public class AdventureSystem : Singleton<AdventureSystem>
{
    /// <summary>
    /// 選択肢一つ。idx は選んだときに LastChoice に入る行ID
    /// </summary>
    public class ChoicesPair
    {
        public string idx;
        public string text;
        public bool enabled;
    }

    private const string NameDialogPath = "Prefabs/UI/NameInputDialog";

    private AdvEventController _Controller;
    private UIAdventureTextArea _TextArea;
    private UIAdventureShopDialog _ShopDialog;
    private Image _Bg;
    private Image _BgCross;
    private Image _MiniWindow;
    private GameObject _Choices;
    private Text _ChoicesTitle;
    private GameObject _ChoiceOrigin;
    private readonly List<GameObject> _ChoiceList = new List<GameObject>();
    private bool _IsShopShown;

    public bool IsChoiceComplete { get; private set; }

    public string LastChoice { get; set; }

    /// <summary>
    /// 表示中の背景ID
    /// </summary>
    public string BgId { get; private set; }

    /// <summary>
    /// 名前入力ダイアログ。閉じると null
    /// </summary>
    public Object NameUIObject { get; private set; }

    /// <summary>
    /// Reads the shop dialog's current selection directly, so it reflects whatever the dialog holds
    /// at the moment of the call.
    /// </summary>
    public UIAdventureShopDialog.Item SelectedItem { get { return _ShopDialog.SelectItem; } }

    /// <summary>
    /// ショップ画面が閉じるボタンで閉じられた
    /// </summary>
    public bool IsBackButton { get { return _IsShopShown && !_ShopDialog.gameObject.activeSelf; } }

    void Awake()
    {
        DestroyIfHaveInstance();

        LastChoice = string.Empty;
        BgId = string.Empty;

        // Each path is tried as a direct child path first. If that fails, the first segment is
        // searched for breadth-first anywhere below, then the rest of the path is resolved under
        // it.
        _TextArea = this.GetDeepChildComponent<UIAdventureTextArea>("UI/TextAreaPanel");
        _ShopDialog = this.GetDeepChildComponent<UIAdventureShopDialog>("UI/ShopDialog");
        _Bg = this.GetDeepChildComponent<Image>("BG");
        _BgCross = this.GetDeepChildComponent<Image>("BGCross");
        _MiniWindow = this.GetDeepChildComponent<Image>("UI/MiniWindow");
        _Choices = this.GetDeepChildObject("UI/Choices");
        _ChoicesTitle = this.GetDeepChildComponent<Text>("UI/Choices/Title");
        _ChoiceOrigin = this.GetDeepChildObject("UI/Choices/List/Choice");

        // The template stays hidden so that only its clones appear. Clones are created under the
        // template's own parent, so they land in the same list.
        _ChoiceOrigin.SetActive(false);
        _Choices.SetActive(false);
        _MiniWindow.gameObject.SetActive(false);
        _BgCross.gameObject.SetActive(false);
        _ShopDialog.gameObject.SetActive(false);
    }

    public void AddController(AdvEventController controller)
    {
        _Controller = controller;
    }

    /// <summary>
    /// コーナーボタンのログ：バックログを開く
    /// </summary>
    public void OnTapMenu()
    {
        // OnTapMenu and CloseBackLog each install the other on the corner button, so the log
        // button and the back button toggle the backlog open and closed.
        Singleton<BackLogManager>.Ins.SetDisp(true);
        // 開いている間は戻るボタンで閉じる
        Singleton<CornerButton>.Ins.SetAction(CloseBackLog, null);
    }

    private void CloseBackLog()
    {
        Singleton<BackLogManager>.Ins.SetDisp(false);
        Singleton<CornerButton>.Ins.SetAction(null, OnTapMenu);
    }

    // ---------------------------------------------------
    // 背景・NPC
    // ---------------------------------------------------
    public void SetBGTexture(string bgId)
    {
        BgId = bgId;
        _Bg.sprite = LoadSprite(bgId);
    }

    /// <summary>
    /// 今の背景を上に重ね、time 秒で消しながら新しい背景を見せる
    /// </summary>
    public void SetBGCrossFade(string bgId, float time)
    {
        // The current sprite is copied to the overlay at full opacity before SetBGTexture replaces
        // the base. The old picture therefore covers the new one until it fades out.
        _BgCross.sprite = _Bg.sprite;
        _BgCross.color = Color.white;
        _BgCross.gameObject.SetActive(true);
        SetBGTexture(bgId);
        StartCoroutine(CrossFade(time));
    }

    private IEnumerator CrossFade(float time)
    {
        // Alpha is 1 - t/time. For time 0.5, the overlay is at alpha 0.5 after 0.25 s. When time
        // is 0 or less, the loop never runs and the overlay is hidden at once.
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            _BgCross.color = new Color(1f, 1f, 1f, 1f - t / time);
            yield return null;
        }
        _BgCross.gameObject.SetActive(false);
    }

    /// <summary>
    /// 背景の明暗（セピアなら背景とNPCをセピアにする）
    /// </summary>
    public void SetBGDirection(AdventureEventMan.BGDirection direction)
    {
        // Num leaves both the background material and the NPC tone unchanged.
        if (direction == AdventureEventMan.BGDirection.Num)
        {
            return;
        }
        // Any direction other than Sepia clears the material back to the default.
        _Bg.material = direction == AdventureEventMan.BGDirection.Sepia ? AssetBundleManager.LoadAsset<Material>("SepiaTone") : null;
        _TextArea.SetNpcBGDirection(direction);
    }

    public void SetNPCTexture(string npcId, AdventureEventMan.NPCDirection direction)
    {
        _TextArea.SetNpcTexture(npcId, direction);
    }

    // ---------------------------------------------------
    // ミニウィンドウ（背景の前の小さな絵）
    // ---------------------------------------------------
    public void Set2DMiniWindow(string id, AdventureEventMan.WindowDirection direction)
    {
        // Directions other than In, Change and Out leave the window as it is.
        switch (direction)
        {
            case AdventureEventMan.WindowDirection.In:
            case AdventureEventMan.WindowDirection.Change:
                _MiniWindow.sprite = LoadSprite(id);
                _MiniWindow.gameObject.SetActive(true);
                break;
            case AdventureEventMan.WindowDirection.Out:
                _MiniWindow.gameObject.SetActive(false);
                break;
        }
    }

    public bool IsInMiniWindow()
    {
        return _MiniWindow.gameObject.activeSelf;
    }

    // ---------------------------------------------------
    // 選択肢
    // ---------------------------------------------------
    public void CreateChoicesUI(string title, ChoicesPair[] items)
    {
        // Previous clones are destroyed and the list is emptied before the new items are built.
        // The reset flag makes the new set clickable again.
        _ChoiceList.ForEach(o => Destroy(o));
        _ChoiceList.Clear();
        IsChoiceComplete = false;

        _ChoicesTitle.text = title;
        foreach (ChoicesPair item in items)
        {
            // The loop item is copied into a local so that each listener captures its own choice.
            ChoicesPair choice = item;
            GameObject obj = _ChoiceOrigin.Clone("Choice_" + choice.idx);
            obj.SetActive(true);
            obj.GetDeepChildComponent<Text>("Text").text = choice.text;
            Button button = obj.GetComponent<Button>();
            // Disabled choices are still shown but cannot be pressed.
            button.interactable = choice.enabled;
            button.onClick.AddListener(() => OnChoice(choice));
            _ChoiceList.Add(obj);
        }
        _Choices.SetActive(true);
    }

    private void OnChoice(ChoicesPair choice)
    {
        // Only the first press counts. Later presses are ignored until CreateChoicesUI resets the
        // flag.
        if (IsChoiceComplete)
        {
            return;
        }
        SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
        LastChoice = choice.idx;
        IsChoiceComplete = true;
        _Choices.SetActive(false);
    }

    // ---------------------------------------------------
    // 名前入力
    // ---------------------------------------------------
    /// <summary>
    /// 名前入力ダイアログを開く。決定で姓・名を保存して閉じる
    /// </summary>
    public void SetNameDialog()
    {
        // NameUIObject keeps the dialog. Once the OK button destroys it, Unity's overloaded
        // equality makes NameUIObject compare equal to null, which callers can use to tell that
        // the dialog has closed.
        GameObject dialog = CreateFromResources(NameDialogPath, this.GetDeepChildObject("UI").transform);
        NameUIObject = dialog;

        InputField lastName = dialog.GetDeepChildComponent<InputField>("LastName");
        InputField firstName = dialog.GetDeepChildComponent<InputField>("FirstName");
        // 名前が決まっていれば入れておく（未設定ならダイアログの初期値のまま）
        if (Singleton<TextReplace>.Ins.Reg_PL_M.HasValue())
        {
            lastName.text = Singleton<TextReplace>.Ins.Reg_PL_M;
            firstName.text = Singleton<TextReplace>.Ins.Reg_PL_N;
        }

        dialog.GetDeepChildComponent<Button>("OK").onClick.AddListener(() =>
        {
            SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
            // The field values are read at the moment OK is pressed, not when the dialog opens.
            Singleton<TextReplace>.Ins.SetPlayerNameFirst(lastName.text, firstName.text);
            Destroy(dialog);
        });
    }

    // ---------------------------------------------------
    // ショップ画面
    // ---------------------------------------------------
    public void CreateGeneralShopUI()
    {
        // The dialog is activated before its contents are built.
        DispShopUI(true);
        _ShopDialog.CreateGeneralShopUI();
    }

    public void CreateCafeteriaShopUI()
    {
        DispShopUI(true);
        _ShopDialog.CreateCafeteriaShopUI();
    }

    /// <summary>
    /// 商品を押せるようにして、選択を取り消す
    /// </summary>
    public void ShopUIReset()
    {
        _ShopDialog.SetButtonEnabled(true);
    }

    public void DispShopUI(bool disp)
    {
        // The flag records that the shop is meant to be visible. If the dialog deactivates itself
        // while the flag stays true, IsBackButton reports a back press. DispShopUI(false) clears
        // the flag, so a deliberate hide does not count as one.
        _IsShopShown = disp;
        _ShopDialog.gameObject.SetActive(disp);
    }

    private static Sprite LoadSprite(string id)
    {
        Sprite sprite = ResourceManager.GetSprite(id);
        // The asset bundle is consulted only when ResourceManager has no sprite for the id.
        return sprite != null ? sprite : AssetBundleManager.LoadAsset<Sprite>(id);
    }
}
