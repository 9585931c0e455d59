/*
 * Confirmation dialog for travelling to a map location, driven by a state machine ticked in
 * Update. Awake finds child components and registers the states, and OnEnable resets to None_.
 * Open fills the text and icon and enters Open_, while Close enters the closing state. Open locks
 * the corner buttons and Close unlocks them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class UIMapPanel : UIMonoBehaviour
{
  UIMapICon _MapIcon;

  Text _Text;
  UIButton _OKButton;
  UIButton _CancelButton;
  Animator _Anim;

  UIDef.Location _Location;

  [Serializable]
  class StateMachine : StateMachine<State> { } // シリアライズしたいので
  StateMachine _StateMachine = new StateMachine();


  #region MonoBehaviour method
  void Awake()
  {
    _MapIcon = this.AddDeepChildComponent<UIMapICon>("panel/MapIcon");
    _MapIcon.Setup();

    _Text = this.GetDeepChildComponent<Text>("panel/Text");
    _Anim = GetComponent<Animator>();

    SetupState();
  }

  void Update()
  {
    _StateMachine.UpdateState();
  }

  void OnEnable()
  {
    _StateMachine.SetState(State.None_);
  }
  #endregion MonoBehaviour method

  /// <summary>
  /// Must run before the dialog reaches Open_, since those states use both buttons; the OK lambda
  /// reads _Location at click time, so it reports the location given to the latest Open.
  /// </summary>
  public void SetAction(Action<UIDef.Location> buttonAction, Action closeAction)
  {
    _OKButton = this.AddDeepChildComponent<UIButton>("panel/ButtonSet_0/DialogButton0_OK");
    _OKButton.SetupAction(() => buttonAction(_Location));
    _CancelButton = this.AddDeepChildComponent<UIButton>("panel/ButtonSet_0/DialogButton0_Cancel");
    _CancelButton.SetupAction(closeAction);
  }

  /// <summary>location: 対象の場所 </summary>
  public void Open(UIDef.Location location)
  {
    _Location = location;

    ResetAnimTrigger();
    SetActiveChildren(true);
    SetText(location);
    _MapIcon.SetIconAndEventIcon(location);

    _StateMachine.SetState(State.Open_);

    CornerButton.Ins.setButtonsLock(true);
  }

  public void Close()
  {
    _StateMachine.SetState(State.Close);

    CornerButton.Ins.setButtonsLock(false);
  }
}
