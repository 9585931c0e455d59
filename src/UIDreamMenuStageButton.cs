/*
 * Drives a stage-select panel. Its child buttons map to the stages of one area. UpdateStageUI
 * shows the area lock overlay, or shows each button, its lock image and its clear icon from
 * DreamMan.StageFlags. A click reads numbers from the panel and button names, builds a stage key,
 * stores the matching stage data as current and then runs the caller's action. Awake's arrays line
 * up by index, so button i, lock image i, clear icon i and the i-th matching flag all describe the
 * same stage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIDreamMenuStageButton : UIMonoBehaviour
{
    private Button[] _stageBtn;
    private Image[] _stageBtnLock;
    private Image _areaClearIcon;
    private Image[] _stageClearIcon;
    private GameObject _stageLock;

    private void Awake()
    {
        _stageBtn = GetComponentsInChildren<Button>();
        _stageLock = GetDeepChildObject("ImageRock");
        _areaClearIcon = GetDeepChildComponent<Image>("Image00");
        _stageClearIcon = new Image[_stageBtn.Length];
        _stageBtnLock = new Image[_stageBtn.Length];
        for (int i = 0; i < _stageBtn.Length; i++)
        {
            _stageClearIcon[i] = GameObjectExtensions.GetDeepChildComponent<Image>(_stageBtn[i].gameObject, "Image");
            // The lock image name is built from the index: index 1 gives ButtonLock01.
            _stageBtnLock[i] = GetDeepChildComponent<Image>("ButtonLock0" + i);
        }
    }

    public void SetAction(Action btn0, Action btn1, Action btn2)
    {
        for (int i = 0; i < _stageBtn.Length; i++)
        {
            _stageBtn[i].onClick.RemoveAllListeners();
        }
        // Handlers are attached only to buttons 0, 1 and 2.
        _stageBtn[0].onClick.AddListener(() => { BtnAct(_stageBtn[0], btn0); });
        _stageBtn[1].onClick.AddListener(() => { BtnAct(_stageBtn[1], btn1); });
        _stageBtn[2].onClick.AddListener(() => { BtnAct(_stageBtn[2], btn2); });
    }

    public void UpdateStageUI(int stageNo)
    {
        // A stageNo of 0 marks the whole area locked; the overlay shows and the per-button state
        // is left as it was.
        bool isLock = (stageNo == 0);
        _stageLock.SetActive(isLock);
        if (isLock) return;

        var stageStateList = new List<DreamMan.StageState>();
        foreach (var pair in Singleton<DreamMan>.Ins.StageFlags)
        {
            // Takes the two characters just before the last two: for the key dream_st1_0203 this
            // is 02, which is then compared with stageNo.
            var msgNo = pair.Key.Substring(pair.Key.Length - 4, 2);
            if (Utility.ParseInt(msgNo) == stageNo)
            {
                stageStateList.Add(pair.Value);
            }
        }
        for (int i = 0; i < _stageBtn.Length; i++)
        {
            // Requires at least as many matching flags as buttons, paired by the dictionary's
            // enumeration order.
            bool btnIsAct = (stageStateList[i] != DreamMan.StageState.Lock);
            bool btnIsClear = (stageStateList[i] == DreamMan.StageState.Cleared);
            _stageBtnLock[i].gameObject.SetActive(!btnIsAct);
            _stageBtn[i].gameObject.SetActive(btnIsAct);
            _stageClearIcon[i].enabled = btnIsClear;
        }

        var cnt = 0;
        for (int i = 0; i < _stageBtn.Length; i++)
        {
            if (stageStateList[i] != DreamMan.StageState.Cleared)
                cnt++;
        }
        // The area clear icon shows only when no button's stage is still uncleared.
        _areaClearIcon.enabled = (cnt == 0);
    }

    private void BtnAct(Button button, Action action)
    {
        if (FadeManager.IsFade)
            return;

        // Both numbers come from the last two characters of the names: a panel ending in 01 and a
        // button ending in 02 give clickedStageNo 2 and clickedInStageNo 3, so the key is
        // dream_st1_0203.
        var parentNo = name.Substring(name.Length - 2, 2);
        var stageNo = button.name.Substring(button.name.Length - 2, 2);
        var clickedStageNo = (int.Parse(parentNo) + 1);
        var clickedInStageNo = (int.Parse(stageNo) + 1);
        Debug.Log("DreamMan::" + clickedStageNo.ToString("D2") + ":" + clickedInStageNo.ToString("D2"));
        var messageNo = "dream_st1_" + clickedStageNo.ToString("D2") + clickedInStageNo.ToString("D2");
        Singleton<DreamMan>.Ins.NowStageData = Singleton<DreamMan>.Ins.GetStageData(messageNo);

        action();
    }
}
