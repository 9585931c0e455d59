using System;
using UnityEngine;

/// <summary>
/// AnimatorのAnimationにAnimationEventを追加。
/// 
/// MonoBehaviorを追加したGameObjectにAnimatorを付ける構成になっている
/// </summary>
[RequireComponent(typeof(Animator))]
public class AnimatorFinishEventTrigger : MonoBehaviour
{
    public event Action<string> OnFinishAnimation;

    private void Awake()
    {
        Animator anim = GetComponent<Animator>();

        // Every clip of the controller gets an event at its last frame carrying the clip name, so
        // OnFinishAnimation reports which clip ended.
        foreach (AnimationClip ac in anim.runtimeAnimatorController.animationClips)
        {
            AnimationEvent evt = new AnimationEvent();
            evt.functionName = "OnFinishAnimationTrigger";
            evt.stringParameter = ac.name;
            evt.time = ac.length;

            // Events are added to the shared clip assets, so an event already present from another
            // instance or an earlier creation is not added again.
            if (!Array.Exists(ac.events, e => e.functionName == evt.functionName && e.stringParameter == evt.stringParameter))
            {
                ac.AddEvent(evt);
            }
        }
    }

    private void OnFinishAnimationTrigger(string name)
    {
        if (OnFinishAnimation != null)
        {
            OnFinishAnimation(name);
        }
    }
}
