/*
 * Gives each subclass one static instance that is found lazily with FindObjectOfType and then
 * cached. EnableInstance also requires the instance's GameObject to be active, while HasInstance
 * only checks that one is cached. DestroyIfHaveInstance removes this component when a different
 * instance is already cached.
 */
using UnityEngine;

/// <summary>
/// Singleton
/// </summary>
/// <typeparam name="T"></typeparam>
public class Singleton<T> : UIMonoBehaviour where T : Singleton<T>
{
	/// <summary>
	/// インスタンス
	/// </summary>
	protected static T _Instance;

	/// <summary>
	/// インスタンス可能か？
	/// </summary>
	[HideInInspector]
	public static bool EnableInstance
	{
		get 
		{
			if(_Instance == null) { return false; }
			// An instance on an inactive GameObject counts as unavailable here, although Ins still
			// returns it.
			if(!_Instance.gameObject.activeSelf) { return false; }
			return true; 
		}
	}

	public static bool HasInstance
	{
		get
		{
			if (_Instance == null) { return false; }
			return true;
		}
	}

	/// <summary>
	/// インスタンスの取得
	/// </summary>
	public static T Ins
	{
		get
		{
			if(_Instance == null)
			{
				// The scene is searched only while nothing is cached; if no object of type T
				// exists, Ins returns null and searches again on the next access.
				_Instance = (T)FindObjectOfType(typeof(T));
			}
			return _Instance;
		}
	}

	/// <summary>
	/// インスタンス処理
	/// </summary>
	/// <returns></returns>
	protected bool CheckInstance()
	{
		if (Ins != null) { return true; }
		return false;
	}

	/// <summary>
	/// インスタンスと現在のオブジェクトを比較して
	/// 被っている場合は強制破棄
	/// </summary>
	protected void DestroyIfHaveInstance()
	{
		if(_Instance == null)
		{
			// With nothing cached, this fills the cache by searching, which may pick this object
			// or another one, and keeps this component either way.
			CheckInstance();
			return;
		}

		if(_Instance == this) { return; }

		Debug.LogWarning(StringExtensions.Red("[Sigleton]") + "Sigleton が 複製存在していたので" + StringExtensions.Red("削除") + "しました。");
		// Destroy(this) removes only this component; its GameObject remains.
		Destroy(this);
	}
}
