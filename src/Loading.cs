/*
 * Shows or hides a loading overlay with an optional progress gauge, driven by public fields that
 * other code sets. Update compares isActive and useGauge with cached copies, so child objects are
 * toggled only when a value changes. Start sizes the gauge background to GaugeWidth and measures
 * the extra glow width on the tip of the bar.
 */
using System;

using UnityEngine;

/// <summary>
/// ロード中ゲージ表示
/// </summary>
public class Loading : UIMonoBehaviour
{
    [Header("有効にするか")]
    public bool isActive;
    private bool _OldisActive;

    [Header("Gaugeを利用する")]
    public bool useGauge;
    private bool _OlduseGauge;

    [Header("ローディング進捗")]
    public float progress = 0f;

    [Header("Gaugeの横幅")]
    public float GaugeWidth = 200;
    /// <summary>
    /// Glow width is the bar's design width minus the background's, for example 220 minus 200 gives
    /// 20.
    /// </summary>
    private float _gaugeGlowWidth;
    private GameObject _gauge;
    private RectTransform _gaugeRect;

    void Start()
    {
        _gauge = GetDeepChildObject("LoadGauge/GaugeContainer");
        var gaugeObj = GetDeepChildObject("LoadGauge/GaugeContainer/Gauge");
        var gaugeBgObj = GetDeepChildObject("LoadGauge/GaugeContainer/GaugeBg");

        // Start stops here with an exception when any of the three gauge objects is missing.
        if (_gauge == null || gaugeObj == null || gaugeBgObj == null) throw new Exception("ゲージのオブジェクトが見つからない");

        _gaugeRect = gaugeObj.GetComponent<RectTransform>();
        var bgRect = gaugeBgObj.GetComponent<RectTransform>();

        // ゲージの先端の飾りの横幅を加算する
        _gaugeGlowWidth = _gaugeRect.sizeDelta.x - bgRect.sizeDelta.x;

        // 初期化
        _gaugeRect.sizeDelta = new Vector2(0f, _gaugeRect.sizeDelta.y);

        // ゲージの外見部分横幅設定
        bgRect.sizeDelta = new Vector2(GaugeWidth, bgRect.sizeDelta.y);

        // Glowが表示できるように後ろに配置する
        var newPosX = (GaugeWidth + _gaugeGlowWidth) / 2f * -1;

        // ゲージをRectTransformのサイズを基準に右寄せ（元々中央揃え）
        _gaugeRect.localPosition = new Vector3(newPosX, _gaugeRect.localPosition.y, _gaugeRect.localPosition.z);

        // 起動時はゲージを非表示
        _gauge.SetActive(false);

        // Children start hidden, which matches _OldisActive starting false, so the first frame
        // with isActive true shows them.
        DispSwitch(false);
    }

    void Update()
    {
        if (isActive != _OldisActive)
        {
            _OldisActive = isActive;
            DispSwitch(isActive);
        }

        if (useGauge != _OlduseGauge)
        {
            _OlduseGauge = useGauge;
            _gauge.SetActive(useGauge);
        }

        if (isActive && useGauge)
        {
            float p = Mathf.Clamp01(progress);

            float g = 0f;
            if (p > 0f)
            {
                // With GaugeWidth 200, glow 20 and progress 0.5 the bar is 120 wide; at progress 0
                // it stays 0, so the glow is hidden too.
                g = GaugeWidth * p + _gaugeGlowWidth;
            }
            // 表示に合わせてゲージを伸ばしていく
            _gaugeRect.sizeDelta = new Vector2(g, _gaugeRect.sizeDelta.y);
        }
    }

    private void DispSwitch(bool value)
    {
        // Only direct children are toggled, so this object stays active and Update keeps polling.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(value);
        }
    }
}
