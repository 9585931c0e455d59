/*
 * Fades a CanvasGroup's alpha when Run is called, then removes this component. Type overrides
 * StartAlpha and EndAlpha: In goes from 0 to 1 and Out from 1 to 0.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class uGUIFade : MonoBehaviour
{
    public enum FadeType
    {
        In,
        Out,
    }

    bool isRun = false;
    CanvasGroup _CanvasGroup;
    float _cnt = 0f;

    public FadeType Type;
    public float LifeTime;
    public float StartAlpha;
    public float EndAlpha;

    void Start()
    {
    }

    /// <summary>
    /// フェード開始
    /// </summary>
    public void Run()
    {
        _CanvasGroup = GetComponent<CanvasGroup>();
        _cnt = 0f;

        // タイプで初期値を決める
        switch (Type)
        {
            case FadeType.In: // アルファを上げる
                StartAlpha = 0f;
                EndAlpha = 1f;
                break;
            case FadeType.Out: // アルファを下げる
                StartAlpha = 1f;
                EndAlpha = 0f;
                break;
        }

        _CanvasGroup.alpha = StartAlpha;

        // LifeTimeが0以下だと０除算で死ぬ
        if (LifeTime <= 0f)
        {
            // Keeps the division in Update away from zero; such a short lifetime makes the fade
            // finish almost at once.
            LifeTime = 0.0001f;
        }

        this.isRun = true;
    }

    void Update()
    {
        if (this.isRun == false) return;

        _cnt += Time.deltaTime;
        // Lerp clamps its fraction to the 0 to 1 range, so one second into a 2-second fade-in the
        // alpha is 0.5.
        _CanvasGroup.alpha = Mathf.Lerp(StartAlpha, EndAlpha, _cnt / LifeTime);

        if (_cnt > LifeTime)
        {
            _CanvasGroup.alpha = EndAlpha;
            // Only this component is destroyed; the GameObject and its CanvasGroup stay at
            // EndAlpha.
            MonoBehaviour.Destroy(this);
        }
    }
}
