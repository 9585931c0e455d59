/*
 * Loads dialog definitions from a data table in Awake and collects every DialogController under
 * this object, including inactive ones, to use as templates. Each open request becomes one
 * ExcelMessageData row, either looked up by ID or passed in directly. SetDialog then picks the
 * first template whose currentType equals the row's useType, and clones that template when it is
 * already showing so that dialogs of one kind can stack. Opened controllers are kept in
 * ActiveDialogs in opening order. The class also drives a separate Loading panel and switches this
 * object's GraphicRaycaster. The Create methods depend on ExcelDataList and DialogObjects, which
 * are filled in Awake.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogSystem : SingletonExcel<DialogSystem>
{
    public enum DialogType
    {
        _invaild = 0,
        Type00,
        Type01,
        Type02,
        Type03,
        Type10,
        Type11,
        Type12,
        Type13,
        Type20,
        Type30,
        Type31,
        Type40,
        Type41,
        Type50,
        Type51,
        Type52,
        Type53,
        Type60,
    }

    public struct ButtonEvents
    {
        public UnityAction button0event;
        public UnityAction button1event;
        public UnityAction button2event;
        public UnityAction buttonCancel;

        public ButtonEvents(UnityAction ev0 = null, UnityAction ev1 = null, UnityAction ev2 = null, UnityAction evc = null)
        {
            this.button0event = ev0;
            this.button1event = ev1;
            this.button2event = ev2;
            this.buttonCancel = evc;
        }
    }

    [Serializable]
    public struct ExcelMessageData
    {
        public string ID;

        public DialogType useType;

        public string titleText;

        [TextArea, Header("本文")]
        public string mainText;

        public string buttonText1;

        public string buttonText2;

        public string buttonText3;

        public bool isUseImage;

        public string orderImage;

        public bool isFormatText;

        public bool isLoupe;

        public bool isKey;
    }

    /// <summary>
    /// Holds one entry per data row, filled by ExcelLoad; the lookups return the first entry whose
    /// ID matches.
    /// </summary>
    public List<ExcelMessageData> ExcelDataList;

    /// <summary>
    /// Holds the template controllers found in Awake; clones made in SetDialog are never added
    /// here.
    /// </summary>
    private List<DialogController> DialogObjects;
    /// <summary>
    /// Records open dialogs oldest first, so the last element is the most recently opened one.
    /// </summary>
    private List<DialogController> ActiveDialogs = new List<DialogController>();

    private Loading _LoadingDialog;
    private GraphicRaycaster _Raycaster;

    void Awake()
    {
        CheckInstance();
        ExcelLoad();
        DialogObjects = new List<DialogController>();
        DialogObjects.AddRange(GetComponentsInChildren<DialogController>(true));
        foreach (var d in DialogObjects)
        {
            d.InitGetComponent();
        }
        // The loading panel sits in its own child path and is driven through Loading's public
        // fields, not through SetDialog.
        _LoadingDialog = GetDeepChildComponent<Loading>("Dialog_Loading/Window");
        _Raycaster = GetComponent<GraphicRaycaster>();
    }

    /// <summary>
    /// The number is padded to four digits, so 42 becomes "dia_0042" and 1402 becomes "dia_1402";
    /// values above 9999 keep all their digits.
    /// </summary>
    public void CreateDialog(int IDnumber, ButtonEvents events = new ButtonEvents(), string imageid = "", params string[] args)
    {
        var id = "dia_" + IDnumber.ToString("0000");
        Debug.Log(id);
        CreateDialog(id, events, imageid, args);
    }

    public void CreateDialog(string dialogID, ButtonEvents events = new ButtonEvents(), string imageid = "", params string[] args)
    {
        // ExcelData(Dialogから対象IDを検索)
        var commanddata = ExcelDataList.Find(d => d.ID == dialogID);
        // Find returns a default struct with a null ID when no row matches, so an empty ID here
        // means the dialog ID was not found.
        if (!commanddata.ID.HasValue())
        {
            Debug.LogError("指定書が見つかりませんでした。 " + dialogID);
            return;
        }

        SetDialog(commanddata, events, imageid, args);
    }

    public void CreateDialogLoupe(ButtonEvents events = new ButtonEvents(), string imageid = "", params string[] args)
    {
        // ExcelData(Dialogから対象IDを検索)
        const string dia = "dia_1402";
        var commanddata = ExcelDataList.Find(d => d.ID == dia);
        if (!commanddata.ID.HasValue())
        {
            Debug.LogError("指定書が見つかりませんでした。 " + dia);
            return;
        }
        // commanddata is a struct copy, so this flag applies to this call only and leaves the
        // stored row in ExcelDataList unchanged.
        commanddata.isLoupe = true;

        SetDialog(commanddata, events, imageid, args);
    }

    /// <summary>
    /// 表示するダイアログのデータを直接aguments渡しすることが可能
    /// </summary>
    public void CreateCustomDialog(ExcelMessageData commanddata, ButtonEvents events, string imageid = "", params string[] args)
    {
        Debug.Log("[CUSTOMDIALOG] " + commanddata.useType.ToString() + " " + commanddata.ID);
        SetDialog(commanddata, events, imageid, args);
    }

    /// <summary>
    /// Null controllers and controllers that are not tracked are ignored, so calling this more than
    /// once is harmless.
    /// </summary>
    public void RemoveActive(DialogController dialogController)
    {
        if (dialogController == null)
        {
            return;
        }

        if (!ActiveDialogs.Contains(dialogController))
        {
            return;
        }

        ActiveDialogs.Remove(dialogController);
    }

    /// <summary>
    /// Returns the dialog that was opened or reopened most recently, or null when none are tracked.
    /// </summary>
    public DialogController GetLatestDialogController()
    {
        if (ActiveDialogs == null)
        {
            return null;
        }

        if (ActiveDialogs.isEmpty())
        {
            return null;
        }

        return ActiveDialogs.back();
    }

    public void OpenLoadingDialog(bool useGauge = false)
    {
        _LoadingDialog.isActive = true;
        _LoadingDialog.useGauge = useGauge;
    }

    /// <summary>
    /// Besides hiding the Loading panel, this also closes the template controller registered for
    /// Type60.
    /// </summary>
    public void CloseLoadingDialog()
    {
        _LoadingDialog.isActive = false;
        var ctrl = DialogObjects.Find(c => c.currentType == DialogType.Type60);
        ctrl.Close();
    }

    /// <summary>
    /// Loading clamps this value to the 0 to 1 range on each frame.
    /// </summary>
    public void SetProgress(float progress)
    {
        _LoadingDialog.progress = progress;
    }

    public void SetActiveRaycaster(bool active)
    {
        _Raycaster.enabled = active;
    }

    /// <summary>
    /// ExcelファイルからCommandデータの取得
    /// </summary>
    private void ExcelLoad()
    {
        const string DATAPATH = "Data/21Dialog/DialogData_List";

        // Columns are read by position: ID, type code, title, body, three button labels, the image
        // column and the format flag. isLoupe and isKey are never read from the table here, so
        // they stay false.
        Func<List<string>, ExcelMessageData> fu = delegate (List<string> values)
        {
            var data = new ExcelMessageData();

            int i = 0;
            data.ID        = values[i++];
            data.useType   = PerseDialogType(values[i++]);
            data.titleText = values[i++];
            data.mainText  = values[i++];
            data.buttonText1 = values[i++];
            data.buttonText2 = values[i++];
            data.buttonText3 = values[i++];
            var isImage    = values[i++];
            // Any value in the image column turns the image on; the marker 変動 keeps it on but
            // leaves orderImage null, while any other value becomes the image name.
            data.isUseImage = isImage.HasValue();
            data.orderImage = isImage == "変動" ? null : isImage;  // 空白と変動の扱いを分ける
            data.isFormatText = values[i++].HasValue();
            return data;
        };

        ExcelDataList = CreateDataListFromDat<ExcelMessageData>(DATAPATH, fu);
    }

    /// <summary>
    /// Converts a "group-variant" code into an enum member, for example "1-2" to Type12; codes that
    /// are not listed, including empty ones, give _invaild.
    /// </summary>
    private DialogType PerseDialogType(string p)
    {
        switch (p)
        {
            case "0-0":
                return DialogType.Type00;
            case "0-1":
                return DialogType.Type01;
            case "0-2":
                return DialogType.Type02;
            case "0-3":
                return DialogType.Type03;
            case "1-0":
                return DialogType.Type10;
            case "1-1":
                return DialogType.Type11;
            case "1-2":
                return DialogType.Type12;
            case "1-3":
                return DialogType.Type13;
            case "2-0":
                return DialogType.Type20;
            case "3-0":
                return DialogType.Type30;
            case "3-1":
                return DialogType.Type31;
            case "4-0":
                return DialogType.Type40;
            case "4-1":
                return DialogType.Type41;
            case "5-0":
                return DialogType.Type50;
            case "5-1":
                return DialogType.Type51;
            case "5-2":
                return DialogType.Type52;
            case "5-3":
                return DialogType.Type53;
            case "6-0":
                return DialogType.Type60;
        }
        return DialogType._invaild;
    }

    private void SetDialog(ExcelMessageData commanddata, ButtonEvents events, string imageid, string[] args)
    {
        // command typeに応じて、種類を分類
        var controller = DialogObjects.Find(ctrl => ctrl.currentType == commanddata.useType);
        // Reached when no template has the requested type, for example a row whose code parsed to
        // _invaild.
        if (controller == null)
        {
            Debug.LogError("ダイアログが見つかりませんでした。 " + commanddata.useType.ToString());
            return;
        }

        // An open template is left alone and a copy is shown instead; the copy is flagged as a
        // clone and looks up its own components again, as Awake does for templates.
        if (controller.isActive)
        {
            var cloneObj = controller.gameObject.Clone();
            var cloneCtrl = cloneObj.GetComponent<DialogController>();
            cloneCtrl.isClone = true;
            cloneCtrl.InitGetComponent();
            cloneCtrl.SetData(commanddata, events, args, imageid);
            cloneCtrl.Open();
            AddActiveDialog(cloneCtrl);
        }
        else
        {
            controller.SetData(commanddata, events, args, imageid);
            controller.Open();
            AddActiveDialog(controller);
        }
    }

    /// <summary>
    /// Removing before appending means a reopened controller appears only once and moves to the
    /// end, where GetLatestDialogController finds it.
    /// </summary>
    private void AddActiveDialog(DialogController dialogController)
    {
        if (ActiveDialogs.Contains(dialogController))
        {
            ActiveDialogs.Remove(dialogController);
        }

        ActiveDialogs.push_back(dialogController);
    }
}
