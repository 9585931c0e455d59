/*
 * Pause dialog shown by activating its object and restarting the dialog animation, hidden by
 * deactivating it; SetAction binds three callbacks to its buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIDreamGamePause : UIMonoBehaviour
{
    Animator _animator;
    Button[] _buttons;

    void Awake()
    {
        _animator = this.GetDeepChildComponent<Animator>("CheckDialog");
        _buttons = this.GetDeepChildObject("CheckDialog/ButtonSet").GetComponentsInChildren<Button>();
    }

    public void Open()
    {
        gameObject.SetActive(true);
        // Time 0 replays the animation from its start on every open.
        _animator.Play("CheckDialog", 0, 0f);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void SetAction(Action btn0, Action btn1, Action btn2)
    {
        for (int i = 0; i < _buttons.Length; i++)
        {
            // Clearing first keeps repeated SetAction calls from stacking callbacks.
            _buttons[i].onClick.RemoveAllListeners();
        }

        // Needs at least three buttons under ButtonSet, taken in hierarchy order.
        _buttons[0].onClick.AddListener(() => btn0());
        _buttons[1].onClick.AddListener(() => btn1());
        _buttons[2].onClick.AddListener(() => btn2());
    }
}
