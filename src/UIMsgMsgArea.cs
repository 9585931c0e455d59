/*
 * Drives the message input area, which has two variants: a plain one for short text and a
 * scrolling one for longer text. SetupAction must run first, because it resolves every child
 * reference, wires both buttons to the same push action and blanks the text. SetText shows one
 * variant and hides the other, and IsEmpty reads whichever variant is active. Tap and writing
 * state are applied to both variants, so switching between them keeps the same state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMsgMsgArea : UIMonoBehaviour
{
    // 入力エリア ---------------------------
    GameObject _InputAreaObj;        // 通常
    GameObject _InputAreaScrollObj;	// スクロール

    ScrollRect _InputAreaScroll;
    UIButton _InputAreaButton;
    UIButton _InputAreaScrollButton;

    Animator _inputAreaAnim;
    Animator _inputAreaScrollAnim;

    public void SetText(string msg)
    {
        var line = msg.CountLine();
        // Up to three lines use the plain area; a four-line message goes to the scroll area, which
        // is reset to the top (1.0).
        if (line <= 3)
        {
            _InputAreaObj.SetActive(true);
            _InputAreaScrollObj.SetActive(false);
            _InputAreaButton.SetText(msg, "Text");
        }
        else
        {
            _InputAreaObj.SetActive(false);
            _InputAreaScrollObj.SetActive(true);
            _InputAreaScroll.verticalNormalizedPosition = 1.0f;
            _InputAreaScrollButton.SetText(msg, "Text");
        }
    }

    public void SetEmptyText()
    {
        // Uses a single space rather than an empty string; IsEmpty counts both as empty.
        SetText(" ");
    }

    public void SetCanTap(bool canTap)
    {
        // Enabled and interactive are set together on both variants so the hidden one matches when
        // SetText switches over.
        _InputAreaButton.SetEnabled(canTap);
        _InputAreaScrollButton.SetEnabled(canTap);
        _InputAreaButton.SetInteractive(canTap);
        _InputAreaScrollButton.SetInteractive(canTap);

        // タップ可能で、チュートリアル未終了の場合は強制的に淡色にする
        if (!Singleton<TutorialMan>.Ins.IsTutorialEnd && canTap == true)
        {
            // The buttons stay tappable; only their look is forced to the Disabled animation
            // state, played from its start.
            _inputAreaAnim.Play("Disabled", 0, 0.0f);
            _inputAreaScrollAnim.Play("Disabled", 0, 0.0f);
        }
    }

    public void SetupAction(Action pushAction)
    {
        _InputAreaObj = this.GetDeepChildObject("MSGArea");
        _InputAreaScrollObj = this.GetDeepChildObject("MSGArea_Scroll");
        _InputAreaButton = this.GetDeepChildComponent<UIButton>("MSGArea/MSGInputArea");
        _InputAreaScrollButton = this.GetDeepChildComponent<UIButton>("MSGArea_Scroll/MSGInputArea");
        _InputAreaScroll = _InputAreaScrollButton.GetComponent<ScrollRect>();
        _inputAreaAnim = this.GetDeepChildComponent<Animator>("MSGArea/MSGInputArea");
        _inputAreaScrollAnim = this.GetDeepChildComponent<Animator>("MSGArea_Scroll/MSGInputArea");

        _InputAreaButton.SetupAction(pushAction);
        _InputAreaScrollButton.SetupAction(pushAction);

        // Leaves the plain variant showing, since a single space is one line.
        SetEmptyText();
    }

    /// <summary>
    /// 送信中かどうかを設定する
    /// </summary>
    /// <param name="active">true:送信中、false:送信中でない</param>
    public void SetWriting(bool active)
    {
        // Only interactivity changes here; the enabled flag set by SetCanTap is left as it is.
        _InputAreaButton.SetInteractive(!active);
        _InputAreaScrollButton.SetInteractive(!active);
    }

    public bool IsEmpty()
    {
        // True when the active variant is blank.
        bool isEmpty = _InputAreaButton.GetText() == string.Empty || _InputAreaButton.GetText() == " ";
        bool isEmptyScroll = _InputAreaScrollButton.GetText() == string.Empty || _InputAreaScrollButton.GetText() == " ";
        // activeSelf tells which variant SetText last chose.
        return _InputAreaObj.activeSelf ? isEmpty : isEmptyScroll;
    }
}
