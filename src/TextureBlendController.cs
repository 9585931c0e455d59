/*
 * Drives the shader float _Hokan, which blends an added texture over a base one on BlendMesh, in
 * step with a named body animation. Request loads both textures, fills -1 gaps in the rate
 * keyframes by straight-line interpolation, and arms a two-stage per-frame delegate. The delegate
 * waits until the animator plays the target state. After that, each frame it maps the state's
 * normalized time onto the keyframes, one per tenth of the motion, and lerps between neighbors
 * until the motion ends. Update runs the delegate only while active, and separately pushes
 * DisableRim to the material when it changes.
 */
using UnityEngine;

public class TextureBlendController : MonoBehaviour
{
    public SkinnedMeshRenderer BlendMesh;
    public AnimatorGroup.Layer LayerIndex;
    private string _MotionNameBody = string.Empty;
    private string _MotionNameFace = string.Empty;
    public GameObject Parent;
    private AnimatorGroup _Animator;
    private PlayerController _Player;
    private bool _IsActive = false;
    private float _CurrentHokan = 0;
    private float _StartBlendRate = 0f;
    private float _GoalBlendRate = -1f;


    /// <summary>
    /// Normalized time at which the current keyframe segment starts, and the inverse of that
    /// segment's length. Together they turn motion time into a 0 to 1 lerp factor.
    /// </summary>
    private float _HokanStartLength = 0f;
    private float _HokanRate = 0f;
    private float _MotionLength = 0f;

    /// <summary>
    /// Keyframe blend values, one per 0.1 of normalized motion time starting at 0, with _RateIndex
    /// being the keyframe currently blended toward.
    /// </summary>
    private float[] _Rate;
    private int _RateIndex = 0;

    public bool DisableRim = false;
    private bool _DisableRimOld;

    private const string _BaseTexName = "_MainTex";
    private const string _AddTexName = "_AddTex";
    private const string _HokanName = "_Hokan";
    private const string _DisableRim = "_DisableRim";

    /// <summary>
    /// Current per-frame step: first UpdateWaitingForStartMotion, then UpdateBlend.
    /// </summary>
    private Utility.Action _Update;
    void Start()
    {
        // Parent needs both an AnimatorGroup and a PlayerController, and they are looked up only
        // here.
        _Animator = Parent.GetComponent<AnimatorGroup>();
        _Player = Parent.GetComponent<PlayerController>();
    }

    void Update()
    {
        if (_IsActive)
        {
            if (_Update != null)
            {
                _Update();
            }
        }

        // _DisableRimOld starts false, so a DisableRim set to true before the first frame is still
        // pushed once.
        if (DisableRim != _DisableRimOld)
        {
            _DisableRimOld = DisableRim;
            BlendMesh.material.SetFloat(_DisableRim, DisableRim ? 1 : 0);
        }

    }

    /// <param name="baseTexName">土台テクスチャ</param>
    /// <param name="addTexName">加算テクスチャ</param>
    /// <param name="rate">0.0から1.0までの比率(10区間に分けて、何を指定するか)　-1は前の間隔と補完する</param>
    /// <param name="face">顔の動き</param>
    /// <param name="body">身体の動き</param>
    public void Request(string baseTexName,
                        string addTexName,
                        float[] rate,
                        string face,
                        string body)
    {
        
        Texture baseTex = AB.AssetBundleManager.LoadAsset<Texture>("Textures/" + baseTexName);
        Texture addTex = AB.AssetBundleManager.LoadAsset<Texture>("Textures/" + addTexName);

        // Renderer.material gives this renderer its own material instance, so the blend does not
        // change other meshes sharing the asset.
        BlendMesh.material.SetTexture(_BaseTexName, baseTex);
        BlendMesh.material.SetTexture(_AddTexName, addTex);

        // 線形補完をする
        FixedRateLiner(ref rate);
        string str = string.Empty;
        for (int i = 0; i < rate.Length; ++i)
        {
            str += rate[i] + " ";
        }

        _Rate = rate;
        // rate needs at least two entries because index 1 is read here, and the blend starts at
        // the first keyframe.
        _CurrentHokan = _StartBlendRate = _Rate[0];
        _GoalBlendRate = _Rate[1];

        _HokanStartLength = 0f;
        _MotionLength = 0f;
        _RateIndex = 0;

        _MotionNameBody = body;
        _MotionNameFace = face;

        _IsActive = true;
        // The blend waits for the motion to start rather than beginning at once.
        _Update = UpdateWaitingForStartMotion;
    }

    /// <summary>
    /// Each run of -1 values between two real values is replaced by evenly spaced steps. For [0,
    /// -1, -1, 0.9, 1], the next entry after index 0 is -1, so 0 at index 0 is remembered. At i = 3
    /// the step is (0.9 - 0) / 3 = 0.3, giving [0, 0.3, 0.6, 0.9, 1]. A run of -1 with no real
    /// value after it is left unchanged.
    /// </summary>
    void FixedRateLiner(ref float[] rate)
    {
        // データを見て
        float first = -1;
        int firstIdx = -1;
        bool IsFind = false;
        for (int i = 0; i < rate.Length; ++i)
        {
            if (i < rate.Length - 2 && IsFind == false && rate[i + 1] == -1f)
            {
                IsFind = true;
                first = rate[i];
                firstIdx = i;
            }
            else if (IsFind && rate[i] != -1f)
            {
                float hokan = (rate[i] - first) / (i - firstIdx);
                int num = 0;
                for (int h = firstIdx + 1; h < i; ++h)
                {
                    ++num;
                    rate[h] = first + hokan * num;
                }

                first = rate[i];
                firstIdx = i;
                // The start point moves to this value, and a new gap begins only if the next entry
                // is -1.
                IsFind = i < rate.Length - 2 && rate[i + 1] == -1f;
            }
        }
    }

