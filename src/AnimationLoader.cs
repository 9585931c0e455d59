/*
 * Caches animation clips from the asset bundle by name and can preload a whole list of them as a
 * coroutine spread over frames, exposing progress and completion through static properties.
 * StartLoad runs LoadAllAnimations on the single registered instance. That coroutine calls Load
 * for every name in the resource list, which fills the dictionary so later Load calls get the
 * stored clip. ClearResource empties the cache and lowers the done flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using AB;

public class AnimationLoader : Singleton<AnimationLoader>
{
    bool    _isEndLoad;
    float   _loadRate;

    Dictionary<string, AnimationClip> _clipList = new Dictionary<string, AnimationClip>();

    void Awake()
    {
        // A second instance destroys its own GameObject, so the static accessors keep reaching the
        // registered one.
        if (this != Singleton<AnimationLoader>.Ins)
        {
            Destroy(this.gameObject);
            return;
        }
    }

    void Start() {}

    public static bool IsEndLoad { get { return Singleton<AnimationLoader>.Ins._isEndLoad; } }
    public static float LoadRate { get { return Singleton<AnimationLoader>.Ins._loadRate; } }

    public static void StartLoad()
    {
        Singleton<AnimationLoader>.Ins.StartCoroutine(Singleton<AnimationLoader>.Ins.LoadAllAnimations());
    }

    private IEnumerator LoadAllAnimations()
    {
        _isEndLoad = false;
        _loadRate  = 0;

        AssetMediator.ResourceList resourceList = AssetMediator.GetResourceList();

        yield return 0;

        List<string> animList = resourceList.AnimList;

        int   length       = animList.Count;
        float lengthFloat  = (float)length;
        // The frame budget is one thirtieth of a second, about 33 ms. It is measured in real time,
        // so time scaling does not affect it.
        float oneframe     = 1.0f / 30.0f;
        float oneframeAndPreTime = oneframe + Time.realtimeSinceStartup;

        for (int i = 0; i < length; i++)
        {
            Load(animList[i]);

            // This is set after item i loads, so it lags one item. With 4 clips it reads 0, 0.25,
            // 0.5, 0.75, and only the end of the coroutine sets it to 1.
            _loadRate = (float)i / (float)lengthFloat;

            //処理フレーム落ちてないかチェック
            if (Time.realtimeSinceStartup > oneframeAndPreTime)
            {
                //1F改善されるはずなのでその想定で再計算
                oneframeAndPreTime = oneframe + Time.realtimeSinceStartup;
                // Yielding only when past the deadline lets several clips load in one frame when
                // they are quick.
                yield return null;
            }
        }
        yield return null;

        _loadRate = 1.0f;
        _isEndLoad = true;
    }

    public static AnimationClip Load(string name)
    {
        return Singleton<AnimationLoader>.Ins.LoadAnimationClip(name);
    }

    public static void ClearResource()
    {
        Singleton<AnimationLoader>.Ins._clipList.Clear();
        Singleton<AnimationLoader>.Ins._isEndLoad = false;
    }

    private AnimationClip LoadAnimationClip(string name)
    {
        if (!_clipList.ContainsKey(name))
        {
            // The first request for a name loads it from the Animations folder and stores it.
            // Later requests return the stored entry without loading again.
            AnimationClip newClip = AssetBundleManager.LoadAsset<AnimationClip>("Animations/" + name);
            _clipList.Add(name, newClip);
        }
        return _clipList[name];
    }
}
