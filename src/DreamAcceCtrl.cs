/*
 * Keeps one accessory visible on a character model. SetActiveAcce turns on the tracked object
 * whose name equals the prefab name mapped from an accessory id and turns off the rest. When
 * nothing in _acceList matches, CreateAcceObj loads that prefab from the asset bundle, parents it
 * under a joint chosen from the id and adds it to the list. The id ac_100 maps to an empty name,
 * so it hides the tracked accessories and creates nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class DreamAcceCtrl : UIMonoBehaviour
{
    #region constant Field
    /// <summary>
    /// Joint002のパス
    /// </summary>
    private const string JOINT002_PATH = "hm00{0}/null/_j000/_j001/_j002/AcceObjects";
    /// <summary>
    /// Joint003のパス
    /// </summary>
    private const string JOINT003_PATH = "hm00{0}/null/_j000/_j001/_j002/_j003/AcceObjects";
    /// <summary>
    /// Joint004のパス
    /// </summary>
    private const string JOINT004_PATH = "hm00{0}/null/_j000/_j001/_j002/_j003/_j004/AcceObjects";
    #endregion

    #region Field

    /// <summary>
    /// Accessories made by CreateAcceObj. Entries are only added, and SetActiveAcce matches them by
    /// GameObject name.
    /// </summary>
    private List<GameObject> _acceList = new List<GameObject>();

    #endregion

    public DreamAcceCtrl() { }

    #region Function

    private void Awake()
    {
        _acceList.Clear();
    }

    // Use this for initialization
    private void Start() { }

    // Update is called once per frame
    private void Update() { }

    public void SetActiveAcce(string acceId)
    {
        // Counts entries switched off. Reaching the list size means no entry matched; with an
        // empty list 0 >= 0, so the first call for any id but ac_100 creates an object.
        int notActiveAcce = 0;
        // 一致していないアクセはSetActive(false)
        foreach (GameObject obj in _acceList)
        {
            if (obj.name == AcceID_to_PrefabName(acceId))
            {
                obj.SetActive(true);
            }
            else
            {
                obj.SetActive(false);
                notActiveAcce++;
            }
        }

        // ac_100 has no prefab, so after hiding the accessories it must stop before the creation
        // step.
        if (acceId == "ac_100")
        {
            return;
        }

        // 全てのアクセにidが一致するものがなければ
        if (notActiveAcce >= _acceList.Count)
        {
            // Example: tracked ac003_k and ac005_k with id ac_007 hides both, 2 >= 2, so ac007_k
            // is created; id ac_005 hides one, 1 < 2, nothing is created.
            CreateAcceObj(acceId);
        }
    }

    private void CreateAcceObj(string acceId)
    {
        // ac_012 loads Prefabs/Dream/Acce/ac012, while ac_003 loads Prefabs/Dream/Acce/ac003_k.
        Object assetic = AB.AssetBundleManager.LoadAsset("Prefabs/Dream/Acce/" + AcceID_to_PrefabName(acceId));

        GameObject createObj = Instantiate(assetic) as GameObject;

        GameObject parentNode = GetDeepChildObject(GetJointPath(acceId));

        // Passing false keeps the prefab's local position, rotation and scale relative to the
        // joint rather than its world values.
        createObj.transform.SetParent(parentNode.transform, false);

        // Instantiate adds a (Clone) suffix to the name; renaming to the mapped name is what lets
        // SetActiveAcce match this object later.
        createObj.name = AcceID_to_PrefabName(acceId);

        createObj.SetActive(true);

        _acceList.Add(createObj);
    }

    private string GetJointPath(string acceId)
    {
        string path = string.Empty;

        int selectChar = 1;

        // ac_005 and ac_006 hang from _j002, ac_007 from _j003 and most others from _j004; ac_012
        // uses ../r001, ac_100 gives none, and an unlisted id gives an empty path.
        switch (acceId)
        {
            case "ac_005":
            case "ac_006":
                path = JOINT002_PATH.Formats(selectChar);
                break;
            case "ac_007":
                path = JOINT003_PATH.Formats(selectChar);
                break;
            case "ac_000":
            case "ac_001":
            case "ac_002":
            case "ac_003":
            case "ac_004":
            case "ac_008":
            case "ac_009":
            case "ac_010":
            case "ac_011":
            case "ac_013":
            case "ac_014":
            case "ac_015":
            case "ac_016":
            case "ac_017":
                path = JOINT004_PATH.Formats(selectChar);
                break;
            case "ac_012":
                path = "../r001";
                break;
            case "ac_100":
                path = "none";
                break;
        }
        return path;
    }

    private string AcceID_to_PrefabName(string id)
    {
        // Unlisted ids and ac_100 give an empty name; ac_012 is the one name without the _k
        // suffix.
        string prefabName = string.Empty;

        switch (id)
        {
            case "ac_000":
                prefabName = "ac000_k";
                break;
            case "ac_001":
                prefabName = "ac001_k";
                break;
            case "ac_002":
                prefabName = "ac002_k";
                break;
            case "ac_003":
                prefabName = "ac003_k";
                break;
            case "ac_004":
                prefabName = "ac004_k";
                break;
            case "ac_005":
                prefabName = "ac005_k";
                break;
            case "ac_006":
                prefabName = "ac006_k";
                break;
            case "ac_007":
                prefabName = "ac007_k";
                break;
            case "ac_008":
                prefabName = "ac008_k";
                break;
            case "ac_009":
                prefabName = "ac009_k";
                break;
            case "ac_010":
                prefabName = "ac010_k";
                break;
            case "ac_011":
                prefabName = "ac011_k";
                break;
            case "ac_012":
                prefabName = "ac012";
                break;
            case "ac_013":
                prefabName = "ac013_k";
                break;
            case "ac_014":
                prefabName = "ac014_k";
                break;
            case "ac_015":
                prefabName = "ac015_k";
                break;
            case "ac_016":
                prefabName = "ac016_k";
                break;
            case "ac_017":
                prefabName = "ac017_k";
                break;
            case "ac_100":
                prefabName = string.Empty;
                break;
        }

        return prefabName;
    }

    #endregion
}
