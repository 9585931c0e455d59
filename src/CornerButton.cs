/*
 * A singleton that drives four corner buttons (back, log, message, home), found by child name
 * beneath it. SetupInit wires them once. SetAction then binds each callback in a wrapper that
 * plays the button's sound after the callback, and a null callback hides that button. Each frame,
 * Update handles the Escape key, hides the button images while tutorial description mode is on,
 * and locks interaction during fades or scene changes. It also chooses the message button's badge
 * sprite. The _IsBack, _IsLog, _IsMsg and _IsHome flags record which buttons have actions, so
 * SetActive(true) can bring back only those.
 */
using System;
using UnityEngine;

public class CornerButton : Singleton<CornerButton>
{
    /// <summary>
    /// ボタンの種類
    /// </summary>
    public enum ButtonType
    {
        Back,
        Log,
        Msg,
        Home,
    }

    /// ////////////////////////////////////
    #region public変数

    #endregion

    /// ////////////////////////////////////
    #region private変数

    UIButton _BackButton;
    UIButton _LogButton;
    UIButton _MsgButton;
    UIButton _HomeButton;

    // フラグ
    bool _IsBack;
    bool _IsLog;
    bool _IsMsg;
    bool _IsHome;

    // 効果音
    SoundDefine.SEList _BackBtnSE = SoundDefine.SEList.UI_MENUBEEP;
    SoundDefine.SEList _LogBtnSE = SoundDefine.SEList.UI_MENUBEEP;
    SoundDefine.SEList _MsgBtnSE = SoundDefine.SEList.UI_MENUBEEP;
    SoundDefine.SEList _HomeBtnSE = SoundDefine.SEList.UI_MENUBEEP;

    // アニメーション
    Animator _BackBtnAnim;
    Animator _LogBtnAnim;
    Animator _MsgBtnAnim;
    Animator _HomeBtnAnim;

    // 初期化フラグ
    bool _IsEndInit;

    /// <summary>
    /// Holds the last seen TutorialController.isDescription, so Update calls setVisible only when
    /// that value changes and not every frame.
    /// </summary>
    bool isLocalFlagIsTutorial = false;

    /// <summary>
    /// メニューアイコン
    /// </summary>
    UnityEngine.UI.Image _MsgIcon;

    /// <summary>
    /// 「シナリオ」アイコン
    /// </summary>
    Sprite _ScenarioIconSprite;

    /// <summary>
    /// 「メッセージ」アイコン 
    /// </summary>
    Sprite _EtcIconSprite;

    // ボタンロック
    bool _isLockButton;

    #endregion

    /// ////////////////////////////////////
    #region unity function

    void Awake()
    {
        // SetAction also calls SetupInit, so it works whether it comes before or after Awake; the
        // _IsEndInit guard makes any later call do nothing.
        SetupInit();
    }

    void Start()
    {
        // チュートリアル
        bool isVisible = TutorialController.isDescription ? false : true;
        setVisible(isVisible);
        isLocalFlagIsTutorial = TutorialController.isDescription;
    }

    public void Update()
    {
        bool isForceLock = true;    // フォロー機能がなく、強制ロックに使うので

        CheckBackButton();

        // チュートリアルのon/off切替コード（連打防止チェック）
        if (isLocalFlagIsTutorial != TutorialController.isDescription)
        {
            bool isVisible = TutorialController.isDescription ? false : true;
            isLocalFlagIsTutorial = TutorialController.isDescription;
            setVisible(isVisible);
        }

        // Because == binds tighter than ||, this reads as IsFadeActive || (IsSceneChange == true);
        // for example, no fade with a scene change in progress gives true.
        bool isLock = Singleton<FadeManager>.Ins.IsFadeActive || Singleton<SceneMan>.Ins.IsSceneChange == isForceLock;

        // ボタンのロック処理（連打防止）
        if (_isLockButton != isLock)
        {
            this.setButtonsLock(isLock);
            _isLockButton = isLock;
        }

        // アイコン制御
        if (_MsgButton.gameObject.activeSelf == true)
        {
            _MsgIcon.gameObject.SetActive(true);
            _EtcIconSprite = _EtcIconSprite ?? ResourceManager.GetSprite("T_Mapparts_status01");
            _ScenarioIconSprite = _ScenarioIconSprite ?? ResourceManager.GetSprite("T_Mapparts_status00");

            if (UIMan.IsScenarioMessage() == true && CheckInteractive(ButtonType.Msg))
            {
                _MsgIcon.enabled = true;
                _MsgIcon.sprite = _ScenarioIconSprite;
            }

            else if (UIMan.IsEtcMessage() == true && CheckInteractive(ButtonType.Msg))
            {
                _MsgIcon.enabled = true;
                _MsgIcon.sprite = _EtcIconSprite;
            }

            else
            {
                _MsgIcon.enabled = false;
            }
        }
    }

