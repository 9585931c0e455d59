/*
 * A Unity image effect that recolors the rendered frame through the material from ImageEffectBase,
 * with both tint colors set from the inspector.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Conversion to sepia tones.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Color Adjustments/ToneColor")]
public class SepiaToneEffect : ImageEffectBase
{
    /// <summary>
    /// Tone color.
    /// </summary>
    [Header("トーン色")]
    [SerializeField]
    private Color _ColorTone;
    [Header("カラースケール")]
    [SerializeField]
    private Color _ColorScale;

    /// <summary>
    /// Each frame the two serialized colors are written to the shader's _ToneColor and _ScaleColor
    /// properties before Graphics.Blit runs source through the material into destination.
    /// </summary>
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        material.SetColor("_ToneColor", _ColorTone);
        material.SetColor("_ScaleColor", _ColorScale);

        Graphics.Blit(source, destination, material);
    }
}
