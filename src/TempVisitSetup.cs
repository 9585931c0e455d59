/*
 * Holds the chosen character, a background model name and an ending flag in one singleton that
 * persists across scene loads.
 */
using UnityEngine;

public class TempVisitSetup : Singleton<TempVisitSetup>
{

    [EnumDisp("（仮）キャラ定義")]
    public enum TempEnumChara
    {
        [EnumDisp("ハルト")]
        Haruto,

        [EnumDisp("アオイ")]
        Aoi,
    }
    public string BGModel = "r000";

    public TempEnumChara Chara = TempEnumChara.Haruto;
    public bool isEnding = false;

    // Use this for initialization
    public void Awake()
    {
        CheckInstance();

        // After CheckInstance, the object holding the registered instance survives scene changes,
        // and any duplicate destroys its whole GameObject, keeping its own field values out.
        if (TempVisitSetup.Ins == this)
            DontDestroyOnLoad(this.gameObject);
        else
            Destroy(this.gameObject);
    }
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
