/*
 * Pauses the game by disabling enabled scripts and zeroing animator speeds across all loaded
 * Behaviours, recording each so Resume restores exactly what was changed, and pauses sound through
 * SoundMan. The static paused flag guards both calls against repeats.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// ポーズ中は動いているスクリプトとアニメータを止め、解除時に元に戻す
/// </summary>
public class PauseManager : InitSingleton<PauseManager>, INonPause
{
    static bool _isPaused = false; // ポーズ状態

    public static bool isPaused {
        get { return _isPaused; }
        private set { _isPaused = value; } 
    }

    // スクリプトのコンポーネントをポーズ時に記録しておくためのリスト
    List<MonoBehaviour> pausedScripts = new List<MonoBehaviour>();

    // アニメータのコンポーネントをポーズ時に記録しておくためのリスト
    List<KeyValuePair<Animator, float>> pausedAnimators = new List<KeyValuePair<Animator, float>>();

    public void Awake() {
        CheckInstance();
    }

    public override void OnTriggerInitialize() {
    }
    
    static public void Pause() {
        Singleton<PauseManager>.Ins._Pause();
    }

    private void _Pause() {
        if (isPaused) return; // 二重呼出を防ぐ

        if (pausedScripts == null)pausedScripts = new List<MonoBehaviour>();
        if (pausedAnimators == null) pausedAnimators = new List<KeyValuePair<Animator,float>>();
        
        // FindObjectsOfTypeAll also returns inactive objects. Audio listeners, hidden objects,
        // anything implementing INonPause (this manager included), UI components other than
        // raycasters and objects carrying NonPauseObject are left running.
        Behaviour[] components = Resources.FindObjectsOfTypeAll<Behaviour>();
        foreach (Behaviour c in components) {
            if (c is AudioListener || (c.hideFlags & HideFlags.HideInHierarchy) != 0) continue;
            if(c is INonPause) continue;
            if((c is UIBehaviour) && (!(c is BaseRaycaster))) continue;
            if(c.gameObject.GetComponent<NonPauseObject>() != null) continue;

            if (c is MonoBehaviour) {
                // Only scripts that were enabled are recorded, so Resume does not switch on ones
                // that were off before the pause.
                if (c.enabled) {
                    c.enabled = false;
                    pausedScripts.Add(c as MonoBehaviour);
                }
            } else if (c is Animator) {
                var anim = c as Animator;
                pausedAnimators.Add(new KeyValuePair<Animator,float>(anim, anim.speed));
                anim.speed = 0;
            }
        }
        SoundMan.Pause();
        isPaused = true;
    }

    static public void Resume() {
        Singleton<PauseManager>.Ins._Resume();
    }

    private void _Resume() {
        if (!isPaused) return; // 二重呼出を防ぐ

        foreach (var c in pausedScripts) {
            // Scripts destroyed during the pause are skipped.
            if (c != null) c.enabled = true;
        }
        pausedScripts.Clear();

        foreach (var pair in pausedAnimators) {
            // Each animator gets back the speed it had when paused, not a fixed 1.
            if (pair.Key != null) pair.Key.speed = pair.Value;
        }
        pausedAnimators.Clear();

        SoundMan.Resume();
        isPaused = false;
    }
}
