/*
 * Reveals a text line in a window at ten characters per second and hides the window after the
 * voice has stopped. SetTextWindow activates the object, stores the text and resets progress.
 * Update then grows the visible substring until the whole text is shown. After that it waits for
 * SoundMan to report no voice playing, clears the text and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

//テキストウィンドウ
public class UIDreamGameTextWindow : UIMonoBehaviour 
{
	private Text _textComponent = null;

	private float _length = 0;

	private float _maxLength = 0;

	private bool _isTextEnd = false;

	private string _text = string.Empty;

	private void Awake()
	{
		_textComponent = GetDeepChildComponent<Text>("Image/Text");
	}

	private void Update()
	{
		//ボイスを再生して文字を浮かび上がらせる処理
		if (!_isTextEnd)
		{
			//速すぎるのを防ぐため1秒に10文字分進む
			_length += 10f * Time.deltaTime;

			//全文表示済みの場合
			if (_length >= _maxLength)
			{
				_length = _maxLength;
				_isTextEnd = true;
			}

			//文字列全量で計算しているので、計算回数を簡略化する
			if ((int)_length > _textComponent.text.GetLengthWithoutTag())
			{
				_textComponent.text = _text.Substring(0, (int)_length);
			}
		}
		//ボイス再生後の処理
		else
		{
			if (!Singleton<SoundMan>.Ins.IsPlayVoice)
			{
				_textComponent.text = string.Empty;
				gameObject.SetActive(false);
			}
		}
	}

	//****パブリック*********

	public void SetTextWindow(string text)
	{
		//activeがtrueのときにテキストウィンドウをセットする
		gameObject.SetActive(true);

		_text = text;
		_length = 0;
		_maxLength = _text.Length;
		_isTextEnd = false;
		_textComponent.text = string.Empty;
	}
}
