/*
 * Wraps a button that plays a "Pressed" animation before running a caller's action. The button is
 * disabled on every frame a fade is active, and the "Normal" animation restarts each time the
 * object is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//ボタンを押したときのアニメーション
public class UIDreamGameStartButton : MonoBehaviour 
{
	private Button _button = null;
	
	private Animator _animator = null;

	private void Awake()
	{
		_button = GetComponent<Button>();
		_animator = GetComponent<Animator>();
	}

	private void OnEnable()
	{
		_animator.Play("Normal");
	}

	private void Update()
	{
		//フェード中はボタンを操作できない
		_button.enabled = !Singleton<FadeManager>.Ins.IsFadeActive;
	}

	//****パブリック*********

	public void SetAction(Action action)
	{
		// Clearing first keeps only the latest action bound.
		_button.onClick.RemoveAllListeners();
		_button.onClick.AddListener(() =>
			{
				_animator.Play("Pressed");
				// The action runs in the same click as the animation start, so callers that need
				// to wait should poll IsEndAnimation.
				action();
			}
		);
	}

	public bool IsEndAnimation()
	{
		return _animator.IsEndAnimation("Pressed");
	}
}
