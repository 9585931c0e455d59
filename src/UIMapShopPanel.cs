/*
 * Shop-location variant of the map dialog, listing the selected shops above OK and Cancel buttons.
 * Init runs once, guarded by _IsEndInit, so SetupAction can be called before Awake and still find
 * its buttons. Open rebuilds the shop list and enters Open_, and Close enters the closing state.
 * Open locks the corner buttons and Close unlocks them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class UIMapShopPanel : UIMonoBehaviour
{
  UIMapICon _MapIcon;
  UIButton _OKButton;
  UIButton _CancelButton;

  Animator _Anim;

  Transform _ListParent;
  GameObject _TopicPrefab;
  List<GameObject> _TopicList = new List<GameObject>();

  [Serializable]
  class StateMachine : StateMachine<State> { } // シリアライズしたいので
  StateMachine _StateMachine = new StateMachine();

  /// <summary>
  /// The location is fixed to the shop, so Open takes no argument, unlike UIMapPanel.Open.
  /// </summary>
  static readonly UIDef.Location Location = UIDef.Location.Shop______;
  bool _IsEndInit;

  void Awake()
  {
    Init();
  }

  void Init()
  {
    if (_IsEndInit)
    {
      return;
    }
    _IsEndInit = true;

    _OKButton = this.AddDeepChildComponent<UIButton>("panel/ButtonSet_0/DialogButton0_OK");
    _CancelButton = this.AddDeepChildComponent<UIButton>("panel/ButtonSet_0/DialogButton0_Cancel");

    _MapIcon = this.AddDeepChildComponent<UIMapICon>("panel/MapIcon");
    _MapIcon.Setup();

    _Anim = GetComponent<Animator>();

    _ListParent = this.GetDeepChildComponent<Transform>("panel/List/ListPanel");
    _TopicPrefab = this.GetDeepChildObject("panel/List/ListPanel/Topic");
    // The template row is hidden so that only its clones made in CreateTopicPanel appear in the
    // list.
    _TopicPrefab.SetActive(false);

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

  public void Open()
  {
    ResetAnimTrigger();
    SetActiveChildren(true);
    UpdateTopicPanel();
    _MapIcon.SetIconAndEventIcon(Location);

    _StateMachine.SetState(State.Open_);


    CornerButton.Ins.setButtonsLock(true);
  }

  public void Close()
  {
    _StateMachine.SetState(State.Close);

    CornerButton.Ins.setButtonsLock(false);
  }

  public void SetupAction(Action ok, Action cancel)
  {
    Init();
    _OKButton.SetupAction(ok);
    _CancelButton.SetupAction(cancel);
  }
}
