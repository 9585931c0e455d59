/*
 * Registers the in-game save categories, pairing each Save type through SaveSet with a fresh
 * instance of that type and a FastPrefs store. Each store is named by the folder prefix plus the
 * category name and is required to be at version 1. Categories are grouped as scenes, flags,
 * phone, apps and in-game allowance.
 */
using Preference;

namespace SaveUtil
{
    public class InGameSaveDictionary : SaveDictionaryBase
    {
        public InGameSaveDictionary() : base() { }
        public InGameSaveDictionary(string name) : base(name) { }

        //コピペでプロジェクト専用辞書作成は出来ます
        protected override void Init(string name = "")
        {
            // The prefix is prepended to each store name, e.g. a prefix P gives the Scenario store
            // the file PScenario.dat inside FastPrefs' storage directory under the platform save
            // path.
            string path = GetSaveFolderPath(name);

            //シーンシリーズ
            Add(typeof(Save.Scenario),       new SaveSet(new Save.Scenario(),      new FastPrefs(path + "Scenario",      1)));
            // Each FastPrefs constructor reads its file at once if it exists, taking the version
            // from the file header; a missing file starts empty at version 1, and the version
            // check passes no callback, so an older file raises nothing here.
            Add(typeof(Save.Tutorial),       new SaveSet(new Save.Tutorial(),      new FastPrefs(path + "Tutorial",      1)));
            Add(typeof(Save.PlayerTag),      new SaveSet(new Save.PlayerTag(),     new FastPrefs(path + "PlayerTag",     1)));
            Add(typeof(Save.TopicData),      new SaveSet(new Save.TopicData(),     new FastPrefs(path + "TopicData",     1)));
            Add(typeof(Save.TopicLog),       new SaveSet(new Save.TopicLog(),      new FastPrefs(path + "TopicLog",      1)));
            Add(typeof(Save.TimeLineLog),    new SaveSet(new Save.TimeLineLog(),   new FastPrefs(path + "TimeLineLog",   1)));
            Add(typeof(Save.Accumulation),   new SaveSet(new Save.Accumulation(),  new FastPrefs(path + "Accumulation",  1)));
            Add(typeof(Save.BackLog),        new SaveSet(new Save.BackLog(),       new FastPrefs(path + "BackLog",       1)));
            Add(typeof(Save.MainMenu),       new SaveSet(new Save.MainMenu(),      new FastPrefs(path + "MainMenu",      1)));
            //フラグ
            Add(typeof(Save.PlayerFlag),     new SaveSet(new Save.PlayerFlag(),    new FastPrefs(path + "PlayerFlag",    1)));
            Add(typeof(Save.ItemData),       new SaveSet(new Save.ItemData(),      new FastPrefs(path + "ItemData",      1)));
            //電話
            Add(typeof(Save.NewVisitData),   new SaveSet(new Save.NewVisitData(),  new FastPrefs(path + "NewVisitData",  1)));
            Add(typeof(Save.NewTelData),     new SaveSet(new Save.NewTelData(),    new FastPrefs(path + "NewTelData",    1)));
            //アプリ
            Add(typeof(Save.MonitorQuestData), new SaveSet(new Save.MonitorQuestData(), new FastPrefs(path + "MonitorQuestData", 1)));
            Add(typeof(Save.MonitorGiftData),  new SaveSet(new Save.MonitorGiftData(),  new FastPrefs(path + "MonitorGiftData",  1)));
            Add(typeof(Save.AdventureData),    new SaveSet(new Save.AdventureData(),    new FastPrefs(path + "AdventureData",    1)));
            Add(typeof(Save.Dream),            new SaveSet(new Save.Dream(),            new FastPrefs(path + "Dream",            1)));
            Add(typeof(Save.Present),          new SaveSet(new Save.Present(),          new FastPrefs(path + "Present",          1)));
            //ゲーム内お小遣い
            Add(typeof(Save.Allowance),        new SaveSet(new Save.Allowance(),        new FastPrefs(path + "Allowance",        1)));
        }
    }
}
