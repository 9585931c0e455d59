/*
 * System-wide flags and the index of the currently selected character. ScenarioData creates a new
 * Scenario and loads the selected character's saved copy from a prefs key built from the character
 * name. Each call returns a new object, and nothing here saves it back.
 */
using System;
using SaveUtil;

namespace Save
{
	/// <summary>
	/// システムデータのセーブデータ
	/// </summary>
	[Serializable]
	public class SystemData : SaveDataBase
	{
        public bool IsEndFirstTimeStartup = false; // 初起動時における初期化処理を完了したかどうか
        public bool IsEndUserPolicy = false;       // ユーザーポリシーを見たかどうか
        public bool IsUpdateDialog = false;        // アップデート上申ダイアログ
        public int CharacterNoNow = 0;             // 選んでるキャラ

        /// <summary>
        /// シナリオフラグを踏まえたシナリオ
        /// </summary>
        public Scenario ScenarioData()
        {
            // Casts the stored index straight to UIDef.Chara, without the 0 to 2 clamp that
            // GetCharacterDictionary applies.
            return ScenarioData((UIDef.Chara)CharacterNoNow);
        }

        /// <summary>
        /// シナリオフラグを踏まえたシナリオ
        /// </summary>
        public Scenario ScenarioData(UIDef.Chara c)
        {
            var key = c.ToString();
            // The key is the enum name plus "_Scenario". If the version check fails or the key is
            // absent, Load leaves the constructor defaults in place.
            SaveSet set = new SaveSet(new Scenario(), new Preference.FastPrefs(key + "_Scenario"));
            set.Load();
            return (Scenario)set.SaveData;
        }
    }
}
