/*
 * Registers the same five-state flow as UIMapPanel for the shop dialog. None_ hides the children,
 * and Open_ disables both buttons and waits on _Anim.IsEndState(0) before moving to Wait_. Wait_
 * re-enables the buttons and maps Escape to the cancel action. Close waits on the same check
 * before returning to None_.
 */
using UnityEngine;

public partial class UIMapShopPanel : UIMonoBehaviour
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
    // SetupState is called only from Init, which runs once, so each state is registered a single
    // time.
    _StateMachine.SetStateMachineName<UIMapShopPanel>(this, string.Empty);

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
      // Entering Wait_ clears the MapDialogNormal trigger and is the only place in the shop dialog
      // where the buttons become pushable again.
      _Anim.ResetTrigger("MapDialogNormal");
      _OKButton.SetCanPush(true);
      _CancelButton.SetCanPush(true);
    };
    System.Action nextState = () =>
    {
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
      // Reaching None_ after the close animation hides the child objects until the next Open sets
      // them active.
      if (_Anim.IsEndState(0))
      {
        _StateMachine.SetState(State.None_);
      }
    };
    System.Action end = () => { };

    _StateMachine.Add(state, update, nextState, end);
  }
}
