/*
 * Supplies the BGM clip for the shared sound controller, keeping a custom clip if one is set and
 * otherwise loading the current data's name from the BGM asset path.
 */
using AB;
using UnityEngine;

/// <summary>
/// BGMコントローラクラス
/// </summary>
public class BGMController : SoundControllerBase
{
	protected override bool SetResource()
	{
		if(_IsSetCustomClip)
		{
			return true;
		}

		Source.clip = AssetBundleManager.LoadAsset<AudioClip>("Sound/BGM/" + CurrentData.name);
		if (Source.clip == null)
		{
			Debug.LogError("ファイルがありません。 path => Sound/BGM/" + CurrentData.name);
			return false;
		}
		return true;
	}
}
