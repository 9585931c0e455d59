/*
 * Loads one fixed voice clip through AssetBundleManager on first use and plays it on the
 * GameObject's AudioSource.
 */
using UnityEngine;

using AB;

namespace Testing
{
    public class SoundCall : MonoBehaviour
    {
        private AudioClip _Clip;

        private AudioSource _Source;

        public SoundCall()
        {
        }

        private AudioSource Source
        {
            // The component is looked up once and then cached; while no AudioSource is attached,
            // this keeps returning null.
            get { return this._Source ?? (this._Source = gameObject.GetComponent<AudioSource>()); }
        }

        public void LoadClip()
        {
            this._Clip = AssetBundleManager.LoadAsset<AudioClip>("Sound/VO/01/vo1_tel00_009.wav");
            if (this._Clip != null)
            {
                if (this.Source != null) this.Source.clip = this._Clip;
            }
        }

        public void Call()
        {
            // The clip loads lazily on the first Call, and Play then uses the source's current
            // clip.
            if (this._Clip == null)
            {
                this.LoadClip();
            }

            this.Source.Play();
        }
    }
}
