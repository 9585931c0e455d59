/*
 * Stage select panel that finds the stage buttons under "panel" and, on Open, sets each one from
 * DreamMan's stage flags. Only flags whose key ends in "01" are collected, in enumeration order,
 * and the i-th collected state drives the i-th button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDreamMenuStage : UIMonoBehaviour
{
  UIDreamMenuStageButton[] _stageBtnArray;

  Button _tutorialButton;

  private void Awake()
  {
    var panel = this.GetDeepChildObject("panel");
    _stageBtnArray = panel.GetComponentsInChildren<UIDreamMenuStageButton>();
    _tutorialButton = this.GetDeepChildComponent<Button>("PanelButtom/Button");
  }

  public void Open()
  {
    gameObject.SetActive(true);
    var stageStateList = new List<DreamMan.StageState>();
    foreach (var flag in Singleton<DreamMan>.Ins.StageFlags)
    {
      // Takes the key's last two characters, e.g. a key ending "0201" gives "01".
      var checkKey = flag.Key.Substring(flag.Key.Length - 2, 2);
      if (checkKey == "01")
      {
        stageStateList.Add(flag.Value);
      }
    }
    
    for (int i = 0; i < _stageBtnArray.Length; i++)
    {
      // A nonzero state passes the 1-based stage number, so index 2 passes 3; a zero state passes
      // 0.
      if (stageStateList[i] != 0)
      {
        _stageBtnArray[i].UpdateStageUI(i + 1);
      }
      else
      {
        _stageBtnArray[i].UpdateStageUI(0);
      }
    }
  }

  public void Close()
  {
    gameObject.SetActive(false);
  }

  public void SetStageBtnAction(System.Action action)
  {
    for (int i = 0; i < _stageBtnArray.Length; i++)
    {
      // Each button gets the same action in all three callback slots.
      _stageBtnArray[i].SetAction(action, action, action);
    }
  }

  public void SetTutorialButton(System.Action action)
  {
    // Removing listeners first stops repeated calls from stacking handlers.
    _tutorialButton.onClick.RemoveAllListeners();
    _tutorialButton.onClick.AddListener(() => { action(); });
  }
}
