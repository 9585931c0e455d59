/*
 * Loads two comma-separated tables, tutorial texts and tutorial collision rows, when the singleton
 * initializes, and serves them by index or by id. The controller steps through collision rows with
 * GetCollData and GetCollDataNum, and GetTextList returns the run of texts that follows an id row.
 * ExcelInit clears both lists before reloading; OnTriggerInitialize loads without clearing, so
 * running it again would append duplicate rows.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class DreamTutorialManager : InitSingleton<DreamTutorialManager>
{
    /// <summary>
    /// One collision row: the joint to touch, how a tap there scores, and the sleeping posture for
    /// that step. A default value, as returned past the table's end, has every field at its enum
    /// default.
    /// </summary>
    public struct CollData
    {
        public DreamColliderCtrl.JointName joint;
        public DreamMan.HitType hitType;
        public DreamPLCtrl.SleepingPosture sleepPose;
    }


    /// <summary>
    /// isEnd marks the last text of a run collected by GetTextList.
    /// </summary>
    private struct TextData
    {
        public string id;
        public string text;
        public bool isEnd;
    }


    private List<TextData> _textDateList = new List<TextData>();

    private List<CollData> _collDateList = new List<CollData>();


    #region InitSingleton<T> override methods
    public override void OnTriggerInitialize()
    {
        LoadTextData();
        LoadCollData();
    }
    #endregion InitSingleton<T> override methods


    /// <summary>
    /// Finds the first row whose id matches, then collects texts from the row after it up to and
    /// including the next row with isEnd; the matching row's own text is left out. For example,
    /// rows A, x, y(end) with id A give [x, y]. The caller's list is cleared first.
    /// </summary>
    public void GetTextList(ref List<string> list, string id)
    {
        list.Clear();
        int cnt = 0;
        foreach (TextData data in _textDateList)
        {
            if (data.id == id)
            {
                break;
            }
            cnt++;
        }
        cnt += 1;

        while (true)
        {
            list.Add(_textDateList[cnt].text);
            if (_textDateList[cnt].isEnd)
            {
                break;
            }
            cnt++;
        }
    }


    /// <summary>
    /// An index at or past the end returns a default row instead of throwing.
    /// </summary>
    public CollData GetCollData(int idx)
    {
        if (idx >= _collDateList.Count) { return new CollData(); }
        return _collDateList[idx];
    }


    public int GetCollDataNum()
    {
        return _collDateList.Count;
    }


    /// <summary>
    /// Reloads both tables, replacing the rows already loaded.
    /// </summary>
    public void ExcelInit()
    {
        _textDateList.Clear();
        _collDateList.Clear();
        LoadTextData();
        LoadCollData();
    }


    /// <summary>
    /// Each line is split on every comma with no quoting, so the text column cannot itself contain
    /// a comma. Column 0 is the id, column 2 the text, and column 3 sets isEnd when it equals the
    /// end marker.
    /// </summary>
    private void LoadTextData()
    {
        const string COMMA = ",";
        const string LOAD_PATH = "Data/07Dream/DreamTutorialTable_mini_0";

        using (Stream stream = TextAssetUtility.OpenStream(LOAD_PATH))
        using (StreamReader sr = new StreamReader(stream))
        {
            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();
                string[] vs = line.Split(COMMA.ToCharArray());

                int idx = 0;
                TextData data = new TextData();
                // The extra increment skips column 1.
                data.id = vs[idx++];        idx += 1;
                data.text = vs[idx++];
                data.isEnd = (vs[idx] == "終了");

                _textDateList.Add(data);
            }
        }
    }


    /// <summary>
    /// Columns 0 to 2 hold the joint name, hit-type word and posture word. Only the listed joint
    /// names are recognized, and any value matching no case leaves that field at its default.
    /// </summary>
    private void LoadCollData()
    {
        const string COMMA = ",";
        const string LOAD_PATH = "Data/07Dream/DreamTutorialCollision_0_0";

        using (Stream stream = TextAssetUtility.OpenStream(LOAD_PATH))
        using (StreamReader sr = new StreamReader(stream))
        {
            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();
                string[] vs = line.Split(COMMA.ToCharArray());

                int idx = 0;
                CollData data = new CollData();
                switch (vs[idx++])
                {
                    case "_j001": data.joint = DreamColliderCtrl.JointName._j001; break;
                    case "_j002": data.joint = DreamColliderCtrl.JointName._j002; break;
                    case "_j003": data.joint = DreamColliderCtrl.JointName._j003; break;
                    case "_j004": data.joint = DreamColliderCtrl.JointName._j004; break;
                    case "_j005": data.joint = DreamColliderCtrl.JointName._j005; break;
                    case "_j006": data.joint = DreamColliderCtrl.JointName._j006; break;
                    case "_j007": data.joint = DreamColliderCtrl.JointName._j007; break;
                    case "_j008": data.joint = DreamColliderCtrl.JointName._j008; break;
                    case "_j009": data.joint = DreamColliderCtrl.JointName._j009; break;
                    case "_j010": data.joint = DreamColliderCtrl.JointName._j010; break;
                    case "_j011": data.joint = DreamColliderCtrl.JointName._j011; break;
                    case "_j012": data.joint = DreamColliderCtrl.JointName._j012; break;
                    case "_j014": data.joint = DreamColliderCtrl.JointName._j014; break;
                    case "_j015": data.joint = DreamColliderCtrl.JointName._j015; break;
                    case "_j018": data.joint = DreamColliderCtrl.JointName._j018; break;
                    case "_j019": data.joint = DreamColliderCtrl.JointName._j019; break;
                }

                switch (vs[idx++])
                {
                    case "ハズレ": data.hitType = DreamMan.HitType.Bad; break;
                    case "おしい": data.hitType = DreamMan.HitType.Normal; break;
                    case "当たり": data.hitType = DreamMan.HitType.Good; break;
                }

                switch (vs[idx])
                {
                    case "右向き": data.sleepPose = DreamPLCtrl.SleepingPosture.Rightward; break;
                    case "左向き": data.sleepPose = DreamPLCtrl.SleepingPosture.Leftward; break;
                    case "下向き": data.sleepPose = DreamPLCtrl.SleepingPosture.Downward; break;
                    case "上向き": data.sleepPose = DreamPLCtrl.SleepingPosture.Upward; break;
                }

                _collDateList.Add(data);
            }
        }
    }
}
