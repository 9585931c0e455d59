/*
 * Registers the dialog's five states with _StateMachine, each as an update, a next-state check and
 * an end action. Open_ triggers the opening animation with both buttons disabled, and moves to
 * Wait_ once _Anim.IsEndState(0) passes. Wait_ enables the buttons and lets Escape fire the cancel
 * action. Close triggers the closing animation and returns to None_ the same way, and None_ hides
 * the children. Init_ has only empty actions.
 */
using UnityEngine;

public partial class UIMapPanel : UIMonoBehaviour
{
  enum State
  {
    Init_,
    None_,
    Open_,
    Wait_,
    Close
  }

  void SetupState()
  {
    _StateMachine.SetStateMachineName<UIMapPanel>(this, string.Empty);

    SetupStateInit();
    SetupStateNone();
    SetupStateOpen();
    SetupStateWait();
    SetupStateClose();
  }

  void SetupStateInit()
  {
    var state = State.Init_;
    System.Action update = () => { };
    System.Action nextState = () => { };
    System.Action end = () => { };

    _StateMachine.Add(state, update, nextState, end);
  }

  void SetupStateNone()
  {
    var state = State.None_;
    System.Action update = () =>
    {
      SetActiveChildren(false);
      _Anim.SetTrigger("MapDialogNone");
    };
    System.Action nextState = () => { };
    System.Action end = () =>
    {
    };

    _StateMachine.Add(state, update, nextState, end);
  }

  void SetupStateOpen()
  {
    var state = State.Open_;
    System.Action update = () =>
    {
      _Anim.SetTrigger("MapDialogOpen");
      _OKButton.SetCanPush(false);
      _CancelButton.SetCanPush(false);
    };
    System.Action nextState = () =>
    {
      // The buttons stay unpushable until this check passes and Wait_ re-enables them.
      if (_Anim.IsEndState(0))
      {
        _StateMachine.SetState(State.Wait_);
      }
    };
    System.Action end = () => { };

    _StateMachine.Add(state, update, nextState, end);
  }

  void SetupStateWait()
  {
    var state = State.Wait_;
    System.Action update = () =>
    {
      _Anim.ResetTrigger("MapDialogNormal");
      _OKButton.SetCanPush(true);
      _CancelButton.SetCanPush(true);
    };
    System.Action nextState = () =>
    {
      // Escape is ignored while the cancel button is not interactive, so the key cannot close the
      // dialog when a click could not.
      if (!_CancelButton.IsInteractive())
      {
        return;
      }
      if (Input.GetKeyDown(KeyCode.Escape))
      {
        _CancelButton.Action();
      }
    };
    System.Action end = () => { };

    _StateMachine.Add(state, update, nextState, end);
  }

  void SetupStateClose()
  {
    var state = State.Close;
    System.Action update = () =>
    {
      _Anim.SetTrigger("MapDialogClose");
    };
    System.Action nextState = () =>
    {
      if (_Anim.IsEndState(0))
      {
        _StateMachine.SetState(State.None_);
      }
    };
    System.Action end = () => { };

    _StateMachine.Add(state, update, nextState, end);
  }
}