    #endregion

    /// ////////////////////////////////////
    #region セット

    /// <summary>
    /// action削除
    /// </summary>
    public void ClearAction()
    {
        // Calling with every argument null hides all four buttons and gives each a no-op action
        // that would still play its sound.
        this.SetAction();
    }

    /// <summary>
    /// ボタンのアクションを渡しておきます
    /// null渡すで非表示になる。
    /// </summary>
    public void SetAction(Action back = null, Action log = null, Action msg = null, Action home = null)
    {
        SetupInit();
        SetAction(ref _BackButton, ref _IsBack, back, _BackBtnSE);
        SetAction(ref _LogButton, ref _IsLog, log, _LogBtnSE);
        SetAction(ref _MsgButton, ref _IsMsg, msg, _MsgBtnSE);
        SetAction(ref _HomeButton, ref _IsHome, home, _HomeBtnSE);
    }

    /// <summary>
    /// アクティブをボタンを一括で設定します
    /// 設定されたaction可否で個別に設定できるわけではないので注意
    /// </summary>
    public void SetActive(bool active)
    {
        // Activating brings back only buttons that had a non-null action at the last SetAction,
        // and it leaves the Image enabled state alone.
        if (active)
        {
            _BackButton.gameObject.SetActive(_IsBack);
            _LogButton.gameObject.SetActive(_IsLog);
            _MsgButton.gameObject.SetActive(_IsMsg);
            _HomeButton.gameObject.SetActive(_IsHome);
        }
        else
        {
            _BackButton.gameObject.SetActive(false);
            _LogButton.gameObject.SetActive(false);
            _MsgButton.gameObject.SetActive(false);
            _HomeButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ボタンのロック処理
    /// </summary>
    /// <param name="isLock"></param>
    public void setButtonsLock(bool isLock)
    {
        _BackButton.SetInteractive(!isLock);
        _LogButton.SetInteractive(!isLock);
        _MsgButton.SetInteractive(!isLock);
        _HomeButton.SetInteractive(!isLock);
    }

    /// <summary>
    /// ボタンの表示非表示
    /// </summary>
    /// <param name="value"></param>
    public void setVisible(bool value)
    {
        // Only the Image components are toggled and the objects stay active; CheckInteractive
        // treats a hidden image as not pressable, so Escape skips hidden buttons too.
        _BackButton.GetComponent<UnityEngine.UI.Image>().enabled = value;
        _LogButton.GetComponent<UnityEngine.UI.Image>().enabled = value;
        _MsgButton.GetComponent<UnityEngine.UI.Image>().enabled = value;
        _HomeButton.GetComponent<UnityEngine.UI.Image>().enabled = value;
    }

    /// <summary>
    /// ボタンのSEを個別で登録します
    /// この関数を呼んだときに指定しなかったSEはデフォルトSEで再生されます
    /// </summary>
    public void SetButtonSE(
          SoundDefine.SEList back = SoundDefine.SEList.UI_MENUBEEP
        , SoundDefine.SEList log = SoundDefine.SEList.UI_MENUBEEP
        , SoundDefine.SEList msg = SoundDefine.SEList.UI_MENUBEEP
        , SoundDefine.SEList home = SoundDefine.SEList.UI_MENUBEEP
        )
    {
        // The sounds are captured by value when SetAction builds each wrapper, so new sounds take
        // effect only at the next SetAction or ClearAction call.
        _BackBtnSE = back;
        _LogBtnSE = log;
        _MsgBtnSE = msg;
        _HomeBtnSE = home;
    }

    #endregion


    /// ////////////////////////////////////
    #region 内部関数


    /// <summary>
    /// 初期化
    /// </summary>
    void SetupInit()
    {
        if (_IsEndInit) return;

        // The message button's child is looked up as Btn_Mes, and each Animator comes from the
        // same child as its button.
        _BackButton = this.AddDeepChildComponent<UIButton>("Btn_Back");
        _LogButton = this.AddDeepChildComponent<UIButton>("Btn_Log");
        _MsgButton = this.AddDeepChildComponent<UIButton>("Btn_Mes");
        _HomeButton = this.AddDeepChildComponent<UIButton>("Btn_Home");

        _BackBtnAnim = this.GetDeepChildComponent<Animator>("Btn_Back");
        _LogBtnAnim = this.GetDeepChildComponent<Animator>("Btn_Log");
        _MsgBtnAnim = this.GetDeepChildComponent<Animator>("Btn_Mes");
        _HomeBtnAnim = this.GetDeepChildComponent<Animator>("Btn_Home");

        // The flag is set before SetAction because SetAction calls SetupInit; without it the two
        // would call each other without end.
        _IsEndInit = true;



        // All four buttons start hidden, with no-op actions, until a caller supplies real actions.
        SetAction();

        // アイコン
        _MsgIcon = this.GetDeepChildComponent<UnityEngine.UI.Image>("Btn_Mes/ExIcon");
    }

    /// <summary>
    /// ボタンごとの各メンバにセットアップ
    /// </summary>
    void SetAction(ref UIButton btn, ref bool isActive, Action act, SoundDefine.SEList se)
    {
        // A button counts as active only when it gets a real action. A null action becomes an
        // empty lambda, so the wrapper can call it without a check and still request the sound
        // afterwards.
        isActive = (act != null);
        act = act ?? (() => { });  // ラムダ式で割当て
        Action setupedAction = () =>
        {
            act();
            SoundMan.RequestSE(se);
        };
        btn.SetupAction(setupedAction);
        btn.gameObject.SetActive(isActive);
        btn.GetComponent<UnityEngine.UI.Image>().enabled = isActive;
    }

    /// <summary>
    /// Enumからボタンを取る
    /// </summary>
    UIButton GetButton(ButtonType type)
    {
        switch (type)
        {
            case ButtonType.Back: return _BackButton;
            case ButtonType.Log: return _LogButton;
            case ButtonType.Msg: return _MsgButton;
            case ButtonType.Home: return _HomeButton;
        }

        // Reached only for a value outside the four enum members; the error is reported and null
        // is returned.
        ErrorUI("ボタンがありません");
        return null;
    }

    /// <summary>
    /// Enumからアニメータを取る
    /// </summary>
    Animator GetAnimator(ButtonType type)
    {
        switch (type)
        {
            case ButtonType.Back: return _BackBtnAnim;
            case ButtonType.Log: return _LogBtnAnim;
            case ButtonType.Msg: return _MsgBtnAnim;
            case ButtonType.Home: return _HomeBtnAnim;
        }

        ErrorUI("アニメーターがありません");
        return null;
    }

    /// <summary>
    /// 戻るボタンのチェック
    /// エスケープで戻る、ホームとかを実行する
    /// </summary>
    void CheckBackButton()
    {
        // Escape is ignored during a scene change, during a fade, and while the latest dialog is
        // active.
        if (Singleton<SceneMan>.Ins.IsSceneChange) return;      // ロック中は無視
        if (Singleton<FadeManager>.Ins.IsFadeActive) return;

        DialogController dc = Singleton<DialogSystem>.Ins.GetLatestDialogController();

        // ダイアログシステムがアクティブなら、入力を抜ける
        if (dc != null && dc.isActive) return;

        // エスケープ
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape presses the first pressable button in the order Back, Home, Log; the message
            // button is never triggered this way.
            if (CheckInteractive(ButtonType.Back))
            {
                GetButton(ButtonType.Back).Action();
            }
            else if (CheckInteractive(ButtonType.Home))
            {
                GetButton(ButtonType.Home).Action();
            }
            else if (CheckInteractive(ButtonType.Log))
            {
                GetButton(ButtonType.Log).Action();
            }
            else
            {
                // 押せるボタンがなければ反応しない
            }
        }
    }

    bool CheckInteractive(ButtonType type)
    {
        UIButton btn = GetButton(type);

        // 実行出来る
        bool isCanDo = btn.IsInteractive();
        // アクティブで
        bool isActive = btn.gameObject.activeSelf;
        // 見えて
        bool isVisible = btn.GetComponent<UnityEngine.UI.Image>().enabled;
        // Enable
        Animator anim = GetAnimator(type);
        // The button counts as enabled unless IsName on its animator reports the Disabled state;
        // all four conditions must hold for the button to be pressable.
        bool isEnabled = !anim.IsName("Disabled");

        if (isActive && isCanDo && isVisible && isEnabled)
        {
            return true;
        }

        return false;
    }
    #endregion
}
