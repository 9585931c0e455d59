using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ダイアログ
/// </summary>
public class Dialog_Loading
{
	/// <summary>
	/// アニメーター
	/// </summary>
	private Animator _animator;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(GameObject obj)
	{
		this._animator = obj.GetDeepChildComponent<Animator>("Canvas/Dialog_Loading/Window");
		// Init leaves the dialog closed. This animator needs the same CheckDialog and
		// CheckDialogNorm states as Dialog_1_3.
		this.Close();
	}

	/// <summary>
	/// ダイアログを開く
	/// </summary>
	public void Open()
	{
		this._animator.Play("CheckDialog", 0, 0.0f);
	}
	/// <summary>
	/// ダイアログを閉じる
	/// OBB読み込みシステム用に公開
	/// </summary>
	public void Close()
	{
		this._animator.Play("CheckDialogNorm", 0, 0.0f);
	}
}
