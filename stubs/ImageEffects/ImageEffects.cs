// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): the base of a
// screen effect with its material, and the motion blur switched on and off by the dream mini-game. Nothing is
// rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public class ImageEffectBase : MonoBehaviour
    {
        public Shader shader;
        Material m_Material;

        protected Material material
        {
            get
            {
                if (m_Material == null) m_Material = new Material(shader);
                return m_Material;
            }
        }
    }

    [RequireComponent(typeof(Camera))]
    public class MotionBlur : ImageEffectBase
    {
        public float blurAmount = 0.8f;
    }
}
