/*
 * Shows one of three result frames (Best, Good, Bad) by activating the matching child Animator and
 * playing its "DreamGoodClear" animation with a fixed sound per type. Once that animation ends, a
 * mouse or touch press plays "Pressed", and IsEndAnimation reports when that finishes. The enum
 * value is used directly as an index into the child Animators, so child order must follow Best,
 * Good, Bad.
 */
using UnityEngine;

//クリア枠
public class UIDreamGameClearButton : MonoBehaviour
{
	public enum Type
	{
		Best,
		Good,
		Bad,
		/// <summary>
		/// Marks that no frame is shown; it has no matching Animator and must never be used as an
		/// index.
		/// </summary>
		None,
	}

	private Animator[] _animators = null;

	private Type _type = Type.None;

	private void Awake()
	{
		//アニメーションをセット
		_animators = GetComponentsInChildren<Animator>();
		for (int i = 0; i < _animators.Length; i++)
		{
			_animators[i].gameObject.SetActive(false);
		}
	}

	private void Update() 
	{
		if (_type == Type.None)
		{
			return;
		}

		// Presses only count after the intro animation finishes, so an early tap cannot skip it.
		if (!_animators[(int)_type].IsEndAnimation("DreamGoodClear", 0))
		{
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			_animators[(int)_type].Play("Pressed", 0, 0f);
		}
	}

	//****パブリック*********
	
	//種類を変更
	public void SetClearButton(Type type)
	{
		//タイプボタンを表示
		var idx = (int)type;
		_type = type;
		for (int i = 0; i < _animators.Length; i++)
		{
			//アクティブを最小限にしておかないと、
			//表示順が途中で入れ替わったりする
			if (i != idx)
			{
				_animators[i].gameObject.SetActive(false);
				continue;
			}

			_animators[idx].gameObject.SetActive(true);
			_animators[idx].Play("DreamGoodClear", 0, 0f);
		}

		//フィーバー
		if (type == Type.Best)
		{
			SoundMan.RequestSE(225, null);
			return;
		}

		//グッド
		if (type == Type.Good)
		{
			SoundMan.RequestSE(210, null);
			return;
		}

		//バッド
		if (type == Type.Bad)
		{
			SoundMan.RequestSE(224, null);
			return;
		}
	}
	
	/// <summary>
	/// Returns false while no type is set, so callers waiting on it wait until a frame has been
	/// shown and pressed.
	/// </summary>
	public bool IsEndAnimation()
	{
		if (_type == Type.None)
		{
			return false;
		}
		return _animators[(int)_type].IsEndAnimation("Pressed", 0);
	}
	
	public void ActiveFalse()
	{
		for (int i = 0; i < _animators.Length; i++)
		{
			_animators[i].gameObject.SetActive(false);
		}
	}
}
