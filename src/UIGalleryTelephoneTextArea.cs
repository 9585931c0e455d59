/*
 * Shows one spoken line with its speaker, reveals the text character by character and reports
 * through IsTapWindow when the reader is done. Setup resets everything for a new line. Update
 * reveals text and runs auto-play until IsTapWindow becomes true, and after that it does nothing
 * until the next Setup. A tap counts only once the full text is shown.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIGalleryTelephoneTextArea : UIMonoBehaviour
{
    private Text   _talker     = null;
    private Text   _text       = null;
    private Animator _textCursor = null;
    private Button _textButton = null;
    private string _fullText         = string.Empty;
    private int    _fullTextCnt      = 0;
    private float  _textCnt          = 0.0f;
    private bool   _isEndText        = false;
    private float  _autoPlayCount    = 0.0f;


    public bool IsTapWindow { get; private set; }


    void Awake()
    {
        this._talker     = this.GetDeepChildComponent<Text>("TalkerName");
        this._text       = this.GetDeepChildComponent<Text>("Text");
        this._textCursor = this.GetDeepChildComponent<Animator>("TextCursor");

        this._textButton = this.GetDeepChildComponent<Button>("TextCursor");
        this._textButton.onClick.RemoveAllListeners();
        this._textButton.onClick.AddListener(this.TapWindow);
    }
    void Update()
    {
        if (this.IsTapWindow) return;
        this.UpdateText();
        this.AutoPlayAction();
    }


    public void Setup(string talker, string text)
    {
        string talkerName = TextReplace.ReplaceStr(talker);

        if (TextReplace.IsPlayerTag(talker))
        {
            this._talker.text = talkerName.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_01));
        }
        else
        {
            this._talker.text = talkerName.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_00));
        }

        this._text.text = string.Empty;
        this._fullText = TextReplace.ReplaceStr(text);
        // The length counts characters without markup tags, the same measure UpdateText uses for
        // progress.
        this._fullTextCnt = this._fullText.GetLengthWithoutTag();
        this._textCnt = 0;
        this._textCursor.Play("Normal");
        this._isEndText = false;

        this._autoPlayCount = 0;
        this.IsTapWindow = false;
    }


    private void UpdateText()
    {
        if (!this._isEndText)
        {
            if ((int)this._textCnt < this._fullTextCnt)
            {
                // Advances at 10 characters per second: at 60 frames per second each frame adds
                // about 0.17, so a 25-character line takes 2.5 seconds.
                this._textCnt += 10 * Time.deltaTime;

                if ((int)this._textCnt >= this._fullTextCnt)
                {
                    this._textCnt = this._fullTextCnt;
                    this._isEndText = true;
                    this._textCursor.Play("Pressed");
                }
            }
            else
            {
                // Reached when the text has no visible characters, so an empty line ends at once.
                this._textCnt = this._fullTextCnt;
                this._isEndText = true;
                this._textCursor.Play("Pressed");
            }
        }

        // 予め文字数カウントをしていなくて、ちょっと処理が重いので負荷対策
        if ((int)this._textCnt > this._text.text.GetLengthWithoutTag())
        {
            this._text.text = this._fullText.GetTextUpToMiddle((int)this._textCnt);
        }
    }
    private void AutoPlayAction()
    {
        if (Singleton<MainSystem>.Ins.Option.IsAutoPlay)
        {
            // 音声がすでに出力されていないか確認
            if (!Singleton<SoundMan>.Ins.IsPlayVoice && this._isEndText)
            {
                // Time builds up only while no voice is playing and the text is complete; only
                // Setup resets it.
                this._autoPlayCount += Time.deltaTime;
                if (this._autoPlayCount > Singleton<MainSystem>.Ins.ConfigAutoPlayWaitTime)
                {
                    this.TapWindow();
                }
            }
        }
    }
    private void TapWindow()
    {
        // Taps before the whole text is shown are ignored and do not skip the reveal.
        if (this._isEndText)
        {
            SoundMan.RequestSE(SoundDefine.SEList.UI_TEXTSKIP);
            this.IsTapWindow = true;
        }
    }

}
