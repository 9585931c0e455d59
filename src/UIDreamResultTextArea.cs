/*
 * Shows result text with a typewriter effect. Setup must be called before the first Update,
 * because it loads the text and resets the counters. Update reveals about 10 visible characters
 * per second, with markup tags not counted. When all the text is shown and no voice is playing,
 * the cursor plays its Pressed state. A tap during the reveal shows the rest at once. A tap after
 * the reveal sets IsTapWindow, which stops Update until Setup runs again. Auto-play taps on its
 * own after the configured wait.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIDreamResultTextArea : UIMonoBehaviour
{
    public bool IsTapWindow { get; private set; }

    private Text _text;
    private Animator _textCursor;
    private Button _textButton;

    private string _fullText;
    private int _fullTextCnt;
    private float _textCnt;
    private bool _isEndText;

    private float _autoPlayCount;

    private void Awake()
    {
        _text = GetDeepChildComponent<Text>("Text");
        _textCursor = GetDeepChildComponent<Animator>("Button");
        _textButton = GetDeepChildComponent<Button>("Button");
        _textButton.onClick.RemoveAllListeners();
        _textButton.onClick.AddListener(TapWindow);
    }

    private void Update()
    {
        if (IsTapWindow)
            return;

        UpdateText();

        AutoPlayAction();
    }

    public void Setup(string text)
    {
        _text.text = string.Empty;

        _fullText = TextReplace.ReplaceStr(text);
        _fullTextCnt = _fullText.GetLengthWithoutTag();
        _textCnt = 0f;
        _isEndText = false;
        _textCursor.Play("Normal", 0);
        _autoPlayCount = 0f;

        IsTapWindow = false;
    }

    private void UpdateText()
    {
        if (!_isEndText)
        {
            if (_textCnt < _fullTextCnt)
            {
                // At 10 characters per second, a 25-character text takes 2.5 seconds; the counter
                // is then clamped to the full length.
                _textCnt += 10 * Time.deltaTime;
                if (_textCnt >= _fullTextCnt)
                {
                    _textCnt = _fullTextCnt;
                    _isEndText = true;
                }
            }
            else
            {
                // Reached for an empty text, or after TapWindow has set the counter to the full
                // length.
                _textCnt = _fullTextCnt;
                _isEndText = true;
            }
        }

        if (_isEndText)
        {
            // ボイスが流れていないときにアニメ開始
            if (!Singleton<SoundMan>.Ins.IsPlayVoice)
            {
                if (!_textCursor.IsName("Pressed"))
                {
                    _textCursor.Play("Pressed", 0);
                }
            }
        }

        // The shown text is rebuilt only when the whole-character count passes the current visible
        // length; both lengths ignore tags.
        if ((int)_textCnt > _text.text.GetLengthWithoutTag())
        {
            // 先にタグの数を合わせる
            _text.text = _fullText.GetTextUpToMiddle((int)_textCnt);
        }
    }

    private void AutoPlayAction()
    {
        // The wait time only builds up while the text is complete and no voice is playing, and it
        // is reset only in Setup.
        if (Singleton<MainSystem>.Ins.Option.IsAutoPlay && !Singleton<SoundMan>.Ins.IsPlayVoice && _isEndText)
        {
            // オートプレイ
            _autoPlayCount += Time.deltaTime;
            if (_autoPlayCount > Singleton<MainSystem>.Ins.ConfigAutoPlayWaitTime)
            {
                TapWindow();
            }
        }
    }

    private void TapWindow()
    {
        if (_isEndText)
        {
            SoundMan.RequestSE(206);

            // Once this is set, Update does nothing until Setup clears it again.
            IsTapWindow = true;
        }
        else
        {
            // 途中なら最後の文章まで表示するだけ
            _textCnt = _fullTextCnt;
        }
    }
}
