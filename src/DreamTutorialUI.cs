/*
 * Drives the dream-game tutorial speech panel through a sequence of lines loaded by id. SetText
 * loads the lines, shows the first one and plays the "Begin" animation. The next button steps
 * through the lines, and the skip button or running past the last line raises an end flag. Update
 * turns that flag into the "End" animation once the animator reaches "Loop", and IsEnd reports
 * completion when it reaches "Sleep". A separate touch button can be positioned, shown or hidden
 * and bound to a caller's action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

//夢幻ゲームのチュートリアル
public class DreamTutorialUI : UIMonoBehaviour
{
	private Animator _animator = null;

	private Text _text = null;

	private Button _nextBtn = null;

	private Button _skipBtn = null;

	private Button _touchBtn = null;

	private int _stringIdx = 0;

	/// <summary>
	/// Set by skip or by running out of lines; Update only acts on it once the animator is in
	/// "Loop", so an end request made during "Begin" waits until the loop starts.
	/// </summary>
	private bool _isTextEnd = false;

	private List<string> _strings = new List<string>();

	private void Awake()
	{
		_animator = GetDeepChildComponent<Animator>("TutorialUI");
		_text =  GetDeepChildComponent<Text>("TutorialUI/SABOT_Null_Pos/SABOT_Null_Anim/T_Area/Text");
		_nextBtn = GetDeepChildComponent<Button>("TutorialUI/SABOT_Null_Pos/SABOT_Null_Anim/T_Area/Button");
		_skipBtn = GetDeepChildComponent<Button>("TutorialUI/Button");
		_touchBtn = GetDeepChildComponent<Button>("TutorialUI/TouchIcon");

		// Listeners are cleared before adding so the button never holds two handlers for the same
		// action.
		_nextBtn.onClick.RemoveAllListeners();
		_nextBtn.onClick.AddListener(NextText);

		_skipBtn.onClick.RemoveAllListeners();
		_skipBtn.onClick.AddListener(() =>
			{
				_isTextEnd = true;
			}
		);
	}
	
	private void Update() 
	{	
		if (_isTextEnd && _animator.IsName("Loop"))
		{
			_animator.Play("End", 0, 0f);
		}
	}

	//****パブリック*********

	public void SetText(string id)
	{
		// The manager fills _strings for the id; the first entry is read right away, so the list
		// must not be empty.
		Singleton<DreamTutorialManager>.Ins.GetTextList(ref _strings, id);
		_stringIdx = 0;
		_text.text = TextReplace.ReplaceStr(_strings[_stringIdx]);
		_isTextEnd = false;
		SoundMan.RequestSE(SoundDefine.SEList.UI_SABOCHAN_VOICE);
		_animator.Play("Begin", 0, 0f);
	}
	
	public bool IsEnd()
	{
		return _animator.IsName("Sleep"); 
	}
	
	public void SetTouchBtnAction(Action action)
	{
		_touchBtn.onClick.RemoveAllListeners();
		_touchBtn.onClick.AddListener(() => 
			{
				action();
			}
		);
	}
	
	public void SetTouchBtnPos(Vector2 pos)
	{
		// A zero vector means "no position" and hides the button instead of moving it to the
		// origin.
		if (pos == Vector2.zero)
		{
			_touchBtn.gameObject.SetActive(false);
		}
		else
		{
			_touchBtn.gameObject.SetActive(true);
			_touchBtn.transform.position = pos;
		}
	}
	
	public void SetTouchBtnActive(bool active)
	{
		_touchBtn.gameObject.SetActive(active);
	}

	//****プライベート*********

	private void NextText()
	{
		_stringIdx += 1;
		// Past the last line no text changes and no sound plays; Update then starts the end
		// animation.
		if (_stringIdx >= _strings.Count)
		{
			_isTextEnd = true;
			return;
		}
		_text.text = TextReplace.ReplaceStr(_strings[_stringIdx]);
		SoundMan.RequestSE(SoundDefine.SEList.UI_TEXTSKIP);
	}
}
