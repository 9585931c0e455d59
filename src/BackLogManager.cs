/*
 * Keeps the scrollable log of past dialogue: a persistent list mirrored into save data and capped
 * at 200 entries, and a visit list that is never saved. OnTriggerInitialize, run by the in-game
 * initializer, reloads the persistent list from save data. AddLog colours the speaker name and
 * appends to one list. SetDisp builds the chosen list into one text block when the panel opens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BackLogManager : InitSingleton<BackLogManager>
{
    private const int MAX_LENGTH = 200;
    private Text _text;
    private Image _bgImage;
    private ScrollRect _scrRect;

    [System.Serializable]
    public class BackLoginfo
    {
        public string Name = string.Empty;
        public string Body = string.Empty;
    }

    [SerializeField]
    private List<BackLoginfo> _infoList;

    private List<BackLoginfo> _visitInfoList;

    void Awake()
    {
        // Any instance that is not Ins destroys its GameObject and skips setup.
        if(this != Ins)
        {
            Destroy(gameObject);
            return;
        }

        _text = this.GetDeepChildComponent<Text>("TextArea/Text");
        _bgImage = GetComponent<Image>();
        _scrRect = this.GetSafeDeepChildComponent<ScrollRect>("TextArea");

        _infoList = new List<BackLoginfo>();
        _visitInfoList = new List<BackLoginfo>();

        SetDisp(false);
    }

    public override void OnTriggerInitialize()
    {
        LoadForSaveData();
    }
	
    public void VisitLogReset()
    {
        _visitInfoList.Clear();
    }

    private void LoadForSaveData()
    {
        _infoList.Clear();

        var saveData = SaveDataManager.I.GetSaveData<Save.BackLog>();

        foreach (var log in saveData.List)
        {
            _infoList.Add(log);
        }
    }

    public void SetDisp(bool flag, bool isVisit = false)
    {
        SetDispChild(flag);

        if (flag)
        {
            if (isVisit)
            {
                SetText(_text, _visitInfoList);
            }
            else
            {
                SetText(_text, _infoList);
            }
            // Rebuilding first makes the layout reflect the new text, so setting the position to 0
            // lands at the bottom, on the newest line.
            _scrRect.Rebuild(CanvasUpdate.PreRender);
            _scrRect.verticalNormalizedPosition = 0;
        }
        else
        {
            //バックログを閉じたとき
            _text.text = string.Empty;
        }
    }

    public void AddLog(string name, string text, string rawname = "",bool isVisit = false)
    {
        BackLoginfo info = new BackLoginfo();

        AddNameStr(name, rawname, ref info);

        info.Body = text;

        if (isVisit)
        {
            _visitInfoList.Add(info);
        }
        else
        {
            // Persistent lines go to memory and to save data; once the memory count passes 200,
            // index 0 is removed from both.
            _infoList.Add(info);

            var saveData = SaveDataManager.I.GetSaveData<Save.BackLog>();
            saveData.List.Add(info);
            SaveDataManager.I.SetSaveData(saveData);

            if (_infoList.Count > MAX_LENGTH)
            {
                _infoList.RemoveAt(0);

                saveData.List.RemoveAt(0);
                SaveDataManager.I.SetSaveData(saveData);
            }
        }
    }

    /// <summary>
    /// Appends to the Text's current contents, which is why closing the panel clears it. A blank
    /// line and the name are written only when the name differs from the previous entry, so A,A,B
    /// gives "\nA\nb1\nb2\n\nB\nb3\n".
    /// </summary>
    private void SetText(Text text, List<BackLoginfo> list)
    {
        string prevName = string.Empty;
        foreach (var info in list)
        {
            if (info.Name != prevName)
            {
                text.text += "\n";
                text.text += info.Name + "\n";

                prevName = info.Name;
            }
            text.text += info.Body + "\n";
        }
    }

    private void SetDispChild(bool flag)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(flag);
        }
        _bgImage.enabled = flag;
    }


    /// <summary>
    /// Name stays empty for "none" or empty input. Otherwise the colour is UI_Window_01 for a
    /// player-tag rawname, UI_Window_00 for the two listed names, and npc_00 for the rest.
    /// </summary>
    private void AddNameStr(string name, string rawname, ref BackLoginfo info)
    {
        string tmpName = string.Empty;

        if(name.IsAny("none", string.Empty))
        {
            return;
        }

        if (TextReplace.IsPlayerTag(rawname))
        {
            tmpName = name.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_01));
        }
        else if (name == "ハルト" || name == "アオイ")
        {
            tmpName = name.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_00));
        }
        else
        { 
            tmpName = name.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.npc_00));
        }

        info.Name = tmpName;
    }
}
