/*
 * While tutorial mode is on, the button's idle and highlighted looks are swapped, or its idle
 * animation is replaced by a "Tutorial" state. Awake stores the original animation triggers and
 * colors so that SetTutorial(false) can put them back. SetTutorial picks one of three paths: it
 * swaps the trigger name when the animator has a Tutorial parameter, swaps the normal and
 * highlighted triggers for other animation transitions, or swaps colors for any other transition.
 * Each Update keeps the selectable interactable while isTutorial is set. It also realigns the
 * Tutorial state's playback to global time, so the state does not restart from frame 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// MEMO : トリガー遷移とColor遷移の2パターンに対応.
// AnimationトリガーのHighlightedTriggerの遷移先が「Tutorial」だったら、Tutorialのみチュートリアル固有の演出に対応する.
public class ButtonTutorialTrigger : MonoBehaviour
{
    private const string TutorialTriggerName = "Tutorial";

    /// <summary>
    /// Set by SetTutorial. While it is true, Update sets interactable back to true every frame, so
    /// disabling the selectable elsewhere lasts only until the next Update.
    /// </summary>
    public bool isTutorial;

    private UnityEngine.UI.Button _targetButton;
    private UnityEngine.UI.Button targetButton
    {
        get
        {
            return _targetButton ?? (_targetButton = GetComponent<UnityEngine.UI.Button>());
        }
    }

    private UIMsgToggle _targetToggle;

    private UIMsgToggle targetToggle
    {
        get
        {
            return _targetToggle ?? (_targetToggle = GetComponent<UIMsgToggle>());
        }
    }

    private UnityEngine.UI.Selectable _targetSelect;

    /// <summary>
    /// Prefers a Button and falls back to UIMsgToggle. The result is cached only when it is
    /// non-null, so if neither component exists, every access searches again and returns null.
    /// </summary>
    private UnityEngine.UI.Selectable targetSelect
    {
        get
        {
            if (_targetSelect != null)
            {
                return _targetSelect;
            }
            if (targetButton != null)
            {
                return _targetSelect = targetButton;
            }
            return _targetSelect = targetToggle;
        }
    }

    /// <summary>
    /// These are filled once in Awake, and SetTutorial(false) restores from them. Any change made
    /// to the selectable's triggers or colors after Awake is overwritten by the next SetTutorial
    /// call.
    /// </summary>
    private bool hasTutorialState = false;
    private string firstNormalTrigger;
    private string firstHighlightTrigger;
    private UnityEngine.UI.ColorBlock firstColors;

    /// <summary>
    /// Awake reads targetSelect without a null check, so a Button or UIMsgToggle must already be on
    /// this object. TutorialStateCheck looks at the first Animator on this object or its children,
    /// while Anim comes from this object only.
    /// </summary>
    void Awake()
    {
        hasTutorialState = TutorialStateCheck();
        // シェーダーとアニメーター
        {
            firstNormalTrigger = targetSelect.animationTriggers.normalTrigger;
            firstHighlightTrigger = targetSelect.animationTriggers.highlightedTrigger;
        }
        // カラー
        {
            firstColors = targetSelect.colors;
        }
        Anim = GetComponent<Animator>();
    }

    void Update()
    {
        if (isTutorial)
        {
            targetSelect.interactable = true;
        }
        ControlAnimationTiming();
    }

    // Animationトリガーが解除されてもアニメーションが荒ぶらないように揃える.
    private Animator Anim;
    // 頭で見たAnimationHash.
    // チュートリアル用Animationトリガーに切り変わった時に(frame:0)に戻ってしまうのを防ぐ.
    private int PreFrameAnimHash;

    private void ControlAnimationTiming()
    {
        if (Anim == null)
        {
            return;
        }

        // 現在のアニメーションステート情報
        AnimatorStateInfo state = Anim.GetCurrentAnimatorStateInfo(0);
        // Animationの名前が切り替わったらframeをリセットされてしまうことがあるそのチェック
        // アニメーション名はNormat/HighLight/Pressed/DisabledとBoolトリガーに繋がったAnimation名が入る
        // リセット時は変わらないはず
        // (アニメーション名が変わった時は前回と同じフレームでスタートしてしまう)
        if (PreFrameAnimHash == state.shortNameHash)
        {
            return;
        }

        // 今フレームの開始前時点のAnimationHash
        PreFrameAnimHash = state.shortNameHash;

        // チュートリアルアニメーション以外はスルー
        if (!state.IsName(TutorialTriggerName))
        {
            return;
        }


        // アニメーションの開始時間から取得する
        // http://docs.unity3d.com/ScriptReference/Animator.Play.html
        float animationTime = ((Time.time / state.length * 1000f % 1000f) * 0.001f);
        Anim.Play(state.shortNameHash, 0, animationTime);

    }

    /// <summary>
    /// Calling this with false restores the captured triggers or colors. Every transition other
    /// than Animation, including None and SpriteSwap, goes through the color swap.
    /// </summary>
    public void SetTutorial(bool value)
    {
        isTutorial = value;

        // MEMO : チュートリアルのボタンのアニメーションをケアする仕組み（トリガー）.
        //　ハイライト状態の時にボタンを押していた場合はPressedを優先的に行う.
        if (targetSelect.transition == UnityEngine.UI.Selectable.Transition.Animation)
        {
            if (hasTutorialState)
            {//MEMO : Tutorial状態をもっているAnimatorを使っていたら
                // ⇒ Normal状態に割り当てているトリガーをTutorial専用トリガーに差し替える.
                targetSelect.animationTriggers.normalTrigger = value ? TutorialTriggerName : firstNormalTrigger;
            }
            else
            {// MEMO : 登録済みのトリガーをアサインするだけの差し替え（ハイライト表示とノーマル表示をスワップする処理）.
                targetSelect.animationTriggers.normalTrigger = value ? firstHighlightTrigger : firstNormalTrigger;
                targetSelect.animationTriggers.highlightedTrigger = value ? firstNormalTrigger : firstHighlightTrigger;
            }
        }
        else
        {
            // MEMO : カラーの差し替え.
            UnityEngine.UI.ColorBlock colors = new UnityEngine.UI.ColorBlock();
            colors.normalColor = value ? firstColors.highlightedColor : firstColors.normalColor;
            colors.highlightedColor = value ? firstColors.normalColor : firstColors.highlightedColor;
            colors.pressedColor = firstColors.pressedColor;
            colors.disabledColor = firstColors.disabledColor;
            colors.colorMultiplier = firstColors.colorMultiplier;
            targetSelect.colors = colors;
        }

        // フォーカスが合っていると虹色アニメーションが上書きされるのでフォーカスを外す.
        targetSelect.OnDeselect(null);

        // Animetionがあったら再生する
        if (isTutorial && Anim != null)
        {
            // This starts Tutorial at time 0. Once the animator reports the new state hash,
            // ControlAnimationTiming moves playback to the time-aligned position.
            Anim.Play(TutorialTriggerName, 0, 0);
        }

    }

    /// <summary>
    /// Returns true when the Animator has a parameter named Tutorial, of any parameter type, and
    /// false when no Animator is found.
    /// </summary>
    private bool TutorialStateCheck()
    {
        Animator anim = GetComponentInChildren<Animator>();
        if (anim == null)
        {
            return false;
        }
        foreach (AnimatorControllerParameter param in anim.parameters)
        {
            if (param.name == TutorialTriggerName)
            {
                return true;
            }
        }
        return false;
    }
}
