/*
 * Supplies the sound-effect clip for the shared sound controller in three steps: a custom clip is
 * kept, a preloaded entry is taken from AudioClipPool, and any other entry is loaded from the SE
 * asset path.
 */
using UnityEngine;
using AB;

/// <summary>
/// SEコントローラークラス
/// リソースの読み込みと再生
/// </summary>
public class SEController : SoundControllerBase
{
	protected override bool SetResource()
	{
		if (_IsSetCustomClip)
		{
			return true;
		}

		// A failed cache lookup falls back to a normal load instead of failing the request.
		if (TryGetCache())
		{
			return true;
		}

		Debug.Log("通常ロード");
		Source.clip = AssetBundleManager.LoadAsset<AudioClip>("Sound/SE/" + CurrentData.name);
		if (Source.clip == null)
		{
			Debug.LogError("ファイルがありません。ID:{0} path => Sound/SE/{1}".Formats(CurrentData.id, CurrentData.name));
			return false;
		}
		return true;
	}

	/// <summary>
	/// キャッシュが有効ならキャッシュが返る
	/// </summary>
	public bool TryGetCache()
	{
		// Only entries marked IsPreLoad use the pool; every other entry loads directly.
		if (!CurrentData.IsPreLoad)
		{
			return false;
		}

		// A name missing from the pool's index logs an error in GetSEClip and again here.
		Source.clip = AudioClipPool.Ins.GetSEClip(CurrentData.name);
		if (Source.clip == null)
		{
			Debug.LogError("キャッシュからの取得に失敗");
			return false;
		}

		return true;
	}
}
