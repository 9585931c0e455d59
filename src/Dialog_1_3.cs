/*
 * Drives a reusable one-button dialog whose title, message and OK action are chosen by a Type.
 * Init must run before Open: it rebinds the OK button, caches the window Animator, resets the
 * window to its closed animation and writes the texts for the given type.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ダイアログ
/// </summary>
public class Dialog_1_3
{
	/// <summary>
	/// タイプ
	/// </summary>
	public enum Type
	{
		Permission,
		Reclaim,
		Confirmation,
		Error,
	}
	/// <summary>
	/// アニメーター
	/// </summary>
	private Animator _animator;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(GameObject obj, System.Action action, Type type)
	{
		var button = obj.GetDeepChildComponent<Button>("Canvas/Dialog_1_3/Window/ButtonSet_1/DialogButton1_OK");
		// Listeners are removed first so the same dialog can be re-initialised with a new action
		// without earlier callbacks also firing.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() =>
		{
			action();
		});

		this._animator = obj.GetDeepChildComponent<Animator>("Canvas/Dialog_1_3/Window");
		// Init leaves the window closed, so callers call Open after it to show the dialog.
		this.Close();

		var title = obj.GetDeepChildComponent<Text>("Canvas/Dialog_1_3/Window/Title/Text00");
		var text = obj.GetDeepChildComponent<Text>("Canvas/Dialog_1_3/Window/TextAreaSet_1/Text_1");

		// Every case sets the same title; the message is built by appending lines, and an unknown
		// type leaves the previous texts in place.
		switch (type)
		{
			case Type.Permission:
				title.text = "ご確認";
				text.text = "このアプリは追加コンテンツを\n";
				text.text += "利用するためストレージへのアクセスを\n";
				text.text += "許可していただく必要があります。";
				break;
			case Type.Reclaim:
				title.text = "ご確認";
				text.text = "このアプリをプレイするには\n";
				text.text += "ストレージへの許可が必要です。";
				break;
			case Type.Confirmation:
				title.text = "ご確認";
				text.text = "データのダウンロードを行います。\n";
				text.text += "通信環境によっては時間がかかる場合が\n";
				text.text += "ありますのでWi - Fi環境を推奨します。";
				break;
			case Type.Error:
				title.text = "ご確認";
				text.text = "通信エラーが発生しました。\n";
				text.text += "通信環境、端末設定などを\n";
				text.text += "ご確認お願いします。";
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// ダイアログを開く
	/// </summary>
	public void Open()
	{
		// Playing from normalized time 0 restarts the open animation even if it is already
		// playing.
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