    private void UpdateWaitingForStartMotion()
    {

        // Moves to the blend stage once the target state is current, or is the incoming state of a
        // transition.
        if (IsPlayingMotion())
        {
            _Update = UpdateBlend;
        }
    }

    private void UpdateBlend()
    {
        // The segment fields are refreshed before the lerp factor is computed from them.
        UpdateMotionRate();

        if (IsMotionEnd())
        {
            // At the end the last keyframe is applied exactly, and the delegate stops running.
            _IsActive = false;
            _CurrentHokan = _GoalBlendRate = _Rate[_Rate.Length - 1];
        }
        else
        {
            // With a segment start of 0.1 and _HokanRate 10, time 0.15 gives (0.15 - 0.1) * 10 =
            // 0.5, halfway between the two keyframes. Mathf.Lerp clamps the factor to 0..1.
            float currentBlendRate = (_MotionLength - _HokanStartLength) * _HokanRate;
            _CurrentHokan = Mathf.Lerp(_StartBlendRate, _GoalBlendRate, currentBlendRate);
        }

        BlendMesh.material.SetFloat(_HokanName, _CurrentHokan);
    }
    private float GetMotionRate()
    {
        return (_MotionLength - _HokanStartLength) * 10f;
    }

    private bool IsMotionEnd()
    {
        AnimatorStateInfo animatorInfomation = GetMotionInfo();

        if (IsPlayingMotion() == false)
        {
            return true;
        }

        if (animatorInfomation.normalizedTime >= 1f)
        {
            return true;
        }

        // Besides the animator checks, the player controller's own end flag can also stop the
        // blend.
        return _Player.IsMotionEnd;
    }

    private void UpdateMotionRate()
    {
        AnimatorStateInfo animatorInfomation = GetMotionInfo();
        // モーションの値を0.0～1.0に変換する
        float motion = animatorInfomation.normalizedTime;
        motion *= 10f; // 10を基準に
                       // Rate配列の添え字を見る
        int idx = (int)motion;
        // Time 0.25 gives 2.5, which is cut to 2 and moved up to 3, so the blend targets keyframe
        // 3. The index is capped at the last keyframe, which then holds once time runs past the
        // array.
        idx = Mathf.Min(++idx, this._Rate.Length - 1);

        _MotionLength = animatorInfomation.normalizedTime;

        // 違ったらブレンド補正を仕掛ける
        if (_RateIndex != idx)
        {
            // 一定間隔で補正をかける
            _HokanRate = 10f / (idx - _RateIndex);
            // If the target jumps more than one keyframe in a frame, the segment runs from the old
            // index's time at a rate divided by the jump. Going from index 1 to 3 gives start 0.1
            // and rate 5.
            _HokanStartLength = _RateIndex * 0.1f;
            _StartBlendRate = _CurrentHokan = _Rate[_RateIndex];
            _GoalBlendRate = _Rate[idx];
            _RateIndex = idx;
        }
    }

    private string GetMotionStateName(AnimatorGroup.Layer layer)
    {
        // Animator full-path names are the layer name, a dot and the state name, so these strings
        // hash to the states' fullPathHash.
        return layer == AnimatorGroup.Layer.Body ? "Body." + _MotionNameBody : "Face." + _MotionNameFace;
    }
    /// <summary>
    /// 対象レイヤーのモーションの状態を取得する
    /// </summary>
    private AnimatorStateInfo GetMotionInfo()
    {
        // Layer 0 of the body animator is read. During a transition from another state into the
        // target, the incoming state's info is returned, so its normalized time drives the blend.
        AnimatorStateInfo animatorInfomation = _Animator.BodyAnimator.GetCurrentAnimatorStateInfo(0);

        AnimatorGroup.Layer layer = AnimatorGroup.Layer.Body;

        int hashMotion = Animator.StringToHash(GetMotionStateName(layer));

        // トランジションしていて対象モーションではない
        if ((animatorInfomation.fullPathHash != hashMotion) && _Animator.BodyAnimator.IsInTransition((int)layer))
        {
            AnimatorStateInfo nextAnimatorInfomation = _Animator.BodyAnimator.GetNextAnimatorStateInfo((int)layer);

            // トランジション先のモーションが対象モーションだったら
            if (nextAnimatorInfomation.fullPathHash == hashMotion)
            {
                animatorInfomation = nextAnimatorInfomation;
            }
        }

        return animatorInfomation;
    }

    /// <summary>
    /// 対象レイヤーのモーションの再生状態を取得する
    /// </summary>
    private bool IsPlayingMotion()
    {
        AnimatorStateInfo animatorInfomation = _Animator.BodyAnimator.GetCurrentAnimatorStateInfo(0);
        AnimatorStateInfo tmpAnimatorInfomation = animatorInfomation;

        AnimatorGroup.Layer layer = AnimatorGroup.Layer.Body;

        int hashMotion = Animator.StringToHash(GetMotionStateName(layer));
        // During a transition, the target counts as playing only when it is the incoming state. As
        // the outgoing state, it already counts as stopped.
        if (_Animator.BodyAnimator.IsInTransition((int)layer))
        {
            AnimatorStateInfo nextAnimatorInfomation = _Animator.BodyAnimator.GetNextAnimatorStateInfo((int)layer);

            if (tmpAnimatorInfomation.fullPathHash == hashMotion)
            {
                return false;
            }
            else if (nextAnimatorInfomation.fullPathHash == hashMotion)
            {
                return true;
            }
        }

        if (tmpAnimatorInfomation.fullPathHash == hashMotion)
        {
            return true;
        }

        return false;
    }
}
