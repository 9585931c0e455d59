/*
 * Preloads a set of sound-effect clips from the asset bundles and returns them by clip name.
 * LoadClipSE unloads and clears the previous set, then loads each requested name once into a list.
 * It then rebuilds a name-to-index dictionary over that list, and GetSEClip reads only that
 * dictionary, so lookups reflect the last completed LoadClipSE call.
 */
using System.Collections.Generic;
using UnityEngine;
using AB;

public class AudioClipPool : Singleton<AudioClipPool>
{
	/// <summary>
	/// 前読み込みSEクリップリスト
	/// </summary>
	private List<AudioClip> _SELoadCache = new List<AudioClip>();

	/// <summary>
	/// インデックスハッシュテーブル
	/// </summary>
	private Dictionary<string, int> _SECacheIndex = new Dictionary<string, int>();

	/// <summary>
	/// 指定したSEを前読み込みする
	/// </summary>
	/// <param name="seFileNames"></param>
	public void LoadClipSE(string[] seFileNames)
	{
		// Each call replaces the whole set, so a clip from an earlier call is gone unless it is
		// listed again.
		CacheClear(ref _SELoadCache);
		for (int i = 0; i < seFileNames.Length; i++)
		{
			LoadAndCacheSE(seFileNames[i]);
		}
		CreateIndex();
	}

	/// <summary>
	/// オーディオクリップが存在するかどうか
	/// </summary>
	public bool IsExistSE(string fileName)
	{
		// This is a linear scan of the list rather than the index, which lets it run while the
		// index is still out of date during loading.
		return _SELoadCache.Exists(c=>c.name == fileName);
	}

	/// <summary>
	/// オーディオクリップを返す
	/// </summary>
	/// <param name="fileName"></param>
	/// <returns></returns>
	public AudioClip GetSEClip(string fileName)
	{
		if (!_SECacheIndex.ContainsKey(fileName))
		{
			Debug.LogError("キャッシュが見つかりませんでした。");
			return null;
		}
		int index = _SECacheIndex[fileName];
		return _SELoadCache[index];
	}

	/// <summary>
	/// キャッシュクリア
	/// </summary>
	private void CacheClear(ref List<AudioClip> cache)
	{
		foreach (var clip in cache)
		{
			if (clip != null)
			{
				Resources.UnloadAsset(clip);
			}
		}
		cache.Clear();
	}

	/// <summary>
	/// クリップファイルの読み込み
	/// </summary>
	/// <param name="seName"></param>
	private void LoadAndCacheSE(string seName)
	{
		// Names are checked by the text after the last '/', so "ui/ok" is skipped when a clip
		// named "ok" is already cached; this keeps dictionary keys unique for CreateIndex.
		if (IsExistSE(seName.Substring(seName.LastIndexOf('/') + 1)))
		{
			return;
		}

		AudioClip clip = AssetBundleManager.LoadAsset<AudioClip>("Sound/SE/" + seName);
		if (clip == null)
		{
			Debug.LogError("読み込み失敗 Sound/SE/" + seName);
			return;
		}
		_SELoadCache.Add(clip);
	}

	/// <summary>
	/// インデックスを作成する
	/// </summary>
	private void CreateIndex()
	{
		_SECacheIndex = new Dictionary<string, int>();
		for (int i = 0; i < _SELoadCache.Count; i++)
		{
			// Dictionary.Add throws on a repeated key, so the list must hold distinct clip names.
			_SECacheIndex.Add(_SELoadCache[i].name, i);
		}
	}
}
