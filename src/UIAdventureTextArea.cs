/*
 * Shows adventure dialogue one character at a time and reports when the player has tapped to
 * continue. SetText loads a string, and Update then grows a float count at _textSpeed per second,
 * measured without rich-text tags, and writes the visible prefix to the main Text. A tap from the
 * button, a pointer click or the auto-play timer goes through OnWindowTap. That method either
 * completes the reveal at once or, once the text has ended, raises IsWindowTap for callers to poll
 * until the next SetText. SetTalker, SetNpcTexture and SetNpcBGDirection manage the name plate and
 * the portrait, and CheckFadeState hides the window when a fade-out finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using AB;

/// <summary>
/// UIAdventureTextArea.cs
/// アドベンチャーパートテキスト枠
/// 作成日: 2015/04/11
/// </summary>
public class UIAdventureTextArea : UIMonoBehaviour, IPointerClickHandler, IPointerExitHandler
{

    private string _talkerText = string.Empty;

    /// <summary>
    /// Number of characters revealed per second; at 10, a 25-character text takes 2.5 seconds.
    /// </summary>
    [SerializeField]
    private float _textSpeed = 10.0f;

    /// <summary>
    /// When false, OnWindowTap ignores every tap, so text can be neither skipped nor advanced and
    /// IsWindowTap stays false.
    /// </summary>
    [SerializeField]
    private bool _isEnableTapAction = true;

    private Text _mainText;
    private Text _talker;

    private Image _talkerLine;
    private Image _talkerBack;

    private string _fullText;
    private int _fullTextLength;

    /// <summary>
    /// Fractional count of revealed characters; it is truncated to int wherever it is compared or
    /// displayed.
    /// </summary>
    private float _textCount;

    /// <summary>
    /// Starts true so that Update reveals nothing before the first SetText.
    /// </summary>
    private bool _isTextEnd = true;
    private bool _isWindowTap;

    private Animator _textCursor;

    private GameObject _npcObject;

    public string _npcId = string.Empty;

    private List<Image> _npcImages;

    /// <summary>
    /// Num marks that no brightness has been applied yet, which forces SetNpcTexture to apply the
    /// next real direction.
    /// </summary>
    private AdventureEventMan.NPCDirection _npcDirection = AdventureEventMan.NPCDirection.Num;

    private FadeManager.State _fadeState;

    /// <summary>
    /// Seconds spent with the text finished and no voice playing; only OnWindowTap resets it.
    /// </summary>
    private float _autoPlayCount;

    void Awake()
    {
        _mainText = GetDeepChildComponent<Text>("Text");
        _talker = GetDeepChildComponent<Text>("TalkerName");
        _talkerLine = GetDeepChildComponent<Image>("TalkerLine");
        _talkerBack = GetDeepChildComponent<Image>("TalkerBG");

        _textCursor = GetDeepChildComponent<Animator>("Button");

        //テキスト進めるためのボタン
        var btn = GetDeepChildComponent<Button>("Button");
        btn.onClick.AddListener(OnWindowTap);

        _talker.text = string.Empty;
        // Hiding here depends on a root Image being present, because SetDisp only acts when that
        // Image's enabled flag differs from the request.
        SetDisp(false);
    }

    void Update()
    {

        if(_isTextEnd == false)
        {

            //テキスト終わってないとき
            if ((int)_textCount < _fullTextLength)
            {

                // For example, at 60 fps and speed 10 each frame adds about 0.167, so a
                // 25-character text reaches its end after 150 frames; the count is then clamped
                // and the cursor plays Pressed.
                _textCount += _textSpeed * Time.deltaTime;

                //文字数カウントが文字列の長さを超えたとき
                if ((int)_textCount >= _fullTextLength)
                {

                    _textCount = _fullTextLength;
                    _isTextEnd = true;
                    _textCursor.Play("Pressed", 0);

                }

            }
            else
            {

                //即時に文字列をセットして終了する
                _textCount = _fullTextLength;
                // Reached when the count is already at or past the length, for example with an
                // empty text of length 0 on the first Update after SetText.
                _isTextEnd = true;
                _textCursor.Play("Pressed", 0);

            }

        }

        //表示テキスト設定
        if ((int)_textCount > _mainText.text.GetLengthWithoutTag())
        {

            // The Text is rewritten only when the count passes the tag-free length already shown,
            // so frames that add less than a whole character leave it alone. SetText empties the
            // Text so that the reveal starts from zero.
            _mainText.text = _fullText.GetTextUpToMiddle((int)_textCount);

        }

        //オートモード（自動でテキストを進める）
        if (Singleton<MainSystem>.Ins.Option.IsAutoPlay)
        {

            //ボイス再生中はオートを止める
            if (!Singleton<SoundMan>.Ins.IsPlayVoice)
            {

                //テキスト終了後
                if (_isTextEnd)
                {

                    // For example, with a wait time of 2, the frame on which this passes 2 calls
                    // OnWindowTap. When taps are enabled, that call sets IsWindowTap and resets
                    // the counter, so the tap repeats every 2 seconds until the next SetText, with
                    // the sound played only the first time.
                    _autoPlayCount += Time.deltaTime;

                    //テキストウィンドウ展開後の待機時間
                    if (_autoPlayCount > Singleton<MainSystem>.Ins.ConfigAutoPlayWaitTime)
                    {
                        //テキスト進める
                        OnWindowTap();
                    }

                }
            }
        }

        // SetDisp only disables components, so this Update keeps running and polling the fade
        // while the window looks hidden.
        CheckFadeState();

    }

    //-------------------------------------------------------------------
    // UnityEventSystem
    //-------------------------------------------------------------------

    /// <summary>
    /// ポインタークリックの時
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {

        OnWindowTap();

    }

    /// <summary>
    /// ポインタが抜けたとき、後ろのオブジェクトのクリックイベントが発生するのを抑止.
    /// </summary>
    /// <param name="eventData">クリックした情報</param>
    public void OnPointerExit(PointerEventData eventData)
    {

        // With no press target stored, releasing the pointer after it has left produces no click
        // from this press, and clearing pointerDrag stops drag events from going to the old
        // target.
        eventData.pointerPress = null;
        eventData.pointerDrag = null;

    }

    //-------------------------------------------------------------------
    // パブリック
    //-------------------------------------------------------------------

    /// <summary>
    /// テキストの流し込みが終わっているか
    /// </summary>
    public bool IsTextEnd { get { return _isTextEnd; } }

    /// <summary>
    /// ウィンドウをタップした
    /// </summary>
    public bool IsWindowTap { get { return _isWindowTap; } }


    /// <summary>
    /// UI表示を設定する.
    /// </summary>
    /// <param name="flag">表示する</param>
    public void SetDisp(bool flag)
    {

        //表示するユニークなUIのみ表示させる

        //フラグが違うとき
        if (gameObject.GetComponent<Image>().enabled != flag)
        {

            //イメージ
            foreach (Image uiimage in GetComponentsInChildren<Image>())
            {

                // GetComponentsInChildren includes the root and the NPC portrait parented under
                // it, but only on active objects, so children on inactive objects keep their
                // current state.
                uiimage.enabled = flag;

            }

            //テキスト
            foreach (Text uitext in GetComponentsInChildren<Text>())
            {

                uitext.enabled = flag;

            }

            //名前ウィンドウ
            if (flag)
            {

                // The loops above have just switched the name plate on along with everything else,
                // so it stays visible only when a talker name is set.
                _talkerLine.enabled = _talkerText.HasValue();
                _talkerBack.enabled = _talkerText.HasValue();

            }
            else
            {

                _talkerLine.enabled = false;
                _talkerBack.enabled = false;

            }
        }

    }

    /// <summary>
    /// 会話相手の名前を設定する.
    /// </summary>
    /// <param name="name">表示名（他UIでないイベントからテキストデータにて表示名を空白にした場合、空白で処理する）</param>
    /// <param name="rawname">rawname</param>
    public void SetTalker(string name, string rawname = "")
    {
        if (_talkerText == name)
        {
            return;
        }

        //空白、なしの場合は非表示
        if (!(name.HasValue()) || (name == " " || name == "none"))
        {

            // An empty value, a single space or "none" all clear the name and hide the plate.
            name = string.Empty;

        }
        else
        {
            name = AddColor(name, rawname);
        }

        _talkerText = name;

        if (_talker != null)
        {

            _talker.text = _talkerText;

        }

        _talkerLine.enabled = _talkerText.HasValue();
        _talkerBack.enabled = _talkerText.HasValue();

    }

    /// <summary>
    /// 名前に色を付加する
    /// </summary>
    private string AddColor(string name, string rawname)
    {
        //プレイヤーで色変更する
        if (TextReplace.IsPlayerTag(rawname))
        {
            // The player check looks at rawname, while the fixed-name check uses the display name;
            // anyone else falls back to npc_00.
            name = name.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_01));
        }else if (name == "ハルト" || name == "アオイ"){
            name = name.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_00));
        }
        else
        {
            name = name.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.npc_00));
        }

        return name;
    }


    /// <summary>
    /// 表示するテキストをセットする
    /// </summary>
    /// <param name="text">テキスト</param>
    public void SetText(string text)
    {

        //タッチの判定をリセット
        _isWindowTap = false;

        //テキスト
        _fullText = text;

        //リッチテキストの記号を取り除いた文字数を格納
        _fullTextLength = _fullText.GetLengthWithoutTag();

        // Clearing _isWindowTap above makes callers wait for a fresh tap. The cursor plays Normal
        // while the text is revealed and Pressed once it ends.
        _isTextEnd = false;

        //カウントリセット
        _textCount = 0;
        _mainText.text = string.Empty;

        _textCursor.Play("Normal", 0);

    }


    /// <summary>
    /// NPC テクスチャ取得
    /// </summary>
    public void SetNpcTexture(string id, AdventureEventMan.NPCDirection npcEffect)
    {
        //前回と同一の場合処理を終了する
        if (_npcId == id && _npcDirection == npcEffect)
        {
            return;
        }

        // A new id replaces the portrait; the old object is destroyed before the load, so a failed
        // load or an empty id leaves no portrait shown.
        if (_npcId != id)
        {
            _npcId = id;

            //古いイメージの削除
            if (_npcObject != null)
            {
                Destroy(_npcObject);
            }

            if (_npcId.HasValue())
            {

                //ロード
                var npcPrefab = AssetBundleManager.LoadAsset("Prefabs/Images/NPC/" + _npcId);
                // A missing asset gives null instead of an exception, and the early return below
                // then skips the brightness step. Because _npcId is already stored, repeating the
                // same id and direction returns at the top without retrying the load.
                var l_sc = npcPrefab == null ? null : Instantiate(npcPrefab) as GameObject;
                _npcObject = l_sc;

                if (_npcObject == null)
                {
                    //ビルドミスでロードに失敗するとここに来ることがある
                    //その後の処理は実行する理由がなくなるので処理を終了する
                    return;
                }

                _npcObject.name = _npcId;

                // Inactive images are included so that later color and material changes reach
                // every part of the portrait.
                _npcImages = _npcObject.GetComponentsInChildren<Image>(true).ToList();

                _npcObject.transform.SetParent(transform, false);
                // As the first sibling, the portrait is drawn before the window's own graphics,
                // and so appears underneath them.
                _npcObject.transform.SetAsFirstSibling();

                //表示が変わったフラグを立てる
                //モノクロの場合反映が来ないので
                _npcDirection = AdventureEventMan.NPCDirection.Num;
            }
            else
            {
                _npcImages = null;
            }

        }

        //NPC明るさ反映
        if (_npcDirection != npcEffect && npcEffect != AdventureEventMan.NPCDirection.Num)
        {
            _npcDirection = npcEffect;

            if (_npcImages != null)
            {
                if(_npcDirection == AdventureEventMan.NPCDirection.Normal)
                {

                    _npcImages.ForEach(c => {  c.color = Color.white; });

                }
                else
                {
                    Color col = GetGrayColor(_npcId);

                    _npcImages.ForEach(c => { c.color = col; });
                }
            }
        }
    }

    /// <summary>
    /// 背景の明暗読み込み
    /// </summary>
    public void SetNpcBGDirection(AdventureEventMan.BGDirection bgDirection)
    {
        // Does nothing until a portrait with images has been loaded.
        if (_npcImages == null || _npcImages.isEmpty<Image>())
        {
            return;
        }

        Material mat = null;

        //暗い場合
        if (bgDirection == AdventureEventMan.BGDirection.Sepia)
        {

            //セピア状態のNPC
            mat = AssetBundleManager.LoadAsset<Material>("SepiaTone");

        }

        // Any direction other than Sepia leaves mat null, and a null material makes a UI Image
        // fall back to its default material, which removes the sepia look.
        foreach (Image image in _npcImages)
        {
            if (image != null)
            {

                image.material = mat;

            }

        }

    }

    /// <summary>
    /// 立ち絵イメージの影色を調整
    /// 基本色を控える
    /// ID～キャラクター毎に色が異なり明暗調整が変化する
    /// </summary>
    private Color GetGrayColor(string id)
    {

        // The two characters at four and three places from the end choose the character. For
        // example, an id ending in 0512 gives "05", which becomes 5 and selects npc_05. An id
        // shorter than four characters makes Substring throw.
        int charanum = Utility.ParseInt(id.Substring(id.Length - 4, 2));

        Color grayColor = new Color();

        switch(charanum)
        {

            //もよ
            case 0:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_00);
                break;

            //れん
            case 1:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_01);
                break;

            //クロサン
            case 2:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_02);
                break;

            //すみっこ
            case 3:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_03);
                break;

            //あいみ
            case 4:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_04);
                break;

            //さち
            case 5:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_05);
                break;

            //コウ
            case 6:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_06);
                break;

            //しろ
            case 7:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_07);
                break;

            //めい
            case 8:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_08);
                break;

            //ゆい
            case 9:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_09);
                break;

            //あさひ
            case 10:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_10);
                break;

            //ナギ
            case 11:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_11);
                break;

            //ミウ
            case 12:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_12);
                break;

            //ハナビ
            case 13:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_13);
                break;

            //オオカミ
            case 14:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_14);
                break;

            //バレスタ
            case 15:
                grayColor = ColorMan.GetColor(ColorDefine.Define.npc_15);
                break;

            default:
                // Numbers outside 0 to 15 are logged as errors and drawn untinted.
                Debug.LogError("GetGrayColor Error charanum " + charanum);
                grayColor = Color.white;
                break;
        }


        return grayColor;
    }


    //-------------------------------------------------------------------
    // プライベート
    //-------------------------------------------------------------------

    /// <summary>
    /// ウィンドウをタップした時の処理
    /// </summary>
    private void OnWindowTap()
    {

        //ウィンドウをタップしたときの処理を行うか
        if (_isEnableTapAction)
        {

            //テキストが終わっている場合
            if (_isTextEnd)
            {
                //決定
                if(_isWindowTap == false)
                {
                    // The sound plays only for the first tap after the text ends, because
                    // _isWindowTap stays true until the next SetText.
                    SoundMan.RequestSE(206, null);
                }
                _isWindowTap = true;
            }
            else
            {

                //ミニウィンドウ表示中は何もしない
                if (Singleton<AdventureSystem>.Ins.IsInMiniWindow())
                {

                    return;

                }


                //即時に文字列をセットして終了する
                _textCount = _fullText.Length;
                // The count becomes the full length including tags. With _isTextEnd set, Update
                // skips the reveal step, and only its display step writes the text up to that
                // count.
                _isTextEnd = true;

            }

            //オートプレイ時間をリセット
           
            _autoPlayCount = 0f;

        }

    }

    /// <summary>
    /// フェードの状態確認
    /// フェードアウトが終わったらUIを非表示にする
    /// </summary>
    private void CheckFadeState()
    {

        var state = Singleton<FadeManager>.Ins.FadeState;

        //フェードアウトが終了
        if (_fadeState == FadeManager.State.Changing && state == FadeManager.State.Fadeout)
        {

            // The window hides only on the frame where the state moves from Changing to Fadeout; a
            // jump to Fadeout without a Changing frame in between does not hide it.
            SetDisp(false);

        }

        _fadeState = state;
    }



}
