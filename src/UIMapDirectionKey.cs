/*
 * Wires two arrow buttons to a UIMapScroll found at "../Content". The left button calls MoveLeft
 * and the right button calls MoveRight. Every frame outside the tutorial, each button is enabled
 * only when the scroll is resting at a position from which that step is possible.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class UIMapDirectionKey : UIMonoBehaviour
{
    private UIMapScroll _Scroll;
    private UIButton _LeftArrowButton;
    private UIButton _RightArrowButton;

    public UIMapScroll MapScroll
    {
        get { return _Scroll; }
    }

    private void Awake()
    {
        _Scroll = GetDeepChildComponent<UIMapScroll>("../Content");

        SetupLeftButton();
        SetupRightButton();
    }

    private void SetupLeftButton()
    {
        _LeftArrowButton = AddDeepChildComponent<UIButton>("ButtonL");
        Action action = () =>
            {
                _Scroll.MoveLeft();
            };
        _LeftArrowButton.SetupAction(action);
    }

    private void SetupRightButton()
    {
        _RightArrowButton = AddDeepChildComponent<UIButton>("ButtonR");
        Action action = () =>
            {
                _Scroll.MoveRight();
            };
        _RightArrowButton.SetupAction(action);
    }


    private void Update()
    {
        if (UIMan.IsTutorial)
        {
            return;
        }

        // Right is allowed from Center or Left, and left from Center or Right. During any moving
        // or dragging state both checks are false, so both arrows stay disabled until the scroll
        // settles.
        bool enableRight = _Scroll.IsCenterOrLeft();
        _RightArrowButton.SetInteractive(enableRight);

        bool enableLeft = _Scroll.IsCenterOrRight();
        _LeftArrowButton.SetInteractive(enableLeft);
    }
}
