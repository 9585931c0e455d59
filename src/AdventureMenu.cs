/*
 * Makes sure a shared "Common" object exists when the component wakes. SetData gathers event IDs
 * from several table managers into a list of ID lists, with a matching list of sheet labels. The
 * sheets are filled in a fixed order: the 19 area tables, one sub-event sheet, one sheet per
 * scenario, then one visitation sheet. Because of that order, index k in one list always matches
 * index k in the other.
 */
using UnityEngine;
using System.Collections.Generic;
using AB;

public class AdventureMenu : MonoBehaviour
{
    /// <summary>
    /// Each inner list holds the event IDs of one sheet, and its index matches the label at the
    /// same index in AdvSheetList.
    /// </summary>
    private List<List<string>> AdvIDList;
    private List<string> AdvSheetList;
    private bool IsStart = false;
    private GUISkin Skin;
    private bool IsDispMenu = true;
    private Vector2 ScrollViewVector = Vector2.zero;
    private Vector2 ScrollSheetVector = Vector2.zero;
    private int SelectSheet = 0;
    private int SelectIdx = 0;
    public void Awake()
    {
        // If no object tagged "Common" is found, the Common prefab is loaded from the asset
        // bundle, instantiated and given that name.
        GameObject common = GameObject.FindGameObjectWithTag("Common");
        if (common == null)
        {
            GameObject g = (GameObject)Instantiate(AssetBundleManager.LoadAsset("Prefabs/Common"));
            g.name = "Common";
        }
    }

    void LoadCharacterData(int chara)
    {
        SaveDataManager.I.LoadInGameData();
        SaveDataManager.I.InitRate = 1f;
        Singleton<InGameInitializer>.Ins.Initialize();
    }
    void SetData()
    {
        AdvIDList = new List<List<string>>();
        AdvSheetList = new List<string>();

        int sheet = 0;
        for(int j = 0; j < 19; ++j)
        {
            AdvIDList.Add(new List<string>());
            foreach (var data in Singleton<AdventureMan>.Ins.TableDataList[j])
            {
                AdvIDList[sheet].Add(data.EventID);
            }
            // The area enum value for j, converted to text, becomes the sheet label.
            AdvSheetList.Add(((AdventureMan.SheetNameArea)j).ToString());
            ++sheet;
        }

        // サブ
        AdvIDList.Add(new List<string>());
        foreach(var data in Singleton<AdventureMan>.Ins.TableSubDataList)
        {
            AdvIDList[sheet].Add(data.EventID);
        }
        AdvSheetList.Add("subEvent");
        ++sheet;

        foreach(var scenario in Singleton<ScenarioMan>.Ins.DataList)
        {
            AdvIDList.Add(new List<string>());
            foreach (var data in scenario)
            {
                AdvIDList[sheet].Add(data.EventID);
            }
            AdvSheetList.Add("scenarioEvent");
            ++sheet;
        }

        AdvIDList.Add(new List<string>());
        foreach(var data in Singleton<VisitTableMan>.Ins.TableDataList)
        {
            // Only IDs that have a value are added, so a row with both IDs adds two entries, with
            // BeforeID first.
            if(data.BeforeID.HasValue())
            {
                AdvIDList[sheet].Add(data.BeforeID);
            }
            if(data.AfterID.HasValue())
            {
                AdvIDList[sheet].Add(data.AfterID);
            }
        }
        AdvSheetList.Add("VisitationEvent");
        ++sheet;
    }
}
