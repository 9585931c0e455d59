using UnityEngine;

/// <summary>
/// float normalizedTime   aniState.//    再生時間.
/// int   fullPathHash   aniState.//    ステートパスキー値 GetCurrentAnimatorStateInfoで取得できる.
/// int   nameHash   aniState.//    ステート名キー値 GetCurrentAnimatorStateInfoで取得できる.
/// int   shortNameHash   aniState.//    ステート省略名キー値 GetCurrentAnimatorStateInfoで取得できる.
/// bool   loop   aniState.//    再生件数（ループなら1以上）.
/// float   speedMultiplier   aniState.//    現在のステートの再生速度 .
/// float   length   aniState.//    再生時間.
/// int   tagHash   aniState.//    Tagキー値 GetCurrentAnimatorStateInfoで取得できる.
/// bool   IsName(name)   aniState.//    Is現在のステート名は引数name.
/// bool   IsTag(tag)   aniState.//    Is現在のtagは引数tag.
/// bool   loopTime   int layerIndex   ループ再生中か.
/// bool   GetAnimatorTransitionInfo(layerIndex)   layerIndex   アニメーション遷移情報取得 ステート外だと取得できない.
/// </summary>
public static class AnimatorExtension
{
    /// <summary>
    /// クリップの再生時間を考慮して、指定秒で入れ替わります.
    /// </summary>
    public static void CrossFadeInSec(this Animator self, string stateName, float transitionFrame, int layer, float normalizedTime)
    {
        // Converts seconds into a fraction of the current clip length, since CrossFade takes a
        // normalized duration. Example: 0.5 s on a 2 s clip gives 0.25. A zero-length current
        // state would divide by zero.
        var info = self.GetCurrentAnimatorStateInfo(layer);
        float length = info.length;
        var sec = transitionFrame / length;
        self.CrossFade(stateName, sec, layer, normalizedTime);
    }

    /// <summary>
    /// クリップの再生時間を考慮して、指定秒で入れ替わります.
    /// </summary>
    public static void CrossFadeInSec(this Animator self, string stateName, float transitionFrame, int layer)
    {
        // Same conversion as above, without a start time.
        var info = self.GetCurrentAnimatorStateInfo(layer);
        float length = info.length;
        var sec = transitionFrame / length;
        self.CrossFade(stateName, sec, layer);
    }

    /// <summary>
    /// ステートの再生時間を返します.
    /// </summary>
    /// <param name="layerIndex">レイヤー番号</param>
    public static float NormalizeTime(this Animator self, int layerIndex = 0)
    {
        // normalizedTime goes past 1 on looping states, for example 2.5 in the third loop.
        return self.GetCurrentAnimatorStateInfo(layerIndex).normalizedTime;
    }

    /// <summary>
    /// ステートの再生時間を返します.
    /// </summary>
    /// <param name="name">アニメステート名</param>
    /// <param name="layer">レイヤー番号</param>
    /// <returns>0～1</returns>
    public static float NormalizeTime(this Animator self, string name, int layer = 0)
    {
        var info = self.GetCurrentAnimatorStateInfo(layer);
        // Returns 0 when another state is current, so callers cannot tell that apart from the very
        // start of the named state.
        if (!info.IsName(name))
            return 0f;

        return info.normalizedTime;
    }

    public static bool IsEndState(this Animator self, int layerIndex = 0)
    {
        // Reads true at the end of any current state, and stays true afterwards for looping ones.
        return (self.NormalizeTime(layerIndex) >= 1.0f);
    }

    public static bool IsEndAnimation(this Animator self, string name, int layer = 0)
    {
        // False while another state is current, so a finished check cannot come from the wrong
        // state.
        var info = self.GetCurrentAnimatorStateInfo(layer);
        if (!info.IsName(name))
            return false;

        return (self.NormalizeTime(layer) >= 1.0f);
    }

    /// <summary>
    /// 現在のステート名が指定の名前と一致するかを返します.
    /// </summary>
    /// <param name="name">アニメステート名</param>
    /// <param name="layer">レイヤー番号</param>
    public static bool IsName(this Animator self, string name, int layer = 0)
    {
        var info = self.GetCurrentAnimatorStateInfo(layer);

        if (!info.IsName(name))
            return false;

        return true;
    }
}
