/*
 * Switches the active character and re-runs data loading on the MainSystem object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public static class ExcelLoader
{
	public static void SwitchToHaruto()
	{
		SwitchChara(MainSystem.Character.First);
	}
	
	public static void SwitchToAoi()
	{
		SwitchChara(MainSystem.Character.Second);
	}
	
	static void SwitchChara(MainSystem.Character Charactor)
	{
		var obj = GameObject.Find("Common/MainSystem");
        
        if (obj == null)
        {
            return;
        }


        // Save data is refreshed and the character number set only when there is no system data or
        // it names another character; ExcelInit is sent to the IExcelLoader handlers on that
        // object either way.
        var data = SaveDataManager.I.GetSaveData<Save.SystemData>();
        if(data == null){
            SaveDataManager.RefleshAllSaveData(false,true,true);
            Singleton<MainSystem>.Ins.CharacterNoNow = (int)Charactor;
        }else{
            if(data.CharacterNoNow != (int)Charactor){
                SaveDataManager.RefleshAllSaveData(false,true,true);
                Singleton<MainSystem>.Ins.CharacterNoNow = (int)Charactor;
            }
        }

        ExecuteEvents.Execute<IExcelLoader>(obj, null, (t, e) => { t.ExcelInit(); });
    }

}
