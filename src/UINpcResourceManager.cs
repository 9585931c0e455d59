/*
 * Loads a sprite for each name in the resource list's NpcTexList into one in-memory list, then
 * gives sprites to UI images by name. Loading runs as a coroutine on the singleton, started from
 * Start or from StartLoad, and spreads the work across frames. Callers poll IsEndLoad and LoadRate
 * before calling SetSprite.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AB;

public class UINpcResourceManager : Singleton<UINpcResourceManager>
{
	static readonly string Path = "Textures/Images/NPC/";

	// ローディングの開始フラグ
	[SerializeField] bool IsCallLoadAtStart = true;

	// ロード終了フラグ
	bool _IsEndLoad;

	// ロードしたリソース
	List<Sprite> _LoadedSpriteList = new List<Sprite>();

	// ロード割合
	float _LoadRate;
	//-------------------------------------------------------------------
	// 画像を設定する
	public static void SetSprite(ref Image image, string fileName)
	{

		// 同じファイル名のオブジェクトを探す
		image.sprite = Singleton<UINpcResourceManager>.Ins._LoadedSpriteList.FirstOrDefault(s => s.name == fileName);

		// 見つからなかった場合
		if (image.sprite == null)
		{
			// A name not in the list leaves image.sprite null and only logs an error. The list is
			// also empty before loading finishes and after ClearResource.
			Debug.LogError("UINpcResourceManager SetSprite(): _LoadedSpriteList not found existList:" + fileName);
		}
	}

	// 終了フラグ
	public static bool IsEndLoad { get { return Singleton<UINpcResourceManager>.Ins._IsEndLoad; } }

	// 進捗
	public static float LoadRate { get { return Singleton<UINpcResourceManager>.Ins._LoadRate; } }
	//-------------------------------------------------------------------
	// リソースのロードの呼び出し
	public static void StartLoad()
	{
		Singleton<UINpcResourceManager>.Ins.StartCoroutine(Singleton<UINpcResourceManager>.Ins.LoadSprite());
	}

	//-------------------------------------------------------------------
	// データの削除
	public static void ClearResource()
	{
		Singleton<UINpcResourceManager>.Ins._LoadedSpriteList.Clear();
		Singleton<UINpcResourceManager>.Ins._IsEndLoad = false;
	}


	//-------------------------------------------------------------------
	// Unityのメッソド
	// unityメッソド：起動時処理
	void Awake()
	{
		DestroyIfHaveInstance();
		if (transform.parent == null)
		{
			// Only a root object can persist across scene loads, so an instance that has a parent
			// stays bound to its scene.
			DontDestroyOnLoad(gameObject);
		}
	}
	void Start()
	{
		if (!IsCallLoadAtStart) { return; }
		StartCoroutine(LoadSprite());
	}


	//-------------------------------------------------------------------
	// 画像のロード
	IEnumerator LoadSprite()
	{
		_IsEndLoad = false;
		_LoadRate = 0f;
		_LoadedSpriteList = new List<Sprite>();

		// 追加を待つ
		yield return null;

		// リストの取得
		var list = AB.AssetMediator.GetResourceList();

		// 画像ファイルのリスト取得
		List<string> imageList = list.NpcTexList;

		// 処理フレーム更新用
		int length = imageList.Count;
		float lengthFloat = (float)length;
		float time = Time.realtimeSinceStartup;
		// The loop yields whenever more than 1/30 s of real time has passed since the last yield,
		// so a long list does not stall a single frame.
		float oneframe = 1f / 30f;

		// ロード処理
		for (int index = 0; index < length; index++)
		{
			Sprite sprite = AssetBundleManager.LoadAsset<Sprite>(Path + imageList[index]);
			// LoadRate trails by one item: with 4 images it reads 0, 0.25, 0.5 and 0.75, and
			// reaches 1 only after the final yield.
			_LoadedSpriteList.Add(sprite);

			// 進捗の更新
			_LoadRate = ((float)index / lengthFloat);

			// 操作中断
			if (Time.realtimeSinceStartup - time > oneframe)
			{
				time = Time.realtimeSinceStartup;
				yield return null;
			}
		}

		yield return null;

		// 終了フラグ
		_IsEndLoad = true;

		// 進捗最後
		_LoadRate = 1f;
	}


}
