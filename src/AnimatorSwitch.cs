/*
 * Fires fixed Animator triggers from five public methods; each calls Init first, which finds the
 * Animator once and caches it. The Button attributes on the dummy int fields pair each method name
 * with a label.
 */
using UnityEngine;

using Random = UnityEngine.Random;


public class AnimatorSwitch : MonoBehaviour
{
    Animator MyAnim;

    [Button("OpenTrigger", "OpenTrigger")] public int _dum1;

    [Button("CloseTrigger", "CloseTrigger")] public int _dum2;

    [Button("OpenTrigger2", "Open")] public int _dum3;

    [Button("CloseTrigger2", "Close")] public int _dum4;

    [Button("BackClose", "BackClose")] public int _dum5;

    /// <summary>
    /// Returns false while no Animator is attached, so the trigger is dropped and the lookup is
    /// retried on the next call.
    /// </summary>
    bool Init()
    {
        if (MyAnim != null) return true; //初期済み

        MyAnim = GetComponent<Animator>();

        if (MyAnim == null)
            return false;

        return true;

    }

    public void OpenTrigger()
    {
        if (!Init())
            return;

        MyAnim.SetTrigger("OpenTrigger");

    }

    public void CloseTrigger()
    {
        if (!Init())
            return;
        MyAnim.SetTrigger("CloseTrigger");

    }

    public void OpenTrigger2()
    {
        if (!Init())
            return;

        MyAnim.SetTrigger("Open");

    }

    public void CloseTrigger2()
    {
        if (!Init())
            return;
        MyAnim.SetTrigger("Close");

    }

    public void BackClose()
    {
        if (!Init())
            return;
        MyAnim.SetTrigger("BackClose");

    }




}
